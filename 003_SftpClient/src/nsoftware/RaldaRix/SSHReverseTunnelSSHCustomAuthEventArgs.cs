namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Used for custom authentication. Packet arrives holding the packet type, and the handler
/// overwrites it with the data to send.
/// </summary>
public class SSHReverseTunnelSSHCustomAuthEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHCustomAuthEventArgs() { }
  internal String _Packet = null;

  /// <summary>
  /// The passed in value indicates what type of packet the method is being called for. The return value from this method should be the appropriate data for that type of packet.
  /// </summary>
	public string Packet { get { return _Packet; } set { _Packet = value; } }

}
}
