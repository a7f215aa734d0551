using System.Collections.ObjectModel;

namespace Playable.Application.Track
{
    /// <summary>
    /// The track view models, in the order of the project's tracks, which the wrapper keeps in
    /// step as tracks are added and removed.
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
        /// The wrapper ignores moves, so both lists are moved here.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            _trackViewModels.Move(oldIndex, newIndex);
            _tracks.Move(oldIndex, newIndex);
        }
    }
}
