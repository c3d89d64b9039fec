/*
 * Asymmetric key operations over CipherKey: import, export, generate or resize keys, and sign and
 * verify with or without a prehash flag and context. Agree and DeriveKey combine another key with
 * salt, info and secret inputs to produce shared secret bytes.
 */
using System.Security.Cryptography;

namespace SftpClient {
  internal interface ICryptoKeyOps {
    void ImportKey(CipherKey key);
    void Reset();
    CipherKey ExportKey();
    CipherKey GenerateKey(int keySize);
    void SetKeySize(int keySize);
    byte[] Sign(byte[] data);
    bool Verify(byte[] data, byte[] signature);
    byte[] SignWithContext(byte[] data, bool prehashed, byte[] context);
    bool VerifyWithContext(byte[] data, byte[] signature, bool prehashed, byte[] context);
    byte[] Agree(CipherKey otherKey, int keyLength, byte[] salt, byte[] info, byte[] secret);
    byte[] DeriveKey(CipherKey otherKey, string algorithm, byte[] salt, byte[] info, byte[] secret, byte[] label, byte[] context);
  }
}
