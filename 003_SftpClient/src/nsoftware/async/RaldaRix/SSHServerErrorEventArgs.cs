/*
 * Reports an error on a connection to handlers as a read-only connection id, error code and
 * description, set through internal fields.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerErrorEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public int ErrorCode { get { return _ErrorCode; } }

		public string Description { get { return _Description; } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}
}
