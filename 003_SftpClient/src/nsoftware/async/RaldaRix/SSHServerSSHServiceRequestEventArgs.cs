/*
 * Asks handlers whether to accept a service request on a connection, giving the connection id and
 * the service name.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHServiceRequestEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string Service { get { return _Service; } }

		/// <summary>
		/// Starts false, so the service is not accepted unless a handler sets it.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _Service = null;
		internal bool _Accept = false;
	}
}
