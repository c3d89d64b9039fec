/*
 * Gives handlers the remote address and port of an incoming connection; Accept starts false and
 * stays so unless a handler sets it.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerConnectionRequestEventArgs : EventArgs {
		public string Address { get { return _Address; } }

		public int Port { get { return _Port; } }

		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		internal string Charset = null;

		internal string _Address = null;
		internal int _Port = 0;
		internal bool _Accept = false;
	}
}
