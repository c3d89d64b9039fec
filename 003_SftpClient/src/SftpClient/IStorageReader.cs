/*
 * Private elliptic-curve key view: a private scalar plus the curve parameters from IBlockSource.
 */
namespace SftpClient {
  internal interface IStorageReader : IValueReaderBase, IBytesProvider, IBlockSource {
    ValueItem GetPrivateScalar();
  }
}
