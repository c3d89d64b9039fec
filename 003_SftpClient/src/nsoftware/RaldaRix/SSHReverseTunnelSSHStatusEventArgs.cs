namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised with status messages about the SSH connection. Message is the only value it carries.
/// </summary>
public class SSHReverseTunnelSSHStatusEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHStatusEventArgs() { }
  internal String _Message = null;

  /// <summary>
  /// A human readable description of the status of the SSH connection.
  /// </summary>
	public string Message { get { return _Message; } }

}
}
