/*
 * Output is laid out as IV, then cipher text, then a 32-byte HMAC-SHA256 tag over the bytes before
 * it. Decrypt checks the tag before any decryption, so it rejects altered or foreign text early.
 * Example: a 5-character text pads to one 16-byte block, giving 16 + 16 + 32 = 64 bytes, which is
 * 88 base64 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the save text: AES-CBC with a fresh IV, then an HMAC over IV and cipher text, all in
/// base64. Decrypt throws on any text it did not make.
/// </summary>
public static class AES
{
    const string key = "p7Hs2QeLr9Vw4Xk1Tz6Nb3Md8Fj5Ga0C";
    const string macKey = "Wd4Kq9Zr2Ty7Lm5Xn8Bv1Hc6Pf3Js0Ge";

    public static string Encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            byte[] data = new byte[aes.IV.Length + cipher.Length + 32];
            aes.IV.CopyTo(data, 0);
            cipher.CopyTo(data, aes.IV.Length);
            // The tag covers the IV as well as the cipher text, so swapping in another IV also
            // fails the check.
            Sign(data, aes.IV.Length + cipher.Length).CopyTo(data, aes.IV.Length + cipher.Length);
            return Convert.ToBase64String(data);
        }
    }

    public static string Decrypt(string text)
    {
        byte[] data = Convert.FromBase64String(text);
        int length = data.Length - 32;
        // At least 32 bytes must come before the tag: a 16-byte IV plus one cipher block. Text
        // that is not base64 throws a FormatException earlier, from Convert.
        if (length < 32 || !CryptographicOperations.FixedTimeEquals(Sign(data, length), new ReadOnlySpan<byte>(data, length, 32)))
        {
            throw new CryptographicException("Not a save made by this game");
        }
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(key);
            return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, length - 16), new ReadOnlySpan<byte>(data, 0, 16)));
        }
    }

    static byte[] Sign(byte[] data, int length)
    {
        return HMACSHA256.HashData(Encoding.UTF8.GetBytes(macKey), new ReadOnlySpan<byte>(data, 0, length));
    }
}
