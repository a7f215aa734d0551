/*
 * Draws a draggable vertical line inside a container view and places it at a horizontal proportion
 * of the container's width, with a handle subview drawn on top. Mouse, key, timer and programmatic
 * input become string events for a state machine with six states. The states' entry and exit
 * actions restyle the handle, switch the active colour, install and remove event monitors for
 * grabs and drags, and raise the view's public events. The frame is recomputed whenever the
 * proportion, the line width or the container's frame or tracking areas change. Timers fire off
 * the main thread, and their events are marshalled back through Process.
 */
using CoreGraphics;
using Foundation;
using Playable.Application.Input;
using Playable.Application.States;
using Playable.Common;
using Playable.Common.Logging;
using Playable.Mac.Events;
using Playable.Mac.Styling;
using Playable.ViewModels.Events;
using System;
using System.Timers;
using System.Threading.Tasks;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;

namespace Playable.Mac.Controls
{
    public class LineView : AppKit.NSView
    {
        /// <summary>
        /// Added on each side of the line width to get the frame width, so a 1-point line gets a
        /// 23-point-wide frame.
        /// </summary>
        const float _xMargin = 11f;
        /// <summary>
        /// Activity timeouts in milliseconds. In the transition table only HandleSelected reacts to
        /// the elapsed event, by returning to Idle. So a selection ends after 5000 ms, or 1500 ms
        /// if the last pulse was short, unless more input restarts the countdown.
        /// </summary>
        const double _shortActivityTimeout = 1500;
        const double _longActivityTimeout = 5000;

        private readonly AppKit.NSView _container;
        /// <summary>
        /// Tokens for the container's frame and tracking-area notifications. Both are disposed in
        /// Dispose.
        /// </summary>
        private Foundation.NSObject _observer_NSViewFrameDidChangeNotification;
        private Foundation.NSObject _observer_NSViewUpdatedTrackingAreasNotification;
        /// <summary>
        /// Local event monitors. They exist only while the state machine is in HandleGrabbed or
        /// HandleDragging.
        /// </summary>
        private Foundation.NSObject _observer_MouseDragged;
        private Foundation.NSObject _observer_LeftMouseUp;
        private Foundation.NSObject _observer_Notification;
        private Foundation.NSObject _observer_ContainerNotification;
        private KeyActionMapper _keyActionMapper;
        private StateMachine<AppKit.NSEvent> _stateMachine;
        /// <summary>
        /// Recorded on every MouseDown. IsPossibleDrag and IsHandleClick compare the current
        /// pointer against it.
        /// </summary>
        private CGPoint? _lastMouseDownLocationInWindow;
        private System.Timers.Timer _activityTimer;
        /// <summary>
        /// Fraction of the container width on which the line is centred.
        /// </summary>
        private double _proportion;
        private nfloat _lineWidth;
        private HandleView _handleView;
        /// <summary>
        /// Starts true, so a line whose owner never sets IsClosestToMouse still draws in the active
        /// colour when it is active.
        /// </summary>
        private bool _isClosestOrUnknown = true;
        private System.Timers.Timer _draggingTimer;
        /// <summary>
        /// Backing delegate for DeleteRequested. Its null state decides whether the context menu
        /// exists.
        /// </summary>
        private EventHandler _deleteRequested;
        private bool _isActive;

        /// <summary>
        /// The container supplies the width and height that the frame is computed from, and it is
        /// the only sender whose notifications are observed. The title is used in the text of the
        /// context menu's delete item.
        /// </summary>
        public LineView (AppKit.NSView container, string title)
        {
            _container = container;
            Title = title;
            Initialize ();
        }

        /// <summary>
        /// The handle view is created before the state machine because the state actions call into
        /// it.
        /// </summary>
        void Initialize ()
        {
            InitializeHandleView ();
            InitializeStateMachine ();

            // _lineWidth starts at 0, so this assignment passes the setter's equality check and
            // computes the first frame.
            LineWidth = 1;            
            WantsLayer = true;
            AutoresizingMask = AppKit.NSViewResizingMask.MinXMargin | AppKit.NSViewResizingMask.MaxXMargin;

            // add notifications for container's size and updating tracking areas
            _observer_NSViewFrameDidChangeNotification = NSNotificationCenter.DefaultCenter.AddObserver (AppKit.NSView.FrameChangedNotification, HandleContainerNotification, _container);
            // Passing _container as the sender filters both observers to that view alone. Each
            // notification recomputes the frame.
            _observer_NSViewUpdatedTrackingAreasNotification = NSNotificationCenter.DefaultCenter.AddObserver (AppKit.NSView.UpdatedTrackingAreasNotification, HandleContainerNotification, _container);

            // Arrow, Enter and Delete keys become state machine events. They have an effect only
            // in states that define transitions for them.
            _keyActionMapper = new KeyActionMapper ();
            _keyActionMapper.AddKeyMapping (new KeyGesture (Key.Left), () => Process (Events.MoveLeft));
            _keyActionMapper.AddKeyMapping (new KeyGesture (Key.Right), () => Process (Events.MoveRight));
            _keyActionMapper.AddKeyMapping (new KeyGesture (Key.Enter), () => Process (Events.EnterKey));
            _keyActionMapper.AddKeyMapping (new KeyGesture (Key.Delete), () => Process (Events.DeleteKey));

            UpdateFrame ();
        }

