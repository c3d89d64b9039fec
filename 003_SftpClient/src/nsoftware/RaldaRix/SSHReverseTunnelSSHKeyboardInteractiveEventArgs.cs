namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised once per keyboard-interactive prompt. Only Response is writable, and it stays null unless
/// a handler sets it.
/// </summary>
public class SSHReverseTunnelSSHKeyboardInteractiveEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHKeyboardInteractiveEventArgs() { }
  internal String _Name = null;
  internal String _Instructions = null;
  internal String _Prompt = null;
  internal String _Response = null;
  /// <summary>
  /// EchoResponse is set by the component, and handlers can read it to decide whether to show what
  /// is typed.
  /// </summary>
  internal Boolean _EchoResponse = (Boolean) false;

  /// <summary>
  /// The name to be presented to the user during authentication.
  /// </summary>
	public string Name { get { return _Name; } }

  /// <summary>
  /// The instructions to be presented to the user during authentication.
  /// </summary>
	public string Instructions { get { return _Instructions; } }

  /// <summary>
  /// The text of the prompt that should be shown to the user during authentication.
  /// </summary>
	public string Prompt { get { return _Prompt; } }

  /// <summary>
  /// The user supplied response.
  /// </summary>
	public string Response { get { return _Response; } set { _Response = value; } }

  /// <summary>
  /// Set to True if the response should be echoed as entered by the user.
  /// </summary>
	public bool EchoResponse { get { return _EchoResponse; } }

}
}
