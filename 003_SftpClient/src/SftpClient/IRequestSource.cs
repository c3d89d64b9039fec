/*
 * Adds a BigNum request getter to stream, data and state providers.
 */
namespace SftpClient {
  internal interface IRequestSource : IStreamHolder, IDataProvider, IStateProvider {
    BigNum GetRequestInfo();
  }
}
