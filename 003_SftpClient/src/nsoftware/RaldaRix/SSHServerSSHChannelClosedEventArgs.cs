using System;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHChannelClosed event args.</summary>
	public class SSHServerSSHChannelClosedEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Together with ChannelId, this identifies the closed channel.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The Id of the channel the event applies to.</summary>
        public string ChannelId { get { return _ChannelId; } }
        /// <summary>
        /// After this event the channel id should not be used for further sends.
        /// </summary>
        internal string _ChannelId = null;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
