/*
 * Finds strings in free text that may be license keys.
 */
namespace BrivoTro.Licensing {
    public interface ILicenseKeyExtractor {
        string[] ExtractCandidateLicenseKeys(string containingText);
    }
}
