/*
 * Keeps process-wide app state in static properties, with the channel defaulting to Microsoft, and
 * reads and writes named values under a subkey of the current user's registry.
 */
using Microsoft.Win32;
using TorlaVex.App.Models;

namespace TorlaVex.App
{
    /// <summary>
    /// 发布渠道
    /// </summary>
    public enum ReleaseChannel
    {
        Microsoft,
        Lenovo
    }

    /// <summary>
    /// 当前应用的信息与注册表存储（HKCU\Software\TorlaVex\键名）
    /// </summary>
    public static class AppHelper
    {
        private const string RegistryPath = @"Software\TorlaVex\";

        /// <summary>
        /// 当前应用（各项值来自应用数据库，未设置时为空）
        /// </summary>
        public static AppInfo CurrentApp { get; } = new AppInfo();

        /// <summary>
        /// 当前发布渠道
        /// </summary>
        public static ReleaseChannel CurrentChannel { get; set; } = ReleaseChannel.Microsoft;

        public static void SetRegistryValue(string name, object value, string keyName)
        {
            // CreateSubKey opens the key or creates it with any missing parents, so a first write
            // needs no setup; the key is closed after the write.
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath + keyName))
                key.SetValue(name, value);
        }

        /// <summary>
        /// 键或值不存在时返回null
        /// </summary>
        public static object GetRegistryValue(string name, string keyName)
        {
            // OpenSubKey gives null for a missing key, which the ?. turns into a null result.
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryPath + keyName))
                return key?.GetValue(name);
        }

        public static string[] GetRegistryValueNames(string keyName)
        {
            // A missing key yields an empty array instead of null, so callers can enumerate
            // without a check.
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryPath + keyName))
                return key?.GetValueNames() ?? new string[0];
        }
    }
}
