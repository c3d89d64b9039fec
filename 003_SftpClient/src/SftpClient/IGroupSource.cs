/*
 * Exposes the prime, subprime and generator through a single IGroupAccessor.
 */
namespace SftpClient {
  internal interface IGroupSource {
    IGroupAccessor GetParameters();
  }
}
