/*
 * Runs a licensing check and reports the resulting licensed state through LicensedStateChanged.
 */
using Playable.Application.Events;
using System;

namespace Playable.Application.Licensing
{
    public interface ILicenseChecker
    {
        event EventHandler<EventArgs<LicensedState>> LicensedStateChanged;
        void CheckLicensing();
    }
}
