/*
 * Modal dialog shown during export: its progress text and time range are set by the caller, and
 * Cancelled reports a user cancel.
 */
using Playable.Domain;
using System;

namespace Playable.Application.Export
{
    public interface IExportingAudioDialog
    {
        event EventHandler Cancelled;

        string ProgressText { set; }
        TimeRangeOption TimeRangeOption { set; }

        void ShowModal();
        void Close();
    }
}
