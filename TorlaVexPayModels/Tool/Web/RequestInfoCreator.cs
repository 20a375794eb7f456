/*
 * Builds the channel suffix from the enum name, so ReleaseChannel.Microsoft gives "-Microsoft".
 */
using TorlaVex.App;

namespace TorlaVex.Tool.Web
{
    public static class RequestInfoCreator
    {
        /// <summary>
        /// 请求内容的渠道后缀，如 "-Lenovo"
        /// </summary>
        public static string GetChannelSuffix()
        {
            return "-" + AppHelper.CurrentChannel;
        }
    }
}
