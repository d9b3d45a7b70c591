using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Class that stuffs the application information in collections
/// </summary>
public sealed partial class CommandArgs
{
	/// <summary>
	/// invoker flag
	/// </summary>
	private bool _cfg_to;

	/// <summary>
	/// invoker flag
	/// </summary>
	private bool _cfg_from;

	/// <summary>
	/// Version of VALVIVEL
	/// </summary>
	private string _appVersionVALVIVEL = string.Empty;

	/// <summary>
	/// Flag set at launch
	/// </summary>
	private bool _cfg_clearClipboardAtAppLaunch = true;

	/// <summary>
	/// Target path
	/// </summary>
	private string _targetPath = string.Empty;

	/// <summary>
	/// Collection for top-level properties
	/// </summary>
	private System.Collections.Specialized.NameValueCollection _collection;

	/// <summary>
	/// Collection for location in disk info
	/// </summary>
	private System.Collections.Specialized.NameValueCollection _diskLocation;

	/// <summary>
	/// Collection for resource strings
	/// </summary>
	private System.Collections.Specialized.NameValueCollection _resourceStrings;

	/// <summary>
	/// controls serialization
	/// </summary>
	private bool _doSerialization;

	/// <summary>
	/// App name
	/// </summary>
	private string _appName = string.Empty;

	/// <summary>
	/// Request verb
	/// </summary>
	private HttpVerb _verb = HttpVerb.Post;

	/// <summary>
	/// Value field
	/// </summary>
	private string _value = string.Empty;

	/// <summary>
	/// List of collections
	/// </summary>
	private List<System.Collections.Specialized.NameValueCollection> _collections = new List<System.Collections.Specialized.NameValueCollection>(3);

	/// <summary>
	/// Second list of collections
	/// </summary>
	private List<System.Collections.Specialized.NameValueCollection> _savedCollections = new List<System.Collections.Specialized.NameValueCollection>(3);

	/// <summary>
	/// Credentials
	/// </summary>
	private CredentialPair _credentials = new CredentialPair();

	/// <summary>
	/// Constructor
	/// </summary>
	public CommandArgs()
	{
	}

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="read_cfg">True to read the configuration</param>
	public CommandArgs(bool read_cfg)
	{
		// With false, nothing is read and the object keeps its field defaults, the same as the
		// parameterless constructor.
		if (read_cfg)
		{
			// SetConfigPath is given an empty string here, not an application name.
			SetConfigPath(string.Empty);
		}
	}

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="cfgpath">Application name</param>
	public CommandArgs(string cfgpath)
	{
		// The value is stored only as the application name; no configuration is read by this
		// constructor.
		this._appName = cfgpath;
	}

	/// <summary>
	/// User name, password and domain
	/// </summary>
	public sealed class CredentialPair
	{
		/// <summary>
		/// User name
		/// </summary>
		public string UserName;

		/// <summary>
		/// Password
		/// </summary>
		public string Password;

		/// <summary>
		/// Domain
		/// </summary>
		public string Domain;

		/// <summary>
		/// Constructor with the default values
		/// </summary>
		public CredentialPair()
		{
			// All three defaults come from resource strings; the _credentials field initializer
			// runs this, so every CommandArgs starts with these values until they are replaced.
			UserName = ResourceStrings.GetString(-194190911);
			Password = ResourceStrings.GetString(-194191010);
			Domain = ResourceStrings.GetString(-194190857);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="userName">User name</param>
		/// <param name="password">Password</param>
		/// <param name="domain">Domain</param>
		public CredentialPair(string userName, string password, string domain)
		{
			// Values are stored as given; a null is kept and is not replaced by a default.
			UserName = userName;
			Password = password;
			Domain = domain;
		}

		/// <summary>
		/// Constructor with the default password and domain
		/// </summary>
		/// <param name="userName">User name</param>
		public CredentialPair(string userName)
		{
			// Only the user name comes from the caller; the password and domain use the same
			// resource keys as the parameterless constructor, so both constructors stay in step.
			UserName = userName;
			Password = ResourceStrings.GetString(-194191010);
			Domain = ResourceStrings.GetString(-194190857);
		}
	}
}
