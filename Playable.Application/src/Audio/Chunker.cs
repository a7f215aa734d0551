/*
 * Lazily splits a collection into consecutive chunks of a possibly fractional size. Each boundary
 * is rounded to the nearest index, so chunk lengths differ by at most one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Playable.Application.Audio
{
    internal static class Chunker
    {
        public static IEnumerable<IEnumerable<TSource>> Chunk<TSource>(ICollection<TSource> source, double chunkSize)
        {
            // Only whole chunks come out. For 10 items at size 3.3 the boundaries are 3, 7 and 10,
            // giving chunks of 3, 4 and 3. At size 4 only two chunks come out and the last 2 items
            // are dropped.
            var chunkCount = (int)(source.Count / chunkSize);
            var chunkIndex = 0;
            var skip = 0;
            while (chunkIndex < chunkCount)
            {
                var thisIndex = (int) ((chunkIndex + 1) * chunkSize + 0.5);
                yield return source.Skip(skip).Take(thisIndex - skip);
                chunkIndex++;
                skip = thisIndex;
            }
        }

        public static IEnumerable<IEnumerable<TSource>> Chunk<TSource>(ICollection<TSource> source, double chunkSize,
            int startIndex, int count)
        {
            var chunkCount = (int)(count / chunkSize);
            var chunkIndex = 0;
            var skip = startIndex;
            while (chunkIndex < chunkCount)
            {
                // Same boundaries as above, measured over count elements and shifted by
                // startIndex.
                var thisIndex = (int)((chunkIndex + 1) * chunkSize + 0.5) + startIndex;
                yield return source.Skip(skip).Take(thisIndex - skip);
                chunkIndex++;
                skip = thisIndex;
            }
        }
    }
}
