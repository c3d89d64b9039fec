/*
 * Passes a status message for a connection to handlers as a read-only connection id and message
 * text.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHStatusEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string Message { get { return _Message; } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _Message = null;
	}
}
