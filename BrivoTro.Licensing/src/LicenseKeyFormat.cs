/*
 * Names the key format byte and maps each format to its base64 key length; KeyLength throws
 * KeyNotFoundException for a format absent from the table.
 */
using System.Collections.Generic;

namespace BrivoTro.Licensing {
    public enum LicenseKeyFormat : byte {
        Format0
    }

    public static class LicenseKeyFormatExtensions {
        private static Dictionary<LicenseKeyFormat, int> _keyLengths = new Dictionary<LicenseKeyFormat, int> {
            { LicenseKeyFormat.Format0, 96 }
        };

        public static int KeyLength(this LicenseKeyFormat licenseKeyFormat) {
            return _keyLengths[licenseKeyFormat];
        }
    }
}
