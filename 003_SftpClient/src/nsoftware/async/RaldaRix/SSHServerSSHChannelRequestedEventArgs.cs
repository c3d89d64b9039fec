/*
 * Reports a channel request to handlers without asking for an answer: connection id, channel id,
 * request type and packet.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHChannelRequestedEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string ChannelId { get { return _ChannelId; } }

		public string RequestType { get { return _RequestType; } }

		public byte[] PacketB { get { return _PacketB; } }
		/// <summary>
		/// Each read decodes PacketB again through TextDecoder.Td, using the Charset field.
		/// </summary>
		public string Packet { get { return TextDecoder.Td(PacketB, Charset); } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _ChannelId = null;
		internal string _RequestType = null;
		internal byte[] _PacketB = null;
	}
}
