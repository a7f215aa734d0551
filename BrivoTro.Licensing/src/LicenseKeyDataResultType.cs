/*
 * Outcomes of decoding: decoded, malformed key or format, or bad signature.
 */
namespace BrivoTro.Licensing {
    public enum LicenseKeyDataResultType {
        Success,
        KeyFormatError,
        VerificationError        
    }
}
