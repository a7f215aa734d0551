/*
 * Reads the current licensed state from the status provider on each CheckLicensing call and raises
 * it through LicensedStateChanged, even when it has not changed.
 */
using System;
using Playable.Application.Events;

namespace Playable.Application.Licensing;

public class LicenseChecker : ILicenseChecker
{
    private readonly ILicensingStatusProvider _licensingStatusProvider;

    public event EventHandler<EventArgs<LicensedState>>? LicensedStateChanged;

    public LicenseChecker(ILicensingStatusProvider licensingStatusProvider)
    {
        _licensingStatusProvider = licensingStatusProvider;
    }

    public void CheckLicensing()
    {
        // The null-conditional call skips its arguments too, so without subscribers the licensed
        // state is not even read.
        LicensedStateChanged?.Invoke(this, new EventArgs<LicensedState>(_licensingStatusProvider.GetLicensedState()));
    }
}
