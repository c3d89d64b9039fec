/*
 * Write-only slice of IBufferSource and IByteBuffer: appends one buffer segment.
 */
namespace SftpClient {
  internal interface IBufferWriter {
    void Write(byte[] buffer, int offset, int count);
  }
}
