/*
 * Adds an AppSupportDuration to a date. OneYear adds one calendar year, and any other value throws
 * ArgumentOutOfRangeException.
 */
using System;

namespace BrivoTro.Licensing {
    public static class AppSupportDateTimeExtensions {
        
        public static DateTime AddAppSupportDuration(this DateTime dateTime, AppSupportDuration appSupportDuration) {
            switch (appSupportDuration) {
                case AppSupportDuration.OneYear: {
                    // AddYears clamps a leap day, so 29 February plus one year gives 28 February.
                    return dateTime.AddYears(1);
                }
                default: {
                    throw new ArgumentOutOfRangeException(nameof(appSupportDuration), appSupportDuration, null);
                }
            }
        }
    }
}
