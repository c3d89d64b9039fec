/*
 * RSA operations on RSAParameters: import, export, reset and generate keys, and encrypt or decrypt
 * with optional OAEP, label and hash names. It also signs or verifies a hash with optional PSS,
 * MGF hash and salt length; only VerifyHash adds a strict flag.
 */
using System.Security.Cryptography;

namespace SftpClient {
  internal interface IRsaKeyOps {
    void ImportParameters(RSAParameters parameters);
    void Reset();
    RSAParameters ExportParameters();
    RSAParameters GenerateKeyParameters(int keySize);
    byte[] Encrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm);
    byte[] Decrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm);
    byte[] SignHash(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength);
    bool VerifyHash(byte[] hash, byte[] signature, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool strict);
  }
}
