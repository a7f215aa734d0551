/*
 * Defines the two license kinds and a description for each. GetDescription throws
 * ArgumentOutOfRangeException for any other value, such as a cast integer.
 */
using System;

namespace BrivoTro.Licensing {
    public enum LicenseType {
        Personal,
        Commercial
    }

    public static class LicenseAssignmentExtensions {
        public static String GetDescription(this LicenseType licenseType) {
            switch (licenseType) {
                case LicenseType.Personal: {
                    return "Personal license";
                }
                case LicenseType.Commercial: {
                    return "Commercial license";
                }
                default: {
                    throw new ArgumentOutOfRangeException(nameof(licenseType), licenseType, null);
                }
            }
        }
    }
}
