using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

/// <summary>
/// Disk file access (shorthand functions for reading and writing disk files)
/// </summary>
public static class FileHelper
{
	/// <summary>
	/// Routine to get a file in to the byte list
	/// </summary>
	/// <param name="path">The path to the disk file</param>
	public static Byte[] ReadFileBytes(string path)
	{
		// setup the return value

		List<byte> l = new List<byte>();

		// open the stream on the file

		BinaryReader reader = null;

		// Only EndOfStreamException is caught, so a missing or locked file still throws to the
		// caller.
		try
		{
			reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));

			// The loop has no exit of its own; it ends when ReadByte throws at end of file. An
			// empty file gives an empty array.
			while (true)
			{
				byte b = reader.ReadByte();

				// add this one

				l.Add(b);
			}
		}
		catch (EndOfStreamException)
		{
		}
		finally
		{
			// be sure you close the reader stream

			if (reader != null)
			{
				// Closing the BinaryReader also closes the FileStream it wraps.
				reader.Close();
			}
		}

		// send the array
		
		return (l.ToArray());
	}

	/// <summary>
	/// Routine to get a file in to a string
	/// </summary>
	/// <param name="path">The path to the disk file</param>
	/// <param name="encode">The encoding of the file</param>
	/// <returns>String</returns>
	public static string ReadFileText(string path, Encoding encode)
	{
		// setup the return object

		string _s;

		// open the stream on the file

		StreamReader _sr = null;

		try
		{
			// Open failures propagate; _s is only returned after ReadToEnd has succeeded.
			_sr = new StreamReader(File.Open(path, FileMode.Open, FileAccess.Read), encode);

			// read the entire file

			_s = _sr.ReadToEnd();
		}
		finally
		{
			// be sure you close the reader stream

			if (_sr != null)
			{
				_sr.Close();
			}
		}

		return (_s);
	}

	/// <summary>
	/// Routine to save a file on the disk
	/// </summary>
	/// <param name="b">Byte array of the data</param>
	/// <param name="path">Path to the disk file</param>
	public static void WriteFileBytes(Byte[] b, string path)
	{
		// open the stream for writing

		BinaryWriter writer = null;

		try
		{
			// FileMode.Create truncates an existing file, so the old content is lost even if the
			// write then fails.
			writer = new BinaryWriter(File.Open(path, FileMode.Create));

			// write the buffer

			writer.Write(b);
		}
		finally
		{
			// be sure you close the writer stream

			if (writer != null)
			{
				writer.Close();
			}
		}
	}

	/// <summary>
	/// Routine to save a file on the disk
	/// </summary>
	/// <param name="s">String data</param>
	/// <param name="path">Path to the disk file</param>
	/// <param name="encode">Encoding of the file</param>
	public static void WriteFileText(string s, string path, Encoding encode)
	{
		// open the stream for writing

		StreamWriter _sw = null;

		try
		{
			// FileMode.Create truncates any existing file; the StreamWriter may write the
			// encoding's preamble before the text.
			_sw = new StreamWriter(File.Open(path, FileMode.Create), encode);

			// write the buffer

			_sw.Write(s);
		}
		finally
		{
			// be sure you close the writer stream

			if (_sw != null)
			{
				_sw.Close();
			}
		}
	}

	/// <summary>
	/// Gets the directory of the exe
	/// </summary>
	/// <returns>Directory of the process</returns>
	public static string GetAssemblyDirectory()
	{
		string _s = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().
						GetName().CodeBase);

		if (_s.StartsWith(ResourceStrings.GetString(-194183818)))
		{
			// The two checks run in order, so a text that matches the first may lose five more
			// characters if it then matches the second.
			_s = _s.Remove(0, 6);
		}

		if (_s.StartsWith(ResourceStrings.GetString(-194183839)))
		{
			_s = _s.Remove(0, 5);
		}

		return (_s);
	}

	/// <summary>
	/// This is the combined current process directory and the path passed by the user
	/// </summary>
	/// <param name="s">The path to combine with the exe path</param>
	/// <returns>Path</returns>
	public static string CombineWithAssemblyDirectory(string s)
	{
		// Path.Combine returns s unchanged when s is already a rooted path.
		return (Path.Combine(GetAssemblyDirectory(), s));
	}

	/// <summary>
	/// Copy file from one place to another
	/// </summary>
	/// <param name="pathFrom">From path</param>
	/// <param name="pathTo">Send path</param>
	/// <returns>True if success</returns>
	public static bool CopyFile(string pathFrom, string pathTo)
	{
		// False only for a missing source; other failures, such as a target that cannot be opened,
		// throw.
		if (!File.Exists(pathFrom))
		{
			return (false);
		}

		FileStream source = new FileStream(pathFrom, FileMode.Open, FileAccess.Read);

		using (source)
		{
			using (Stream destination = File.Open(pathTo, FileMode.Create))
			{
				// 20 * 512 = 10240 bytes per read.
				byte[] buffer = new byte[20 * 512];
				int nread = 0;

				do
				{
					// The copy continues until a read returns 0 at the end of the file.
					nread = source.Read(buffer, 0, 20 * 512);
					if (nread > 0)
					{
						// Only the bytes actually read are written, so the last block is never
						// padded.
						destination.Write(buffer, 0, nread);
					}
				} while (nread > 0);
			}
		}

		return (true);
	}
}
