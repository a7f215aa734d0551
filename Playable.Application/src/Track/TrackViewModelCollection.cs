using System.Collections.ObjectModel;

namespace Playable.Application.Track
{
    /// <summary>
    /// The track view models, in the order of the project's tracks, which the wrapper keeps in
    /// step as tracks are added, removed and moved.
    /// </summary>
    internal class TrackViewModelCollection : ReadOnlyObservableCollection<ITrackViewModel>, ITrackViewModelCollection
    {
        private readonly ObservableCollection<Domain.Track> _tracks;
        private readonly ObservableCollection<ITrackViewModel> _trackViewModels;

        public TrackViewModelCollection(ObservableCollection<Domain.Track> tracks,
                                        ObservableCollection<ITrackViewModel> trackViewModels)
            : base(trackViewModels)
        {
            _tracks = tracks;
            _trackViewModels = trackViewModels;
        }

        /// <summary>
        /// Both lists are moved here, the view models first, so the wrapper finds the moved
        /// track's view model already in place when the tracks move.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            _trackViewModels.Move(oldIndex, newIndex);
            _tracks.Move(oldIndex, newIndex);
        }
    }
}
