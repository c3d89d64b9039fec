using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	/// <summary>
	/// Asks handlers whether to allow a tunnel on a connection, giving its direction, address and
	/// port.
	/// </summary>
	public class SSHServerSSHTunnelRequestedEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public int Direction { get { return _Direction; } }

		public string Address { get { return _Address; } }

		/// <summary>
		/// Unlike the other values, Port can be written, so a handler can hand a different port
		/// back.
		/// </summary>
		public int Port {
			get { return _Port; }
			set { _Port = value; }
		}

		/// <summary>
		/// Starts false; the tunnel counts as refused unless a handler sets it true.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal int _Direction = 0;
		internal string _Address = null;
		internal int _Port = 0;
		internal bool _Accept = false;
	}
}
