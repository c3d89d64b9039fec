/*
 * Keyed incremental hash: initialize with algorithm and key, feed slices, then read the hash or
 * reset.
 */
namespace SftpClient {
  internal interface IHashOps {
    void Initialize(string algorithm, byte[] key);
    void Update(byte[] data, int offset, int count, bool final);
    void Reset();
    byte[] GetHash();
  }
}
