/*
 * Applies a peaking-EQ filter chain to audio as it is pulled through: the constructor builds one
 * BiQuadFilter per channel and band from each band's frequency, bandwidth and gain, and Read
 * passes every sample through all filters of its channel in band order.
 */
using NAudio.Dsp;
using NAudio.Wave;

namespace AudioRecoding.ViewModel
{
    /// <summary>
    /// 均衡器：每个声道的每个频段各用一个峰值滤波器，依次作用于读取的样本
    /// </summary>
    internal class Equalizer : ISampleProvider
    {
        private readonly ISampleProvider sourceProvider;
        /// <summary>
        /// Indexed [channel, band]; each channel gets its own filters because a biquad keeps past
        /// samples, and sharing one across channels would mix their histories.
        /// </summary>
        private readonly BiQuadFilter[,] filters;
        private readonly int channels;

        public Equalizer(ISampleProvider sourceProvider, EqualizerBand[] bands)
        {
            this.sourceProvider = sourceProvider;
            channels = sourceProvider.WaveFormat.Channels;
            filters = new BiQuadFilter[channels, bands.Length];
            for (int band = 0; band < bands.Length; band++)
            {
                for (int channel = 0; channel < channels; channel++)
                {
                    filters[channel, band] = BiQuadFilter.PeakingEQ(sourceProvider.WaveFormat.SampleRate, bands[band].Frequency, bands[band].Bandwidth, bands[band].Gain);
                }
            }
        }

        public WaveFormat WaveFormat
        {
            get { return sourceProvider.WaveFormat; }
        }

        /// <summary>
        /// Samples are interleaved, so sample n belongs to channel n % channels.
        /// </summary>
        public int Read(float[] buffer, int offset, int count)
        {
            int samplesRead = sourceProvider.Read(buffer, offset, count);
            for (int n = 0; n < samplesRead; n++)
            {
                // In stereo, n = 0, 2, 4 go to channel 0 and n = 1, 3, 5 to channel 1, which holds
                // only while each read starts on a frame boundary.
                int channel = n % channels;
                for (int band = 0; band < filters.GetLength(1); band++)
                {
                    buffer[offset + n] = filters[channel, band].Transform(buffer[offset + n]);
                }
            }
            return samplesRead;
        }
    }
}
