/*
 * Public key view pairing group parameters from IGroupSource with a public value.
 */
namespace SftpClient {
  internal interface IGroupReader : IGroupSource, IValueWriterBase, IBytesProvider {
    ValueItem GetPublicValue();
  }
}
