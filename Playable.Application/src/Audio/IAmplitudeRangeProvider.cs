/*
 * Computes jagged arrays of sample aggregates for a span of frames at a requested resolution,
 * cancellable through the token.
 */
using System.Threading;

namespace Playable.Application.Audio
{
    public interface IAmplitudeRangeProvider
    {
        SampleAggregate[][] GetAmplitudeRanges(long startFrameIndex, long frameCount, int desiredResolution, CancellationToken cancellationToken);
    }
}
