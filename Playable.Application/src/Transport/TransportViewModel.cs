/*
 * Turns transport messages from the message service into operations on the attached track view
 * model. These cover playback, stepping the play position, shaping the time selection, placing and
 * deleting markers, zooming and sliding the visible time range, and hit and drag gestures on the
 * view. Positions, selection and view range are all read and written through the forwarding
 * properties at the end. The class itself keeps only the last command, the drag anchor, the
 * element width and flags mirrored from track events. Handlers run only while a loaded track is
 * attached. Assigning TrackViewModel moves the event subscriptions to the new track and re-derives
 * the mirrored flags. Pixel distances become track time through ElementWidth and the current view
 * range, so ElementWidth needs a real width before stepping, snapping or dragging.
 */
using Playable.Application.Audio;
using Playable.Application.Commands;
using Playable.Application.DataStructures;
using Playable.Application.Events;
using Playable.Application.Messages;
using Playable.Application.Settings;
using Playable.Application.TimePoint;
using Playable.Application.TimePoints;
using Playable.Application.Track;
using Playable.Common;
using Playable.Domain;
using Playable.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Playable.Application.Transport
{
    internal class TransportViewModel : ITransportViewModel
    {
        /// <summary>
        /// Records which command ran last in _lastAction. PrepareToPlay is the only reader, and it
        /// checks only for the two play-position steps.
        /// </summary>
        private enum TransportAction
        {
            None,
            Play,
            Pause,
            Stop,
            Replay,
            SetPlayStartAndPlay,
            IncrementPlayPosition,
            DecrementPlayPosition,
            NextPoint,
            PreviousPoint,
            MoveSelectionEndToNextPoint,
            MoveSelectionEndToPreviousPoint,
            MoveSelectionStartToNextPoint,
            MoveSelectionStartToPreviousPoint,
            IncrementSelectionEnd,
            DecrementSelectionEnd,
            IncrementSelectionStart,
            DecrementSelectionStart,
            MoveToStart,
            MoveToEnd,
            SelectToStart,
            SelectToEnd,
            DeleteSelectedMarkers,
            Reset,
            Mark,
            MarkPlayStart,
            MarkSelectionStart,
            MarkSelectionEnd,
            MarkSelection,
            Unwind,
            SlideLeft,
            SlideRight,
            StartSelecting,
            StopSelecting,
            ViewHit,
            ViewDragged,
            ZoomIn,
            ZoomOut,
            ZoomToSelection,
        }

        /// <summary>
        /// Shortest view range that ZoomIn and ZoomToSelection may produce, measured in the same
        /// time units as the track length.
        /// </summary>
        private const double _minimumViewTimeRangeDuration = ApplicationSettings.MinimumViewTimeRangeDuration;
        /// <summary>
        /// Each slide moves the view by this fraction of its visible length, 5% per step, so a view
        /// 20 units long shifts by 1.
        /// </summary>
        private const double _slideIncrementFactor = 0.05;
        /// <summary>
        /// On-screen distance, in the same pixel units as ElementWidth, within which GetSnappedTime
        /// pulls a position onto the nearest time point. The comparison is strict.
        /// </summary>
        private const double _snapPixelLength = ApplicationSettings.SnapViewDistance;

        private readonly IMessageService _messageService;
        private readonly ITransportIncrementProvider _transportIncrementProvider;

        /// <summary>
        /// Mirrors of track state, updated from track events and the TrackViewModel setter. Their
        /// setters broadcast only on change, so with the initial true no home message goes out
        /// until the value first turns false.
        /// </summary>
        private bool _isAtHomePosition = true;
        /// <summary>
        /// Pixel width of the view element, set from outside. Every pixel-to-time conversion
        /// divides by it.
        /// </summary>
        private double _elementWidth;
        private PlayState _playState;
        /// <summary>
        /// Snapped track-time position of the last view hit, used as the fixed end of a drag
        /// selection. It is null when no hit is in progress, and then ViewDragged ignores drags.
        /// </summary>
        private double? _lastHitTimePositionInTrack;
        private TransportAction _lastAction;
        private bool _isAtEndPosition;
        private bool _hasSelection;

        private ITrackViewModel _trackViewModel;

        public event EventHandler<EventArgs<PlayState>> PlayStateChanged;

        /// <summary>
        /// Subscriptions are made at once, but every handler returns early until a loaded track is
        /// assigned.
        /// </summary>
        public TransportViewModel(IMessageService messageService, ITransportIncrementProvider transportIncrementProvider)
        {
            _messageService = messageService;
            _transportIncrementProvider = transportIncrementProvider;

            CreateMessageSubscriptions();
        }

        /// <summary>
        /// Focusing subscriptions announce TransportCommandWillExecute before acting; guarded ones
        /// (release, zoom and slide) skip the announcement. Both kinds drop the message while no
        /// loaded track is attached.
        /// </summary>
        private void CreateMessageSubscriptions()
        {
            SubscribeToFocusingMessage("TransportPlay", HandleTransportPlayMessage);
            SubscribeToFocusingMessage("TransportPause", HandleTransportPauseMessage);
            SubscribeToFocusingMessage("TransportStop", HandleTransportStopMessage);
            SubscribeToFocusingMessage("TransportReplay", HandleTransportReplayMessage);
            SubscribeToFocusingMessage("TransportSetPlayStartAndPlay", HandleTransportSetPlayStartAndPlayMessage);
            SubscribeToFocusingMessage("TransportReplayOrPause", HandleTransportReplayOrPauseMessage);
            SubscribeToFocusingMessage("TransportPlayOrPause", HandleTransportPlayOrPauseMessage);
            SubscribeToFocusingMessage("TransportForward", HandleTransportForwardMessage);
            SubscribeToFocusingMessage("TransportBack", HandleTransportBackMessage);
            SubscribeToFocusingMessage("TransportMoveToStart", HandleTransportMoveToStartMessage);
            SubscribeToFocusingMessage("TransportMoveToEnd", HandleTransportMoveToEndMessage);
            SubscribeToFocusingMessage("TransportSelectToStart", HandleTransportSelectToStartMessage);
            SubscribeToFocusingMessage("TransportSelectToEnd", HandleTransportSelectToEndMessage);
            SubscribeToFocusingMessage("TransportDeleteSelectedMarkers", HandleTransportDeleteSelectedMarkers);
            SubscribeToFocusingMessage("TransportReset", HandleTransportResetMessage);
            SubscribeToFocusingMessage("TransportNextPoint", HandleTransportNextPointMessage);
            SubscribeToFocusingMessage("TransportPreviousPoint", HandleTransportPreviousPointMessage);
            SubscribeToFocusingMessage("TransportSelectionEndForward", HandleTransportSelectionEndForwardMessage);
            SubscribeToFocusingMessage("TransportSelectionEndBack", HandleTransportSelectionEndBackMessage);
            SubscribeToFocusingMessage("TransportSelectionStartForward", HandleTransportSelectionStartForwardMessage);
            SubscribeToFocusingMessage("TransportSelectionStartBack", HandleTransportSelectionStartBackMessage);
            SubscribeToFocusingMessage("TransportSelectionEndToNextPoint", HandleTransportSelectionEndToNextPointMessage);
            SubscribeToFocusingMessage("TransportSelectionEndToPreviousPoint", HandleTransportSelectionEndToPreviousPointMessage);
            SubscribeToFocusingMessage("TransportSelectionStartToNextPoint", HandleTransportSelectionStartToNextPointMessage);
            SubscribeToFocusingMessage("TransportSelectionStartToPreviousPoint", HandleTransportSelectionStartToPreviousPointMessage);
            SubscribeToFocusingMessage("TransportMark", HandleTransportMarkMessage);
            SubscribeToFocusingMessage("TransportMarkPlayStart", HandleTransportMarkPlayStartMessage);
            SubscribeToFocusingMessage("TransportMarkSelectionStart", HandleTransportMarkSelectionStartMessage);
            SubscribeToFocusingMessage("TransportMarkSelectionEnd", HandleTransportMarkSelectionEndMessage);
            SubscribeToFocusingMessage("TransportMarkSelection", HandleTransportMarkSelectionMessage);
            SubscribeToFocusingMessage("TransportUnwind", HandleTransportUnwindMessage);
            SubscribeToFocusingMessage("TransportStartSelecting", HandleStartSelectingMessage);
            SubscribeToFocusingMessage("TransportStopSelecting", HandleTransportStopSelectingMessage);
            SubscribeToFocusingMessage("TransportTogglePlayPositionSelecting", HandleTransportStartOrStopSelectingMessage);
            // Hit and drag payloads carry positions in view element pixels, which ViewHit and
            // ViewDragged convert using ElementWidth.
            SubscribeToFocusingMessage<TransportViewHitMessageArgs>(TransportViewHitMessage.Name, HandleTransportViewHitMessage);
            SubscribeToFocusingMessage<TransportViewDraggedMessageArgs>(TransportViewDraggedMessage.Name, HandleTransportViewDraggedMessage);
            SubscribeToGuardedMessage<double>("TransportViewReleased", HandleTransportViewReleasedMessage);
            SubscribeToGuardedMessage<double>("TransportZoomInToTarget", HandleTransportZoomInToTarget);
            SubscribeToGuardedMessage<double>("TransportZoomOutFromTarget", HandleTransportZoomOutFromTarget);
            SubscribeToGuardedMessage("TransportZoomToAll", HandleTransportZoomToAll);
            SubscribeToGuardedMessage("TransportZoomToSelection", HandleTransportZoomToSelection);
            SubscribeToGuardedMessage("TransportSlideRight", HandleTransportSlideRight);
            SubscribeToGuardedMessage("TransportSlideLeft", HandleTransportSlideLeft);
        }

        /// <summary>
        /// IsLoaded is false when no track is attached, so wrapped actions can use the forwarding
        /// properties without null checks. The notification goes out before the action, so
        /// listeners hear of the command before any state changes.
        /// </summary>
        private void SubscribeToFocusingMessage(string message, Action action)
        {
            _messageService.Subscribe(this, message, () =>
            {
                if (!IsLoaded)
                {
                    return;
                }

                NotifyTransportCommandWillExecute();
                action();
            });
        }

        /// <summary>
        /// Generic form for messages with a payload. The value is passed through unchanged after
        /// the same load check and notification.
        /// </summary>
        private void SubscribeToFocusingMessage<T>(string message, Action<T> action)
        {
            _messageService.Subscribe<T>(this, message, (value) =>
            {
                if (!IsLoaded)
                {
                    return;
                }

                NotifyTransportCommandWillExecute();
                action(value);
            });
        }

        /// <summary>
        /// Same load check as the focusing form, but without the TransportCommandWillExecute
        /// notification.
        /// </summary>
        private void SubscribeToGuardedMessage(string message, Action action)
        {
            _messageService.Subscribe(this, message, () =>
            {
                if (!IsLoaded)
                {
                    return;
                }

                action();
            });
        }

        private void SubscribeToGuardedMessage<T>(string message, Action<T> action)
        {
            _messageService.Subscribe<T>(this, message, (value) =>
            {
                if (!IsLoaded)
                {
                    return;
                }

                action(value);
            });
        }

        private void SubscribeToMessageWithPossibleInvalidTrackViewModel(string message, Action action)
        {
            _messageService.Subscribe(this, message, () =>
            {
                if (TrackViewModel == null)
                {
                    return;
                }

                action();
            });
        }

        private void HandleTransportPlayMessage()
        {
            Play();
            _lastAction = TransportAction.Play;
        }

        private void HandleTransportPauseMessage()
        {
            Pause();
            _lastAction = TransportAction.Pause;
        }

        private void HandleTransportStopMessage()
        {
            Stop();
            _lastAction = TransportAction.Stop;
        }

        private void HandleTransportReplayMessage()
        {
            StopSelectInPlay();
            Replay();
            _lastAction = TransportAction.Replay;
        }

        private void HandleTransportSetPlayStartAndPlayMessage()
        {
            SetPlayStartAndPlay();
            _lastAction = TransportAction.SetPlayStartAndPlay;
        }

        /// <summary>
        /// Toggle. While playing it stops selecting and pauses; otherwise it restarts from play
        /// start. PlayOrPause below differs only in resuming from the current position.
        /// </summary>
        private void HandleTransportReplayOrPauseMessage()
        {
            if (IsPlaying)
            {
                StopSelectInPlay();
                Pause();
                _lastAction = TransportAction.Pause;
                return;
            }

            Replay();
            _lastAction = TransportAction.Replay;
        }

        private void HandleTransportPlayOrPauseMessage()
        {
            if (IsPlaying)
            {
                StopSelectInPlay();
                Pause();
                _lastAction = TransportAction.Pause;
                return;
            }

            Play();
            _lastAction = TransportAction.Play;
        }

        private void HandleTransportForwardMessage()
        {
            StopSelectInPlay();
            IncrementPlayPosition();
            _lastAction = TransportAction.IncrementPlayPosition;
        }

        private void HandleTransportBackMessage()
        {
            StopSelectInPlay();
            DecrementPlayPosition();
            _lastAction = TransportAction.DecrementPlayPosition;
        }

        /// <summary>
        /// Both positions go to zero and the selection is cleared in one step, whereas Stop takes
        /// two calls to reach zero.
        /// </summary>
        private void HandleTransportMoveToStartMessage()
        {
            StopSelectInPlay();
            PlayPosition = 0;
            PlayStartPosition = 0;
            TimeSelection = null;
            _lastAction = TransportAction.MoveToStart;
        }

        private void HandleTransportMoveToEndMessage()
        {
            StopSelectInPlay();
            PlayPosition = TimeLength;
            PlayStartPosition = TimeLength;
            TimeSelection = null;
            _lastAction = TransportAction.MoveToEnd;
        }

        /// <summary>
        /// Selects from the beginning to where the play position was: position 12 gives selection
        /// 0..12 with both positions at 0. At position 0 no selection is made, and any existing
        /// selection is left as it is.
        /// </summary>
        private void HandleTransportSelectToStartMessage()
        {
            StopSelectInPlay();

            var endPosition = PlayPosition;

            PlayPosition = 0;
            PlayStartPosition = 0;

            if (endPosition > 0)
            {
                TimeSelection = new DoubleRange(0, endPosition);
            }

            _lastAction = TransportAction.SelectToStart;
        }

        /// <summary>
        /// Mirror of SelectToStart. From position 30 in a track 90 long, the selection becomes
        /// 30..90 and both positions move to 90. At the very end, the selection is left untouched.
        /// </summary>
        private void HandleTransportSelectToEndMessage()
        {
            StopSelectInPlay();

            var startPosition = PlayPosition;

            PlayPosition = TimeLength;
            PlayStartPosition = TimeLength;

            if (startPosition < TimeLength)
            {
                TimeSelection = new DoubleRange(startPosition, TimeLength);
            }

            _lastAction = TransportAction.SelectToEnd;
        }

        /// <summary>
        /// With a selection, every marker inside it is removed, bounds included. Without one, only
        /// markers exactly at the play position are removed.
        /// </summary>
        private void HandleTransportDeleteSelectedMarkers()
        {
            if (TimeSelection.HasValue)
            {
                DeleteMarkersWithinTimeSelection(TimeSelection.Value);
            }
            else
            {
                DeleteMarkerAt(PlayPosition);
            }

            _lastAction = TransportAction.DeleteSelectedMarkers;
        }

        private void DeleteMarkersWithinTimeSelection(DoubleRange timeSelection)
        {
            var deletableTimePointViewModels = TimePointsViewModel.TimePointViewModels.Where(
                x => x.Position >= timeSelection.Start && x.Position <= timeSelection.End);

            DeleteTimePointViewModels(deletableTimePointViewModels);
        }

        /// <summary>
        /// Uses exact double equality, so a marker matches only if the play position holds its very
        /// value, such as after a snapped hit.
        /// </summary>
        private void DeleteMarkerAt(double playPosition)
        {
            var deletableTimePointViewModels = TimePointsViewModel.TimePointViewModels.Where(
                x => x.Position.Equals(playPosition));

            DeleteTimePointViewModels(deletableTimePointViewModels);
        }

        /// <summary>
        /// The lazy query reads the same collection it removes from. ToArray takes a snapshot first
        /// so removals do not change the sequence being enumerated.
        /// </summary>
        private void DeleteTimePointViewModels(IEnumerable<ITimePointViewModel> deletableTimePointViewModels)
        {
            foreach (var timePointViewModel in deletableTimePointViewModels.ToArray())
            {
                TimePointsViewModel.TimePointViewModels.Remove(timePointViewModel);
            }
        }

        private void HandleTransportNextPointMessage()
        {
            StopSelectInPlay();
            MovePlayPositionToNextPoint();
            _lastAction = TransportAction.NextPoint;
        }

        private void HandleTransportPreviousPointMessage()
        {
            StopSelectInPlay();
            MovePlayPositionToPreviousPoint();
            _lastAction = TransportAction.PreviousPoint;
        }

        private void HandleTransportSelectionStartToNextPointMessage()
        {
            MoveSelectionStartToNextPoint();
            _lastAction = TransportAction.MoveSelectionStartToNextPoint;
        }

        private void HandleTransportSelectionStartToPreviousPointMessage()
        {
            MoveSelectionStartToPreviousPoint();
            _lastAction = TransportAction.MoveSelectionStartToPreviousPoint;
        }

        private void HandleTransportSelectionEndToNextPointMessage()
        {
            MoveSelectionEndToNextPoint();
            _lastAction = TransportAction.MoveSelectionEndToNextPoint;
        }

        private void HandleTransportSelectionEndToPreviousPointMessage()
        {
            MoveSelectionEndToPreviousPoint();
            _lastAction = TransportAction.MoveSelectionEndToPreviousPoint;
        }

        private void HandleTransportSelectionStartForwardMessage()
        {
            IncrementSelectionStartPoint();
            _lastAction = TransportAction.IncrementSelectionStart;
        }

        private void HandleTransportSelectionStartBackMessage()
        {
            DecrementSelectionStartPoint();
            _lastAction = TransportAction.DecrementSelectionStart;
        }

        private void HandleTransportSelectionEndForwardMessage()
        {
            IncrementSelectionEndPoint();
            _lastAction = TransportAction.IncrementSelectionEnd;
        }

        private void HandleTransportSelectionEndBackMessage()
        {
            DecrementSelectionEndPoint();
            _lastAction = TransportAction.DecrementSelectionEnd;
        }

        /// <summary>
        /// Always ends at zero with no selection, unlike Stop's staged behaviour. Stop is still
        /// called first so playback is paused.
        /// </summary>
        private void HandleTransportResetMessage()
        {
            Stop();
            PlayPosition = 0;
            PlayStartPosition = 0;
            TimeSelection = null;
            _lastAction = TransportAction.Reset;
        }

        private void HandleTransportMarkMessage()
        {
            Mark();
            _lastAction = TransportAction.Mark;
        }

        private void HandleTransportMarkPlayStartMessage()
        {
            MarkPlayStart();
            _lastAction = TransportAction.MarkPlayStart;
        }

        private void HandleTransportMarkSelectionStartMessage()
        {
            MarkSelectionStart();
            _lastAction = TransportAction.MarkSelectionStart;
        }

        private void HandleTransportMarkSelectionEndMessage()
        {
            MarkSelectionEnd();
            _lastAction = TransportAction.MarkSelectionEnd;
        }

        private void HandleTransportMarkSelectionMessage()
        {
            MarkSelection();
            _lastAction = TransportAction.MarkSelection;
        }

        private void HandleTransportUnwindMessage()
        {
            Unwind();
            _lastAction = TransportAction.Unwind;
        }

        private void HandleStartSelectingMessage()
        {
            StartSelecting();
            _lastAction = TransportAction.StartSelecting;
        }

        private void HandleTransportStopSelectingMessage()
        {
            StopSelectInPlay();
            _lastAction = TransportAction.StopSelecting;
        }

        private void HandleTransportViewHitMessage(TransportViewHitMessageArgs args)
        {
            ViewHit(args.HitPosition);
            _lastAction = TransportAction.ViewHit;
        }

        private void HandleTransportViewDraggedMessage(TransportViewDraggedMessageArgs args)
        {
            ViewDragged(args.DragPosition);
            _lastAction = TransportAction.ViewDragged;
        }

        /// <summary>
        /// A release ends the hit and drag gesture, so a later drag extends nothing until a new hit.
        /// </summary>
        private void HandleTransportViewReleasedMessage(double releasePosition)
        {
            _lastHitTimePositionInTrack = null;
        }

        /// <summary>
        /// Reads IsSelecting from the track to decide whether to stop or start selecting.
        /// </summary>
        private void HandleTransportStartOrStopSelectingMessage()
        {
            if (IsSelecting)
            {
                StopSelectInPlay();
                _lastAction = TransportAction.StopSelecting;
                return;
            }
            
            StartSelecting();
            _lastAction = TransportAction.StartSelecting;
        }

        private void HandleTransportZoomToAll()
        {
            ZoomToAll();
            _lastAction = TransportAction.ZoomOut;
        }

        private void HandleTransportZoomInToTarget(double targetPosition)
        {
            ZoomIn(targetPosition);
            _lastAction = TransportAction.ZoomIn;
        }

        private void HandleTransportZoomOutFromTarget(double targetPosition)
        {
            ZoomOut(targetPosition);
            _lastAction = TransportAction.ZoomOut;
        }

        private void HandleTransportZoomToSelection()
        {
            ZoomToSelection();
            _lastAction = TransportAction.ZoomToSelection;
        }

        private void HandleTransportSlideRight()
        {
            SlideRight();
            _lastAction = TransportAction.SlideRight;
        }

        private void HandleTransportSlideLeft()
        {
            SlideLeft();
            _lastAction = TransportAction.SlideLeft;
        }

        /// <summary>
        /// PrepareToPlay may end selecting and move play start, so it has to run before the track
        /// is told to play.
        /// </summary>
        private void Play()
        {
            PrepareToPlay();
            TrackViewModel?.Play();
        }

        private void Pause()
        {
            TrackViewModel?.Pause();
        }

        private void Replay()
        {
            ResetPlayToPlayStart();
            Play();
        }

        /// <summary>
        /// Acts only when a play-position selection is in progress and the last command stepped the
        /// play position forward or back. Then selecting stops and, if a selection exists, play
        /// start moves to its start. In every other case nothing changes.
        /// </summary>
        private void PrepareToPlay()
        {
            if (IsSelecting)
            {
                if (_lastAction == TransportAction.IncrementPlayPosition ||
                    _lastAction == TransportAction.DecrementPlayPosition)
                {
                    StopSelectInPlay();
                    if (TimeSelection.HasValue)
                    {
                        PlayStartPosition = TimeSelection.Value.Start;
                    }
                }
            }
        }

        /// <summary>
        /// Staged. A first call pauses and returns the play position to play start. A call when
        /// already at play start clears the selection and sends both positions to zero. E.g. start
        /// 10 and position 25: the first Stop gives 10, the second gives 0 with no selection, and
        /// at 0 a Stop only pauses.
        /// </summary>
        private void Stop()
        {
            Pause();

            if (!PlayPosition.Equals(PlayStartPosition))
            {
                PlayPosition = PlayStartPosition;
                return;
            }

            if (!PlayPosition.Equals(0))
            {
                TimeSelection = null;
                PlayPosition = 0;
                PlayStartPosition = 0;
            }
        }

        /// <summary>
        /// Makes the current position the new play start before playing, so a later Stop returns
        /// here.
        /// </summary>
        private void SetPlayStartAndPlay()
        {
            PlayStartPosition = PlayPosition;
            Play();
        }

        private void IncrementPlayPosition()
        {
            MovePlayPositionByIncrement(1);
        }

        private void DecrementPlayPosition()
        {
            MovePlayPositionByIncrement(-1);
        }

        /// <summary>
        /// When playing, selecting is stopped first, so IsSelecting then reads false and the
        /// selection is cleared too. A selection survives the jump only when not playing and
        /// selecting is on.
        /// </summary>
        private void MovePlayPositionToNextPoint()
        {
            if (IsPlaying)
            {
                StopSelectInPlay();
            }

            if (!IsSelecting)
            {
                ClearSelection();
            }

            TrackViewModel.ToNextPoint();
        }

        /// <summary>
        /// Same rules as MovePlayPositionToNextPoint, moving backwards.
        /// </summary>
        private void MovePlayPositionToPreviousPoint()
        {
            if (IsPlaying)
            {
                StopSelectInPlay();
            }

            if (!IsSelecting)
            {
                ClearSelection();
            }

            TrackViewModel.ToPreviousPoint();
        }

        private void IncrementSelectionEndPoint()
        {
            MoveSelectionEndPointByIncrement(1);
        }

        private void DecrementSelectionEndPoint()
        {
            MoveSelectionEndPointByIncrement(-1);
        }

        private void IncrementSelectionStartPoint()
        {
            MoveSelectionStartPointByIncrement(1);
        }

        private void DecrementSelectionStartPoint()
        {
            MoveSelectionStartPointByIncrement(-1);
        }

        /// <summary>
        /// After the track moves the selection end, the view slides to the new end. It slides to
        /// the play position instead when the track leaves no selection.
        /// </summary>
        private void MoveSelectionEndToNextPoint()
        {
            TrackViewModel.SelectionEndToNextPoint();

            if (TimeSelection.HasValue)
            {
                TrackViewModel.SlideViewTo(TimeSelection.Value.End);
                return;
            }

            TrackViewModel.SlideViewTo(PlayPosition);
        }

        /// <summary>
        /// The backward end move brings the end into view with PlaceViewAfter rather than
        /// SlideViewTo. The play position is the fallback when no selection remains.
        /// </summary>
        private void MoveSelectionEndToPreviousPoint()
        {
            TrackViewModel.SelectionEndToPreviousPoint();

            if (TimeSelection.HasValue)
            {
                TrackViewModel.PlaceViewAfter(TimeSelection.Value.End);
                return;
            }

            TrackViewModel.PlaceViewAfter(PlayPosition);
        }

        /// <summary>
        /// The start edge is brought into view with PlaceViewAfter. The play position is the
        /// fallback when no selection remains.
        /// </summary>
        private void MoveSelectionStartToNextPoint()
        {
            TrackViewModel.SelectionStartToNextPoint();

            if (TimeSelection.HasValue)
            {
                TrackViewModel.PlaceViewAfter(TimeSelection.Value.Start);
                return;
            }

            TrackViewModel.PlaceViewAfter(PlayPosition);
        }

        /// <summary>
        /// The start edge is brought into view with SlideViewTo. The play position is the fallback
        /// when no selection remains.
        /// </summary>
        private void MoveSelectionStartToPreviousPoint()
        {
            TrackViewModel.SelectionStartToPreviousPoint();

            if (TimeSelection.HasValue)
            {
                TrackViewModel.SlideViewTo(TimeSelection.Value.Start);
                return;
            }
            
            TrackViewModel.SlideViewTo(PlayPosition);
        }

        /// <summary>
        /// Orders the two ends, so a drag to the left of the hit still gives a forward range: hit
        /// 40 and drag 25 give 25..40.
        /// </summary>
        private DoubleRange CreateTimeSelection(double startPosition, double endPosition)
        {
            var selectionStart = Math.Min(startPosition, endPosition);
            var selectionEnd = Math.Max(startPosition, endPosition);

            return new DoubleRange(selectionStart, selectionEnd);
        }

        private void ClearSelection()
        {
            TrackViewModel.ClearSelection();
        }

        private void StartSelecting()
        {
            TrackViewModel.StartPlaySelecting();
        }

        private void StopSelectInPlay()
        {
            TrackViewModel.StopPlaySelecting();
        }

        /// <summary>
        /// Goes through the track's JumpToPosition rather than the PlayPosition setter.
        /// </summary>
        private void SetPlayPosition(double timePosition)
        {
            TrackViewModel.JumpToPosition(timePosition);
        }

        /// <summary>
        /// Stops selecting, then moves only the end edge by one pixel step converted to time.
        /// AdjustSelection builds a selection from play start when none exists.
        /// </summary>
        private void MoveSelectionEndPointByIncrement(double multiplier)
        {
            StopSelectInPlay();

            var endIncrement = GetNextTimeIncrement(multiplier);

            AdjustSelection(0, endIncrement);
        }

        private void MoveSelectionStartPointByIncrement(double multiplier)
        {
            StopSelectInPlay();

            var startIncrement = GetNextTimeIncrement(multiplier);

            AdjustSelection(startIncrement, 0);
        }

        /// <summary>
        /// Without a selection, both edges begin at play start, so only an outward move creates
        /// one. Play start 10 with end step +0.5 gives 10..10.5, while start step +0.5 gives
        /// 10.5..10 and so no selection. Afterwards the view slides to the edge that moved, and a
        /// start move takes precedence.
        /// </summary>
        private void AdjustSelection(double startIncrement, double endIncrement)
        {
            double? selectionStart;
            double? selectionEnd;

            if (!TimeSelection.HasValue)
            {
                selectionStart = PlayStartPosition + startIncrement;
                selectionEnd = PlayStartPosition + endIncrement;
            }
            else
            {
                selectionStart = TimeSelection.Value.Start + startIncrement;
                selectionEnd = TimeSelection.Value.End + endIncrement;
            }

            // Also catches a shrink past the other edge: 10..11 with an end step of −1.5 gives
            // 10..9.5, so the selection is cleared.
            if (selectionEnd <= selectionStart)
            {
                TimeSelection = null;
                return;
            }

            TimeSelection = new DoubleRange(selectionStart.Value, selectionEnd.Value);

            if (!startIncrement.Equals(0))
            {
                TrackViewModel.SlideViewTo(selectionStart.Value);
                return;
            }

            if (!endIncrement.Equals(0) && selectionEnd.HasValue)
            {
                TrackViewModel.SlideViewTo(selectionEnd.Value);
            }
        }

        /// <summary>
        /// While selecting, play start stays put as the anchor; otherwise it follows the new
        /// position.
        /// </summary>
        private void MovePlayPositionByIncrement(double multiplier)
        {
            var increment = GetNextTimeIncrement(multiplier);
            var newPlayPosition = PlayPosition + increment;
            PlayPosition = newPlayPosition;

            if (!IsSelecting)
            {
                PlayStartPosition = newPlayPosition;
            }
        }

        /// <summary>
        /// Asks the provider for a pixel step in the given direction (+1 or −1 from the callers
        /// here) and converts it to track time at the current zoom.
        /// </summary>
        private double GetNextTimeIncrement(double multiplier)
        {
            var pixelChange = _transportIncrementProvider.GetNextPixelChange(multiplier);
            return GetTimeIncrementFromPixelIncrement(pixelChange);
        }

        private double GetTimeIncrementFromPixelIncrement(double pixelIncrement)
        {
            return GetTimeIncrement(pixelIncrement, ElementWidth, ViewTimeRange.Length);
        }

        /// <summary>
        /// Converts pixels to time at the current zoom: 10 px in a 1000 px element showing 60 time
        /// units is 10 / 1000 × 60 = 0.6. Zooming in shrinks the time per step. A zero element
        /// width divides by zero and gives an infinite or NaN step.
        /// </summary>
        private static double GetTimeIncrement(
            double pixelIncrement, double elementWidth, double timeViewRangeLength)
        {
            return pixelIncrement / elementWidth * timeViewRangeLength;
        }

        /// <summary>
        /// Null when no track is attached.
        /// </summary>
        private ITimePointsViewModel TimePointsViewModel => TrackViewModel?.TimePointsViewModel;

        /// <summary>
        /// Detaches the same handler methods that AddEventHandlers attached, so the old track stops
        /// calling into this object. A null track is skipped.
        /// </summary>
        private void RemoveEventHandlers(ITrackViewModel trackViewModel)
        {
            if (trackViewModel == null)
            {
                return;
            }

            trackViewModel.PlayStateChanged -= HandlePlayStateChanged;
            trackViewModel.IsAtHomePositionChanged -= HandleIsAtHomePositionChanged;
            trackViewModel.IsAtEndPositionChanged -= HandleIsAtEndPositionChanged;
            trackViewModel.TimeSelectionChanged -= HandleTimeSelectionChanged;
        }

        private void AddEventHandlers(ITrackViewModel trackViewModel)
        {
            if (trackViewModel == null)
            {
                return;
            }

            trackViewModel.PlayStateChanged += HandlePlayStateChanged;
            trackViewModel.IsAtHomePositionChanged += HandleIsAtHomePositionChanged;
            trackViewModel.IsAtEndPositionChanged += HandleIsAtEndPositionChanged;
            trackViewModel.TimeSelectionChanged += HandleTimeSelectionChanged;
        }

        /// <summary>
        /// Track events feed the mirrored properties, whose setters pass the change on only when
        /// the value differs.
        /// </summary>
        private void HandlePlayStateChanged(object sender, PlayStateChangedEventArgs e)
        {
            PlayState = e.PlayState;
        }

        private void HandleIsAtHomePositionChanged(object sender, IsAtHomePositionChangedEventArgs e)
        {
            IsAtHomePosition = e.IsAtHomePosition;
        }

        private void HandleIsAtEndPositionChanged(object sender, IsAtEndPositionChangedEventArgs e)
        {
            IsAtEndPosition = e.IsAtEndPosition;
        }

        /// <summary>
        /// The selection carried in the event is not used. UpdateHasSelection rereads TimeSelection
        /// from the track.
        /// </summary>
        private void HandleTimeSelectionChanged(object sender, EventArgs<DoubleRange?> e)
        {
            UpdateHasSelection();
        }

        /// <summary>
        /// Assigning the same instance does nothing. Otherwise handlers move from the old track to
        /// the new one and the mirrored flags are recomputed. The drag anchor is also dropped, so a
        /// drag cannot extend a hit made on the previous track.
        /// </summary>
        public ITrackViewModel TrackViewModel
        {
            private get => _trackViewModel;
            set
            {
                if (_trackViewModel == value)
                {
                    return;
                }

                RemoveEventHandlers(_trackViewModel);

                _trackViewModel = value;

                AddEventHandlers(_trackViewModel);
                // With no track, the zero value is used.
                PlayState = _trackViewModel?.PlayState ?? 0;
                // The && short-circuits, so PlayPosition and TimeLength, which dereference the
                // track, are read only when one is set. With no track, both flags become false.
                IsAtHomePosition = _trackViewModel != null && PlayPosition <= 0;
                IsAtEndPosition = _trackViewModel != null && PlayPosition >= TimeLength;
                UpdateHasSelection();

                _lastHitTimePositionInTrack = null;
            }
        }

        /// <summary>
        /// A zero-length selection does not count, so a selection from 5 to 5 leaves HasSelection
        /// false.
        /// </summary>
        private void UpdateHasSelection()
        {
            HasSelection = _trackViewModel != null && TimeSelection.HasValue && TimeSelection.Value.Length > 0;
        }

        private void OnSurfaceClick(PositionCommandArgs args)
        {
            if (!IsLoaded)
            {
                return;
            }

            TimeSelection = null;

            var playPosition = GetPlayPosition(args);

            PlayPosition = playPosition;
            PlayStartPosition = playPosition;
        }

        private void OnSurfaceRectangleSelection(RectangleSelectionCommandArgs args)
        {
            if (!IsLoaded)
            {
                return;
            }

            var timeSelection = GetTimeSelection(args);

            TimeSelection = timeSelection;

            if (args.Selection.State == SelectionState.Started)
            {
                PlayPosition = timeSelection.Start;
            }
        }

        private double GetPlayPosition(PositionCommandArgs args)
        {
            return args.Point.X / args.ElementWidth * TimeLength;
        }

        private DoubleRange GetTimeSelection(RectangleSelectionCommandArgs args)
        {
            var selection = args.Selection;
            var startProportion = selection.Start.X / args.ElementWidth;
            var endProportion = selection.End.X / args.ElementWidth;
            var selectionStart = startProportion * TimeLength;
            var selectionEnd = endProportion * TimeLength;

            selectionStart = selectionStart < 0 ? 0 : selectionStart > TimeLength ? TimeLength : selectionStart;
            selectionEnd = selectionEnd < 0 ? 0 : selectionEnd > TimeLength ? TimeLength : selectionEnd;

            return new DoubleRange(selectionStart, selectionEnd);
        }

        /// <summary>
        /// Announces through MessageService.Instance that a focusing command is about to run.
        /// </summary>
        private void NotifyTransportCommandWillExecute()
        {
            MessageService.Instance.Send("TransportCommandWillExecute");
        }

        /// <summary>
        /// Public entry outside the message guard, so it needs a track to be attached. A point
        /// already at the same position is not added twice.
        /// </summary>
        public void Mark()
        {
            CreateTimePoint(PlayPosition);
        }

        private void MarkPlayStart()
        {
            CreateTimePoint(PlayStartPosition);
        }

        private void MarkSelectionStart()
        {
            if (!TimeSelection.HasValue)
            {
                return;
            }

            CreateTimePoint(TimeSelection.Value.Start);
        }

        private void MarkSelectionEnd()
        {
            if (!TimeSelection.HasValue)
            {
                return;
            }

            CreateTimePoint(TimeSelection.Value.End);
        }

        /// <summary>
        /// For a zero-length selection, the second call finds the point just made at the same
        /// position and adds nothing.
        /// </summary>
        private void MarkSelection()
        {
            if (!TimeSelection.HasValue)
            {
                return;
            }

            CreateTimePoint(TimeSelection.Value.Start);
            CreateTimePoint(TimeSelection.Value.End);
        }

        /// <summary>
        /// Ignores a position that already has a point, by exact match. Otherwise the domain point
        /// comes from the track, is wrapped in a TimePointViewModel tied to the same track, and is
        /// added to TimePointsViewModel.
        /// </summary>
        private void CreateTimePoint(double position)
        {
            if (AnyTimePointsAtPosition(position))
            {
                return;
            }

            var timePoint = TrackViewModel.CreateTimePoint(position);
            var timePointViewModel = new TimePointViewModel(timePoint, TrackViewModel);

            TimePointsViewModel.Add(timePointViewModel);
        }

        /// <summary>
        /// Checks the track's domain time points, not the view models, using exact double equality.
        /// </summary>
        private bool AnyTimePointsAtPosition(double position)
        {
            return TrackViewModel.TimePoints.Any(x => x.Position.Equals(position));
        }

        /// <summary>
        /// Undoes one layer per call: first a selection, then an offset from play start (pausing
        /// and returning to it), then a nonzero play start (sending both positions to zero). E.g.
        /// position 25, start 10 and no selection: the first call pauses and returns to 10, the
        /// next sends both to 0, and later calls change nothing.
        /// </summary>
        private void Unwind()
        {
            StopSelectInPlay();

            if (TimeSelection.HasValue)
            {
                ClearSelection();
                return;
            }

            if (!PlayPosition.Equals(PlayStartPosition))
            {
                Pause();
                ResetPlayToPlayStart();
                return;
            }

            if (!PlayPosition.Equals(0))
            {
                PlayPosition = 0;
                PlayStartPosition = 0;
            }
        }

        private void ResetPlayToPlayStart()
        {
            TrackViewModel.ResetPlayToPlayStart();
        }

        /// <summary>
        /// Converts the pixel hit to track time and snaps it to a nearby point. It then stores the
        /// result as the drag anchor and jumps the play position there; the selection is not
        /// touched here.
        /// </summary>
        private void ViewHit(double viewPosition)
        {
            var timePositionInTrack = GetTimePositionFromViewPosition(viewPosition);
            var positionWithSnapApplied = GetSnappedTime(timePositionInTrack);
            _lastHitTimePositionInTrack = positionWithSnapApplied;
            SetPlayPosition(positionWithSnapApplied);
        }

        private void ViewDragged(double dragPosition)
        {
            if (!_lastHitTimePositionInTrack.HasValue)
            {
                return;
            }

            // The anchor is kept in time and re-projected through the current view, so if the view
            // slid during the drag the pixel distance reflects where the anchor is drawn now.
            var lastHitViewPosition = GetViewPositionFromTimePosition(_lastHitTimePositionInTrack.Value);
            var viewPositionDifference = Math.Abs(dragPosition - lastHitViewPosition);

            // With no selection yet, a move shorter than MinimumSelectionViewWidth pixels from the
            // hit creates nothing.
            if (!TimeSelection.HasValue && viewPositionDifference < ApplicationSettings.MinimumSelectionViewWidth)
            {
                return;
            }

            // The root is the selection's end when a selection exists, and the hit anchor
            // otherwise.
            var rootPosition = TimeSelection?.End ?? _lastHitTimePositionInTrack;
            var timePositionInTrack = GetTimePositionFromViewPosition(dragPosition);

            // With a selection, a short move that stays inside it, with the root also inside,
            // leaves the selection as it is.
            if (TimeSelection != null && TimeSelection.Value.Contains(rootPosition.Value) &&
                TimeSelection.Value.Contains(timePositionInTrack) && viewPositionDifference < ApplicationSettings.MinimumSelectionViewWidth)
            {
                return;
            }

            // The dragged end is snapped, but the view follows the raw pointer time. Anchor 40 and
            // a drag to 25 that snaps to a point at 24.9 give 24.9..40.
            var positionWithSnapApplied = GetSnappedTime(timePositionInTrack);
            var timeSelection = CreateTimeSelection(_lastHitTimePositionInTrack.Value, positionWithSnapApplied);

            TimeSelection = timeSelection;
            TrackViewModel.SlideViewTo(timePositionInTrack);
        }

        /// <summary>
        /// Public zoom around the target chosen by GetZoomInTargetTime. It is outside the message
        /// guard, so it needs a track to be attached.
        /// </summary>
        public void ZoomIn()
        {
            var targetTime = GetZoomInTargetTime();
            ZoomIn(targetTime);
        }

        /// <summary>
        /// Picks the first selected marker's position, else the selection midpoint (10..14 gives
        /// 12), else the play position.
        /// </summary>
        private double GetZoomInTargetTime()
        {
            var timeSelection = TimeSelection;

            return TimePointsViewModel.TimePointViewModels.FirstOrDefault(x => x.IsSelected)?.Position
                      ?? (timeSelection != null ? timeSelection.Value.Start + timeSelection.Value.Length / 2 : PlayPosition);
        }

        private void ZoomIn(double targetTime)
        {
            ViewTimeRange = DoubleRangeExtensions.ZoomedInRange(ViewTimeRange, targetTime, TimeLength, _minimumViewTimeRangeDuration);
            _lastAction = TransportAction.ZoomIn;
        }

        /// <summary>
        /// Uses the same target choice as ZoomIn, except that the target is kept inside the visible
        /// range.
        /// </summary>
        public void ZoomOut()
        {
            var targetTime = GetZoomOutTargetPosition();
            ZoomOut(targetTime);
            _lastAction = TransportAction.ZoomOut;
        }

        private double GetZoomOutTargetPosition()
        {
            var timeSelection = TimeSelection;

            var targetTime = TimePointsViewModel.TimePointViewModels.FirstOrDefault(x => x.IsSelected)?.Position
                             ?? (timeSelection != null ? timeSelection.Value.Start + timeSelection.Value.Length / 2 : PlayPosition);

            var viewRange = ViewTimeRange;

            // A target outside the view is replaced by the view centre: view 20..40 with play
            // position 70 zooms out around 30.
            if (targetTime < viewRange.Start || targetTime > viewRange.End)
            {
                targetTime = viewRange.Start + viewRange.Length / 2;
            }

            return targetTime;
        }

        private void ZoomOut(double targetTime)
        {
            ViewTimeRange = DoubleRangeExtensions.ZoomedOutRange(ViewTimeRange, targetTime, TimeLength);
        }

        private void ZoomToAll()
        {
            ViewTimeRange = new DoubleRange(0, TimeLength);
        }

        /// <summary>
        /// Shows exactly the selection when it is long enough. A shorter selection is widened to
        /// the minimum duration, centred on it where the track bounds allow.
        /// </summary>
        private void ZoomToSelection()
        {
            if (!TimeSelection.HasValue)
            {
                return;
            }

            var start = TimeSelection.Value.Start;
            var end = TimeSelection.Value.End;

            var timeSelection = new DoubleRange(start, end);

            // With minimum M and selection length L, the start moves left by (M − L) / 2 but not
            // below 0, and the end becomes start + M. If that passes the track end, the window is
            // pinned to the end and the start pulled back to TimeLength − M, not below 0, so a
            // track shorter than M yields 0..TimeLength.
            if (timeSelection.Length < _minimumViewTimeRangeDuration)
            {
                var growthRequired = _minimumViewTimeRangeDuration - timeSelection.Length;
                var newStart = Math.Max(start - growthRequired / 2, 0);
                var newEnd = newStart + _minimumViewTimeRangeDuration;

                if (newEnd > TimeLength)
                {
                    newEnd = TimeLength;
                    newStart = Math.Max(newEnd - _minimumViewTimeRangeDuration, 0);
                }

                timeSelection = new DoubleRange(newStart, newEnd);
            }

            ViewTimeRange = timeSelection;
        }

        /// <summary>
        /// Moves the view later by 5% of its length while keeping the length. At the track end the
        /// view is pinned: view 20..40 in a track 40.5 long becomes 20.5..40.5 instead of 21..41.
        /// </summary>
        private void SlideRight()
        {
            var viewTimeRange = ViewTimeRange;
            var range = viewTimeRange.Length * _slideIncrementFactor;
            var end = viewTimeRange.End + range;
            end = Math.Min(end, TimeLength);
            var start = end - viewTimeRange.Length;
            ViewTimeRange = new DoubleRange(start, end);
        }

        /// <summary>
        /// Mirror of SlideRight at the track start: view 0.5..20.5 becomes 0..20 rather than
        /// −0.5..19.5.
        /// </summary>
        private void SlideLeft()
        {
            var viewTimeRange = ViewTimeRange;
            var range = viewTimeRange.Length * _slideIncrementFactor;
            var start = viewTimeRange.Start - range;
            start = Math.Max(start, 0);
            var end = start + viewTimeRange.Length;
            ViewTimeRange = new DoubleRange(start, end);
        }

        /// <summary>
        /// Both return false when no track is attached.
        /// </summary>
        private bool IsPlaying => TrackViewModel != null && TrackViewModel.PlayState == PlayState.Playing;

        private bool IsSelecting => TrackViewModel != null && TrackViewModel.IsPlayPositionSelecting;

        /// <summary>
        /// Broadcasts TrackSelectionExistsChanged only when the value flips.
        /// </summary>
        private bool HasSelection
        {
            get => _hasSelection;
            set
            {
                if (_hasSelection == value)
                {
                    return;
                }

                _hasSelection = value;
                MessageService.Instance.Send("TrackSelectionExistsChanged", _hasSelection);
            }
        }

        public double ElementWidth
        {
            get => _elementWidth;
            set => _elementWidth = value;
        }

        /// <summary>
        /// Raises PlayStateChanged only on an actual change, so repeated track events with the same
        /// state stay silent.
        /// </summary>
        private PlayState PlayState
        {
            get => _playState;
            set
            {
                if (_playState == value)
                {
                    return;
                }

                _playState = value;
                PlayStateChanged?.Invoke(this, new EventArgs<PlayState>(_playState));
            }
        }

        /// <summary>
        /// Forwarded to listeners as TransportIsAtHomePositionChanged through the injected service.
        /// </summary>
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
                _messageService.Send("TransportIsAtHomePositionChanged", _isAtHomePosition);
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
                _messageService.Send("TransportIsAtEndPositionChanged", _isAtEndPosition);
            }
        }

        /// <summary>
        /// Inverse of GetViewPositionFromTimePosition: with view 30..90 in a 600 px element, pixel
        /// 150 is 30 + 0.25 × 60 = 45.
        /// </summary>
        private double GetTimePositionFromViewPosition(double viewPosition)
        {
            var viewProportion = viewPosition / ElementWidth;
            return ViewTimeRange.Start + viewProportion * ViewTimeRange.Length;
        }

        /// <summary>
        /// Returns the nearest time point's position when it is drawn closer than _snapPixelLength
        /// pixels, and the input otherwise; with no points the input is returned unchanged.
        /// Distance is measured on screen, so the snap reaches further in time when zoomed out. At
        /// 20 px per time unit, a point at 10 and a hit at 10.2 are 4 px apart.
        /// </summary>
        public double GetSnappedTime(double timePosition)
        {
            if (!TrackViewModel.TimePoints.Any())
            {
                return timePosition;
            }

            var timePoint = GetNearestTimePoint(timePosition);
            var timePositionInView = GetViewPositionFromTimePosition(timePosition);
            var timePointPositionInView = GetViewPositionFromTimePosition(timePoint.Position);

            // The negated comparison also sends a NaN distance to the unsnapped position.
            if (!(Math.Abs(timePositionInView - timePointPositionInView) < _snapPixelLength))
            {
                return timePosition;
            }

            return timePoint.Position;
        }

        /// <summary>
        /// Makes two passes: the smallest distance, then the first point at exactly that distance,
        /// so a tie between points on either side goes to whichever comes first. Min throws on an
        /// empty sequence, which GetSnappedTime rules out beforehand.
        /// </summary>
        private Playable.Domain.TimePoint GetNearestTimePoint(double timePosition)
        {
            var minDistance = TrackViewModel.TimePoints.Min(x => Math.Abs(timePosition - x.Position));
            return TrackViewModel.TimePoints.First(x => Math.Abs(timePosition - x.Position).Equals(minDistance));
        }

        /// <summary>
        /// Maps track time to pixels in the current view: 45 in view 30..90 at 600 px is (45 − 30)
        /// / 60 × 600 = 150. Times outside the view give negative or beyond-width pixels.
        /// </summary>
        private double GetViewPositionFromTimePosition(double timePosition)
        {
            return (timePosition - ViewTimeRange.Start) / ViewTimeRange.Length * ElementWidth;
        }

        /// <summary>
        /// False with no track, which lets the message guards keep the forwarding properties below
        /// from being read on null.
        /// </summary>
        private bool IsLoaded => TrackViewModel?.IsLoaded ?? false;

        /// <summary>
        /// These forwarding properties dereference TrackViewModel directly, so callers must have a
        /// track attached.
        /// </summary>
        private double PlayPosition
        {
            get => TrackViewModel.PlayPosition;
            set => TrackViewModel.PlayPosition = value;
        }

        private double PlayStartPosition
        {
            get => TrackViewModel.PlayStartPosition;
            set => TrackViewModel.PlayStartPosition = value;
        }

        private double TimeLength => TrackViewModel.TimeLength;

        private DoubleRange? TimeSelection
        {
            get => TrackViewModel.TimeSelection;
            set => TrackViewModel.TimeSelection = value;
        }

        private DoubleRange ViewTimeRange
        {
            get => TrackViewModel.ViewTimeRange;
            set => TrackViewModel.ViewTimeRange = value;
        }
    }
}
