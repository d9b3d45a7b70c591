using System.Collections.Generic;

/// <summary>
/// Pattern entry information
/// </summary>
public sealed class RoutePattern
{
	/// <summary>
	/// Fields with values
	/// </summary>
	public string Name;
	public string Path;
	public string Suffix;
	public bool IsEnabled;
	public string Prefix;
	public List<string> Items;
	public bool IsHidden;

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="name">Entry name</param>
	/// <param name="path">Entry path</param>
	/// <param name="enabled">If the entry is enabled or not</param>
	/// <param name="items">Any items of the entry</param>
	/// <param name="suffix">Any suffix</param>
	/// <param name="prefix">Any prefix</param>
	public RoutePattern(string name, string path, bool enabled, List<string> items, string suffix, string prefix)
	{
		// IsHidden is not a parameter, so every entry built here starts with it false.
		this.Name = name; this.Path = path; this.IsEnabled = enabled;
		// Items keeps the list reference exactly as passed, and it may be null; the built-in
		// entries in ArgumentParser pass null.
		this.Suffix = suffix; this.Prefix = prefix; this.Items = items;
	}
}
