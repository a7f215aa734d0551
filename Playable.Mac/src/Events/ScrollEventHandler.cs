/*
 * Turns scroll deltas into transport messages: horizontal movement slides and vertical movement
 * zooms around the time under the pointer. The two axes are handled independently, so a diagonal
 * scroll both slides and zooms in one event.
 */
using System;
using AppKit;
using Playable.Application.Track;
using Playable.Messaging;

namespace Playable.Mac.Events
{
    public static class ScrollEventHandler
    {
        public static void Scroll(NSEvent theEvent, NSView view, ITrackViewModel trackViewModel)
        {
            // Without a view model the whole event is ignored, the slide included, since only
            // zooming needs it.
            if (trackViewModel == null)
            {
                return;
            }

            var deltaX = theEvent.DeltaX;

            if (deltaX != 0)
            {
                Slide(deltaX);
            }

            var deltaY = theEvent.DeltaY;

            if (deltaY != 0)
            {
                Zoom(theEvent, view, trackViewModel, deltaY);
            }
        }

        private static void Slide(nfloat deltaX)
        {
            // Positive deltaX sends a left slide and negative a right slide.
            if (deltaX > 0)
            {
                MessageService.Instance.Send("TransportSlideLeft");
            }
            else if (deltaX < 0)
            {
                MessageService.Instance.Send("TransportSlideRight");
            }
        }

        private static void Zoom(NSEvent theEvent, NSView view, ITrackViewModel trackViewModel, nfloat deltaY)
        {
            // The target time is taken from the pointer's horizontal position across the view, so
            // zooming keeps that time as its anchor.
            var timePosition = EventTimePosition.GetTimePosition(theEvent.LocationInWindow, view, trackViewModel);

            if (deltaY > 0)
            {
                MessageService.Instance.Send("TransportZoomInToTarget", timePosition);
            }
            else if (deltaY < 0)
            {
                MessageService.Instance.Send("TransportZoomOutFromTarget", timePosition);
            }
        }
    }
}
