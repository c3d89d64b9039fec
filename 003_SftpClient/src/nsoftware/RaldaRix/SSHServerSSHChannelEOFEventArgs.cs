using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHChannelEOF event args.</summary>
	public class SSHServerSSHChannelEOFEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Together with ChannelId, this identifies the channel that reached end of input.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The Id of the channel the event applies to.</summary>
        public string ChannelId { get { return _ChannelId; } }
        /// <summary>
        /// The channel can still be open after end of input, and it closes separately.
        /// </summary>
        internal string _ChannelId = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
