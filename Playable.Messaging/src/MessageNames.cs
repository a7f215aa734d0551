/*
 * Central list of message names used with IMessageService, grouped mostly by name prefix: window,
 * workspace, project, transport, time points and track. Each constant is set with nameof, so its
 * value is exactly its own identifier text; identifiers in one class are unique, so every value
 * here is distinct. Subscriptions and suppressions match the whole string exactly, so code that
 * writes a literal instead of these constants must use the same spelling and case.
 */
namespace Playable.Messaging
{
    /// <summary>
    /// As const fields, these values are copied into each calling assembly at compile time, so
    /// renaming a constant reaches other assemblies only after they are rebuilt; until then the two
    /// sides use different strings and stop matching.
    /// </summary>
    public static class MessageNames
    {
        /// <summary>
        /// WorkspaceRandomizeColors is the one name MessageService.Send treats specially: sending
        /// it without arguments writes an information log entry before the suppression check, so
        /// the entry appears even while the message is suppressed.
        /// </summary>
        public const string WindowAppearanceChanged = nameof(WindowAppearanceChanged);
        public const string WorkspaceRandomizeColors = nameof(WorkspaceRandomizeColors);
        public const string WorkspaceShowShortcuts = nameof(WorkspaceShowShortcuts);
        public const string WorkspaceShowConsole = nameof(WorkspaceShowConsole);

        /// <summary>
        /// Nothing here ties a name to an argument type, so sender and receivers must agree on
        /// whether Send or Send&lt;TArguments&gt; is used, and on the type, or the message quietly
        /// reaches nobody.
        /// </summary>
        public const string ProjectNew = nameof(ProjectNew);
        public const string ProjectOpen = nameof(ProjectOpen);
        public const string ProjectOpenFile = nameof(ProjectOpenFile);
        public const string ProjectSave = nameof(ProjectSave);
        public const string ProjectSaveAs = nameof(ProjectSaveAs);
        public const string ProjectAddTracks = nameof(ProjectAddTracks);
        public const string ProjectItemDelete = nameof(ProjectItemDelete);

        /// <summary>
        /// These names carry no record of whether the event happened; a receiver that subscribes
        /// after a send misses it, since MessagingCenter does not replay earlier messages.
        /// </summary>
        public const string ProjectOpened = nameof(ProjectOpened);
        public const string ProjectChanged = nameof(ProjectChanged);
        public const string ProjectSaved = nameof(ProjectSaved);

        /// <summary>
        /// Adding a name needs no other registration; a message exists as soon as some code
        /// subscribes to or sends the string.
        /// </summary>
        public const string AddFilesToProject = nameof(AddFilesToProject);

        /// <summary>
        /// Suppression keys on the full string, not a prefix, so suppressing TransportPlay leaves
        /// TransportPlayOrPause and TransportReplay deliverable.
        /// </summary>
        public const string TransportPlay = nameof(TransportPlay);
        public const string TransportPause = nameof(TransportPause);
        public const string TransportStop = nameof(TransportStop);
        public const string TransportReplay = nameof(TransportReplay);
        public const string TransportSetPlayStartAndPlay = nameof(TransportSetPlayStartAndPlay);

