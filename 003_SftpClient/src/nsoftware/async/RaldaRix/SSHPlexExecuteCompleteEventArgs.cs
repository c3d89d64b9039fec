/*
 * Carries the result of a remote command execution to handlers: the operation id, an error code
 * and its description, and the command's exit status.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexExecuteCompleteEventArgs : EventArgs {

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
    
    /// <summary>
    /// Held apart from ErrorCode, so a handler reads the command's own exit status separately from
    /// the operation's error code.
    /// </summary>
    public int ExitStatus {
      get { return _ExitStatus; }
    }
    internal int _ExitStatus;
    

    internal String Charset = null; //sent from containing component
    }
}
