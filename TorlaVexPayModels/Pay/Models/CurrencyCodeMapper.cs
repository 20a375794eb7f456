/*
 * Finds a currency symbol by building a RegionInfo for every specific culture on each call and
 * taking the first whose ISO code matches; a code such as "XYZ" that no region uses comes back as
 * "XYZ".
 */
using System.Globalization;
using System.Linq;

namespace TorlaVex.Pay.Models
{
    /// <summary>
    /// 货币代码与货币符号的对应
    /// </summary>
    public static class CurrencyCodeMapper
    {
        /// <summary>
        /// 取第一个使用该货币的地区的货币符号，没有时返回货币代码本身
        /// </summary>
        public static string GetSymbol(string currencyCode)
        {
            var region = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(culture => new RegionInfo(culture.Name))
                .FirstOrDefault(info => info.ISOCurrencySymbol == currencyCode);
            return region?.CurrencySymbol ?? currencyCode;
        }
    }
}
