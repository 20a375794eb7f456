/*
 * Reads culture information and application resources for the UI: the current UI culture's name,
 * the two-letter language part of a culture name, and string resources found by key.
 */
using System.Globalization;
using System.Windows;

namespace Common.Core
{
    public static class LanguageHelper
    {
        /// <summary>
        /// 当前界面语言的区域名称，如 "zh-CN"
        /// </summary>
        public static string Getlanguage
        {
            get { return CultureInfo.CurrentUICulture.Name; }
        }

        /// <summary>
        /// 区域名称的两字母语言代码，如 "zh-CN" 为 "zh"
        /// </summary>
        public static string GetLanguage(string name)
        {
            return new CultureInfo(name).TwoLetterISOLanguageName;
        }

        /// <summary>
        /// 从应用的字符串资源中取值；没有该键时为null
        /// </summary>
        public static string GetValue(string key)
        {
            // A resource that exists but is not a string also gives null, because of the as cast.
            return Application.Current.TryFindResource(key) as string;
        }
    }
}