        void InitializeHandleView ()
        {
            _handleView = new HandleView (this);
            AddSubview (_handleView);
        }

        /// <summary>
        /// Changing the width re-centres the frame, because the frame width depends on it. Setting
        /// the same value does nothing.
        /// </summary>
        public nfloat LineWidth {
            get { return _lineWidth; }
            set {
                if (_lineWidth == value)
                    return;
                _lineWidth = value;
                UpdateFrame ();
            }
        }

		/// <summary>
		/// Applied with phase 0 when not null. A null value draws a solid line.
		/// </summary>
		public nfloat[] Dash { get; set; }

		/// <summary>
		/// Stroke colour used whenever the line is not both active and closest to the mouse.
		/// </summary>
		public CGColor Color { private get; set; } = new CGColor (0.5f, 0.5f, 0.5f);

        /// <summary>
        /// NaN is rejected because it would make the frame position NaN. Values outside 0 to 1 are
        /// accepted and place the line outside the container. A real change lets hover states
        /// re-check the pointer, then moves the frame.
        /// </summary>
        public double ViewProportion {
            get { return _proportion; }
            set {
                if (_proportion.Equals (value))
                    return;

                if (double.IsNaN (value))
                    throw new ArgumentException ("The value must be a number. It is " + value + ".", nameof(value));

                _proportion = value;
                HandleProportionChanged ();
            }
        }

        public object AssociatedObject { get; set; }

        /// <summary>
        /// Gate for all input: while false, Process returns false and the base NSView handlers run
        /// instead.
        /// </summary>
        public bool IsDraggable { get; internal set; }

        /// <summary>
        /// Read when leaving Idle to decide whether the line switches to the active colour.
        /// </summary>
        public bool IsLineActivatable { get; internal set; }

        public event EventHandler<BooleanEventArgs> SelectedChanged;

        public event EventHandler<LocationInViewEventArgs> MouseDraggedEvent;
        public event EventHandler MoveLeftRequested;
        public event EventHandler MoveRightRequested;
		/// <summary>
		/// Adding or removing a handler rebuilds the context menu, so the menu exists exactly while
		/// someone is subscribed.
		/// </summary>
		public event EventHandler DeleteRequested {
			add {
				_deleteRequested += value;
				UpdateMenu ();
			}
			remove {
				_deleteRequested -= value;
				UpdateMenu ();
			}
		}

        /// <summary>
        /// Lets the owner report whether this line is the one nearest the pointer. When it is null,
        /// the line counts as closest.
        /// </summary>
        public Func<LineView, bool> IsClosestToMouse;

        /// <summary>
        /// Four cases: a menu is kept if wanted, disposed and cleared if not, created if wanted but
        /// missing, and nothing happens if neither.
        /// </summary>
        void UpdateMenu ()
        {
            var shouldHaveMenu = _deleteRequested != null;
            if (Menu != null) {
                if (shouldHaveMenu) {
                    return;
                }

                Menu?.Dispose();
                Menu = null;
                return;
            }

            if (shouldHaveMenu) {
                Menu = GetMenu ();
            }
        }

        /// <summary>
        /// Builds a one-item menu whose item raises DeleteRequested for this line.
        /// </summary>
        AppKit.NSMenu GetMenu ()
        {
            var menu = new AppKit.NSMenu();
            var deleteItem = new AppKit.NSMenuItem("Delete " + Title, DeleteLineEventHandler);
            menu.AddItem(deleteItem);
            return menu;
        }

        void DeleteLineEventHandler(object sender, EventArgs e) {
            NotifyDeleteRequested();
        }

        void NotifyDeleteRequested ()
        {
            _deleteRequested?.Invoke (this, EventArgs.Empty);
        }

        public VerticalAlignment HandleAlignment {
            get { return _handleView.Alignment; }
            set { _handleView.Alignment = value; }
        }

        public HandleStyle HandleStyle {
            get { return _handleView.Style; }
            set { _handleView.Style = value; }
        }

        string Title { get; }

