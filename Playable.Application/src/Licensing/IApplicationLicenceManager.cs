/*
 * Checks licensing, shows license details, and reports whether the application is locked, raising
 * IsLockedChanged when that changes.
 */
using Playable.Application.Events;
using System;

namespace Playable.Application.Licensing
{
    public interface IApplicationLicenceManager
    {
        event EventHandler<EventArgs<bool>> IsLockedChanged;
        void CheckLicensing();
        void ShowLicenseDetails();
        bool IsLocked { get; }
        LicensedState LicensedState { get; }
    }
}
