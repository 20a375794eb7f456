namespace Common.Core
{
    /// <summary>
    /// 窗口状态
    /// </summary>
    public class WindowStatus
    {
    }
}
