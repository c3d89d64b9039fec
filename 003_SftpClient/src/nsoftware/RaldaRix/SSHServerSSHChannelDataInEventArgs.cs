using System;
using System.ComponentModel;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHChannelDataIn event args representing incoming channel data from a remote client.</summary>
	public class SSHServerSSHChannelDataInEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Together with ChannelId, this identifies the source of the data.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The Id of the channel the client has sent data to.</summary>
        public string ChannelId { get { return _ChannelId; } }
        internal string _ChannelId = null;
        /// <summary>The data that was received on the channel.</summary>
        public byte[] DataB { get { return _DataB; } }
        /// <summary>
        /// Raw bytes as received, not altered by Charset.
        /// </summary>
        internal byte[] _DataB = null;
        /// <summary>
        /// Decoded from DataB on every read using Charset. Read DataB instead to avoid repeated
        /// conversion or to get the exact bytes.
        /// </summary>
        public string Data { get { return SftpClient.ByteConverter.e(DataB, Charset); } }

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
