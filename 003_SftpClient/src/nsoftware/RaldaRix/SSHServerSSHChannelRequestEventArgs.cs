using System;
using System.ComponentModel;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHChannelRequest event args.</summary>
	public class SSHServerSSHChannelRequestEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Connection and channel the request arrived on.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The Id of the channel the event applies to.</summary>
        public string ChannelId { get { return _ChannelId; } }
        internal string _ChannelId = null;
        /// <summary>The type of channel request that was received from the client.</summary>
        public string RequestType { get { return _RequestType; } }
        /// <summary>
        /// Request type as sent by the client.
        /// </summary>
        internal string _RequestType = null;
        /// <summary>Data which was sent along with the request from the client.</summary>
        public byte[] PacketB { get { return _PacketB; } }
        /// <summary>
        /// Raw request-specific bytes. Packet gives them decoded.
        /// </summary>
        internal byte[] _PacketB = null;
        /// <summary>
        /// Converted on each read using Charset.
        /// </summary>
        public string Packet { get { return SftpClient.ByteConverter.e(PacketB, Charset); } }
        /// <summary>
        /// The handler's reply to the request. It defaults to false, meaning failure, unless set.
        /// </summary>
        public bool Success { get { return _Success; } set { _Success = value; } }
        internal bool _Success = false;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
