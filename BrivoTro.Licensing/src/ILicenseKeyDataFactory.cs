/*
 * Decodes and verifies a license key against external attributes and an EC public key.
 */
using System.Security.Cryptography;

namespace BrivoTro.Licensing {
    public interface ILicenseKeyDataFactory {
        LicenseKeyDataResult GetLicenseKeyData(string licenseKey, LicenseExternalAttributes licenseExternalAttributes, ECParameters publicKey);
    }
}
