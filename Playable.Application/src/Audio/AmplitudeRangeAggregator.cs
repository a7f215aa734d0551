/*
 * Reduces arrays of min/max sample pairs: one overload splits the array into about resolution
 * buckets and merges each bucket, the other merges an index range into one pair.
 */
using System.Linq;
using Playable.Common;

namespace Playable.Application.Audio
{
  public static class AmplitudeRangeAggregator
  {
    public static SampleAggregate[] Aggregate(SampleAggregate[] sampleAggregates, int resolution)
    {
      // Double division keeps fractional bucket sizes, e.g. 1000 entries at resolution 300 give
      // 3.33 per bucket; a resolution of 0 gives infinity here rather than an exception.
      var bucketSize = (double)sampleAggregates.Length / resolution;
      return Chunker.Chunk(sampleAggregates, bucketSize)
        .Select(SampleAggregate.FromRanges)
        .ToArray();
    }

    public static SampleAggregate Aggregate(SampleAggregate[] sampleAggregates, int fromIndex, int toIndex)
    {
      var minimum = float.MaxValue;
      var maximum = float.MinValue;
      for (var i = fromIndex; i < toIndex; i++)
      {
        var sampleRange = sampleAggregates[i];
        if (sampleRange.Maximum > maximum)
        {
          maximum = sampleRange.Maximum;
        }

        if (sampleRange.Minimum < minimum)
        {
          minimum = sampleRange.Minimum;
        }
      }

      return new SampleAggregate
      {
        Maximum = maximum,
        Minimum = minimum,
      };
    }
  }
}
