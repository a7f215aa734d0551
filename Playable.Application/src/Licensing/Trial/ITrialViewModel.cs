/*
 * Backs a trial dialog by supplying the reminder message and handling the buy, enter-license,
 * continue and exit choices. It also offers a parameterless ExitApplicationRequested event for
 * listeners.
 */
using System;

namespace Playable.Application.Licensing.Trial
{
    public interface ITrialViewModel
    {
        event EventHandler ExitApplicationRequested;

        string TrialReminderMessage { get; }

        void RequestBuyLicense();

        void EnterLicenseDetails();

        void ContinueTrial();

        void ExitApplication();
    }
}
