/*
 * Combines three bound values into one RecordSoundModel for a WPF multi-binding; the reverse
 * direction is unsupported.
 */
using AudioRecoding.Model;

using System;
using System.Globalization;
using System.Windows.Data;
namespace AudioRecoding.Utility
{
    public class SoundMulBindingConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If the array or any of the first three values is null, the array itself is returned
            // unchanged.
            if (values == null || values[0] == null || values[1] == null || values[2] == null)
            {
                return values;
            }
            int waveIn = (int)values[0];
            // Strips the HZ suffix before parsing, so "44100HZ" gives 44100.
            int SampleRate = int.Parse(values[1].ToString().Replace("HZ", ""));
            // One is added to the third value, so 0 gives 1 channel and 1 gives 2.
            int Channel = (int)values[2]+1;
            return new RecordSoundModel() { WaveInCapability = waveIn, SampleRate = SampleRate, Channel = Channel };

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }


    }

}
