/*
 * Draws a waveform across a view of a given pixel width. The aggregate index range is split into
 * evenly spaced pixel slots, each slot's aggregates are merged into one, and that result is placed
 * at the slot's left pixel. Every slot shares one line width.
 */
using Playable.Application.Audio;
using Playable.Common;
using System;
using System.Collections.Generic;

namespace Playable.Audio.Visualization
{
    public static class AggregateDrawing
    {
        public static AggregateDrawingData GetAggregateDrawingData(
            SampleAggregate[] sampleAggregates, 
            DoubleRange aggregateIndexRange, 
            float viewWidth,
            int minLineWidth,
            int maxLineWidth,
            int minGap)
        {
            // Slot width is at least one pixel per index, rounded up, and never below minLineWidth
            // plus minGap. For example, width 100 over 200 indices gives ceil(0.5) = 1, which
            // rises to 3 with a line width of 2 and a gap of 1.
            int aggregateEntryAccumulatedLength = (int)Math.Max(Math.Ceiling(viewWidth / aggregateIndexRange.Length), minLineWidth + minGap);
            // The line fills its slot except for the gap, capped at maxLineWidth.
            int lineWidth = Math.Min(aggregateEntryAccumulatedLength - minGap, maxLineWidth);

            List<PlacedAggregate> placedAggregates = new List<PlacedAggregate>();

            float accumulatedPixelWidthsPerView = viewWidth / aggregateEntryAccumulatedLength;
            double aggregateIndeceLengthPerView = aggregateIndexRange.Length / accumulatedPixelWidthsPerView;

            // A fractional slot count rounds the loop up: 100 / 3 = 33.3 gives 34 slots at pixels
            // 0 to 99, each spanning 6 indices.
            for (int viewIndex = 0; viewIndex < accumulatedPixelWidthsPerView; viewIndex++)
            {
                double viewStartIndex = aggregateIndexRange.Start + viewIndex * aggregateIndeceLengthPerView;
                double viewEndIndex = aggregateIndexRange.Start + (viewIndex + 1) * aggregateIndeceLengthPerView;

                int viewStartIndexInt = (int)(viewStartIndex + 0.5);
                // Both ends round to the nearest index, and the end is clamped to the array
                // length.
                int viewEndIndexInt = Math.Min((int)(viewEndIndex + 0.5), sampleAggregates.Length);
                
                SampleAggregate viewAggregate = AmplitudeRangeAggregator.Aggregate(sampleAggregates, viewStartIndexInt, viewEndIndexInt);

                PlacedAggregate aggregate = new PlacedAggregate(viewIndex * aggregateEntryAccumulatedLength, viewAggregate);
                placedAggregates.Add(aggregate);
            }

            return new AggregateDrawingData(lineWidth, placedAggregates);
        }
    }

    public class AggregateDrawingData
    {
        public int LineWidth { get; }
        public IEnumerable<PlacedAggregate> PlacedAggregates { get; }

        public AggregateDrawingData(int lineWidth, IEnumerable<PlacedAggregate> placedAggregates) 
        {
            LineWidth = lineWidth;
            PlacedAggregates = placedAggregates;
        }
    }

    public class PlacedAggregate
    {
        public int Position { get; }
        public SampleAggregate SampleAggregate { get; }

        public PlacedAggregate(int position, SampleAggregate sampleAggregate)
        {
            Position = position;
            SampleAggregate = sampleAggregate;
        }
    }
}
