/*
 * Holds the app ID and customer email, which are signed with a key but not stored in it. ToBytes
 * gives AppId's UTF-8 bytes directly followed by CustomerEmail's.
 */
using System.Linq;
using System.Text;

namespace BrivoTro.Licensing {
    public class LicenseExternalAttributes {
        public LicenseExternalAttributes(string appId, string customerEmail) {
            this.AppId = appId;
            this.CustomerEmail = customerEmail;
        }

        public string AppId { get; }
        public string CustomerEmail { get; }

        public byte[] ToBytes() {
            var appIdBytes = Encoding.UTF8.GetBytes(this.AppId);
            var customerEmailBytes = Encoding.UTF8.GetBytes(this.CustomerEmail);
            return appIdBytes.Concat(customerEmailBytes).ToArray();
        }
    }
}
