/*
 * Carries the inputs for issuing a key. Sku, Quantity and CreatedDate go into the payload, while
 * AppId and CustomerEmail are only signed. LicenseKeyData's constructor, not this class, checks
 * ranges.
 */
using System;

namespace BrivoTro.Licensing {
    public class LicenseRequestParameters {
        public LicenseRequestParameters(Sku sku, int quantity, DateTime createdDate, string appId, string customerEmail) {
            this.Sku = sku;
            this.Quantity = quantity;
            this.CreatedDate = createdDate;
            this.AppId = appId;
            this.CustomerEmail = customerEmail;
        }

        public Sku Sku { get; }
        public int Quantity { get; }
        public DateTime CreatedDate { get; }
        
        public string AppId { get; }
        public string CustomerEmail { get; }
    }
}
