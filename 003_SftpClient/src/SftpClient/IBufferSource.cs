/*
 * Byte sink that appends slices and can return its whole contents as an array and its length as a
 * long.
 */
namespace SftpClient {
  internal interface IBufferSource {
    void Write(byte[] buffer, int offset, int count);
    byte[] ToArray();
    long GetLength();
  }
}
