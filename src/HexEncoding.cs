using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Hexadecimal, boolean and integer text conversions
/// </summary>
public static class HexEncoding
{
	/// <summary>
	/// Counts the whole bytes given by the hex digits of a text
	/// </summary>
	public static int CountHexBytes(string text)
	{
		int digits = 0;

		// Characters that are not hex digits are skipped; a null text throws.
		for (int i = 0; i < text.Length; i++)
		{
			if (IsHexDigit(text[i]))
			{
				digits++;
			}
		}

		// An odd trailing digit is dropped, to match ParseHex; for example, "A1 B" has 3 digits,
		// which gives 1.
		if (digits % 2 != 0)
		{
			digits--;
		}

		return digits / 2;
	}

	/// <summary>
	/// Parses the hex digits of a text into bytes, other characters are skipped
	/// </summary>
	public static byte[] ParseHex(string text)
	{
		string digits = string.Empty;

		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (IsHexDigit(c))
			{
				digits = digits + c;
			}
		}

		if (digits.Length % 2 != 0)
		{
			// The last unpaired digit is ignored, so "ABC" gives the single byte 0xAB.
			digits = digits.Substring(0, digits.Length - 1);
		}

		byte[] result = new byte[digits.Length / 2];
		int pos = 0;

		for (int i = 0; i < result.Length; i++)
		{
			// Each pair is always two hex digits, so ParseHexByte never rejects it here.
			string pair = new string(new char[] { digits[pos], digits[pos + 1] });
			result[i] = ParseHexByte(pair);
			pos += 2;
		}

