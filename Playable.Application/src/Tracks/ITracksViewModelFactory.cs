/*
 * Builds the tracks view model from an observable collection of domain tracks and the application
 * view model.
 */
using System.Collections.ObjectModel;
using Playable.Domain;

namespace Playable.Application.Tracks
{
    public interface ITracksViewModelFactory
    {
        ITracksViewModel GetTracksViewModel(
            ObservableCollection<Domain.Track> tracks, IApplicationViewModel applicationViewModel);
    }
}
