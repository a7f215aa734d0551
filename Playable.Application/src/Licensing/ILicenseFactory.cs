/*
 * Turns licensing-library license details into a license creation result.
 */
namespace Playable.Application.Licensing
{
    public interface ILicenseFactory
    {
        LicenseCreationResult GetLicense(BrivoTro.Licensing.LicenseDetails license);
    }
}
