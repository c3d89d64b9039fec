using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHUserAuthRequest event args.</summary>
	public class SSHServerSSHUserAuthRequestEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Connection on which authentication is being attempted.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The username being provided.</summary>
        public string User { get { return _User; } }
        internal string _User = null;
        /// <summary>The type of service being requested by the client.</summary>
        public string Service { get { return _Service; } }
        internal string _Service = null;
        /// <summary>The authentication method being provided.</summary>
        public string AuthMethod { get { return _AuthMethod; } }
        /// <summary>
        /// AuthParam's meaning depends on this method.
        /// </summary>
        internal string _AuthMethod = null;
        /// <summary>Any data provided with the authentication request.</summary>
        public string AuthParam { get { return _AuthParam; } }
        /// <summary>
        /// Stored as a string, not as a byte array with a decoded view like other request data.
        /// </summary>
        internal string _AuthParam = null;
        /// <summary>Set this to true to approve the user authentication request, or false to reject the request.</summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
        /// <summary>
        /// Defaults to false, so every attempt is rejected unless a handler approves it.
        /// </summary>
        internal bool _Accept = false;
        /// <summary>
        /// Writable reply flag alongside Accept. It defaults to false.
        /// </summary>
        public bool PartialSuccess { get { return _PartialSuccess; } set { _PartialSuccess = value; } }
        internal bool _PartialSuccess = false;
        /// <summary>The list of available methods for user authentication.</summary>
        public string AvailableMethods { get { return _AvailableMethods; } set { _AvailableMethods = value; } }
        internal string _AvailableMethods = null;
        /// <summary>
        /// Read-only, filled in by the component with the key algorithm for the request.
        /// </summary>
        public string KeyAlgorithm { get { return _KeyAlgorithm; } }
        internal string _KeyAlgorithm = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
