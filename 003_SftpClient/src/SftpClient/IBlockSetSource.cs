/*
 * Public elliptic-curve key view: a public point, plus the curve parameters from IBlockSource.
 */
namespace SftpClient {
  internal interface IBlockSetSource : IValueWriterBase, IBytesProvider, IBlockSource {
    AffinePoint GetPublicPoint();
  }
}
