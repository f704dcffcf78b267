/*
 * Encrypts UTF-16 text with AES using a key derived by Rfc2898DeriveBytes from a key string and a
 * salt. The output is Base64 of a 4-byte IV length, the IV, then the ciphertext. Encrypt and
 * Decrypt take the salt from the caller. EncryptV2 and DecryptV2 build the salt from the current
 * UTC hour, so a V2 payload decrypts only when both calls compute their salt in the same hour.
 * Both decrypt methods parse the header through ReadByteArray before streaming the rest through
 * the decryptor.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Security.Cryptography;
using System.IO;
using Newtonsoft.Json.Linq;

namespace WelvoRix
{
    public class clsFirmar
    {
        public static string Encrypt(string data, string Key, string Salt)
        {
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (Aes aesAlg = new AesManaged())
                {
                    // This uses the class's default iteration count and hash, and a salt shorter
                    // than 8 bytes makes the constructor throw. Encrypt and Decrypt must get the
                    // identical Key and Salt to derive the same 16-byte key.
                    Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(Key, Encoding.UTF8.GetBytes(Salt));
                    aesAlg.Key = rfc.GetBytes(16);
                    // Reading IV here makes AesManaged generate a random one. The length is
                    // written in BitConverter byte order, which ReadByteArray reads back the same
                    // way.
                    msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, 4);
                    msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // The text is encoded as UTF-16, so a 5-character string becomes 10 bytes,
                        // padded to one 16-byte block. With the 4-byte prefix and 16-byte IV the
                        // buffer is 36 bytes, or 48 Base64 characters.
                        byte[] dataBytes = Encoding.Unicode.GetBytes(data);
                        csEncrypt.Write(dataBytes, 0, dataBytes.Length);
                        csEncrypt.FlushFinalBlock();
                    }
                }

                // ToArray still works after the CryptoStream has been disposed, and by then
                // FlushFinalBlock has written the padded last block.
                return Convert.ToBase64String(msEncrypt.ToArray());
            }
        }

        public static string Decrypt(string data, string Key, string Salt)
        {
            using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(data)))
            {
                using (Aes aesAlg = new AesManaged())
                {
                    Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(Key, Encoding.UTF8.GetBytes(Salt));

                    aesAlg.Key = rfc.GetBytes(16);
                    // This moves the stream past the header so the CryptoStream below reads only
                    // ciphertext. An IV length other than 16 makes the setter throw.
                    aesAlg.IV = ReadByteArray(msDecrypt);

                    CryptoStream csDecrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(), CryptoStreamMode.Read);

                    StreamReader srDecrypt = new StreamReader(csDecrypt, Encoding.Unicode);
                    try
                    {
                        // A wrong key or salt usually shows up here as a CryptographicException
                        // from the padding check, which the catch rethrows unchanged.
                        string datadec = srDecrypt.ReadToEnd();
                        srDecrypt.Dispose();
                        csDecrypt.Dispose();
                        return datadec;
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }

        }

        public static string DecryptV2(string data, string Key)
        {
            #region Si estamos en el minuto 59 y el segundo es 56 o mayor, nos dormimos esperando que la hora cambie
            //El salt depende de la hora en curso; en los ultimos segundos de la hora dormimos el thread 6 segundos
            //para que el salt se calcule con la hora siguiente.
            if (DateTime.UtcNow.Minute == 59)
            {
                // This waits from second 56, one second later than EncryptV2's threshold of 55.
                // After the 6-second sleep the salt below is computed in the next hour.
                if (DateTime.UtcNow.Second >= 56)
                {
                    System.Threading.Thread.Sleep(6000);
                }
            }
            #endregion

            // Taking the floor of the total hours gives the same string for every moment in one
            // UTC hour. For example, 10:05 and 10:58 of a day share a salt, while 10:58 and 11:02
            // differ by one.
            string vsalt = Convert.ToUInt64(Math.Floor(DateTime.Now.ToUniversalTime().Subtract(new DateTime(850, 1, 1)).TotalHours)).ToString();

            using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(data)))
            {
                using (Aes aesAlg = new AesManaged())
                {
                    Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(Key, Encoding.UTF8.GetBytes(vsalt));

                    aesAlg.Key = rfc.GetBytes(16);
                    aesAlg.IV = ReadByteArray(msDecrypt);

                    CryptoStream csDecrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(), CryptoStreamMode.Read);

                    StreamReader srDecrypt = new StreamReader(csDecrypt, Encoding.Unicode);
                    try
                    {
                        string datadec = srDecrypt.ReadToEnd();
                        srDecrypt.Dispose();
                        csDecrypt.Dispose();
                        return datadec;
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }

        }

        public static string EncryptV2(string data, string Key)
        {
            #region Si estamos en el minuto 59 y el segundo es 55 o mayor, nos dormimos esperando que la hora cambie
            //El salt depende de la hora en curso; en los ultimos segundos de la hora dormimos el thread 6 segundos
            //para que el salt se calcule con la hora siguiente.
            if (DateTime.UtcNow.Minute == 59)
            {
                // Sleeping from second 55 resumes at second 1 or later of the next hour, so the
                // salt is not computed in the last seconds of an hour.
                if (DateTime.UtcNow.Second >= 55)
                {
                    System.Threading.Thread.Sleep(6000);
                }
            }
            #endregion

            #region Calcula el salt basado en las horas desde la fecha 850
            string vsalt = Convert.ToUInt64(Math.Floor(DateTime.Now.ToUniversalTime().Subtract(new DateTime(850, 1, 1)).TotalHours)).ToString();
            #endregion

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (Aes aesAlg = new AesManaged())
                {
                    // This salt is the same hour string DecryptV2 builds, so both sides derive the
                    // same key only when run in the same UTC hour.
                    Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(Key, Encoding.UTF8.GetBytes(vsalt));
                    aesAlg.Key = rfc.GetBytes(16);
                    msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, 4);
                    msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] dataBytes = Encoding.Unicode.GetBytes(data);
                        csEncrypt.Write(dataBytes, 0, dataBytes.Length);
                        csEncrypt.FlushFinalBlock();
                    }
                }

                return Convert.ToBase64String(msEncrypt.ToArray());
            }
        }

        /// <summary>
        /// Reads a 4-byte length, then that many bytes. The length is rejected if it is negative
        /// or, on a seekable stream, longer than what remains. For example, a header decoding to 16
        /// with 40 bytes left is accepted and returns the 16-byte IV.
        /// </summary>
        private static byte[] ReadByteArray(Stream s)
        {
            byte[] rawLength = new byte[4];
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new SystemException("Stream did not contain properly formatted byte array");
            }

            int length = BitConverter.ToInt32(rawLength, 0);
            if (length < 0 || (s.CanSeek && length > s.Length - s.Position))
            {
                throw new SystemException("Stream did not contain properly formatted byte array");
            }

            byte[] buffer = new byte[length];
            // A single Read must fill the buffer; a short read throws instead of retrying.
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new SystemException("Did not read byte array properly");
            }

            return buffer;
        }
    }
}
