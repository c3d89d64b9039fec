/*
 * DSA operations on DSAParameters: import, export, reset, generate by key size, and sign or verify
 * a hash named by algorithm, with an int signature format code when signing.
 */
using System.Security.Cryptography;

namespace SftpClient {
  internal interface IDsaKeyOps {
    void ImportParameters(DSAParameters parameters);
    void ResetEngine();
    DSAParameters ExportParameters();
    DSAParameters GenerateKeyParameters(int keySize);
    byte[] SignHash(byte[] hash, string hashAlgorithm, int signatureFormat);
    bool VerifyHash(byte[] hash, byte[] signature, string hashAlgorithm);
  }
}
