/*
 * Adds a BigNum session getter to result, property and data providers.
 */
namespace SftpClient {
  internal interface ISessionSource : IResultProvider, IPropertyHolder, IDataProvider {
    BigNum GetSessionInfo();
  }
}
