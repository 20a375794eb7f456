// Stand-in for the AduSkin UI kit's menu item, which is not served here: a plain MenuItem.
using System.Windows.Controls;

namespace AduSkin.Controls.Metro
{
    public class MetroMenuItem : MenuItem
    {
    }
}
