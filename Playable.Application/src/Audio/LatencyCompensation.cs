/*
 * Moves a playback position back by the output latency scaled by tempo, wrapping around a loop
 * that has already repeated.
 */
using System;
using Playable.Common;

namespace Playable.Application.Audio
{
    internal class LatencyCompensation
    {
        public static double GetLatencyCompensatedPosition(double rawPosition, double latency, DoubleRange? loop,
            bool hasLooped, double tempo)
        {
            var latencyFramesDelta = latency * tempo;
            // Take a loop starting at 100 with Length 100, latency 10 and tempo 1. Once looped, a
            // raw 105 becomes 195 and a raw 150 becomes 140, and the result is never set before
            // the loop start. Without looping, 5 becomes -5, since nothing clamps at zero.
            var preliminaryLatencyCompensatedPosition = loop != null && hasLooped && rawPosition < loop.Value.Start + latencyFramesDelta
                ? rawPosition + loop.Value.Length - latencyFramesDelta
                : rawPosition - latencyFramesDelta;
            return loop != null && hasLooped
                ? Math.Max(loop.Value.Start, preliminaryLatencyCompensatedPosition)
                : preliminaryLatencyCompensatedPosition;
        }
    }
}
