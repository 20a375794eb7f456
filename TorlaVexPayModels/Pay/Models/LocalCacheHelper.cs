/*
 * Keeps the current user's info in the registry as one DES-encrypted JSON value per release
 * channel, under the UserInfo key. SaveUserInfo and ReadUserInfo are the write and read paths.
 * ReadUserInfo can also borrow recent VIP status from other channels' records when
 * PayManager.LocalVipInfoSharing is on. UpdateUserInfo refreshes every stored channel's record
 * from the server and writes it back through SaveUserInfo.
 */
using Microsoft.Win32;
using TorlaVex.App;
using TorlaVex.Pay.Models;
using TorlaVex.Tool;
using Newtonsoft.Json;
using TorlaVex.App.Models;
using System;

namespace TorlaVex.Pay.Models
{
    /// <summary>
    /// 本地缓存
    /// </summary>
    public static class LocalCacheHelper
    {
        private static readonly string UserInfoKeyName = "UserInfo";

        public static void SaveUserInfo(UserInfo info, ReleaseChannel channel)
        {
            var value = JsonConvert.SerializeObject(info);
            value = DESHelper.Encrypt(value, "CHANGEME");
            // The value name is the channel name, so each channel overwrites only its own record.
            AppHelper.SetRegistryValue(channel.ToString(), value, UserInfoKeyName);
        }

        public static UserInfo ReadUserInfo()
        {
            UserInfo info = null;
            var json = AppHelper.GetRegistryValue(AppHelper.CurrentChannel.ToString(), UserInfoKeyName)?.ToString();
            if (json != null)
            {
                json = DESHelper.Decrypt(json, "CHANGEME");
                // A failed decryption is treated like a missing record and leaves info null.
                if (json != null)
                    info = JsonConvert.DeserializeObject<UserInfo>(json);
            }

            if (PayManager.LocalVipInfoSharing && info != null)
            {
                // Borrowing happens only when a local record exists and is either not VIP or older
                // than 7 days.
                if (!info.IsVip || (DateTime.Now - info.UpdateTime).TotalDays > 7)
                {
                    foreach (var name in AppHelper.GetRegistryValueNames(UserInfoKeyName))
                        if (Enum.TryParse(name, true, out ReleaseChannel channel) && channel != AppHelper.CurrentChannel)
                        {
                            json = AppHelper.GetRegistryValue(name, UserInfoKeyName)?.ToString();
                            if (json != null)
                            {
                                json = DESHelper.Decrypt(json, "CHANGEME");
                                if (json != null)
                                {
                                    var rsl = JsonConvert.DeserializeObject<UserInfo>(json);
                                    // Another channel counts only if it is VIP and was updated
                                    // within 7 days. For example, a local record from 10 days ago
                                    // takes the VIP fields and 3-day-old UpdateTime of such a
                                    // record.
                                    if (rsl != null && rsl.IsVip && (DateTime.Now - rsl.UpdateTime).TotalDays <= 7)
                                    {
                                        info.IsVip = true;
                                        info.VipExpiryDate = rsl.VipExpiryDate;
                                        info.IsPermanentVip = rsl.IsPermanentVip;
                                        info.UpdateTime = rsl.UpdateTime;
                                    }
                                }
                            }
                        }
                }
            }

            return info;
        }

        public static async void UpdateUserInfo()
        {
            foreach (var name in AppHelper.GetRegistryValueNames(UserInfoKeyName))
                if (Enum.TryParse(name, out ReleaseChannel channel))
                {
                    var json = AppHelper.GetRegistryValue(name, UserInfoKeyName)?.ToString();
                    if (json != null)
                    {
                        json = DESHelper.Decrypt(json, "CHANGEME");
                        if (json != null)
                        {
                            var info = JsonConvert.DeserializeObject<UserInfo>(json);
                            if (info != null)
                            {
                                // A null server reply leaves that channel's stored record
                                // untouched.
                                info = await TorlaVexHelper.GetUserInfoAsync(info.UserID, info.LoginWay);
                                if (info != null)
                                    SaveUserInfo(info, channel);
                            }
                        }
                    }
                }
        }
    }
}
