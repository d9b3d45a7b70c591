using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

/// <summary>
/// Trace listener that keeps the latest messages in memory
/// </summary>
public sealed class BufferedTraceListener : TraceListener
{
	/// <summary>
	/// Guards the message list
	/// </summary>
	private Mutex _lock;

	/// <summary>
	/// Stored messages
	/// </summary>
	private List<string> _lines;

	/// <summary>
	/// Most messages kept
	/// </summary>
	private int _maxLines = 1200;

	/// <summary>
	/// Constructor
	/// </summary>
	public BufferedTraceListener()
	{
		_lock = new Mutex(false);
		_lines = new List<string>();
	}

	/// <summary>
	/// Stores a message
	/// </summary>
	/// <param name="message">Message</param>
	public override void Write(string message)
	{
		AddLine(message);
	}

	/// <summary>
	/// Stores a message
	/// </summary>
	/// <param name="message">Message</param>
	public override void WriteLine(string message)
	{
		AddLine(message);
	}

	/// <summary>
	/// Drops the stored messages
	/// </summary>
	public override void Close()
	{
		// Close only empties the list; the listener stays usable, and later messages are still
		// stored.
		if (_lines != null && _lock.WaitOne(2000, false))
		{
			_lines.Clear();
			_lock.ReleaseMutex();
		}
	}

	/// <summary>
	/// Nothing to flush
	/// </summary>
	public override void Flush()
	{
	}

	/// <summary>
	/// No indent is written
	/// </summary>
	protected override void WriteIndent()
	{
	}

	/// <summary>
	/// Adds a message, dropping the oldest one when full
	/// </summary>
	/// <param name="message">Message</param>
	private void AddLine(string message)
	{
		// If the lock is not obtained within 2 seconds, the message is not stored.
		if (_lock.WaitOne(2000, false))
		{
			// The check comes before the add, so the list can hold up to _maxLines + 1 = 1201
			// messages.
			if (_lines.Count > _maxLines)
			{
				_lines.RemoveAt(0);
			}

			_lines.Add(message);
			_lock.ReleaseMutex();
		}
	}

	/// <summary>
	/// Returns all stored messages as one text
	/// </summary>
	/// <param name="count">Not used</param>
	/// <returns>The stored messages</returns>
	public string ReadLog(int count)
	{
		// Capacity is sized for a full buffer: 1200 * 140 = 168000 characters.
		StringBuilder sb = new StringBuilder(_maxLines * 140);

		// On a lock timeout, the result is an empty string.
		if (_lock.WaitOne(2000, false))
		{
			foreach (string line in _lines)
			{
				sb.Append(line);
				// The line separator is appended after every message, including the last.
				sb.Append(ResourceStrings.GetString(-194189487));
			}

			_lock.ReleaseMutex();
		}

		string text = sb.ToString();
		// ToString has already copied the text, so shrinking the builder does not change the
		// returned string.
		sb.Length = 0;
		sb.Capacity = 1;
		return text;
	}
}
