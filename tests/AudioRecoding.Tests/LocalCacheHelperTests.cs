/*
 * Exercises LocalCacheHelper's per-channel user cache in the current user's registry. SaveUserInfo
 * stores a user for a given channel, and ReadUserInfo reads the entry for
 * AppHelper.CurrentChannel. Depending on PayManager.LocalVipInfoSharing and the entry's age,
 * ReadUserInfo may merge in VIP status from another channel's entry. Dispose deletes every
 * channel's value and resets the channel and the sharing flag, so each test starts from the same
 * state.
 */
using System;
using Microsoft.Win32;
using TorlaVex.App;
using TorlaVex.Pay;
using TorlaVex.Pay.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AudioRecoding.Tests
{
    public class LocalCacheHelperTests : IDisposable
    {
        public void Dispose()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\TorlaVex\UserInfo", true))
                foreach (var name in Enum.GetNames(typeof(ReleaseChannel)))
                    key?.DeleteValue(name, false);
            AppHelper.CurrentChannel = ReleaseChannel.Microsoft;
            PayManager.LocalVipInfoSharing = true;
        }

        [Fact]
        public void SavedUserIsReadBackForTheCurrentChannelAndRefreshed()
        {
            AppHelper.CurrentChannel = ReleaseChannel.Lenovo;
            LocalCacheHelper.SaveUserInfo(new UserInfo { UserID = "u1", DisplayName = "张三", LoginWay = ReleaseChannel.Lenovo, UpdateTime = DateTime.Now }, ReleaseChannel.Lenovo);

            // The raw registry value is expected not to show the UserID field name in readable
            // form.
            Assert.DoesNotContain("\"UserID\"", (string)AppHelper.GetRegistryValue("Lenovo", "UserInfo"));
            var info = LocalCacheHelper.ReadUserInfo();
            Assert.Equal("u1", info.UserID);
            Assert.Equal("张三", info.DisplayName);
            // A freshly saved user has no AccessToken until UpdateUserInfo refreshes the cached
            // entry.
            Assert.Null(info.AccessToken);

            LocalCacheHelper.UpdateUserInfo();
            Assert.NotNull(LocalCacheHelper.ReadUserInfo().AccessToken);

            AppHelper.CurrentChannel = ReleaseChannel.Microsoft;
            // Switching to a channel with nothing saved gives null; the other channel's entry is
            // not used as the user.
            Assert.Null(LocalCacheHelper.ReadUserInfo());
        }

        [Fact]
        public void VipIsSharedFromAnotherChannelOnlyWhenOnAndAtMostSevenDaysOld()
        {
            LocalCacheHelper.SaveUserInfo(new UserInfo { UserID = "m", UpdateTime = DateTime.Now }, ReleaseChannel.Microsoft);
            // A six-day-old VIP entry on another channel lends its IsVip and expiry date, while
            // the UserID stays that of the current channel.
            LocalCacheHelper.SaveUserInfo(new UserInfo { UserID = "l", IsVip = true, VipExpiryDate = "2030-01-01", UpdateTime = DateTime.Now.AddDays(-6) }, ReleaseChannel.Lenovo);

            var shared = LocalCacheHelper.ReadUserInfo();
            Assert.Equal("m", shared.UserID);
            Assert.True(shared.IsVip);
            Assert.Equal("2030-01-01", shared.VipExpiryDate);

            PayManager.LocalVipInfoSharing = false;
            // With sharing off, the current channel's own non-VIP record is returned unchanged.
            Assert.False(LocalCacheHelper.ReadUserInfo().IsVip);

            PayManager.LocalVipInfoSharing = true;
            // Eight days old is past the seven-day limit, so no VIP is shared even with sharing
            // on.
            LocalCacheHelper.SaveUserInfo(new UserInfo { UserID = "l", IsVip = true, UpdateTime = DateTime.Now.AddDays(-8) }, ReleaseChannel.Lenovo);
            Assert.False(LocalCacheHelper.ReadUserInfo().IsVip);
        }
    }
}
