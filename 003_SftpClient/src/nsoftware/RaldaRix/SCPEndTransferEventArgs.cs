namespace nsoftware.RaldaRix {
  using System;

  /// <summary>A file transfer finished.</summary>
  public class SCPEndTransferEventArgs : EventArgs {
    /// <summary>
    /// No property reads Charset. All four values are read-only to handlers, and Direction is a
    /// plain int.
    /// </summary>
    internal string Charset = null;
    internal int _Direction = 0;
    internal string _LocalFile = null;
    internal string _RemoteFile = null;
    internal string _RemotePath = null;

    public int Direction { get { return _Direction; } }
    public string LocalFile { get { return _LocalFile; } }
    public string RemoteFile { get { return _RemoteFile; } }
    public string RemotePath { get { return _RemotePath; } }
  }
}
