// A file or directory on this machine by its path. The async engine names it LocalFile2.
// Times are milliseconds since 1970 (UTC).
global using LocalFile2 = SftpClient.LocalFile;
using System;
using System.IO;

namespace SftpClient {
  internal sealed class LocalFile {
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private readonly string path;

    /// <summary>
    /// A null path is kept as an empty string.
    /// </summary>
    public LocalFile(string path) { this.path = path ?? ""; }

    public static string GetSeparator() { return Path.DirectorySeparatorChar.ToString(); }
    public static char SeparatorChar() { return Path.DirectorySeparatorChar; }

    public bool Exists() { return File.Exists(path) || Directory.Exists(path); }
    public bool P() { return Exists(); }
    public bool IsDirectory() { return Directory.Exists(path); }
    public bool CanRead() {
      // Directories always count as readable. A file is opened and closed to test it.
      if (IsDirectory()) return true;
      try {
        using (File.OpenRead(path)) return true;
      } catch (IOException) {
        return false;
      } catch (UnauthorizedAccessException) {
        return false;
      }
    }

    /// <summary>
    /// Returns 0 for a directory or a missing path.
    /// </summary>
    public long Length() { return File.Exists(path) ? new FileInfo(path).Length : 0; }
    public long GetLength() { return Length(); }

    public string GetCanonicalPath() { return Path.GetFullPath(path); }
    public LocalFile GetCanonicalFile() { return new LocalFile(GetCanonicalPath()); }
    /// <summary>
    /// Returns names only, without the directory, and null when the path is not a directory.
    /// </summary>
    public string[] List() { return Directory.Exists(path) ? Array.ConvertAll(Directory.GetFileSystemEntries(path), Path.GetFileName) : null; }

    public bool Mkdir() {
      // False when anything already exists at the path.
      if (Exists()) return false;
      try {
        Directory.CreateDirectory(path);
        return true;
      } catch (IOException) {
        return false;
      } catch (UnauthorizedAccessException) {
        return false;
      }
    }
    /// <summary>
    /// Unlike Mkdir, this creates missing parents and throws on failure.
    /// </summary>
    public void MakeDirectories() { Directory.CreateDirectory(path); }

    public bool Delete() {
      try {
        // Directory.Delete is not recursive, so a non-empty directory fails and the method returns
        // false.
        if (Directory.Exists(path)) Directory.Delete(path);
        else if (File.Exists(path)) File.Delete(path);
        else return false;
        return true;
      } catch (IOException) {
        return false;
      } catch (UnauthorizedAccessException) {
        return false;
      }
    }
    public void t() { Delete(); }

    public bool RenameTo(LocalFile target) {
      try {
        if (Directory.Exists(path)) Directory.Move(path, target.path); else File.Move(path, target.path);
        return true;
      } catch (IOException) {
        return false;
      } catch (UnauthorizedAccessException) {
        return false;
      }
    }

    /// <summary>
    /// Fractions of a millisecond are truncated.
    /// </summary>
    private static long ToMillis(DateTime utc) { return (long)(utc - Epoch).TotalMilliseconds; }
    private static DateTime FromMillis(long ms) { return Epoch.AddMilliseconds(ms); }

    /// <summary>
    /// For a missing path, .NET reports a fixed time long before 1970, so the result is negative.
    /// </summary>
    public long GetLastModified() { return ToMillis(File.GetLastWriteTimeUtc(path)); }
    public long r() { return GetLastModified(); }
    public long U() { return ToMillis(File.GetLastAccessTimeUtc(path)); }
    public long z() { return ToMillis(File.GetCreationTimeUtc(path)); }
    public void SetLastModified(long ms) { File.SetLastWriteTimeUtc(path, FromMillis(ms)); }
    public void L(long ms) { SetLastModified(ms); }
    public void a(long ms) { File.SetLastAccessTimeUtc(path, FromMillis(ms)); }
    public void h(long ms) { File.SetCreationTimeUtc(path, FromMillis(ms)); }
  }
}
