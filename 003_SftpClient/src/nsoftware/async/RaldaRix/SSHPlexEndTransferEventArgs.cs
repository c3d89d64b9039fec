/*
 * Tells handlers that a transfer has ended, naming the operation id, the direction, and the local
 * file, remote file and remote path involved; all values are read-only to handlers.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexEndTransferEventArgs : EventArgs {

    public string OperationId {
      get { return _OperationId; }
    }
    internal string _OperationId;
    
    /// <summary>
    /// Direction is a plain int; the meaning of each value is not defined in this class.
    /// </summary>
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
    

    internal String Charset = null; //sent from containing component
    }
}
