using System;

/// <summary>
/// Byte and bit order conversions
/// </summary>
public static class EndianConverter
{
	/// <summary>
	/// Swaps the two bytes of a value
	/// </summary>
	public static ushort SwapUInt16(ushort value)
	{
		// Reversing the bytes GetBytes returns swaps them on either byte order; for example,
		// 0x1234 becomes 0x3412.
		return BitConverter.ToUInt16(ReverseBytes2(BitConverter.GetBytes(value)), 0);
	}

	/// <summary>
	/// Returns the first two bytes in reverse order
	/// </summary>
	public static byte[] ReverseBytes2(byte[] data)
	{
		// Only data[0] and data[1] are read; a shorter array throws and any extra bytes are
		// ignored.
		return new byte[] { data[1], data[0] };
	}

	/// <summary>
	/// Returns the first four bytes in reverse order
	/// </summary>
	public static byte[] ReverseBytes4(byte[] data)
	{
		// Only the first four bytes are read; a shorter array throws.
		return new byte[] { data[3], data[2], data[1], data[0] };
	}

	/// <summary>
	/// Reverses the bits of a byte
	/// </summary>
	public static byte ReverseBits(byte value)
	{
		// The nibbles are swapped, then the bit pairs, then single bits. For example, 0x01 becomes
		// 0x10, then 0x40, then 0x80.
		int result = value >> 4 | (value & 15) << 4;
		result = (result & 204) >> 2 | (result & 51) << 2;
		result = (result & 170) >> 1 | (result & 85) << 1;
		return (byte)result;
	}

	/// <summary>
	/// Reverses the bits of a 16 bit value
	/// </summary>
	public static ushort ReverseBitsUInt16(ushort value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		// Swapping the byte positions and reversing each byte reverses all 16 bits, whatever the
		// machine byte order.
		byte[] reversed = new byte[] { ReverseBits(bytes[1]), ReverseBits(bytes[0]) };
		return BitConverter.ToUInt16(reversed, 0);
	}

	/// <summary>
	/// Reads a big endian unsigned 16 bit value
	/// </summary>
	public static ushort ToUInt16BigEndian(byte[] data)
	{
		// data[0] is the high byte, so {0x12, 0x34} gives 0x1234; on a big-endian machine the
		// array is used as is.
		byte[] bytes = BitConverter.IsLittleEndian ? ReverseBytes2(data) : data;
		return BitConverter.ToUInt16(bytes, 0);
	}

	/// <summary>
	/// Reads a big endian 16 bit value
	/// </summary>
	public static short ToInt16BigEndian(byte[] data)
	{
		byte[] bytes = BitConverter.IsLittleEndian ? ReverseBytes2(data) : data;
		return BitConverter.ToInt16(bytes, 0);
	}

	/// <summary>
	/// Reads a big endian 32 bit value
	/// </summary>
	public static int ToInt32BigEndian(byte[] data)
	{
		byte[] bytes = BitConverter.IsLittleEndian ? ReverseBytes4(data) : data;
		return BitConverter.ToInt32(bytes, 0);
	}

	/// <summary>
	/// Reads a big endian unsigned 32 bit value
	/// </summary>
	public static uint ToUInt32BigEndian(byte[] data)
	{
		byte[] bytes = BitConverter.IsLittleEndian ? ReverseBytes4(data) : data;
		return BitConverter.ToUInt32(bytes, 0);
	}

	/// <summary>
	/// Big endian bytes of an unsigned 16 bit value
	/// </summary>
	public static byte[] GetBigEndianUInt16Bytes(ushort value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		if (!BitConverter.IsLittleEndian)
		{
			return bytes;
		}
		return ReverseBytes2(bytes);
	}

	/// <summary>
	/// Big endian bytes of a 16 bit value
	/// </summary>
	public static byte[] GetBigEndianInt16Bytes(short value)
	{
		// The cast keeps the bit pattern, so -2 becomes 0xFFFE, which gives {0xFF, 0xFE}.
		return GetBigEndianUInt16Bytes((ushort)value);
	}

	/// <summary>
	/// Big endian bytes of a 32 bit value
	/// </summary>
	public static byte[] GetBigEndianInt32Bytes(int value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		if (!BitConverter.IsLittleEndian)
		{
			return bytes;
		}
		return ReverseBytes4(bytes);
	}

	/// <summary>
	/// Big endian bytes of an unsigned 32 bit value
	/// </summary>
	public static byte[] GetBigEndianUInt32Bytes(uint value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		if (!BitConverter.IsLittleEndian)
		{
			return bytes;
		}
		return ReverseBytes4(bytes);
	}
}
