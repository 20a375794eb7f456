/*
 * String extensions that encrypt to Base64 and decrypt from Base64 with AES through the Rijndael
 * class, in two flavours. One pair takes Base64 key and IV strings and uses Rijndael's default CBC
 * mode with PKCS7 padding. The other pair takes a plain text key, pads or cuts it to 32 bytes, and
 * uses ECB with no IV. Each decrypt method only undoes its own matching encrypt method, since
 * mode, key handling and output encoding differ between the pairs.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace AudioRecoding.Help
{
    public static class EncryptionExtension
    {
        public static string AESEncryptedString(this string encrypteStr, string key,string vector)
        {
            byte[] rawData = Encoding.UTF8.GetBytes(encrypteStr);
            byte[] realKey = new byte[32];
            // Only the first 32 decoded key bytes are used, giving AES-256; a key that decodes to
            // fewer than 32 bytes makes Array.Copy throw.
            Array.Copy(Convert.FromBase64String(key), realKey, realKey.Length);
            byte[] vectorKey= new byte[16];
            // Likewise the first 16 decoded bytes become the IV, matching the 128-bit block; fewer
            // than 16 throws.
            Array.Copy(Convert.FromBase64String(vector), vectorKey, vectorKey.Length);
            Rijndael rijndael= Rijndael.Create();
            using (MemoryStream ms = new MemoryStream())
            using (CryptoStream cs = new CryptoStream(ms, rijndael.CreateEncryptor(realKey, vectorKey), CryptoStreamMode.Write))
            {
                cs.Write(rawData, 0, rawData.Length);
                // FlushFinalBlock writes the padded last block before ms is read; without it the
                // result would lack its final 16 bytes.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
        }
        public static string AESDecryptString(this string decryptStr, string key, string vector)
        {
            byte[] rawData = Convert.FromBase64String(decryptStr);
            byte[] realKey = new byte[32];
            Array.Copy(Convert.FromBase64String(key), realKey, realKey.Length);
    
            byte[] vectorKey = new byte[16];
            Array.Copy(Convert.FromBase64String(vector), vectorKey, vectorKey.Length);
            Rijndael rijndael = Rijndael.Create();
            using (MemoryStream ms = new MemoryStream(rawData))
            using (CryptoStream cs = new CryptoStream(ms, rijndael.CreateDecryptor(realKey, vectorKey), CryptoStreamMode.Read))
            using (MemoryStream mss = new MemoryStream())
            {
                byte[] bty = new byte[1024];
                int len = 0;
                while ((len = cs.Read(bty, 0, bty.Length)) > 0)
                {
                    mss.Write(bty, 0, len);
                }
                // The recovered bytes are returned as Base64, not decoded to text, so a caller
                // must Base64-decode them to get the original UTF-8 string.
                return Convert.ToBase64String(mss.ToArray());
            }
        }

        public static string AESEncryptedString(this string encrypteStr, string key)
        {
            if (string.IsNullOrEmpty(encrypteStr))
            {
                // Null or empty input is encrypted as the empty string, which PKCS7 pads to one
                // 16-byte block, 24 Base64 characters.
                encrypteStr = "";
            }
            byte[] rawData = Encoding.UTF8.GetBytes(encrypteStr);
            byte[] realKey = new byte[32];
            // The key is padded with spaces to 32 characters, then the first 32 UTF-8 bytes are
            // kept: "abc" becomes "abc" plus 29 spaces, and a longer or multi-byte key is cut at
            // byte 32.
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(realKey.Length)), realKey, realKey.Length);
            using (MemoryStream ms = new MemoryStream())
            {
                // 使用Rijndael实现AES算法。
                Rijndael rij = Rijndael.Create();
                // 使用电子密码本 (ECB) 模式。
                rij.Mode = CipherMode.ECB;
                // 使用PKCS7填充。
                rij.Padding = PaddingMode.PKCS7;
                rij.KeySize = 128;
                // Assigning the 32-byte Key after KeySize resets the key size from the key length,
                // so AES-256 is what runs.
                rij.Key = realKey;
                // 创建CryptoStream对象（作用：数据流连接到加密转换的 连接流。）
                using (CryptoStream cs = new CryptoStream(ms, rij.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(rawData, 0, rawData.Length);
                    cs.FlushFinalBlock();
                    rij.Clear();
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }
        /// <summary>
        /// 采用AES算法对字符串进行解密
        /// </summary>
        /// <param name="decryptStr">待解密字符串</param>
        /// <param name="key">密钥,不足32个字节时以空格补齐,超出则截取头32个字节</param>
        /// <returns>解密后的字符串</returns>
        public static string AESDecryptString(this string decryptStr, string key)
        {
            byte[] rawData = Convert.FromBase64String(decryptStr);
            byte[] realKey = new byte[32];
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(realKey.Length)), realKey, realKey.Length);
            using (MemoryStream ms = new MemoryStream(rawData))
            {
                Rijndael rij = Rijndael.Create();
                rij.Mode = CipherMode.ECB;
                rij.Padding = PaddingMode.PKCS7;
                rij.KeySize = 128;
                rij.Key = realKey;
                using (CryptoStream cs = new CryptoStream(ms, rij.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    // PKCS7 plaintext is never longer than its ciphertext, so this buffer has room
                    // for it; only the byte count Read reports is decoded as UTF-8.
                    byte[] byReadBTY = new byte[rawData.Length + 32];
                    int byReadLength = cs.Read(byReadBTY, 0, byReadBTY.Length);
                    byte[] bty = new byte[byReadLength];
                    Array.Copy(byReadBTY, 0, bty, 0, byReadLength);
                    rij.Clear();
                    return Encoding.UTF8.GetString(bty);
                }
            }
        }

    }
}
