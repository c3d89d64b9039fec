/*
 * Returns the first, last and next BigNum item of a result.
 */
namespace SftpClient {
  internal interface IResultSet {
    BigNum GetFirstItem();
    BigNum GetLastItem();
    BigNum GetNextItem();
  }
}
