/*
 * Tracks the application's licence state and routes licence checks to the matching trial or
 * licence-details UI. Both public entry points first update the cached LicensedState from the
 * status provider, then pick a dialog by that state. CheckLicensing always re-reads the state,
 * while ShowLicenseDetails re-reads it only while it is Unknown. Every state update compares the
 * locked flag before and after, so subscribers hear only about lock transitions, not about every
 * state change.
 */
using System;
using Playable.Application.Events;
using Playable.Application.Licensing.Trial;

namespace Playable.Application.Licensing;

internal class ApplicationLicenceManager : IApplicationLicenceManager
{
    private readonly ILicensingStatusProvider _licensingStatusProvider;
    private readonly ITrialProvider _trialProvider;
    private readonly ILicenseDetailsDialogProvider _licenseDetailsDialogProvider;

    /// <summary>
    /// Raised with the new IsLocked value, and only when a state update flips it.
    /// </summary>
    public event EventHandler<EventArgs<bool>>? IsLockedChanged;

    public ApplicationLicenceManager(
        ILicensingStatusProvider licensingStatusProvider,
        ITrialProvider trialProvider,
        ILicenseDetailsDialogProvider licenseDetailsDialogProvider)
    {
        _licensingStatusProvider = licensingStatusProvider;
        _trialProvider = trialProvider;
        _licenseDetailsDialogProvider = licenseDetailsDialogProvider;
    }

    public LicensedState LicensedState { get; private set; }
    /// <summary>
    /// Unknown and Unlicensed both lock, while Trialing and Licensed unlock, so a
    /// Trialing-to-Licensed change leaves this unchanged.
    /// </summary>
    public bool IsLocked => LicensedState is LicensedState.Unknown or LicensedState.Unlicensed;

    /// <summary>
    /// Always refreshes the state first. Licensed and Unknown then do nothing further.
    /// </summary>
    public void CheckLicensing()
    {
        UpdateLicensedState();

        if (LicensedState == LicensedState.Trialing)
        {
            ConsiderTrialReminder();
        }
        else if (LicensedState == LicensedState.Unlicensed)
        {
            ShowTrialExpired();
        }
    }

    public void ShowLicenseDetails()
    {
        // Uses the cached state unless it is still Unknown, so a state that changed since the last
        // refresh is not seen here.
        UpdateLicensedStateIfUnknown();

        switch (LicensedState)
        {
            case LicensedState.Trialing:
                ShowTrialReminder();
                break;
            case LicensedState.Unlicensed:
                ShowTrialExpired();
                break;
            case LicensedState.Licensed:
                ShowLicenseDetailsDialog();
                break;
            case LicensedState.Unknown:
                // Do nothing
                break;
            // Reached only for enum values outside the four handled states.
            default:
                throw new ArgumentOutOfRangeException(nameof(LicensedState), LicensedState, $"Unexpected value: {LicensedState}");
        }
    }

    private void UpdateLicensedStateIfUnknown()
    {
        if (LicensedState == LicensedState.Unknown)
        {
            UpdateLicensedState();
        }
    }

    private void UpdateLicensedState()
    {
        // The flag is captured before the assignment because IsLocked is derived from
        // LicensedState. Unknown to Unlicensed keeps it true, so no event is raised; Unlicensed to
        // Trialing turns it false and raises the event with false.
        var oldValue = IsLocked;

        LicensedState = _licensingStatusProvider.GetLicensedState();

        var newValue = IsLocked;

        if (newValue != oldValue)
        {
            IsLockedChanged?.Invoke(this, new EventArgs<bool>(newValue));
        }
    }

    private void ConsiderTrialReminder()
    {
        _trialProvider.ConsiderTrialReminder();
    }

    private void ShowTrialReminder()
    {
        _trialProvider.ShowTrialReminder();
    }

    private void ShowTrialExpired()
    {
        _trialProvider.ShowTrialExpired();
    }

    private void ShowLicenseDetailsDialog()
    {
        _licenseDetailsDialogProvider.ShowDialog();
    }
}
