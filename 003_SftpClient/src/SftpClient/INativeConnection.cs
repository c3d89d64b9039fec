namespace SftpClient
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	/// <summary>
	/// One accepted connection of a ConnectionListener: it forwards each event to the listener,
	/// tagged with its ConnectionId.
	/// </summary>
	internal sealed class INativeConnection : ClientConnection2, System.ICloneable, IAttributeEvents
	{
		private ConnectionListener	listener = null;
		private int	skipState = 0;
		protected internal bool accepting = false;
		
		protected internal string ConnectionId = null;
		/// <summary>
		/// Starts as the shared empty array rather than null.
		/// </summary>
		private byte[] userData = ICharsetProvider.izg;

		internal INativeConnection(ConnectionListener owner, System.Net.Sockets.Socket socket, object state, string id) : base(null, socket, state)
		{
			listener = owner;
			ConnectionId = id;
		}

		public void SetCipherSpec(string spec)
		{
			if (base.m.hV() != null) base.m.hV().SetCipherSpec(spec);
		}

		public string GetCipherSpec()
		{
			if (base.m.hV() != null)
				return ((TlsConnection)base.m.hV()).GetCipherSpec();
			// Without a TLS layer it answers "*".
			return "*";
		}

		public override void SetAcceptingCore(bool value)
		{
			accepting = value;
		}

		public override bool IsAcceptingCore()
		{
			return accepting;
		}
		
		public void SendStream(TransferStream stream)
		{
			SendStreamContents(stream);
		}
	
		public string GetConnectionId()
		{
			return ConnectionId;
		}

		public byte[] GetUserData()
		{
			return userData;
		}

		public void SetUserData(byte[] data)
		{
			userData = data;
		}

		public void SetUserData(byte[] data, int offset, int length)
		{
			SetUserData(StringHelper.TR(data, offset, length));
		}

		public string GetReceivedText()
		{
			return GetLocalHostName();
		}

		public override void OnSslStartModeChanged()
		{
			// Only zero versus non-zero matters: while non-zero, RaiseDataIn checks the next
			// packet.
			this.skipState = UsesSsl() ? 16 : 0;
		}

		public override void RaiseConnected(int code, string description)
		{
			listener.HandleConnected(ConnectionId, code, description);
		}

		public override void RaiseReadyToSend()
		{
			listener.HandleReadyToSend(ConnectionId);
		}

		public override void RaiseDataIn(byte[] data, bool isEnd)
		{
			// When armed, a packet opening with these four bytes is swallowed. Either way the
			// check applies to one packet only.
			if (this.skipState > 0 && data[0] == 0x14 && data[1] == 0x00 && data[2] == 0x00 && data[3] == 0x0c)
			{
				this.skipState = 0;
			}
			else
			{
				this.skipState = 0;
				listener.HandleDataIn(ConnectionId, data, isEnd);
			}
		}
		
		public override void RaiseDisconnected(int code, string description)
		{
			listener.HandleClosed(ConnectionId, code, description);
		}

		public override void RaiseError(int code, string description)
		{
			listener.HandleMessage(ConnectionId, code, description);
		}

		public override void RaiseSslServerAuthentication(byte[] data, string first, string second, string third, bool[] flags)
		{
			listener.ForwardDataEvent(ConnectionId, data, first, second, third, flags);
		}
		
		public override void RaiseSslStatus(string text)
		{
			listener.ForwardEvent(ConnectionId, text);
		}

		/// <summary>
		/// Here and in the two methods below, the id argument is ignored and this connection's
		/// ConnectionId is sent.
		/// </summary>
		public void SendFileRecord(string id, byte[] data, string first, string second, string third, bool[] flags)
		{
			listener.ForwardDataEvent(ConnectionId, data, first, second, third, flags);
		}

		public void SendText(string id, string text)
		{
			listener.ForwardEvent(ConnectionId, text);
		}

		public void SendExtendedCommand(string id, string first, string second, int[] numbers, string[] names, string[] values, string[] extras)
		{
			listener.ForwardRequestEvent(ConnectionId, first, second, numbers, names, values, extras);
		}
		
		public object Clone()
		{
			// Declared for ICloneable, but it always throws error 702.
			throw new EngineException(702, "Clone is not supported by Connection.");
		}
	}
}
