/*
 * Tells handlers that a channel, named by connection id and channel id, can take more outgoing
 * data.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHChannelReadyToSendEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string ChannelId { get { return _ChannelId; } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _ChannelId = null;
	}
}
