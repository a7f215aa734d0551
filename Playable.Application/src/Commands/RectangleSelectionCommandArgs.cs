/*
 * Immutable argument bundle that pairs a rectangle selection, copied as a struct, with an element
 * width.
 */
using Playable.Common;

namespace Playable.Application.Commands
{
    public class RectangleSelectionCommandArgs
    {
        public RectangleSelection Selection { get; }
        public double ElementWidth { get; }

        public RectangleSelectionCommandArgs(RectangleSelection selection, double elementWidth)
        {
            Selection = selection;
            ElementWidth = elementWidth;
        }
    }
}
