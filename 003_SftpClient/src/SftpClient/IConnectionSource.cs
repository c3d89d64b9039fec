/*
 * Adds a ConnectionInfo getter to a property, data and state provider.
 */
namespace SftpClient {
  internal interface IConnectionSource : IPropertyHolder, IDataProvider, IStateProvider {
    ConnectionInfo GetConnectionInfo();
  }
}
