/*
 * Formats a number of seconds as clock-style time text.
 */
using System;
using System.Globalization;

namespace Playable.Common
{
    public static class ValueToStringConverter
    {
        /// <summary>
        /// Minutes and seconds, with hours when there are any: 75.5 with 2 places gives "1:15.50",
        /// 3723 with 0 places gives "1:02:03".
        /// </summary>
        public static string ConvertSecondsToDisplayTime(double seconds, int decimalPlaces)
        {
            // Rounding comes first, so 59.996 with 2 places becomes 60.00 and shows as "1:00.00"
            // rather than "0:60.00".
            var rounded = Math.Round(seconds, decimalPlaces, MidpointRounding.AwayFromZero);
            // The sign comes from the rounded value, so -0.004 with 2 places shows "0:00.00" with
            // no minus.
            var sign = rounded < 0 ? "-" : "";
            rounded = Math.Abs(rounded);
            var hours = (int)(rounded / 3600);
            var minutes = (int)(rounded % 3600 / 60);
            var secondsFormat = decimalPlaces > 0 ? "00." + new string('0', decimalPlaces) : "00";
            // The invariant culture keeps "." as the decimal separator.
            var secondsText = (rounded % 60).ToString(secondsFormat, CultureInfo.InvariantCulture);

            return sign + (hours > 0 ? $"{hours}:{minutes:00}:" : $"{minutes}:") + secondsText;
        }
    }
}
