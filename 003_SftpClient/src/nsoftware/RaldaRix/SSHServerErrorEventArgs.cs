using System;
using System.ComponentModel;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerError event args with the error code and description associated with an error.</summary>
	public class SSHServerErrorEventArgs : System.EventArgs {
        /// <summary>
        /// May stay null when the error is not tied to a connection.
        /// </summary>
        public string ConnectionId { get { return _ConnectionId; } }
        internal string _ConnectionId = null;
        /// <summary>
        /// Error number, with Description giving the matching text.
        /// </summary>
        public int ErrorCode { get { return _ErrorCode; } }
        internal int _ErrorCode = 0;
        public string Description { get { return _Description; } }
        internal string _Description = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
