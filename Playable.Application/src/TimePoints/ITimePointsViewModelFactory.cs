/*
 * Builds the time points view model for a given track view model.
 */
using Playable.Application.Track;

namespace Playable.Application.TimePoints
{
    public interface ITimePointsViewModelFactory
    {
        ITimePointsViewModel GetTimePointsViewModel(ITrackViewModel trackViewModel);
    }
}
