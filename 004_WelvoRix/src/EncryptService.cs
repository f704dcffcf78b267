/*
 * Encrypts and decrypts strings with AES, using the UTF-8 bytes of the caller's key string
 * directly as the raw key. Encrypt creates a fresh IV, puts it in front of the ciphertext and
 * returns Base64. Decrypt splits that same layout back apart. The methods share no state, so text
 * round-trips only when both calls get the same key string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WelvoRix
{
    public class EncryptService
    {
        public static string Encrypt(string plainText, string key)
        {
            string encryptString = "";
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            using (Aes aesAlg = Aes.Create())
            {
                // The UTF-8 key bytes must total 16, 24 or 32, or this setter throws; a
                // 16-character ASCII key selects AES-128.
                aesAlg.Key = keyBytes;
                aesAlg.GenerateIV();
                byte[] iv = aesAlg.IV;

                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                // The default CBC mode with PKCS7 padding pads to whole blocks. A 3-byte plaintext
                // becomes 16 bytes, so the IV plus ciphertext is 32 bytes and 44 Base64
                // characters.
                byte[] encrypted = aesAlg.CreateEncryptor().TransformFinalBlock(plainBytes, 0,
                 plainBytes.Length);

                byte[] combinedIvCt = new byte[iv.Length + encrypted.Length];
                Array.Copy(iv, 0, combinedIvCt, 0, iv.Length);
                Array.Copy(encrypted, 0, combinedIvCt, iv.Length, encrypted.Length);
                string base64 = Convert.ToBase64String(combinedIvCt);
                Console.WriteLine(base64);
                encryptString = base64;
            }
            return encryptString;
        }

        public static string Decrypt(string encryptedString, string key)
        {
            string decryptString = "";
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            byte[] combinedIvCt = Convert.FromBase64String(encryptedString);
            byte[] iv = new byte[16];
            // Input that decodes to fewer than 16 bytes makes this length negative, and the
            // allocation throws.
            byte[] cipherText = new byte[combinedIvCt.Length - 16];
            Array.Copy(combinedIvCt, 0, iv, 0, iv.Length);
            Array.Copy(combinedIvCt, iv.Length, cipherText, 0,
            cipherText.Length);
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = keyBytes;
                aesAlg.IV = iv;
                byte[] decrypted = aesAlg.CreateDecryptor().
                TransformFinalBlock(cipherText, 0, cipherText.Length);
                decryptString = Encoding.UTF8.GetString(decrypted);
            }
            return decryptString;
        }
    }
}
