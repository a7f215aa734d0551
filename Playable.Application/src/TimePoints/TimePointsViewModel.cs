using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Playable.Application.TimePoint;
using Playable.Application.Track;

namespace Playable.Application.TimePoints
{
    /// <summary>
    /// The markers of one track. The view models follow the track's time points; removing a view
    /// model removes its time point from the track.
    /// </summary>
    public class TimePointsViewModel : ITimePointsViewModel
    {
        public TimePointsViewModel(ITrackViewModel trackViewModel,
                                   ObservableCollection<ITimePointViewModel> timePointViewModels)
        {
            TrackViewModel = trackViewModel;
            TimePointViewModels = timePointViewModels;
            TimePointViewModels.CollectionChanged += HandleTimePointViewModelsCollectionChanged;
        }

        public ObservableCollection<ITimePointViewModel> TimePointViewModels { get; }

        public ITrackViewModel TrackViewModel { get; }

        private void HandleTimePointViewModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Remove)
            {
                return;
            }

            foreach (ITimePointViewModel timePointViewModel in e.OldItems)
            {
                TrackViewModel.TimePoints.Remove(timePointViewModel.TimePoint);
            }
        }

        /// <summary>
        /// Only the one given is selected; null selects none.
        /// </summary>
        public void SetSelected(ITimePointViewModel timePointViewModel)
        {
            foreach (var item in TimePointViewModels)
            {
                item.IsSelected = item == timePointViewModel;
            }
        }

        /// <summary>
        /// Adds the view model's time point to the track, once; the collection then gains its view
        /// model.
        /// </summary>
        public void Add(ITimePointViewModel timePointViewModel)
        {
            if (!TrackViewModel.TimePoints.Contains(timePointViewModel.TimePoint))
            {
                TrackViewModel.TimePoints.Add(timePointViewModel.TimePoint);
            }
        }
    }
}
