/*
 * Reports the remaining trial time and whether the trial is active, and offers calls to consider
 * or show a reminder and to show expiry.
 */
using System;

namespace Playable.Application.Licensing.Trial
{
    public interface ITrialProvider
    {
        TimeSpan TrialRemaining { get; }

        bool TrialIsActive { get; }

        void ConsiderTrialReminder();

        void ShowTrialReminder();

        void ShowTrialExpired();
    }
}
