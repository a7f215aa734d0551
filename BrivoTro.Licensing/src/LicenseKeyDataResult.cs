/*
 * Pairs a result type with decoded data; the factory passes Data only on Success.
 */
namespace BrivoTro.Licensing {
    public class LicenseKeyDataResult {
        public LicenseKeyDataResult(LicenseKeyDataResultType resultType, LicenseKeyData data = null) {
            this.ResultType = resultType;
            this.Data = data;
        }

        public LicenseKeyDataResultType ResultType { get; }
        public LicenseKeyData Data { get; }
    }
}
