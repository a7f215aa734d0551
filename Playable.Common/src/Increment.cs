using System;

namespace Playable.Common
{
    public static class Increment
    {
        /// <summary>
        /// Moves to the next multiple of step in the direction's sign, as many multiples as the
        /// direction's size: 12 with step 5 gives 15 up and 10 down; 10 gives 15 up and 5 down.
        /// </summary>
        public static decimal NextValue(decimal value, decimal step, int direction)
        {
            if (direction == 0 || step == 0) return value;

            var multiple = direction > 0 ? Math.Floor(value / step) : Math.Ceiling(value / step);
            return (multiple + direction) * step;
        }
    }
}
