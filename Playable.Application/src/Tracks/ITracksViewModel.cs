/*
 * Manages the list of track view models, exposing the collection, its count and the selected
 * track. It raises events carrying an int count or a track view model. It can also move a track
 * between indexes, find a track's index, or select one at random.
 */
using System;
using Playable.Application.Events;
using Playable.Application.Track;

namespace Playable.Application.Tracks
{
    public interface ITracksViewModel
    {
        event EventHandler<EventArgs<int>> TrackCountChanged;

        event EventHandler<EventArgs<ITrackViewModel>> SelectedTrackViewModelChanged;

        ITrackViewModelCollection TrackViewModels { get; }

        int TrackCount { get; }

        ITrackViewModel SelectedTrackViewModel { get; set; }

        void MoveTrack(int oldIndex, int newIndex);

        int IndexOf(ITrackViewModel trackViewModel);

        void SelectRandomTrack();
    }
}
