/*
 * Read-only license record: holder email, key, SKU, quantity, creation date, product name, app id
 * and version, and license type.
 */
using BrivoTro.Licensing;
using System;

namespace Playable.Application.Licensing
{
    public interface ILicense
    {
        string Email { get; }
        string Key { get; }
        Sku Sku { get; }
        int Quantity { get; }
        DateTime CreatedDate { get; }
        string ProductName { get; }
        string AppId { get; }
        int AppVersion { get; }
        LicenseType LicenseType { get; }
    }
}
