/*
 * Exposes tempo as a read-only percentage, along with settings for stepping it: whether stepping
 * is enabled, the step percentage and a loop count. The remaining loop count and progress
 * visibility are read-only. Each value has its own parameterless change event, and Activated is
 * separate.
 */
using System;

namespace Playable.Application.Tempo
{
    public interface ITempoViewModel
    {
        event EventHandler Activated;

        event EventHandler TempoPercentageChanged;

        event EventHandler IncrementEnabledChanged;

        event EventHandler IncrementPercentageChanged;

        event EventHandler IncrementLoopCountChanged;

        event EventHandler RemainingIncrementLoopCountChanged;

        event EventHandler IncrementProgressIsVisibleChanged;

        decimal TempoPercentage { get; }

        bool IncrementEnabled { get; set; }

        decimal IncrementPercentage { get; set; }

        int IncrementLoopCount { get; set; }

        int RemainingIncrementLoopCount { get; }

        bool IncrementProgressIsVisible { get; }
    }
}
