/*
 * Exposes master volume, track gain and pan as settable decimals, plus a read-only flag for
 * whether pan is available. Master and track volume changes raise parameterless events. The pan
 * availability and pan value events carry a bool or a decimal.
 */
using System;
using Playable.Application.Events;

namespace Playable.Application.Volume
{
    public interface IVolumeViewModel
    {
        // Events.

        event EventHandler MasterVolumeChanged;

        event EventHandler TrackVolumeChanged;

        event EventHandler<EventArgs<bool>> PanIsAvailableChanged;

        event EventHandler<EventArgs<decimal>> PanValueChanged;

        // Properties.

        decimal MasterVolume { get; set; }

        decimal TrackGain { get; set; }

        bool PanIsAvailable { get; }

        decimal Pan { get; set; }
    }
}
