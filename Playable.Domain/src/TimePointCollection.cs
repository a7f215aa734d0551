/*
 * A sorted set of time points, ordered by position through TimePointPositionComparer.
 */
using System.Collections.Generic;

namespace Playable.Domain
{
    public class TimePointCollection : SortedSet<TimePoint>
    {
        public TimePointCollection() : base(new TimePointPositionComparer())
        {
        }
    }
}
