/*
 * Reports the app's overall licensed state, and turns a license creation result from the imported
 * licensing library into a licensing status.
 */
using BrivoTro.Licensing;

namespace Playable.Application.Licensing
{
    public interface ILicensingStatusProvider
    {
        LicensedState GetLicensedState();

        LicensingStatus GetLicensingStatus(LicenseCreationResult licenseCreationResult);
    }
}
