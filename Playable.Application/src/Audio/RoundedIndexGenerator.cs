/*
 * Yields indexCount evenly spaced indexes into elementCount elements, each rounded to the nearest
 * whole index.
 */
using System;
using System.Collections.Generic;

namespace Playable.Application.Audio
{
    internal static class RoundedIndexGenerator
    {
        public static IEnumerable<int> GetIndexes(int elementCount, int indexCount)
        {
            if (elementCount <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(elementCount), elementCount, "The value must be greater than zero.");
            }
            if (indexCount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(indexCount), indexCount, "The value must not be less than zero.");
            }
            // For 10 elements and 4 indexes the step is 2.5, giving 0, 3, 5 and 8, and 0 indexes
            // yields nothing. As this is an iterator, invalid arguments throw only when
            // enumeration begins.
            var fraction = (double)elementCount / indexCount;
            for (var i = 0; i < indexCount; i++)
            {
                yield return (int) (fraction * i + 0.5);
            }
        }
    }
}
