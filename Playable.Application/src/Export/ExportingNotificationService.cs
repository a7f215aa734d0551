/*
 * Shows and closes a progress dialog during audio export, sending dialog work to the main thread
 * through the task runner. The current dialog lives in one field: ShowExporting sets it, and
 * HideExporting or a user cancel clears it. Progress updates apply only while the field is set,
 * and a cancel is forwarded as ExportCancelled.
 */
using System;
using Playable.Common.Logging;
using Playable.Common.Tasks;
using Playable.Domain.Export;

namespace Playable.Application.Export
{
    public class ExportingNotificationService : IExportingNotificationService
    {
        public event EventHandler<EventArgs>? ExportCancelled;

        private readonly IExportingViewFactory _exportingViewFactory;
        private readonly ITaskRunner _taskRunner;
        private IExportingAudioDialog? _exportingAudioDialog;

        public ExportingNotificationService(IExportingViewFactory exportingViewFactory, ITaskRunner taskRunner)
        {
            _exportingViewFactory = exportingViewFactory;
            _taskRunner = taskRunner;
        }

        public void ShowExporting(ExportArguments exportArguments)
        {
            // Closes any dialog left over from a previous export before creating the new one.
            _taskRunner.InvokeOnMain(HideExporting);

            _exportingAudioDialog = _exportingViewFactory.CreateNewExportingAudioDialog();
            _exportingAudioDialog.TimeRangeOption = exportArguments.TimeRangeOption;
            _exportingAudioDialog.Cancelled += ExportingAudioDialogOnCancelled;

            // The modal is started asynchronously on the main thread, so ShowExporting returns
            // while the dialog blocks. An export that has ended, or given way to another, by the
            // time this runs shows nothing.
            var exportingAudioDialog = _exportingAudioDialog;
            _taskRunner.StartInvokeOnMain(() =>
            {
                if (_exportingAudioDialog != exportingAudioDialog)
                    return;
                Log.Instance.Debug($"Calling _exportingAudioDialog.ShowModal\r\n" +
                                   $"_exportingAudioDialog = {exportingAudioDialog}\r\n" +
                                   $"{new System.Diagnostics.StackTrace()}");
                exportingAudioDialog.ShowModal();
            });
        }

        public float Progress
        {
            set
            {
                if (_exportingAudioDialog == null)
                    return;
                // The value is a fraction: 0.456 becomes 45.6, shown as "46%".
                var percentage = value * 100;
                _exportingAudioDialog.ProgressText = $"{percentage:F0}%";
            }
        }

        public void HideExporting()
        {
            _taskRunner.InvokeOnMain(() => { _exportingAudioDialog?.Close(); });
            Log.Instance.Debug($"Setting _exportingAudioDialog = null\r\n" +
                               $"{new System.Diagnostics.StackTrace()}");
            // Clearing the field stops later Progress updates and makes a pending modal start for
            // this dialog do nothing.
            _exportingAudioDialog = null;
        }

        private void ExportingAudioDialogOnCancelled(object sender, EventArgs e)
        {
            Log.Instance.Debug($"Setting _exportingAudioDialog = null\r\n" +
                               $"{new System.Diagnostics.StackTrace()}");
            // No Close call is made here; only the field is cleared before listeners are notified.
            _exportingAudioDialog = null;
            ExportCancelled?.Invoke(this, EventArgs.Empty);
        }
    }
}
