/*
 * Event arguments carrying a time position, set once at construction.
 */
using System;

namespace Playable.Application.Events
{
    public class TimePositionChangedEventArgs : EventArgs
    {
        public double TimePosition { get; }

        public TimePositionChangedEventArgs(double timePosition)
        {
            TimePosition = timePosition;
        }
    }
}
