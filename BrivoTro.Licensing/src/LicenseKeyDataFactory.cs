/*
 * Decodes a base64 key, checks its format byte, and splits off the 7-byte payload and the
 * signature. It then verifies the signature over the format byte, the payload and the external
 * attribute bytes. Bad base64, a wrong format byte and a failed signature return result types, and
 * the payload is parsed only after verification.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using BrivoTro.Cryptography;

namespace BrivoTro.Licensing {
    public class LicenseKeyDataFactory : ILicenseKeyDataFactory {
        public LicenseKeyDataResult GetLicenseKeyData(string licenseKey, LicenseExternalAttributes licenseExternalAttributes, ECParameters publicKey) {
            // Extract the raw key data.
            byte[] licenseKeyData;
            try {
                licenseKeyData = Convert.FromBase64String(licenseKey);
            }
            catch (FormatException) {
                return new LicenseKeyDataResult(LicenseKeyDataResultType.KeyFormatError);
            }

            // Parse the data.
            // Expect a byte with the license format.
            var licenseFormatBytes = licenseKeyData.Take(1).ToArray();
            // An empty decoded key has no byte, so SingleOrDefault yields 0, which is Format0 and
            // passes this check.
            var licenseKeyFormat = (LicenseKeyFormat) licenseFormatBytes.SingleOrDefault();

            if (licenseKeyFormat != LicenseKeyFormat.Format0) {
                return new LicenseKeyDataResult(LicenseKeyDataResultType.KeyFormatError);
            }

            var licenseKeyDataBytes = licenseKeyData.Skip(1).Take(LicenseKeyData.ByteLength).ToArray();
            // Everything after the first 8 bytes is the signature; a shorter key leaves this
            // empty.
            var signatureBytes = licenseKeyData.Skip(1 + LicenseKeyData.ByteLength).ToArray();

            // Generate the data to verify.
            var dataToVerify = licenseFormatBytes.Concat(licenseKeyDataBytes).Concat(licenseExternalAttributes.ToBytes()).ToArray();

            // Verify the data.
            var verifier = new BCECDsaVerifier();
            var success = verifier.VerifyData(dataToVerify, signatureBytes, publicKey);

            if (!success) {
                return new LicenseKeyDataResult(LicenseKeyDataResultType.VerificationError);
            }

            // A verified payload with an out-of-range value throws ArgumentException here instead
            // of returning a result.
            var licenseKeyDataObject = LicenseKeyData.FromBytes(licenseKeyDataBytes);

            return new LicenseKeyDataResult(LicenseKeyDataResultType.Success, licenseKeyDataObject);
        }
    }
}
