/*
 * Builds the signed request body for an upload: the constructor waits for a login token, stamps a
 * nonce and a time, signs them, and fills the remaining public fields, which Newtonsoft serializes
 * as the JSON that UploadingInformationRequest posts. The signature is computed inside the
 * constructor right after noncestr and timestamp are set, because GetSignStr reads both fields.
 */
using Newtonsoft.Json.Linq;

using TorlaVex.App;
using TorlaVex.Pay;

using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace AudioRecoding.Help
{
    public class UploadingInformation
    {
        //签名
        public string sign;
        //包名
        public string packageName;
        //时间戳
        public string timestamp;
        //token
        public string accessToken;
        //平台
        public string platformType;
        //随机数
        public string noncestr;
        //文件名
        public string fileName;
        //地址
        public string geo;
        //局域网IP
        public string lanIp;
        //文本信息
        public string textData;
        //更改后的图片地址
        public string changeImgUrl;
        //原始图片地址
        public string originalImgUrl;
        //数据来源
        public string suffix;
        public Head head;


        public UploadingInformation(string Data, string originalurl, string changeurl, string originafileName)
        {
            // Blocks the calling thread, polling once a second, until the current user has an
            // access token; with no token it never returns.
            while(PayManager.CurrentUser.AccessToken==null)
            {
                Task.Delay(1000).Wait();
            }
            // The "N" format gives 32 hex digits without hyphens.
            noncestr = Guid.NewGuid().ToString("N");
            timestamp = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
            accessToken = PayManager.CurrentUser.AccessToken;
            platformType = "windows";
            packageName = "windows.torlavex.audiorecoding";
            sign = GetSignStr();
            head = new Head()
            {
                flavorName = "windows",
                packagename = "windows.torlavex.audiorecoding",
                versioncode = App.PackageVersion.ToString(3),
            };
            suffix = "钝角";
            originalImgUrl = originalurl;
            changeImgUrl = changeurl;
            textData = Data;
            // First IPv4 address of this host as text; a host with none makes FirstOrDefault
            // return null and ToString throw.
            lanIp = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(a => a.AddressFamily.ToString().Equals("InterNetwork")).ToString();
            geo = "china";
            fileName = originafileName;

        }

        /// <summary>
        /// Serialized as the nested head object of the request body.
        /// </summary>
        public struct Head
        {
            public string flavorName;
            public string packagename;
            public string versioncode;
        }

        private string GetSignStr()
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                // Nonce, timestamp and the app's auth key are joined in this fixed order; any
                // change in order or spelling changes the hash.
                string preSignStr = string.Format("noncestr={0}&timestamp={1}&key={2}", noncestr, timestamp,
                    AppHelper.CurrentApp.PackageAuthKey);
                byte[] source = Encoding.UTF8.GetBytes(preSignStr);
                byte[] destiny = md5.ComputeHash(source, 0, source.Length);
                md5.Clear();
                string result = string.Empty;
                // Each byte becomes two lowercase hex digits, 0x0A giving "0a", so 16 bytes give
                // 32 characters and the PadLeft below leaves them unchanged before upper-casing.
                Array.ForEach(destiny, b => result += Convert.ToString(b, 16).PadLeft(2, '0'));
                result = result.PadLeft(32, '0').ToUpper();
                return result;
            }
        }
    }
}