        /// <summary>
        /// Accepting first responder lets a selected line receive the arrow and Delete keys in
        /// KeyDown.
        /// </summary>
        public override bool AcceptsFirstResponder ()
        {
            return true;
        }

        public override bool ResignFirstResponder()
        {
            // The event is processed on a pool task after this method has returned base's answer.
            // Any exception is logged. In HandleSelected this event returns the line to Idle.
            Task.Run(() => Process(Events.ResignFirstResponder)).FireAndForget(exception => Log.Instance.Error(exception));
            return base.ResignFirstResponder();
        }

        public override void KeyDown (AppKit.NSEvent theEvent)
        {
            // Each key press restarts the short timeout first. An arrow key then reaches
            // ProcessMoveLeft or ProcessMoveRight, which replaces it with the long one, so the
            // final countdown is 5000 ms.
            PulseUserActivityTimer (_shortActivityTimeout);
            if (!_keyActionMapper.ProcessKeyEvent (theEvent)) {
                base.KeyDown (theEvent);
            }
        }

        /// <summary>
        /// Replaces every existing tracking area with one covering GetMouseRect. Enter, exit and
        /// move events therefore come only from the narrow strip around the line, and only while
        /// the app is active.
        /// </summary>
        public override void UpdateTrackingAreas ()
        {
            base.UpdateTrackingAreas ();

            foreach (var area in TrackingAreas ()) {
                RemoveTrackingArea (area);
                area.Dispose ();
            }

            var options = AppKit.NSTrackingAreaOptions.MouseMoved |
                          AppKit.NSTrackingAreaOptions.MouseEnteredAndExited |
                          AppKit.NSTrackingAreaOptions.ActiveInActiveApp;

            var trackingArea = new AppKit.NSTrackingArea (GetMouseRect (),
                                                          options,
                                                          this, null);
            AddTrackingArea (trackingArea);
        }

        /// <summary>
        /// Only draggable lines show the left-right resize cursor. While dragging, GetCursorRect
        /// covers the whole container so the cursor stays the same as the pointer moves.
        /// </summary>
        public override void ResetCursorRects ()
        {
            if (!IsDraggable)
                return;

            var rect = GetCursorRect ();
            AddCursorRect (rect, AppKit.NSCursor.ResizeLeftRightCursor);
        }

        public override void MouseDown (AppKit.NSEvent theEvent)
        {
            // A Control-click shows the context menu first and still goes on to record the
            // location and run MouseDown through the state machine.
            if ((theEvent.ModifierFlags & AppKit.NSEventModifierMask.ControlKeyMask) == AppKit.NSEventModifierMask.ControlKeyMask) {
                ShowMenu (theEvent);
            }

            _lastMouseDownLocationInWindow = theEvent.LocationInWindow;

            if (Process (Events.MouseDown, theEvent)) {
                PulseUserActivityTimer (_shortActivityTimeout);
                return;
            }

            base.MouseDown (theEvent);
        }

        void ShowMenu (AppKit.NSEvent theEvent)
        {
            if (Menu == null)
                return;

            AppKit.NSMenu.PopUpContextMenu (Menu, theEvent, this);
        }

        public override void MouseUp (AppKit.NSEvent theEvent)
        {
            // While dragging, the left-mouse-up monitor already delivers MouseUp, so this handler
            // skips it to avoid processing it twice.
            if (IsDragging)
                return;

            if (Process (Events.MouseUp, theEvent))
                return;

            base.MouseUp (theEvent);
        }

        public override void MouseEntered (AppKit.NSEvent theEvent)
        {
            if (Process (Events.MouseEntered, theEvent)) {
                PulseUserActivityTimer (_shortActivityTimeout);
                return;
            }

            base.MouseEntered (theEvent);
        }

        public override void MouseExited (AppKit.NSEvent theEvent)
        {
            if (Process (Events.MouseExited, theEvent))
                return;

            base.MouseExited (theEvent);
        }

        public override void MouseMoved (AppKit.NSEvent theEvent)
        {
            if (Process (Events.MouseMoved, theEvent))
                return;

            base.MouseMoved (theEvent);
        }

        /// <summary>
        /// Drag motion is not processed here. The LeftMouseDragged monitor delivers it as
        /// MouseMoved, and this override only keeps the activity timer running.
        /// </summary>
        public override void MouseDragged (AppKit.NSEvent theEvent)
        {
            if (IsDraggable) {
                PulseUserActivityTimer (_shortActivityTimeout);
            }

            base.MouseDragged (theEvent);
        }

        /// <summary>
        /// A flipped view puts y = 0 at the top, so the line runs from the top edge down to the
        /// full height.
        /// </summary>
        public override bool IsFlipped {
            get { return true; }
        }

