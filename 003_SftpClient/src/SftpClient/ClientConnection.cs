/*
 * Adapts one accepted socket to the session base class by forwarding every error, close, data, log
 * and handshake callback to the owning ServerHost. Each call is tagged with the endpoint name
 * given at construction, so the host can tell connections apart. The session state reported
 * through OnSessionChanged decides whether renegotiation is allowed. A one-shot filter armed on
 * closing can suppress a single outgoing packet.
 */
using System;
using System.Threading.Tasks;

namespace SftpClient
{
	sealed class ClientConnection : ConnectionSettings, ICloneable, IAuthEvents
	{
		public void SetLabel2(string label)
		{
			if (Transport.Ro() != null)
				Transport.Ro().pi(label);
		}

		public string GetCurrentUser()
		{
			// Returns "*" when Transport.Ro() yields null; otherwise the result comes from the
			// ServerHandshake cast below.
			if (Transport.Ro() != null)
			{
				object converter = Transport.Ro();
				return ((ServerHandshake)converter).N();
			}
			else
			{
				return "*";
			}
		}

		private ServerHost server = null;

		internal ClientConnection(ServerHost host, System.Net.Sockets.Socket socket, object state, string endpoint) : base(null, socket, state)
		{
			server = host;
			endpointName = endpoint;
		}

		/// <summary>
		/// A nonzero value makes WriteDataAsync drop one matching packet. OnClosing sets it, and
		/// every write clears it.
		/// </summary>
		private int finishedFilter = 0;
		protected internal bool secure = false;

		public override void OnSessionChanged(bool value)
		{
			secure = value;
		}

		public override bool SupportsRenegotiation()
		{
			return secure;
		}

		public async Task SendRequestAsync(AttributeSet request)
		{
			await this.Bn(request);
		}

		protected internal string endpointName = null;

		public string GetEndpoint()
		{
			return endpointName;
		}

		private byte[] receiveBuffer = SessionBase.emptyBytes;

		public byte[] GetReceiveBuffer()
		{
			return receiveBuffer;
		}

		public void SetReceiveBuffer(byte[] buffer)
		{
			receiveBuffer = buffer;
		}

		public void SetReceiveSegment(byte[] buffer, int offset, int length)
		{
			this.SetReceiveBuffer(StringUtil.S(buffer, offset, length));
		}

		public string GetDisplayName()
		{
			return GetLocalHost();
		}

		public override void OnClosing()
		{
			// Only 16 or 0 is stored here, and any positive value arms the filter.
			finishedFilter = IsVerifyModeSet() ? 16 : 0;
		}

		public override async Task SendErrorAsync(int code, string description)
		{
			await server.RegisterConnectionAsync((object)endpointName, code, description);
		}

		public override async Task CloseAsync2()
		{
			server.LogMessageObject((object)endpointName);
		}

		public override async Task WriteDataAsync(byte[] data, bool compress)
		{
			// When armed, a packet whose first four bytes are 20, 0, 0, 12 is dropped instead of
			// sent. Data must then hold at least four bytes.
			if ((finishedFilter > 0) && (data[0] == 20) && (data[1] == 0) && (data[2] == 0) && (data[3] == 12))
			{
				finishedFilter = 0;
				return;
			}

			// The filter is cleared on both paths, so only the first write after closing is
			// examined.
			finishedFilter = 0;
			await server.SendDataAsync((object)endpointName, data, compress);
		}

		public override async Task BindAsync(int code, string description)
		{
			await server.RemoveConnectionAsync((object)endpointName, code, description);
		}

		public override void OnError(int code, string description)
		{
			server.LogEntryObject((object)endpointName, code, description);
		}

		public void SendFileRecord(string target, byte[] data, string kind, string algorithm, string method, bool[] results)
		{
			server.LogFileEvent((object)endpointName, data, kind, algorithm, method, results);
		}

		public override void ProcessHandshake(byte[] data, string kind, string algorithm, string method, bool[] results)
		{
			server.LogFileEvent((object)endpointName, data, kind, algorithm, method, results);
		}

		public void SendText(string target, string text)
		{
			server.LogSourcedMessage((object)endpointName, text);
		}

		public override void SendMessage(string message)
		{
			server.LogSourcedMessage((object)endpointName, message);
		}

		public void SendExtendedCommand(string target, string command, string arguments, int[] codes, string[] names, string[] values, string[] extras)
		{
			server.LogDetailedEvent((object)endpointName, command, arguments, codes, names, values, extras);
		}

		public object Clone()
		{
			throw new SshException(702, "Clone is not supported by Connection.");
		}
	}
}
