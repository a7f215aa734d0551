/*
 * Declares an overlay for the capturing step that can be shown and closed and raises Cancelled,
 * with the same shape as the awaiting-capture overlay.
 */
using System;

namespace Playable.Application.RecordSession
{
    public interface ICapturingOverlay
    {
        event EventHandler Cancelled;

        void Show();

        void Close();
    }
}
