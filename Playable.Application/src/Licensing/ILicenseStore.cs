/*
 * Loads the stored license as a result object and saves a new one.
 */
namespace Playable.Application.Licensing
{
    public interface ILicenseStore
    {
        LicenseLoadResult GetLicense();
        void SetLicense(ILicense license);
    }
}
