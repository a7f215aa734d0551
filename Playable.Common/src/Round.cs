using System;

namespace Playable.Common
{
    public static class Round
    {
        /// <summary>
        /// Halves round away from zero, so -24.5 gives -25 and 24.5 gives 25.
        /// </summary>
        public static int RoundToInt(this decimal value) => (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }
}
