/*
 * Same operations as ICryptoKeyOps over EdDsaKey. It can import, export, generate and resize keys,
 * sign and verify with an optional prehash flag and context, and agree or derive shared secrets
 * with another key.
 */
using System.Security.Cryptography;

namespace SftpClient {
  internal interface IRsaCipher {
    void ImportKey(EdDsaKey key);
    void Reset();
    EdDsaKey ExportKey();
    EdDsaKey GenerateKey(int keySize);
    void SetKeySize(int keySize);
    byte[] Sign(byte[] data);
    bool Verify(byte[] data, byte[] signature);
    byte[] SignWithContext(byte[] data, bool prehashed, byte[] context);
    bool VerifyWithContext(byte[] data, byte[] signature, bool prehashed, byte[] context);
    byte[] Agree(EdDsaKey otherKey, int keyLength, byte[] salt, byte[] info, byte[] secret);
    byte[] DeriveKey(EdDsaKey otherKey, string algorithm, byte[] salt, byte[] info, byte[] secret, byte[] label, byte[] context);
  }
}
