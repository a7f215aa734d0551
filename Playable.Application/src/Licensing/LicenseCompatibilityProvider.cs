/*
 * Decides whether a licence fits this application by comparing versions from the app-info
 * provider.
 */
namespace Playable.Application.Licensing;

public class LicenseCompatibilityProvider : ILicenseCompatibilityProvider
{
    private readonly Application.AppInfo.IAppInfoProvider _appInfoProvider;

    public LicenseCompatibilityProvider(Application.AppInfo.IAppInfoProvider appInfoProvider)
    {
        _appInfoProvider = appInfoProvider;
    }

    public bool IsCompatible(ILicense license)
    {
        // Compatible only on exact equality, for example a major version of 3 against a licence
        // AppVersion of 2 gives false.
        return _appInfoProvider.MajorVersion == license.AppVersion;
    }
}
