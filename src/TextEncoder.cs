using System;
using System.Text;

/// <summary>
/// Base32 encoding and decoding
/// </summary>
internal sealed class TextEncoder
{
	/// <summary>
	/// Constructor
	/// </summary>
	public TextEncoder()
	{
	}

	/// <summary>
	/// Encodes bytes as Base32 text
	/// </summary>
	/// <param name="data">Bytes to encode</param>
	/// <returns>Encoded text</returns>
	internal static string EncodeBase32(byte[] data)
	{
		// Null input gives null and empty input gives an empty string, so callers can tell the two
		// apart.
		if (data == null)
		{
			return null;
		}

		if (data.Length == 0)
		{
			return string.Empty;
		}

		// The index is masked to 0..31 before use, so the alphabet must hold at least 32
		// characters.
		string alphabet = ResourceStrings.GetString(-194190157);
		// Every 5 bytes (40 bits) become 8 characters, for example 5 bytes give 8.
		StringBuilder result = new StringBuilder(data.Length * 8 / 5);

		int byteIndex = 0;
		int bitInByte = 0;
		int current = 0;
		int bitInChar = 0;

		while (byteIndex < data.Length)
		{
			// Moves as many bits as fit in both the rest of the byte and the rest of the
			// character; for example, at bitInByte 6 and bitInChar 0, 2 bits move.
			int bits = Math.Min(8 - bitInByte, 5 - bitInChar);

			current <<= bits;
			// The right shift drops the unread low bits and the byte cast drops the bits already
			// used. For example, 0xB4 >> 3 is 22 when taking the first 5 bits.
			current |= (byte)(data[byteIndex] >> (8 - (bitInByte + bits)));

			bitInByte += bits;
			if (bitInByte >= 8)
			{
				byteIndex++;
				bitInByte = 0;
			}

			bitInChar += bits;
			if (bitInChar >= 5)
			{
				current &= 31;
				result.Append(alphabet[current]);
				bitInChar = 0;
			}
		}

		// A last partial character is filled with zero bits on the right and no padding characters
		// are added. For example, 1 byte gives 2 characters.
		if (bitInChar > 0)
		{
			current <<= (5 - bitInChar);
			current &= 31;
			result.Append(alphabet[current]);
		}

		return result.ToString();
	}

	/// <summary>
	/// Decodes Base32 text to bytes
	/// </summary>
	/// <param name="text">Text to decode</param>
	/// <returns>Decoded bytes</returns>
	internal static byte[] DecodeBase32(string text)
	{
		if (text == null)
		{
			return null;
		}

		if (text == string.Empty)
		{
			return new byte[0];
		}

		string alphabet = ResourceStrings.GetString(-194190157);
		string upper = text.ToUpperInvariant();
		// Output length is rounded down: 8 characters give 5 bytes and 2 characters give 1, and
		// any leftover bits are ignored.
		byte[] output = new byte[upper.Length * 5 / 8];

		// A single character gives 0 bytes and is rejected.
		if (output.Length == 0)
		{
			throw new ArgumentException(ResourceStrings.GetString(-194188460));
		}

		int charIndex = 0;
		int bitInChar = 0;
		int outIndex = 0;
		int bitInByte = 0;

		while (outIndex < output.Length)
		{
			int value = alphabet.IndexOf(upper[charIndex]);

			if (value < 0)
			{
				// The error shows the character as the caller wrote it, not the upper-cased one.
				throw new ArgumentException(string.Format(ResourceStrings.GetString(-194188333), text[charIndex]));
			}

			int bits = Math.Min(5 - bitInChar, 8 - bitInByte);

			// Output bytes start at zero and are filled from the high bit down; the byte compound
			// assignment drops bits shifted past 8.
			output[outIndex] <<= bits;
			output[outIndex] |= (byte)(value >> (5 - (bitInChar + bits)));

			bitInByte += bits;
			if (bitInByte >= 8)
			{
				outIndex++;
				bitInByte = 0;
			}

			bitInChar += bits;
			if (bitInChar >= 5)
			{
				charIndex++;
				bitInChar = 0;
			}
		}

		return output;
	}
}
