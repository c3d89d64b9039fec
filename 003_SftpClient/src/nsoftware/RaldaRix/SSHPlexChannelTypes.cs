using System.Security;

namespace nsoftware.RaldaRix {
  /// <summary>Channel types supported by the class.</summary>
  public enum SSHPlexChannelTypes {
    /// <summary>
    /// Values are explicit integers; keep them fixed, since callers may store or pass them as
    /// numbers, and a default enum value is 0, which is cstSShell.
    /// </summary>
    cstSShell = 0, // (default) SSH shell
    cstSExec = 1, // SSH exec
    cstScp = 2, // SCP
    cstSftp = 3, // SFTP
  }
}
