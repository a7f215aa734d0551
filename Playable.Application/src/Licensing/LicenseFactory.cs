using System.Security.Cryptography;
using BrivoTro.Licensing;
using Playable.Application.Settings;

namespace Playable.Application.Licensing;

public class LicenseFactory : ILicenseFactory
{
    /// <summary>
    /// The product's public key. It is not part of this source, so no key verifies and every key
    /// is refused with a validation error.
    /// </summary>
    private static readonly ECParameters? _publicKey = null;

    private readonly ILicenseKeyExtractor _licenseKeyExtractor;
    private readonly ILicenseKeyDataFactory _licenseKeyDataFactory;
    private readonly IApplicationSettings _applicationSettings;

    public LicenseFactory(ILicenseKeyExtractor licenseKeyExtractor, ILicenseKeyDataFactory licenseKeyDataFactory, IApplicationSettings applicationSettings)
    {
        _licenseKeyExtractor = licenseKeyExtractor;
        _licenseKeyDataFactory = licenseKeyDataFactory;
        _applicationSettings = applicationSettings;
    }

    /// <summary>
    /// The first candidate key in the entered text that verifies for this app id and email makes
    /// the licence.
    /// </summary>
    public LicenseCreationResult GetLicense(BrivoTro.Licensing.LicenseDetails license)
    {
        var email = license.Email ?? "";

        if (_publicKey.HasValue)
        {
            var externalAttributes = new LicenseExternalAttributes(_applicationSettings.AppId, email);

            foreach (var key in _licenseKeyExtractor.ExtractCandidateLicenseKeys(license.Key ?? ""))
            {
                var result = _licenseKeyDataFactory.GetLicenseKeyData(key, externalAttributes, _publicKey.Value);

                if (result.ResultType == LicenseKeyDataResultType.Success)
                {
                    return new LicenseCreationResult(LicenseCreationResultType.Success,
                        new License(email, key, result.Data, Product.GetProduct(result.Data.Sku)));
                }
            }
        }

        return new LicenseCreationResult(LicenseCreationResultType.ValidationError);
    }
}
