namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised when the remote side asks to open a channel. The handler decides through Accept, and
/// every other value is read-only.
/// </summary>
public class SSHReverseTunnelSSHChannelOpenRequestEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHChannelOpenRequestEventArgs() { }
  internal String _ChannelId = null;
  internal String _Service = null;
  /// <summary>
  /// The connected and origin address and port pairs describe both ends of the forwarded
  /// connection.
  /// </summary>
  internal String _ConnectedAddress = null;
  internal int _ConnectedPort = (int) 0;
  internal String _OriginAddress = null;
  internal int _OriginPort = (int) 0;
  /// <summary>
  /// Starts false, so the channel is refused unless a handler sets Accept to true.
  /// </summary>
  internal Boolean _Accept = (Boolean) false;

  /// <summary>
  /// An identifier for the channel requesting to be opened.
  /// </summary>
	public string ChannelId { get { return _ChannelId; } }

  /// <summary>
  /// The name of the service the remote host has requested.
  /// </summary>
	public string Service { get { return _Service; } }

  /// <summary>
  /// The address connected to by the remote originating host.
  /// </summary>
	public string ConnectedAddress { get { return _ConnectedAddress; } }

  /// <summary>
  /// The port connected to by the remote originating host.
  /// </summary>
	public int ConnectedPort { get { return _ConnectedPort; } }

  /// <summary>
  /// The address of the machine where this request originated from.
  /// </summary>
	public string OriginAddress { get { return _OriginAddress; } }

  /// <summary>
  /// The port at which this request originated from.
  /// </summary>
	public int OriginPort { get { return _OriginPort; } }

  /// <summary>
  /// Indicates if the requested channel is accepted or not.
  /// </summary>
	public bool Accept { get { return _Accept; } set { _Accept = value; } }

}
}
