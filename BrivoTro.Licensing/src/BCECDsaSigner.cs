using System.Security.Cryptography;

namespace BrivoTro.Cryptography {
    /// <summary>
    /// ECDSA over SHA-256; with a P-256 key the signature is 64 bytes, r followed by s.
    /// </summary>
    public class BCECDsaSigner {
        public byte[] SignData(byte[] data, ECParameters privateKey) {
            using (var ecdsa = ECDsa.Create(privateKey)) {
                return ecdsa.SignData(data, HashAlgorithmName.SHA256);
            }
        }
    }
}
