/*
 * Reads and writes the licence details in the user settings and saves after each write. Each
 * GetLicense rebuilds the licence through the factory, so its result depends on the details
 * verifying now.
 */
using Playable.Application.Settings;

namespace Playable.Application.Licensing;

/// <summary>
/// Keeps the licence details in the user settings and checks them again on every load.
/// </summary>
public class LicenseStore : ILicenseStore
{
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly ILicenseFactory _licenseFactory;

    public LicenseStore(IUserSettingsProvider userSettingsProvider, ILicenseFactory licenseFactory)
    {
        _userSettingsProvider = userSettingsProvider;
        _licenseFactory = licenseFactory;
    }

    public LicenseLoadResult GetLicense()
    {
        var licenseDetails = _userSettingsProvider.Settings.LicenseDetails;

        // No details or an empty key counts as no licence; an email alone is not enough.
        if (string.IsNullOrEmpty(licenseDetails?.Key))
        {
            return new LicenseLoadResult(LicenseLoadResultType.NotPresent);
        }

        var creationResult = _licenseFactory.GetLicense(licenseDetails);

        // Any factory result other than Success is reported as a validation error without a
        // licence.
        return creationResult.Type == LicenseCreationResultType.Success
            ? new LicenseLoadResult(LicenseLoadResultType.Success, creationResult.License)
            : new LicenseLoadResult(LicenseLoadResultType.ValidationError);
    }

    public void SetLicense(ILicense license)
    {
        // Only the email and key are kept; the other licence fields come from the key again on the
        // next load.
        _userSettingsProvider.Settings.LicenseDetails = new BrivoTro.Licensing.LicenseDetails { Email = license.Email, Key = license.Key };
        _userSettingsProvider.Save();
    }
}
