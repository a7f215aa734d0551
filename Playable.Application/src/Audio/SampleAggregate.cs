/*
 * A pair of minimum and maximum sample values, with a helper that merges many pairs into the
 * overall extremes.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Playable.Application.Audio
{
    [DebuggerDisplay("[Minimum = {" + nameof(Minimum) + "}, Maximum = {" + nameof(Maximum) + "}, ]")]
    public struct SampleAggregate
    {
        public static SampleAggregate FromRanges(IEnumerable<SampleAggregate> aggregates)
        {
            // Starting from the opposite extremes lets any real value replace them. An empty input
            // therefore returns Minimum float.MaxValue and Maximum float.MinValue, an inverted
            // range.
            var minimum = float.MaxValue;
            var maximum = float.MinValue;
            foreach (var sampleRange in aggregates)
            {
                if (sampleRange.Maximum > maximum)
                {
                    maximum = sampleRange.Maximum;
                }
                if (sampleRange.Minimum < minimum)
                {
                    minimum = sampleRange.Minimum;
                }
            }
            return new SampleAggregate {Maximum = maximum, Minimum = minimum};
        }

        public float Minimum { get; set; }

        public float Maximum { get; set; }
    }
}
