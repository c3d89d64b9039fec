/*
 * Symmetric cipher: Initialize takes the algorithm, key, IV, direction, CipherMode and
 * PaddingMode, so the block methods need only a data slice and a final flag.
 */
using System.Security.Cryptography;

namespace SftpClient {
  internal interface ICipherOps {
    void Initialize(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options);
    byte[] EncryptBlock(byte[] data, int offset, int count, bool final);
    byte[] DecryptBlock(byte[] data, int offset, int count, bool final);
    /// <summary>
    /// ProcessInPlace writes into a caller-supplied output array instead of returning a new one.
    /// </summary>
    void ProcessInPlace(byte[] data, int offset, byte[] output, bool final);
    byte[] EncryptFinal(byte[] data, int offset, int count, bool final);
    byte[] DecryptFinal(byte[] data, int offset, int count, bool final);
  }
}
