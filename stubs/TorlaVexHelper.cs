// Stand-in for the maker's account service (sign-in), which is not part of this repository.
// It answers every sign-in with a non-VIP user for that id and a new access token.
using System;
using System.Threading.Tasks;
using TorlaVex.App;

namespace TorlaVex.Pay.Models
{
    public static class TorlaVexHelper
    {
        public static Task<UserInfo> GetUserInfoAsync(string userId, ReleaseChannel loginWay)
        {
            return Task.FromResult(new UserInfo
            {
                UserID = userId,
                LoginWay = loginWay,
                LoginStatus = LoginStatus.Success,
                UpdateTime = DateTime.Now,
                AccessToken = Guid.NewGuid().ToString("N")
            });
        }
    }
}
