/*
 * Builds SampleAggregateUpdater instances. The aggregate provider factory and the task runner come
 * from this factory's constructor, while each call supplies its own frame window provider and wave
 * view models. Every call creates a new updater, and with it a new aggregate provider for the
 * given frame window provider.
 */
using JetBrains.Annotations;
using Playable.Application.Audio;
using Playable.Application.Wave;
using Playable.Common.Tasks;

namespace Playable.Application.Waves {
    [UsedImplicitly]
    internal class SampleAggregateUpdaterFactory : ISampleAggregateUpdaterFactory {
        private readonly ISampleAggregateProviderFactory _sampleAggregateProviderFactory;
        private readonly ITaskRunner _taskRunner;

        public SampleAggregateUpdaterFactory(
            ISampleAggregateProviderFactory sampleAggregateProviderFactory,
            ITaskRunner taskRunner
        ) {
            _sampleAggregateProviderFactory = sampleAggregateProviderFactory;
            _taskRunner = taskRunner;
        }

        public ISampleAggregateUpdater NewSampleAggregateUpdater(IFrameWindowProvider frameWindowProvider, IWaveViewModel[] waveViewModels) {
            return new SampleAggregateUpdater(frameWindowProvider, _sampleAggregateProviderFactory, _taskRunner, waveViewModels);
        }
    }
}
