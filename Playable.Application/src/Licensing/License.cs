using System;
using BrivoTro.Licensing;

namespace Playable.Application.Licensing;

/// <summary>
/// A licence whose key verified for its email; the product fields come from the key's sku.
/// </summary>
public class License : ILicense
{
    public License(string email, string key, LicenseKeyData licenseKeyData, Product product)
    {
        Email = email;
        Key = key;
        Sku = licenseKeyData.Sku;
        Quantity = licenseKeyData.Quantity;
        CreatedDate = licenseKeyData.CreatedDate;
        ProductName = product.ProductName;
        AppId = product.AppId;
        AppVersion = product.AppVersion;
        LicenseType = product.LicenseType;
    }

    public string Email { get; }
    public string Key { get; }
    public Sku Sku { get; }
    public int Quantity { get; }
    public DateTime CreatedDate { get; }
    public string ProductName { get; }
    public string AppId { get; }
    public int AppVersion { get; }
    public LicenseType LicenseType { get; }
}
