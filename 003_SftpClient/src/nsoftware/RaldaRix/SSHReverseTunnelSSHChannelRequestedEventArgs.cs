namespace nsoftware.RaldaRix {
	using System;
	using SftpClient;

/// <summary>
/// Raised when a custom request arrives on a channel. Unlike the request event, it carries no
/// result for the handler to set.
/// </summary>
public class SSHReverseTunnelSSHChannelRequestedEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHChannelRequestedEventArgs() { }
  internal String _ChannelId = null;
  internal String _RequestType = null;
  /// <summary>
  /// These are the raw request bytes. Packet decodes them using Charset each time it is read.
  /// </summary>
  internal byte[] _PacketB = null;

  /// <summary>
  /// The identifier for the channel the request was sent on.
  /// </summary>
	public string ChannelId { get { return _ChannelId; } }

  /// <summary>
  /// The type of the custom request that was received.
  /// </summary>
	public string RequestType { get { return _RequestType; } }

  /// <summary>
  /// The content of the custom request received.
  /// </summary>
  public string Packet { get { return TextDecoder2.Decode(PacketB, Charset); } }

  public byte[] PacketB { get { return _PacketB; } }

}
}
