/*
 * Carries one keyboard-interactive prompt with its name and instructions; the handler writes its
 * answer into Response, which starts null.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelSSHKeyboardInteractiveEventArgs : EventArgs {

  internal String Charset = null;
  public String Name { get { return _Name; } }
  internal String _Name = null;
  public String Instructions { get { return _Instructions; } }
  internal String _Instructions = null;
  public String Prompt { get { return _Prompt; } }
  internal String _Prompt = null;
  public String Response {
    get { return _Response; }
    set { _Response = value; }
  }
  internal String _Response = null;
  /// <summary>
  /// Handlers can read this flag but not change it.
  /// </summary>
  public bool EchoResponse { get { return _EchoResponse; } }
  internal bool _EchoResponse = false;
}}
