using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHStatus event args which contains a description of the event status.</summary>
	public class SSHServerSSHStatusEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Connection the status message refers to.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The message describing the event.</summary>
        public string Message { get { return _Message; } }
        /// <summary>
        /// Informational text only. The event carries no code and takes no reply.
        /// </summary>
        internal string _Message = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
