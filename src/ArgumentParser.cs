using System.Collections.Generic;
using System.Text;

/// <summary>
/// Holds the known patterns and the regular expressions used with them
/// </summary>
public sealed partial class ArgumentParser
{
	/// <summary>
	/// Patterns list
	/// </summary>
	private static List<RoutePattern> _entries = new List<RoutePattern>();

	/// <summary>
	/// List of names
	/// </summary>
	private static List<string> _entryNames = new List<string>();

	/// <summary>
	/// Log message handler
	/// </summary>
	private static LogMessageHandler _lastRead = null;

	/// <summary>
	/// Regex expression object
	/// </summary>
	private static System.Text.RegularExpressions.Regex _regex = new System.Text.RegularExpressions.Regex(ResourceStrings.GetString(-194190505));

	/// <summary>
	/// Regex digits expression object
	/// </summary>
	private static System.Text.RegularExpressions.Regex _regex_digits = new System.Text.RegularExpressions.Regex(ResourceStrings.GetString(-194190517));

	/// <summary>
	/// Constructor
	/// </summary>
	static ArgumentParser()
	{
		// The variable is reused, but each call gets its own new RoutePattern, so the two entries
		// never share an object.
		RoutePattern entry;

		// Built-in entries start disabled, with no items and an empty suffix; only the name, path
		// and prefix come from resource strings.
		entry = new RoutePattern(ResourceStrings.GetString(-194190467), ResourceStrings.GetString(-194190486), false, null, string.Empty, ResourceStrings.GetString(-194190574));
		AddEntry(entry);

		// This runs once per process, in the static constructor, so the built-in entries exist
		// before any other member of the class is used.
		entry = new RoutePattern(ResourceStrings.GetString(-194190588), ResourceStrings.GetString(-194190538), false, null, string.Empty, ResourceStrings.GetString(-194190530));
		AddEntry(entry);
	}

	/// <summary>
	/// Constructor
	/// </summary>
	public ArgumentParser()
	{
	}
}
