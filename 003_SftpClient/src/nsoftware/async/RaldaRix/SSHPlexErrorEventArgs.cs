/*
 * Reports an error to handlers with an operation id, error code, description and the local and
 * remote files involved.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexErrorEventArgs : EventArgs {

    /// <summary>
    /// Unlike the other args classes, this property is spelled with a lowercase first letter, so
    /// code that reads it must use exactly this name.
    /// </summary>
    public string operationId {
      get { return _operationId; }
    }
    internal string _operationId;
    
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode;
    
    public string Description {
      get { return _Description; }
    }
    internal string _Description;
    
    public string LocalFile {
      get { return _LocalFile; }
    }
    internal string _LocalFile;
    
    public string RemoteFile {
      get { return _RemoteFile; }
    }
    internal string _RemoteFile;
    

    internal String Charset = null; //sent from containing component
    }
}
