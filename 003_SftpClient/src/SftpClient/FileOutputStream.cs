using System.IO;

namespace SftpClient {
  /// <summary>A local file opened for writing, from its start or, with append, from its end.</summary>
  internal sealed class FileOutputStream : TransferStream {
    public FileOutputStream(string path, bool append)
      : base(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read)) {
    }
  }
}
