/*
 * Turns a string into Base64 ciphertext and back with DES in its default CBC mode and PKCS7
 * padding, the key's UTF-8 bytes serving as both key and IV, so equal text and key always give
 * equal output.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TorlaVex.Tool
{
    /// <summary>
    /// DES加解密（CBC，密钥同时作为向量，8字节）
    /// </summary>
    public static class DESHelper
    {
        public static string Encrypt(string text, string key)
        {
            var data = Encoding.UTF8.GetBytes(text);
            // DES needs an 8-byte key and IV, so the key must encode to exactly 8 bytes in UTF-8,
            // such as 8 ASCII characters.
            using (var des = DES.Create())
            using (var encryptor = des.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(key)))
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>
        /// 密文不是Base64或无法用该密钥解密时返回null
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            try
            {
                var data = Convert.FromBase64String(text);
                using (var des = DES.Create())
                using (var decryptor = des.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(key)))
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
            catch (FormatException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                // A wrong key mostly shows up as bad padding when the last block is removed, which
                // is raised as this exception.
                return null;
            }
        }
    }
}
