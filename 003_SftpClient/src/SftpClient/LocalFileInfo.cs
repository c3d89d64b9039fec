using System;
using System.IO;

namespace SftpClient {
  /// <summary>
  /// A local file or directory by path, as the sync SCP and SFTP code use it; LocalFile does the
  /// work. Times are milliseconds since 1970 (UTC).
  /// </summary>
  internal sealed class LocalFileInfo {
    private readonly string path;
    private readonly LocalFile file;

    public LocalFileInfo(string path) {
      this.path = path ?? "";
      file = new LocalFile(this.path);
    }

    public LocalFileInfo(string parent, string child) : this(Path.Combine(parent ?? "", child ?? "")) {}

    public static char GetSeparator() { return LocalFile.SeparatorChar(); }
    public static char xq() { return LocalFile.SeparatorChar(); }

    public bool Exists() { return file.Exists(); }
    public bool P() { return file.Exists(); }
    public bool IsDirectory() { return file.IsDirectory(); }
    public bool qS() { return file.IsDirectory(); }
    public bool qr() { return file.CanRead(); }
    /// <summary>True when the file may be written (not read-only).</summary>
    public bool qU() { return file.IsDirectory() || !File.Exists(path) || (File.GetAttributes(path) & FileAttributes.ReadOnly) == 0; }

    public string D() { return Path.GetFileName(path); }
    public string qt() { return path; }
    public string qD() { return file.GetCanonicalPath(); }
    public LocalFileInfo GetCanonicalFile() { return new LocalFileInfo(file.GetCanonicalPath()); }
    public LocalFileInfo qP() { return GetCanonicalFile(); }
    public string[] List() { return file.List(); }
    public string[] xk() { return file.List(); }

    public long GetLength() { return file.Length(); }
    public long Length() { return file.Length(); }
    public long S() { return file.Length(); }

    public long LastModified() { return file.GetLastModified(); }
    public long r() { return file.GetLastModified(); }
    public long GetModifiedTime() { return file.GetLastModified(); }
    public long GetAccessTime() { return file.U(); }
    public long GetCreationTime() { return file.z(); }
    public void SetLastModified(long ms) { file.SetLastModified(ms); }
    public void SetModifiedTime(long ms) { file.SetLastModified(ms); }
    public void L(long ms) { file.SetLastModified(ms); }
    public void SetAccessTime(long ms) { file.a(ms); }
    public void SetCreationTime(long ms) { file.h(ms); }

    public void CreateDirectories() { file.MakeDirectories(); }
    public void qz() { file.MakeDirectories(); }
    public void Delete() { file.Delete(); }
    public void t() { file.Delete(); }

    /// <summary>
    /// The second try for a path too long to open: on Windows it opens through the "\\?\" long-path
    /// form ("r" reads, "w" or "rw" also writes, created if missing); elsewhere it returns null.
    /// </summary>
    public FileStream V(string mode) {
      if (!ICharsetProvider.IsWindows()) return null;
      string longPath = @"\\?\" + Path.GetFullPath(path);
      bool write = mode.IndexOf('w') >= 0;
      return new FileStream(longPath, write ? FileMode.OpenOrCreate : FileMode.Open, write ? FileAccess.ReadWrite : FileAccess.Read, FileShare.Read);
    }
  }
}
