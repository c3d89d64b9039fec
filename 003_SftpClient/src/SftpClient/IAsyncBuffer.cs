/*
 * Async byte transport: reads into a caller buffer, writes typed blocks or whole arrays, flushes,
 * resets and switches between blocking and non-blocking modes.
 */
using System.Threading.Tasks;

namespace SftpClient {
  internal interface IAsyncBuffer {
    Task<int> ReadAsync(byte[] buffer, int offset, int count);
    Task WriteBlockAsync(byte[] buffer, int offset, int count, int recordType, int flags);
    void WriteAll(byte[] data);
    void SetCallback(SshException error);
    Task FlushAsync();
    void SetBlocking(bool blocking);
    Task ResetAsync();
  }
}
