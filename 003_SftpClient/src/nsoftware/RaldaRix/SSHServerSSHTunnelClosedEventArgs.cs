using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHTunnelClosed event args.</summary>
	public class SSHServerSSHTunnelClosedEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Connection whose tunnel closed.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>
        /// Address and Port describe the tunnel endpoint that closed.
        /// </summary>
        public string Address { get { return _Address; } }
        internal string _Address = null;
        public int Port { get { return _Port; } }
        internal int _Port = 0;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
