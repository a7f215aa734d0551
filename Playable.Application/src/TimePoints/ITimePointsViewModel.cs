/*
 * Holds the time point view models of one track together with that track's view model. It lets
 * callers add a time point view model or mark one as selected.
 */
using System.Collections.ObjectModel;
using Playable.Application.Track;

namespace Playable.Application.TimePoints
{
    public interface ITimePointsViewModel
    {
        // Properties.

        ObservableCollection<TimePoint.ITimePointViewModel> TimePointViewModels { get; }

        ITrackViewModel TrackViewModel { get; }

        // Methods.

        void SetSelected(TimePoint.ITimePointViewModel timePointViewModel);

        void Add(TimePoint.ITimePointViewModel timePointViewModel);
    }
}
