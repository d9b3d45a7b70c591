/// <summary>
/// Instance access to the logger
/// </summary>
public sealed class LogFacade
{
	/// <summary>
	/// Constructor
	/// </summary>
	public LogFacade()
	{
	}

	/// <summary>
	/// Writes a log entry
	/// </summary>
	/// <param name="message">Message</param>
	/// <param name="flag">Flag passed to the logger</param>
	public void WriteEntry(string message, bool flag)
	{
		// Forwards to the static Logger; the flag is passed through unchanged.
		Logger.WriteEntry(message, flag);
	}

	/// <summary>
	/// Clears the log entries
	/// </summary>
	public void ClearEntries()
	{
		Logger.ClearEntries();
	}
}
