using System.Security.Cryptography;

/// <summary>
/// Symmetric cipher on AES (CBC, PKCS7). The 16-byte table is mixed into the key and the number
/// into the IV, so both sides need the same key, IV, table and number.
/// </summary>
public sealed class BlockCipher
{
    private byte[] key = new byte[16];
    private byte[] iv = new byte[16];
    private byte[] table = new byte[16];

    /// <summary>
    /// Makes a random key and IV and sets them
    /// </summary>
    public void GenerateKey(out byte[] newKey, out byte[] newIv)
    {
        newKey = RandomNumberGenerator.GetBytes(16);
        newIv = RandomNumberGenerator.GetBytes(16);
        SetKey(newKey, newIv);
    }

    /// <summary>
    /// Sets the key and IV
    /// </summary>
    public void SetKey(byte[] newKey, byte[] newIv)
    {
        key = (byte[])newKey.Clone();
        iv = (byte[])newIv.Clone();
    }

    /// <summary>
    /// Takes the table
    /// </summary>
    public void SetTable(byte[] newTable)
    {
        table = (byte[])newTable.Clone();
    }

    /// <summary>
    /// Encrypts
    /// </summary>
    public void Encrypt(uint number, byte[] plain, out byte[] cipher)
    {
        using (Aes aes = Create(number))
        {
            cipher = aes.EncryptCbc(plain, aes.IV);
        }
    }

    /// <summary>
    /// Decrypts; a wrong key, table or number fails with a CryptographicException or gives other
    /// bytes
    /// </summary>
    public void Decrypt(uint number, byte[] cipher, out byte[] plain)
    {
        using (Aes aes = Create(number))
        {
            plain = aes.DecryptCbc(cipher, aes.IV);
        }
    }

    private Aes Create(uint number)
    {
        byte[] mixedKey = new byte[16];
        byte[] mixedIv = (byte[])iv.Clone();
        for (int i = 0; i < 16; i++)
        {
            mixedKey[i] = (byte)(key[i] ^ table[i]);
        }
        for (int i = 0; i < 4; i++)
        {
            mixedIv[i] ^= (byte)(number >> (8 * i));
        }
        Aes aes = Aes.Create();
        aes.Key = mixedKey;
        aes.IV = mixedIv;
        return aes;
    }
}
