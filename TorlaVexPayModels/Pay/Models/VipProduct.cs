/*
 * Describes one purchasable VIP offer: its store ID and title, VIP type, current and original
 * price with currency code and symbol, a recommendation flag and the purchase's trade number.
 */
namespace TorlaVex.Pay.Models
{
    /// <summary>
    /// VIP产品
    /// </summary>
    public class VipProduct
    {
        public string ProductID { get; set; }

        public string ProductTitle { get; set; }

        public VipType VipType { get; set; }

        public double CurrentPrice { get; set; }

        public double OriginalPrice { get; set; }

        public string CurrencyCode { get; set; }

        public string CurrencySymbol { get; set; }

        public bool Recommended { get; set; }

        /// <summary>
        /// 交易号
        /// </summary>
        public string TradeNo { get; set; }
    }
}
