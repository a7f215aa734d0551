/*
 * Wraps the export progress view controller in a dialog and forwards progress text and a message
 * to it through write-only properties. The message is chosen from the time range option. When the
 * controller reports a Cancel response, the dialog closes itself and then raises Cancelled. Any
 * other response is ignored.
 */
using System;
using Playable.Application.Events;
using Playable.Application.Export;
using Playable.Application.Users;
using Playable.Domain;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views.Export
{
    public class ExportingAudioDialog : Dialog<ExportingAudioViewController>, IExportingAudioDialog
    {
        public event EventHandler Cancelled;
        
        public ExportingAudioDialog()
        {
            ViewController.UserResponded += HandleViewControllerUserResponded;
        }

        public string ProgressText {
            set => ViewController.ProgressText = value;
        }
        
        public TimeRangeOption TimeRangeOption {
            // For example, Selection gives "Exporting selection..." and any other option
            // gives "Exporting track...".
            set => ViewController.Message = "Exporting " + (value == TimeRangeOption.Selection ? "selection" : "track") + "...";
        }


        private void HandleViewControllerUserResponded(object sender, EventArgs<UserDialogResponse> e)
        {
            if (e.Value != UserDialogResponse.Cancel)
            {
                return;
            }

            // Close runs before Cancelled is raised, so handlers see a dialog that is already
            // closed.
            Close();
            Cancelled?.Invoke(this, EventArgs.Empty);
        }
    }
}