		return result;
	}

	/// <summary>
	/// Parses the hex digits of a text into a byte list
	/// </summary>
	public static List<byte> ParseHexList(string text)
	{
		return new List<byte>(ParseHex(text));
	}

	/// <summary>
	/// UTF-8 bytes of a text
	/// </summary>
	public static byte[] GetUtf8Bytes(string text)
	{
		return Encoding.UTF8.GetBytes(text);
	}

	/// <summary>
	/// Bytes of a text in the given encoding
	/// </summary>
	public static byte[] GetBytesWithEncoding(string text, Encoding encoding)
	{
		return encoding.GetBytes(text);
	}

	/// <summary>
	/// Hex of the UTF-8 bytes of a text
	/// </summary>
	public static string ToHexFromText(string text)
	{
		byte[] bytes = GetBytesWithEncoding(text, Encoding.UTF8);
		return ToHexString(bytes);
	}

	/// <summary>
	/// Hex of all bytes, each preceded by a separator
	/// </summary>
	public static string FormatHexUpper(byte[] data)
	{
		// Each byte is preceded by the separator, including the first. This differs from
		// FormatHexLower only in the separator resource, since the digit format is shared.
		return FormatHexWithSeparatorOptions(data, data.Length, ResourceStrings.GetString(-194191319), true);
	}

	/// <summary>
	/// Hex of all bytes, each preceded by a separator
	/// </summary>
	public static string FormatHexLower(byte[] data)
	{
		return FormatHexWithSeparatorOptions(data, data.Length, ResourceStrings.GetString(-194191305), true);
	}

	/// <summary>
	/// Hex of all bytes
	/// </summary>
	public static string ToHexString(byte[] data)
	{
		// A null array throws here, unlike FormatHexWithSeparatorOptions.
		return FormatHexCount(data, data.Length);
	}

	/// <summary>
	/// Hex of the first bytes
	/// </summary>
	public static string FormatHexCount(byte[] data, int count)
	{
		// A count larger than the array gives every byte.
		if (count == 0)
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder(count * 3 + 16);
		int index = 0;

		foreach (byte b in data)
		{
			// Bytes past count are still visited but not appended.
			if (index++ < count)
			{
				sb.Append(b.ToString(ResourceStrings.GetString(-194188353)));
			}
		}

		return sb.ToString();
	}

	/// <summary>
	/// Hex of the first bytes with a separator between them
	/// </summary>
	public static string FormatHexWithSeparator(byte[] data, int count, string separator)
	{
		return FormatHexWithSeparatorOptions(data, count, separator, false);
	}

	/// <summary>
	/// Hex of the first bytes with a separator before each byte or between them
	/// </summary>
	public static string FormatHexWithSeparatorOptions(byte[] data, int count, string separator, bool before)
	{
		// A null array, a zero count or a negative count gives an empty string.
		if (count == 0 || data == null)
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder(count * 3 + 64);

		// The count is clamped to the array length.
		for (int i = 0; i < count && i < data.Length; i++)
		{
			if (before)
			{
				sb.Append(separator);
			}

			sb.Append(data[i].ToString(ResourceStrings.GetString(-194188353)));

			// Separators go only between bytes: 2 of 3 bytes give two bytes and one separator.
			if (!before && i < count - 1 && i < data.Length - 1)
			{
				sb.Append(separator);
			}
		}

		return sb.ToString();
	}

	/// <summary>
	/// Hex of the first list bytes with a separator
	/// </summary>
	public static string FormatHexList(List<byte> data, int count, string separator, bool before)
	{
		return FormatHexListOptions(data, count, separator, before);
	}

	/// <summary>
	/// Hex of the first list bytes with a separator between them
	/// </summary>
	public static string FormatHexListWithSeparator(List<byte> data, int count, string separator)
	{
		return FormatHexListOptions(data, count, separator, false);
	}

	/// <summary>
	/// Hex of the first list bytes with a separator before each byte or between them
	/// </summary>
	public static string FormatHexListOptions(List<byte> data, int count, string separator, bool before)
	{
		if (count == 0 || data == null)
		{
			return string.Empty;
		}

		// separator.Length is read before the loop, so a null separator throws here even when
		// before is false.
		StringBuilder sb = new StringBuilder(count * (2 + separator.Length) + 64);

		for (int i = 0; i < count && i < data.Count; i++)
		{
			if (before)
			{
				sb.Append(separator);
			}

			sb.Append(data[i].ToString(ResourceStrings.GetString(-194188353)));

			if (!before && i < count - 1 && i < data.Count - 1)
			{
				sb.Append(separator);
			}
		}

		return sb.ToString();
	}

	/// <summary>
	/// Text of UTF-8 bytes
	/// </summary>
	public static string GetUtf8String(byte[] data)
	{
		return Encoding.UTF8.GetString(data, 0, data.Length);
	}

	/// <summary>
	/// True when every character is a hex digit
	/// </summary>
	public static bool IsHexString(string text)
	{
		// An empty string returns true.
		for (int i = 0; i < text.Length; i++)
		{
			if (!IsHexDigit(text[i]))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// True for 0-9, a-f and A-F
	/// </summary>
	public static bool IsHexDigit(char c)
	{
		int letterA = Convert.ToInt32('A');
		int digitZero = Convert.ToInt32('0');
		// Upper-casing first lets one range test cover both a-f and A-F.
		int code = Convert.ToInt32(char.ToUpper(c));

		// Character codes 65 to 70, that is A to F.
		if (code >= letterA && code < letterA + 6)
		{
			return true;
		}

		if (code >= digitZero && code < digitZero + 10)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Parses one or two hex digits
	/// </summary>
	private static byte ParseHexByte(string text)
	{
		if (text.Length > 2 || text.Length <= 0)
		{
			throw new ArgumentException(ResourceStrings.GetString(-194188378));
		}

		// Two hex digits always fit a byte, with FF = 255 at most.
		return byte.Parse(text, NumberStyles.HexNumber);
	}

	/// <summary>
	/// Parses a boolean, false when unknown
	/// </summary>
	public static bool ParseBool(string text)
	{
		bool value;

		if (TryParseBool(text, out value))
		{
			return value;
		}

		// Unknown text also gives false; use TryParseBool to tell unknown text from false.
		return false;
	}

	/// <summary>
	/// Looks the text up in the known true and false words
	/// </summary>
	public static bool TryParseBool(string text, out bool value)
	{
		bool found = false;
		// The text is trimmed, lower-cased and wrapped in the same resource string on both sides
		// before it is searched for; a null text throws.
		string key = ResourceStrings.GetString(-194191036) + text.Trim().ToLower() + ResourceStrings.GetString(-194191036);

		value = false;

		// The true list is checked first, so a key found in both lists counts as true.
		if (ResourceStrings.GetString(-194188688).IndexOf(key) >= 0)
		{
			value = true;
			found = true;
		}
		else if (ResourceStrings.GetString(-194188694).IndexOf(key) >= 0)
		{
			value = false;
			found = true;
		}

		return found;
	}

	/// <summary>
	/// Parses an integer, false for null or blank text
	/// </summary>
	public static bool TryParseInt(string text, out int value)
	{
		int end = 0;

		value = 0;

		// Only this overload checks for null; ParseInt and TryParseIntRef throw on null.
		if (text == null)
		{
			return false;
		}

		text = text.Trim();

		if (text.Length == 0)
		{
			return false;
		}

		// Any non-blank text returns true, even text without digits, such as "q", which gives 0.
		return TryParseIntCore(text, ref value, ref end);
	}

	/// <summary>
	/// Parses an integer
	/// </summary>
	public static int ParseInt(string text)
	{
		int value = 0;
		int end = 0;

		// The result is ignored; parsing stops at the first bad character, so "12ab" gives 12.
		TryParseIntCore(text, ref value, ref end);

		return value;
	}

	/// <summary>
	/// Parses an integer
	/// </summary>
	public static bool TryParseIntRef(string text, ref int value)
	{
		int end = 0;
		return TryParseIntCore(text, ref value, ref end);
	}

	/// <summary>
	/// Parses a signed decimal, 0x hex or 0b binary integer up to the first invalid character
	/// </summary>
	/// <param name="text">Text to parse</param>
	/// <param name="value">Parsed value</param>
	/// <param name="end">Position after the parsed characters</param>
	/// <returns>True</returns>
	public static bool TryParseIntCore(string text, ref int value, ref int end)
	{
		int result = 0;
		int length = text.Length;
		int pos = 0;
		int sign = 1;
		int radix = 10;
		int digit = 0;
		bool valid = true;

		end = 0;

		// Only spaces are skipped, not tabs.
		while (pos < length && text[pos] == ' ')
		{
			pos++;
		}

		// Each minus sign flips the sign, so "--5" gives 5.
		while (pos < length && text[pos] == '-')
		{
			pos++;
			sign *= -1;
		}

		// Leading zeros are dropped before the radix letter, so "0x1F" and "x1F" both read as hex.
		while (pos < length && text[pos] == '0')
		{
			pos++;
		}

		// Only lower-case x and b select a radix.
		if (pos < length && text[pos] == 'x')
		{
			radix = 16;
			pos++;
		}
		else if (pos < length && text[pos] == 'b')
		{
			radix = 2;
			pos++;
		}

		while (pos < length && valid)
		{
			char c = text[pos];

			if (c >= '0' && c <= '9')
			{
				digit = c - '0';
			}
			else if (c >= 'a' && c <= 'f')
			{
				digit = c - 'a' + 10;
			}
			else if (c >= 'A' && c <= 'F')
			{
				digit = c - 'A' + 10;
			}
			else
			{
				valid = false;
			}

			// A digit not valid in the radix ends the parse, so "0b102" gives 2 and stops at the
			// last character.
			if (!valid || digit >= radix)
			{
				valid = false;
			}
			else
			{
				// Overflow is not checked; in an unchecked context, large values wrap around.
				result = result * radix + digit;
				pos++;
			}
		}

		// The sign is applied only after all digits are read.
		value = result * sign;
		// end is the index of the first character not consumed, or the full length if all were
		// consumed.
		end = pos;
		return true;
	}
}
