using System.IO;

namespace SftpClient {
  /// <summary>An open file read and written at any offset (the SFTP server's file handles).</summary>
  internal sealed class ByteStream2 {
    private readonly FileStream stream;

    /// <summary>mode: "r" reads; a mode with "w" also writes and creates the file.</summary>
    public ByteStream2(LocalFileInfo file, string mode) {
      bool write = mode.IndexOf('w') >= 0;
      stream = new FileStream(file.qt(), write ? FileMode.OpenOrCreate : FileMode.Open, write ? FileAccess.ReadWrite : FileAccess.Read, FileShare.ReadWrite);
    }

    public ByteStream2(FileStream stream) { this.stream = stream; }

    public long P() { return stream.Length; }
    public void W(long position) { stream.Position = position; }
    public void e(long length) { stream.SetLength(length); }
    public int y(byte[] buffer) { return stream.Read(buffer, 0, buffer.Length); }
    public void b(byte[] buffer) { stream.Write(buffer, 0, buffer.Length); }
    public void I() { stream.Close(); }
  }
}
