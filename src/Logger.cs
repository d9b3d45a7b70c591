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
	/// Information entry
	/// </summary>
	public static void Info(string message)
	{
		WriteEntry(message, false);
	}

	/// <summary>
	/// Warning entry, for something that did not go as expected or a call that was refused
	/// </summary>
	public static void Warning(string message)
	{
		Trace.TraceWarning(message);
	}

	/// <summary>
	/// Error entry
	/// </summary>
	public static void Error(string message)
	{
		WriteEntry(message, true);
	}
}
