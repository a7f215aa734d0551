/*
 * Overlay shown during export that raises Cancelled when the user cancels.
 */
using System;

namespace Playable.Application.Export
{
    public interface IExportingOverlay
    {
        event EventHandler Cancelled;
        void Show();
        void Close();
    }
}
