using System.Security.Cryptography;

namespace SftpClient
{
    /// <summary>
    /// Signs and verifies with the key of a NativeCertificate, as the SSH transport does for host
    /// keys: RSA with the named hash (PKCS#1 v1.5), DSA with SHA-1 (r || s), ECDSA over the curve's
    /// hash (r || s, RFC 5656) and Ed25519 through CurveKeyProvider.
    /// </summary>
    internal static class SignatureHelper
    {
        public static byte[] Sign(NativeCertificate key, byte[] data, string hashName)
        {
            object parameters = SshTransportBase.GetKeyParameters(key, false);
            if (parameters == null) throw new EngineException(288, "The host key has no private key.");
            if (parameters is RSAParameters) {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
                    rsa.ImportParameters((RSAParameters)parameters);
                    return rsa.SignData(data, hashName);
                }
            }
            if (parameters is DSAParameters) {
                using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider()) {
                    dsa.ImportParameters((DSAParameters)parameters);
                    // DSA always hashes with SHA-1 here, so hashName has no effect on this branch.
                    return dsa.SignData(data);
                }
            }
            // Parameters that are neither RSA nor DSA are cast to CipherKey, so any other type
            // throws InvalidCastException.
            CipherKey curveKey = (CipherKey)parameters;
            CurveKeyProvider provider = new CurveKeyProvider();
            provider.ImportKey(curveKey);
            // Ed25519 signs the raw data, while other curves sign the digest that CurveHash
            // produces.
            return provider.Sign(curveKey.IsEdwardsCurve() ? data : CurveHash(curveKey, data));
        }

        public static bool Verify(NativeCertificate key, byte[] signature, byte[] data, string hashName)
        {
            object parameters = SshTransportBase.GetKeyParameters(key, true);
            // Unlike Sign, a key without usable parameters returns false instead of throwing.
            if (parameters == null) return false;
            if (parameters is RSAParameters) {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
                    rsa.ImportParameters((RSAParameters)parameters);
                    return rsa.VerifyData(data, hashName, signature);
                }
            }
            if (parameters is DSAParameters) {
                using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider()) {
                    dsa.ImportParameters((DSAParameters)parameters);
                    return dsa.VerifyData(data, signature);
                }
            }
            CipherKey curveKey = (CipherKey)parameters;
            CurveKeyProvider provider = new CurveKeyProvider();
            provider.ImportKey(curveKey);
            return provider.Verify(curveKey.IsEdwardsCurve() ? data : CurveHash(curveKey, data), signature);
        }

        private static byte[] CurveHash(CipherKey key, byte[] data)
        {
            // CurveId 0 selects SHA-256, 1 selects SHA-384, and any other value selects SHA-512.
            HashAlgorithm hash = key.CurveId == 0 ? (HashAlgorithm)SHA256.Create() : key.CurveId == 1 ? (HashAlgorithm)SHA384.Create() : SHA512.Create();
            using (hash) return hash.ComputeHash(data);
        }
    }
}
