namespace nsoftware.@async.RaldaRix {
  /// <summary>Channel types supported by the class.</summary>
  public enum SSHPlexChannelTypes {
    /// <summary>
    /// Values must match the other SSHPlexChannelTypes enum; a default value is 0, which is
    /// cstSShell.
    /// </summary>
    cstSShell = 0, // (default) SSH shell
    cstSExec = 1, // SSH exec
    cstScp = 2, // SCP
    cstSftp = 3, // SFTP
  }
}
