/*
 * Event arguments carrying one window-space point, fixed at construction and never changed
 * afterwards.
 */
using System;
using CoreGraphics;

namespace Playable.Mac.Events
{
    public class LocationInWindowEventArgs : EventArgs
    {
        public LocationInWindowEventArgs(CGPoint locationInWindow)
        {
            LocationInWindow = locationInWindow;
        }

        public CGPoint LocationInWindow { get; private set; }
    }
}
