namespace nsoftware.RaldaRix {
  using System;

  /// <summary>Information about an error.</summary>
  public class SCPErrorEventArgs : EventArgs {
    /// <summary>
    /// No property reads Charset. ErrorCode stays 0 and the strings stay null unless the raising
    /// component fills them.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;
    internal string _LocalFile = null;
    internal string _RemoteFile = null;
    internal string _RemotePath = null;

    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
    public string LocalFile { get { return _LocalFile; } }
    public string RemoteFile { get { return _RemoteFile; } }
    public string RemotePath { get { return _RemotePath; } }
  }
}
