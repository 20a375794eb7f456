/*
 * Plain holder for one equalizer band's frequency, gain and bandwidth, with no range checks.
 */
namespace AudioRecoding.ViewModel
{
    /// <summary>
    /// 均衡频段
    /// </summary>
    internal class EqualizerBand
    {
        public float Frequency { get; set; }

        public float Gain { get; set; }

        public float Bandwidth { get; set; }
    }
}
