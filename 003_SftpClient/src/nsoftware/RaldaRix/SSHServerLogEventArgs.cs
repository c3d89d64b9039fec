using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerLog event args which holds the description of the event logged.</summary>
	public class SSHServerLogEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Read-only to handlers. The component fills in every log field before raising the event.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The severity of the log entry.</summary>
        public int LogLevel { get { return _LogLevel; } }
        /// <summary>
        /// Severity as an integer. A value of 0 is the field default.
        /// </summary>
        internal int _LogLevel = 0;
        /// <summary>The log message describing the event.</summary>
        public string Message { get { return _Message; } }
        internal string _Message = null;
        /// <summary>The type of log entry.</summary>
        public string LogType { get { return _LogType; } }
        /// <summary>
        /// Category of the entry, separate from its severity.
        /// </summary>
        internal string _LogType = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
