/*
 * Maps every application-layer interface to its implementation as a singleton, then passes the
 * same container down to the Audio, Common and Messaging registrars. A static set shared by both
 * overloads makes a second call for a container a no-op. The set is written only after everything
 * has run, and each nested registrar keeps a set of its own. Callers either take the parameterless
 * overload for the shared instance or pass their own container.
 */
using System.Collections.Generic;
using Playable.Application.About;
using Playable.Application.ApplicationUpdates;
using Playable.Application.AppInfo;
using Playable.Application.Audio;
using Playable.Application.Commands;
using Playable.Application.Export;
using Playable.Application.Files;
using Playable.Application.Licensing;
using Playable.Application.Licensing.LicenseDetails;
using Playable.Application.Licensing.Trial;
using Playable.Application.RecordSession;
using Playable.Application.Settings;
using Playable.Application.Time;
using Playable.Application.TimePoint;
using Playable.Application.TimePoints;
using Playable.Application.TrackLoad;
using Playable.Application.Track;
using Playable.Application.Tracks;
using Playable.Application.Transport;
using Playable.Application.Waves;
using Playable.Application.Web;
using Playable.Common.DependencyInjection;
using Playable.Common.Logging;
using Playable.Messaging;
using Playable.Services.Audio;
using BrivoTro.Licensing;
using Playable.Application.Projects;
using Playable.Application.Wave;

namespace Playable.Application {
    /// <summary>
    /// Static registrar that fills a dependency container with the application's singletons and
    /// then runs the audio, common and messaging registrars against the same container.
    /// </summary>
    public static class DependencyRegistrar {
        
        /// <summary>
        /// Records every container already configured, so a second call for the same container does
        /// nothing. The set is not synchronised, so calls are expected from one thread.
        /// </summary>
        private static readonly HashSet<DependencyContainer> _configuredContainers = new HashSet<DependencyContainer>();

        /// <summary>
        /// Uses the shared container instance.
        /// </summary>
        public static void RegisterDependencies() => 
            RegisterDependencies(DependencyContainer.Instance);

