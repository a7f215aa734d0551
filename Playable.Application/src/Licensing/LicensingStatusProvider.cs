/*
 * Turns licence results into validation results and an overall licensed state; a licence must also
 * pass the compatibility provider to be Valid. GetLicensedState loads and verifies the stored
 * licence on each call and falls back to the trial, while GetLicensingStatus judges a licence just
 * built from entered details, before it is stored.
 */
using Playable.Application.Licensing.Trial;

namespace Playable.Application.Licensing;

public class LicensingStatusProvider : ILicensingStatusProvider
{
    private readonly ILicenseStore _licenseStore;
    private readonly ILicenseCompatibilityProvider _licenseCompatibilityProvider;
    private readonly ITrialProvider _trialProvider;

    public LicensingStatusProvider(ILicenseStore licenseStore, ILicenseCompatibilityProvider licenseCompatibilityProvider, ITrialProvider trialProvider)
    {
        _licenseStore = licenseStore;
        _licenseCompatibilityProvider = licenseCompatibilityProvider;
        _trialProvider = trialProvider;
    }

    /// <summary>
    /// Licensed with a valid, compatible stored licence; otherwise Trialing while the trial runs,
    /// then Unlicensed.
    /// </summary>
    public LicensedState GetLicensedState()
    {
        var loadResult = _licenseStore.GetLicense();

        // A stored licence that is missing, fails to verify or is incompatible falls through to
        // the trial check.
        if (loadResult.Type == LicenseLoadResultType.Success && GetValidationResult(loadResult.License) == LicenseValidationResult.Valid)
        {
            return LicensedState.Licensed;
        }

        return _trialProvider.TrialIsActive ? LicensedState.Trialing : LicensedState.Unlicensed;
    }

    public LicensingStatus GetLicensingStatus(LicenseCreationResult licenseCreationResult)
    {
        // A failed creation is Invalid without consulting compatibility, because there is no
        // licence to check.
        return new LicensingStatus(licenseCreationResult.Type == LicenseCreationResultType.Success
            ? GetValidationResult(licenseCreationResult.License)
            : LicenseValidationResult.Invalid);
    }

    private LicenseValidationResult GetValidationResult(ILicense license)
    {
        // Compatibility alone chooses between Valid and Incompatible for a licence that exists.
        return _licenseCompatibilityProvider.IsCompatible(license) ? LicenseValidationResult.Valid : LicenseValidationResult.Incompatible;
    }
}
