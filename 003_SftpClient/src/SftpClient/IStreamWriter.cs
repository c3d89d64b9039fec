/*
 * Same members as ICipherState, except that Clone returns an IStreamWriter.
 */
namespace SftpClient {
  internal interface IStreamWriter {
    void Initialize(string algorithm);
    void Update(byte[] data, int offset, int count, bool final);
    void Reset();
    byte[] GetHash();
    IStreamWriter Clone();
  }
}
