using System;
using System.Security.Cryptography;
using System.Text;

namespace BrineTia.Common
{
    /// <summary>
    /// Hashing and encryption of text. Both are deterministic: the same input always gives the same
    /// output, so a hash of an encrypted text can serve as a signature.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// SHA-1 of the text's UTF-8 bytes as 40 upper-case hex digits.
        /// </summary>
        public static string GetSha1HashCode(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        /// <summary>
        /// AES (CBC, PKCS7) of the text's UTF-8 bytes as Base64. The 256-bit key is the SHA-256 of
        /// the key text and the IV its MD5.
        /// </summary>
        public static string EncryptString(string plainText, string key)
        {
            try
            {
                byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                using (Aes aes = Aes.Create())
                using (SHA256 sha256 = SHA256.Create())
                using (MD5 md5 = MD5.Create())
                {
                    aes.Key = sha256.ComputeHash(keyBytes);
                    aes.IV = md5.ComputeHash(keyBytes);
                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                        return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
                    }
                }
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "plainText", plainText);
            }
        }
    }
}
