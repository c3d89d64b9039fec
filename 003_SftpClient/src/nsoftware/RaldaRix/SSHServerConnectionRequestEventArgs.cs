using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerConnectionRequest event args with the information about the connection request.</summary>
	public class SSHServerConnectionRequestEventArgs : System.EventArgs {
        /// <summary>The IP address of the client requesting the connection.</summary>
        public string Address { get { return _Address; } }
        /// <summary>
        /// Read-only to handlers. The component fills this in before raising the event.
        /// </summary>
        internal string _Address = null;
        /// <summary>The port number of the client requesting the connection.</summary>
        public int Port { get { return _Port; } }
        internal int _Port = 0;
        /// <summary>
        /// Defaults to false, so the connection is refused unless a handler sets this to true.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
        internal bool _Accept = false;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
