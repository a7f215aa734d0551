using System;

namespace Playable.Common
{
    public static class Constrain
    {
        /// <summary>
        /// Returns min below the range and max above it. Also reached as plain InRange through
        /// "using static".
        /// </summary>
        public static T InRange<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0) return min;
            if (value.CompareTo(max) > 0) return max;
            return value;
        }

        /// <summary>
        /// The extension form, value.InRange(min, max), for decimals.
        /// </summary>
        public static decimal InRange(this decimal value, decimal min, decimal max) => InRange<decimal>(value, min, max);
    }
}
