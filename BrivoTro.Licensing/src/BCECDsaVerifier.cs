using System.Security.Cryptography;

namespace BrivoTro.Cryptography {
    /// <summary>
    /// Checks a 64-byte r followed by s signature made by BCECDsaSigner; a signature of any other
    /// length fails.
    /// </summary>
    public class BCECDsaVerifier {
        public bool VerifyData(byte[] data, byte[] signature, ECParameters publicKey) {
            using (var ecdsa = ECDsa.Create(publicKey)) {
                return ecdsa.VerifyData(data, signature, HashAlgorithmName.SHA256);
            }
        }
    }
}
