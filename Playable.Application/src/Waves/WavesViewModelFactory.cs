/*
 * Creates a WavesViewModel for a given track, passing along the wave view model factory and
 * aggregate updater factory received at construction. Each call gives a new view model, which in
 * turn creates its own wave view models and its own updater.
 */
using JetBrains.Annotations;
using Playable.Application.Track;
using Playable.Application.Wave;

namespace Playable.Application.Waves {
    [UsedImplicitly]
    internal class WavesViewModelFactory : IWavesViewModelFactory {
        private readonly IWaveViewModelFactory _waveViewModelFactory;

        private readonly ISampleAggregateUpdaterFactory _sampleAggregateUpdaterFactory;

        public WavesViewModelFactory(
            IWaveViewModelFactory waveViewModelFactory,
            ISampleAggregateUpdaterFactory sampleAggregateUpdaterFactory
        ) {
            _waveViewModelFactory = waveViewModelFactory;
            _sampleAggregateUpdaterFactory = sampleAggregateUpdaterFactory;
        }

        public IWavesViewModel GetWavesViewModel(ITrackViewModel trackViewModel) {
            return new WavesViewModel(trackViewModel, _waveViewModelFactory, _sampleAggregateUpdaterFactory);
        }
    }
}
