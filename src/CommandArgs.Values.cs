using System.Collections.Specialized;

public sealed partial class CommandArgs
{
	/// <summary>
	/// Sets the target path and starts an empty collection for the options
	/// </summary>
	/// <param name="path">Target path</param>
	public void SetConfigPath(string path)
	{
		_targetPath = path;
		_collection = new NameValueCollection();
		_collections.Add(_collection);
	}

	/// <summary>
	/// Sets an option, replacing an earlier value under the same name
	/// </summary>
	/// <param name="name">Option name</param>
	/// <param name="value">Value, empty for a switch</param>
	internal void SetValue(string name, string value)
	{
		_collection.Set(name.ToLower(), value);
	}

	/// <summary>
	/// The value of an option from the first collection that holds it, or the default
	/// </summary>
	/// <param name="name">Option name</param>
	/// <param name="defaultValue">Value when the option is missing</param>
	/// <returns>The value</returns>
	public string GetValue(string name, string defaultValue)
	{
		foreach (NameValueCollection collection in _collections)
		{
			string value = collection[name.ToLower()];
			if (value != null)
			{
				return value;
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// A switch given without a value is on; a value is read as a yes or no word, and an
	/// unknown word or a missing option gives the default
	/// </summary>
	/// <param name="name">Option name</param>
	/// <param name="defaultValue">Value when the option is missing or unclear</param>
	/// <returns>The flag</returns>
	public bool GetFlag(string name, bool defaultValue)
	{
		string value = GetValue(name, null);
		bool flag;
		if (value == null)
		{
			return defaultValue;
		}
		if (value.Length == 0)
		{
			return true;
		}
		if (HexEncoding.TryParseBool(value, out flag))
		{
			return flag;
		}
		return defaultValue;
	}

	/// <summary>
	/// value when the option is given, else current
	/// </summary>
	public string OverrideIfPresent(string name, string current, string value)
	{
		if (GetValue(name, null) != null)
		{
			return value;
		}
		return current;
	}

	/// <summary>
	/// True when the command line asked for help
	/// </summary>
	public bool IsHelpRequested()
	{
		return ArgumentParser.IsEnabled(0);
	}

	/// <summary>
	/// True when the command line asked for the version
	/// </summary>
	public bool IsVersionRequested()
	{
		return ArgumentParser.IsEnabled(1);
	}
}
