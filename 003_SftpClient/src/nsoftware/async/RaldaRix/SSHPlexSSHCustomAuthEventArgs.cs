/*
 * Passes an authentication packet string to handlers; Packet has a public setter, so a handler can
 * replace its value.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexSSHCustomAuthEventArgs : EventArgs {

    public string Packet {
      get { return _Packet; }
      set { _Packet = value; }
    }
    internal string _Packet;
    

    internal String Charset = null; //sent from containing component
    }
}
