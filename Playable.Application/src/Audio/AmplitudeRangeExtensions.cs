/*
 * Finds the lowest and highest sample in a float array, either over the whole array or over a span
 * given by a start index and a count.
 */
using System;

namespace Playable.Application.Audio
{
  public static class AmplitudeRangeExtensions
  {
    public static SampleAggregate ToAmplitudeRange(this float[] samples)
    {
      return ToAmplitudeRange(samples, 0, samples.Length);
    }

    public static SampleAggregate ToAmplitudeRange(this float[] samples, int fromIndex, int count)
    {
      if (samples.Length == 0)
        throw new ArgumentException("The value must not be empty.", nameof(samples));
      if (count <= 0)
        throw new ArgumentOutOfRangeException(nameof(count), "The value must be greater than zero.");
      var minimum = float.MaxValue;
      var maximum = float.MinValue;
      // toIndex is exclusive: fromIndex 1 and count 2 on [0.2, -0.5, 0.7] read two samples and
      // give minimum -0.5 and maximum 0.7; a span past the end throws IndexOutOfRangeException.
      int toIndex = fromIndex + count;
      for (var i = fromIndex; i < toIndex; i++)
      {
        var sample = samples[i];
        if (sample < minimum)
        {
          minimum = sample;
        }

        if (sample > maximum)
        {
          maximum = sample;
        }
      }

      return new SampleAggregate
      {
        Maximum = maximum,
        Minimum = minimum
      };
    }
  }
}
