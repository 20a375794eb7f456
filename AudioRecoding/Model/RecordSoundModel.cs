/*
 * Recording settings that SoundMulBindingConvert builds from three bound values.
 */
namespace AudioRecoding.Model
{
    public class RecordSoundModel
    {
        public int WaveInCapability { get; set; }

        //采样率
        public int SampleRate { get; set; }

        //声道
        public int Channel { get; set; }
    }

}
