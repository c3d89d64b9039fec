/*
 * Adds a BigNum operation getter to stream, data and item providers.
 */
namespace SftpClient {
  internal interface IOperationSource : IStreamHolder, IDataProvider, IItemSource {
    BigNum GetOperationInfo();
  }
}
