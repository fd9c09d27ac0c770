using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// Encryption of the values the game stores (PlayerPrefs entries, save files, cloud saves):
    /// AES-GCM with a key derived from the given key (PBKDF2-SHA256 over a random salt).
    /// </summary>
    public static class SecurePlayerPrefs
    {
        private const int SaltSize = 16;
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 10000;

        /// <summary>
        /// Whether PlayerPrefs has an entry under the key (encrypted values are stored under their
        /// plain key).
        /// </summary>
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// Encrypt the text with the key; the result is Base64 text (salt, nonce, tag, cipher).
        /// Each call gives a different result for the same text.
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
            byte[] data = new byte[SaltSize + NonceSize + TagSize + plain.Length];
            RandomNumberGenerator.Fill(new Span<byte>(data, 0, SaltSize + NonceSize));
            byte[] derivedKey = DeriveKey(key, data);
            using (AesGcm aes = new AesGcm(derivedKey, TagSize))
            {
                aes.Encrypt(new ReadOnlySpan<byte>(data, SaltSize, NonceSize), plain,
                    new Span<byte>(data, SaltSize + NonceSize + TagSize, plain.Length),
                    new Span<byte>(data, SaltSize + NonceSize, TagSize));
            }
            return System.Convert.ToBase64String(data);
        }

        /// <summary>
        /// Decrypt what Encrypt made with the same key. False (and empty text) when the input is not
        /// such a text or the key is not the one it was encrypted with.
        /// </summary>
        public static bool TryDecrypt(string cipher, string key, out string text)
        {
            text = string.Empty;
            if (string.IsNullOrEmpty(cipher)) return false;

            byte[] data = new byte[cipher.Length];
            int length;
            if (!System.Convert.TryFromBase64String(cipher, data, out length) || length < SaltSize + NonceSize + TagSize)
                return false;

            int plainLength = length - SaltSize - NonceSize - TagSize;
            byte[] plain = new byte[plainLength];
            try
            {
                using (AesGcm aes = new AesGcm(DeriveKey(key, data), TagSize))
                {
                    aes.Decrypt(new ReadOnlySpan<byte>(data, SaltSize, NonceSize),
                        new ReadOnlySpan<byte>(data, SaltSize + NonceSize + TagSize, plainLength),
                        new ReadOnlySpan<byte>(data, SaltSize + NonceSize, TagSize), plain);
                }
                text = Encoding.UTF8.GetString(plain);
                return true;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        private static byte[] DeriveKey(string key, byte[] data)
        {
            byte[] salt = new byte[SaltSize];
            Array.Copy(data, salt, SaltSize);
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(key ?? string.Empty), salt, Iterations, HashAlgorithmName.SHA256, KeySize);
        }
    }
}
