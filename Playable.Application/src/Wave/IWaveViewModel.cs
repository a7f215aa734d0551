/*
 * Holds one wave's sample aggregates and its view proportion range as a DoubleRange. Both are
 * settable, and each has a parameterless change event.
 */
using System;
using Playable.Application.Audio;
using Playable.Common;

namespace Playable.Application.Wave
{
    public interface IWaveViewModel
    {
        DoubleRange ViewProportionRange { get; set; }

        SampleAggregate[] SampleAggregates { get; set; }

        event EventHandler ViewProportionRangeChanged;

        event EventHandler SampleAggregatesChanged;

    }
}
