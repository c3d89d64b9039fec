namespace nsoftware.RaldaRix {
  using System;

  /// <summary>A file transfer starts.</summary>
  public class SCPStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Direction = 0;
    internal string _LocalFile = null;
    internal string _RemoteFile = null;
    internal string _RemotePath = null;
    internal string _FilePermissions = null;

    public int Direction { get { return _Direction; } }
    public string LocalFile { get { return _LocalFile; } }
    public string RemoteFile { get { return _RemoteFile; } }
    public string RemotePath { get { return _RemotePath; } }
    /// <summary>
    /// FilePermissions is the only settable value, so a handler can change the permissions used for
    /// this transfer.
    /// </summary>
    public string FilePermissions { get { return _FilePermissions; } set { _FilePermissions = value; } }
  }
}
