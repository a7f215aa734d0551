/*
 * Picks candidate keys out of free text. It splits on whitespace, keeps words exactly as long as a
 * Format0 key (96 characters) and drops those that are not valid base64. Candidates are not
 * verified here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivoTro.Licensing {
    public class LicenseKeyExtractor : ILicenseKeyExtractor {
        public string[] ExtractCandidateLicenseKeys(string containingText) {
            var text = containingText;
            // An empty separator array makes Split break on whitespace.
            var words = text.Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);

            var licenseKeyLength = LicenseKeyFormat.Format0.KeyLength();
            var likelyLicenseKeys = words.Where(word => word.Length == licenseKeyLength);

            var candidateLicenseKeysList = new List<string>();
            foreach (var likelyLicenseKey in likelyLicenseKeys) {
                try {
                    Convert.FromBase64String(likelyLicenseKey);
                }
                catch (FormatException) {
                    continue;
                }

                candidateLicenseKeysList.Add(likelyLicenseKey);
            }

            return candidateLicenseKeysList.ToArray();
        }
    }
}
