/*
 * Shows trial reminder and expired notices and dismisses the reminder, all through one
 * notification dialog.
 */
using Playable.Application.Licensing;
using Playable.Mac.Views.TrialNotification;

namespace Playable.Mac.Services.Licensing
{
    public class TrialDialogProvider : ITrialDialogProvider
    {
        private TrialNotificationDialog _trialNotificationDialog;

        /// <summary>
        /// Created by the first call and reused afterwards, so dismissing before anything was shown
        /// creates a dialog only to close it.
        /// </summary>
        private TrialNotificationDialog TrialNotificationDialog =>
            _trialNotificationDialog ?? (_trialNotificationDialog = new TrialNotificationDialog());

        public void ShowTrialReminderDialog()
        {
            TrialNotificationDialog.ShowReminder();
        }

        public void ShowTrialExpiredDialog()
        {
            TrialNotificationDialog.ShowExpired();
        }

        public void DismissTrialReminderDialog()
        {
            TrialNotificationDialog.Close();
        }
    }
}
