/*
 * Group parameters: prime, subprime and generator, each returned as a ValueItem.
 */
namespace SftpClient {
  internal interface IGroupAccessor {
    ValueItem GetPrime();
    ValueItem GetSubprime();
    ValueItem GetGenerator();
  }
}
