/*
 * Relays the title bar's hide, maximize and close button clicks as parameterless events to
 * whatever code subscribes; a click with no subscriber does nothing because of the
 * null-conditional invoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AudioRecoding.View
{
    /// <summary>
    /// Title.xaml 的交互逻辑
    /// </summary>
    public partial class Title : UserControl
    {
        public event Action CloseEvent;
        public event Action MaxEvent;
        public event Action HideEvent;

        public Title()
        {
            InitializeComponent();
        }

        private void btnHide_Click(object sender, RoutedEventArgs e)
        {
            HideEvent?.Invoke();
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            MaxEvent?.Invoke();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseEvent?.Invoke();
        }
    }
}
