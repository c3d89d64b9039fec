/*
 * Single async write of a buffer slice, given by offset and count.
 */
using System.Threading.Tasks;

namespace SftpClient {
  internal interface IAsyncReader {
    Task WriteAsync(byte[] buffer, int offset, int count);
  }
}
