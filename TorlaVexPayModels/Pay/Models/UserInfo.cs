/*
 * Holds the signed-in user's identity, VIP state, login status, channel and access token;
 * PayManager completes it at login with channel and token, makes it the current user and caches it
 * locally.
 */
using System;
using TorlaVex.App;

namespace TorlaVex.Pay.Models
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserInfo
    {
        public string UserID { get; set; }

        public string DisplayName { get; set; }

        public bool IsVip { get; set; }

        /// <summary>
        /// 会员到期日期（yyyy-MM-dd）
        /// </summary>
        public string VipExpiryDate { get; set; }

        public bool IsPermanentVip { get; set; }

        public DateTime UpdateTime { get; set; }

        public LoginStatus LoginStatus { get; set; }

        /// <summary>
        /// 登录渠道
        /// </summary>
        public ReleaseChannel LoginWay { get; set; }

        public string AccessToken { get; set; }
    }
}
