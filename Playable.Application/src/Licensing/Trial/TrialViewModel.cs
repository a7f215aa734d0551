/*
 * Supplies the trial dialog's message from the trial provider's remaining time and carries out its
 * buttons: buying opens the configured page, entering details swaps dialogs, continuing dismisses,
 * and exiting only raises an event for a listener to act on.
 */
using System;
using Humanizer;
using Playable.Application.Settings;

namespace Playable.Application.Licensing.Trial;

/// <summary>
/// Backs the trial reminder and trial expired dialog.
/// </summary>
public class TrialViewModel : ITrialViewModel
{
    private readonly ITrialProvider _trialProvider;
    private readonly ITrialDialogProvider _trialDialogProvider;
    private readonly ILicenseDetailsDialogProvider _licenseDetailsDialogProvider;
    private readonly IUrlLauncher _urlLauncher;
    private readonly IApplicationSettings _applicationSettings;

    public event EventHandler? ExitApplicationRequested;

    public TrialViewModel(
        ITrialProvider trialProvider,
        ITrialDialogProvider trialDialogProvider,
        ILicenseDetailsDialogProvider licenseDetailsDialogProvider,
        IUrlLauncher urlLauncher,
        IApplicationSettings applicationSettings)
    {
        _trialProvider = trialProvider;
        _trialDialogProvider = trialDialogProvider;
        _licenseDetailsDialogProvider = licenseDetailsDialogProvider;
        _urlLauncher = urlLauncher;
        _applicationSettings = applicationSettings;
    }

    public string TrialReminderMessage
    {
        get
        {
            var remaining = _trialProvider.TrialRemaining;
            // The trial provider clamps to zero, so an ended trial lands here.
            if (remaining <= TimeSpan.Zero)
            {
                return "Your Playable trial has ended. To keep using Playable, buy a license or enter your license details.";
            }

            // Days round up, so 1.2 days shows 2 and 0.1 shows 1; the message never says zero days
            // while the trial runs, and Humanizer gives "1 day" or "2 days".
            var days = (int) Math.Ceiling(remaining.TotalDays);
            return $"Your Playable trial ends in {"day".ToQuantity(days)}. To keep using Playable after that, buy a license or enter your license details.";
        }
    }

    public void RequestBuyLicense()
    {
        // The URL comes from the application settings.
        _urlLauncher.Launch(_applicationSettings.BuyPageUrl);
    }

    /// <summary>
    /// Closes the trial dialog and opens the licence details dialog in its place.
    /// </summary>
    public void EnterLicenseDetails()
    {
        // The reminder dialog is dismissed before the licence dialog is shown.
        _trialDialogProvider.DismissTrialReminderDialog();
        _licenseDetailsDialogProvider.ShowDialog();
    }

    public void ContinueTrial()
    {
        // Dismissing leaves the trial running; nothing else changes.
        _trialDialogProvider.DismissTrialReminderDialog();
    }

    public void ExitApplication()
    {
        // Nothing exits here; a listener on ExitApplicationRequested must act on it.
        ExitApplicationRequested?.Invoke(this, EventArgs.Empty);
    }
}
