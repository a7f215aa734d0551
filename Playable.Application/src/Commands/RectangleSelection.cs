/*
 * Mutable value type holding a selection rectangle's start point, end point and state; as a
 * struct, each copy changes independently.
 */
using Playable.Common;

namespace Playable.Application.Commands
{
    public struct RectangleSelection
    {
        public Point Start { get; set; }
        public Point End { get; set; }
        public SelectionState State { get; set; }

        public RectangleSelection(Point start, Point end, SelectionState state) : this()
        {
            Start = start;
            End = end;
            State = state;
        }
    }
}
