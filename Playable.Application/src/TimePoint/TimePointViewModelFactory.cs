using System.Collections.ObjectModel;
using Playable.Application.Track;
using Playable.Application.ViewModels;

namespace Playable.Application.TimePoint
{
    /// <summary>
    /// The returned collection follows the domain collection as points are added and removed.
    /// </summary>
    public class TimePointViewModelFactory : ITimePointViewModelFactory
    {
        public ObservableCollection<ITimePointViewModel> GetTimePointViewModelCollection(
            ObservableCollection<Domain.TimePoint> timePoints,
            ITrackViewModel audioItemViewModel)
        {
            var wrapper = new ModelCollectionWrapper<Domain.TimePoint, ITimePointViewModel>(timePoints,
                timePoint => new TimePointViewModel(timePoint, audioItemViewModel));
            return wrapper.WrappedCollection;
        }
    }
}
