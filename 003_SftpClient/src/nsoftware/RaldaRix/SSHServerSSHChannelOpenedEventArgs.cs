using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHChannelOpened event args.</summary>
	public class SSHServerSSHChannelOpenedEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Together with ChannelId, this identifies the newly opened channel.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The Id of the channel the event applies to.</summary>
        public string ChannelId { get { return _ChannelId; } }
        /// <summary>
        /// This id is used for later data and close events on the channel.
        /// </summary>
        internal string _ChannelId = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
