/*
 * Top-level view model contract for the whole application. It exposes child view models for the
 * project, transport, tracks, tempo, pitch, volume, waves and more, raises a change event when
 * most of those children are replaced, holds user preferences, and publishes user actions as
 * ApplicationCommand members. Lifecycle and menu actions such as startup, opening files and
 * checking for updates are plain methods instead.
 */
using Playable.Application.About;
using Playable.Application.ApplicationUpdates;
using Playable.Application.Audio;
using Playable.Application.Commands;
using Playable.Application.Commands.Conditions;
using Playable.Application.Events;
using Playable.Application.Licensing.LicenseDetails;
using Playable.Application.Projects;
using Playable.Application.Pitch;
using Playable.Application.Tempo;
using Playable.Application.TimePoints;
using Playable.Application.Track;
using Playable.Application.TrackHeading;
using Playable.Application.TrackLoad;
using Playable.Application.Tracks;
using Playable.Application.TransportInfo;
using Playable.Application.Transport;
using Playable.Application.Volume;
using Playable.Application.WaveViewRange;
using Playable.Application.Waves;
using Playable.Common;
using Playable.Domain;
using System;

namespace Playable.Application
{
    public interface IApplicationViewModel
    {
        /// <summary>
        /// Pairs with IsLocked below; the argument carries the new locked value.
        /// </summary>
        event EventHandler<EventArgs<bool>> IsLockedChanged;
        /// <summary>
        /// Plain notifications with no data, asking the view layer to show the console or exit the
        /// application.
        /// </summary>
        event EventHandler ViewConsoleRequested;
        event EventHandler ExitApplicationRequested;
        /// <summary>
        /// Carries no value, so handlers read Volume for the new level.
        /// </summary>
        event EventHandler VolumeChanged;
		event EventHandler<EventArgs<Color>> DefaultWaveColorChanged;
		/// <summary>
		/// Each ...ViewModelChanged event passes the new child instance; views bound to the old
		/// instance must rebind to the one passed here, or they keep showing stale state.
		/// </summary>
		event EventHandler<EventArgs<IProjectViewModel>> ProjectViewModelChanged;
        event EventHandler<EventArgs<ITrackLoadViewModel>> TrackLoadViewModelChanged;
        event EventHandler<EventArgs<ITrackHeadingViewModel>> TrackHeadingViewModelChanged;
        event EventHandler<EventArgs<ITimePointsViewModel>> TimePointsViewModelChanged;
        event EventHandler<EventArgs<ITracksViewModel>> TracksViewModelChanged;
        /// <summary>
        /// Concerns the selected track, reported separately from LoadedTrackChanged further down.
        /// </summary>
        event EventHandler<EventArgs<ITrackViewModel>> SelectedTrackChanged;
        event EventHandler<EventArgs<ITransportInfoViewModel>> TransportInfoViewModelChanged;
        event EventHandler<EventArgs<IWavesViewModel>> WavesViewModelChanged;
        event EventHandler<EventArgs<IWaveViewRangeViewModel>> WaveViewRangeViewModelChanged;
        event EventHandler<EventArgs<IVolumeViewModel>> VolumeViewModelChanged;
        event EventHandler<EventArgs<IPitchViewModel>> PitchViewModelChanged;
        event EventHandler<EventArgs<ITempoViewModel>> TempoViewModelChanged;
        event EventHandler<EventArgs<IApplicationUpdateAvailableViewModel>> ApplicationUpdateAvailableViewModelChanged;
        event EventHandler<EventArgs<double>> LoadedTrackTimeLengthChanged;
        /// <summary>
        /// Nullable, so a null argument means the selected track has no time selection.
        /// </summary>
        event EventHandler<EventArgs<DoubleRange?>> SelectedTrackTimeSelectionChanged;
        event EventHandler<EventArgs<DoubleRange>> LoadedTrackViewTimeRangeChanged;
        event EventHandler<EventArgs<ITrackViewModel>> LoadedTrackChanged;
        /// <summary>
        /// Pairs with the write-only MainWindowIsKey setter, through which the view reports its
        /// key-window state.
        /// </summary>
        event EventHandler<EventArgs<bool>> MainWindowIsKeyChanged;
        event EventHandler<EventArgs<PlayState>> PlayStateChanged;
		/// <summary>
		/// Carries the new count, matching the TrackCount property.
		/// </summary>
		event EventHandler<EventArgs<int>> TrackCountChanged;

        /// <summary>
        /// Preferences with both getter and setter; Volume is a decimal here, unlike the double
        /// Volume setter on IAudioSystem.
        /// </summary>
        bool AutomaticallySaveChanges { get; set; }
        int LatencyMilliseconds { get; set; }
        decimal Volume { get; set; }
        Color DefaultWaveColor { get; set; }
        /// <summary>
        /// Write-only: the view pushes whether the main window is key, and MainWindowIsKeyChanged
        /// reports it back.
        /// </summary>
        bool MainWindowIsKey { set; }

		/// <summary>
		/// Read-only state whose changes arrive through IsLockedChanged and TrackCountChanged.
		/// </summary>
		bool IsLocked { get; }
		int TrackCount { get; }

		/// <summary>
		/// Lifecycle and menu actions exposed as plain methods, not as ApplicationCommand members.
		/// </summary>
		void PerformStartup();
        void LoadInitialProject();
		void OpenFiles(string[] paths);
		void ResetHelpMessages();
        void ResetDefaultWaveColor();
        void ShowLicenseDetails();
        void CheckForUpdates();
        void ContactSupport();

