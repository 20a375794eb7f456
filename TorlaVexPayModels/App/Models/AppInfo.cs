namespace TorlaVex.App.Models
{
    /// <summary>
    /// 应用信息（来自应用数据库）
    /// </summary>
    public class AppInfo
    {
        /// <summary>
        /// 包签名密钥
        /// </summary>
        public string PackageAuthKey { get; set; }

        /// <summary>
        /// 联想商户ID
        /// </summary>
        public long LenovoMchID { get; set; }

        /// <summary>
        /// 联想应用ID
        /// </summary>
        public long LenovoAppID { get; set; }

        /// <summary>
        /// 联想校验密钥（RSA私钥）
        /// </summary>
        public string LenovoAuthKey { get; set; }
    }
}
