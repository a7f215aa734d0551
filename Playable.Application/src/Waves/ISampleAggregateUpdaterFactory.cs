/*
 * Builds an updater from a frame window provider and the array of wave view models it works on.
 */
using Playable.Application.Audio;

namespace Playable.Application.Waves
{
    public interface ISampleAggregateUpdaterFactory
    {
        ISampleAggregateUpdater NewSampleAggregateUpdater(
            IFrameWindowProvider frameWindowProvider,
            Wave.IWaveViewModel[] waveViewModels);
    }
}
