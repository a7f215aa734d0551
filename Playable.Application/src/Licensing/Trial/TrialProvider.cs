/*
 * Derives the remaining trial time from the first run date, the configured trial length and the
 * current UTC time, and shows the trial dialogs through the dialog provider. Each read of
 * TrialRemaining asks the run info provider again, so TrialIsActive and the reminder check read
 * the first run date afresh each time.
 */
using System;
using Playable.Application.Settings;
using Playable.Application.Time;

namespace Playable.Application.Licensing.Trial;

/// <summary>
/// The trial runs for TrialLength from the first run; in its last TrialReminderPeriod a reminder
/// is shown at each licensing check.
/// </summary>
public class TrialProvider : ITrialProvider
{
    private readonly IAppRunInfoProvider _appRunInfoProvider;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IApplicationSettings _applicationSettings;
    private readonly ITrialDialogProvider _trialDialogProvider;

    public TrialProvider(
        IAppRunInfoProvider appRunInfoProvider,
        IDateTimeProvider dateTimeProvider,
        IApplicationSettings applicationSettings,
        ITrialDialogProvider trialDialogProvider)
    {
        _appRunInfoProvider = appRunInfoProvider;
        _dateTimeProvider = dateTimeProvider;
        _applicationSettings = applicationSettings;
        _trialDialogProvider = trialDialogProvider;
    }

    /// <summary>
    /// Zero once the trial has ended.
    /// </summary>
    public TimeSpan TrialRemaining
    {
        get
        {
            // Example: first run on day 0, a 14-day trial length and now on day 10 leave 4 days.
            var remaining = _appRunInfoProvider.FirstRunDateTime + _applicationSettings.TrialLength - _dateTimeProvider.UtcNow;
            // A negative result clamps to zero, so after the end TrialIsActive is false.
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }
    }

    public bool TrialIsActive => TrialRemaining > TimeSpan.Zero;

    public void ConsiderTrialReminder()
    {
        var remaining = TrialRemaining;

        // The zero check keeps an ended trial from getting the reminder here. Example: with a
        // 3-day reminder period, 2 days left shows it and 5 days left does not.
        if (remaining > TimeSpan.Zero && remaining <= _applicationSettings.TrialReminderPeriod)
        {
            ShowTrialReminder();
        }
    }

    public void ShowTrialReminder()
    {
        _trialDialogProvider.ShowTrialReminderDialog();
    }

    public void ShowTrialExpired()
    {
        _trialDialogProvider.ShowTrialExpiredDialog();
    }
}
