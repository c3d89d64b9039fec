namespace nsoftware.RaldaRix {
  using System;

  /// <summary>Progress of a file transfer.</summary>
  public class SCPTransferEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Direction = 0;
    internal string _LocalFile = null;
    internal string _RemoteFile = null;
    internal string _RemotePath = null;
    internal long _BytesTransferred = 0;
    internal int _PercentDone = 0;
    /// <summary>
    /// TextB holds the raw bytes, and Text is worked out again from TextB and Charset on every
    /// read. BytesTransferred is a long, so large files do not overflow it.
    /// </summary>
    internal byte[] _TextB = null;

    public int Direction { get { return _Direction; } }
    public string LocalFile { get { return _LocalFile; } }
    public string RemoteFile { get { return _RemoteFile; } }
    public string RemotePath { get { return _RemotePath; } }
    public long BytesTransferred { get { return _BytesTransferred; } }
    public int PercentDone { get { return _PercentDone; } }
    public byte[] TextB { get { return _TextB; } }
    public string Text { get { return SftpClient.TextDecoder2.e(_TextB, Charset); } }
  }
}
