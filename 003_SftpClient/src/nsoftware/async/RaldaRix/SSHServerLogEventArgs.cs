/*
 * Delivers one log entry to handlers: the connection id, a numeric level, the message text and a
 * log type string, all read-only.
 */
using System;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	public class SSHServerLogEventArgs : EventArgs {
		public string ConnectionId { get { return _ConnectionId; } }

		public int LogLevel { get { return _LogLevel; } }

		public string Message { get { return _Message; } }

		public string LogType { get { return _LogType; } }

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;

	}
}
