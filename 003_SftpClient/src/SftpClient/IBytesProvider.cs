/*
 * Single getter returning an object's contents as a byte array; several key views inherit it.
 */
namespace SftpClient {
  internal interface IBytesProvider {
    byte[] GetBytes();
  }
}