        /// <summary>
        /// Strokes one vertical line through the horizontal centre of the bounds.
        /// ApplicationColors.ActiveObjectColor is used only when the line is active and also
        /// closest to the mouse (or closeness is unknown).
        /// </summary>
        public override void DrawRect (CGRect dirtyRect)
        {
            var context = AppKit.NSGraphicsContext.CurrentContext?.CGContext;

            if (context == null)
                return;

			var height = Bounds.Height;

			var color = Color;
			var activeColor = IsActive && IsClosestOrUnknown ? ApplicationColors.ActiveObjectColor : color;

			context.SetStrokeColor (activeColor);
			context.SetLineWidth (LineWidth);
			if (Dash != null) {
				context.SetLineDash (0, Dash);
			}

            var x = Bounds.Width / 2;

			context.MoveTo (x, 0);
			context.AddLineToPoint (x, height);
			context.StrokePath ();
        }

        /// <summary>
        /// Tracking strip centred on the line: for width w the frame is w + 22 wide with centre w/2
        /// + 11, and this rect spans 4 to w + 18 with the same centre. For w = 1 it spans 4 to 19.
        /// </summary>
        CGRect GetMouseRect ()
        {
            var rect = Bounds;
            rect.X = 4f;
            rect.Width = LineWidth + 14;

            return rect;
        }

        /// <summary>
        /// While dragging, this returns the container bounds in this view's coordinates. Otherwise
        /// it returns the handle's cursor rect, converted from the handle view.
        /// </summary>
        CGRect GetCursorRect ()
        {
            if (IsDragging) {
                return ConvertRectFromView (_container.Bounds, _container);
            }

            var rect = _handleView.GetCursorRect ();
            return ConvertRectFromView (rect, _handleView);
        }

        bool IsDragging { get; set; }

		/// <summary>
		/// Changing either flag schedules a redraw on the main thread, because DrawRect reads both
		/// to pick the colour.
		/// </summary>
		bool IsActive {
			get { return _isActive; }
			set {
				if (_isActive == value) {
					return;
				}

				_isActive = value;
				InvokeOnMainThread (() => NeedsDisplay = true);
			}
		}

		bool IsClosestOrUnknown {
			get { return _isClosestOrUnknown; }
			set {
				if (_isClosestOrUnknown == value) {
					return;
				}

				_isClosestOrUnknown = value;
				InvokeOnMainThread (() => NeedsDisplay = true);
			}
		}

        /// <summary>
        /// The window location is converted to container coordinates. Inside the container the drag
        /// is fed to the state machine as MouseMoved, and it is swallowed (null is returned) when a
        /// transition consumed it. Outside, the event passes on and the dragging timer takes over.
        /// </summary>
        AppKit.NSEvent HandleMonitorMouseDragged (AppKit.NSEvent theEvent)
        {
            var locationInWindow = _container.ConvertPointFromView (theEvent.LocationInWindow, null);
            if (_container.Bounds.Contains (locationInWindow)) {
                if (Process (Events.MouseMoved, theEvent))
                    return null;
            }

            return theEvent;
        }

        /// <summary>
        /// Always passes the event on after processing, so other responders still see the mouse-up.
        /// </summary>
        AppKit.NSEvent HandleMonitorLeftMouseUp (AppKit.NSEvent theEvent)
        {
            Process (Events.MouseUp, theEvent);
            return theEvent;
        }

        /// <summary>
        /// Programmatic selection. It moves Idle, LineHover or HandleHover to HandleSelected and
        /// has no effect when the line is not draggable.
        /// </summary>
        public void Select ()
        {
            Process (Events.Selected);
        }

        void InvalidateCursor ()
        {
            Window?.InvalidateCursorRectsForView (this);
        }

        void HandleContainerNotification (NSNotification obj)
        {
            UpdateFrame ();
        }

        protected override void Dispose (bool disposing)
        {
            base.Dispose (disposing);
            // The container's notifications no longer reach a line that is gone.
            _observer_NSViewFrameDidChangeNotification?.Dispose ();
            _observer_NSViewUpdatedTrackingAreasNotification?.Dispose ();
        }

        /// <summary>
        /// The timer is created once and reused. AutoReset keeps its default of true, so it fires
        /// every 60 ms until StopDraggingTimer.
        /// </summary>
        void StartDraggingTimer ()
        {
            if (_draggingTimer == null) {
                _draggingTimer = new System.Timers.Timer ();
                _draggingTimer.Interval = 60;
                _draggingTimer.Elapsed += _draggingTimer_Elapsed;
            }

            _draggingTimer.Start();
        }

