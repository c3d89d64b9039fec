/*
 * Reports progress on one transfer: the operation id, direction, and the files and path involved,
 * with a byte count, a percentage and the data chunk as bytes and as text, plus a writable Cancel
 * flag.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexTransferEventArgs : EventArgs {

    public string OperationId {
      get { return _OperationId; }
    }
    internal string _OperationId;
    
    public int Direction {
      get { return _Direction; }
    }
    internal int _Direction;
    
    public string LocalFile {
      get { return _LocalFile; }
    }
    internal string _LocalFile;
    
    public string RemoteFile {
      get { return _RemoteFile; }
    }
    internal string _RemoteFile;
    
    public string RemotePath {
      get { return _RemotePath; }
    }
    internal string _RemotePath;
    
    /// <summary>
    /// A long, so counts above the 32-bit range fit, whereas PercentDone is an int.
    /// </summary>
    public long BytesTransferred {
      get { return _BytesTransferred; }
    }
    internal long _BytesTransferred;
    
    public int PercentDone {
      get { return _PercentDone; }
    }
    internal int _PercentDone;
    
    /// <summary>
    /// Returns the field's array itself, not a copy; Text below is rebuilt from it with Charset
    /// through Td on every read.
    /// </summary>
    public byte[] TextB {
      get { return _TextB; }
    }
    internal byte[] _TextB;
    public string Text {
      get { return global::SftpClient.TextDecoder.Td(_TextB, Charset); }
    }

    /// <summary>
    /// The only writable property, letting a handler set Cancel on this args object.
    /// </summary>
    public bool Cancel {
      get { return _Cancel; }
      set { _Cancel = value; }
    }
    internal bool _Cancel;
    

    internal String Charset = null; //sent from containing component
    }
}
