/*
 * Encrypts strings with TripleDES in CBC mode with PKCS7 padding, turning UTF-8 text into Base64
 * ciphertext and back. Both directions read the key and IV from lazily built static fields, so
 * Decrypt reverses Encrypt output as long as Entropy is unchanged. The key is the MD5 digest of
 * Entropy, which is 16 bytes, a valid TripleDES key length. The IV is eight bytes, matching the
 * 64-bit block size. Null or empty input returns an empty string in both directions.
 */
using System.Security.Cryptography;
using System.Text;
using System;

namespace Utilities.WebDriver
{
    public static class Encryption
    {
        /// <summary>
        /// This is cached on first use by GetCypherKey without locking, so concurrent first calls
        /// may each compute it, with identical results.
        /// </summary>
        private static byte[] Key;
        private static byte[] Vector;

        private static readonly string Entropy = "ENTROPY_PLACEHOLDER";

        /// <summary>
        /// Encrypts the string value using TripleDES
        /// </summary>
        public static string Encrypt(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }

            String returnValue = value;
            using (TripleDES triDES = TripleDES.Create())
            {
                triDES.Key = GetCypherKey();
                triDES.IV = GetCypherVector();
                triDES.Mode = CipherMode.CBC;
                triDES.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform encrypt = triDES.CreateEncryptor(triDES.Key, triDES.IV))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(returnValue);
                    // TransformFinalBlock processes everything in one call and adds PKCS7 padding.
                    // The output is the input length rounded up to the next multiple of 8, so 5
                    // bytes give 8 and 8 bytes give 16.
                    byte[] buffer = encrypt.TransformFinalBlock(plain, 0, plain.Length);
                    returnValue = Convert.ToBase64String(buffer, 0, buffer.Length);
                }
                triDES.Clear();
            }

            return returnValue;
        }

        /// <summary>
        /// Decrypts the string value using TripleDES
        /// </summary>
        public static string Decrypt(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }

            // FromBase64String throws on non-Base64 input, and TransformFinalBlock throws on bad
            // ciphertext or padding. Neither exception is caught here.
            byte[] buffer = Convert.FromBase64String(value);
            using (TripleDES triDES = TripleDES.Create())
            {
                triDES.Key = GetCypherKey();
                triDES.IV = GetCypherVector();
                triDES.Mode = CipherMode.CBC;
                triDES.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform decrypt = triDES.CreateDecryptor(triDES.Key, triDES.IV))
                {
                    buffer = decrypt.TransformFinalBlock(buffer, 0, buffer.Length);
                }
                triDES.Clear();
            }

            return Encoding.UTF8.GetString(buffer);
        }

        private static byte[] GetCypherKey()
        {
            if (Key == null)
            {
                using (MD5 md5 = MD5.Create())
                {
                    Key = md5.ComputeHash(Encoding.UTF8.GetBytes(Entropy));
                    md5.Clear();
                }
            }

            return Key;
        }

        private static byte[] GetCypherVector()
        {
            if (Vector == null)
            {
                Vector = [ 0, 0, 0, 0, 0, 0, 0, 0 ];
            }

            return Vector;
        }
    }
}
