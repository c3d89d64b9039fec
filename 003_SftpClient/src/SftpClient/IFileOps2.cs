/*
 * Text log writer with sync and async write, line and close variants, leveled logging, error and
 * warning output, and flush.
 */
using System.Threading.Tasks;

namespace SftpClient {
  internal interface IFileOps2 {
    void Write(string text);
    Task WriteAsync(string text);
    void WriteLine(string text);
    Task WriteLineAsync(string text);
    void Log(int level, string message);
    void WriteError(string text);
    void WriteWarning(string text);
    void Flush();
    void Close();
    Task CloseAsync();
  }
}
