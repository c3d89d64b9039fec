namespace nsoftware.RaldaRix {
	using System;
	using SftpClient;

/// <summary>
/// Raised for a request on a channel. The handler reports the outcome through Success.
/// </summary>
public class SSHReverseTunnelSSHChannelRequestEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHChannelRequestEventArgs() { }
  internal String _ChannelId = null;
  internal String _RequestType = null;
  /// <summary>
  /// These are the raw packet bytes. The Packet string is decoded from them using Charset each time
  /// it is read.
  /// </summary>
  internal byte[] _PacketB = null;
  /// <summary>
  /// Starts false, so the request counts as failed unless a handler sets Success to true.
  /// </summary>
  internal Boolean _Success = (Boolean) false;

  /// <summary>
  /// An identifier for the channel receiving the packet.
  /// </summary>
	public string ChannelId { get { return _ChannelId; } }

  /// <summary>
  /// The type of request that is being handled.
  /// </summary>
	public string RequestType { get { return _RequestType; } }

  /// <summary>
  /// The packet that was received.
  /// </summary>
  public string Packet { get { return TextDecoder2.Decode(PacketB, Charset); } }

  public byte[] PacketB { get { return _PacketB; } }

  /// <summary>
  /// True if the custom request was processed successfully, false otherwise.
  /// </summary>
	public bool Success { get { return _Success; } set { _Success = value; } }

}
}
