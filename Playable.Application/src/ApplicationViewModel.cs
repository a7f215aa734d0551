using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Playable.Application.About;
using Playable.Application.ApplicationUpdates;
using Playable.Application.Audio;
using Playable.Application.Commands;
using Playable.Application.Commands.Conditions;
using Playable.Application.Commands.States;
using Playable.Application.Events;
using Playable.Application.Files;
using Playable.Application.Input;
using Playable.Application.Licensing;
using Playable.Application.Licensing.LicenseDetails;
using Playable.Application.Licensing.Trial;
using Playable.Application.Messages;
using Playable.Application.Pitch;
using Playable.Application.Projects;
using Playable.Application.RecordSession;
using Playable.Application.Settings;
using Playable.Application.Tempo;
using Playable.Application.Tracks;
using Playable.Application.Transport;
using Playable.Application.Track;
using Playable.Application.TimePoints;
using Playable.Application.TrackHeading;
using Playable.Application.TrackLoad;
using Playable.Application.TransportInfo;
using Playable.Application.Volume;
using Playable.Application.Waves;
using Playable.Application.WaveViewRange;
using Playable.Common;
using Playable.Domain;
using Playable.Messaging;

namespace Playable.Application
{
    /// <summary>
    /// This is the single instance view model that provides the application main window view model.
    /// </summary>
    /// <remarks>
    /// This is the root of the application object hierarchy.
    /// Other view models are subordinate to the application view model.
    ///
    /// A project may be loaded.
    /// It contains zero or more tracks.
    /// A track may be loaded.
    ///
    /// Playing and other playback operations operate with respect to the selected track.
    /// </remarks>
    internal class ApplicationViewModel : IApplicationViewModel
    {
        /// <summary>
        /// Whether the main window is the key window.
        /// </summary>
        private bool _mainWindowIsKey;

        /// <summary>
        /// This view model provides the LicenseDetailsView with its content.
        /// </summary>
        public ILicenseDetailsViewModel LicenseDetailsViewModel { get; }

        /// <summary>
        /// This view model provides the AboutView with its content.
        /// </summary>
        public IAboutViewModel AboutViewModel { get; }
        
        /// <summary>
        /// This view model provides the TransportView with its content.
        /// </summary>
        public ITransportViewModel TransportViewModel { get; }

        /// <summary>
        /// This view model provides the RecordSessionView with its content.
        /// </summary>
        public IRecordSessionViewModel RecordSessionViewModel { get; }

        /// <summary>
        /// This provides a condition for when the main window is the key window.
        /// </summary>
        public ICondition MainWindowIsKeyCondition { get; }

        /// <summary>
        /// This provides a condition for when a track is loaded.
        /// </summary>
        public ICondition TrackIsLoadedCondition { get; }

        /// <summary>
        /// This provides a condition for when play is enabled.
        /// </summary>
        private ICondition CanPlayCondition { get; }

        /// <summary>
        /// This provides a condition for when pause is enabled.
        /// </summary>
        private ICondition CanPauseCondition { get; }

        /// <summary>
        /// This provides a condition for when stop is enabled.
        /// </summary>
        private ICondition CanStopCondition { get; }

        /// <summary>
        /// This provides a condition for when the position is not at home.
        /// </summary>
        private ICondition IsNotAtHomeCondition { get; }

        /// <summary>
        /// This provides a condition for when the position is not at end.
        /// </summary>
        private ICondition IsNotAtEndCondition { get; }

        /// <summary>
        /// This provides a condition for when the current time selection exists.
        /// </summary>
        private ICondition TimeSelectionExistsCondition { get; }

        /// <summary>
        /// This provides a condition for whether a time selection can start.
        /// </summary>
        private ICondition CanStartSelectionCondition { get; }

        /// <summary>
        /// This provides a condition for whether a time selection can stop.
        /// </summary>
        private ICondition CanStopSelectionCondition { get; }

        /// <summary>
        /// This provides a condition for whether a move to the next point can execute.
        /// </summary>
        private ICondition CanExecuteNextPointCondition { get; }

        /// <summary>
        /// This provides a condition for whether a move to the previous point can execute.
        /// </summary>
        private ICondition CanExecutePreviousPointCondition { get; }

        /// <summary>
        /// This provides a condition for whether a selection to the next point can execute.
        /// </summary>
        private ICondition CanExecuteSelectionEndToNextPointCondition { get; }

        /// <summary>
        /// This provides a condition for whether a selection to the previous point can execute.
        /// </summary>
        private ICondition CanExecuteSelectionEndToPreviousPointCondition { get; }

        /// <summary>
        /// This provides the condition for whether the session track set has more than one track.
        /// </summary>
        private ICondition SetHasMoreThanOneTrackCondition { get; }

        /// <summary>
        /// This provides a condition for when a track is selected.
        /// </summary>
        private ICondition TrackIsSelectedCondition { get; }

        /// <summary>
        /// This provides a condition for whether zooming in can execute.
        /// </summary>
        private ICondition CanZoomInCondition { get; }

        /// <summary>
        /// This provides a condition for whether zooming out can execute.
        /// </summary>
        private ICondition CanZoomOutCondition { get; }

        /// <summary>
        /// This command does play.
        /// </summary>
        public ApplicationCommand PlayCommand { get; }

        /// <summary>
        /// This command does pause.
        /// </summary>
        public ApplicationCommand PauseCommand { get; }

        /// <summary>
        /// This command does stop.
        /// </summary>
        public ApplicationCommand StopCommand { get; }

        /// <summary>
        /// This command moves the play position to the play start position and plays.
        /// </summary>
        public ApplicationCommand ReplayCommand { get; }

        /// <summary>
        /// This command stops and moves to the beginning, removing the selection.
        /// </summary>
        public ApplicationCommand ResetCommand { get; }

        /// <summary>
        /// This command replays or pauses according to whether playing is in progress.
        /// </summary>
        public ApplicationCommand ReplayOrPauseCommand { get; }

        /// <summary>
        /// This command plays from the current play position or pauses according to whether playing is in progress.
        /// </summary>
        public ApplicationCommand PlayOrPauseCommand { get; }

        /// <summary>
        /// This command sets the play start and plays from it.
        /// </summary>
        public ApplicationCommand SetPlayStartAndPlayCommand { get; }

        /// <summary>
        /// This command moves the play position forward to just after and next after the play position.
        /// </summary>
        public ApplicationCommand ForwardCommand { get; }
        
        /// <summary>
        /// This command moves the play position back to just before and previous to the play position.
        /// </summary>
        public ApplicationCommand BackCommand { get; }

        /// <summary>
        /// This command marks the play position.
        /// </summary>
        public ApplicationCommand MarkCommand { get; }

        /// <summary>
        /// This command marks the play start position.
        /// </summary>
        public ApplicationCommand MarkPlayStartCommand { get; }

        /// <summary>
        /// This command marks the start of the time selection.
        /// </summary>
        public ApplicationCommand MarkSelectionStartCommand { get; }

        /// <summary>
        /// This command marks the end of the time selection.
        /// </summary>
        public ApplicationCommand MarkSelectionEndCommand { get; }

        /// <summary>
        /// This command marks the start and the end of the time selection.
        /// </summary>
        public ApplicationCommand MarkSelectionCommand { get; }

        /// <summary>
        /// This command removes the selection, or moves back to the play start position, or moves to the beginning.
        /// </summary>
        public ApplicationCommand UnwindCommand { get; }

        /// <summary>
        /// This command toggles whether selection is in progress.
        /// </summary>
        public ApplicationCommand StartOrStopSelectionCommand { get; }

        /// <summary>
        /// This command moves to the next point.
        /// </summary>
        public ApplicationCommand NextPointCommand { get; }
        
        /// <summary>
        /// This command moves to the previous point.
        /// </summary>
        public ApplicationCommand PreviousPointCommand { get; }
        
        /// <summary>
        /// This command selects to the next point.
        /// </summary>
        public ApplicationCommand SelectToNextPointCommand { get; }
        
        /// <summary>
        /// This command selects to the previous point.
        /// </summary>
        public ApplicationCommand SelectToPreviousPointCommand { get; }
        
        /// <summary>
        /// This command moves the selection start to the next point.
        /// </summary>
        public ApplicationCommand SelectionStartToNextPointCommand { get; }

        /// <summary>
        /// This command moves the selection start to the previous point.
        /// </summary>
        public ApplicationCommand SelectionStartToPreviousPointCommand { get; }

        /// <summary>
        /// This command increments the selection end point.
        /// </summary>
        public ApplicationCommand SelectionEndPointIncrementCommand { get; }
        
        /// <summary>
        /// This command decrements the selection end point.
        /// </summary>
        public ApplicationCommand SelectionEndPointDecrementCommand { get; }
        
        /// <summary>
        /// This command increments the selection start point.
        /// </summary>
        public ApplicationCommand SelectionStartPointIncrementCommand { get; }

        /// <summary>
        /// This command decrements the selection start point.
        /// </summary>
        public ApplicationCommand SelectionStartPointDecrementCommand { get; }

        /// <summary>
        /// This command moves to the start.
        /// </summary>
        public ApplicationCommand MoveToStartCommand { get; }

        /// <summary>
        /// This command moves to the end.
        /// </summary>
        public ApplicationCommand MoveToEndCommand { get; }
        
        /// <summary>
        /// This command selects to the start.
        /// </summary>
        public ApplicationCommand SelectToStartCommand { get; }

        /// <summary>
        /// This command selects to the end.
        /// </summary>
        public ApplicationCommand SelectToEndCommand { get; }

        /// <summary>
        /// This command deletes the selected markers.
        /// </summary>
        public ApplicationCommand DeleteSelectedMarkersCommand { get; }

        /// <summary>
        /// This command activates the tempo control.
        /// </summary>
        public ApplicationCommand ActivateTempoCommand { get; }

        /// <summary>
        /// This command sets the tempo to 100%.
        /// </summary>
        public ApplicationCommand Tempo100Command { get; }

        /// <summary>
        /// This command sets the tempo to 90%.
        /// </summary>
        public ApplicationCommand Tempo90Command { get; }

