/*
 * Incremental hash state: initialize by algorithm name, feed slices, read the hash, reset, or
 * clone into a new ICipherState.
 */
using System.Security.Cryptography;

namespace SftpClient {
  internal interface ICipherState {
    void Initialize(string algorithm);
    void Update(byte[] data, int offset, int count, bool final);
    void Reset();
    byte[] GetHash();
    ICipherState Clone();
  }
}
