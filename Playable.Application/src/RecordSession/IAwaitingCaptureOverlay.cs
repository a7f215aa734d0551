/*
 * Declares an overlay for the awaiting-capture step of a record session that can be shown and
 * closed and raises a parameterless Cancelled event.
 */
using System;

namespace Playable.Application.RecordSession
{
    public interface IAwaitingCaptureOverlay
    {
        event EventHandler Cancelled;

        void Show();

        void Close();
    }
}
