namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised on errors. ErrorCode and Description are filled by the component and are read-only to
/// handlers.
/// </summary>
public class SSHReverseTunnelErrorEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelErrorEventArgs() { }
  internal int _ErrorCode = (int) 0;
  internal String _Description = null;

  /// <summary>
  /// The code associated with this error.
  /// </summary>
	public int ErrorCode { get { return _ErrorCode; } }

  /// <summary>
  /// The text description of the error.
  /// </summary>
	public string Description { get { return _Description; } }

}
}
