/*
 * Turns mouse presses on the play-position area into three public events that carry points in this
 * view's coordinates. MouseDown raises MouseDownEvent itself and then starts the DraggingObserver
 * created in the constructor. That observer's drag and release events are raised again as
 * MouseDraggedEvent and MouseUpEvent, with this view as the sender.
 */
using Foundation;
using AppKit;
using System;
using CoreGraphics;
using Playable.Mac.Views.PlayPosition;
using Playable.Mac.Controls;
using Playable.Mac.Events;

namespace Playable.Mac.Views.WaveArea.PlayPosition
{
    [Register("PlayPositionView")]
    public partial class PlayPositionView : NSView
    {
        #region Members
        
        private readonly DraggingObserver _draggingObserver;        

        #endregion // Members

        #region Construction
        
        public PlayPositionView(IntPtr handle) : base(handle)
		{           
            _draggingObserver = new DraggingObserver(this);
            _draggingObserver.MouseDraggedEvent += _draggingObserver_MouseDraggedEvent;
            _draggingObserver.MouseUpEvent += _draggingObserver_MouseUpEvent;
        }

        public event EventHandler<LocationInViewEventArgs> MouseDownEvent;
        public event EventHandler<LocationInViewEventArgs> MouseDraggedEvent;
        public event EventHandler<LocationInViewEventArgs> MouseUpEvent;

        public override void MouseDown(NSEvent theEvent)
        {
            // Passing null makes the window itself first responder, which takes keyboard focus
            // away from any control.
            Window.MakeFirstResponder(null);
            // A null view means the point is converted from window coordinates into this view's
            // coordinates.
            var location = ConvertPointFromView(theEvent.LocationInWindow, null);            
            MouseDownEvent?.Invoke(this, new LocationInViewEventArgs(location));            
            // The observer starts after MouseDownEvent, so listeners see the press before any drag
            // or release.
            _draggingObserver.Start();            
        }        

        private void _draggingObserver_MouseDraggedEvent(object sender, LocationInViewEventArgs e)
        {
            MouseDraggedEvent?.Invoke(this, e);            
        }

        private void _draggingObserver_MouseUpEvent(object sender, LocationInViewEventArgs e)
        {
            MouseUpEvent?.Invoke(this, e);            
        }

        #endregion // Construction
    }
}
