/*
 * Holds one waveform's visible proportion range and its sample aggregates, and each setter raises
 * its change event only when the value differs. SampleAggregates starts as an empty array. Its
 * equality check uses Equals on the array, which compares references, so a new array with the same
 * contents still raises SampleAggregatesChanged.
 */
using System;
using Playable.Application.Audio;
using Playable.Common;

namespace Playable.Application.Wave {
    public class WaveViewModel : IWaveViewModel {
        private SampleAggregate[] _sampleAggregates = new SampleAggregate[0];
        
        public event EventHandler ViewProportionRangeChanged;
        public event EventHandler SampleAggregatesChanged;

        public DoubleRange ViewProportionRange {
            get => _viewProportionRange;
            set {
                if (_viewProportionRange.Equals(value)) {
                    return;
                }
                _viewProportionRange = value;
                ViewProportionRangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SampleAggregate[] SampleAggregates {
            get => _sampleAggregates;
            set {
                if (_sampleAggregates.Equals(value)) {
                    return;
                }
                _sampleAggregates = value;
                SampleAggregatesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private DoubleRange _viewProportionRange;
    }
}
