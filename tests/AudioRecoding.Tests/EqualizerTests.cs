/*
 * Plays an 800 Hz stereo tone of amplitude 0.2 through an Equalizer with bands at 100 Hz and 800
 * Hz. It then compares the peak levels with 0 dB and with 12 dB of gain on the 800 Hz band.
 */
using System;
using System.Linq;
using AudioRecoding.ViewModel;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using Xunit;

namespace AudioRecoding.Tests
{
    public class EqualizerTests
    {
        static float[] Play(float gain)
        {
            var tone = new SignalGenerator(44100, 2) { Frequency = 800, Gain = 0.2 };
            var equalizer = new Equalizer(tone, new[]
            {
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 100, Gain = 0 },
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 800, Gain = gain }
            });
            var buffer = new float[44100];
            equalizer.Read(buffer, 0, buffer.Length);
            // 44100 interleaved floats are 22050 stereo frames; keeping only the second half
            // leaves the filters' start-up transient out of the peak.
            return buffer.Skip(buffer.Length / 2).ToArray();
        }

        [Fact]
        public void ZeroGainLeavesTheSoundAsItIsAndGainRaisesItsBandOnEveryChannel()
        {
            var flat = Play(0);
            Assert.Equal(0.2, flat.Max(), 3);

            var boosted = Play(12);
            // 12 dB scales amplitude by 10^(12/20) ≈ 3.98, so the left peak should be near 0.2 ×
            // 3.98 ≈ 0.80; even indices are left and odd are right, and both peaks must match.
            Assert.Equal(0.2 * Math.Pow(10, 12 / 20.0), boosted.Where((s, i) => i % 2 == 0).Max(), 1);
            Assert.Equal(boosted.Where((s, i) => i % 2 == 0).Max(), boosted.Where((s, i) => i % 2 == 1).Max(), 3);
        }
    }
}
