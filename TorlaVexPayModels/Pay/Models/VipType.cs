/*
 * None is the enum's zero value, so an unset VipType reads as None.
 */
namespace TorlaVex.Pay.Models
{
    /// <summary>
    /// VIP类型：订阅的时长单位与商店的UnitType同名，永久为一次性购买
    /// </summary>
    public enum VipType
    {
        None,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year,
        Permanent
    }
}
