/*
 * Event arguments that carry a single point, set once in the constructor and read-only afterwards.
 */
using System;
using CoreGraphics;

namespace Playable.Mac.Events
{
    public class LocationInViewEventArgs : EventArgs
    {
        public LocationInViewEventArgs(CGPoint locationInView)
        {
            LocationInView = locationInView;
        }

        public CGPoint LocationInView { get; private set; }
    }
}
