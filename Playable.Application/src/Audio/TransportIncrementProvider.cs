/*
 * Turns repeated movement requests into an accelerating step. Calls arriving less than 200 ms
 * apart in the same direction grow the step, while a pause or a change of sign starts it over at
 * 1.
 */
using System;
using System.Diagnostics;
using Playable.Common;

namespace Playable.Application.Audio
{
    public class TransportIncrementProvider : ITransportIncrementProvider
    {
        private const double _incrementDefault = 1;
        private readonly TimeSpan _stopwatchSpeedResetThreshold = TimeSpanConverter.Milliseconds(200);
        private const double _accelerationConstant = 1;
        private const double _accelerationFactor = 0.98;
        private const double _incrementMax = 50;
        private double _increment = _incrementDefault;
        private readonly Stopwatch _stopwatch;
        private double _previousMultiplier;

        public TransportIncrementProvider()
        {
            _stopwatch = new Stopwatch();
        }

        public double GetNextPixelChange(double multiplier)
        {
            try
            {
                // A first call with a nonzero multiplier resets. The stored multiplier starts at
                // 0, and its sign differs from any nonzero multiplier.
                if (_stopwatch.Elapsed > _stopwatchSpeedResetThreshold || Math.Sign(multiplier) != Math.Sign(_previousMultiplier))
                {
                    _increment = _incrementDefault;
                    _previousMultiplier = multiplier;
                    return _increment * multiplier;
                }
                // Each quick call multiplies the step by 0.98 and adds 1, giving 1, 1.98, 2.94 and
                // so on, capped at 50. With multiplier 2 the returned changes are 2, 3.96 and
                // 5.88.
                _increment = (_increment * _accelerationFactor) + _accelerationConstant;
                if (_increment > _incrementMax)
                {
                    _increment = _incrementMax;
                }
                _previousMultiplier = multiplier;
                return _increment * multiplier;
            }
            finally
            {
                // Restarting in finally makes the 200 ms window count from the end of each call,
                // whichever branch returned.
                RestartTimer();
            }
        }

        private void RestartTimer()
        {
            _stopwatch.Restart();
        }
    }
}