		/// <summary>
		/// Child view models; those with a matching Changed event above may be swapped at run time,
		/// so do not cache them across changes. TransportViewModel, AboutViewModel and
		/// LicenseDetailsViewModel have no such event.
		/// </summary>
		IAboutViewModel AboutViewModel { get; }
        ILicenseDetailsViewModel LicenseDetailsViewModel { get; }
        IProjectViewModel ProjectViewModel { get; }
        ITransportViewModel TransportViewModel { get; }
        ITracksViewModel TracksViewModel { get; }
        ITempoViewModel TempoViewModel { get; }
        IPitchViewModel PitchViewModel { get; }
        IVolumeViewModel VolumeViewModel { get; }
        ITrackLoadViewModel TrackLoadViewModel { get; }
        IWavesViewModel WavesViewModel { get; }
        IWaveViewRangeViewModel WaveViewRangeViewModel { get; }
        ITimePointsViewModel TimePointsViewModel { get; }
        ITrackHeadingViewModel TrackHeadingViewModel { get; }
        ITransportInfoViewModel TransportInfoViewModel { get; }
        ITrackViewModel SelectedTrackViewModel { get; }
        IApplicationUpdateAvailableViewModel ApplicationUpdateAvailableViewModel { get; }
        /// <summary>
        /// Conditions observed through IsSatisfiedChanged, which other components can use to enable
        /// or disable actions.
        /// </summary>
        ICondition MainWindowIsKeyCondition { get; }
        ICondition TrackIsLoadedCondition { get; }

        /// <summary>
        /// A collection of commands, held alongside the named command properties below.
        /// </summary>
        ApplicationCommand[] AllCommands { get; }

        /// <summary>
        /// Transport commands: play, pause, stop, replay, reset, combined toggles, stepping, and
        /// marker and selection editing.
        /// </summary>
        ApplicationCommand PlayCommand { get; }
        ApplicationCommand PauseCommand { get; }
        ApplicationCommand StopCommand { get; }
        ApplicationCommand ReplayCommand { get; }
        ApplicationCommand ResetCommand { get; }
        ApplicationCommand ReplayOrPauseCommand { get; }
        ApplicationCommand PlayOrPauseCommand { get; }
        ApplicationCommand SetPlayStartAndPlayCommand { get; }
        ApplicationCommand ForwardCommand { get; }
        ApplicationCommand BackCommand { get; }
        ApplicationCommand MarkCommand { get; }
        ApplicationCommand MarkPlayStartCommand { get; }
        ApplicationCommand MarkSelectionStartCommand { get; }
        ApplicationCommand MarkSelectionEndCommand { get; }
        ApplicationCommand MarkSelectionCommand { get; }
        ApplicationCommand UnwindCommand { get; }
        ApplicationCommand StartOrStopSelectionCommand { get; }
        ApplicationCommand NextPointCommand { get; }
        ApplicationCommand PreviousPointCommand { get; }
        ApplicationCommand SelectToNextPointCommand { get; }
        ApplicationCommand SelectToPreviousPointCommand { get; }
        ApplicationCommand SelectionStartToNextPointCommand { get; }
        ApplicationCommand SelectionStartToPreviousPointCommand { get; }
        ApplicationCommand SelectionEndPointIncrementCommand { get; }
        ApplicationCommand SelectionEndPointDecrementCommand { get; }
        ApplicationCommand SelectionStartPointIncrementCommand { get; }
        ApplicationCommand SelectionStartPointDecrementCommand { get; }
        ApplicationCommand MoveToStartCommand { get; }
        ApplicationCommand MoveToEndCommand { get; }
        ApplicationCommand SelectToStartCommand { get; }
        ApplicationCommand SelectToEndCommand { get; }
        ApplicationCommand DeleteSelectedMarkersCommand { get; }

        /// <summary>
        /// Tempo commands, where Tempo100 down to Tempo10 are ten named presets in steps of ten,
        /// followed by the tempo ramp toggle and pitch activation.
        /// </summary>
        ApplicationCommand ActivateTempoCommand { get; }
        ApplicationCommand Tempo100Command { get; }
        ApplicationCommand Tempo90Command { get; }
        ApplicationCommand Tempo80Command { get; }
        ApplicationCommand Tempo70Command { get; }
        ApplicationCommand Tempo60Command { get; }
        ApplicationCommand Tempo50Command { get; }
        ApplicationCommand Tempo40Command { get; }
        ApplicationCommand Tempo30Command { get; }
        ApplicationCommand Tempo20Command { get; }
        ApplicationCommand Tempo10Command { get; }
        ApplicationCommand ToggleTempoRampCommand { get; }
        ApplicationCommand ActivatePitchCommand { get; }

        /// <summary>
        /// Project, track and view commands, including zoom, the console, shortcuts and the log
        /// folder.
        /// </summary>
        ApplicationCommand NewProjectCommand { get; }
        ApplicationCommand OpenProjectCommand { get; }
        ApplicationCommand RecordSessionCommand { get; }
        ApplicationCommand ExportCommand { get; }
        ApplicationCommand AddTracksCommand { get; }
        ApplicationCommand SelectRandomTrackCommand { get; }
        ApplicationCommand ShowSelectedTrackInFinderCommand { get; }
        ApplicationCommand ReloadSelectedTrackCommand { get; }
        ApplicationCommand ViewZoomInCommand { get; }
        ApplicationCommand ViewZoomOutCommand { get; }
        ApplicationCommand ViewZoomToSelectionCommand { get; }
        ApplicationCommand ViewZoomToAllCommand { get; }
        ApplicationCommand ViewConsoleCommand { get; }
        ApplicationCommand ShowShortcutsCommand { get; }
        ApplicationCommand OpenLogFolderCommand { get; }
    }
}
