/*
 * Backs a license details entry view with a settable email and license key text, plus a read-only
 * validation text and validity flag. Three events carry a typed payload: a bool for validity and a
 * string for the validation and key texts. CheckLicensing has no payload. The methods load details
 * from a store and accept or cancel the current entry.
 */
using System;
using Playable.Application.Events;

namespace Playable.Application.Licensing.LicenseDetails
{
    public interface ILicenseDetailsViewModel
    {
        event EventHandler<EventArgs<bool>> IsLicenseValidChanged;

        event EventHandler<EventArgs<string>> ValidationResultTextChanged;

        event EventHandler<EventArgs<string>> LicenseKeyTextChanged;

        event EventHandler CheckLicensing;

        string Email { get; set; }

        string LicenseKeyText { get; set; }

        string ValidationResultText { get; }

        bool LicenseIsValid { get; }

        // Methods.

        void UpdateDetailsFromStore();

        void AcceptLicenseDetailsEntry();

        void CancelLicenseDetailsEntry();
    }
}
