/// <summary>
/// Reverses a byte stream cipher in place and returns the same array. Each byte is XORed with
/// seed[1], the previous input byte plus 3, and one byte from a rand-style generator.
/// </summary>
internal static class Decryptor
{
    public static byte[] Decrypt(byte[] seed, byte[] data)
    {
        byte yy;
        byte x0 = seed[1];
        int spanLen = data.Length;
        byte key = (byte)(spanLen + 11 ^ x0 + 7);
        int pRand = (seed[0] | (seed[2] << 8)) + (key << 3);
        ushort random = 0;
        for (int i = 0; i < spanLen; i++)
        {
            if ((i & 1) == 0)
            {
                pRand = pRand * 214013 + 2531011;
                random = (ushort)(pRand >> 16);
            }
            yy = (byte)random;
            // The low byte serves the even position and the high byte the following odd one.
            random >>= 8;
            byte val = data[i];
            data[i] = (byte)(val ^ x0 ^ (key + 3) ^ yy);        
            key = val;
        }
        return data;
    }
}
