/*
 * Single getter returning an integer handle id.
 */
namespace SftpClient {
  internal interface IHandleProvider {
    int GetHandleId();
  }
}
