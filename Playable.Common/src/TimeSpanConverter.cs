/*
 * Turns milliseconds, fractions included, into a TimeSpan.
 */
using System;

namespace Playable.Common
{
    public static class TimeSpanConverter
    {
        public static TimeSpan Milliseconds(double milliseconds) => TimeSpan.FromMilliseconds(milliseconds);
    }
}
