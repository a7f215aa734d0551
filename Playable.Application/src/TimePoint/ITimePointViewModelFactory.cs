/*
 * Turns an observable collection of domain time points, together with a track view model, into an
 * observable collection of time point view models.
 */
using System.Collections.ObjectModel;
using Playable.Application.Track;

namespace Playable.Application.TimePoint
{
    public interface ITimePointViewModelFactory
    {
        ObservableCollection<ITimePointViewModel> GetTimePointViewModelCollection(
            ObservableCollection<Domain.TimePoint> timePoints,
            ITrackViewModel audioItemViewModel);
    }
}
