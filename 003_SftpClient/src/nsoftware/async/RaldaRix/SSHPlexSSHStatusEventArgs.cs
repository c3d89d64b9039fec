/*
 * Passes one SSH status message string to handlers, read-only.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexSSHStatusEventArgs : EventArgs {

    public string Message {
      get { return _Message; }
    }
    internal string _Message;
    

    internal String Charset = null; //sent from containing component
    }
}
