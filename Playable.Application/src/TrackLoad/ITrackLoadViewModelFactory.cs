/*
 * Creates a new load view model for a given track view model.
 */
using Playable.Application.Track;

namespace Playable.Application.TrackLoad
{
    public interface ITrackLoadViewModelFactory
    {
        ITrackLoadViewModel NewTrackLoadViewModel(ITrackViewModel trackViewModel);
    }
}
