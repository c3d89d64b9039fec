namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised when the remote host sends end-of-file on a channel, identified by ChannelId.
/// </summary>
public class SSHReverseTunnelSSHChannelEOFEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHChannelEOFEventArgs() { }
  internal String _ChannelId = null;

  /// <summary>
  /// An identifier for the channel directly closed by the remote host.
  /// </summary>
	public string ChannelId { get { return _ChannelId; } }

}
}
