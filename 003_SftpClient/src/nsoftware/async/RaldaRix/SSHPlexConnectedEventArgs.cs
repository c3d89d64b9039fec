/*
 * Reports a connection result to handlers as a status code and description, which they can only
 * read because internal fields back them.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexConnectedEventArgs : EventArgs {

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
