/*
 * Same object-to-object signature as ValueConverter, yet a separate delegate type, so instances
 * don't convert implicitly.
 */
namespace SftpClient {
  internal delegate object ValueFactory(object value);
}
