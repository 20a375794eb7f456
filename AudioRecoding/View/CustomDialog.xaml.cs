/*
 * Modal message window whose DataContext is a CustomDialogViewModel built from the same arguments;
 * Confirm sets DialogResult true only when the window was built with _isCancel, and Cancel only
 * closes.
 */
using AudioRecoding.ViewModel;
using System.Windows;

namespace AudioRecoding.View
{
    /// <summary>
    /// CustomDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDialog : Window
    {
        private bool isCancel;

        public CustomDialog(string _title, string _content, bool _isCancel = false)
        {
            InitializeComponent();
            isCancel = _isCancel;
            this.DataContext = new CustomDialogViewModel(_title, _content, _isCancel);
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {           
            // Without isCancel the dialog is informational, so closing it leaves DialogResult
            // unset and ShowDialog does not return true.
            if (isCancel)
            {
                this.DialogResult = true;
            }

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
