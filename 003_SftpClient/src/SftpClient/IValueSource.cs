/*
 * Key view pairing group parameters with a public value, like IGroupReader but over
 * IValueReaderBase instead of IValueWriterBase.
 */
namespace SftpClient {
  internal interface IValueSource : IGroupSource, IValueReaderBase, IBytesProvider {
    ValueItem GetPublicValue();
  }
}
