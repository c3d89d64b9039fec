/*
 * Passes bytes received on a channel to handlers, identified by connection and channel id.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHChannelDataInEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string ChannelId { get { return _ChannelId; } }

		public byte[] DataB { get { return _DataB; } }
		/// <summary>
		/// Not cached: each read decodes DataB again through TextDecoder.Td, using the Charset
		/// field.
		/// </summary>
		public string Data { get { return TextDecoder.Td(DataB, Charset); } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _ChannelId = null;
		internal byte[] _DataB = null;
	}
}
