/*
 * Describes one span of audio frames by start index, length and channel count. It holds one sample
 * aggregate per channel in a read-only wrapper over the array passed in, so later changes to that
 * array show through.
 */
using System;
using System.Collections.ObjectModel;

namespace Playable.Application.Audio
{
    public class FrameWindow
    {
        public FrameWindow(long startFrameIndex, uint frameCount, uint channelCount,
            SampleAggregate[] channelSampleAggregates)
        {
            StartFrameIndex = startFrameIndex;
            FrameCount = frameCount;
            ChannelCount = channelCount;
            SampleAggregates = Array.AsReadOnly(channelSampleAggregates);
        }

        public long StartFrameIndex { get; }

        public uint FrameCount { get; }

        public uint ChannelCount { get; }

        public ReadOnlyCollection<SampleAggregate> SampleAggregates { get; }
    }
}