        /// <summary>
        /// This command sets the tempo to 80%.
        /// </summary>
        public ApplicationCommand Tempo80Command { get; }

        /// <summary>
        /// This command sets the tempo to 70%.
        /// </summary>
        public ApplicationCommand Tempo70Command { get; }

        /// <summary>
        /// This command sets the tempo to 60%.
        /// </summary>
        public ApplicationCommand Tempo60Command { get; }

        /// <summary>
        /// This command sets the tempo to 50%.
        /// </summary>
        public ApplicationCommand Tempo50Command { get; }

        /// <summary>
        /// This command sets the tempo to 40%.
        /// </summary>
        public ApplicationCommand Tempo40Command { get; }

        /// <summary>
        /// This command sets the tempo to 30%.
        /// </summary>
        public ApplicationCommand Tempo30Command { get; }

        /// <summary>
        /// This command sets the tempo to 20%.
        /// </summary>
        public ApplicationCommand Tempo20Command { get; }

        /// <summary>
        /// This command sets the tempo to 10%.
        /// </summary>
        public ApplicationCommand Tempo10Command { get; }
        
        /// <summary>
        /// This command toggles tempo ramp.
        /// </summary>
        public ApplicationCommand ToggleTempoRampCommand { get; }

        /// <summary>
        /// This command activates the pitch control.
        /// </summary>
        public ApplicationCommand ActivatePitchCommand { get; }
        
        /// <summary>
        /// This command creates a new project.
        /// </summary>
        public ApplicationCommand NewProjectCommand { get; }

        /// <summary>
        /// This command opens an existing project.
        /// </summary>
        public ApplicationCommand OpenProjectCommand { get; }

        /// <summary>
        /// This command records a session during play.
        /// </summary>
        public ApplicationCommand RecordSessionCommand { get; }

        /// <summary>
        /// This command exports the loaded track.
        /// </summary>
        public ApplicationCommand ExportCommand { get; }

        /// <summary>
        /// This command adds tracks to the project.
        /// </summary>
        public ApplicationCommand AddTracksCommand { get; }

        /// <summary>
        /// This command selects a random track.
        /// </summary>
        public ApplicationCommand SelectRandomTrackCommand { get; }

        /// <summary>
        /// This command shows the selected track in Finder
        /// </summary>
        public ApplicationCommand ShowSelectedTrackInFinderCommand { get; }

        /// <summary>
        /// This command reloads the selected track from the file.
        /// </summary>
        public ApplicationCommand ReloadSelectedTrackCommand { get; }

        /// <summary>
        /// This command zooms in the waves.
        /// </summary>
        public ApplicationCommand ViewZoomInCommand { get; }

        /// <summary>
        /// This command zooms out the waves.
        /// </summary>
        public ApplicationCommand ViewZoomOutCommand { get; }

        /// <summary>
        /// This command zooms to the selection.
        /// </summary>
        public ApplicationCommand ViewZoomToSelectionCommand { get; }

        /// <summary>
        /// This command zooms to all.
        /// </summary>
        public ApplicationCommand ViewZoomToAllCommand { get; }

        /// <summary>
        /// This command shows the console.
        /// </summary>
        public ApplicationCommand ViewConsoleCommand { get; }

        /// <summary>
        /// This command shows the shortcuts.
        /// </summary>
        public ApplicationCommand ShowShortcutsCommand { get; }

        /// <summary>
        /// This command opens the log folder.
        /// </summary>
        public ApplicationCommand OpenLogFolderCommand { get; }

        /// <summary>
        /// Gets all the commands.
        /// </summary>
        public ApplicationCommand[] AllCommands { get; }

        /// <summary>
        /// This indicates that the Locked state changed.
        /// </summary>
        [SuppressMessage("ReSharper", "EventNeverSubscribedTo.Global")]
        public event EventHandler<EventArgs<bool>>? IsLockedChanged;

        /// <summary>
        /// This indicates that the view model wishes to show the Console.
        /// </summary>
        public event EventHandler? ViewConsoleRequested;

        /// <summary>
        /// This indicates a request to exit the application.
        /// </summary>
        [SuppressMessage("ReSharper", "EventNeverSubscribedTo.Global")]
        public event EventHandler? ExitApplicationRequested;

        /// <summary>
        /// This indicates that the master volume value changed.
        /// </summary>
        public event EventHandler? VolumeChanged;

        /// <summary>
        /// This indicates that the Default wave color changed.
        /// </summary>
        public event EventHandler<EventArgs<Color>>? DefaultWaveColorChanged;

        /// <summary>
        /// This indicates that the length of the loaded track changed.
        /// </summary>
        public event EventHandler<EventArgs<double>>? LoadedTrackTimeLengthChanged;

        /// <summary>
        /// This indicates that the time selection of the selected track changed.
        /// </summary>
        public event EventHandler<EventArgs<DoubleRange?>>? SelectedTrackTimeSelectionChanged;

        /// <summary>
        /// This indicates that the view time range of the loaded track changed.
        /// </summary>
        public event EventHandler<EventArgs<DoubleRange>>? LoadedTrackViewTimeRangeChanged;
        
        /// <summary>
        /// This indicates that the loaded or no longer loaded track changed.
        /// </summary>
        public event EventHandler<EventArgs<ITrackViewModel?>>? LoadedTrackChanged;

        /// <summary>
        /// This indicates that the main window key state changed.
        /// </summary>
        public event EventHandler<EventArgs<bool>>? MainWindowIsKeyChanged;

        /// <summary>
        /// This indicates that the play state changed.
        /// </summary>
        public event EventHandler<EventArgs<PlayState>>? PlayStateChanged;

        /// <summary>
        /// This indicates that the track count changed.
        /// </summary>
        public event EventHandler<EventArgs<int>>? TrackCountChanged;

        /// <summary>
        /// This indicates that the project view model changed.
        /// </summary>
        public event EventHandler<EventArgs<IProjectViewModel?>>? ProjectViewModelChanged;

        /// <summary>
        /// This indicates that the track load view model changed.
        /// </summary>
        public event EventHandler<EventArgs<ITrackLoadViewModel?>>? TrackLoadViewModelChanged;

        /// <summary>
        /// This indicates that the track heading view model changed.
        /// </summary>
        public event EventHandler<EventArgs<ITrackHeadingViewModel?>>? TrackHeadingViewModelChanged;

        /// <summary>
        /// This indicates that the time points view model changed.
        /// </summary>
        public event EventHandler<EventArgs<ITimePointsViewModel?>>? TimePointsViewModelChanged;

        /// <summary>
        /// This indicates that the tracks view model changed.
        /// </summary>
        public event EventHandler<EventArgs<ITracksViewModel?>>? TracksViewModelChanged;

        /// <summary>
        /// This indicates that the selected track changed.
        /// </summary>
        public event EventHandler<EventArgs<ITrackViewModel?>>? SelectedTrackChanged;

        /// <summary>
        /// This indicates that the transport info view model changed.
        /// </summary>
        public event EventHandler<EventArgs<ITransportInfoViewModel?>>? TransportInfoViewModelChanged;

        /// <summary>
        /// This indicates that the waves view model changed.
        /// </summary>
        public event EventHandler<EventArgs<IWavesViewModel?>>? WavesViewModelChanged;

        /// <summary>
        /// This indicates that the wave view range view model changed.
        /// </summary>
        public event EventHandler<EventArgs<IWaveViewRangeViewModel?>>? WaveViewRangeViewModelChanged;

        /// <summary>
        /// This indicates that the volume view model changed.
        /// </summary>
        public event EventHandler<EventArgs<IVolumeViewModel>>? VolumeViewModelChanged;

        /// <summary>
        /// This indicates that the pitch view model changed.
        /// </summary>
        public event EventHandler<EventArgs<IPitchViewModel?>>? PitchViewModelChanged;

        /// <summary>
        /// This indicates that the tempo view model changed.
        /// </summary>
        public event EventHandler<EventArgs<ITempoViewModel?>>? TempoViewModelChanged;

        /// <summary>
        /// This indicates that the application update available view model changed.
        /// </summary>
        public event EventHandler<EventArgs<IApplicationUpdateAvailableViewModel?>>? ApplicationUpdateAvailableViewModelChanged;

