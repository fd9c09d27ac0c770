using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// Encryption of the values the game stores (PlayerPrefs entries, save files, cloud saves):
    /// AES with a key hashed from the given key (SHA-256) and a random IV before the cipher.
    /// </summary>
    public static class SecurePlayerPrefs
    {
        /// <summary>
        /// Whether PlayerPrefs has an entry under the key (encrypted values are stored under their
        /// plain key).
        /// </summary>
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// Encrypt the text with the key; the result is Base64 text (IV, cipher).
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                byte[] data = new byte[aes.IV.Length + cipher.Length];
                Array.Copy(aes.IV, data, aes.IV.Length);
                Array.Copy(cipher, 0, data, aes.IV.Length, cipher.Length);
                return System.Convert.ToBase64String(data);
            }
        }

        /// <summary>
        /// Decrypt what Encrypt made with the same key. False (and empty text) when the input is not
        /// such a text or the key is not the one it was encrypted with.
        /// </summary>
        public static bool TryDecrypt(string cipher, string key, out string text)
        {
            text = string.Empty;
            try
            {
                byte[] data = System.Convert.FromBase64String(cipher);
                using (Aes aes = CreateAes(key))
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(data, iv, iv.Length);
                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        text = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
                    }
                }
                return true;
            }
            catch (Exception)
            {
                text = string.Empty;
                return false;
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }
    }
}
