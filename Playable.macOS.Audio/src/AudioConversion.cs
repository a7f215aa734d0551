/*
 * Converts between seconds and frame indices at a sample rate; time to frame rounds down, so 1.5 s
 * at 44100 Hz gives 66150 and 0.00001 s gives 0.
 */
using System;

namespace Playable.macOS.Audio
{
    internal static class AudioConversion
    {
        public static long TimeToFrameIndex(double time, double sampleRate)
        {
            return (long)Math.Floor(time * sampleRate);
        }

        public static double FrameIndexToTime(long frameIndex, double sampleRate)
        {
            return frameIndex / sampleRate;
        }
    }
}
