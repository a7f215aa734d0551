/*
 * Holds the email and key text typed into the licence dialog and validates again on each change.
 * Empty fields and text with no candidate key are rejected here; the rest go through the licence
 * factory and then the status provider, whose result picks the message. Subscribers hear the
 * message on every validation, validity only when it flips, and the key text when a verified key
 * replaces the pasted text. Cancelling reloads both fields from the store, which verifies the
 * stored details again.
 */
using System;
using BrivoTro.Licensing;
using Playable.Application.Events;

namespace Playable.Application.Licensing.LicenseDetails;

/// <summary>
/// Checks the entered email and key on every change; only a valid licence can be accepted, and
/// accepting it stores it and asks for licensing to be checked again.
/// </summary>
public class LicenseDetailsViewModel : ILicenseDetailsViewModel
{
    private readonly ILicenseKeyExtractor _licenseKeyExtractor;
    private readonly ILicenseFactory _licenseFactory;
    private readonly ILicenseStore _licenseStore;
    private readonly ILicensingStatusProvider _licensingStatusProvider;

    /// <summary>
    /// Email and key text are kept in fields so that UpdateDetailsFromStore can set both before a
    /// single validation runs.
    /// </summary>
    private string _email;
    private string _licenseKeyText;
    /// <summary>
    /// Set while the entered details make a valid licence.
    /// </summary>
    private ILicense? _license;

    /// <summary>
    /// IsLicenseValidChanged fires only when validity flips, while ValidationResultTextChanged
    /// fires on every validation.
    /// </summary>
    public event EventHandler<EventArgs<bool>>? IsLicenseValidChanged;
    public event EventHandler<EventArgs<string>>? ValidationResultTextChanged;
    public event EventHandler<EventArgs<string>>? LicenseKeyTextChanged;
    public event EventHandler? CheckLicensing;

    public LicenseDetailsViewModel(
        ILicenseKeyExtractor licenseKeyExtractor,
        ILicenseFactory licenseFactory,
        ILicenseStore licenseStore,
        ILicensingStatusProvider licensingStatusProvider)
    {
        _licenseKeyExtractor = licenseKeyExtractor;
        _licenseFactory = licenseFactory;
        _licenseStore = licenseStore;
        _licensingStatusProvider = licensingStatusProvider;
    }

    public string Email
    {
        get => _email;
        set
        {
            _email = value;
            Validate();
        }
    }

    public string LicenseKeyText
    {
        get => _licenseKeyText;
        set
        {
            _licenseKeyText = value;
            Validate();
        }
    }

    public string ValidationResultText { get; private set; }

    public bool LicenseIsValid => _license != null;

    public void UpdateDetailsFromStore()
    {
        // GetLicense verifies the stored details again through the factory, so stored details that
        // no longer verify give no licence and empty both fields.
        var license = _licenseStore.GetLicense().License;
        // The email is written to the field, not the property, so the key is in place before the
        // one validation below.
        _email = license?.Email;
        // The helper raises LicenseKeyTextChanged only when the text differs.
        SetLicenseKeyText(license?.Key);
        Validate();
    }

    public void AcceptLicenseDetailsEntry()
    {
        // With no valid licence there is nothing to store, so acceptance does nothing.
        if (_license == null)
        {
            return;
        }

        _licenseStore.SetLicense(_license);
        // Raised only after the store has been written, so a licensing check run from it reads the
        // new details.
        CheckLicensing?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Drops the entered details and shows the stored ones again.
    /// </summary>
    public void CancelLicenseDetailsEntry()
    {
        UpdateDetailsFromStore();
    }

    private void Validate()
    {
        // Captured before the licence is cleared, so the comparison at the end detects a flip in
        // either direction.
        var wasValid = LicenseIsValid;
        // Cleared first, so every branch except Valid leaves no licence and LicenseIsValid false.
        _license = null;
        string text;

        if (string.IsNullOrEmpty(_email))
        {
            text = "Enter the email address the license was bought with.";
        }
        else if (string.IsNullOrEmpty(_licenseKeyText))
        {
            text = "Enter the license key.";
        }
        else if (_licenseKeyExtractor.ExtractCandidateLicenseKeys(_licenseKeyText).Length == 0)
        {
            text = "This is not a license key.";
        }
        else
        {
            var creationResult = _licenseFactory.GetLicense(new BrivoTro.Licensing.LicenseDetails { Email = _email, Key = _licenseKeyText });

            // A factory failure becomes Invalid in the status provider and falls to the default
            // message; only a compatible licence reaches Valid.
            switch (_licensingStatusProvider.GetLicensingStatus(creationResult).ValidationResult)
            {
                case LicenseValidationResult.Valid:
                    _license = creationResult.License;
                    text = $"{_license.LicenseType.GetDescription()} for {_license.Email}.";
                    // The key found in pasted text replaces the text.
                    SetLicenseKeyText(_license.Key);
                    break;
                case LicenseValidationResult.Incompatible:
                    text = "This license is for another version of Playable.";
                    break;
                default:
                    text = "This license key is not valid for this email address.";
                    break;
            }
        }

        ValidationResultText = text;
        // Raised even when the text equals the previous text.
        ValidationResultTextChanged?.Invoke(this, new EventArgs<string>(text));

        if (LicenseIsValid != wasValid)
        {
            IsLicenseValidChanged?.Invoke(this, new EventArgs<bool>(LicenseIsValid));
        }
    }

    private void SetLicenseKeyText(string value)
    {
        // An equal value raises nothing; the field is set without validating again, so the call
        // inside Validate does not recurse.
        if (value == _licenseKeyText)
        {
            return;
        }

        _licenseKeyText = value;
        LicenseKeyTextChanged?.Invoke(this, new EventArgs<string>(value));
    }
}
