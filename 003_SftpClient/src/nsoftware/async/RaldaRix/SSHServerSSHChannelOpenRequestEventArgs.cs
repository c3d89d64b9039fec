/*
 * Asks handlers whether to open a channel, giving the connection id, channel id, requested service
 * and raw parameter bytes.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerSSHChannelOpenRequestEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public string ChannelId { get { return _ChannelId; } }

		public string Service { get { return _Service; } }

		public byte[] ParametersB { get { return _ParametersB; } }
		/// <summary>
		/// Each read decodes ParametersB again through TextDecoder.Td, using the Charset field.
		/// </summary>
		public string Parameters { get { return TextDecoder.Td(ParametersB, Charset); } }

		/// <summary>
		/// Starts false, so the request counts as not accepted unless a handler sets it true.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _ChannelId = null;
		internal string _Service = null;
		internal byte[] _ParametersB = null;
		internal bool _Accept = false;
	}
}
