/*
 * Searches the WPF visual tree through VisualTreeHelper: one walk climbs parents from an element,
 * the other descends into children recursively, and both return the first element of the requested
 * type or null.
 */
using System.Windows;
using System.Windows.Media;

namespace Common.Core
{
    public static class TreeHelper
    {
        /// <summary>
        /// 沿可视树向上查找第一个T类型的元素（包括自身），没有时为null
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null && !(child is T))
            {
                child = VisualTreeHelper.GetParent(child);
            }
            return child as T;
        }

        /// <summary>
        /// 深度优先查找第一个T类型的子元素，没有时为null
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Each child is tested before its own descendants, so the first child's whole
                // subtree is searched before the second child is looked at.
                var found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
