/*
 * An internal factory that wraps an observable collection of domain tracks into a track view model
 * collection for the application view model.
 */
using System.Collections.ObjectModel;
using Playable.Domain;

namespace Playable.Application.Track
{
    internal interface ITrackViewModelFactory
    {
        ITrackViewModelCollection GetTrackViewModelCollection(ObservableCollection<Domain.Track> tracks, IApplicationViewModel applicationViewModel);
    }
}
