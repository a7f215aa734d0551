namespace BrivoTro.Licensing
{
    public class LicenseKeyDataResult
    {
        /// <summary>
        /// For outcomes with no key details; LicenseKeyData is then null.
        /// </summary>
        public LicenseKeyDataResult(
            LicenseKeyDataResultType licenseKeyDataResultType) : this(
                licenseKeyDataResultType, null)
        {
        }

        public LicenseKeyDataResult(LicenseKeyDataResultType licenseKeyDataResultType,
            LicenseKeyData licenseKeyData)
        {
            LicenseKeyDataResultType = licenseKeyDataResultType;
            LicenseKeyData = licenseKeyData;
        }

        /// <summary>
        /// Both values are set only at construction.
        /// </summary>
        public LicenseKeyDataResultType LicenseKeyDataResultType { get; }
        public LicenseKeyData LicenseKeyData { get; }
    }
}
