/*
 * Computes per-channel sample aggregates on a thread-pool thread and hands each channel's array to
 * the wave view model with the same index. UpdateSampleAggregates reports its outcome as a
 * FileProcessingResult. It is Canceled when the token is set before or after the work, or when the
 * work throws a cancellation. It is Failed, carrying the exception message, for any other
 * exception, and Succeeded once every wave view model has been assigned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Playable.Application.Audio;
using Playable.Application.Files;
using Playable.Application.Wave;
using Playable.Common.Tasks;

namespace Playable.Application.Waves {
    internal class SampleAggregateUpdater : ISampleAggregateUpdater {
        private readonly ISampleAggregateProvider _sampleAggregateProvider;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// Element i of this array receives aggregate array i, so the provider's result must hold
        /// at least as many arrays as there are view models.
        /// </summary>
        private readonly IWaveViewModel[] _waveViewModels;

        public SampleAggregateUpdater(
            IFrameWindowProvider frameWindowProvider,
            ISampleAggregateProviderFactory sampleAggregateProviderFactory,
            ITaskRunner taskRunner,
            IWaveViewModel[] waveViewModels
        ) {
            _taskRunner = taskRunner;
            _waveViewModels = waveViewModels;
            _sampleAggregateProvider = sampleAggregateProviderFactory.NewSampleAggregateProvider(frameWindowProvider);
        }

        public async Task<FileProcessingResult> UpdateSampleAggregates(CancellationToken cancellationToken) {
            if (cancellationToken.IsCancellationRequested) {
                return FileProcessingResult.Canceled();
            }

            SampleAggregate[][] sampleAggregates;

            try {
                // Runs the potentially long aggregation off the calling thread. A cancellation
                // exception is reported as Canceled, and any other exception as Failed.
                sampleAggregates = await Task.Run(() => _sampleAggregateProvider.GetSampleAggregates(cancellationToken), cancellationToken);
            }
            catch (OperationCanceledException) {
                return FileProcessingResult.Canceled();
            }
            catch (Exception ex) {
                return FileProcessingResult.Failed(ex.Message);
            }

            // This is checked again so that a cancellation arriving after the work has finished
            // still keeps the results out of the view models.
            if (cancellationToken.IsCancellationRequested) {
                return FileProcessingResult.Canceled();
            }

            for (int channelIndex = 0; channelIndex < _waveViewModels.Length; channelIndex++) {
                _waveViewModels[channelIndex].SampleAggregates = sampleAggregates[channelIndex];
            }

            return FileProcessingResult.Succeeded();
        }
    }
}
