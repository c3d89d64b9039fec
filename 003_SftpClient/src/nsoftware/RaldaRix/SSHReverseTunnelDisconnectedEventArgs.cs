namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised when the tunnel disconnects. A zero StatusCode is only the field default until the
/// component sets it.
/// </summary>
public class SSHReverseTunnelDisconnectedEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelDisconnectedEventArgs() { }
  internal int _StatusCode = (int) 0;
  internal String _Description = null;

  /// <summary>
  /// The status code returned for the disconnection (e.g. TCP and HTTP status codes).
  /// </summary>
	public int StatusCode { get { return _StatusCode; } }

  /// <summary>
  /// The status description returned for the disconnection.
  /// </summary>
	public string Description { get { return _Description; } }

}
}
