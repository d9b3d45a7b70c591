/*
 * Turns an integer id into a string read from an embedded resource and caches the result. On first
 * use it opens the resource, reads a key header and the assembly's public key token, and builds a
 * check value in helperVar from the calling stack frame. Each id is then XORed with a constant to
 * give a stream offset where a seed, a flagged length word and the encrypted bytes lie.
 * Decryptor.Decrypt, an optional token XOR and Decompress turn those bytes into text, all under
 * one lock on table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class ResourceStrings
{
    /// <summary>
    /// Once this cache holds 466 entries, the reader and key material are released. An uncached id
    /// after that reopens the resource, because data is null again.
    /// </summary>
    private readonly static Dictionary<int, string> table = new Dictionary<int, string>(466);
    private static BinaryReader data;
    private static byte[] keySpan;
    private static short keyLen;
    private static int helperVar;
    private static byte[] keyToken;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetString(int index)
    {
        string retVal;
        lock (table)
        {
            byte[] encSpan;
            int enclen0;
            // Repeats only for redirect entries: a length word of -2 means the next four bytes
            // hold another id, which is looked up again, cache first.
            while (true)
            {
                if (table.TryGetValue(index, out retVal))
                    return retVal;

                if (data == null)
                {
                    var currentAssembly = Assembly.GetExecutingAssembly();
                    helperVar = 1610370;
                    var dataStream = currentAssembly.GetManifestResourceStream("\u2006\u200A\u2000\u200B\u2003\u200A\u2006\u2007\u2003\u2003\u2006");
                    var skipFrames = 1;
                    var stackFrames = new StackTrace(skipFrames, false);
                    helperVar ^= 6470 | skipFrames;
                    skipFrames--;
                    var stackframe = stackFrames.GetFrame(skipFrames);
                    var method = (stackframe == null) ? null : stackframe.GetMethod();
                    helperVar ^= skipFrames + 128;
                    var type = (method != null) ? method.DeclaringType : null;
                    if (stackframe == null)
                        helperVar ^= 219315;
                    var condFlag = type == typeof(RuntimeMethodHandle);
                    helperVar ^= 160;
                    if (!condFlag)
                    {
                        condFlag = (type == null);
                        if (condFlag)
                            helperVar ^= 219283;
                    }
                    if ((condFlag) == (stackFrames != null))
                        helperVar ^= 32;
                    helperVar ^= 6502 | skipFrames + 1;
                    data = new BinaryReader(dataStream);
                    // A nonzero header length means one key span shared by all entries. Zero means
                    // a key length follows instead, and a key length of -1 means each entry
                    // carries its own length before its key.
                    var len = (short)(data.ReadInt16() ^ -23256);
                    if (len == 0)
                        keyLen = (short)(data.ReadInt16() ^ 12486);
                    else
                        keySpan = data.ReadBytes(len);

                    var asm = currentAssembly;
                    AssemblyName assemblyName;
                    try
                    {
                        assemblyName = asm.GetName();
                    }
                    catch
                    {
                        assemblyName = new AssemblyName(asm.FullName);
                    }
                    keyToken = assemblyName.GetPublicKeyToken();
                    if (keyToken != null && keyToken.Length == 0)
                        keyToken = null;

                    helperVar = helperVar & 268435314 ^ 6788;
                }
                var theOffset = index ^ -194190509;
                data.BaseStream.Position = theOffset;

                if (keySpan != null)
                    encSpan = keySpan;
                else
                {
                    short index1;
                    if (keyLen == -1)
                        index1 = (short)(data.ReadInt16() ^ -27158 ^ theOffset);
                    else
                        index1 = keyLen;

                    if (index1 == 0)
                        encSpan = null;
                    else
                        encSpan = data.ReadBytes(index1);
                }

                enclen0 = data.ReadInt32() ^ theOffset ^ 0x538DADFA;
                if (enclen0 != -2)
                    break;

                var skipBytes = data.ReadBytes(4);
                index = (skipBytes[2] | skipBytes[3] << 16 | skipBytes[0] << 8 | skipBytes[1] << 24) ^ -1401794042;
            }

            // Bit 31 marks one byte per character, bit 30 marks a compressed payload, and the low
            // 30 bits give the stored length.
            var byteChars = (enclen0 & int.MinValue) != 0;
            var dotnet2 = (enclen0 & 0x40000000) != 0;
            var len1 = enclen0 & 0x3FFFFFFF;
            var encryptedBytes = Decryptor.Decrypt(encSpan, data.ReadBytes(len1));

            // With helperVar at 1607814, the XOR runs only when a token exists; with any other
            // value the test flips.
            if ((keyToken == null) != (helperVar == 1607814))
            {
                for (var i = 0; i < len1; i++)
                {
                    // Each byte is XORed with token byte i mod 8, rotated left by three bits.
                    var k = keyToken[i & 7];
                    k = (byte) ((k << 3) | (k >> 5));
                    encryptedBytes[i] = (byte) (encryptedBytes[i] ^ k);
                }
            }
            var check = helperVar - 12;

            byte[] decryptedData;
            int decryptedLen;
            if (!dotnet2)
            {
                decryptedData = encryptedBytes;
                decryptedLen = len1;
            }
            else
            {
                // A compressed payload starts with its decoded length, whose bytes go from least
                // to most significant in the order 2, 3, 0, 1. Decompress starts right after these
                // four bytes.
                decryptedLen = encryptedBytes[2] | encryptedBytes[0] << 16 | encryptedBytes[3] << 8 | encryptedBytes[1] << 24;
                decryptedData = new byte[decryptedLen];
                Decompress(encryptedBytes, 4, decryptedData);
            }

            if (byteChars && check == 1607802)
            {
                var chars = new char[decryptedLen];
                for (var i = 0; i < decryptedLen; i++)
                    chars[i] = (char)decryptedData[i];
                retVal = new string(chars);
            }
            else
                retVal = Encoding.Unicode.GetString(decryptedData, 0, decryptedData.Length);

            check += 127 + (check & 3) << 5;

            // If check misses the expected value, the text is replaced by a hex number built from
            // the id and the length.
            if (check != 1611930)
                retVal = (index + len1 ^ 936568 ^ check & 1293).ToString("X");

            retVal = string.Intern(retVal);
            // Stored under the final id, which after a redirect is the target's id, so the
            // original id goes through the redirect again on the next call.
            table.Add(index, retVal);
            if (table.Count == 466)
            {
                data.Close();
                data = null;
                keyToken = null;
                keySpan = null;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Expands LZ-style data. Each control byte gives flags for the next eight items, low bit
    /// first. A clear flag copies one literal byte. A set flag reads two bytes: the top six bits
    /// plus 3 give the length (3 to 66) and the low ten bits give the distance back in dest. For
    /// example, 0x08 0x05 copies 5 bytes from 5 back, and overlapping copies repeat recent bytes.
    /// The method returns -1 if the distance reaches before the start of dest.
    /// </summary>
    private static int Decompress(byte[] source, int srcIdx, byte[] dest)
    {
        var dstIdx = 0;
        var ctrlByte = 0;
        var ctrlFlagMask = 128;
        var destLen = dest.Length;
        while (dstIdx < destLen)
        {
            // The mask starts at 128, so the first shift reaches 256 and loads the first control
            // byte.
            if ((ctrlFlagMask = ctrlFlagMask << 1) == 256)
            {
                ctrlFlagMask = 1;
                ctrlByte = source[srcIdx++];
            }
            if ((ctrlByte & ctrlFlagMask) != 0)
            {
                var copyLength = (source[srcIdx] >> 2) + 3;
                var copySource = ((source[srcIdx] << 8) | source[srcIdx + 1]) & 0x3FF;
                srcIdx += 2;
                var copySrcIdx = dstIdx - copySource;
                if (copySrcIdx < 0)
                    return -1;
                while (--copyLength >= 0 && dstIdx < destLen)
                    dest[dstIdx++] = dest[copySrcIdx++];
            }
            else
                dest[dstIdx++] = source[srcIdx++];
        }
        return 0;
    }
}
