/*
 * Bindable item with an integer Id and a selection flag; each setter raises PropertyChanged
 * through ViewModelBase.Set when the value changes.
 */
using GalaSoft.MvvmLight;

namespace AudioRecoding.Model
{
    public class SoundModel:ViewModelBase
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { Set(ref id, value); }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { Set(ref isSelected, value); }
        }
    }
}
