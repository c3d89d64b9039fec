/*
 * Supplies elliptic-curve domain parameters; both the public and the private point-based key views
 * inherit it.
 */
namespace SftpClient {
  internal interface IBlockSource {
    EcDomainParameters GetCurve();
  }
}
