/*
 * Formatting and zoom helpers for time ranges in seconds. Zooming divides or multiplies the length
 * by the square root of two, keeps the target at the same relative position, and clamps the result
 * to zero and max.
 */
using System;
using Playable.Common;

namespace Playable.Application.DataStructures
{
    public static class DoubleRangeExtensions
    {
        /// <summary>
        /// Produces "start-end (length)" from the converter's display times.
        /// </summary>
        public static string ToDisplayString(this DoubleRange timeRange, int decimalPlaces)
        {
            var startString =
                ValueToStringConverter.ConvertSecondsToDisplayTime(timeRange.Start, decimalPlaces);
            var endString =
                ValueToStringConverter.ConvertSecondsToDisplayTime(timeRange.End, decimalPlaces);
            var lengthString =
                ValueToStringConverter.ConvertSecondsToDisplayTime(timeRange.Length, decimalPlaces);

            return startString + "-" + endString + " (" + lengthString + ")";
        }

        public static DoubleRange ZoomedInRange(this DoubleRange doubleRange, double targetValue, double max,
            double minimumDuration)
        {
            var originalLength = doubleRange.Length;
            // A zero-length range has no relative position to preserve, so it is returned
            // unchanged instead of dividing by zero.
            if (doubleRange.Length.Equals(0))
                return doubleRange;

            var percentage = ((targetValue - doubleRange.Start) / doubleRange.Length);
            var zoomedInDuration = Math.Max(originalLength / _zoomDurationMultiple, minimumDuration);
            // Example: range 10-20, target 15, minimum 1 gives percentage 0.5, duration 10/1.414 =
            // 7.07, start 11.46 and end 18.54. Clamping at 0 or at max can shift the target off
            // its relative position or shorten the range.
            var start = Math.Max(targetValue - zoomedInDuration * percentage, 0);
            var end = Math.Min(start + zoomedInDuration, max);

            return new DoubleRange(start, end);
        }

        public static DoubleRange ZoomedOutRange(this DoubleRange doubleRange, double targetValue, double max)
        {
            var originalLength = doubleRange.Length;
            if (doubleRange.Length.Equals(0))
                return doubleRange;

            var zoomedOutDuration = originalLength * _zoomDurationMultiple;
            var percentage = ((targetValue - doubleRange.Start) / doubleRange.Length);
            // Example: range 10-20, target 15 gives duration 14.14, start 7.93 and end 22.07,
            // unless max is smaller.
            var start = Math.Max(targetValue - zoomedOutDuration * percentage, 0);
            var end = Math.Min(start + zoomedOutDuration, max);

            return new DoubleRange(start, end);
        }

        static readonly double _zoomDurationMultiple = Math.Sqrt(2);
    }
}
