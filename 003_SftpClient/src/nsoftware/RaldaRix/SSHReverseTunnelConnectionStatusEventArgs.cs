namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised for each connection step. ConnectionEvent names the step, and StatusCode and Description
/// report its result.
/// </summary>
public class SSHReverseTunnelConnectionStatusEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelConnectionStatusEventArgs() { }
  /// <summary>
  /// Defaults to null until the component fills it in.
  /// </summary>
  internal String _ConnectionEvent = null;
  internal int _StatusCode = (int) 0;
  internal String _Description = null;

  /// <summary>
  /// Name of the event that triggered the callback.
  /// </summary>
	public string ConnectionEvent { get { return _ConnectionEvent; } }

  /// <summary>
  /// The status code for the event.
  /// </summary>
	public int StatusCode { get { return _StatusCode; } }

  /// <summary>
  /// The status description for the event.
  /// </summary>
	public string Description { get { return _Description; } }

}
}
