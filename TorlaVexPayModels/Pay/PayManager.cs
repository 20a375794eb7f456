using System;
using System.Threading.Tasks;
using TorlaVex.App;
using TorlaVex.Pay.Models;

namespace TorlaVex.Pay
{
    /// <summary>
    /// 支付与用户管理
    /// </summary>
    public static class PayManager
    {
        /// <summary>
        /// 本地VIP信息在渠道之间共享（须在CurrentUser之前初始化，读取缓存时会用到）
        /// </summary>
        public static bool LocalVipInfoSharing { get; set; } = true;

        /// <summary>
        /// 当前用户，启动时从本地缓存读取
        /// </summary>
        public static UserInfo CurrentUser { get; set; } = LocalCacheHelper.ReadUserInfo() ?? new UserInfo();

        /// <summary>
        /// 当前选中的VIP产品
        /// </summary>
        public static VipProduct SelectedVipProduct { get; set; }

        /// <summary>
        /// 通过当前渠道登录，从账户服务取得令牌，保存并设为当前用户；登录失败时当前用户不变
        /// </summary>
        public static async Task ShowUserInfoAsync()
        {
            UserInfo info = null;
            switch (AppHelper.CurrentChannel)
            {
                case ReleaseChannel.Microsoft:
                    info = await MicrosoftHelper.GetUserInfoAsync();
                    break;
                case ReleaseChannel.Lenovo:
                    // TryLogin writes the Lenovo ID into CurrentUser.
                    if (await LenovoHelper.TryLogin())
                    {
                        info = CurrentUser;
                        info.UpdateTime = DateTime.Now;
                        info.LoginStatus = LoginStatus.Success;
                    }
                    break;
            }
            if (info == null)
                return;

            info.LoginWay = AppHelper.CurrentChannel;
            // Only the token is taken from the account service; the VIP state stays the channel's.
            info.AccessToken = (await TorlaVexHelper.GetUserInfoAsync(info.UserID, info.LoginWay))?.AccessToken;
            CurrentUser = info;
            LocalCacheHelper.SaveUserInfo(info, AppHelper.CurrentChannel);
        }
    }
}
