/*
 * Signs a licence key with a P-256 key pair made only for this test and checks that the public
 * half verifies it and gives back its sku, quantity and created date. Flipping one bit of the key,
 * or checking it against another email, must give VerificationError.
 */
using System;
using System.Security.Cryptography;
using BrivoTro.Licensing;
using Xunit;

namespace Playable.Tests.Licensing
{
    public class LicenseKeySignatureTests
    {
        [Fact]
        public void SignedKeyVerifiesOnlyUntamperedAndForItsOwnEmail()
        {
            // A key pair for this test only; it is discarded with the test.
            using var ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var createdDate = new DateTime(2024, 5, 1, 12, 0, 0);
            var key = new LicenseKeyFactory().GetLicenseKey(
                new LicenseRequestParameters(Sku.PlayableCommercial, 3, createdDate, "com.brivotro.playable", "a@example.com"),
                ecdsa.ExportParameters(true));
            // Only the public parameters go to the verifier; the private ones were used only for
            // signing.
            var publicKey = ecdsa.ExportParameters(false);
            var dataFactory = new LicenseKeyDataFactory();
            var attributes = new LicenseExternalAttributes("com.brivotro.playable", "a@example.com");

            var result = dataFactory.GetLicenseKeyData(key, attributes, publicKey);

            // 96 Base64 characters hold 96 / 4 × 3 = 72 bytes.
            Assert.Equal(96, key.Length);
            Assert.Equal(LicenseKeyDataResultType.Success, result.ResultType);
            Assert.Equal((Sku.PlayableCommercial, 3, createdDate), (result.Data.Sku, result.Data.Quantity, result.Data.CreatedDate));

            var tamperedBytes = Convert.FromBase64String(key);
            // XOR with 1 flips the lowest bit of byte 3, and the result is still valid Base64 of
            // the same length, so the failure must come from verification and not from the format.
            tamperedBytes[3] ^= 1;
            var tampered = Convert.ToBase64String(tamperedBytes);
            Assert.Equal(LicenseKeyDataResultType.VerificationError, dataFactory.GetLicenseKeyData(tampered, attributes, publicKey).ResultType);
            // The email is part of what is verified: the same key fails for another address.
            Assert.Equal(LicenseKeyDataResultType.VerificationError,
                dataFactory.GetLicenseKeyData(key, new LicenseExternalAttributes("com.brivotro.playable", "b@example.com"), publicKey).ResultType);
        }
    }
}
