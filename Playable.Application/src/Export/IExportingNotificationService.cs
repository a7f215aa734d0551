/*
 * Shows and hides export progress for given export arguments, accepts progress values, and raises
 * ExportCancelled on cancellation.
 */
using Playable.Domain.Export;
using System;

namespace Playable.Application.Export
{
    public interface IExportingNotificationService
    {
        event EventHandler<EventArgs> ExportCancelled;

        float Progress { set; }

        void ShowExporting(ExportArguments exportArguments);
        void HideExporting();
    }
}
