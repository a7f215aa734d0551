/*
 * Converts between a time in the track and a proportion of the visible time range, where 0 is the
 * range's start and 1 is its end.
 */
using Playable.Domain;
using Playable.Application;
using Playable.Common;
namespace Playable.Mac.Controls
{
    public static class ViewTime
    {
        public static double GetViewProportion(double timePositionInTrack, DoubleRange viewTimeRange)
        {
            // A zero-length range maps every time to 0.
            if (viewTimeRange.Length.Equals(0))
            {
                return 0;
            }
            // For example, with a range starting at 10 and 20 long, time 15 gives 0.25; view
            // location 50 of width 200 also gives 0.25 and maps back to 15.
            return (timePositionInTrack - viewTimeRange.Start) / viewTimeRange.Length;
        }

        public static double GetTimePositionFromViewLocation(double locationInView, double viewWidth, DoubleRange viewTimeRange)
        {
            return GetTimePosition(locationInView / viewWidth, viewTimeRange);
        }

        public static double GetTimePosition(double viewProportion, DoubleRange viewTimeRange)
        {
            return viewTimeRange.Start + viewProportion * viewTimeRange.Length;
        }
    }
}
