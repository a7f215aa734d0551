/*
 * Computes waveform peaks for a frame range of an AVAudioFile. The range is split into windows
 * whose bounds are rounded to whole frames. Each window is read into one reused PCM buffer, and
 * each channel's samples are reduced to an amplitude range. All reads run under a lock on the
 * file, because each read first moves the file's shared read position.
 */
using AVFoundation;
using Playable.Application.Audio;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Playable.macOS.Audio
{
    /// <summary>
    /// Reads the file window by window and keeps each channel's minimum and maximum sample.
    /// </summary>
    internal class AudioFileReader
    {
        private readonly AVAudioFile _file;

        public AudioFileReader(AVAudioFile file)
        {
            _file = file;
        }

        /// <summary>
        /// Window boundaries are rounded to the nearest frame, so the windows cover the range
        /// evenly. Returns null once the token is cancelled.
        /// </summary>
        public FrameWindowCollection GetFrameWindows(long startFrameIndex, long frameCount, int frameWindowCount, CancellationToken cancellationToken)
        {
            var channelCount = _file.ProcessingFormat.ChannelCount;
            var frameWindows = new FrameWindow[frameWindowCount];
            // This is the rounded-up average window length plus one spare frame. For 10 frames in
            // 4 windows it is 3 + 1 = 4, above the longest window of 3.
            var maximumWindowFrameCount = (uint)Math.Ceiling((double)frameCount / frameWindowCount) + 1;
            var samples = new float[maximumWindowFrameCount];

            using (var buffer = new AVAudioPcmBuffer(_file.ProcessingFormat, maximumWindowFrameCount))
            {
                // The read position belongs to the file, so readers of one file take turns.
                lock (_file)
                {
                    for (var windowIndex = 0; windowIndex < frameWindowCount; windowIndex++)
                    {
                        // A cancelled request drops the windows read so far, and the using block
                        // still disposes the buffer.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return null;
                        }

                        var windowStartFrameIndex = startFrameIndex + GetWindowOffset(windowIndex, frameCount, frameWindowCount);
                        var windowEndFrameIndex = startFrameIndex + GetWindowOffset(windowIndex + 1, frameCount, frameWindowCount);

                        _file.FramePosition = windowStartFrameIndex;
                        // Near the end of the file fewer frames may come back, so the buffer's
                        // FrameLength is used below rather than the requested count.
                        _file.ReadIntoBuffer(buffer, (uint)(windowEndFrameIndex - windowStartFrameIndex), out var error);
                        AudioError.Throw(error);

                        var readFrameCount = (int)buffer.FrameLength;
                        var sampleAggregates = new SampleAggregate[channelCount];

                        for (var channel = 0; channel < channelCount && readFrameCount > 0; channel++)
                        {
                            // FloatChannelData points to one pointer per non-interleaved channel,
                            // so the channel's pointer is read at channel times the pointer size.
                            var channelData = Marshal.ReadIntPtr(buffer.FloatChannelData, channel * IntPtr.Size);
                            Marshal.Copy(channelData, samples, 0, readFrameCount);
                            sampleAggregates[channel] = samples.ToAmplitudeRange(0, readFrameCount);
                        }

                        frameWindows[windowIndex] = new FrameWindow(windowStartFrameIndex, (uint)readFrameCount, channelCount, sampleAggregates);
                    }
                }
            }

            return new FrameWindowCollection(channelCount, frameWindows);
        }

        private static long GetWindowOffset(int windowIndex, long frameCount, int frameWindowCount)
        {
            // The offset is frameCount * windowIndex / frameWindowCount rounded half up. For 10
            // frames in 4 windows this gives offsets 0, 3, 5, 8 and 10, so the window lengths are
            // 3, 2, 3, 2 and the last offset is exactly frameCount.
            return (long)((double)frameCount * windowIndex / frameWindowCount + 0.5);
        }
    }
}
