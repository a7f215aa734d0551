/*
 * Produces the per-channel waveform aggregates for a whole signal from a frame window provider,
 * computing them once and caching the result for later calls.
 */
using System.Threading;
using Playable.Common;

namespace Playable.Application.Audio
{
    public class SampleAggregateProvider : ISampleAggregateProvider
    {
        private readonly IFrameWindowProvider _frameWindowProvider;
        private readonly int _aggregateCount;

        public SampleAggregateProvider(IFrameWindowProvider frameWindowProvider)
        {
            _frameWindowProvider = frameWindowProvider;
            ChannelCount = frameWindowProvider.ChannelCount;
            FrameCount = frameWindowProvider.FrameCount;
            // Aims at about 100 aggregates per second of audio, then passes that count through
            // Constrain.InRange with 2000 and FrameCount as the bounds.
            var idealAggregateCount = (int) (frameWindowProvider.FrameCount / frameWindowProvider.SampleRate * 100);
            _aggregateCount = (int) Constrain.InRange<long>(idealAggregateCount, 2000, FrameCount);
        }

        public int ChannelCount { get; }

        public long FrameCount { get; }

        private SampleAggregate[][] _cachedSampleAggregates;
        public SampleAggregate[][] GetSampleAggregates(CancellationToken cancellationToken)
        {
            if (_cachedSampleAggregates != null)
            {
                return _cachedSampleAggregates;
            }
            var frameWindowCollection = _frameWindowProvider.GetFrameWindows(0, FrameCount, _aggregateCount, cancellationToken);
            // A cancelled request caches nothing and returns the cache, which is still null here,
            // so callers must handle null. The next call starts over.
            if (cancellationToken.IsCancellationRequested)
            {
                return _cachedSampleAggregates;
            }
            var sampleRanges = frameWindowCollection.GetSampleAggregates();
            _cachedSampleAggregates = sampleRanges;
            return sampleRanges;
        }
    }
}
