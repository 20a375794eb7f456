/*
 * Bindable title, content and cancel flag for CustomDialog; each setter goes through Set, which
 * raises PropertyChanged only when the value changes, and the constructor fills all three from the
 * dialog's arguments.
 */
using GalaSoft.MvvmLight;

namespace AudioRecoding.View
{
    public class CustomDialogViewModel:ViewModelBase
    {
        private string title;
        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        private string content;
        public string Content
        {
            get { return content; }
            set { Set(ref content, value); }
        }

        private bool isCancel;
        public bool IsCancel
        {
            get { return isCancel; }
            set { Set(ref isCancel, value); }
        }

        public CustomDialogViewModel(string _title,string _content,bool _isCancel)
        {
            this.Title = _title;
            this.Content = _content;
            this.IsCancel = _isCancel;
        }
    }
}
