using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHServiceRequest event args.</summary>
	public class SSHServerSSHServiceRequestEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Connection on which the client requested a service.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The name of the service requested by the client.</summary>
        public string Service { get { return _Service; } }
        internal string _Service = null;
        /// <summary>Whether or not to accept the service request.</summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
        /// <summary>
        /// Defaults to false, so the service is rejected unless a handler sets it.
        /// </summary>
        internal bool _Accept = false;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
