/*
 * Maps a window point to a track time by the point's horizontal fraction across the view.
 */
using AppKit;
using CoreGraphics;
using Playable.Application.Track;

namespace Playable.Mac.Events
{
    public static class EventTimePosition
    {
        public static double GetTimePosition(CGPoint locationInWindow, NSView view, ITrackViewModel trackViewModel)
        {
            var location = view.ConvertPointFromView(locationInWindow, null);
            var x = location.X;

            var viewTimeRange = trackViewModel.ViewTimeRange;

            var xRatio = x / view.Frame.Width;

            // E.g. range start 10, length 20, x 50 in width 200 gives 10 + 20 × 0.25 = 15.
            return viewTimeRange.Start + viewTimeRange.Length * xRatio;
        }
    }
}
