using System;
using System.ComponentModel;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerDisconnected event args which hold information about a closed connection.</summary>
	public class SSHServerDisconnectedEventArgs : System.EventArgs {
        /// <summary>
        /// Id of the connection that closed. It matches the id reported in the Connected event.
        /// </summary>
        public string ConnectionId { get { return _ConnectionId; } }
        internal string _ConnectionId = null;
        /// <summary>
        /// A value of 0 here is the field default.
        /// </summary>
        public int StatusCode { get { return _StatusCode; } }
        internal int _StatusCode = 0;
        public string Description { get { return _Description; } }
        /// <summary>
        /// Text that goes with StatusCode.
        /// </summary>
        internal string _Description = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
