/*
 * Builds the track view model list for a project. GetTrackViewModelCollection hands the domain
 * track list to a ModelCollectionWrapper, whose factory lambda makes one TrackViewModel per track
 * from the given application view model and the services held here. The wrapper's
 * WrappedCollection and the same track list are then joined in a TrackViewModelCollection, so its
 * Move reorders both.
 */
using System.Collections.ObjectModel;
using Playable.Application.Audio;
using Playable.Application.Export;
using Playable.Application.Files;
using Playable.Application.TimePoints;
using Playable.Application.TrackLoad;
using Playable.Application.ViewModels;
using Playable.Application.Waves;

namespace Playable.Application.Track
{
    /// <summary>
    /// Wraps each domain track in a TrackViewModel. The application view model comes as an
    /// argument, because it depends on this factory through the project and tracks factories.
    /// </summary>
    internal class TrackViewModelFactory : ITrackViewModelFactory
    {
        /// <summary>
        /// The factories and services below are only stored here and passed unchanged to every
        /// TrackViewModel this factory creates.
        /// </summary>
        private readonly IAudioPlayerFactory _audioPlayerFactory;
        private readonly ITrackLoadViewModelFactory _trackLoadViewModelFactory;
        private readonly IWavesViewModelFactory _wavesViewModelFactory;
        private readonly ITimePointsViewModelFactory _timePointsViewModelFactory;
        private readonly IExportSettingsService _exportSettingsService;
        private readonly IExportingNotificationService _exportingNotificationService;
        private readonly IFileService _fileService;

        public TrackViewModelFactory(IAudioPlayerFactory audioPlayerFactory,
                                     ITrackLoadViewModelFactory trackLoadViewModelFactory,
                                     IWavesViewModelFactory wavesViewModelFactory,
                                     ITimePointsViewModelFactory timePointsViewModelFactory,
                                     IExportSettingsService exportSettingsService,
                                     IExportingNotificationService exportingNotificationService,
                                     IFileService fileService)
        {
            _audioPlayerFactory = audioPlayerFactory;
            _trackLoadViewModelFactory = trackLoadViewModelFactory;
            _wavesViewModelFactory = wavesViewModelFactory;
            _timePointsViewModelFactory = timePointsViewModelFactory;
            _exportSettingsService = exportSettingsService;
            _exportingNotificationService = exportingNotificationService;
            _fileService = fileService;
        }

        public ITrackViewModelCollection GetTrackViewModelCollection(ObservableCollection<Domain.Track> tracks,
                                                                     IApplicationViewModel applicationViewModel)
        {
            // The lambda captures applicationViewModel, so every track view model made for this
            // collection shares that one instance, while each gets the same service objects held
            // in the fields.
            var wrapper = new ModelCollectionWrapper<Domain.Track, ITrackViewModel>(tracks,
                track => new TrackViewModel(track, applicationViewModel, _audioPlayerFactory,
                    _trackLoadViewModelFactory, _wavesViewModelFactory, _timePointsViewModelFactory,
                    _exportSettingsService, _exportingNotificationService, _fileService));
            // The collection receives the very tracks instance given to the wrapper, not a copy,
            // so its Move shifts the list the wrapper was built from together with the wrapper's
            // view model list.
            return new TrackViewModelCollection(tracks, wrapper.WrappedCollection);
        }
    }
}
