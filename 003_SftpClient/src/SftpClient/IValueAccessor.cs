/*
 * Single modulus getter; both public and private key views inherit it.
 */
namespace SftpClient {
  internal interface IValueAccessor {
    ValueItem GetModulus();
  }
}
