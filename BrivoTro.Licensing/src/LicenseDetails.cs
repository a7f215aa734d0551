/*
 * Pairs an email with a key string; plain settable properties with no validation.
 */
namespace BrivoTro.Licensing {
    public class LicenseDetails {
        public string Email { get; set; }
        public string Key { get; set; }
    }
}
