using System;

namespace nsoftware.RaldaRix {
    /// <summary>SSHServerSSHTunnelRequested event args.</summary>
    public class SSHServerSSHTunnelRequestedEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Connection asking for the port forward.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The direction of the tunnel.</summary>
        public int Direction { get { return _Direction; } }
        /// <summary>
        /// Tunnel direction as an integer code.
        /// </summary>
        internal int _Direction = 0;
        public string Address { get { return _Address; } }
        internal string _Address = null;
        /// <summary>
        /// Writable, unlike Address, so a handler can change the port used for the tunnel.
        /// </summary>
        public int Port { get { return _Port; } set { _Port = value; } }
        internal int _Port = 0;
        /// <summary>Set this to true to accept the port forwarding request, or false to reject the request.</summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
        /// <summary>
        /// Defaults to false, so forwarding is refused unless a handler sets it.
        /// </summary>
        internal bool _Accept = false;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
    }
}
