using System;
using System.ComponentModel;

namespace nsoftware.RaldaRix {
	/// <summary>SSHServerSSHChannelOpenRequest event args.</summary>
	public class SSHServerSSHChannelOpenRequestEventArgs : System.EventArgs {
        /// <summary>The id of the connection the event applies to.</summary>
        public string ConnectionId { get { return _ConnectionId; } }
        /// <summary>
        /// Connection on which the client asked to open a channel.
        /// </summary>
        internal string _ConnectionId = null;
        /// <summary>The id of the channel that is being requested.</summary>
        public string ChannelId { get { return _ChannelId; } }
        internal string _ChannelId = null;
        /// <summary>The name of the service to be requested.</summary>
        public string Service { get { return _Service; } }
        /// <summary>
        /// Service name as sent by the client.
        /// </summary>
        internal string _Service = null;
        /// <summary>The requested channel's parameters.</summary>
        public byte[] ParametersB { get { return _ParametersB; } }
        /// <summary>
        /// Raw parameter bytes. Parameters gives the same bytes decoded.
        /// </summary>
        internal byte[] _ParametersB = null;
        /// <summary>
        /// Converted on each read using Charset.
        /// </summary>
        public string Parameters { get { return SftpClient.ByteConverter.e(ParametersB, Charset); } }
        /// <summary>Whether or not to accept the SSH channel open request from the client.</summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
        /// <summary>
        /// Defaults to false, so the channel is refused unless a handler sets Accept.
        /// </summary>
        internal bool _Accept = false;

        //// Set the character set to use when converting from byte arrays to strings.
        internal string Charset = null;
	}
}
