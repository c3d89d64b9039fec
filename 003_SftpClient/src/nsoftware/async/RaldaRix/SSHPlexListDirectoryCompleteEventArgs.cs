/*
 * Signals to handlers that a directory listing has finished, giving the operation id, an error
 * code with its description, and the remote path that was listed.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexListDirectoryCompleteEventArgs : EventArgs {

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
    
    public string RemotePath {
      get { return _RemotePath; }
    }
    internal string _RemotePath;
    

    internal String Charset = null; //sent from containing component
    }
}