        /// <summary>
        /// Runs on a pool thread and reads the pointer on the main thread. Inside the container the
        /// drag monitor already reports moves. Outside it, a MouseMoved with null data makes
        /// ProcessMouseDrag read the current mouse location, so the drag keeps updating.
        /// </summary>
        void _draggingTimer_Elapsed (object sender, ElapsedEventArgs e)
        {
            var locationInView = CGPoint.Empty;
            var isInView = false;
            
            InvokeOnMainThread (() => {
                var locationInWindow = _container.Window.MouseLocationOutsideOfEventStream;
                locationInView = _container.ConvertPointFromView(locationInWindow, null);

                isInView = _container.Bounds.Contains(locationInView);
            });

            if (isInView)
                return;

            Process (Events.MouseMoved);
        }

        void StartDragging ()
        {
            StartDraggingTimer ();
            // IsDragging is set before invalidating, so ResetCursorRects picks the container-wide
            // cursor rect. StopDragging reverses this in the same order.
            IsDragging = true;

            InvalidateCursor ();
        }

        void StopDragging ()
        {
            StopDraggingTimer ();
            IsDragging = false;

            InvalidateCursor ();
        }

        /// <summary>
        /// Local monitors see this app's left-drag and left-up events before they are dispatched,
        /// including those that happen outside this view's bounds.
        /// </summary>
        void CreateMouseObservers ()
        {
            _observer_MouseDragged = AppKit.NSEvent.AddLocalMonitorForEventsMatchingMask (AppKit.NSEventMask.LeftMouseDragged, HandleMonitorMouseDragged);
            _observer_LeftMouseUp = AppKit.NSEvent.AddLocalMonitorForEventsMatchingMask (AppKit.NSEventMask.LeftMouseUp, HandleMonitorLeftMouseUp);
        }

        /// <summary>
        /// Moving from HandleGrabbed to HandleDragging removes these monitors on exit and creates
        /// fresh ones on entry, so only one pair is installed at a time.
        /// </summary>
        void DestroyMouseObservers ()
        {
            AppKit.NSEvent.RemoveMonitor (_observer_LeftMouseUp);
            AppKit.NSEvent.RemoveMonitor (_observer_MouseDragged);
            _observer_LeftMouseUp?.Dispose();
            _observer_MouseDragged?.Dispose();
        }

        void StopDraggingTimer ()
        {
            _draggingTimer?.Stop();
        }

        /// <summary>
        /// ViewChanged runs before the frame moves. Hover states then re-check the pointer with no
        /// event data, which makes GetLocationOrNull use the current mouse location. Cursor rects
        /// are rebuilt afterwards so they match the new position.
        /// </summary>
        void HandleProportionChanged ()
        {
            if (IsDraggable) {
                Process (Events.ViewChanged);
            }

            UpdateFrame ();

            if (IsDraggable) {
                InvokeOnMainThread (InvalidateCursor);
            }
        }

        void UpdateFrame ()
        {
            // Frame and redraw changes must happen on the main thread. The callers include
            // property setters and timer paths.
            InvokeOnMainThread (() => {
                // center frame around x position
                Frame = GetFrame ();
                NeedsDisplay = true;
            });
        }

        /// <summary>
        /// Centres the frame on the proportion. For a 400-wide container, proportion 0.25 and line
        /// width 1: width = 23 and left = 100 - 11.5 = 88.5. The frame spans the full container
        /// height.
        /// </summary>
        CGRect GetFrame ()
        {
            var width = LineWidth + _xMargin * 2;
            var left = _container.Frame.Width * ViewProportion - width / 2.0;

            return new CGRect (left, 0, width, _container.Frame.Height);
        }

        /// <summary>
        /// The timer is one-shot, and stopping it before starting resets the countdown. Each pulse
        /// replaces the interval, so the most recent timeout wins.
        /// </summary>
        void PulseUserActivityTimer (double timeoutMilliseconds)
        {
            if (_activityTimer == null) {
                _activityTimer = new System.Timers.Timer { AutoReset = false };
                _activityTimer.Elapsed += _activityTimer_Elapsed;
            }

            _activityTimer.Stop();

            _activityTimer.Interval = timeoutMilliseconds;
            _activityTimer.Start();
        }

        void _activityTimer_Elapsed (object sender, ElapsedEventArgs e)
        {
            // Runs on a pool thread. Process marshals the event to the main thread.
            Process (Events.ActivityTimerElapsed);
        }

        bool Process (string @event)
        {
            return Process (@event, null);
        }

        bool Process (string @event, AppKit.NSEvent data)
        {
            // InvokeOnMainThread runs the delegate synchronously, so result is assigned before it
            // is returned. The state machine therefore only ever runs on the main thread.
            if (!IsDraggable)
                return false;

            var result = false;
            InvokeOnMainThread (() => result = _stateMachine.ProcessEvent (@event, data));
            return result;
        }

