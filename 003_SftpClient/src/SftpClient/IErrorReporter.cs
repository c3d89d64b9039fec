/*
 * Same two members as IErrorLog, so one method pair can implement both.
 */
namespace SftpClient {
  internal interface IErrorReporter {
    void ReportError(int errorCode, string message);
    void ReportStatus(int statusCode);
  }
}
