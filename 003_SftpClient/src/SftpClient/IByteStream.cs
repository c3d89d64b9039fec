/*
 * Synchronous counterpart of IAsyncBuffer. It has the same operations as blocking calls, and
 * SetCallback takes EngineException instead of SshException.
 */
namespace SftpClient {
  internal interface IByteStream {
    int ReadBytes(byte[] buffer, int offset, int count);
    void WriteBlock(byte[] buffer, int offset, int count, int recordType, int flags);
    void WriteAll(byte[] data);
    void SetCallback(EngineException error);
    void Flush();
    void SetBlocking(bool blocking);
    void Reset();
  }
}
