/*
 * Loads the track's file into a new audio system each time a load runs, copies the domain track's
 * settings and the master volume into it, and listens to its position, play state, loop and export
 * events. Positions the audio system reports drive the home and end flags, a growing selection
 * while the user selects, and paging of the view while playing. The selection becomes the audio
 * system's loop when the user is not selecting, and the loop together with the play state decides
 * whether the tempo ramp counts loop restarts. Setting changes go to the domain track first and to
 * the audio system only while one is attached, so values set before a load are applied at the next
 * attach.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Application.Export;
using Playable.Application.Files;
using Playable.Application.Pitch;
using Playable.Application.Settings;
using Playable.Application.Tempo;
using Playable.Application.TimePoints;
using Playable.Application.TrackHeading;
using Playable.Application.TrackLoad;
using Playable.Application.TransportInfo;
using Playable.Application.Volume;
using Playable.Application.WaveViewRange;
using Playable.Application.Waves;
using Playable.Common;
using Playable.Domain;
using Playable.Domain.Export;
using Playable.Messaging;

namespace Playable.Application.Track
{
    /// <summary>
    /// The view model of one domain track. From the first load on it owns the track's audio
    /// system; it keeps the play position, play start, selection and view range, and passes the
    /// track's tempo, pitch, gain, pan and EQ, and the master volume, on to the audio system.
    /// </summary>
    internal class TrackViewModel : ITrackViewModel
    {
        /// <summary>
        /// The tempo preset commands send TrackTempo10Percent ... TrackTempo100Percent.
        /// </summary>
        private static readonly int[] _tempoPresetPercentages = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

        /// <summary>
        /// Supplies the master volume, read at each attach and on each VolumeChanged.
        /// </summary>
        private readonly IApplicationViewModel _applicationViewModel;
        /// <summary>
        /// Makes a fresh audio system for the file path on each load.
        /// </summary>
        private readonly IAudioPlayerFactory _audioPlayerFactory;
        private readonly IWavesViewModelFactory _wavesViewModelFactory;
        private readonly IExportSettingsService _exportSettingsService;
        /// <summary>
        /// Shows export progress; its cancel event is subscribed only while an export runs.
        /// </summary>
        private readonly IExportingNotificationService _exportingNotificationService;
        private readonly IFileService _fileService;

        /// <summary>
        /// Null until a load succeeds, and again from the start of each load until it succeeds;
        /// every use checks for null, so playback, seeking, capture and export do nothing without
        /// one.
        /// </summary>
        private IAudioSystem _audioSystem;
        private ITempoViewModel _tempoViewModel;
        private IWavesViewModel _wavesViewModel;
        private bool _isLoaded;
        /// <summary>
        /// File size in bytes from the file service, read after each successful load.
        /// </summary>
        private long? _fileSize;
        /// <summary>
        /// Zero before the first successful load, which makes the play start clamp to 0.
        /// </summary>
        private double _timeLength;
        private int _channelCount;
        /// <summary>
        /// The last position the audio system reported, not the last one requested; it is kept
        /// across reloads and sent back as a seek after the next attach.
        /// </summary>
        private double _playPosition;
        private double _playStartPosition;
        /// <summary>
        /// The fixed end of the selection while play-position selecting; the moving end is the play
        /// position.
        /// </summary>
        private double _selectingAnchor;
        private bool _isPlayPositionSelecting;
        /// <summary>
        /// True at the start because the position begins at zero.
        /// </summary>
        private bool _isAtHomePosition = true;
        private bool _isAtEndPosition;
        private PlayState _playState;
        private DoubleRange? _timeSelection;
        private DoubleRange _viewTimeRange;
        /// <summary>
        /// Loop restarts left before the next tempo step; reset when the ramp starts and after each
        /// step.
        /// </summary>
        private int _tempoRemainingIncrementLoopCount;
        private bool _isTempoIncrementing;

        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler FileLoadStarted;
        public event EventHandler FileLoadAttemptComplete;
        public event EventHandler ReloadRequested;
        public event EventHandler<EventArgs<bool>> IsLoadedChanged;
        public event EventHandler<TimePositionChangedEventArgs> PlayPositionChanged;
        public event EventHandler<IsAtHomePositionChangedEventArgs> IsAtHomePositionChanged;
        public event EventHandler<IsAtEndPositionChangedEventArgs> IsAtEndPositionChanged;
        public event EventHandler<TimePositionChangedEventArgs> PlayStartPositionChanged;
        public event EventHandler<PlayStateChangedEventArgs> PlayStateChanged;
        public event EventHandler<EventArgs<DoubleRange?>> TimeSelectionChanged;
        public event EventHandler<EventArgs<DoubleRange>> ViewTimeRangeChanged;
        public event EventHandler EqIsActiveChanged;
        public event EventHandler TempoChanged;
        public event EventHandler TempoIncrementEnabledChanged;
        public event EventHandler TempoIncrementPercentageChanged;
        public event EventHandler TempoIncrementLoopCountChanged;
        public event EventHandler TempoRemainingIncrementLoopCountChanged;
        public event EventHandler IsTempoIncrementingChanged;
        public event EventHandler<EventArgs<long?>> FileSizeChanged;
        public event EventHandler<EventArgs<IWavesViewModel>> WavesViewModelChanged;
        public event EventHandler<EventArgs<double>> TimeLengthChanged;
        public event EventHandler<EventArgs<int>> ChannelCountChanged;

        public TrackViewModel(Domain.Track track,
                              IApplicationViewModel applicationViewModel,
                              IAudioPlayerFactory audioPlayerFactory,
                              ITrackLoadViewModelFactory trackLoadViewModelFactory,
                              IWavesViewModelFactory wavesViewModelFactory,
                              ITimePointsViewModelFactory timePointsViewModelFactory,
                              IExportSettingsService exportSettingsService,
                              IExportingNotificationService exportingNotificationService,
                              IFileService fileService)
        {
            Track = track;
            _applicationViewModel = applicationViewModel;
            _audioPlayerFactory = audioPlayerFactory;
            _wavesViewModelFactory = wavesViewModelFactory;
            _exportSettingsService = exportSettingsService;
            _exportingNotificationService = exportingNotificationService;
            _fileService = fileService;
            // Attach reads the volume itself; this handler passes later changes on while an audio
            // system is attached.
            _applicationViewModel.VolumeChanged += HandleApplicationViewModelVolumeChanged;

            // The sub-view-models read this view model in their constructors, so the track must be
            // set first. The waves view model follows each load, because it reads the loaded audio.
            TrackHeadingViewModel = new TrackHeadingViewModel(this);
            TransportInfoViewModel = new TransportInfoViewModel(this);
            PitchViewModel = new PitchViewModel(this);
            VolumeViewModel = new VolumeViewModel(applicationViewModel, this);
            WaveViewRangeViewModel = new WaveViewRangeViewModel(this);
            TimePointsViewModel = timePointsViewModelFactory.GetTimePointsViewModel(this);
            TrackLoadViewModel = trackLoadViewModelFactory.NewTrackLoadViewModel(this);
            // IsLoaded is false from the start of a load and takes the attempt's success at its
            // end.
            TrackLoadViewModel.FileLoadStarted += HandleTrackLoadViewModelFileLoadStarted;
            TrackLoadViewModel.FileLoadAttemptComplete += HandleTrackLoadViewModelFileLoadAttemptComplete;
        }

        public ITrackHeadingViewModel TrackHeadingViewModel { get; }

        public ITransportInfoViewModel TransportInfoViewModel { get; }

        /// <summary>
        /// Made on first use, and made afresh after a deactivation: the application view model
        /// deactivates the tempo view model of a deselected track, which ends its subscriptions.
        /// </summary>
        public ITempoViewModel TempoViewModel => _tempoViewModel ??= new TempoViewModel(this);

        public IPitchViewModel PitchViewModel { get; }

        public IVolumeViewModel VolumeViewModel { get; }

        public ITrackLoadViewModel TrackLoadViewModel { get; }

        public IWaveViewRangeViewModel WaveViewRangeViewModel { get; }

        public ITimePointsViewModel TimePointsViewModel { get; }

        /// <summary>
        /// The setter has no equality check, so each load raises WavesViewModelChanged with the new
        /// instance.
        /// </summary>
        public IWavesViewModel WavesViewModel
        {
            get => _wavesViewModel;
            private set
            {
                _wavesViewModel = value;
                WavesViewModelChanged?.Invoke(this, new EventArgs<IWavesViewModel>(_wavesViewModel));
            }
        }

        public Domain.Track Track { get; }

        public string FilePath => Track.AbsolutePath;

        public string Filename => Path.GetFileName(FilePath);

        public string Name => Path.GetFileNameWithoutExtension(FilePath);

        public ICollection<Domain.TimePoint> TimePoints => Track.TimePoints;

        /// <summary>
        /// Null while no audio system is attached.
        /// </summary>
        public IFrameWindowProvider FrameWindowProvider => _audioSystem?.FrameWindowProvider;

        public bool IsLoaded
        {
            get => _isLoaded;
            private set
            {
                if (_isLoaded == value)
                {
                    return;
                }

                _isLoaded = value;
                IsLoadedChanged?.Invoke(this, new EventArgs<bool>(_isLoaded));
            }
        }

        public long? FileSize
        {
            get => _fileSize;
            private set
            {
                if (_fileSize == value)
                {
                    return;
                }

                _fileSize = value;
                FileSizeChanged?.Invoke(this, new EventArgs<long?>(_fileSize));
            }
        }

        public double TimeLength
        {
            get => _timeLength;
            private set
            {
                // Exact double comparison, so any change in length raises TimeLengthChanged.
                if (_timeLength.Equals(value))
                {
                    return;
                }

                _timeLength = value;
                TimeLengthChanged?.Invoke(this, new EventArgs<double>(_timeLength));
            }
        }

        public int ChannelCount
        {
            get => _channelCount;
            private set
            {
                if (_channelCount == value)
                {
                    return;
                }

                _channelCount = value;
                ChannelCountChanged?.Invoke(this, new EventArgs<int>(_channelCount));
            }
        }

        public void Activate()
        {
            foreach (var percentage in _tempoPresetPercentages)
            {
                // Ten subscriptions, one per preset; each lambda captures its own iteration's
                // percentage, so TrackTempo30Percent sets 30 percent.
                MessageService.Instance.Subscribe(this, $"TrackTempo{percentage}Percent",
                    () => Tempo = Domain.Tempo.FromPercentage(percentage));
            }

            // The track load view model starts loading on this event.
            Activated?.Invoke(this, EventArgs.Empty);
        }

        public void Deactivate()
        {
            foreach (var percentage in _tempoPresetPercentages)
            {
                // The same ten names are removed, so preset commands stop reaching this track
                // while it is inactive.
                MessageService.Instance.Unsubscribe(this, $"TrackTempo{percentage}Percent");
            }

            // Playback stops before the track goes inactive; Pause does nothing while no audio
            // system is attached.
            Pause();
            // The next TempoViewModel read builds a new one.
            _tempoViewModel = null;
            // Raised last, after the pause and the tempo view model reset.
            Deactivated?.Invoke(this, EventArgs.Empty);
        }

        private void HandleTrackLoadViewModelFileLoadStarted(object sender, EventArgs e)
        {
            IsLoaded = false;
            FileLoadStarted?.Invoke(this, EventArgs.Empty);
        }

        private void HandleTrackLoadViewModelFileLoadAttemptComplete(object sender, EventArgs<FileLoadResult> e)
        {
            IsLoaded = e.Value.Success;
            FileLoadAttemptComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the track load view model. Each load makes a new audio system and a new waves
        /// view model, so a reload reads the file afresh. Positions are kept within the new length.
        /// </summary>
        public async Task<FileProcessingResult> ProcessFileAsync(CancellationToken cancellationToken)
        {
            // The previous audio system is stopped and detached first, so a reload never has two
            // systems playing or reporting positions to this view model.
            ReleaseAudioSystem();

            var audioSystem = _audioPlayerFactory.GetAudioSystem(FilePath);
            // LoadFile runs on a thread pool thread; its success is read from IsLoaded afterwards,
            // not from a return value.
            await Task.Run(audioSystem.LoadFile);

            // A cancelled or failed load disposes the new system; the old one is already released,
            // so the track is left with no audio system.
            if (cancellationToken.IsCancellationRequested || !audioSystem.IsLoaded)
            {
                audioSystem.Dispose();
                // Cancellation is reported in preference to failure when both hold.
                return cancellationToken.IsCancellationRequested
                    ? FileProcessingResult.Canceled()
                    : FileProcessingResult.Failed("The audio could not be loaded.");
            }

            // Attaching first gives the seeks below an audio system to go to, and copies the
            // track's settings and the loop into it.
            AttachAudioSystem(audioSystem);
            FileSize = _fileService.GetFileSizeBytes(FilePath);
            // TimeLength must be set before the play start is clamped against it.
            TimeLength = audioSystem.TimeLength;
            ChannelCount = audioSystem.ChannelCount;
            // Seeks the new system to the position kept from before the reload; the audio system
            // clamps it and reports the result through its event.
            PlayPosition = _playPosition;
            // Running the setter with its own value clamps the kept play start to the new length,
            // so 90 s becomes 60 s for a 60 s file; an unchanged value raises nothing.
            PlayStartPosition = _playStartPosition;

            // The default range has length zero, so the first load shows the whole track; a later
            // load keeps the view unless it runs past the new end, so 50..70 with a new length of
            // 60 becomes 0..60.
            if (_viewTimeRange.Length <= 0 || _viewTimeRange.End > TimeLength)
            {
                ViewTimeRange = new DoubleRange(0, TimeLength);
            }

            // Setting the property raises WavesViewModelChanged before the new instance's
            // processing starts.
            WavesViewModel = _wavesViewModelFactory.GetWavesViewModel(this);
            // The load's overall result, including its own cancellation, is the waves processing
            // result.
            return await WavesViewModel.ProcessFileAsync(cancellationToken);
        }

        private void AttachAudioSystem(IAudioSystem audioSystem)
        {
            _audioSystem = audioSystem;
            // Each handler added here is removed in ReleaseAudioSystem.
            _audioSystem.PlayPositionChanged += HandleAudioSystemPlayPositionChanged;
            _audioSystem.PlayStateChanged += HandleAudioSystemPlayStateChanged;
            _audioSystem.LoopRestarted += HandleAudioSystemLoopRestarted;
            _audioSystem.ExportStarted += HandleAudioSystemExportStarted;
            _audioSystem.ExportComplete += HandleAudioSystemExportComplete;

            foreach (var eqBand in Track.EqBands)
            {
                // Removing before adding keeps one subscription per band although every load
                // attaches again.
                eqBand.GainChanged -= HandleEqBandGainChanged;
                eqBand.GainChanged += HandleEqBandGainChanged;
            }

            // The domain keeps decimals; the audio system takes doubles.
            _audioSystem.Tempo = (double)Track.Tempo;
            _audioSystem.Pitch = (double)Track.Pitch;
            _audioSystem.Gain = (double)Track.Gain;
            _audioSystem.Pan = (double)Track.Pan;
            _audioSystem.Volume = (double)_applicationViewModel.Volume;
            _audioSystem.EqBands = Track.EqBands;
            _audioSystem.EqIsActive = Track.EqIsActive;
            // Applies the current selection as the new system's loop and evaluates the tempo ramp
            // again.
            UpdateLoop();
        }

        private void ReleaseAudioSystem()
        {
            if (_audioSystem == null)
            {
                return;
            }

            // Pausing while the handlers are still attached lets a play state change raised by the
            // pause reach this view model.
            _audioSystem.Pause();
            _audioSystem.PlayPositionChanged -= HandleAudioSystemPlayPositionChanged;
            _audioSystem.PlayStateChanged -= HandleAudioSystemPlayStateChanged;
            _audioSystem.LoopRestarted -= HandleAudioSystemLoopRestarted;
            _audioSystem.ExportStarted -= HandleAudioSystemExportStarted;
            _audioSystem.ExportComplete -= HandleAudioSystemExportComplete;
            _audioSystem.Dispose();
            // Null marks that nothing is attached, which every null check relies on.
            _audioSystem = null;
        }

        public void ReloadTrackFile()
        {
            Pause();
            // This view model only pauses and raises ReloadRequested; it does not read the file
            // itself here.
            ReloadRequested?.Invoke(this, EventArgs.Empty);
        }

        // Playback.

        public PlayState PlayState => _playState;

        private void HandleAudioSystemPlayStateChanged(object sender, PlayStateChangedEventArgs e)
        {
            // The play state changes only through this event, so PlayState mirrors the audio
            // system.
            _playState = e.PlayState;
            PlayStateChanged?.Invoke(this, e);
            // Starting or stopping play can start or stop the tempo ramp.
            UpdateIsTempoIncrementing();
        }

        /// <summary>
        /// Play and Pause do nothing while no audio system is attached.
        /// </summary>
        public void Play() => _audioSystem?.Play();

        public void Pause() => _audioSystem?.Pause();

        public void Stop()
        {
            Pause();
            // Stop is a pause plus a seek back to the play start; the play start itself stays.
            ResetPlayToPlayStart();
        }

        public void ResetPlayToPlayStart()
        {
            // A seek; PlayPosition changes when the audio system reports it.
            PlayPosition = PlayStartPosition;
        }

        /// <summary>
        /// Setting seeks the audio system, which clamps to 0..TimeLength; the value comes back
        /// through its PlayPositionChanged event. Before a load there is nothing to seek.
        /// </summary>
        public double PlayPosition
        {
            // Returns the last reported position, which can lag a set until the audio system's
            // event arrives.
            get => _playPosition;
            set
            {
                if (_audioSystem != null)
                {
                    _audioSystem.PlayPosition = value;
                }
            }
        }

        /// <summary>
        /// While selecting, the selection runs from the anchor to the play position. While playing,
        /// the view turns to the next page when the position leaves it.
        /// </summary>
        private void HandleAudioSystemPlayPositionChanged(object sender, TimePositionChangedEventArgs e)
        {
            // The stored position is updated before listeners and derived state run.
            _playPosition = e.TimePosition;
            PlayPositionChanged?.Invoke(this, e);
            // The flags are computed again on each report and raise events only when they flip.
            IsAtHomePosition = _playPosition <= 0;
            IsAtEndPosition = _playPosition >= TimeLength;

            if (IsPlayPositionSelecting)
            {
                // Example: anchor 10 s and position 4 s give 4..10; a position equal to the anchor
                // leaves no selection.
                SetSelection(Math.Min(_selectingAnchor, _playPosition), Math.Max(_selectingAnchor, _playPosition));
            }

            if (PlayState == PlayState.Playing)
            {
                // Paging happens only while playing, so a seek while paused does not move the view
                // here.
                PlaceViewAfter(_playPosition);
            }
        }

        public double PlayStartPosition
        {
            get => _playStartPosition;
            set
            {
                // Example: -3 becomes 0; before the first load TimeLength is 0, so every value
                // becomes 0.
                value = Constrain.InRange(value, 0, TimeLength);
                if (_playStartPosition.Equals(value))
                {
                    return;
                }

                _playStartPosition = value;
                PlayStartPositionChanged?.Invoke(this, new TimePositionChangedEventArgs(_playStartPosition));
            }
        }

        private bool IsAtHomePosition
        {
            get => _isAtHomePosition;
            set
            {
                if (_isAtHomePosition == value)
                {
                    return;
                }

                _isAtHomePosition = value;
                IsAtHomePositionChanged?.Invoke(this, new IsAtHomePositionChangedEventArgs(_isAtHomePosition));
            }
        }

        private bool IsAtEndPosition
        {
            get => _isAtEndPosition;
            set
            {
                if (_isAtEndPosition == value)
                {
                    return;
                }

                _isAtEndPosition = value;
                IsAtEndPositionChanged?.Invoke(this, new IsAtEndPositionChangedEventArgs(_isAtEndPosition));
            }
        }

        /// <summary>
        /// A click moves both the play position and the play start, and drops the selection. While
        /// selecting, the selection starts again from the new position.
        /// </summary>
        public void JumpToPosition(double position)
        {
            // The anchor is clamped here because it becomes a selection end; PlayStartPosition
            // clamps itself and the audio system clamps the seek.
            _selectingAnchor = Constrain.InRange(position, 0, TimeLength);
            // Clearing the selection first also removes the loop before the seek.
            TimeSelection = null;
            PlayStartPosition = position;
            // While selecting, the report from this seek puts the position on the new anchor, so
            // the selection stays empty until the position moves on.
            PlayPosition = position;
        }

        // Selection.

        /// <summary>
        /// While a selection of some length exists, and the user is not selecting, playback loops
        /// inside it.
        /// </summary>
        public DoubleRange? TimeSelection
        {
            get => _timeSelection;
            set
            {
                // Nullable.Equals treats two nulls as equal and compares ranges by value, so
                // repeated clears do nothing.
                if (Nullable.Equals(_timeSelection, value))
                {
                    return;
                }

                _timeSelection = value;
                // The loop is updated before listeners hear of the new selection.
                UpdateLoop();
                TimeSelectionChanged?.Invoke(this, new EventArgs<DoubleRange?>(_timeSelection));
            }
        }

        private void UpdateLoop()
        {
            if (_audioSystem != null)
            {
                // A null selection makes the lifted comparison false, as does a zero length; 5..5
                // gives no loop, while 5..9 loops when the user is not selecting.
                _audioSystem.Loop = !IsPlayPositionSelecting && _timeSelection?.Length > 0 ? _timeSelection : null;
            }

            // Every loop change evaluates the ramp again, since the ramp needs a loop.
            UpdateIsTempoIncrementing();
        }

        public bool IsPlayPositionSelecting
        {
            get => _isPlayPositionSelecting;
            private set
            {
                if (_isPlayPositionSelecting == value)
                {
                    return;
                }

                _isPlayPositionSelecting = value;
                // Selecting turns the loop off so playback can run past the growing selection;
                // stopping turns it back on.
                UpdateLoop();
                // The new state is also sent through the message service.
                MessageService.Instance.Send("TransportIsPlayPositionSelectingChanged", _isPlayPositionSelecting);
            }
        }

        /// <summary>
        /// The play position at the start is the anchor; the selection grows from it as the play
        /// position moves, replacing any earlier selection.
        /// </summary>
        public void StartPlaySelecting()
        {
            // A repeated start is ignored, so the anchor stays where selecting began.
            if (IsPlayPositionSelecting)
            {
                return;
            }

            // The anchor is the last reported position.
            _selectingAnchor = PlayPosition;
            // The earlier selection is dropped before selecting starts, so the next position
            // report begins a new one.
            TimeSelection = null;
            IsPlayPositionSelecting = true;
        }

        public void StopPlaySelecting()
        {
            // The selection made so far remains and, if it has length, becomes the loop.
            IsPlayPositionSelecting = false;
        }

        public void ClearSelection()
        {
            TimeSelection = null;
        }

        /// <summary>
        /// An end at or before the start leaves no selection.
        /// </summary>
        private void SetSelection(double start, double end)
        {
            // Example: 9..5 or 5..5 clears the selection.
            TimeSelection = end > start ? new DoubleRange(start, end) : (DoubleRange?)null;
        }

        // Time points.

        /// <summary>
        /// The new point is not yet in the track; adding it to the time points view model adds it.
        /// </summary>
        public Domain.TimePoint CreateTimePoint(double position)
        {
            // Only makes the point; until it is added it is not in TimePoints, so point navigation
            // ignores it.
            return new Domain.TimePoint(position);
        }

        /// <summary>
        /// Past the last point the next point is the track end; before the first, the previous
        /// point is zero.
        /// </summary>
        private double GetNextPoint(double position) =>
            TimePoints.Select(x => x.Position).Where(x => x > position).DefaultIfEmpty(TimeLength).Min();

        /// <summary>
        /// Strictly less, so a point at the position itself is passed over; with points 2, 5, 9,
        /// position 5 gives 2 and position 2 gives 0.
        /// </summary>
        private double GetPreviousPoint(double position) =>
            TimePoints.Select(x => x.Position).Where(x => x < position).DefaultIfEmpty(0).Max();

        public void ToNextPoint()
        {
            // Example: with points 2, 5, 9, position 5 gives 9, and from 9 the target is
            // TimeLength.
            MoveToPoint(GetNextPoint(PlayPosition));
        }

        /// <summary>
        /// While playing, a point passed less than TimePointSkipDistanceTime ago is skipped, so
        /// repeated presses can go further back.
        /// </summary>
        public void ToPreviousPoint()
        {
            // With a skip distance d, the search starts d before the position, so a point less
            // than d behind is passed over; while paused it starts at the position itself.
            var position = PlayState == PlayState.Playing
                ? PlayPosition - ApplicationSettings.TimePointSkipDistanceTime
                : PlayPosition;
            MoveToPoint(GetPreviousPoint(position));
        }

        /// <summary>
        /// The play start follows unless the user is selecting, whose anchor stays.
        /// </summary>
        private void MoveToPoint(double position)
        {
            // A seek; the play start and the view follow the target, not the reported position.
            PlayPosition = position;
            if (!IsPlayPositionSelecting)
            {
                PlayStartPosition = position;
            }

            // The view moves only when the target is outside it.
            SlideViewTo(position);
        }

        /// <summary>
        /// Without a selection the edges start at the play position. An edge moved onto or past
        /// the other clears the selection.
        /// </summary>
        public void SelectionEndToNextPoint()
        {
            // Example: no selection, position 5 and points 2 and 9 move the end from 5 to 9,
            // giving 5..9.
            SetSelection(SelectionStart, GetNextPoint(SelectionEnd));
        }

        public void SelectionEndToPreviousPoint()
        {
            // From 5..9 with a point at 5 the end moves to 5, equal to the start, which clears the
            // selection.
            SetSelection(SelectionStart, GetPreviousPoint(SelectionEnd));
        }

        public void SelectionStartToNextPoint()
        {
            // From 5..9 with points 2 and 9 the start moves to 9, which clears the selection.
            SetSelection(GetNextPoint(SelectionStart), SelectionEnd);
        }

        public void SelectionStartToPreviousPoint()
        {
            // From 5..9 with a point at 2 the start moves to 2, giving 2..9.
            SetSelection(GetPreviousPoint(SelectionStart), SelectionEnd);
        }

        /// <summary>
        /// Without a selection both edges read the last reported play position.
        /// </summary>
        private double SelectionStart => TimeSelection?.Start ?? PlayPosition;

        private double SelectionEnd => TimeSelection?.End ?? PlayPosition;

        // View.

        public DoubleRange ViewTimeRange
        {
            get => _viewTimeRange;
            set
            {
                if (_viewTimeRange.Equals(value))
                {
                    return;
                }

                _viewTimeRange = value;
                ViewTimeRangeChanged?.Invoke(this, new EventArgs<DoubleRange>(_viewTimeRange));
                // Every change is also sent through the message service.
                MessageService.Instance.Send("TrackViewTimeRangeChanged", _viewTimeRange);
            }
        }

        /// <summary>
        /// Moves the view, keeping its length, just far enough to show the position.
        /// </summary>
        public void SlideViewTo(double position)
        {
            if (position < ViewTimeRange.Start)
            {
                // Example: view 10..20 and position 5 give 5..15.
                SetViewStart(position);
            }
            else if (position > ViewTimeRange.End)
            {
                // Example: view 10..20 and position 25 give 15..25, ending at the position.
                SetViewStart(position - ViewTimeRange.Length);
            }
        }

        /// <summary>
        /// When the position is out of view, the view starts at it.
        /// </summary>
        public void PlaceViewAfter(double position)
        {
            if (!ViewTimeRange.Contains(position))
            {
                // Unlike SlideViewTo this jumps a whole page: view 10..20 and position 21 give
                // 21..31 when the track is long enough.
                SetViewStart(position);
            }
        }

        /// <summary>
        /// The view keeps its length and stays within 0..TimeLength.
        /// </summary>
        private void SetViewStart(double start)
        {
            var length = ViewTimeRange.Length;
            // Example: length 20 and TimeLength 60 clamp a start of 50 to 40, giving 40..60; a
            // view longer than the track starts at 0.
            start = Constrain.InRange(start, 0, Math.Max(TimeLength - length, 0));
            ViewTimeRange = new DoubleRange(start, start + length);
        }

        // Audio settings: each is kept in the domain track and passed to the audio system.

        public bool EqIsActive
        {
            get => Track.EqIsActive;
            set
            {
                if (Track.EqIsActive == value)
                {
                    return;
                }

                Track.EqIsActive = value;
                if (_audioSystem != null)
                {
                    // Without an audio system the value stays in the track and is applied at the
                    // next attach.
                    _audioSystem.EqIsActive = value;
                }

                EqIsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public EqBand[] EqBands => Track.EqBands;

        private void HandleEqBandGainChanged(object sender, EventArgs e)
        {
            if (_audioSystem != null)
            {
                // Any band's gain change resends the whole band array.
                _audioSystem.EqBands = Track.EqBands;
            }
        }

        public decimal Pitch
        {
            get => Track.Pitch;
            set
            {
                // Pitch, gain and pan have no equality check and raise no event; the value goes to
                // the track and, if attached, to the audio system.
                Track.Pitch = value;
                if (_audioSystem != null)
                {
                    _audioSystem.Pitch = (double)value;
                }
            }
        }

        public decimal Gain
        {
            get => Track.Gain;
            set
            {
                Track.Gain = value;
                if (_audioSystem != null)
                {
                    _audioSystem.Gain = (double)value;
                }
            }
        }

        public decimal Pan
        {
            get => Track.Pan;
            set
            {
                Track.Pan = value;
                if (_audioSystem != null)
                {
                    _audioSystem.Pan = (double)value;
                }
            }
        }

        private void HandleApplicationViewModelVolumeChanged(object sender, EventArgs e)
        {
            if (_audioSystem != null)
            {
                _audioSystem.Volume = (double)_applicationViewModel.Volume;
            }
        }

        public Domain.Tempo Tempo
        {
            // The track stores a factor; this property wraps and unwraps it.
            get => Domain.Tempo.FromFactor(Track.Tempo);
            set
            {
                if (Track.Tempo == value.Factor)
                {
                    return;
                }

                Track.Tempo = value.Factor;
                if (_audioSystem != null)
                {
                    _audioSystem.Tempo = (double)value.Factor;
                }

                // Preset messages and ramp steps also set the tempo through this setter, so they
                // raise TempoChanged too.
                TempoChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        // Tempo ramp: while a loop plays, the tempo rises by TempoIncrement every
        // TempoIncrementLoopCount loops.

        public bool TempoIncrementEnabled
        {
            get => Track.TempoIncrementEnabled;
            set
            {
                if (Track.TempoIncrementEnabled == value)
                {
                    return;
                }

                Track.TempoIncrementEnabled = value;
                TempoIncrementEnabledChanged?.Invoke(this, EventArgs.Empty);
                // Enabling can start the ramp at once if a loop is already playing.
                UpdateIsTempoIncrementing();
            }
        }

        public Domain.Tempo TempoIncrement
        {
            get => Domain.Tempo.FromFactor(Track.TempoIncrement);
            set
            {
                if (Track.TempoIncrement == value.Factor)
                {
                    return;
                }

                Track.TempoIncrement = value.Factor;
                // A new increment applies at the next step without restarting the countdown.
                TempoIncrementPercentageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TempoIncrementLoopCount
        {
            get => Track.TempoIncrementLoopCount;
            set
            {
                if (Track.TempoIncrementLoopCount == value)
                {
                    return;
                }

                Track.TempoIncrementLoopCount = value;
                // A new count takes effect when the countdown is next reset.
                TempoIncrementLoopCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TempoRemainingIncrementLoopCount
        {
            get => _tempoRemainingIncrementLoopCount;
            private set
            {
                if (_tempoRemainingIncrementLoopCount == value)
                {
                    return;
                }

                _tempoRemainingIncrementLoopCount = value;
                TempoRemainingIncrementLoopCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsTempoIncrementing
        {
            get => _isTempoIncrementing;
            private set
            {
                if (_isTempoIncrementing == value)
                {
                    return;
                }

                _isTempoIncrementing = value;
                IsTempoIncrementingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The countdown starts afresh each time incrementing starts.
        /// </summary>
        private void UpdateIsTempoIncrementing()
        {
            // All three must hold: enabled, playing, and a loop on the attached audio system; no
            // audio system means no loop.
            var isTempoIncrementing = TempoIncrementEnabled && PlayState == PlayState.Playing && _audioSystem?.Loop != null;
            if (isTempoIncrementing && !IsTempoIncrementing)
            {
                // Only on the rising edge, so evaluations while already ramping keep the
                // countdown.
                TempoRemainingIncrementLoopCount = TempoIncrementLoopCount;
            }

            IsTempoIncrementing = isTempoIncrementing;
        }

        /// <summary>
        /// The raised tempo stays within MinTempoPercentage..MaxTempoPercentage.
        /// </summary>
        private void HandleAudioSystemLoopRestarted(object sender, EventArgs e)
        {
            if (!IsTempoIncrementing)
            {
                return;
            }

            // Example: a loop count of 3 steps the tempo on every third restart, counting 3 to 2
            // to 1 to 0; a count of 0 or less steps on each restart.
            TempoRemainingIncrementLoopCount--;
            if (TempoRemainingIncrementLoopCount > 0)
            {
                return;
            }

            var percentage = Constrain.InRange(Tempo.Add(TempoIncrement).Percentage,
                ApplicationSettings.MinTempoPercentage, ApplicationSettings.MaxTempoPercentage);
            // Going through the Tempo setter stores the factor, updates the audio system and
            // raises TempoChanged.
            Tempo = Domain.Tempo.FromPercentage(percentage);
            TempoRemainingIncrementLoopCount = TempoIncrementLoopCount;
        }

        // Capture and export.

        public void StartCapture(string outputFilePath) => _audioSystem?.StartCapture(outputFilePath);

        /// <summary>
        /// Capture calls do nothing while no audio system is attached.
        /// </summary>
        public void EndCapture() => _audioSystem?.EndCapture();

        /// <summary>
        /// Asks for the export settings, then exports the track, or the selection when that option
        /// was chosen, showing progress until the export completes or is cancelled.
        /// </summary>
        public void Export()
        {
            // The system and selection are taken now, so the callback exports what was current
            // when Export was called.
            var audioSystem = _audioSystem;
            var timeSelection = TimeSelection;
            if (audioSystem == null)
            {
                return;
            }

            // Whether a selection exists is passed along with the file path.
            _exportSettingsService.GetExportSettings(FilePath, timeSelection.HasValue, response =>
            {
                var exportArguments = response.ExportArguments;
                // A response without export arguments ends here with nothing exported.
                if (exportArguments == null)
                {
                    return;
                }

                // Example: the selection option with a selection of 5..9 exports 5..9; any other
                // option passes null.
                var timeRange = exportArguments.TimeRangeOption == TimeRangeOption.Selection ? timeSelection : null;
                // Progress values go to the notification service; Progress<T> posts them through
                // the synchronization context captured when it is made.
                audioSystem.StartExport(exportArguments, timeRange,
                    new Progress<float>(progress => _exportingNotificationService.Progress = progress));
            });
        }

        private void HandleAudioSystemExportStarted(object sender, EventArgs<ExportArguments> e)
        {
            // Cancel is wired only between export start and completion, so a cancel outside an
            // export reaches nothing here.
            _exportingNotificationService.ExportCancelled += HandleExportCancelled;
            _exportingNotificationService.ShowExporting(e.Value);
        }

        private void HandleAudioSystemExportComplete(object sender, EventArgs e)
        {
            _exportingNotificationService.ExportCancelled -= HandleExportCancelled;
            _exportingNotificationService.HideExporting();
        }

        private void HandleExportCancelled(object sender, EventArgs e)
        {
            // Cancels on the audio system attached at the time of the cancel.
            _audioSystem?.CancelExport();
        }
    }
}
