/*
 * Reports an error code with a message, or a bare status code.
 */
namespace SftpClient {
  internal interface IErrorLog {
    void ReportError(int errorCode, string message);
    void ReportStatus(int statusCode);
  }
}
