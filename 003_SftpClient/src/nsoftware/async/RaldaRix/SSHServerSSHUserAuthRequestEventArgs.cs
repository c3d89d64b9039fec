/*
 * Asks handlers to decide on a user authentication attempt, giving the connection id, user,
 * service, auth method, auth parameter and key algorithm, all read-only.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHUserAuthRequestEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string User { get { return _User; } }

		public string Service { get { return _Service; } }

		public string AuthMethod { get { return _AuthMethod; } }

		public string AuthParam { get { return _AuthParam; } }

		/// <summary>
		/// Accept, PartialSuccess and AvailableMethods are the handler's answer; the two flags
		/// start false and the methods string starts null.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		public bool PartialSuccess {
			get { return _PartialSuccess; }
			set { _PartialSuccess = value; }
		}

		/// <summary>
		/// A handler can write a list of methods here for the caller to read back from the internal
		/// field after the handler returns.
		/// </summary>
		public string AvailableMethods {
			get { return _AvailableMethods; }
			set { _AvailableMethods = value; }
		}

		public string KeyAlgorithm { get { return _KeyAlgorithm; } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Service = null;
		internal string _AuthMethod = null;
		internal string _AuthParam = null;
		internal bool _Accept = false;
		internal bool _PartialSuccess = false;
		internal string _AvailableMethods = null;
		internal string _KeyAlgorithm = null;
	}
}
