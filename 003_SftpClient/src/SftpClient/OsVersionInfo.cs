using System;

namespace SftpClient {
  /// <summary>The running system's name and version, and the line-feed constants.</summary>
  internal class OsVersionInfo {
    public static readonly byte[] x = new byte[0];
    public static readonly string LineFeed = "\n";
    public static readonly byte[] LineFeedByte = { 10 };

    public static string r() { return Environment.OSVersion.ToString(); }
    public static int GetMajorVersion() { return Environment.OSVersion.Version.Major; }
  }
}
