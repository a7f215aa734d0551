/*
 * Immutable argument bundle that pairs a point with an element width for position commands.
 */
using Playable.Common;

namespace Playable.Application.Commands
{
    public class PositionCommandArgs
    {
        public Point Point { get; }
        public double ElementWidth { get; }

        public PositionCommandArgs(Point point, double elementWidth)
        {
            Point = point;
            ElementWidth = elementWidth;
        }
    }
}
