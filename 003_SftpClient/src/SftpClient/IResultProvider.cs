/*
 * Single getter returning an IResultSet of BigNum items.
 */
namespace SftpClient {
  internal interface IResultProvider {
    IResultSet GetResult();
  }
}
