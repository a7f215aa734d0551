/*
 * Declares an asynchronous sample aggregate update that takes a cancellation token and yields a
 * FileProcessingResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Playable.Application.Files;

namespace Playable.Application.Waves
{
    public interface ISampleAggregateUpdater
    {
        Task<FileProcessingResult> UpdateSampleAggregates(CancellationToken cancellationToken);
    }
}
