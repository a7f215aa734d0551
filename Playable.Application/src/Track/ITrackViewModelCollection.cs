/*
 * An ordered, change-notifying collection of track view models that supports lookup by index,
 * position search, counting and moving an item between indexes.
 */
using System.Collections.Generic;

namespace Playable.Application.Track
{
    public interface ITrackViewModelCollection : IEnumerable<ITrackViewModel>, System.Collections.Specialized.INotifyCollectionChanged
    {
        void Move(int oldIndex, int newIndex);

        int IndexOf(ITrackViewModel trackViewModel);

        int Count { get; }

        ITrackViewModel this[int index] { get; }
    }
}
