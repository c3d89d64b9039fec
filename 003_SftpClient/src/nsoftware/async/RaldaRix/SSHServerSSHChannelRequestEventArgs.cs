/*
 * Asks handlers to answer a channel request, giving the connection id, channel id, request type
 * and raw packet bytes.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHChannelRequestEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string ChannelId { get { return _ChannelId; } }

		public string RequestType { get { return _RequestType; } }

		public byte[] PacketB { get { return _PacketB; } }
		/// <summary>
		/// Each read decodes PacketB again through TextDecoder.Td, using the Charset field.
		/// </summary>
		public string Packet { get { return TextDecoder.Td(PacketB, Charset); } }

		/// <summary>
		/// Starts false; a handler sets it true to mark the request as handled successfully.
		/// </summary>
		public bool Success {
			get { return _Success; }
			set { _Success = value; }
		}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _ChannelId = null;
		internal string _RequestType = null;
		internal byte[] _PacketB = null;
		internal bool _Success = false;
	}
}
