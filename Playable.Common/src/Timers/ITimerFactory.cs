/*
 * Creates repeating timers that tick at a given interval.
 */
using System;

namespace Playable.Common.Timers
{
    public interface ITimerFactory
    {
        ITimer GetTimer(TimeSpan interval);
    }
}
