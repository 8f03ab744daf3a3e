/*
 * Hashes a string with SHA-256 and returns the 32-byte digest as Base64, which is always 44
 * characters ending in one '='.
 */
using System;
using System.Security.Cryptography;
using System.Text;


namespace DALBERA.Helpers
{
    public class SHATool
    {
        /// <summary>
        /// 數值驗證編碼
        /// </summary>
        /// <param name="encrypt">被加密的字串</param>
        /// <returns>已加密的字串</returns>
        public static string SHAEncrypt(string encrypt)
        {
            Byte[] s256Bytes;
            using (System.Security.Cryptography.SHA256 s256 = new System.Security.Cryptography.SHA256CryptoServiceProvider())
            {
                // Encoding.Default is the machine's ANSI code page, so non-ASCII input may hash
                // differently on differently configured machines.
                s256Bytes = s256.ComputeHash(System.Text.Encoding.Default.GetBytes(encrypt));
            }

            return Convert.ToBase64String(s256Bytes);

        }
    }
}
