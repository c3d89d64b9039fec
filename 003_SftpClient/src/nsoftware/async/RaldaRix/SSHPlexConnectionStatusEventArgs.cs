/*
 * Reports a step of connection progress as a named connection event with a status code and
 * description; handlers can read these but cannot change them, since only code in this assembly
 * can set the internal fields.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexConnectionStatusEventArgs : EventArgs {

    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }
    internal string _ConnectionEvent;
    
    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode;
    
    public string Description {
      get { return _Description; }
    }
    internal string _Description;
    

    internal String Charset = null; //sent from containing component
    }
}
