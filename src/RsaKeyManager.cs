/*
 * Produces and opens hybrid-encrypted messages. A fresh BlockCipher key and IV are encrypted under
 * a 1024-bit RSA modulus, the message itself is encrypted with BlockCipher, and both are packed
 * with sender, time and an optional signature into labelled text fields. Keys are XML files named
 * from a key name plus a suffix in one of two directories. DecryptMessage parses that text with
 * JsonPathParser, optionally verifies the signature over the 128-byte RSA block, then recovers key
 * and IV and decrypts the rest; errors go to the LogHandler and give an empty result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public sealed class RsaKeyManager
{
    public delegate void LogHandler(bool isError, string message);

    /// <summary>
    /// Receives (true, text) for each error; when null, errors are silent.
    /// </summary>
    private LogHandler Display;
    private string privateKey;
    private string publicKey;
    private UnicodeEncoding enc = new UnicodeEncoding();
    private string keyPath = string.Empty;
    private string keyPath2 = string.Empty;
    /// <summary>
    /// Passed to SetTable by both EncryptMessage and DecryptMessage, so both sides must see the
    /// same contents.
    /// </summary>
    private byte[] table = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    public RsaKeyManager()
    {

    }

    public string GetPrivateDirectory()
    {
        return keyPath;
    }

    /// <summary>
    /// Also becomes the public directory while that one is still empty; a later SetPublicDirectory
    /// still overrides it.
    /// </summary>
    public void SetPrivateDirectory(string path)
    {
        keyPath = path;
        if (string.IsNullOrEmpty(keyPath2))
            keyPath2 = keyPath;
    }

    public string GetPublicDirectory()
    {
        return keyPath2;
    }

    public void SetPublicDirectory(string path)
    {
        keyPath2 = path;
    }

    public void SetLogHandler(LogHandler handler)
    {
        Display = handler;
    }

    private void ReportError(string message)
    {
        if (Display != null)
            Display(true, message);
    }

    /// <summary>
    /// Appends a different resource-string suffix for each directory. Parts are concatenated
    /// directly, so a directory needs its own trailing separator.
    /// </summary>
    private string BuildKeyPath(bool inPrivateDir, string name)
    {
        string str = string.Empty;
        if (inPrivateDir)
            str = keyPath + name + ResourceStrings.GetString(-194187135);
        else
            str = keyPath2 + name + ResourceStrings.GetString(-194187086);

        return str;
    }

    private string GetPrivateDirFile(string name) 
    {
        return BuildKeyPath(true, name);
    }

    private string GetPublicDirFile(string name) 
    {
        return BuildKeyPath(false, name);
    }

    /// <summary>
    /// True if either file of the pair exists.
    /// </summary>
    public bool KeyPairExists(string name)
    {
        if (File.Exists(GetPublicDirFile(name)))
            return true;
        if (File.Exists(GetPrivateDirFile(name)))
            return true;
        return false;
    }

    public bool PrivateKeyExists(string name)
    {
        if (File.Exists(GetPrivateDirFile(name)))
            return true;
        return false;
    }

    /// <summary>
    /// The full private XML goes to the file named by BuildKeyPath(false, name), and the public XML
    /// goes to the one named by BuildKeyPath(true, name). SignData and DecryptMessage read the
    /// first; EncryptMessage and VerifySignatureFromFile read the second. Existing files are
    /// overwritten.
    /// </summary>
    public void GenerateKeyPair(string name)
    {
        RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider(1024);
        privateKey = rSACryptoServiceProvider.ToXmlString(true);
        publicKey = rSACryptoServiceProvider.ToXmlString(false);

        File.WriteAllText(GetPublicDirFile(name), privateKey);
        File.WriteAllText(GetPrivateDirFile(name), publicKey);
    }

    /// <summary>
    /// Removes whichever files exist and always returns 0.
    /// </summary>
    public int DeleteKeyPair(string name)
    {
        if (File.Exists(GetPublicDirFile(name)))
            File.Delete(GetPublicDirFile(name));
        if (File.Exists(GetPrivateDirFile(name)))
            File.Delete(GetPrivateDirFile(name));
        return 0;
    }

    /// <summary>
    /// Returns the message text, or an empty string when a key file or the sender is missing, in
    /// which case packed stays a one-byte array. A recipient that starts with the marker string is
    /// treated as inline key text and its modulus is read from it; otherwise the recipient's key
    /// file must exist.
    /// </summary>
    public string EncryptMessage(string sender, string recipient, string message, bool includeSenderKey, bool sign, out byte[] packed)
    {
        packed = new byte[1];
        bool recipientIsKey = false;
        if (recipient.IndexOf(ResourceStrings.GetString(-194187102)) == 0)
            recipientIsKey = true;
        else if (!File.Exists(GetPrivateDirFile(recipient)))
            return string.Empty;

        RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider(1024);
        // The exponent of this newly generated key is kept; only the modulus is replaced by the
        // recipient's.
        var keyParameters = rSACryptoServiceProvider.ExportParameters(false);
        if (recipientIsKey)
            keyParameters.Modulus = ParseModulus(recipient);
        else
            keyParameters.Modulus = ReadModulusFromFile(GetPrivateDirFile(recipient));
        rSACryptoServiceProvider.ImportParameters(keyParameters);

        string senderKey = string.Empty;
        if (includeSenderKey)
        {
            if (string.IsNullOrEmpty(sender))
                return string.Empty;
            if (!File.Exists(GetPrivateDirFile(sender)))
                return string.Empty;
            senderKey = File.ReadAllText(GetPrivateDirFile(sender));
        }

        byte[] plainBytes = enc.GetBytes(message);
        BlockCipher cipherPair = new BlockCipher();
        byte[] key;
        byte[] IV;
        // Holds the key followed by the IV; DecryptMessage expects 16 bytes of each after RSA
        // decryption.
        List<byte> keyMaterial = new List<byte>();
        cipherPair.GenerateKey(out key, out IV);
        keyMaterial.AddRange(key);
        keyMaterial.AddRange(IV);

        // Uses PKCS#1 v1.5 padding. With a 1024-bit modulus the result is 128 bytes, which
        // DecryptMessage splits off by that length.
        byte[] encryptedKey = rSACryptoServiceProvider.Encrypt(keyMaterial.ToArray(), false);

        byte[] encryptedData;
        byte[] encryptedSig = null;
        if (sign)
        {
            if (string.IsNullOrEmpty(sender))
                return string.Empty;

            // The signature covers the RSA-encrypted key block, not the message. Signing comes
            // before the symmetric step, so a missing signing key leaves packed at one byte.
            encryptedSig = SignData(sender, encryptedKey);
            if (encryptedSig == null)
                return string.Empty;
        }

        cipherPair.SetTable(table);
        cipherPair.SetKey(key, IV);
        // DecryptMessage uses the same constant.
        cipherPair.Encrypt(77621u, plainBytes, out encryptedData);

        List<byte> packedBytes = new List<byte>();
        packedBytes.AddRange(encryptedKey);
        packedBytes.AddRange(encryptedData);
        packed = packedBytes.ToArray();

        string fieldEnd = ResourceStrings.GetString(-194185386);
        string text = ResourceStrings.GetString(-194185380) + sender + fieldEnd;
        if (includeSenderKey)
        {
            text = text + ResourceStrings.GetString(-194185353) + senderKey + fieldEnd;
        }
        // The time is written in UTC with a format string.
        text = text + ResourceStrings.GetString(-194185371) + DateTime.Now.ToUniversalTime().ToString(ResourceStrings.GetString(-194185445)) + fieldEnd;
        text = text + ResourceStrings.GetString(-194185423) + Convert.ToBase64String(packedBytes.ToArray()) + fieldEnd;
        if (sign && encryptedSig != null)
        {
            text = text + ResourceStrings.GetString(-194185433) + Convert.ToBase64String(encryptedSig) + fieldEnd;
        }
        text += ResourceStrings.GetString(-194185259);

        return text;
    }

    /// <summary>
    /// Hashes data with SHA-1 and signs the hash with the key XML from BuildKeyPath(false, name).
    /// Returns null when that file is missing.
    /// </summary>
    public byte[] SignData(string name, byte[] data)
    {
        string path = GetPublicDirFile(name);
        if (!File.Exists(path))
            return null;
        RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider();
        SHA1Managed sHA1Managed = new SHA1Managed();

        rSACryptoServiceProvider.FromXmlString(File.ReadAllText(GetPublicDirFile(name)));
        var packedData = sHA1Managed.ComputeHash(data);
        return rSACryptoServiceProvider.SignHash(packedData, CryptoConfig.MapNameToOID(ResourceStrings.GetString(-194185277)));
    }

    public bool VerifySignature(string keyXml, byte[] data, byte[] signature)
    {
        RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider();
        SHA1Managed sHA1Managed = new SHA1Managed();

        rSACryptoServiceProvider.FromXmlString(keyXml);
        rSACryptoServiceProvider.VerifyData(data, (object)CryptoConfig.MapNameToOID(ResourceStrings.GetString(-194185277)), signature);
        var packedData = sHA1Managed.ComputeHash(data);
        // The returned value comes from VerifyHash over the SHA-1 hash of data; false means data
        // or signature does not match the key.
        return rSACryptoServiceProvider.VerifyHash(packedData, CryptoConfig.MapNameToOID(ResourceStrings.GetString(-194185277)), signature);
    }

    /// <summary>
    /// Reports an error and returns false when the key file for name is missing.
    /// </summary>
    public bool VerifySignatureFromFile(string name, byte[] data, byte[] signature)
    {
        if (!File.Exists(GetPrivateDirFile(name)))
        {
            ReportError(ResourceStrings.GetString(-194185272) + name + ResourceStrings.GetString(-194185326));
            return false;
        }
        return VerifySignature(File.ReadAllText(GetPrivateDirFile(name)), data, signature);
    }

    /// <summary>
    /// Returns the first value at path, or empty when nothing matches or the text does not parse.
    /// </summary>
    public string ReadSignedValue(string text, string path)
    {
        JsonPathParser parser = new JsonPathParser();
        JsonPathParser.ParseResult result = parser.Parse(text);
        if (result != JsonPathParser.ParseResult.Success)
        {
            ReportError(ResourceStrings.GetString(-194185295));
            return string.Empty;
        }

        return parser.SelectFirstOrEmpty(path);
    }

    /// <summary>
    /// Opens text from EncryptMessage with the private key in BuildKeyPath(false, keyName). The
    /// sender is set from the parsed text before any check, so callers see it even when a failure
    /// returns an empty string.
    /// </summary>
    public string DecryptMessage(string keyName, string message, out string sender, bool verify)
    {
        string str = string.Empty;
        string str2 = string.Empty;
        sender = string.Empty;

        if (!File.Exists(GetPublicDirFile(keyName)))
        {
            ReportError(ResourceStrings.GetString(-194185628) + str2.ToString() + ResourceStrings.GetString(-194185726) + keyName + ResourceStrings.GetString(-194185714) + GetPublicDirFile(keyName) + ResourceStrings.GetString(-194191234));
            return str;
        }
        RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider(1024);
        try
        {
            var text = File.ReadAllText(GetPublicDirFile(keyName));
            rSACryptoServiceProvider.FromXmlString(text);
        }
        catch (Exception ex)
        {
            ReportError(ResourceStrings.GetString(-194185519) + ex.Message + ResourceStrings.GetString(-194185525) + GetPublicDirFile(keyName) + ResourceStrings.GetString(-194185488));
            return str;
        }

        var parser = new JsonPathParser();
        var parseResult = parser.Parse(message);
        if (parseResult != JsonPathParser.ParseResult.Success)
        {
            ReportError(ResourceStrings.GetString(-194185476));
            return str;
        }

        str2 = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194189017));
        sender = str2;
        var r1 = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194185898));
        byte[] packedBytes;
        try
        {
            packedBytes = System.Convert.FromBase64String(r1);
        }
        catch (Exception)
        {
            ReportError(ResourceStrings.GetString(-194185890));
            return str;
        }
        // Anything shorter than one 128-byte RSA block cannot hold the key and is rejected.
        if (packedBytes.Length < 128)
        {
            ReportError(ResourceStrings.GetString(-194185890));
            return str;
        }

        var str4 = string.Empty;
        byte[] array2 = null;
        if (verify)
        {
            str4 = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194185975));
            if (string.IsNullOrEmpty(str4))
            {
                ReportError(ResourceStrings.GetString(-194185935));
                return str;
            }
            try
            {
                array2 = System.Convert.FromBase64String(str4);
            }
            catch (Exception)
            {
                ReportError(ResourceStrings.GetString(-194185766));
                return str;
            }
        }

        // The first 128 bytes are the RSA-encrypted key and IV; the rest is the BlockCipher
        // ciphertext.
        var list3 = new List<byte>();
        list3.AddRange(packedBytes);
        byte[] array3 = new byte[128];
        byte[] array4 = new byte[list3.Count - 128];
        list3.CopyTo(0, array3, 0, 128);
        list3.CopyTo(128, array4, 0, list3.Count - 128);
        if (verify)
        {
            // A sender key carried in the message takes precedence; otherwise the sender's stored
            // key file is used.
            var text2 = parser.SelectFirstOrEmpty(ResourceStrings.GetString(-194185845));
            if (!string.IsNullOrEmpty(text2))
            {
                if (!VerifySignature(text2, array3, array2))
                {
                    ReportError(ResourceStrings.GetString(-194185805));
                    return str;
                }
            }
            else if (!VerifySignatureFromFile(str2, array3, array2))
            {
                ReportError(ResourceStrings.GetString(-194186171));
                return str;
            }
        }

        try
        {
            // Bytes 0 to 15 become the key and 16 to 31 the IV; a shorter block throws and is
            // reported below.
            byte[] array5 = rSACryptoServiceProvider.Decrypt(array3, false);
            byte[] array6 = new byte[16];
            byte[] array7 = new byte[16];
            var list4 = new List<byte>();
            list4.AddRange(array5);
            list4.CopyTo(0, array6, 0, 16);
            list4.CopyTo(16, array7, 0, 16);
            var cipher2 = new BlockCipher();
            byte[] plainBytes;
            cipher2.SetTable(table);
            cipher2.SetKey(array6, array7);
            cipher2.Decrypt(77621u, array4, out plainBytes);
            str = enc.GetString(plainBytes);
        }
        catch (Exception ex)
        {
            ReportError(ResourceStrings.GetString(-194186225) + ex.Message);
            str = string.Empty;
        }

        return str;
    }

    /// <summary>
    /// Uses PKCS#1 v1.5 with the key in keyXml; decrypting needs its private part.
    /// </summary>
    public byte[] RsaDecrypt(byte[] data, string keyXml)
    {
        RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider(1024);
        rSACryptoServiceProvider.FromXmlString(keyXml);
        return rSACryptoServiceProvider.Decrypt(data, false);
    }

    public byte[] RsaEncrypt(byte[] data, string keyXml)
    {
        RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider(1024);
        rSACryptoServiceProvider.FromXmlString(keyXml);
        return rSACryptoServiceProvider.Encrypt(data, false);
    }

    private string ReadModulusText(string path)
    {
        return ReadTagFromFile(path, ResourceStrings.GetString(-194186204));
    }

    /// <summary>
    /// On bad Base64 an error is reported and a one-byte array is returned, which then becomes the
    /// modulus.
    /// </summary>
    private byte[] ReadModulusFromFile(string path)
    {
        byte[] array = new byte[1];
        string st = ReadModulusText(path);
        try
        {
            array = System.Convert.FromBase64String(st);
        }
        catch (Exception)
        {
            ReportError(ResourceStrings.GetString(-194186026));
        }
        return array;
    }

    private byte[] ParseModulus(string keyText)
    {
        byte[] array = new byte[1];
        string st = ExtractTag(keyText, ResourceStrings.GetString(-194186204));
        try
        {
            array = System.Convert.FromBase64String(st);
        }
        catch (Exception)
        {
            ReportError(ResourceStrings.GetString(-194186026));
        }
        return array;
    }

    /// <summary>
    /// A path that contains keyPath anywhere is read as it is; any other path is read relative to
    /// keyPath.
    /// </summary>
    private string ReadTagFromFile(string path, string tag)
    {
        string content = string.Empty;

        if (path.IndexOf(keyPath) >= 0)
            content = File.ReadAllText(path);
        else
            content = File.ReadAllText(keyPath + path);

        return ExtractTag(content, tag);
    }

    /// <summary>
    /// Strips three strings from the text: the first two are replaced by the third, which is then
    /// removed. It returns what lies between the first open tag and the first close tag built
    /// around tag. The close tag must start more than 100 characters after the start of the open
    /// tag, or the result is empty. With the open tag at 10 and the close tag at 90, the gap is 80
    /// and the result is empty. A close tag before the open tag also gives an empty result.
    /// </summary>
    private string ExtractTag(string text, string tag)
    {
        text = text.Replace(ResourceStrings.GetString(-194189487), ResourceStrings.GetString(-194190956)).Replace(ResourceStrings.GetString(-194191176), ResourceStrings.GetString(-194190956)).Replace(ResourceStrings.GetString(-194190956), string.Empty);
        string openTag = ResourceStrings.GetString(-194190600) + tag + ResourceStrings.GetString(-194190612);
        string closeTag = ResourceStrings.GetString(-194186004) + tag + ResourceStrings.GetString(-194190612);

        int start = text.IndexOf(openTag);
        int end = text.IndexOf(closeTag);
        var value = string.Empty;
        if (start >= 0 && end - start > 100)
            value = text.Substring(start + openTag.Length, end - (start + openTag.Length));
        return value;
    }
}
