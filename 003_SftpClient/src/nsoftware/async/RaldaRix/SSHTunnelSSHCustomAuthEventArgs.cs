/*
 * Carries a custom authentication packet as a string that handlers may read and replace.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelSSHCustomAuthEventArgs : EventArgs {

  internal String Charset = null;
  public String Packet {
    get { return _Packet; }
    set { _Packet = value; }
  }
  internal String _Packet = null;
}}
