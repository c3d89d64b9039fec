namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised when the reverse tunnel connects. Fields are filled by the component before raising, so
/// handlers only read them.
/// </summary>
public class SSHReverseTunnelConnectedEventArgs : EventArgs {
  /// <summary>
  /// Charset is kept for string decoding in the same way as the other tunnel event argument types.
  /// </summary>
  internal String Charset = null;
  public SSHReverseTunnelConnectedEventArgs() { }
  internal int _StatusCode = (int) 0;
  internal String _Description = null;

  /// <summary>
  /// The status code returned for the connection (e.g. TCP and HTTP status codes).
  /// </summary>
	public int StatusCode { get { return _StatusCode; } }

  /// <summary>
  /// The status description returned for the connection attempt.
  /// </summary>
	public string Description { get { return _Description; } }

}
}
