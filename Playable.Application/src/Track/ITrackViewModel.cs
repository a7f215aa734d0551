/*
 * Describes one track as the UI sees it. It owns child view models for heading, transport info,
 * tempo, pitch, volume, loading, waves, view range and time points. It also exposes file facts,
 * play positions, selection, view range, EQ, tempo stepping, pitch, gain and pan. Playback,
 * capture, export, time point navigation and view movement are plain calls, and ProcessFileAsync
 * is the only asynchronous one. The track can be activated and deactivated, and raises an event
 * for each.
 */
using Playable.Application.Activation;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Application.Files;
using Playable.Application.Pitch;
using Playable.Application.Tempo;
using Playable.Application.TransportInfo;
using Playable.Application.TrackHeading;
using Playable.Application.TrackLoad;
using Playable.Application.TimePoints;
using Playable.Application.Volume;
using Playable.Application.WaveViewRange;
using Playable.Application.Waves;
using Playable.Common;
using Playable.Domain;

namespace Playable.Application.Track
{
    public interface ITrackViewModel : IActivatable, IDeactivatable
    {
        event EventHandler Activated;

        event EventHandler Deactivated;

        event EventHandler FileLoadStarted;

        event EventHandler FileLoadAttemptComplete;

        event EventHandler ReloadRequested;

        event EventHandler<EventArgs<bool>> IsLoadedChanged;

        event EventHandler<TimePositionChangedEventArgs> PlayPositionChanged;

        event EventHandler<IsAtHomePositionChangedEventArgs> IsAtHomePositionChanged;

        event EventHandler<IsAtEndPositionChangedEventArgs> IsAtEndPositionChanged;

        event EventHandler<TimePositionChangedEventArgs> PlayStartPositionChanged;

        event EventHandler<PlayStateChangedEventArgs> PlayStateChanged;

        /// <summary>
        /// The payload is a nullable DoubleRange, matching TimeSelection, so a null payload is
        /// possible alongside a range.
        /// </summary>
        event EventHandler<EventArgs<DoubleRange?>> TimeSelectionChanged;

        event EventHandler<EventArgs<DoubleRange>> ViewTimeRangeChanged;

        event EventHandler EqIsActiveChanged;

        event EventHandler TempoChanged;

        event EventHandler TempoIncrementEnabledChanged;

        event EventHandler TempoIncrementPercentageChanged;

        event EventHandler TempoIncrementLoopCountChanged;

        event EventHandler TempoRemainingIncrementLoopCountChanged;

        event EventHandler IsTempoIncrementingChanged;

        /// <summary>
        /// The payload is a nullable long, matching FileSize, so the event can carry null.
        /// </summary>
        event EventHandler<EventArgs<long?>> FileSizeChanged;

        event EventHandler<EventArgs<IWavesViewModel>> WavesViewModelChanged;

        event EventHandler<EventArgs<double>> TimeLengthChanged;

        event EventHandler<EventArgs<int>> ChannelCountChanged;

        ITrackHeadingViewModel TrackHeadingViewModel { get; }

        ITransportInfoViewModel TransportInfoViewModel { get; }

        ITempoViewModel TempoViewModel { get; }

        IPitchViewModel PitchViewModel { get; }

        IVolumeViewModel VolumeViewModel { get; }

        ITrackLoadViewModel TrackLoadViewModel { get; }

        IWavesViewModel WavesViewModel { get; }

        IWaveViewRangeViewModel WaveViewRangeViewModel { get; }

        ITimePointsViewModel TimePointsViewModel { get; }

        string Filename { get; }

        string FilePath { get; }

        string Name { get; }

        Domain.Track Track { get; }

        ICollection<Domain.TimePoint> TimePoints { get; }

        long? FileSize { get; }

        double PlayPosition { get; set; }

        /// <summary>
        /// Settable separately from PlayPosition; ResetPlayToPlayStart is the call that relates the
        /// two positions.
        /// </summary>
        double PlayStartPosition { get; set; }

        double TimeLength { get; }

        int ChannelCount { get; }

        /// <summary>
        /// Unlike TimeSelection, this range is not nullable, and its change event carries a
        /// DoubleRange.
        /// </summary>
        DoubleRange ViewTimeRange { get; set; }

        bool IsPlayPositionSelecting { get; }

        PlayState PlayState { get; }

        /// <summary>
        /// Nullable, and of the same type as the TimeSelectionChanged payload; ClearSelection is
        /// the dedicated call for removing it.
        /// </summary>
        DoubleRange? TimeSelection { get; set; }

        IFrameWindowProvider FrameWindowProvider { get; }

        bool IsLoaded { get; }

        // Audio.

        bool EqIsActive { get; set; }

        /// <summary>
        /// An array with no setter, so callers can read it but cannot replace it through this
        /// interface.
        /// </summary>
        EqBand[] EqBands { get; }

        bool TempoIncrementEnabled { get; set; }

        Domain.Tempo TempoIncrement { get; set; }

        int TempoIncrementLoopCount { get; set; }

        int TempoRemainingIncrementLoopCount { get; }

        /// <summary>
        /// Read-only; IsTempoIncrementingChanged is its change event.
        /// </summary>
        bool IsTempoIncrementing { get; }

        decimal Pitch { get; set; }

        decimal Gain { get; set; }

        decimal Pan { get; set; }

        Domain.Tempo Tempo { get; set; }

        // Operations.

        void Play();

        void Pause();

        void Stop();

        /// <summary>
        /// Takes the path of the output file; EndCapture is the matching call that finishes the
        /// capture.
        /// </summary>
        void StartCapture(string outputFilePath);

        void EndCapture();

        void Export();

        // Time Points.

        void ToNextPoint();

        void ToPreviousPoint();

        void SelectionEndToNextPoint();

        void SelectionEndToPreviousPoint();

        void SelectionStartToNextPoint();

        void SelectionStartToPreviousPoint();

        /// <summary>
        /// Returns a domain time point built for the given position, a double on the same scale as
        /// PlayPosition.
        /// </summary>
        Domain.TimePoint CreateTimePoint(double position);

        // View.

        void StopPlaySelecting();

        void StartPlaySelecting();

        void ClearSelection();

        void JumpToPosition(double position);

        /// <summary>
        /// Returns a Task of FileProcessingResult and takes a cancellation token. This is the same
        /// shape as IWavesViewModel.ProcessFileAsync and
        /// ISampleAggregateUpdater.UpdateSampleAggregates.
        /// </summary>
        Task<FileProcessingResult> ProcessFileAsync(CancellationToken cancellationToken);

        void ResetPlayToPlayStart();

        void SlideViewTo(double position);

        void PlaceViewAfter(double position);

        void ReloadTrackFile();
    }
}
