/*
 * Signs request parameters with SHA256withRSA through BouncyCastle and returns the signature as
 * Base64.
 */
using Org.BouncyCastle.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorlaVex.Tool.Helpers
{
    public static class RSAKeyHelper
    {
        /// <summary>
        /// SHA256withRSA签名：参数按键排序拼成 k1=v1&amp;k2=v2，用Base64的PKCS#8私钥签名，返回Base64
        /// </summary>
        public static string CreateSign(SortedDictionary<string, object> parameters, string privateKey)
        {
            // Pairs come in the SortedDictionary's key order and values go through ToString, so
            // {b=2, a=1} is signed as the UTF-8 bytes of "a=1&b=2".
            var data = Encoding.UTF8.GetBytes(string.Join("&", parameters.Select(p => p.Key + "=" + p.Value)));
            var signer = SignerUtilities.GetSigner("SHA256withRSA");
            signer.Init(true, PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey)));
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }
    }
}
