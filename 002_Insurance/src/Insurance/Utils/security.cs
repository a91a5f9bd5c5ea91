/*
 * Each call hashes the setting with SHA-256 into a 32-byte key. Encrip puts a fresh random IV in
 * front of the ciphertext before encoding, and DesEncrip undoes the encoding, reads that IV back
 * off the front and decrypts the rest.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Insurance.Utils
{
    // Cifrado simetrico (AES) en texto apto para URL; la llave sale del setting SecurityKey
    public static class security
    {
        private static byte[] Key()
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["SecurityKey"]));
            }
        }

        public static string Encrip(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                aes.GenerateIV();
                using (var stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    // Disposing the CryptoStream flushes the final padded block into the stream
                    // before ToArray reads it.
                    using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(text);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(stream.ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                }
            }
        }

        public static string DesEncrip(string text)
        {
            var base64 = text.Replace('-', '+').Replace('_', '/');
            // Restores the stripped padding: a 22-character string gets (4 - 22 % 4) % 4 = 2 '='
            // signs, and a length divisible by 4 gets none.
            var data = Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                // BlockSize is 128 bits, so the first 16 bytes are the IV and everything after
                // them is the ciphertext.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
