/*
 * Event data giving a tracked element's old and new positions and whether to scroll; all three are
 * fixed at construction.
 */
using System;

namespace Playable.ViewModels.Events
{
    public class TrackedElementIsOutOfViewEventArgs : EventArgs
    {
        public double OldPosition { get; }
        public double NewPosition { get; }
        public bool ShouldScroll { get; }

        public TrackedElementIsOutOfViewEventArgs(double oldPosition, double newPosition, bool shouldScroll)
        {
            OldPosition = oldPosition;
            NewPosition = newPosition;
            ShouldScroll = shouldScroll;
        }
    }
}
