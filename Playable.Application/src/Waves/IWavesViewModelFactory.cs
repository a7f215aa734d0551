/*
 * Builds the waves view model for a given track view model.
 */
using Playable.Application.Track;

namespace Playable.Application.Waves
{
    public interface IWavesViewModelFactory
    {
        IWavesViewModel GetWavesViewModel(ITrackViewModel trackViewModel);
    }
}
