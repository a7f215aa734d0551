/*
 * Builds a TracksViewModel from domain tracks. Its track view model factory first wraps the tracks
 * in a track view model collection. The result is then combined with this factory's message
 * service and platform file service, so every tracks view model it makes shares those two
 * services.
 */
using System.Collections.ObjectModel;
using Playable.Application.Files;
using Playable.Application.Track;
using Playable.Domain;
using Playable.Messaging;

namespace Playable.Application.Tracks
{
    internal class TracksViewModelFactory : ITracksViewModelFactory
    {
        private readonly IMessageService _messageService;
        private readonly ITrackViewModelFactory _trackViewModelFactory;
        private readonly IPlatformFileService _platformFileService;

        public TracksViewModelFactory(IMessageService messageService,
                                      ITrackViewModelFactory trackViewModelFactory,
                                      IPlatformFileService platformFileService)
        {
            _messageService = messageService;
            _trackViewModelFactory = trackViewModelFactory;
            _platformFileService = platformFileService;
        }

        public ITracksViewModel GetTracksViewModel(ObservableCollection<Domain.Track> tracks,
                                                   IApplicationViewModel applicationViewModel)
        {
            // The application view model is passed only to the track view model factory.
            // TracksViewModel itself never receives it.
            var trackViewModels = _trackViewModelFactory.GetTrackViewModelCollection(tracks, applicationViewModel);
            return new TracksViewModel(_messageService, _platformFileService, trackViewModels);
        }
    }
}