        /// <summary>
        /// Leaving Idle marks the line active only when IsLineActivatable is true. Returning to
        /// Idle always deactivates it.
        /// </summary>
        void IdleEntry (object data)
        {
            _handleView.ShowIdle ();
			IsActive = false;
        }

        void IdleExit (object data)
        {
			IsActive = IsLineActivatable;
		}

        /// <summary>
        /// Starts the short countdown and shows the handle as available.
        /// </summary>
        void LineHoverEntry (object data)
        {
            if (IsDraggable) {
                PulseUserActivityTimer (_shortActivityTimeout);
                _handleView.ShowAvailable ();
            }
        }

        void HandleHoverEntry (object data)
        {
            if (IsDraggable)
                _handleView.ShowReady ();
        }

        /// <summary>
        /// Monitors are installed on grab so that a release or drag outside this view still reaches
        /// the state machine.
        /// </summary>
        void HandleGrabbedEntry (object data)
        {
            _handleView.ShowGrabbed ();
            CreateMouseObservers ();
        }

        void HandleGrabbedExit (object data)
        {
            DestroyMouseObservers ();
        }

        void HandleSelectedEntry (object data)
        {
            // Becoming first responder routes arrow and Delete keys here. Resigning it sends the
            // line back to Idle.
            Window.MakeFirstResponder (this);
            _handleView.ShowSelected ();
            // After 5000 ms without further activity the timer elapses and ends the selection.
            PulseUserActivityTimer (_longActivityTimeout);

            SelectedChanged?.Invoke (this, new BooleanEventArgs (true));
        }

        void HandleSelectedExit (object data)
        {
            // Reports deselection for every exit from HandleSelected, including a grab, Delete,
            // timeout and loss of focus.
            SelectedChanged?.Invoke (this, new BooleanEventArgs (false));
        }

        void HandleDraggingEntry (object data)
        {
            _handleView.ShowDragged ();
            StartDragging ();
            CreateMouseObservers ();
        }

        void HandleDraggingExit (object data)
        {
            DestroyMouseObservers ();
            StopDragging ();
        }

        /// <summary>
        /// With no event (from the dragging timer or ViewChanged), the current pointer position is
        /// used. The location is raised in container coordinates.
        /// </summary>
        void ProcessMouseDrag(object data)
        {
            var nativeEvent = data as AppKit.NSEvent;

            var locationInView = CGPoint.Empty;

            InvokeOnMainThread(() => {
                var locationInWindow = nativeEvent?.LocationInWindow ?? Window.MouseLocationOutsideOfEventStream;
                locationInView = _container.ConvertPointFromView(locationInWindow, null);
            });
            MouseDraggedEvent?.Invoke(this, new LocationInViewEventArgs(locationInView));
        }

		/// <summary>
		/// Key moves raise the request and extend the selection to the long timeout.
		/// </summary>
		void ProcessMoveLeft (object data)
		{
			MoveLeftRequested?.Invoke (this, EventArgs.Empty);
			PulseUserActivityTimer (_longActivityTimeout);
		}

		void ProcessMoveRight (object data)
		{
			MoveRightRequested?.Invoke (this, EventArgs.Empty);
			PulseUserActivityTimer (_longActivityTimeout);
		}

        void ProcessDelete (object data)
        {
            NotifyDeleteRequested ();
        }

        void UpdateIsClosestOrUnknown (object data)
        {
            // Refreshes the closeness flag, which redraws the line when it changes.
            IsClosestOrUnknown = IsClosestToMouse?.Invoke (this) ?? true;
        }

        bool IsMouseInHandleArea (object data)
        {
            var nativeEvent = data as AppKit.NSEvent;
            var locationInWindowNullable = GetLocationOrNull(nativeEvent);
            if (!locationInWindowNullable.HasValue)
                return false;
            return IsInHandleArea(locationInWindowNullable.Value);
        }

        /// <summary>
        /// No pressed mouse buttons is required, so moving over the handle with a button held does
        /// not start a hover.
        /// </summary>
        bool IsMouseUpInHandleAreaAndIsClosest (object data)
        {
            return AppKit.NSEvent.CurrentPressedMouseButtons == 0
                   && IsMouseInHandleArea (data)
                   && GetIsClosestOrUnknown (data);
        }

        bool IsMouseInLineArea (object data)
		{
            var nativeEvent = data as AppKit.NSEvent;

            var locationInWindowNullable = GetLocationOrNull(nativeEvent);

            if (!locationInWindowNullable.HasValue)
                return false;
            return IsInLineAreaOnly(locationInWindowNullable.Value);
		}

