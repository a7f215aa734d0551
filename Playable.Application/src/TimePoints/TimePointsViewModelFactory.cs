/*
 * Builds a track's marker view model in two steps. The shared point factory wraps the track's
 * domain time points, then TimePointsViewModel is built over that collection so that removals flow
 * back to the track.
 */
using Playable.Application.TimePoint;
using Playable.Application.Track;

namespace Playable.Application.TimePoints
{
    /// <summary>
    /// Builds a track's time points view model over view models of the track's time points.
    /// </summary>
    public class TimePointsViewModelFactory : ITimePointsViewModelFactory
    {
        private readonly ITimePointViewModelFactory _timePointViewModelFactory;

        public TimePointsViewModelFactory(ITimePointViewModelFactory timePointViewModelFactory)
        {
            _timePointViewModelFactory = timePointViewModelFactory;
        }

        public ITimePointsViewModel GetTimePointsViewModel(ITrackViewModel trackViewModel)
        {
            // The track view model is passed so that each point can clamp dragged positions to the
            // track's TimeLength.
            var timePointViewModels = _timePointViewModelFactory.GetTimePointViewModelCollection(
                trackViewModel.Track.TimePoints, trackViewModel);
            return new TimePointsViewModel(trackViewModel, timePointViewModels);
        }
    }
}
