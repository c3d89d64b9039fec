/*
 * Adds a BigNum list getter to property, data and item providers.
 */
namespace SftpClient {
  internal interface IListSource : IPropertyHolder, IDataProvider, IItemSource {
    BigNum GetList();
  }
}
