/*
 * Reports a left-button drag as locations in a view's coordinates, including while the pointer
 * rests at or past the view's left or right edge. Start installs app-local monitors for drag and
 * left-mouse-up events and starts a timer. Each drag event's window point is converted to view
 * coordinates and raised as MouseDraggedEvent, and timer ticks add drag events only when the
 * pointer is near or outside a side edge. Mouse-up removes the monitors, stops the timer and
 * raises MouseUpEvent, after which Start can begin the next drag.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Playable.Mac.Events;

namespace Playable.Mac.Views.PlayPosition
{
  class DraggingObserver
  {
    /// <summary>
    /// Distance in points within which the pointer counts as at a side edge: the right check is
    /// width minus X below it, and the left check is X below it.
    /// </summary>
    private const float _edgeTolerance = 1F;
    /// <summary>
    /// Points moved beyond the edge when a timer tick reports an edge position, so listeners see
    /// the pointer as past the view.
    /// </summary>
    private const float _edgeDragAmount = 50F;
    
    public event EventHandler<LocationInViewEventArgs> MouseDraggedEvent;
    public event EventHandler<LocationInViewEventArgs> MouseUpEvent;

    private readonly NSView _view;
    private System.Timers.Timer _draggingTimer;
    private NSObject _observer_MouseDragged;
    private NSObject _observer_LeftMouseUp;

    public DraggingObserver(NSView view)
    {
      _view = view;
    }

    public void Start()
    {
      CreateMouseObservers();
      StartDraggingTimer();
    }
    private void Stop()
    {
      DestroyMouseObservers();
      StopDraggingTimer();
    }

    private void CreateMouseObservers()
    {
      // Local monitors see only this application's events, and both handlers return the event
      // unchanged so normal dispatch still happens.
      _observer_MouseDragged = NSEvent.AddLocalMonitorForEventsMatchingMask(NSEventMask.LeftMouseDragged, HandleMonitorMouseDragged);
      _observer_LeftMouseUp = NSEvent.AddLocalMonitorForEventsMatchingMask(NSEventMask.LeftMouseUp, HandleMonitorLeftMouseUp);
    }

    private void DestroyMouseObservers()
    {
      NSEvent.RemoveMonitor(_observer_LeftMouseUp);
      NSEvent.RemoveMonitor(_observer_MouseDragged);
      _observer_LeftMouseUp?.Dispose();
      _observer_MouseDragged?.Dispose();
    }

    private void StartDraggingTimer()
    {
      if (_draggingTimer == null)
      {
        // Created once and restarted on later drags. Elapsed runs on a thread-pool thread every 60
        // ms, which is why each tick hops to the main thread for its AppKit calls.
        _draggingTimer = new System.Timers.Timer(60.0);
        _draggingTimer.Elapsed += _draggingTimer_Elapsed;
      }

      _draggingTimer.Start();
    }
    private void StopDraggingTimer()
    {
      _draggingTimer.Stop();
    }
    
    private void _draggingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      CGPoint mouselocationInView = CGPoint.Empty;
      CGRect viewBounds = CGRect.Empty;

      // InvokeOnMainThread blocks until the block has run, so the captured location and bounds are
      // filled in before they are tested below.
      _view.InvokeOnMainThread(() =>
      {
        CGPoint mouseLocationInWindow = _view.Window.MouseLocationOutsideOfEventStream;
        mouselocationInView = _view.ConvertPointFromView(mouseLocationInWindow, null);
        viewBounds = _view.Bounds;
      });

      bool isMouseInsideView = viewBounds.Contains(mouselocationInView); 
      // Example: with width 400, X 399.5 gives 0.5 < 1, so X is reported as 449.5, and X -20 is
      // near the left edge and becomes -70. Outside above or below with neither edge hit, the raw
      // location is reported.
      bool isMouseNearRightEdge = viewBounds.Width - mouselocationInView.X < _edgeTolerance;
      bool isMouseNearLeftEdge = mouselocationInView.X < _edgeTolerance;

      if (isMouseInsideView && !isMouseNearRightEdge && !isMouseNearLeftEdge)
        return;

      if (isMouseNearRightEdge)
        mouselocationInView.X += _edgeDragAmount;

      if (isMouseNearLeftEdge)
        mouselocationInView.X -= _edgeDragAmount;

      // Reported on the main thread, as the monitors report, and only while the drag lasts: a tick
      // that fired before mouse-up stopped the timer reports nothing.
      _view.InvokeOnMainThread(() =>
      {
        if (_draggingTimer.Enabled)
          MouseDraggedEvent?.Invoke(this, new LocationInViewEventArgs(mouselocationInView));
      });
    }

    private NSEvent HandleMonitorMouseDragged(NSEvent theEvent)
    {
      var location = _view.ConvertPointFromView(theEvent.LocationInWindow, null);
      MouseDraggedEvent?.Invoke(this, new LocationInViewEventArgs(location));
      return theEvent;
    }

    private NSEvent HandleMonitorLeftMouseUp(NSEvent theEvent)
    {
      // Stop runs first so that no monitor or timer tick raises a drag after MouseUpEvent.
      Stop();

      var location = _view.ConvertPointFromView(theEvent.LocationInWindow, null);
      MouseUpEvent?.Invoke(this, new LocationInViewEventArgs(location));
      return theEvent;
    }
  }
}
