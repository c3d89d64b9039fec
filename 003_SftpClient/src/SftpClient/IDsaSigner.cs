/*
 * Mirrors IDsaKeyOps under other member names: Reset, GenerateParameters, SignData and VerifyData.
 * The first argument of SignData and VerifyData is named hash.
 */
using System.Security.Cryptography;

namespace SftpClient {
  internal interface IDsaSigner {
    void ImportParameters(DSAParameters parameters);
    void Reset();
    DSAParameters ExportParameters();
    DSAParameters GenerateParameters(int keySize);
    byte[] SignData(byte[] hash, string hashAlgorithm, int signatureFormat);
    bool VerifyData(byte[] hash, byte[] signature, string hashAlgorithm);
  }
}
