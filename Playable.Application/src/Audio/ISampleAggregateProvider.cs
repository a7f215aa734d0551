/*
 * Computes jagged arrays of sample aggregates, cancellable through the token.
 */
using System.Threading;

namespace Playable.Application.Audio
{
    public interface ISampleAggregateProvider
    {
        SampleAggregate[][] GetSampleAggregates(CancellationToken cancellationToken);
    }
}
