/*
 * Tells handlers that a tunnel on a connection closed, giving the connection id, the address and
 * the port.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHTunnelClosedEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string Address { get { return _Address; } }

		public int Port { get { return _Port; } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _Address = null;
		internal int _Port = 0;
	}
}
