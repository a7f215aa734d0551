/*
 * Tracks a total time length and a visible time range. The range is settable and the length is
 * read-only, and each has an event whose payload has the property's type.
 */
using System;
using Playable.Application.Events;
using Playable.Common;

namespace Playable.Application.WaveViewRange
{
    public interface IWaveViewRangeViewModel
    {
        // Events.

        event EventHandler<EventArgs<double>> TimeLengthChanged;

        event EventHandler<EventArgs<DoubleRange>> ViewTimeRangeChanged;

        // Properties.

        double TimeLength { get; }

        DoubleRange ViewTimeRange { get; set; }
    }
}
