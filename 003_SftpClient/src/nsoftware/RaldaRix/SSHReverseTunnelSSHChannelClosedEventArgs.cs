namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised after a channel closes. ChannelId matches the id reported when that channel opened.
/// </summary>
public class SSHReverseTunnelSSHChannelClosedEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHChannelClosedEventArgs() { }
  internal String _ChannelId = null;

  /// <summary>
  /// An identifier for the channel that was closed.
  /// </summary>
	public string ChannelId { get { return _ChannelId; } }

}
}
