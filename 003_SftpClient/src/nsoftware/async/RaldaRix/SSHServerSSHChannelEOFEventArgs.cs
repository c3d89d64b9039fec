/*
 * Tells handlers that a channel, named by connection id and channel id, reached end of input; both
 * values are read-only.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHChannelEOFEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string ChannelId { get { return _ChannelId; } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _ChannelId = null;
	}
}
