/*
 * Delegate mapping one object to another; ValueFactory has the same signature but is a distinct
 * type, so neither converts to the other implicitly.
 */
namespace SftpClient {
  internal delegate object ValueConverter(object value);
}
