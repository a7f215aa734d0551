/*
 * Supplies display text for track length, play position, selection and view. Each is a read-only
 * string paired by name with its own event that carries string text. The four properties and four
 * events correspond one to one.
 */
using System;
using Playable.Application.Events;

namespace Playable.Application.TransportInfo
{
    public interface ITransportInfoViewModel
    {
        event EventHandler<EventArgs<string>> TrackLengthValueTextChanged;

        event EventHandler<EventArgs<string>> PlayPositionValueTextChanged;

        event EventHandler<EventArgs<string>> SelectionValueTextChanged;

        event EventHandler<EventArgs<string>> ViewValueTextChanged;

        string PlayPositionValueText { get; }

        string TrackLengthValueText { get; }

        string SelectionValueText { get; }

        string ViewValueText { get; }
    }
}
