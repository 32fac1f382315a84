using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Reversible text cipher for the local receipt files: AES with a fixed key, a random IV in front
/// of the cipher text, written as Base64.
/// </summary>
public static class StringCipher
{
    static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("ELLEDEX.IAP.LocalReceipts"));

    public static string Encrypt(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            byte[] cipher = aes.EncryptCbc(plain, aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
            return Convert.ToBase64String(result);
        }
    }

    public static string Decrypt(string cipherText)
    {
        byte[] data = Convert.FromBase64String(cipherText);
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            byte[] iv = new byte[aes.BlockSize / 8];
            Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
            byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
