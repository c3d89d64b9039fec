/*
 * Single getter returning an integer index.
 */
namespace SftpClient {
  internal interface IIndexProvider {
    int GetIndex();
  }
}
