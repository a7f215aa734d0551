/*
 * Pairs an array of sample aggregate arrays with the start frame and frame count they cover, all
 * fixed at construction.
 */
namespace Playable.Application.Audio
{
    public class SampleAggregation
    {
        public SampleAggregation(SampleAggregate[][] sampleAggregates, long startFrameIndex, long frameCount)
        {
            SampleAggregates = sampleAggregates;
            StartFrameIndex = startFrameIndex;
            FrameCount = frameCount;
        }

        public SampleAggregate[][] SampleAggregates { get; }

        public long StartFrameIndex { get; }

        public long FrameCount { get; }
    }
}
