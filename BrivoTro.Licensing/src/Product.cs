/*
 * Holds a fixed product table keyed by Sku. GetProduct reads the static table and throws
 * KeyNotFoundException for a Sku without an entry. Both entries share one AppId and version,
 * differing in name and license type.
 */
using System.Collections.Generic;

namespace BrivoTro.Licensing {
    public class Product {
        private static readonly Dictionary<Sku, Product> _products = new Dictionary<Sku, Product> {
            {Sku.PlayablePersonal, new Product("Playable - Personal License", "com.brivotro.playable", 1, LicenseType.Personal)},
            {Sku.PlayableCommercial, new Product("Playable - Commercial License", "com.brivotro.playable", 1, LicenseType.Commercial)}
        };

        public Product(string productName, string appId, int appVersion, LicenseType licenseType) {
            this.ProductName = productName;
            this.AppId = appId;
            this.LicenseType = licenseType;
            this.AppVersion = appVersion;
        }

        public string ProductName { get; }
        public string AppId { get; }
        public LicenseType LicenseType { get; }
        public int AppVersion { get; }

        /// <summary>
        /// An undefined Sku cast from an integer, such as 0, has no entry and throws here.
        /// </summary>
        public static Product GetProduct(Sku sku) {
            return _products[sku];
        }
    }
}
