/*
 * Builds LicenseKeyData, whose constructor rejects out-of-range values, then signs the format
 * byte, the 7 payload bytes and the app ID and email bytes. The key is the format byte, payload
 * and signature in base64. The app ID and email are signed but not stored, so verification needs
 * them again.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using BrivoTro.Cryptography;

namespace BrivoTro.Licensing {
    public class LicenseKeyFactory : ILicenseKeyFactory {
        private static readonly byte[] _licenseKeyFormatDataBytes = new[] {(byte) LicenseKeyFormat.Format0};

        public string GetLicenseKey(LicenseRequestParameters parameters, ECParameters privateKey) {
            var licenseKeyData = new LicenseKeyData(parameters.Sku, parameters.Quantity, parameters.CreatedDate);
            var licenseExternalAttributes = new LicenseExternalAttributes(parameters.AppId, parameters.CustomerEmail);

            return this.GetLicenseKey(licenseKeyData, licenseExternalAttributes, privateKey);
        }

        public string GetLicenseKey(LicenseKeyData licenseKeyData, LicenseExternalAttributes licenseExternalAttributes, ECParameters privateKey) {
            var polledLicenseKeyDataBytes = licenseKeyData.ToBytes();
            var licenseExternalAttributeBytes = licenseExternalAttributes.ToBytes();
            // This order must match dataToVerify in LicenseKeyDataFactory, or the signature will
            // not verify.
            var dataToSign = _licenseKeyFormatDataBytes.Concat(polledLicenseKeyDataBytes).Concat(licenseExternalAttributeBytes).ToArray();

            var signer = new BCECDsaSigner();
            var licenseKeyDataBytesSignature = signer.SignData(dataToSign, privateKey);

            // The extractor keeps only 96-character keys, which decode to 72 bytes, so it finds
            // these keys only when the signature is 64 bytes.
            var licenseKeyBytes = _licenseKeyFormatDataBytes.Concat(polledLicenseKeyDataBytes).Concat(licenseKeyDataBytesSignature).ToArray();

            var licenseKey = Convert.ToBase64String(licenseKeyBytes);

            return licenseKey;
        }
    }
}
