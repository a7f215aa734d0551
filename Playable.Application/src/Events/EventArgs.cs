/*
 * Generic event arguments carrying a single read-only value.
 */
using System;

namespace Playable.Application.Events
{
    public class EventArgs<T> : EventArgs
    {
        public T Value { get; }

        public EventArgs(T value)
        {
            Value = value;
        }
    }
}
