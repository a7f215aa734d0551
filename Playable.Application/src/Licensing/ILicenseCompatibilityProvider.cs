/*
 * Decides whether a given license counts as compatible.
 */
namespace Playable.Application.Licensing
{
    public interface ILicenseCompatibilityProvider
    {
        bool IsCompatible(ILicense license);
    }
}
