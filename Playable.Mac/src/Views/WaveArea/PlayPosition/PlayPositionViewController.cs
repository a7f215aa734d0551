/*
 * Passes presses, drags and releases on its PlayPositionView to the application as transport
 * messages. Each message carries only the horizontal position in view points. Presses and drags
 * are sent through typed Message singletons, and releases through the string-keyed MessageService.
 */
using Foundation;
using AppKit;
using System;
using Playable.Mac.Events;
using Playable.Application.Messages;

namespace Playable.Mac.Views.WaveArea.PlayPosition
{
	public partial class PlayPositionViewController : NSViewController
	{
        #region Construction

        public PlayPositionViewController (IntPtr handle) : base (handle)
		{
		}
        
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // The PlayPositionView outlet is connected from the storyboard by the time ViewDidLoad
            // runs, so the handlers are attached here and not in the constructor.
            PlayPositionView.MouseDownEvent += MouseDown;
            PlayPositionView.MouseDraggedEvent += MouseDragged;
            PlayPositionView.MouseUpEvent += MouseUp;
        }

        #endregion // Construction

        #region Event Handlers

        private void MouseDown(object sender, LocationInViewEventArgs e)
        {
            // Only X is sent, because the vertical position plays no part in choosing a time.
            var transportViewHitArgs = new TransportViewHitMessageArgs(e.LocationInView.X);
            Message<TransportViewHitMessage, TransportViewHitMessageArgs>.Instance.Send(transportViewHitArgs);
        }

        private void MouseDragged(object sender, LocationInViewEventArgs e)
        {
            var transportViewDraggedArgs = new TransportViewDraggedMessageArgs(e.LocationInView.X);
            Message<TransportViewDraggedMessage, TransportViewDraggedMessageArgs>.Instance.Send(transportViewDraggedArgs);
        }

        private void MouseUp(object sender, LocationInViewEventArgs e)
        {
            // The explicit cast makes the payload a double instead of AppKit's coordinate type, so
            // listeners for this key must read a double.
            Playable.Messaging.MessageService.Instance.Send("TransportViewReleased", (double)e.LocationInView.X);
        }

        #endregion // Event Handlers
    }
}
