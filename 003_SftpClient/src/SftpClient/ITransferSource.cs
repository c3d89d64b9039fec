/*
 * Adds a BigNum transfer getter to result, stream and data providers.
 */
namespace SftpClient {
  internal interface ITransferSource : IResultProvider, IStreamHolder, IDataProvider {
    BigNum GetTransferInfo();
  }
}