        /// <summary>
        /// Gets or sets whether the main window is the key window.
        /// </summary>
        public bool MainWindowIsKey
        {
            get => _mainWindowIsKey;
            set
            {
                // The event is raised only on an actual change. It carries the new value and
                // drives MainWindowIsKeyCondition.
                if (_mainWindowIsKey == value) return;
                _mainWindowIsKey = value;
                MainWindowIsKeyChanged?.Invoke(this, new EventArgs<bool>(_mainWindowIsKey));
            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private bool _isLocked = true;

        /// <summary>
        /// Gets whether the application is in the locked state.
        /// </summary>
        /// <remarks>
        /// Locked means the user's trial period has expired and a registration code hasn't been entered.
        /// </remarks>
        public bool IsLocked
        {
            get => _isLocked;
            private set
            {
                if (_isLocked == value)
                    return;
                _isLocked = value;
                IsLockedChanged?.Invoke(this, new EventArgs<bool>(_isLocked));
            }
        }
        
        /// <summary>
        /// This backs the property.
        /// </summary>
        private bool? _automaticallySaveChanges;

        /// <summary>
        /// Gets or sets whether the application saves changes automatically (true) or prompts the user either way (false).
        /// </summary>
        public bool AutomaticallySaveChanges
        {
            // The setting is read from user settings on first access and cached afterwards. Later
            // reads do not see changes made to the settings object by other code.
            get => _automaticallySaveChanges ?? (_automaticallySaveChanges = _userSettingsProvider.Settings.AutomaticallySaveChanges).Value;
            set
            {
                // A value equal to the cached one does nothing, so repeated assignments do not
                // rewrite or re-save settings.
                if (_automaticallySaveChanges == value)
                    return;

                _automaticallySaveChanges = value;
                _userSettingsProvider.Settings.AutomaticallySaveChanges = _automaticallySaveChanges.Value;
                // Unlike latency, volume and wave colour, this setting is saved to storage as soon
                // as it changes.
                _userSettingsProvider.Save();

                // Turning automatic saving on saves the current project at once, so no pending
                // changes are left unsaved. Turning it off saves nothing.
                if (_automaticallySaveChanges.Value)
                {
                    ProjectViewModel?.SaveProject();
                }
            }
        }

        /// <summary>
        /// This indicates whether the initial project has been loaded.
        /// </summary>
        private bool _initialProjectLoaded;
        
        /// <summary>
        /// This holds the paths opened before the initial project was loaded.
        /// </summary>
        private PathGroup? _preInitialProjectLoadOpenedPathGroup;
        
        /// <summary>
        /// This opens files.
        /// </summary>
        /// <param name="paths">The file paths.</param>
        public void OpenFiles(string[] paths)
        {
            // Files opened before LoadInitialProject has run are remembered instead of opened.
            // LoadInitialProject then uses them to choose the first project.
            if (!_initialProjectLoaded)
            {
                // Only the most recent group of paths is kept. An earlier group opened before the
                // initial load is replaced.
                _preInitialProjectLoadOpenedPathGroup = new PathGroup(paths);
                return;
            }
            var pathGroup = new PathGroup(paths);

            // A group made only of audio files starts a fresh project, and the audio files become
            // its tracks. Other groups are passed to the file service as they are, without
            // replacing the project here.
            if (pathGroup.IsOnlyAudioPaths)
            {
                // If the user cancels the save prompt, none of the files are opened.
                if (!SaveProjectOrCancel())
                    return;

                CreateNewProject();
            }

            _fileService.OpenAllFiles(paths);
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private decimal _volume;

        /// <summary>
        /// This backs the property.
        /// </summary>
        private int _latency;

        /// <summary>
        /// Gets or sets the latency adjustment setting.
        /// </summary>
        public int LatencyMilliseconds
        {
            get => _latency;
            set
            {
                if (_latency.Equals(value)) 
                    return;
                _latency = value;
                // The latency is stored in settings but not saved here. It persists only when
                // something later calls Save.
                _userSettingsProvider.Settings.Latency = _latency;
            }
        }

        /// <summary>
        /// This resets help messages to show again.
        /// </summary>
        public void ResetHelpMessages()
        {
            // Currently only the record session introduction is re-enabled. The change stays in
            // memory until settings are saved.
            _userSettingsProvider.Settings.SkipRecordSessionIntro = false;
        }

        /// <summary>
        /// This resets the default wave colr.
        /// </summary>
        public void ResetDefaultWaveColor()
        {
            DefaultWaveColor = UserSettingsDefaults.DefaultWaveColor;
        }

        /// <summary>
        /// Gets or sets the master volume from 0.0 to 1.0.
        /// </summary>
        public decimal Volume
        {
            get => _volume;
            set
            {
                if (_volume.Equals(value)) 
                    return;
                _volume = value;
                // The volume is written to settings but not saved. VolumeChanged fires only when
                // the value differs from the previous one.
                _userSettingsProvider.Settings.MasterVolume = _volume;
                VolumeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the default wave color.
        /// </summary>
        public Color DefaultWaveColor
        {
            get => _userSettingsProvider.Settings.DefaultWaveColor;
            set
            {
                // The colour lives only in user settings, so there is no separate field to keep in
                // step. Equal colours raise no event.
                if (_userSettingsProvider.Settings.DefaultWaveColor.Equals(value))
                    return;
                _userSettingsProvider.Settings.DefaultWaveColor = value;
                DefaultWaveColorChanged?.Invoke(this, new EventArgs<Color>(value));
            }
        }

        /// <summary>
        /// This performs startup actions besides showing the startup view.
        /// </summary>
        public void PerformStartup()
        {
            // Licensing is checked before the update check. A locked application, meaning an
            // expired trial with no registration, never checks for updates.
            CheckLicensing();
            if (IsLocked)
                return;
            _applicationUpdateAvailabilityService.BeginCheckForAvailableUpdate();
        }

        /// <summary>
        /// This loads the initial project.
        /// </summary>
        public void LoadInitialProject()
        {
            // The precedence is as follows. Audio-only paths opened at launch come first, then a
            // single project path opened at launch, then the last accessed project file, and
            // finally a new empty project.
            if (_preInitialProjectLoadOpenedPathGroup?.IsOnlyAudioPaths ?? false)
            {
                CreateNewProject();
                _fileService.OpenAllFiles(_preInitialProjectLoadOpenedPathGroup.AudioPaths);
            }
            else if (_preInitialProjectLoadOpenedPathGroup?.IsOnlySingleProjectPath ?? false)
            {
                // Single() is safe here because IsOnlySingleProjectPath was checked just before.
                LoadProject(_preInitialProjectLoadOpenedPathGroup.ProjectPaths.Single());
            }
            else
            {
                var lastAccessedProjectFilePath = _userSettingsProvider.Settings.LastAccessedProjectFilePath;
                // A last accessed path that no longer exists leads to a new project rather than an
                // attempt to open the missing file.
                if (_fileService.FileExists(lastAccessedProjectFilePath))
                {
                    LoadProject(lastAccessedProjectFilePath);
                }
                else
                {
                    CreateNewProject();
                }
            }

            // The flag is set only at the end. Any OpenFiles call made while the initial project
            // is loading is still deferred and overwrites the remembered group.
            _initialProjectLoaded = true;
        }

        /// <summary>
        /// This handles the Project New message.
        /// </summary>
        private void ProjectNewMessageReceived()
        {
            if (!SaveProjectOrCancel())
                return;

            CreateNewProject();
        }

        /// <summary>
        /// This handles the Project Open message.
        /// </summary>
        private void ProjectOpenMessageReceived()
        {
            _fileService.OpenProjectFile();
        }

        /// <summary>
        /// This handles the Project Open File message.
        /// </summary>
        /// <param name="filePath">The project file path.</param>
        private void ProjectOpenFileMessageReceived(string filePath)
        {
            if (!SaveProjectOrCancel())
                return;

            LoadProject(filePath);
            // The ProjectOpened message is sent only after a successful save prompt, and after the
            // project view model has been replaced.
            _messageService.Send("ProjectOpened", ProjectViewModel.Project);
        }

        /// <summary>
        /// This loads the project from the file and remembers the file as the last accessed one.
        /// </summary>
        /// <param name="filePath">The project file path.</param>
        private void LoadProject(string filePath)
        {
            // OpenProjectOrNull may return null. GetProjectViewModel then substitutes a new
            // project, and the requested path is still recorded as the last accessed file.
            var project = _projectService.OpenProjectOrNull(filePath);
            ProjectViewModel = GetProjectViewModel(project);
            _userSettingsProvider.Settings.LastAccessedProjectFilePath = filePath;
            _userSettingsProvider.Save();
        }

        /// <summary>
        /// This gets a project view model for the project, or for a new project if there is none.
        /// </summary>
        /// <param name="project">The project, which may be <b>null</b>.</param>
        /// <returns>The project view model.</returns>
        private IProjectViewModel GetProjectViewModel(Project? project)
        {
            // A non-null project is wrapped as it is. Null produces a view model for a new, empty
            // project.
            if (!(project is null))
                return _projectViewModelFactory.GetProjectViewModel(project, this);

            return _projectViewModelFactory.GetProjectViewModel(this);
        }

        /// <summary>
        /// This asks to save the changed project.
        /// </summary>
        /// <returns>Whether to go on, or <b>false</b> if the user cancelled.</returns>
        private bool SaveProjectOrCancel()
        {
            // With no project, or an unchanged project, there is nothing to lose, so the caller
            // proceeds without prompting.
            if (ProjectViewModel == null)
                return true;

            if (!ProjectViewModel.ProjectChanged)
                return true;

            // The result of the prompt decides whether the caller goes on. False means the user
            // cancelled.
            return _projectService.AskToSaveProject(ProjectViewModel.GetDisplayFileName());
        }

        /// <summary>
        /// This creates a new project and makes it current.
        /// </summary>
        private void CreateNewProject()
        {
            var projectViewModel = _projectViewModelFactory.GetProjectViewModel(this);
            ProjectViewModel = projectViewModel;
            // The service is notified only after ProjectViewModel is replaced, so listeners see
            // the new project as current.
            _projectService.NotifyProjectCreated(projectViewModel.Project);
        }

        /// <summary>
        /// This holds the application settings.
        /// </summary>
        private readonly IApplicationSettings _applicationSettings;

        /// <summary>
        /// This is the project view model factory.
        /// </summary>
        private readonly IProjectViewModelFactory _projectViewModelFactory;

        /// <summary>
        /// This is the project service.
        /// </summary>
        private readonly IProjectService _projectService;

        /// <summary>
        /// This is the message service.
        /// </summary>
        private readonly IMessageService _messageService;

        /// <summary>
        /// This is the file service.
        /// </summary>
        private readonly IFileService _fileService;

        /// <summary>
        /// This provides the user settings.
        /// </summary>
        private readonly IUserSettingsProvider _userSettingsProvider;

        /// <summary>
        /// This launches URLs.
        /// </summary>
        private readonly IUrlLauncher _urlLauncher;

        /// <summary>
        /// This is the application update availability service.
        /// </summary>
        private readonly IApplicationUpdateAvailabilityService _applicationUpdateAvailabilityService;

        /// <summary>
        /// This is the application update notification service.
        /// </summary>
        private readonly IApplicationUpdateNotificationService _applicationUpdateNotificationService;

        /// <summary>
        /// This holds the application licensing service.
        /// </summary>
        private readonly IApplicationLicenceManager _applicationLicenceManager;

        /// <summary>
        /// This is the platform file service.
        /// </summary>
        private readonly IPlatformFileService _platformFileService;

        /// <summary>
        /// This is the folder path provider.
        /// </summary>
        private readonly IFolderPathProvider _folderPathProvider;

        /// <summary>
        /// This is the record session service.
        /// </summary>
        private readonly IRecordSessionService _recordSessionService;

        /// <summary>
        /// This holds the null volume view model.
        /// </summary>
        private readonly NullVolumeViewModel _unselectedTrackVolumeViewModel;

        /// <summary>
        /// This creates the application view model with its conditions and commands.
        /// </summary>
        public ApplicationViewModel(
            IApplicationSettings applicationSettings,
            IProjectViewModelFactory projectViewModelFactory,
            IProjectService projectService,
            IMessageService messageService,
            IFileService fileService,
            IUserSettingsProvider userSettingsProvider,
            IUrlLauncher urlLauncher,
            IApplicationUpdateAvailabilityService applicationUpdateAvailabilityService,
            IApplicationUpdateNotificationService applicationUpdateNotificationService,
            ILicenseDetailsViewModel licenseDetailsViewModel,
            IAboutViewModel aboutViewModel,
            ITrialViewModel trialViewModel,
            ITransportViewModel transportViewModel,
            IRecordSessionViewModel recordSessionViewModel,
            IApplicationLicenceManager applicationLicenceManager,
            IPlatformFileService platformFileService,
            IFolderPathProvider folderPathProvider,
            IRecordSessionService recordSessionService)
        {
            // Exit requests from the trial view are forwarded as ExitApplicationRequested. The
            // window layer decides how to close.
            trialViewModel.ExitApplicationRequested += HandleTrialViewModelExitApplicationRequested;
            LicenseDetailsViewModel = licenseDetailsViewModel;
            AboutViewModel = aboutViewModel;
            TransportViewModel = transportViewModel;
            RecordSessionViewModel = recordSessionViewModel;
            LicenseDetailsViewModel.CheckLicensing += HandleLicenseDetailsViewModelCheckLicensing;
            TransportViewModel.PlayStateChanged += HandleTransportViewModelPlayStateChanged;
            _applicationSettings = applicationSettings;
            _projectViewModelFactory = projectViewModelFactory;
            _projectService = projectService;
            _messageService = messageService;
            _fileService = fileService;
            _userSettingsProvider = userSettingsProvider;
            _urlLauncher = urlLauncher;
            _applicationUpdateAvailabilityService = applicationUpdateAvailabilityService;
            _applicationUpdateNotificationService = applicationUpdateNotificationService;
            _applicationLicenceManager = applicationLicenceManager;
            _platformFileService = platformFileService;
            _folderPathProvider = folderPathProvider;
            _recordSessionService = recordSessionService;
            // The lock state follows the licence manager only through this event. The setter
            // ignores repeated equal values.
            _applicationLicenceManager.IsLockedChanged += HandleApplicationManagerIsLockedChanged;

            _messageService.Subscribe(this, "ProjectNew", ProjectNewMessageReceived);
            _messageService.Subscribe(this, "ProjectOpen", ProjectOpenMessageReceived);
            _messageService.Subscribe<string>(this, "ProjectOpenFile", ProjectOpenFileMessageReceived);

            // The null volume view model is created once and reused whenever no track is selected.
            // It must exist before the first VolumeViewModel assignment.
            _unselectedTrackVolumeViewModel = new NullVolumeViewModel(this);
            VolumeViewModel = _unselectedTrackVolumeViewModel;
            // These go through the property setters. Volume therefore raises VolumeChanged and
            // writes the same value back to settings, even though nothing has subscribed yet.
            LatencyMilliseconds = _userSettingsProvider.Settings.Latency;
            Volume = _userSettingsProvider.Settings.MasterVolume;

            // Every condition is built from this view model, so all properties each condition
            // reads must be available before commands are evaluated.
            MainWindowIsKeyCondition = new MainWindowIsKeyCondition(this);
            TrackIsLoadedCondition = new TrackIsLoadedCondition(this);
            CanPlayCondition = new CanPlayCondition(this);
            CanPauseCondition = new CanPauseCondition(this);
            CanStopCondition = new CanStopCondition(this);
            IsNotAtHomeCondition = new IsNotAtHomeCondition(this);
            IsNotAtEndCondition = new IsNotAtEndCondition(this);
            TimeSelectionExistsCondition = new TimeSelectionExistsCondition(this);
            CanStartSelectionCondition = new CanStartSelectionCondition(this);
            CanStopSelectionCondition = new CanStopSelectionCondition(this);
            CanExecuteNextPointCondition = new CanExecuteNextPointCondition(this);
            CanExecutePreviousPointCondition = new CanExecutePreviousPointCondition(this);
            CanExecuteSelectionEndToNextPointCondition = new CanExecuteSelectionEndToNextPointCondition(this);
            CanExecuteSelectionEndToPreviousPointCondition = new CanExecuteSelectionEndToPreviousPointCondition(this);
            SetHasMoreThanOneTrackCondition = new SetHasMoreThanOneTrackCondition(this);
            TrackIsSelectedCondition = new TrackIsSelectedCondition(this);
            CanZoomInCondition = new CanZoomInCondition(this);
            CanZoomOutCondition = new CanZoomOutCondition(this);

            PlayCommand = new ApplicationCommand(this, "Play", "Play from the current play position")
                .WithMessage("TransportPlay")
                .WithCondition(CanPlayCondition);
            PauseCommand = new ApplicationCommand(this, "Pause", "Pause, leaving the play position where it is")
                .WithMessage("TransportPause")
                .WithCondition(CanPauseCondition);
            // Each command is either routed as a named message to whichever component subscribes,
            // or bound to a local handler through WithHandler. Commands without WithCondition are
            // always enabled.
            StopCommand = new ApplicationCommand(this, "Stop", "Stop and move to the play start position, or move to the beginning",
                    new KeyGesture(Key.X, ModifierKeys.None))
                .WithMessage("TransportStop")
                .WithCondition(CanStopCondition);
            ReplayCommand = new ApplicationCommand(this, "Replay", "Play from the play start position",
                    new KeyGesture(Key.R, ModifierKeys.None))
                .WithMessage("TransportReplay")
                .WithCondition(TrackIsLoadedCondition);
            ResetCommand = new ApplicationCommand(this, "Reset", "Stop and move to the beginning, removing selection",
                    new KeyGesture(Key.Q, ModifierKeys.None))
                .WithMessage("TransportReset")
                .WithCondition(IsNotAtHomeCondition);
            // Space and Enter both map to Replay or Pause. Shift+Space is kept separately for Set
            // Play Start and Play.
            ReplayOrPauseCommand = new ApplicationCommand(this, "Replay or Pause", "Replay or pause", "Pause if playing, or replay from the play start position",
                    new KeyGesture(Key.Space, ModifierKeys.None),
                    new KeyGesture(Key.Enter, ModifierKeys.None))
                .WithMessage("TransportReplayOrPause")
                .WithCondition(TrackIsLoadedCondition);
            PlayOrPauseCommand = new ApplicationCommand(this, "Play or Pause", "Play or pause", "Pause if playing, or play from the current play position",
                    new KeyGesture(Key.Oem102, ModifierKeys.None))
                .WithMessage("TransportPlayOrPause");
            SetPlayStartAndPlayCommand = new ApplicationCommand(this, "Set Play Start and Play", "Set play start and play", "Set play start position to play position and play from play position",
                    new KeyGesture(Key.Space, ModifierKeys.Shift))
                .WithMessage("TransportSetPlayStartAndPlay");
            ForwardCommand = new ApplicationCommand(this, "Forward", "Move forward",
                    new KeyGesture(Key.Right, ModifierKeys.None))
                .WithMessage("TransportForward")
                .WithCondition(IsNotAtEndCondition);
            BackCommand = new ApplicationCommand(this, "Back", "Move back",
                    new KeyGesture(Key.Left, ModifierKeys.None))
                .WithMessage("TransportBack")
                .WithCondition(IsNotAtHomeCondition);
            MarkCommand = new ApplicationCommand(this, "Mark", "Place a marker at the play position",
                    new KeyGesture(Key.M, ModifierKeys.None))
                .WithHandler(HandleMarkCommandExecuted)
                .WithCondition(TrackIsLoadedCondition);
            MarkPlayStartCommand = new ApplicationCommand(this, "Mark Play Start", "Mark play start", "Place a marker at the play start position")
                .WithMessage("TransportMarkPlayStart")
                .WithCondition(TrackIsLoadedCondition);
            MarkSelectionStartCommand = new ApplicationCommand(this, "Mark Selection Start", "Mark selection start", "Place a marker at the start of the selection")
                .WithMessage("TransportMarkSelectionStart")
                .WithCondition(TimeSelectionExistsCondition);
            MarkSelectionEndCommand = new ApplicationCommand(this, "Mark Selection End", "Mark selection end", "Place a marker at the end of the selection")
                .WithMessage("TransportMarkSelectionEnd")
                .WithCondition(TimeSelectionExistsCondition);
            MarkSelectionCommand = new ApplicationCommand(this, "Mark Selection", "Mark selection", "Place markers at the start and end of the selection")
                .WithMessage("TransportMarkSelection")
                .WithCondition(TimeSelectionExistsCondition);
            UnwindCommand = new ApplicationCommand(this, "Unwind", "Remove the selection, or move back to the play start position, or move to the beginning",
                    new KeyGesture(Key.Escape, ModifierKeys.None))
                .WithMessage("TransportUnwind");
            // This command has two states with their own conditions. One waits for the selection
            // to start and the other waits for it to stop, and both send the same toggle message.
            StartOrStopSelectionCommand = new ApplicationCommand(this, "Start or Stop Play Selection", "Start or stop play selection", "Start or end a selection when playing",
                    new KeyGesture(Key.S, ModifierKeys.None))
                .WithMessage("TransportTogglePlayPositionSelecting")
                .WithState(StateNames.AwaitingStartSelection, CanStartSelectionCondition)
                .WithState(StateNames.AwaitingStopSelection, CanStopSelectionCondition);
            // Each gesture pairs a bare key with a Command-modified arrow key. Shift extends the
            // selection end, and Alt+Shift moves the selection start. Keep these chords distinct
            // when adding shortcuts.
            NextPointCommand = new ApplicationCommand(this, "Next Point", "Next point", "Move forward to the next point",
                    new KeyGesture(Key.OemPeriod, ModifierKeys.None),
                    new KeyGesture(Key.Right, ModifierKeys.Command))
                .WithMessage("TransportNextPoint")
                .WithCondition(CanExecuteNextPointCondition);
            PreviousPointCommand = new ApplicationCommand(this, "Previous Point", "Previous point", "Move back to the previous point",
                    new KeyGesture(Key.OemComma, ModifierKeys.None),
                    new KeyGesture(Key.Left, ModifierKeys.Command))
                .WithMessage("TransportPreviousPoint")
                .WithCondition(CanExecutePreviousPointCondition);
            SelectToNextPointCommand = new ApplicationCommand(this, "Select to Next Point", "Select to next point", "Expand the selection to the next point",
                    new KeyGesture(Key.OemPeriod, ModifierKeys.Shift),
                    new KeyGesture(Key.Right, ModifierKeys.Shift | ModifierKeys.Command))
                .WithMessage("TransportSelectionEndToNextPoint")
                .WithCondition(CanExecuteSelectionEndToNextPointCondition);
            SelectToPreviousPointCommand = new ApplicationCommand(this, "Select to Previous Point", "Select to previous point", "Expand the selection to the previous point",
                    new KeyGesture(Key.OemComma, ModifierKeys.Shift),
                    new KeyGesture(Key.Left, ModifierKeys.Shift | ModifierKeys.Command))
                .WithMessage("TransportSelectionEndToPreviousPoint")
                .WithCondition(CanExecuteSelectionEndToPreviousPointCondition);
            SelectionStartToNextPointCommand = new ApplicationCommand(this, "Move Selection Start to Next Point", "Move selection start to next point", "Move the selection start point to the next point",
                    new KeyGesture(Key.OemPeriod, ModifierKeys.Alt | ModifierKeys.Shift),
                    new KeyGesture(Key.Right, ModifierKeys.Alt | ModifierKeys.Shift | ModifierKeys.Command))
                .WithMessage("TransportSelectionStartToNextPoint");
            SelectionStartToPreviousPointCommand = new ApplicationCommand(this, "Move Selection Start to Previous Point", "Move selection start to previous point", "Move the selection start point to the previous point",
                    new KeyGesture(Key.OemComma, ModifierKeys.Alt | ModifierKeys.Shift),
                    new KeyGesture(Key.Left, ModifierKeys.Alt | ModifierKeys.Shift | ModifierKeys.Command))
                .WithMessage("TransportSelectionStartToPreviousPoint");
            SelectionEndPointIncrementCommand = new ApplicationCommand(this, "Selection End Point Increment", "Selection end point increment", "Move the selection end point forward",
                    new KeyGesture(Key.Right, ModifierKeys.Shift))
                .WithMessage("TransportSelectionEndForward");
            SelectionEndPointDecrementCommand = new ApplicationCommand(this, "Selection End Point Decrement", "Selection end point decrement", "Move the selection end point back",
                    new KeyGesture(Key.Left, ModifierKeys.Shift))
                .WithMessage("TransportSelectionEndBack");
            SelectionStartPointIncrementCommand = new ApplicationCommand(this, "Selection Start Point Increment", "Selection start point increment", "Move the selection start point forward",
                    new KeyGesture(Key.Right, ModifierKeys.Alt | ModifierKeys.Shift))
                .WithMessage("TransportSelectionStartForward");
            SelectionStartPointDecrementCommand = new ApplicationCommand(this, "Selection Start Point Decrement", "Selection start point decrement", "Move the selection start point back",
                    new KeyGesture(Key.Left, ModifierKeys.Alt | ModifierKeys.Shift))
                .WithMessage("TransportSelectionStartBack");
            MoveToStartCommand = new ApplicationCommand(this, "Move To Start", "Move to start", "Move to the start of the track",
                    new KeyGesture(Key.Home, ModifierKeys.None))
                .WithMessage("TransportMoveToStart");
            MoveToEndCommand = new ApplicationCommand(this, "Move To End", "Move to end", "Move to the end of the track",
                    new KeyGesture(Key.End, ModifierKeys.None))
                .WithMessage("TransportMoveToEnd");
            SelectToStartCommand = new ApplicationCommand(this, "Select To Start", "Select to start", "Select to the start of the track",
                    new KeyGesture(Key.Home, ModifierKeys.Shift))
                .WithMessage("TransportSelectToStart");
            SelectToEndCommand = new ApplicationCommand(this, "Select To End", "Select to end", "Select to the end of the track",
                    new KeyGesture(Key.End, ModifierKeys.Shift))
                .WithMessage("TransportSelectToEnd");
            DeleteSelectedMarkersCommand = new ApplicationCommand(this, "Delete Selected Markers", "Select selected markers", "Delete markers within the selection or at the play position",
                    new KeyGesture(Key.Delete, ModifierKeys.None))
                .WithMessage("TransportDeleteSelectedMarkers");
            ActivateTempoCommand = new ApplicationCommand(this, "Activate Tempo", "Activate tempo", "Activate the tempo control",
                    new KeyGesture(Key.T, ModifierKeys.None))
                .WithMessage("TrackTempoActivated")
                .WithCondition(TrackIsLoadedCondition);
            // The digit keys map to tempo in tenths, so 0 means 100% and 1 through 9 mean 10%
            // through 90%.
            Tempo100Command = new ApplicationCommand(this, "Tempo 100%", "Set the tempo to 100%",
                    new KeyGesture(Key.D0, ModifierKeys.None))
                .WithMessage("TrackTempo100Percent")
                .WithCondition(TrackIsLoadedCondition);
            Tempo90Command = new ApplicationCommand(this, "Tempo 90%", "Set the tempo to 90%",
                    new KeyGesture(Key.D9, ModifierKeys.None))
                .WithMessage("TrackTempo90Percent")
                .WithCondition(TrackIsLoadedCondition);
            Tempo80Command = new ApplicationCommand(this, "Tempo 80%", "Set the tempo to 80%",
                    new KeyGesture(Key.D8, ModifierKeys.None))
                .WithMessage("TrackTempo80Percent")
                .WithCondition(TrackIsLoadedCondition);
            Tempo70Command = new ApplicationCommand(this, "Tempo 70%", "Set the tempo to 70%",
                    new KeyGesture(Key.D7, ModifierKeys.None))
                .WithMessage("TrackTempo70Percent")
                .WithCondition(TrackIsLoadedCondition);
            Tempo60Command = new ApplicationCommand(this, "Tempo 60%", "Set the tempo to 60%",
                    new KeyGesture(Key.D6, ModifierKeys.None))
                .WithMessage("TrackTempo60Percent")
                .WithCondition(TrackIsLoadedCondition);
            Tempo50Command = new ApplicationCommand(this, "Tempo 50%", "Set the tempo to 50%",
                    new KeyGesture(Key.D5, ModifierKeys.None))
                .WithMessage("TrackTempo50Percent")
                .WithCondition(TrackIsLoadedCondition);
            Tempo40Command = new ApplicationCommand(this, "Tempo 40%", "Set the tempo to 40%",
                    new KeyGesture(Key.D4, ModifierKeys.None))
                .WithMessage("TrackTempo40Percent")
                .WithCondition(TrackIsLoadedCondition);
            Tempo30Command = new ApplicationCommand(this, "Tempo 30%", "Set the tempo to 30%",
                    new KeyGesture(Key.D3, ModifierKeys.None))
                .WithMessage("TrackTempo30Percent")
                .WithCondition(TrackIsLoadedCondition);
            Tempo20Command = new ApplicationCommand(this, "Tempo 20%", "Set the tempo to 20%",
                    new KeyGesture(Key.D2, ModifierKeys.None))
                .WithMessage("TrackTempo20Percent")
                .WithCondition(TrackIsLoadedCondition);
            Tempo10Command = new ApplicationCommand(this, "Tempo 10%", "Set the tempo to 10%",
                    new KeyGesture(Key.D1, ModifierKeys.None))
                .WithMessage("TrackTempo10Percent")
                .WithCondition(TrackIsLoadedCondition);
            ToggleTempoRampCommand = new ApplicationCommand(this, "Toggle Tempo Ramp", "Toggle tempo ramp", "Enable or disable tempo ramping",
                    new KeyGesture(Key.D, ModifierKeys.None))
                .WithMessage("TrackToggleTempoRamp")
                .WithCondition(TrackIsLoadedCondition);
            ActivatePitchCommand = new ApplicationCommand(this, "Activate Pitch", "Activate pitch", "Activate the pitch control",
                    new KeyGesture(Key.P, ModifierKeys.None))
                .WithMessage("TrackPitchActivated")
                .WithCondition(TrackIsLoadedCondition);
            NewProjectCommand = new ApplicationCommand(this, "New Project", "New project", "Create a new project",
                    new KeyGesture(Key.N, ModifierKeys.Command))
                .WithMessage("ProjectNew");
            OpenProjectCommand = new ApplicationCommand(this, "Open Project", "Open project", "Open an existing project",
                    new KeyGesture(Key.O, ModifierKeys.Command))
                .WithMessage("ProjectOpen");
            RecordSessionCommand = new ApplicationCommand(this, "Record Session", "Record session", "Record the audio during playback and save it to a file",
                    new KeyGesture(Key.R, ModifierKeys.Shift | ModifierKeys.Command))
                .WithHandler(HandleRecordSessionCommand)
                .WithCondition(CanPlayCondition);
            ExportCommand = new ApplicationCommand(this, "Export", "Export track", "Export the loaded track or its selection to a file",
                    new KeyGesture(Key.E, ModifierKeys.Command))
                .WithHandler(HandleExportCommandExecuted)
                .WithCondition(TrackIsLoadedCondition);
            AddTracksCommand = new ApplicationCommand(this, "Add Tracks", "Add tracks", "Add one or more tracks to the project",
                    new KeyGesture(Key.T, ModifierKeys.Command))
                .WithMessage("ProjectAddTracks");
            SelectRandomTrackCommand = new ApplicationCommand(this, "Random Track", "Random track", "Select a random track",
                    new KeyGesture(Key.X, ModifierKeys.Control | ModifierKeys.Alt))
                .WithHandler(HandleSelectRandomTrackCommandExecuted)
                .WithCondition(SetHasMoreThanOneTrackCondition);
            ShowSelectedTrackInFinderCommand = new ApplicationCommand(this, "Show Track in Finder", "Show track in Finder", "Open a Finder window with the current track file selected",
                    new KeyGesture(Key.F, ModifierKeys.Alt))
                .WithMessage("TrackShowSelectedTrackInFinder")
                .WithCondition(TrackIsSelectedCondition);
            // This command and the subscription at the end of the constructor share
            // Message<ReloadSelectedTrackMessage>.Name, so the command reloads the track through
            // the message service.
            ReloadSelectedTrackCommand = new ApplicationCommand(this, "Reload Track", "Reload track", "Reload the selected track from the file",
                    new KeyGesture(Key.F5, ModifierKeys.None))
                .WithMessage(Message<ReloadSelectedTrackMessage>.Name)
                .WithCondition(TrackIsSelectedCondition);
            ViewZoomInCommand = new ApplicationCommand(this, "Zoom In", "Zoom in", "Increase magnification of the track waveform",
                    new KeyGesture(Key.OemPlus, ModifierKeys.None),
                    new KeyGesture(Key.OemPlus, ModifierKeys.Shift))
                .WithHandler(HandleViewZoomInCommandExecuted)
                .WithCondition(CanZoomInCondition);
            ViewZoomOutCommand = new ApplicationCommand(this, "Zoom Out", "Zoom out", "Decrease magnification of the track waveform",
                    new KeyGesture(Key.OemMinus, ModifierKeys.None),
                    new KeyGesture(Key.OemMinus, ModifierKeys.Shift))
                .WithHandler(HandleViewZoomOutCommandExecuted)
                .WithCondition(CanZoomOutCondition);
            ViewZoomToSelectionCommand = new ApplicationCommand(this, "Zoom to Selection", "Zoom to selection", "Change the magnification to fit the selection",
                    new KeyGesture(Key.F, ModifierKeys.None))
                .WithMessage("TransportZoomToSelection")
                .WithCondition(TimeSelectionExistsCondition);
            ViewZoomToAllCommand = new ApplicationCommand(this, "Zoom to All", "Zoom to all", "Zoom out to show all of the waveform",
                    new KeyGesture(Key.A, ModifierKeys.None))
                .WithMessage("TransportZoomToAll")
                .WithCondition(CanZoomOutCondition);
            ViewConsoleCommand = new ApplicationCommand(this, "Console", "Console", "Show the console",
                    new KeyGesture(Key.C, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift | ModifierKeys.Command))
                .WithHandler(HandleViewConsoleCommand);
            ShowShortcutsCommand = new ApplicationCommand(this, "Show Shortcuts", "Show shortcuts", "Show a list of available keyboard shortcuts",
                    new KeyGesture(Key.K, ModifierKeys.Command))
                .WithMessage("WorkspaceShowShortcuts");
            OpenLogFolderCommand = new ApplicationCommand(this, "Open Log Folder", "Open log folder", "Open the application log folder in Finder",
                    new KeyGesture(Key.L, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift | ModifierKeys.Command))
                .WithHandler(HandleOpenLogFolderCommand);

            // GetAllCommands reads the properties by reflection. It must run after every command
            // property above is assigned, or unassigned ones would be collected as null.
            AllCommands = GetAllCommands();

            // The licence details are loaded from the store during construction, before
            // PerformStartup checks the licence.
            LicenseDetailsViewModel.UpdateDetailsFromStore();
            _applicationUpdateAvailabilityService.UpdateAvailable += HandleApplicationUpdateAvailable;
            _messageService.Subscribe(this, Message<ReloadSelectedTrackMessage>.Name, HandleReloadSelectedTrackMessage);
        }

        /// <summary>
        /// This handles the Mark command.
        /// </summary>
        /// <param name="sender">This service.</param>
        /// <param name="e">These arguments.</param>
        private void HandleMarkCommandExecuted(object? sender, EventArgs e)
        {
            TransportViewModel.Mark();
        }

        /// <summary>
        /// This handles the Zoom In command.
        /// </summary>
        /// <param name="sender">This service.</param>
        /// <param name="e">These arguments.</param>
        private void HandleViewZoomInCommandExecuted(object? sender, EventArgs e)
        {
            TransportViewModel.ZoomIn();
        }

        /// <summary>
        /// This handles the Zoom Out command.
        /// </summary>
        /// <param name="sender">This service.</param>
        /// <param name="e">These arguments.</param>
        private void HandleViewZoomOutCommandExecuted(object? sender, EventArgs e)
        {
            TransportViewModel.ZoomOut();
        }

        /// <summary>
        /// This handles the View Console command.
        /// </summary>
        /// <param name="sender">This view model.</param>
        /// <param name="e">These arguments.</param>
        private void HandleViewConsoleCommand(object? sender, EventArgs e)
        {
            ViewConsoleRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This handles the Select Random Track command.
        /// </summary>
        /// <param name="sender">This service.</param>
        /// <param name="e">These arguments.</param>
        private void HandleSelectRandomTrackCommandExecuted(object? sender, EventArgs e)
        {
            TracksViewModel?.SelectRandomTrack();
        }

        /// <summary>
        /// This handles the Open Log Folder command.
        /// </summary>
        /// <param name="sender">This service.</param>
        /// <param name="e">These arguments.</param>
        private void HandleOpenLogFolderCommand(object? sender, EventArgs e)
        {
            // The log folder is shown through the platform file service, which presents it in the
            // system file window.
            _platformFileService.ShowInSystemWindow(_folderPathProvider.LogsAppFolder);
        }

        /// <summary>
        /// This handles an Export command.
        /// </summary>
        /// <param name="sender">This service.</param>
        /// <param name="e">These arguments.</param>
        private void HandleExportCommandExecuted(object? sender, EventArgs e)
        {
            LoadedTrackViewModel?.Export();
        }

        /// <summary>
        /// This handles the Record Session command.
        /// </summary>
        /// <param name="sender">This service.</param>
        /// <param name="e">These arguments.</param>
        private void HandleRecordSessionCommand(object? sender, EventArgs e)
        {
            _recordSessionService.StartInteraction();
        }

        /// <summary>
        /// This handles the application update available service update available event.
        /// </summary>
        /// <param name="sender">This service.</param>
        /// <param name="e">These arguments.</param>
        private void HandleApplicationUpdateAvailable(object? sender, EventArgs<Version> e)
        {
            _applicationUpdateNotificationService.NotifyUpdateAvailable(e.Value);
        }

        /// <summary>
        /// This handles the application manager service IsLocked changed event.
        /// </summary>
        /// <param name="sender">This service.</param>
        /// <param name="e">These arguments.</param>
        private void HandleApplicationManagerIsLockedChanged(object? sender, EventArgs<bool> e)
        {
            IsLocked = e.Value;
        }

        /// <summary>
        /// This handles the Reload Selected Track message.
        /// </summary>
        private void HandleReloadSelectedTrackMessage()
        {
            ReloadTrack();
        }

        /// <summary>
        /// This reloads the selected track.
        /// </summary>
        private void ReloadTrack()
        {
            SelectedTrackViewModel?.ReloadTrackFile();
        }

        /// <summary>
        /// This checks the licensing.
        /// </summary>
        private void CheckLicensing()
        {
            _applicationLicenceManager.CheckLicensing();
        }

        /// <summary>
        /// This shows the license details or starts the process to do so.
        /// </summary>
        public void ShowLicenseDetails()
        {
            _applicationLicenceManager.ShowLicenseDetails();
        }

        /// <summary>
        /// This opens the release web page to check for updates.
        /// </summary>
        public void CheckForUpdates()
        {
            _applicationUpdateAvailabilityService.LaunchReleaseWebPage();
        }

        /// <summary>
        /// This opens the contact page for support.
        /// </summary>
        public void ContactSupport()
        {
            _urlLauncher.Launch(_applicationSettings.ContactUrl);
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private ITrackViewModel? _selectedTrackViewModel;
        
        /// <summary>
        /// This is the local track count that backs the property.
        /// </summary>
        private int _trackCount;
        
        /// <summary>
        /// This handles the Exit Application command.
        /// </summary>
        /// <param name="sender">This view model.</param>
        /// <param name="e">These arguments.</param>
        private void HandleTrialViewModelExitApplicationRequested(object? sender, EventArgs e)
        {
            ExitApplication();
        }

        /// <summary>
        /// This exits the application gracefully.
        /// </summary>
        private void ExitApplication()
        {
            ExitApplicationRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private double _loadedTrackTimeLength;

        /// <summary>
        /// Gets the track length or 0.0 if no track is load.
        /// </summary>
        private double LoadedTrackTimeLength
        {
            get => _loadedTrackTimeLength;
            set
            {
                if (value.Equals(_loadedTrackTimeLength)) 
                    return;
                _loadedTrackTimeLength = value;
                LoadedTrackTimeLengthChanged?.Invoke(this, new EventArgs<double>(_loadedTrackTimeLength));
            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private DoubleRange _loadedTrackViewTimeRange;

        /// <summary>
        /// Gets the time range covered by the current view.
        /// </summary>
        private DoubleRange LoadedTrackViewTimeRange
        {
            get => _loadedTrackViewTimeRange;
            set
            {
                if (value.Equals(_loadedTrackViewTimeRange))
                    return;
                _loadedTrackViewTimeRange = value;
                LoadedTrackViewTimeRangeChanged?.Invoke(this, new EventArgs<DoubleRange>(_loadedTrackViewTimeRange));
            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private IProjectViewModel? _projectViewModel;

        /// <summary>
        /// Gets the project view model.
        /// </summary>
        /// <remarks>
        /// This may be <b>null</b>.
        /// </remarks>
        public IProjectViewModel? ProjectViewModel
        {
            get => _projectViewModel;
            set
            {
                // SetPropertyAndDeactivateOld deactivates the previous project view model and
                // activates the new one. It returns false when they are equal, so setting the same
                // project again does not rebuild the tracks view model.
                if (!SetPropertyAndDeactivateOld(ref _projectViewModel, value))
                    return;

                // Replacing the project cascades. The tracks view model changes, then the track
                // count and selected track, then every track-dependent view model. A null project
                // clears all of them.
                TracksViewModel = _projectViewModel?.GetTracksViewModel();
                
                ProjectViewModelChanged?.Invoke(this, new EventArgs<IProjectViewModel?>(value));
            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private ITracksViewModel? _tracksViewModel;

        /// <summary>
        /// Gets the tracks view model.
        /// </summary>
        public ITracksViewModel? TracksViewModel
        {
            get => _tracksViewModel;
            private set
            {
                // The old reference is captured before SetPropertyAndDeactivateOld overwrites the
                // field. It is needed to unsubscribe the old instance's events.
                var oldTracksViewModel = _tracksViewModel;
                
                if (!SetPropertyAndDeactivateOld(ref _tracksViewModel, value))
                    return;
                
                // Handlers move only when the value actually changed. This prevents double
                // subscription when the same tracks view model is set again.
                RemoveEventHandlers(oldTracksViewModel);
                AddEventHandlers(value);

                // The count and selection are pulled from the new tracks view model here, because
                // its change events only report later changes.
                UpdateFrom(value);
                    
                TracksViewModelChanged?.Invoke(this, new EventArgs<ITracksViewModel?>(value));
            }
        }

        /// <summary>
        /// This removes the event handlers from the view model.
        /// </summary>
        /// <param name="tracksViewModel">The value.</param>
        private void RemoveEventHandlers(ITracksViewModel? tracksViewModel)
        {
            // Null is allowed so the setter can pass the previous or new value without checking.
            // Subscribing and unsubscribing are symmetric, so every handler attached here must
            // also be removed in the matching method.
            if (tracksViewModel == null)
                return;
            tracksViewModel.TrackCountChanged -= HandleTracksViewModelTrackCountChanged;
            tracksViewModel.SelectedTrackViewModelChanged -= HandleTracksViewModelSelectedTrackViewModelChanged;
        }

        /// <summary>
        /// This adds the event handlers to the view model.
        /// </summary>
        /// <param name="tracksViewModel">The value.</param>
        private void AddEventHandlers(ITracksViewModel? tracksViewModel)
        {
            if (tracksViewModel == null)
                return;
            tracksViewModel.TrackCountChanged += HandleTracksViewModelTrackCountChanged;
            tracksViewModel.SelectedTrackViewModelChanged += HandleTracksViewModelSelectedTrackViewModelChanged;
        }

        /// <summary>
        /// This updates the application properties.
        /// </summary>
        /// <param name="tracksViewModel">The tracks view model.</param>
        private void UpdateFrom(ITracksViewModel? tracksViewModel)
        {
            // With no tracks view model the count is 0. The selected track then becomes null,
            // which clears the loaded track and all dependent view models.
            TrackCount = tracksViewModel?.TrackCount ?? 0;
            SelectedTrackViewModel = _tracksViewModel?.SelectedTrackViewModel;
        }

        /// <summary>
        /// This handles the Tracks View Model Track Count Changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        private void HandleTracksViewModelTrackCountChanged(object? sender, EventArgs<int> e)
        {
            TrackCount = e.Value;
        }

        /// <summary>
        /// This handles the Tracks View Model Selected Track View Model Changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        private void HandleTracksViewModelSelectedTrackViewModelChanged(object? sender, EventArgs<ITrackViewModel?> e)
        {
            SelectedTrackViewModel = e.Value;
        }
        
        /// <summary>
        /// Gets the number of tracks.
        /// </summary>
        public int TrackCount
        {
            get => _trackCount;
            private set
            {
                if (_trackCount == value)
                    return;
                _trackCount = value;
                TrackCountChanged?.Invoke(this, new EventArgs<int>(_trackCount));
            }
        }

        /// <summary>
        /// Gets the selected track view model.
        /// </summary>
        public ITrackViewModel? SelectedTrackViewModel
        {
            get => _selectedTrackViewModel;
            private set
            {
                var oldTrackViewModel = _selectedTrackViewModel;
                // Re-selecting the same instance skips all of the swap logic. Only the refresh
                // below runs.
                if (_selectedTrackViewModel != value)
                {
                    // The field is assigned before the old track is deactivated and before the
                    // dependent view models are swapped. Code reacting to those changes therefore
                    // already sees the new selection.
                    _selectedTrackViewModel = value;
                    
                    // The old track is deactivated and detached first, so no event from it can
                    // reach this view model once a different track is selected.
                    oldTrackViewModel?.Deactivate();
                    RemoveEventHandlers(oldTrackViewModel);

                    TrackHeadingViewModel = _selectedTrackViewModel?.TrackHeadingViewModel;
                    TransportInfoViewModel = _selectedTrackViewModel?.TransportInfoViewModel;
                    TempoViewModel = _selectedTrackViewModel?.TempoViewModel;
                    PitchViewModel = _selectedTrackViewModel?.PitchViewModel;
                    // The volume view model is never null. When no track is selected, the volume
                    // control falls back to the shared NullVolumeViewModel, which is built from
                    // this view model.
                    VolumeViewModel = _selectedTrackViewModel?.VolumeViewModel ?? _unselectedTrackVolumeViewModel;
                    TrackLoadViewModel = _selectedTrackViewModel?.TrackLoadViewModel;
                    WavesViewModel = _selectedTrackViewModel?.WavesViewModel;
                    WaveViewRangeViewModel = _selectedTrackViewModel?.WaveViewRangeViewModel;
                    
                    // Subscribers are told about the new selection before its event handlers are
                    // attached and before it is activated.
                    SelectedTrackChanged?.Invoke(this, new EventArgs<ITrackViewModel?>(_selectedTrackViewModel));
                    
                    // Handlers are attached before Activate. Events the track raises while
                    // activating, such as IsLoadedChanged, then reach this view model.
                    AddEventHandlers(_selectedTrackViewModel);
                    _selectedTrackViewModel?.Activate();
                    // Only a selected track that is already loaded becomes the loaded track.
                    // Otherwise the loaded track is cleared here, and the IsLoadedChanged handler
                    // attached above promotes the track later, once it finishes loading.
                    LoadedTrackViewModel = _selectedTrackViewModel is {IsLoaded: true} ? _selectedTrackViewModel: null;
                }
                // This runs even when the same track is selected again. UpdateFrom relies on that
                // to refresh the time points, length and view range after the tracks view model is
                // replaced.
                UpdateFollowingLoadOrNewTrackSelected();
            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private ITrackHeadingViewModel? _trackHeadingViewModel;

        /// <summary>
        /// Gets the track heading view model.
        /// </summary>
        public ITrackHeadingViewModel? TrackHeadingViewModel
        {
            get => _trackHeadingViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _trackHeadingViewModel, value))
                    return;
                    
                TrackHeadingViewModelChanged?.Invoke(this, new EventArgs<ITrackHeadingViewModel?>(value));

            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private ITransportInfoViewModel? _transportInfoViewModel;

        /// <summary>
        /// Gets the transport info view model.
        /// </summary>
        public ITransportInfoViewModel? TransportInfoViewModel
        {
            get => _transportInfoViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _transportInfoViewModel, value))
                    return;
                    
                TransportInfoViewModelChanged?.Invoke(this, new EventArgs<ITransportInfoViewModel?>(value));

            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private ITempoViewModel? _tempoViewModel;

        /// <summary>
        /// Gets the tempo view model.
        /// </summary>
        public ITempoViewModel? TempoViewModel
        {
            get => _tempoViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _tempoViewModel, value))
                    return;
                    
                TempoViewModelChanged?.Invoke(this, new EventArgs<ITempoViewModel?>(value));

            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private IPitchViewModel? _pitchViewModel;

        /// <summary>
        /// Gets the pitch view model.
        /// </summary>
        public IPitchViewModel? PitchViewModel
        {
            get => _pitchViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _pitchViewModel, value))
                    return;
                    
                PitchViewModelChanged?.Invoke(this, new EventArgs<IPitchViewModel?>(value));

            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private IVolumeViewModel? _volumeViewModel;

        /// <summary>
        /// Gets the volume view model.
        /// </summary>
        public IVolumeViewModel? VolumeViewModel
        {
            get => _volumeViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _volumeViewModel, value))
                    return;
                    
                // Volume view model change events always carry a non-null value, because the
                // selection setter substitutes the null volume view model whenever no track is
                // selected.
                VolumeViewModelChanged?.Invoke(this, new EventArgs<IVolumeViewModel?>(value!));
            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private ITrackLoadViewModel? _trackLoadViewModel;

        /// <summary>
        /// Gets the track load view model.
        /// </summary>
        public ITrackLoadViewModel? TrackLoadViewModel
        {
            get => _trackLoadViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _trackLoadViewModel, value))
                    return;
                    
                TrackLoadViewModelChanged?.Invoke(this, new EventArgs<ITrackLoadViewModel?>(value));

            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private IWavesViewModel? _wavesViewModel;

        /// <summary>
        /// Gets the waves view model.
        /// </summary>
        public IWavesViewModel? WavesViewModel
        {
            get => _wavesViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _wavesViewModel, value))
                    return;
                    
                WavesViewModelChanged?.Invoke(this, new EventArgs<IWavesViewModel?>(value));
            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private IWaveViewRangeViewModel? _waveViewRangeViewModel;

        /// <summary>
        /// Gets the wave time range information view model.
        /// </summary>
        public IWaveViewRangeViewModel? WaveViewRangeViewModel
        {
            get => _waveViewRangeViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _waveViewRangeViewModel, value))
                    return;
                    
                WaveViewRangeViewModelChanged?.Invoke(this, new EventArgs<IWaveViewRangeViewModel?>(value));
            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private ITimePointsViewModel? _timePointsViewModel;

        /// <summary>
        /// Gets the time points view model.
        /// </summary>
        public ITimePointsViewModel? TimePointsViewModel
        {
            get => _timePointsViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _timePointsViewModel, value))
                    return;
                    
                TimePointsViewModelChanged?.Invoke(this, new EventArgs<ITimePointsViewModel?>(value));

            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private IApplicationUpdateAvailableViewModel? _applicationUpdateAvailableViewModel;

        /// <summary>
        /// Gets the application update available view model.
        /// </summary>
        public IApplicationUpdateAvailableViewModel? ApplicationUpdateAvailableViewModel
        {
            get => _applicationUpdateAvailableViewModel;
            private set
            {
                if (!SetPropertyAndDeactivateOld(ref _applicationUpdateAvailableViewModel, value))
                    return;
                    
                ApplicationUpdateAvailableViewModelChanged?.Invoke(this, new EventArgs<IApplicationUpdateAvailableViewModel?>(value));

            }
        }

        /// <summary>
        /// This removes the event handlers from a track view model.
        /// </summary>
        /// <param name="trackViewModel">The track view model.</param>
        private void RemoveEventHandlers(ITrackViewModel? trackViewModel)
        {
            if (trackViewModel == null)
                return;
            trackViewModel.IsLoadedChanged -= HandleSelectedTrackViewModelIsLoadedChanged;
            trackViewModel.WavesViewModelChanged -= HandleSelectedTrackViewModelWavesViewModelChanged;
            trackViewModel.TimeLengthChanged -= HandleSelectedTrackViewModelTimeLengthChanged;
            trackViewModel.ViewTimeRangeChanged -= HandleSelectedTrackViewModelViewTimeRangeChanged;
            trackViewModel.TimeSelectionChanged -= HandleTrackViewModelTimeSelectionChanged;
        }

        /// <summary>
        /// This adds the event handlers to a track view model.
        /// </summary>
        /// <param name="trackViewModel">The track view model.</param>
        private void AddEventHandlers(ITrackViewModel? trackViewModel)
        {
            if (trackViewModel == null)
                return;
            trackViewModel.IsLoadedChanged += HandleSelectedTrackViewModelIsLoadedChanged;
            trackViewModel.WavesViewModelChanged += HandleSelectedTrackViewModelWavesViewModelChanged;
            trackViewModel.TimeLengthChanged += HandleSelectedTrackViewModelTimeLengthChanged;
            trackViewModel.ViewTimeRangeChanged += HandleSelectedTrackViewModelViewTimeRangeChanged;
            trackViewModel.TimeSelectionChanged += HandleTrackViewModelTimeSelectionChanged;
        }

        /// <summary>
        /// This handles the "Is Loaded Changed" event of the selected track view model.
        /// </summary>
        /// <param name="sender">The track view model.</param>
        /// <param name="e">The arguments.</param>
        private void HandleSelectedTrackViewModelIsLoadedChanged(object? sender, EventArgs<bool> e)
        {
            // The loaded state is tracked only for the selected track. Its handlers are attached
            // in AddEventHandlers and detached when the selection changes.
            SelectedTrackIsLoaded = e.Value;
        }

        /// <summary>
        /// This handles the WavesViewModelChanged event of the selected track view model.
        /// </summary>
        /// <param name="sender">The track view model.</param>
        /// <param name="e">The arguments.</param>
        private void HandleSelectedTrackViewModelWavesViewModelChanged(object? sender, EventArgs<IWavesViewModel?> e)
        {
            // A track can replace its waves view model while it stays selected, so the application
            // copy is updated from the track's event.
            WavesViewModel = e.Value;
        }

        /// <summary>
        /// This handles the Time Length Changed event of the selected track view model.
        /// </summary>
        /// <param name="sender">The track view model.</param>
        /// <param name="e">The arguments.</param>
        private void HandleSelectedTrackViewModelTimeLengthChanged(object? sender, EventArgs<double> e)
        {
            // These length and range events come from the selected track even while it is
            // unloaded. They update the application values directly, alongside the pull in
            // UpdateFollowingLoadOrNewTrackSelected.
            LoadedTrackTimeLength = e.Value;
        }

        /// <summary>
        /// This handles the View Time Range Changed event of the selected track view model.
        /// </summary>
        /// <param name="sender">The track view model.</param>
        /// <param name="e">The arguments.</param>
        private void HandleSelectedTrackViewModelViewTimeRangeChanged(object? sender, EventArgs<DoubleRange> e)
        {
            LoadedTrackViewTimeRange = e.Value;
        }

        /// <summary>
        /// This handles the Time Selection Changed event of the selected track view model.
        /// </summary>
        /// <param name="sender">The track view model.</param>
        /// <param name="e">The arguments.</param>
        private void HandleTrackViewModelTimeSelectionChanged(object? sender, EventArgs<DoubleRange?> e)
        {
            // The selection change is re-raised with this view model as the sender. Subscribers
            // then never depend on which track raised it.
            SelectedTrackTimeSelectionChanged?.Invoke(this, new EventArgs<DoubleRange?>(e.Value));
        }

        /// <summary>
        /// This handles the License Details View Model Check Licensing event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        private void HandleLicenseDetailsViewModelCheckLicensing(object? sender, EventArgs e)
        {
            CheckLicensing();
        }

        /// <summary>
        /// This handles the event that the Transport View Model play state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        private void HandleTransportViewModelPlayStateChanged(object? sender, EventArgs<PlayState> e)
        {
            // The transport's play state change is forwarded unchanged, with the same event
            // arguments instance, and this view model as the sender.
            PlayStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private bool _selectedTrackIsLoaded;

        /// <summary>
        /// This holds whether the selected track model is loaded.
        /// </summary>
        private bool SelectedTrackIsLoaded
        {
            get => _selectedTrackIsLoaded;
            set
            {
                if (_selectedTrackIsLoaded == value)
                    return;
                _selectedTrackIsLoaded = value;
                // Setting the loaded track sets SelectedTrackIsLoaded back to this same value.
                // That nested call returns at once because the backing field has already been
                // assigned above, so the two setters do not recurse without end.
                LoadedTrackViewModel = _selectedTrackIsLoaded ? _selectedTrackViewModel : null;
                // The time points, length and view range must be refreshed after
                // LoadedTrackViewModel is set, because each of them reads from it.
                UpdateFollowingLoadOrNewTrackSelected();
                // The event carries the selected track only while it is loaded, and null
                // otherwise. This mirrors the value just given to LoadedTrackViewModel.
                LoadedTrackChanged?.Invoke(this, new EventArgs<ITrackViewModel?>(_selectedTrackIsLoaded ? _selectedTrackViewModel : null));
            }
        }

        /// <summary>
        /// This backs the property.
        /// </summary>
        private ITrackViewModel? _loadedTrackViewModel;

        /// <summary>
        /// Gets the view model of the loaded track.
        /// </summary>
        private ITrackViewModel? LoadedTrackViewModel
        {
            get => _loadedTrackViewModel;
            set
            {
                if (_loadedTrackViewModel == value)
                    return;
                _loadedTrackViewModel = value;
                // This keeps the two flags in step in both directions. A non-null loaded track
                // implies the selected track is loaded, and a null one implies it is not.
                SelectedTrackIsLoaded = _loadedTrackViewModel != null;
                // The transport and record session view models always act on the loaded track,
                // never on a selected track that is still unloaded. Both receive null when nothing
                // is loaded.
                TransportViewModel.TrackViewModel = _loadedTrackViewModel;
                RecordSessionViewModel.TrackViewModel = _loadedTrackViewModel;
            }
        }

        /// <summary>
        /// This updates properties to match the loaded, or no longer loaded, selected track.
        /// </summary>
        private void UpdateFollowingLoadOrNewTrackSelected()
        {
            UpdateTimePointsViewModel();
            UpdateLoadedTrackTimeLength();
            UpdateLoadedTrackViewTimeRange();
        }

        /// <summary>
        /// This updates the properties according to track status changes.
        /// </summary>
        private void UpdateTimePointsViewModel()
        {
            TimePointsViewModel = LoadedTrackViewModel?.TimePointsViewModel;
        }

        /// <summary>
        /// This updates the properties according to track status changes.
        /// </summary>
        private void UpdateLoadedTrackTimeLength()
        {
            // With no loaded track the length is 0.0 and the view range is (0, 0). Listeners
            // therefore receive a change event when a track is unloaded.
            LoadedTrackTimeLength = LoadedTrackViewModel?.TimeLength ?? 0.0;
        }

        /// <summary>
        /// This updates the properties according to track status changes.
        /// </summary>
        private void UpdateLoadedTrackViewTimeRange()
        {
            LoadedTrackViewTimeRange = LoadedTrackViewModel?.ViewTimeRange ?? new DoubleRange(0, 0);
        }

        /// <summary>
        /// Sets the specified field (property) and notifies the specified view model of changes that require updating.
        /// </summary>
        /// <typeparam name="T">The field type.</typeparam>
        /// <param name="field">The backing field.</param>
        /// <param name="value">The property value to set.</param>
        /// <returns>Whether the property changed and the notifications and follow-on actions should occur.</returns>
        public static bool SetPropertyAndDeactivateOld<T>(ref T field, T value)
        {
            // An equal value returns false without activating or deactivating anything. Callers
            // rely on that to skip their change events, so setting the same view model again
            // raises no notification.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            (field as Activation.IDeactivatable)?.Deactivate();
            field = value;
            (field as Activation.IActivatable)?.Activate();
            return true;
        }
        
        /// <summary>
        /// Gets the array of all commands.
        /// </summary>
        private ApplicationCommand[] GetAllCommands()
        {
            var commands = new List<ApplicationCommand>();
            // Only public properties whose declared type is exactly ApplicationCommand are
            // collected, in reflection order. A command exposed under a derived or interface type
            // would be left out.
            commands.AddRange(GetType()
                .GetProperties()
                .Where(property => property.PropertyType == typeof(ApplicationCommand))
                .Select(x => x.GetValue(this))
                .Cast<ApplicationCommand>());
            return commands.ToArray();
        }
    }
}
