/*
 * Declares the calls that show the trial reminder dialog or the trial-expired dialog, and the call
 * that dismisses the reminder.
 */
namespace Playable.Application.Licensing
{
    public interface ITrialDialogProvider
    {
        void ShowTrialReminderDialog();

        void ShowTrialExpiredDialog();

        void DismissTrialReminderDialog();
    }
}
