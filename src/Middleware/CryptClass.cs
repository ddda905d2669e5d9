/*
 * Turns strings into Base64 text and back with AES. The constructor hashes a fixed phrase with
 * SHA-256 into the key, which is the only state shared between calls. Each encryption draws a
 * fresh IV and writes it in front of the cipher text, and decryption reads it back from there.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Middleware
{
    /// <summary>
    /// Encrypts the strings kept in PlayerPrefs: AES with a key made from a fixed phrase, a random
    /// IV in front of the cipher text, all in Base64. DecryptStr returns "" for what it cannot read.
    /// </summary>
    public class CryptClass
    {
        private const string KEY_PHRASE = "PlayerPrefs.UserInfo.Key";

        private byte[] m_Key;

        public CryptClass()
        {
            using (SHA256 sha = SHA256.Create())
            {
                // SHA-256 yields 32 bytes, so AES runs with a 256-bit key.
                m_Key = sha.ComputeHash(Encoding.UTF8.GetBytes(KEY_PHRASE));
            }
        }

        public string EncryptStr(string plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_Key;
                // A new IV per call makes the same text encrypt to a different string each time.
                aes.GenerateIV();
                // A null input is encrypted as an empty string.
                byte[] data = Encoding.UTF8.GetBytes(plain ?? string.Empty);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                return Convert.ToBase64String(result);
            }
        }

        public string DecryptStr(string cipher)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipher);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = m_Key;
                    // BlockSize is 128 bits, so the first 16 bytes are the IV. Shorter input makes
                    // BlockCopy throw.
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                    aes.IV = iv;
                    byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception)
            {
                // Null, bad Base64, a short input or bad padding all end here, indistinguishable
                // from an empty plain text.
                return string.Empty;
            }
        }
    }
}
