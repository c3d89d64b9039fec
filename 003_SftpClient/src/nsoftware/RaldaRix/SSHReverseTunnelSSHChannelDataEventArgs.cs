namespace nsoftware.RaldaRix {
	using System;
	using SftpClient;

/// <summary>
/// Raised when data arrives on a channel. The raw bytes are kept, and the string form is decoded
/// from them on request.
/// </summary>
public class SSHReverseTunnelSSHChannelDataEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHChannelDataEventArgs() { }
  internal String _ChannelId = null;
  internal byte[] _ChannelDataB = null;
  internal Boolean _ChannelDataEOLFound = (Boolean) false;

  /// <summary>
  /// An identifier for the channel receiving data.
  /// </summary>
	public string ChannelId { get { return _ChannelId; } }

  /// <summary>
  /// Channel data as a string.
  /// </summary>
  public string ChannelData { get { return TextDecoder2.Decode(ChannelDataB, Charset); } }

  /// <summary>
  /// This is the received data as bytes. ChannelData decodes these bytes using Charset each time it
  /// is read.
  /// </summary>
  public byte[] ChannelDataB { get { return _ChannelDataB; } }

  /// <summary>
  /// Indicates whether an EOL sequence was found.
  /// </summary>
	public bool ChannelDataEOLFound { get { return _ChannelDataEOLFound; } }

}
}
