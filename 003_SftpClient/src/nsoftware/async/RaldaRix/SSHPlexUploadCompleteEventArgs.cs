/*
 * Carries the result of an upload to handlers: the operation id, an error code and its
 * description, and the local file, remote file and remote path involved.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexUploadCompleteEventArgs : EventArgs {

    /// <summary>
    /// The getters expose internal fields, so only code inside this assembly can fill them in and
    /// handlers can only read them.
    /// </summary>
    public string OperationId {
      get { return _OperationId; }
    }
    internal string _OperationId;
    
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode;
    
    public string ErrorDescription {
      get { return _ErrorDescription; }
    }
    internal string _ErrorDescription;
    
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
