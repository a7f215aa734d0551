/*
 * Holds a license key's raw bytes and provides them as Base64 text, encoded once and then cached.
 */
using System;

namespace BrivoTro.Licensing
{
    public class LicenseKey
    {
        private readonly byte[] _data;
        private string _base64String;

        public LicenseKey(byte[] data)
        {
            _data = data;
        }

        public string Base64String
        {
            // Null means not yet encoded; later changes to the stored array won't appear once
            // cached.
            get => _base64String ?? (_base64String = GetBase64String());
        }

        private string GetBase64String()
        {
            return Convert.ToBase64String(_data);
        }
    }
}
