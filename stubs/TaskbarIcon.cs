// Stand-in for the Hardcodet WPF notify-icon control, which is not served here. The program only
// holds a field of this type and never creates one.
namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon
    {
    }
}
