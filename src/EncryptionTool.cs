using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encryption of the bodies exchanged with the game server: AES-128 in CBC mode with PKCS7
/// padding over the UTF-8 text, carried as Base64 text. The key and IV are settings of this class.
/// </summary>
public static class EncryptionTool
{
    /// <summary>
    /// 16 bytes (AES-128).
    /// </summary>
    public static byte[] Key = Encoding.ASCII.GetBytes("q7Lm2Xv9Rt4Kp8Wz");

    /// <summary>
    /// 16 bytes, the AES block size.
    /// </summary>
    public static byte[] IV = Encoding.ASCII.GetBytes("B3nH6yQe1Jd5Fs0C");

    /// <summary>
    /// Encrypts the text and returns it as Base64; null or empty text gives an empty string.
    /// </summary>
    public static string AES_encrypt(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        using (Aes aes = CreateAes())
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
            return Convert.ToBase64String(cipher);
        }
    }

    /// <summary>
    /// Decrypts Base64 text made by AES_encrypt. Null or empty text gives an empty string, as does
    /// text that is not Base64 ciphertext of this key (an answer the server did not encrypt, an
    /// error page...), so the callers see no body.
    /// </summary>
    public static string AES_decrypt(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        try
        {
            byte[] cipher = Convert.FromBase64String(text.Trim());
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
        catch (FormatException)
        {
            return string.Empty;
        }
        catch (CryptographicException)
        {
            return string.Empty;
        }
    }

    private static Aes CreateAes()
    {
        Aes aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = Key;
        aes.IV = IV;
        return aes;
    }
}
