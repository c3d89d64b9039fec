/*
 * Synchronous log writer; IFileOps2 declares these same members plus async write, line and close.
 */
namespace SftpClient {
  internal interface ILogWriter {
    void Write(string text);
    void WriteLine(string text);
    void Log(int level, string message);
    void WriteError(string text);
    void WriteWarning(string text);
    void Flush();
    void Close();
  }
}
