using System;
using System.Diagnostics;

/// <summary>
/// Trace listener that writes to the console
/// </summary>
public sealed class ConsoleListener : TraceListener
{
	/// <summary>
	/// Constructor
	/// </summary>
	public ConsoleListener()
	{
	}

	/// <summary>
	/// Writes a message
	/// </summary>
	/// <param name="message">Message</param>
	public override void Write(string message)
	{
		// Output goes straight to the console; no indent is ever written, because WriteIndent is
		// empty.
		Console.Write(message);
	}

	/// <summary>
	/// Writes a message and a line end
	/// </summary>
	/// <param name="message">Message</param>
	public override void WriteLine(string message)
	{
		// Console.WriteLine appends the platform line end after the message.
		Console.WriteLine(message);
	}

	/// <summary>
	/// Nothing to close
	/// </summary>
	public override void Close()
	{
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
}
