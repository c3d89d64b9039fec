using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHChannelReadyToSend event args.</summary>
	public class SSHServerSSHChannelReadyToSendEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Together with ChannelId, this identifies the channel that can take more data.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The Id of the channel that is ready to send.</summary>
        public string ChannelId { get { return _ChannelId; } }
        /// <summary>
        /// Sending can resume on this channel once this event is raised.
        /// </summary>
        internal string _ChannelId = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
