/*
 * Holds the frame windows of a signal and regroups their per-channel aggregates by channel.
 */
using System;
using System.Collections.ObjectModel;

namespace Playable.Application.Audio
{
    public class FrameWindowCollection
    {
        public FrameWindowCollection(uint channelCount, FrameWindow[] frameWindows)
        {
            ChannelCount = channelCount;
            FrameWindows = Array.AsReadOnly(frameWindows);
        }

        public uint ChannelCount { get; }

        public ReadOnlyCollection<FrameWindow> FrameWindows { get; }

        public SampleAggregate[][] GetSampleAggregates()
        {
            // The result is indexed [channel][window], so 2 channels and 3 windows give 2 new
            // arrays of 3. A window with fewer channels than ChannelCount leaves zeroed aggregates
            // in its slots. A window with more throws IndexOutOfRangeException.
            var aggregates = new SampleAggregate[ChannelCount][];
            for (var channel = 0; channel < aggregates.Length; channel++)
            {
                aggregates[channel] = new SampleAggregate[FrameWindows.Count];
            }
            for (var i = 0; i < FrameWindows.Count; i++)
            {
                var frameWindow = FrameWindows[i];
                for (var channel = 0; channel < frameWindow.ChannelCount; channel++)
                {
                    aggregates[channel][i] = frameWindow.SampleAggregates[channel];
                }
            }
            return aggregates;
        }
    }
}