        /// <summary>
        /// Each line maps an interface to a class; the class's constructor arguments are other
        /// interfaces held in the container. LicenseFactory, for instance, takes
        /// ILicenseKeyExtractor, ILicenseKeyDataFactory and IApplicationSettings, all mapped below,
        /// so those mappings have to follow any change to its constructor.
        /// </summary>
        public static void RegisterDependencies(DependencyContainer dependencyContainer) {

            // Guard against registering twice. The container is added to the set only after every
            // registration has run, so if a registration throws, a later call starts again from
            // the beginning.
            if (_configuredContainers.Contains(dependencyContainer)) {
                // Returning here also skips the nested registrars, so they are reached only on the
                // first call for this container, or on a call after an earlier attempt threw.
                return;
            }
            
            // Every service is a singleton, so each interface resolves to one shared instance for
            // the life of the container.
            dependencyContainer.RegisterSingleton<IAboutViewModel, AboutViewModel>();
            dependencyContainer.RegisterSingleton<IAppInfoProvider, AppInfoProvider>();
            dependencyContainer.RegisterSingleton<IApplicationLicenceManager, ApplicationLicenceManager>();
            dependencyContainer.RegisterSingleton<IApplicationSettings, ApplicationSettings>();
            dependencyContainer.RegisterSingleton<IApplicationViewModel, ApplicationViewModel>();
            dependencyContainer.RegisterSingleton<IAppRunInfoProvider, AppRunInfoProvider>();
            // IAudioPlayerFactory is served by AudioSystemFactory, whose name does not follow the
            // interface's, so search by the class name when tracing which type builds audio
            // players.
            dependencyContainer.RegisterSingleton<IAudioPlayerFactory, AudioSystemFactory>();
            // AppRunInfoProvider takes IDateTimeProvider; its FirstRunDateTime falls back to that
            // provider's UtcNow when no store holds a date. One shared instance serves both it and
            // every other consumer.
            dependencyContainer.RegisterSingleton<IDateTimeProvider, DateTimeProvider>();
            dependencyContainer.RegisterSingleton<IExportAudioViewModelFactory, ExportAudioViewModelFactory>();
            dependencyContainer.RegisterSingleton<IExportFormatProvider, ExportFormatProvider>();
            dependencyContainer.RegisterSingleton<IExportingNotificationService, ExportingNotificationService>();
            dependencyContainer.RegisterSingleton<IExportSettings, ExportSettings>();
            dependencyContainer.RegisterSingleton<IExportSettingsService, ExportSettingsService>();
            dependencyContainer.RegisterSingleton<IFileCommandProvider, FileCommandProvider>();
            dependencyContainer.RegisterSingleton<IFileLoaderFactory, FileLoaderFactory>();
            dependencyContainer.RegisterSingleton<IFileService, FileService>();
            dependencyContainer.RegisterSingleton<IHttpClientFactory, HttpClientFactory>();
            dependencyContainer.RegisterSingleton<IIdentityVerificationProvider, IdentityVerificationProvider>();
            // ILatencyProvider is served by UserSettingsLatencyProvider; here too the class name
            // differs from the interface name.
            dependencyContainer.RegisterSingleton<ILatencyProvider, UserSettingsLatencyProvider>();
            dependencyContainer.RegisterSingleton<ILicenseChecker, LicenseChecker>();
            dependencyContainer.RegisterSingleton<ILicenseCompatibilityProvider, LicenseCompatibilityProvider>();
            dependencyContainer.RegisterSingleton<ILicenseDetailsViewModel, LicenseDetailsViewModel>();
            // LicenseFactory holds only readonly collaborators and a static key, with no state
            // that changes between calls, so one shared instance can answer every GetLicense call.
            dependencyContainer.RegisterSingleton<ILicenseFactory, LicenseFactory>();
            dependencyContainer.RegisterSingleton<ILicenseKeyDataFactory, LicenseKeyDataFactory>();
            dependencyContainer.RegisterSingleton<ILicenseKeyExtractor, LicenseKeyExtractor>();
            dependencyContainer.RegisterSingleton<ILicenseStore, LicenseStore>();
            dependencyContainer.RegisterSingleton<ILicensingStatusProvider, LicensingStatusProvider>();
            dependencyContainer.RegisterSingleton<IPlayableWebApi, PlayableWebApi>();
            dependencyContainer.RegisterSingleton<IProjectCommandProvider, ProjectCommandProvider>();
            dependencyContainer.RegisterSingleton<IProjectService, ProjectService>();
            dependencyContainer.RegisterSingleton<IProjectViewModelFactory, ProjectViewModelFactory>();
            dependencyContainer.RegisterSingleton<IRecordSessionService, RecordSessionService>();
            dependencyContainer.RegisterSingleton<IRecordSessionViewModel, RecordSessionViewModel>();
            dependencyContainer.RegisterSingleton<ISampleAggregateProviderFactory, SampleAggregateProviderFactory>();
            dependencyContainer.RegisterSingleton<ISampleAggregateUpdaterFactory, SampleAggregateUpdaterFactory>();
            // Markers are registered as factories, not as view models. TimePointsViewModel and
            // TimePointViewModel each take a track in their constructor, so one shared instance
            // could not serve every track, while a factory is handed the track on each call.
            dependencyContainer.RegisterSingleton<ITimePointsViewModelFactory, TimePointsViewModelFactory>();
            // This registers the same interface and implementation pair a second time, as the
            // previous line already did.
            dependencyContainer.RegisterSingleton<ITimePointsViewModelFactory, TimePointsViewModelFactory>();
            // The collection this factory returns follows one track's domain time points, and the
            // track arrives as an argument, so a single shared factory can serve every track.
            dependencyContainer.RegisterSingleton<ITimePointViewModelFactory, TimePointViewModelFactory>();
            dependencyContainer.RegisterSingleton<ITimePointViewModelFactory, TimePointViewModelFactory>();
            dependencyContainer.RegisterSingleton<ITrackLoadViewModelFactory, TrackLoadViewModelFactory>();
            dependencyContainer.RegisterSingleton<ITracksViewModelFactory, TracksViewModelFactory>();
            dependencyContainer.RegisterSingleton<ITrackViewModelFactory, TrackViewModelFactory>();
            dependencyContainer.RegisterSingleton<ITransportIncrementProvider, TransportIncrementProvider>();
            dependencyContainer.RegisterSingleton<ITransportViewModel, TransportViewModel>();
            dependencyContainer.RegisterSingleton<ITrialProvider, TrialProvider>();
            dependencyContainer.RegisterSingleton<ITrialViewModel, TrialViewModel>();
            // These three update mappings are grouped together after the trial ones.
            // IApplicationUpdateNotificationService is served by ApplicationUpdateHandlerService,
            // another class whose name does not match its interface.
            dependencyContainer.RegisterSingleton<IApplicationUpdateAvailabilityService, ApplicationUpdateAvailabilityService>();
            dependencyContainer.RegisterSingleton<IApplicationUpdateNotificationService, ApplicationUpdateHandlerService>();
            dependencyContainer.RegisterSingleton<IApplicationUpdateAvailableViewModelFactory, ApplicationUpdateAvailableViewModelFactory>();
            dependencyContainer.RegisterSingleton<IUserSettingsProvider, UserSettingsProvider>();
            dependencyContainer.RegisterSingleton<IVersionProvider, VersionProvider>();
            dependencyContainer.RegisterSingleton<IWavesViewModelFactory, WavesViewModelFactory>();
            dependencyContainer.RegisterSingleton<IWaveViewModelFactory, WaveViewModelFactory>();
            dependencyContainer.RegisterSingleton<IWaveViewModelFactory, WaveViewModelFactory>();

            // The nested registrars run after this layer's own registrations and receive the same
            // container.
            Audio.DependencyRegistrar.RegisterDependencies(dependencyContainer);
            // Common maps ITimerFactory and IJsonSerializer, while Audio only records the
            // container. Because each of them records its own containers, a retry of this method
            // after a later registrar threw runs this layer's mappings again, but Audio and Common
            // return at once.
            Common.DependencyRegistrar.RegisterDependencies(dependencyContainer);
            // Messaging runs last, so Common's timer and serializer mappings are already in the
            // container when it starts.
            Messaging.DependencyRegistrar.RegisterDependencies(dependencyContainer);
            
            // Marked as configured only after every registration has completed.
            _configuredContainers.Add(dependencyContainer);
        }
    }
}
