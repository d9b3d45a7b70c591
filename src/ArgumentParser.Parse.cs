using System.Collections.Generic;
using System.Text.RegularExpressions;

public sealed partial class ArgumentParser
{
	/// <summary>
	/// Adds an entry and its name
	/// </summary>
	/// <param name="entry">Entry to add</param>
	private static void AddEntry(RoutePattern entry)
	{
		_entries.Add(entry);
		_entryNames.Add(entry.Name);
	}

	/// <summary>
	/// True when the last Parse enabled the entry at this index
	/// </summary>
	/// <param name="index">0 for help, 1 for version</param>
	internal static bool IsEnabled(int index)
	{
		return _entries[index].IsEnabled;
	}

	/// <summary>
	/// Turns the command line into options: an option is a word after one or two dashes, and its
	/// value follows after = or : or as the next argument that is not itself an option. A negative
	/// number is a value. The built-in entries that the command line names, by name or path, are
	/// enabled; all others start disabled.
	/// </summary>
	/// <param name="args">Command line</param>
	/// <returns>The options</returns>
	public static CommandArgs Parse(string[] args)
	{
		CommandArgs result = new CommandArgs(true);
		string name = null;

		foreach (RoutePattern entry in _entries)
		{
			entry.IsEnabled = false;
		}

		foreach (string arg in args)
		{
			Match option = _regex.Match(arg);
			if (!option.Success || _regex_digits.IsMatch(arg))
			{
				if (name != null)
				{
					result.SetValue(name, arg);
				}
				name = null;
				continue;
			}

			name = option.Groups[1].Value.ToLower();
			result.SetValue(name, option.Groups[2].Value);
			foreach (RoutePattern entry in _entries)
			{
				if (entry.Name == name || entry.Path == name)
				{
					entry.IsEnabled = true;
				}
			}
			if (option.Groups[2].Success)
			{
				name = null;
			}
		}

		return result;
	}
}
