/*
 * Tells handlers that a connection ended, giving its connection id, a status code and a
 * description, all read-only and filled in through internal fields.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerDisconnectedEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public int StatusCode { get { return _StatusCode; } }

		public string Description { get { return _Description; } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal int _StatusCode = 0;
		internal string _Description = null;
	}
}
