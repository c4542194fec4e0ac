/*
 * Encrypts strings with AES-CBC under one fixed key and decrypts them back. EncryptToString puts
 * the random IV that Aes.Create generates in front of the cipher text and Base64-encodes both.
 * DecryptString reads the first 16 bytes as that IV, so both methods must keep this layout.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Assets.Script.Plugin.Utilities
{
    /// <summary>AES for PlayerPrefs values: Base64 of a random IV followed by the cipher text.</summary>
    public class SimpleAES
    {
        /// <summary>
        /// SHA-256 gives a 32-byte key, so this is AES-256, and the key is the same on every run.
        /// </summary>
        private static readonly byte[] s_key = SHA256.HashData(Encoding.UTF8.GetBytes("carbon-prefs-key"));

        public string EncryptToString(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = s_key;
                byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
                // With the default PKCS7 padding, an empty or null text still yields one 16-byte
                // block.
                byte[] cipher = aes.EncryptCbc(plain, aes.IV);
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        /// <summary>Returns an empty string for text that is not ours.</summary>
        public string DecryptString(string encrypted)
        {
            try
            {
                byte[] all = Convert.FromBase64String(encrypted);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = s_key;
                    byte[] iv = new byte[16];
                    Array.Copy(all, iv, 16);
                    return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(all, 16, all.Length - 16), iv));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
