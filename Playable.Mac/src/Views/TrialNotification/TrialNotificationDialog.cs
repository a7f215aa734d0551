/*
 * Shows the trial dialog modally after setting its view controller up, either as a reminder that
 * lets the user continue the trial, or as an expiry notice that offers exiting instead.
 */
using AppKit;

using Foundation;

using Playable.Mac.Controls;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views.TrialNotification
{
    public class TrialNotificationDialog
        : Dialog<TrialNotificationViewController>
    {
        public void ShowReminder()
        {
            ViewController.ConfigureForReminder();
            ShowModal();
        }

        public void ShowExpired()
        {
            ViewController.ConfigureForExpired();
            ShowModal();
        }
    }
}