        bool IsMouseUpInLineAreaAndIsClosest (object data)
		{
			return AppKit.NSEvent.CurrentPressedMouseButtons == 0
                && IsMouseInLineArea(data)
                && GetIsClosestOrUnknown (data);
		}

        bool GetIsClosestOrUnknown (object data)
        {
            return IsClosestToMouse?.Invoke (this) ?? true;
        }

        /// <summary>
        /// Both distances are always at least 0, so this passes whenever the current and mouse-down
        /// locations are both known. Any move after a grab therefore enters HandleDragging.
        /// </summary>
        bool IsPossibleDrag (object data)
        {
            var nativeEvent = data as AppKit.NSEvent;

            var locationInWindowNullable = GetLocationOrNull(nativeEvent);
            if (!locationInWindowNullable.HasValue)
                return false;

            var locationInWindow = locationInWindowNullable.Value;

            if (!_lastMouseDownLocationInWindow.HasValue)
                return false;

            var xDistance = Math.Abs(locationInWindow.X - _lastMouseDownLocationInWindow.Value.X);
            var yDistance = Math.Abs(locationInWindow.Y - _lastMouseDownLocationInWindow.Value.Y);

            const int maxDistance = 0;

            return xDistance >= maxDistance || yDistance >= maxDistance;
        }

        /// <summary>
        /// A click on the handle requires both the press and the release inside the handle area.
        /// </summary>
        bool IsHandleClick (object data)
        {
            var nativeEvent = data as AppKit.NSEvent;

            var locationInWindowNullable = GetLocationOrNull(nativeEvent);
            if (!locationInWindowNullable.HasValue)
                return false;

            var locationInWindow = locationInWindowNullable.Value;

            return _lastMouseDownLocationInWindow.HasValue
                    && IsInHandleArea (_lastMouseDownLocationInWindow.Value)
                    && IsInHandleArea (locationInWindow);
        }

        /// <summary>
        /// The window point and the handle's cursor rect are both converted into this view's
        /// coordinates before the containment test.
        /// </summary>
        bool IsInHandleArea(CGPoint locationInWindow)
        {
            var locationInView = ConvertPointFromView(locationInWindow, null);
            return ConvertRectFromView(_handleView.GetCursorRect(), _handleView).Contains(locationInView);
        }

		/// <summary>
		/// Inside the tracking strip but outside the handle, so the line and handle areas never
		/// overlap.
		/// </summary>
		bool IsInLineAreaOnly(CGPoint locationInWindow)
		{
			var locationInView = ConvertPointFromView(locationInWindow, null);
			return GetMouseRect().Contains(locationInView) && !IsInHandleArea(locationInWindow);
		}

        /// <summary>
        /// With no event, the current mouse location is used. Without a window the result is null,
        /// and every caller then treats the pointer as outside.
        /// </summary>
        CGPoint? GetLocationOrNull(AppKit.NSEvent nativeEvent)
        {
            if (nativeEvent != null)
                return nativeEvent.LocationInWindow;

            return Window?.MouseLocationOutsideOfEventStream;
        }

