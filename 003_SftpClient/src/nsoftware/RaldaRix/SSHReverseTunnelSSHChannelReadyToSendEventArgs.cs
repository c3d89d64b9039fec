namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised when a channel can take more outgoing data. ChannelId identifies that channel.
/// </summary>
public class SSHReverseTunnelSSHChannelReadyToSendEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHChannelReadyToSendEventArgs() { }
  internal String _ChannelId = null;

  /// <summary>
  /// An identifier for the channel that is ready to send.
  /// </summary>
	public string ChannelId { get { return _ChannelId; } }

}
}
