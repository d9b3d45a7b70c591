using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Facts of this machine
/// </summary>
public static class MachineProfile
{
	/// <summary>
	/// Files whose contents describe this machine
	/// </summary>
	private static string[] _files = new string[]
	{
		ResourceStrings.GetString(-194190045),
		ResourceStrings.GetString(-194189857),
		ResourceStrings.GetString(-194189835),
		ResourceStrings.GetString(-194189933),
		ResourceStrings.GetString(-194189938),
		ResourceStrings.GetString(-194189909),
		ResourceStrings.GetString(-194190266),
		ResourceStrings.GetString(-194190215),
		ResourceStrings.GetString(-194190320),
		ResourceStrings.GetString(-194190321),
		ResourceStrings.GetString(-194190301)
	};

	/// <summary>
	/// A stable id of this machine: the hex SHA-256 hash of the trimmed contents of the named files
	/// that exist here
	/// </summary>
	public static string GetHardwareId()
	{
		StringBuilder facts = new StringBuilder();
		foreach (string name in _files)
		{
			if (File.Exists(name))
			{
				facts.Append(File.ReadAllText(name).Trim());
			}
		}
		return HexEncoding.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(facts.ToString())));
	}

	/// <summary>
	/// The path separator of this machine
	/// </summary>
	public static char GetSeparatorChar()
	{
		return Path.DirectorySeparatorChar;
	}

	/// <summary>
	/// The path separator of this machine as text
	/// </summary>
	public static string GetSeparator()
	{
		return GetSeparatorChar().ToString();
	}
}