        void InitializeStateMachine ()
        {
            _stateMachine = new StateMachine<AppKit.NSEvent>();
            // For each state and event, guarded transitions are listed before the unguarded
            // fallback, which usually leads to Idle. Grab, selection and dragging follow the chain
            // HandleHover, HandleGrabbed, then HandleDragging or HandleSelected.
            _stateMachine.Add(new State(States.Idle)
                .AddEntryAction(IdleEntry)
                .AddExitAction(IdleExit)
                .AddTransition(Events.MouseEntered, IsMouseUpInHandleAreaAndIsClosest, States.HandleHover)
                .AddTransition(Events.MouseEntered, IsMouseUpInLineAreaAndIsClosest, States.LineHover)
                .AddTransition(Events.MouseMoved, IsMouseUpInHandleAreaAndIsClosest, States.HandleHover)
                .AddTransition(Events.MouseMoved, IsMouseUpInLineAreaAndIsClosest, States.LineHover)
                .AddTransition(Events.ViewChanged, IsMouseInHandleArea, States.HandleHover)
                .AddTransition(Events.ViewChanged, IsMouseInLineArea, States.LineHover)
                .AddTransition(Events.Selected, States.HandleSelected),

                new State(States.LineHover)
                .AddEntryAction(LineHoverEntry)
                .AddTransition(Events.MouseMoved, IsMouseUpInHandleAreaAndIsClosest, States.HandleHover)
                .AddTransition(Events.MouseMoved, GetIsClosestOrUnknown, UpdateIsClosestOrUnknown)
                .AddTransition(Events.MouseMoved, States.Idle)
                .AddTransition(Events.MouseExited, IsMouseUpInHandleAreaAndIsClosest, States.HandleHover)
                .AddTransition(Events.MouseExited, States.Idle)
                .AddTransition(Events.ViewChanged, IsMouseUpInHandleAreaAndIsClosest, States.HandleHover)
                .AddTransition(Events.ViewChanged, IsMouseInLineArea)
                .AddTransition(Events.ViewChanged, States.Idle)
                .AddTransition(Events.Selected, States.HandleSelected),


                new State(States.HandleHover)
                .AddEntryAction(HandleHoverEntry)
                .AddTransition(Events.MouseMoved, IsMouseUpInLineAreaAndIsClosest, States.LineHover)
                .AddTransition(Events.MouseMoved, GetIsClosestOrUnknown, UpdateIsClosestOrUnknown)
                .AddTransition(Events.MouseMoved, States.Idle)
                .AddTransition(Events.MouseExited, IsMouseUpInLineAreaAndIsClosest, States.LineHover)
                .AddTransition(Events.MouseExited, States.Idle)
                .AddTransition(Events.MouseDown, States.HandleGrabbed)
                .AddTransition(Events.ViewChanged, IsMouseUpInLineAreaAndIsClosest, States.LineHover)
                .AddTransition(Events.ViewChanged, IsMouseInHandleArea)
                .AddTransition(Events.ViewChanged, States.Idle)
                .AddTransition(Events.Selected, States.HandleSelected),

                new State(States.HandleGrabbed)
                .AddEntryAction(HandleGrabbedEntry)
                .AddExitAction(HandleGrabbedExit)
                .AddTransition(Events.MouseMoved, IsPossibleDrag, States.HandleDragging)
                .AddTransition(Events.MouseExited, IsPossibleDrag, States.HandleDragging)
                .AddTransition(Events.MouseUp, IsHandleClick, States.HandleSelected)
                .AddTransition(Events.MouseUp, States.HandleHover)
                .AddTransition(Events.ViewChanged, IsMouseInLineArea, States.LineHover)
                .AddTransition(Events.ViewChanged, IsMouseInHandleArea)
                .AddTransition(Events.ViewChanged, States.Idle),

                new State(States.HandleSelected)
                .AddEntryAction(HandleSelectedEntry)
                .AddExitAction(HandleSelectedExit)
                .AddTransition(Events.MoveLeft, ProcessMoveLeft)
                .AddTransition(Events.MoveRight, ProcessMoveRight)
                .AddTransition(Events.MouseDown, IsMouseInHandleArea, States.HandleGrabbed)
                .AddTransition(Events.DeleteKey, ProcessDelete, States.Idle)
                .AddTransition(Events.ActivityTimerElapsed, States.Idle)
                .AddTransition(Events.ResignFirstResponder, States.Idle),

                new State(States.HandleDragging)
                .AddEntryAction(HandleDraggingEntry)
                .AddExitAction(HandleDraggingExit)
                .AddTransition(Events.MouseMoved, ProcessMouseDrag)
                .AddTransition(Events.MouseEntered, ProcessMouseDrag)
                .AddTransition(Events.MouseExited, ProcessMouseDrag)
                .AddTransition(Events.MouseUp, IsMouseInHandleArea, States.HandleHover)
                .AddTransition(Events.MouseUp, IsMouseInLineArea, States.LineHover)
                .AddTransition(Events.MouseUp, States.Idle)
            );
            // Every line starts in Idle.
            _stateMachine.SetState(States.Idle);
        }

        /// <summary>
        /// Event names are their own member names, produced with nameof.
        /// </summary>
        static class Events
        {
            public static string MouseEntered = nameof(MouseEntered);
            public static string MouseDown = nameof(MouseDown);
            public static string MouseMoved = nameof(MouseMoved);
            public static string MouseUp = nameof(MouseUp);
            public static string MouseExited = nameof(MouseExited);
			public static string MoveRight = nameof (MoveRight);
			public static string MoveLeft = nameof (MoveLeft);
			public static string ViewChanged = nameof (ViewChanged);
			public static string EnterKey = nameof(EnterKey);
			public static string DeleteKey = nameof(DeleteKey);
            public static string ActivityTimerElapsed = nameof (ActivityTimerElapsed);
            public static string ResignFirstResponder = nameof(ResignFirstResponder);
			public static string Selected = nameof (Selected);
		}

        /// <summary>
        /// State names used as keys by the state machine. Each value equals its member name.
        /// </summary>
        static class States
        {
            public const string Idle = nameof(Idle);
            public const string LineHover = nameof(LineHover);
            public const string HandleHover = nameof(HandleHover);
            public const string HandleGrabbed = nameof(HandleGrabbed);
            public const string HandleSelected = nameof(HandleSelected);
            public const string HandleDragging = nameof(HandleDragging);
        }
    }
}
