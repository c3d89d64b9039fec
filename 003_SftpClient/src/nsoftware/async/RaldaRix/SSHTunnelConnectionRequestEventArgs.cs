/*
 * Reports the address and port of an incoming tunnel connection request; Accept is the only value
 * a handler can change, and it starts false.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelConnectionRequestEventArgs : EventArgs {

  internal String Charset = null;
  public String Address { get { return _Address; } }
  internal String _Address = null;
  public int Port { get { return _Port; } }
  internal int _Port = 0;
  public bool Accept {
    get { return _Accept; }
    set { _Accept = value; }
  }
  internal bool _Accept = false;
}}
