/*
 * Orders time points by position. In a SortedSet, an equal position makes a later Add return
 * false.
 */
using System.Collections.Generic;

namespace Playable.Domain
{
    public class TimePointPositionComparer : IComparer<TimePoint>
    {
        public int Compare(TimePoint x, TimePoint y)
        {
            return x.Position.CompareTo(y.Position);
        }
    }
}