        public const string TransportReplayOrPause = nameof(TransportReplayOrPause);
        public const string TransportPlayOrPause = nameof(TransportPlayOrPause);
        public const string TransportForward = nameof(TransportForward);
        public const string TransportBack = nameof(TransportBack);
        public const string TransportMoveToStart = nameof(TransportMoveToStart);
        public const string TransportMoveToEnd = nameof(TransportMoveToEnd);
        public const string TransportSelectToStart = nameof(TransportSelectToStart);
        public const string TransportSelectToEnd = nameof(TransportSelectToEnd);
        public const string TransportDeleteSelectedMarkers = nameof(TransportDeleteSelectedMarkers);
        public const string TransportNextPoint = nameof(TransportNextPoint);
        public const string TransportPreviousPoint = nameof(TransportPreviousPoint);
        public const string TransportSelectionEndForward = nameof(TransportSelectionEndForward);
        public const string TransportSelectionEndBack = nameof(TransportSelectionEndBack);
        public const string TransportSelectionStartForward = nameof(TransportSelectionStartForward);
        public const string TransportSelectionStartBack = nameof(TransportSelectionStartBack);
        public const string TransportSelectionEndToNextPoint = nameof(TransportSelectionEndToNextPoint);
        public const string TransportSelectionEndToPreviousPoint = nameof(TransportSelectionEndToPreviousPoint);
        public const string TransportSelectionStartToNextPoint = nameof(TransportSelectionStartToNextPoint);
        public const string TransportSelectionStartToPreviousPoint = nameof(TransportSelectionStartToPreviousPoint);
        public const string TransportReset = nameof(TransportReset);
        public const string TransportMarkPlayStart = nameof(TransportMarkPlayStart);
        public const string TransportMarkSelectionStart = nameof(TransportMarkSelectionStart);
        public const string TransportMarkSelectionEnd = nameof(TransportMarkSelectionEnd);
        public const string TransportMarkSelection = nameof(TransportMarkSelection);
        public const string TransportUnwind = nameof(TransportUnwind);
        public const string TransportStartSelecting = nameof(TransportStartSelecting);
        public const string TransportStopSelecting = nameof(TransportStopSelecting);
        public const string TransportTogglePlayPositionSelecting = nameof(TransportTogglePlayPositionSelecting);
        public const string TransportCommandWillExecute = nameof(TransportCommandWillExecute);
        public const string TransportIsAtHomePositionChanged = nameof(TransportIsAtHomePositionChanged);
        public const string TransportIsAtEndPositionChanged = nameof(TransportIsAtEndPositionChanged);
        public const string TransportIsPlayPositionSelectingChanged = nameof(TransportIsPlayPositionSelectingChanged);
        public const string TransportViewReleased = nameof(TransportViewReleased);
        public const string TransportZoomToAll = nameof(TransportZoomToAll);
        public const string TransportZoomToSelection = nameof(TransportZoomToSelection);
        public const string TransportSlideRight = nameof(TransportSlideRight);
        public const string TransportSlideLeft = nameof(TransportSlideLeft);
        public const string TransportZoomInToTarget = nameof(TransportZoomInToTarget);
        public const string TransportZoomOutFromTarget = nameof(TransportZoomOutFromTarget);

        public const string TimePointsSelectNext = nameof(TimePointsSelectNext);
        public const string TimePointsSelectPrevious = nameof(TimePointsSelectPrevious);

        public const string TrackTempoChanged = nameof(TrackTempoChanged);
        public const string TrackPitchActivated = nameof(TrackPitchActivated);
        public const string TrackPitchChanged = nameof(TrackPitchChanged);
        public const string TrackSelectionExistsChanged = nameof(TrackSelectionExistsChanged);
        public const string TrackViewTimeRangeChanged = nameof(TrackViewTimeRangeChanged);
        public const string TrackSelectTrack = nameof(TrackSelectTrack);
        public const string TrackShowSelectedTrackInFinder = nameof(TrackShowSelectedTrackInFinder);
        public const string TrackShowTrackInFinder = nameof(TrackShowTrackInFinder);
        public const string TrackSelectPreviousTrack = nameof(TrackSelectPreviousTrack);
        public const string TrackSelectNextTrack = nameof(TrackSelectNextTrack);
        public const string TrackTempoActivated = nameof(TrackTempoActivated);
        public const string TrackToggleTempoRamp = nameof(TrackToggleTempoRamp);
        /// <summary>
        /// The tempo names run from 100 down to 10 in steps of ten, but the percentage exists only
        /// as text inside each string, never as a numeric value, so a receiver needs a separate
        /// subscription for each of the ten names and a sender must pick the exact constant.
        /// </summary>
        public const string TrackTempo100Percent = nameof(TrackTempo100Percent);
        public const string TrackTempo90Percent = nameof(TrackTempo90Percent);
        public const string TrackTempo80Percent = nameof(TrackTempo80Percent);
        public const string TrackTempo70Percent = nameof(TrackTempo70Percent);
        public const string TrackTempo60Percent = nameof(TrackTempo60Percent);
        public const string TrackTempo50Percent = nameof(TrackTempo50Percent);
        public const string TrackTempo40Percent = nameof(TrackTempo40Percent);
        public const string TrackTempo30Percent = nameof(TrackTempo30Percent);
        public const string TrackTempo20Percent = nameof(TrackTempo20Percent);
        public const string TrackTempo10Percent = nameof(TrackTempo10Percent);
    }
}
