/*
 * Same three members as IBufferSource: append a slice, copy out the array and report the length.
 */
namespace SftpClient {
  internal interface IByteBuffer {
    void Write(byte[] buffer, int offset, int count);
    byte[] ToArray();
    long GetLength();
  }
}
