/*
 * Issues a signed license key from request parameters and an EC private key.
 */
using System.Security.Cryptography;

namespace BrivoTro.Licensing {
    public interface ILicenseKeyFactory {
        string GetLicenseKey(LicenseRequestParameters parameters, ECParameters privateKey);
    }
}
