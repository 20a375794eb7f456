/*
 * View model that pairs a capture MMDevice with a display Description; setting Description raises
 * PropertyChanged so bound controls refresh, while ThisDevice raises no notification.
 */
using GalaSoft.MvvmLight;
using NAudio.CoreAudioApi;

namespace AudioRecoding.View
{
    public class AudioDeviceViewModel : ViewModelBase
    {
        private string description;
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                this.RaisePropertyChanged(() => this.Description);
            }
        }

        public MMDevice ThisDevice { get; set; }
    }
}
