using System.Diagnostics;

/// <summary>
/// The program's log: entries go through System.Diagnostics.Trace to the listeners that a caller
/// has added to Trace.Listeners.
/// </summary>
public static class Logger
{
	/// <summary>
	/// Writes a log entry
	/// </summary>
	/// <param name="message">Message</param>
	/// <param name="flag">True for an error entry</param>
	public static void WriteEntry(string message, bool flag)
	{
		if (flag)
		{
			Trace.TraceError(message);
			return;
		}
		Trace.WriteLine(message);
	}

	/// <summary>
	/// Empties the entries that the buffered listeners keep
	/// </summary>
	public static void ClearEntries()
	{
		foreach (TraceListener listener in Trace.Listeners)
		{
			if (listener is BufferedTraceListener)
			{
				listener.Close();
			}
		}
	}

	/// <summary>
	/// Report entry
	/// </summary>
	public static void er(string message)
	{
		WriteEntry(message, false);
	}

	/// <summary>
	/// Notice entry, for something that did not go as expected
	/// </summary>
	public static void en(string message)
	{
		Trace.TraceWarning(message);
	}

	/// <summary>
	/// Error entry
	/// </summary>
	public static void em(string message)
	{
		WriteEntry(message, true);
	}

	/// <summary>
	/// Problem entry, for a call that was refused
	/// </summary>
	public static void ep(string message)
	{
		Trace.TraceWarning(message);
	}
}
