namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised after a channel is opened. ChannelId identifies the channel in later events.
/// </summary>
public class SSHReverseTunnelSSHChannelOpenedEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHChannelOpenedEventArgs() { }
  internal String _ChannelId = null;

  /// <summary>
  /// An identifier for the channel that was opened.
  /// </summary>
	public string ChannelId { get { return _ChannelId; } }

}
}
