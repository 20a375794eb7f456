namespace TorlaVex.Pay.Models
{
    /// <summary>
    /// 登录状态
    /// </summary>
    public enum LoginStatus
    {
        None,
        Success
    }
}
