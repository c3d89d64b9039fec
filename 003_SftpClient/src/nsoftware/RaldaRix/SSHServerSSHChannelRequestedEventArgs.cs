using System;
using System.ComponentModel;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHChannelRequested event args.</summary>
	public class SSHServerSSHChannelRequestedEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Connection and channel of a request that has already been processed.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The Id of the channel the event applies to.</summary>
        public string ChannelId { get { return _ChannelId; } }
        internal string _ChannelId = null;
        /// <summary>The type of channel request.</summary>
        public string RequestType { get { return _RequestType; } }
        /// <summary>
        /// Same type string as in the matching ChannelRequest event.
        /// </summary>
        internal string _RequestType = null;
        /// <summary>Any packet which has been sent with the request.</summary>
        public byte[] PacketB { get { return _PacketB; } }
        /// <summary>
        /// Raw bytes sent with the request.
        /// </summary>
        internal byte[] _PacketB = null;
        /// <summary>
        /// Converted on each read using Charset.
        /// </summary>
        public string Packet { get { return SftpClient.ByteConverter.e(PacketB, Charset); } }

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
