/*
 * Accepts incoming sockets for a listener base class, admits or refuses each one against a
 * connection limit and allow/block lists, and wraps each admitted socket in a connection object
 * stored in Connections under a generated string ID. Server-wide settings are copied into each new
 * connection before a dedicated thread runs its startup. Most public operations look the
 * connection up by ID through GetConnection and forward a single call to it. ProcessRecordAsync
 * reads or writes named settings and hands unknown keys to the base class. Shutdown stops
 * listening, closes each connection and waits until the dictionary is empty.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SftpClient
{
	internal class ServerHost : TcpListenerBase
	{
		/// <summary>
		/// Upper bound checked against Connections.Count by HasFreeSlot and AdmitSocketAsync; with
		/// 100000, a new socket is refused once 100000 connections are live.
		/// </summary>
		protected internal int MaxConnections = 100000;
		/// <summary>
		/// Re-entry guard for CloseAllConnectionsAsync; a call made while one is already running
		/// returns at once without waiting for it.
		/// </summary>
		private bool closingAll = false;
		/// <summary>
		/// Set by OnSessionChanged, reported by SupportsRenegotiation, and passed to each new
		/// connection.
		/// </summary>
		protected internal bool Enabled = false;
		/// <summary>
		/// Non-null only when the server object implements IAuthEvents; otherwise
		/// LogSourcedMessage, LogFileEvent and LogDetailedEvent do nothing.
		/// </summary>
		protected internal IAuthEvents LogSink = null;
		/// <summary>
		/// Handed to every connection as its authenticator in CreateConnection; ResetDefaults
		/// replaces it, so connections created before and after a reset hold different instances.
		/// </summary>
		protected internal CertificateCache Options = new CertificateCache();
		/// <summary>
		/// Read and written through the "PreferredDHGroupBits" key and copied into each
		/// connection's MaxFrameSize.
		/// </summary>
		private int preferredDhGroupBits = 2048;
		/// <summary>
		/// Values are ConnectionSettings stored as object, keyed by the ID built in
		/// AdmitSocketAsync.
		/// </summary>
		public ConcurrentDictionary<object, object> Connections = new ConcurrentDictionary<object, object>();
		/// <summary>
		/// Receives IDs from RegisterConnectionAsync when retries is 0; CloseAllConnectionsAsync
		/// waits for its count to reach the dictionary count.
		/// </summary>
		public ConcurrentBag<Object> ConnectionQueue = new ConcurrentBag<Object>();
		private byte[] receiveBuffer = SessionBase.emptyBytes;
		private bool verifyPeer = false;
		/// <summary>
		/// Returned by IsBindExclusively, which AdmitSocketAsync passes to each connection's
		/// SetTimeoutOverride.
		/// </summary>
		private int keepAliveInterval = 0;
		private int defaultConnectionTimeout = 0;
		private int maxLineLength = 2048;
		private int defaultIdleTimeout = 0;
		/// <summary>
		/// "*", empty or null admits any address; otherwise a comma-separated list checked by
		/// IsClientAllowed.
		/// </summary>
		private string allowedClients = "*";
		/// <summary>
		/// Empty blocks nothing; read and written only under syncObject.
		/// </summary>
		private string blockedClients = "";
		/// <summary>
		/// Null unless the server object implements IEventExt, in which case the trace and log
		/// methods forward to it.
		/// </summary>
		private IEventExt extendedEvents = null;

		/// <summary>
		/// Both handler interfaces are taken from the server object. With IAuthEvents, wildcards
		/// are turned off and verify mode 3 is requested; an SshException from SetVerifyMode is
		/// swallowed so construction still completes.
		/// </summary>
		public ServerHost(object Server, object Config) : base(Server, Config)
		{
			if(Server is IEventExt)
				extendedEvents = (IEventExt)Server;

			ResetDefaults();

			if (Server is IAuthEvents) { 
				LogSink = (IAuthEvents) Server;
				SetAllowWildcards(false);
				try {
					this.SetVerifyMode(3);
				}
				catch (SshException) { }
			}
		}

		
		public override async Task ConnectAsync2()
		{
			// Connections and ConnectionQueue are replaced by empty collections, so entries they
			// held are no longer reachable through this host.
			ResetDefaults();
		}

		/// <summary>
		/// Also resets state held by the base class: resumption off, security flags 3072 and
		/// timeout override 0. BZ and dF are called with 65536 and 16384 only when PlatformInfo.D()
		/// is at least 6.
		/// </summary>
		private void ResetDefaults()
		{
			this.MaxConnections = 100000;
			closingAll = false;
			Enabled = false;
			Options = new CertificateCache();
			SetAllowResumption(false);
			SetSecurityFlags(3072);
			preferredDhGroupBits = 2048;
			Connections = new ConcurrentDictionary<object, object>();
			ConnectionQueue = new ConcurrentBag<Object>();
			receiveBuffer = SessionBase.emptyBytes;
			verifyPeer = false;
			keepAliveInterval = 0;
			defaultConnectionTimeout = 0;
			this.maxLineLength = 2048;
			SetTimeoutOverride(0);
			if (PlatformInfo.D() >= 6) {
				BZ(65536);
				dF(16384);
			}
			allowDefaultHost = false;
			useFallbackAddress = true;
		}

		public override void Dispose2(bool p)
		{
			// When disposing and not yet disposed, the CloseAllConnectionsAsync task goes to
			// TaskHelper.W before base disposal runs.
			if (p && !isDisposed)
				TaskHelper.W(this.CloseAllConnectionsAsync());

			base.Dispose2(p);
		}

		/// <summary>
		/// This and the per-ID methods below resolve the ID through GetConnection, which throws
		/// SshException 126 for an unknown ID, and await one call on the result.
		/// </summary>
		public virtual async Task SendToConnectionAsync(Object connectionId, string text)
		{
			await this.GetConnection(connectionId).Bc(text);
		}

		public async Task SendMessageAsync(Object connectionId, AttributeSet payload)
		{
			await this.GetConnection(connectionId).BY(payload);
		}

		public async Task SendBytesAsync(Object connectionId, byte[] bytes)
		{
			await this.GetConnection(connectionId).BR(bytes);
		}

		public async Task ReceiveBytesAsync(Object connectionId, byte[] bytes)
		{
			await this.GetConnection(connectionId).SendAsync(bytes);
		}

		public async Task SendChunkAsync(Object connectionId, byte[] bytes, int offset, int count)
		{
			await this.GetConnection(connectionId).WriteBufferAsync(bytes, offset, count);
		}

		public virtual async Task SendTextAsync(Object connectionId, string text)
		{
			// Text is encoded with the current charset via StringUtil.Af before going through
			// ReceiveBytesAsync.
			await this.ReceiveBytesAsync(connectionId, StringUtil.Af(text, GetCharset()));
		}

		public async Task ExecuteAsync(Object connectionId, AttributeSet payload)
		{
			await this.GetConnection(connectionId).Bn(payload);
		}

		public async Task WriteLineAsync(Object connectionId, string text)
		{
			// CRLF is appended before encoding, so "QUIT" is sent as the encoded form of
			// "QUIT\r\n".
			await this.GetConnection(connectionId).BR(((SessionBase)this).settings.e(text + "\r\n"));
		}

		public async Task SendRequestAsync(Object connectionId, AttributeSet payload)
		{
			await this.GetConnection(connectionId).Bn(payload);
		}

		public async Task SendIntAsync(Object connectionId, int value)
		{
			await this.GetConnection(connectionId).Bl(value);
		}

		public async Task DisconnectAsync(Object connectionId)
		{
			await this.GetConnection(connectionId).ConnectAsync();
		}

		public async Task ReleaseConnectionAsync(Object connectionId)
		{
			await this.GetConnection(connectionId).DisconnectAsync2();
		}

		public virtual async Task ShutdownConnectionAsync(Object connectionId)
		{
			await this.GetConnection(connectionId).SetSecureAsync(false);
		}

		public async Task ConnectAsync(string address)
		{
			// The address string itself is the dictionary key, so it must equal an existing
			// connection ID.
			await this.GetConnection((object)address).Tc();
		}

		public async Task StopAsync()
		{
			await this.CloseAllConnectionsAsync();
		}

		public async Task StartAsync()
		{
			await this.StartListeningAsync(true);
		}

		public async Task StopListeningAsync()
		{
			await this.StartListeningAsync(false);
		}

		/// <summary>
		/// Order: stop listening, wait for the queue to catch up, close each connection, wait for
		/// the dictionary to empty, then pass the queue to CollectionHelper.v. The finally clears
		/// closingAll even when a step throws, so a later call can run again.
		/// </summary>
		public virtual async Task CloseAllConnectionsAsync()
		{
			if (!closingAll)
			{
				closingAll = true;

				try
				{
					// An SshException from stopping the listener is ignored so the connections are
					// still closed.
					await this.StartListeningAsync(false);
				}
				catch (SshException) {}

				try
				{
					// Each pass awaits a() on the CommandSource view; progress depends on
					// connections calling RegisterConnectionAsync with retries 0.
					while (ConnectionQueue.Count < Utilities.SyncCount(Connections))
					{
						await ((CommandSource)this).a();
					}
					ConcurrentDictionary<object,object>dict = this.Connections;
					// Each key is looked up again and skipped when absent, since connections can
					// be removed while earlier closes are awaited.
					IEnumerator keys = Utilities.GetSnapshotEnumerator(dict);
					while (keys.MoveNext())
					{
						object tryConn = keys.Current;
						object connection = null;
						Connections.TryGetValue(tryConn, out connection);
						if (connection != null)
						{
							await (connection as ConnectionSettings).DoConnectAsync(false, false);
						}
					}

					// Entries leave the dictionary through RegisterConnectionAsync with a nonzero
					// retries value or through RemoveConnectionAsync, so this loop waits on those
					// calls.
					while (Utilities.SyncCount(Connections) > 0)
					{
						await ((CommandSource)this).a();
					}
				
					CollectionHelper.v<object>(this.ConnectionQueue);
				}
				finally { closingAll = false; }
			}
		}

		public async Task TerminateConnectionAsync(Object connectionId)
		{
			ConnectionSettings conn = this.GetConnection(connectionId);
			// The connection's own Xo() result is the argument to its FlushBufferAsync.
			await conn.FlushBufferAsync(conn.Xo());
		}

		public async Task DropConnectionAsync(Object connectionId)
		{
			await this.GetConnection(connectionId).FlushAsync2();
		}

		public override void OnSessionChanged(bool value)
		{
			Enabled = value;
		}
		
		public override bool SupportsRenegotiation()
		{
			return Enabled;
		}

		protected internal override async Task<string> ProcessRecordAsync(ConfigurationRequest serverConfig)
		{
			if (serverConfig.W("MaxConnections"))
			{
				if (serverConfig.U())
					return this.GetMaxConnections().ToString() ?? "";
				else
					this.SetMaxConnections(serverConfig.V());
			}
			else if (serverConfig.W("MaxLineLength") || serverConfig.W("DefaultMaxLineLength"))
			{
				if (serverConfig.U())
					return this.GetMaxLineLength().ToString() ?? "";
				else
					this.SetMaxLineLength(serverConfig.V());
			}
			else if (serverConfig.W("PreferredDHGroupBits"))
			{
				if (serverConfig.U())
					return this.preferredDhGroupBits.ToString() ?? "";
				else
					this.preferredDhGroupBits = serverConfig.V();
			}
			else if (serverConfig.W("SSLProvider"))
			{
				if (serverConfig.U())
					return this.GetProviderOrInternal() ?? "";
				else
					this.SetProviderOrInternal(serverConfig.P());
			}
			else if (serverConfig.W("SSLCipherStrength"))
			{
				if (serverConfig.U())
					return this.GetSessionLifetime().ToString() ?? "";
				else
					this.SetSessionLifetime(serverConfig.V());
			}
			else if (serverConfig.W("SSLEnabledProtocols"))
			{
				if (serverConfig.U())
					return this.GetSecurityFlags().ToString() ?? "";
				else
					this.SetSecurityFlags(serverConfig.V());
			}
			else if (serverConfig.W("SSLEnabledCipherSuites") || serverConfig.W("DefaultSSLEnabledCipherSuites"))
			{
				// A non-empty e() names one ClientConnection by ID (unknown IDs throw 126); an
				// empty one reads or sets the server-wide host filter that AdmitSocketAsync copies
				// into new connections.
				if (!StringUtil.yi(serverConfig.e()))
				{
					ClientConnection conn = (ClientConnection)this.GetConnection(serverConfig.e());
					if (serverConfig.U())
						return conn.GetCurrentUser();
					else
						conn.SetLabel2(serverConfig.P());
				}
				else
				{
					if (serverConfig.U())
						return this.GetHostFilter();
					else
						this.SetHostFilter(serverConfig.I());
				}
			}
			else if (serverConfig.W("SSLSecurityFlags"))
			{
				if (serverConfig.U())
					return this.GetMode().ToString() ?? "";
				else
					this.SetMode(serverConfig.V());
			}
			else if (serverConfig.W("SSLClientMode"))
			{
				if (serverConfig.U())
					return this.GetAllowWildcards().ToString() ?? "";
				else
					this.SetAllowWildcards(serverConfig.D());
			}
			else if (serverConfig.W("KeepAlive"))
			{
				if (serverConfig.U())
					return this.Bj().ToString() ?? "";
				else
					this.Bx(serverConfig.D());
			}
			else if (serverConfig.W("Linger"))
			{
				if (serverConfig.U())
					return this.Bu().ToString() ?? "";
				else
					this.BK(serverConfig.D());
			}
			else if (serverConfig.W("DefaultConnectionTimeout"))
			{
				if (serverConfig.U())
					return this.GetDefaultConnectionTimeout().ToString() ?? "";
				else
					this.SetDefaultConnectionTimeout(serverConfig.V());
			}
			else if (serverConfig.W("AllowedClients"))
			{
				if (serverConfig.U())
					return this.GetAllowedClients();
				else
					this.SetAllowedClients(serverConfig.P());
			}
			else if (serverConfig.W("BlockedClients"))
			{
				if (serverConfig.U())
					return this.GetBlockedClients();
				else
					this.SetBlockedClients(serverConfig.P());
			}
			else if (serverConfig.W("DefaultIdleTimeout"))
			{
				if (serverConfig.U())
					return this.GetDefaultIdleTimeout().ToString() ?? "";
				else
					this.SetDefaultIdleTimeout(serverConfig.V());
			}
			else if (serverConfig.W("IdleTimeout"))
			{
				// Per-connection only; with an empty e() both reads and writes return "" and
				// change nothing.
				if (!StringUtil.yi(serverConfig.e()))
				{
					ConnectionSettings connection = this.GetConnection(serverConfig.e());
					if (serverConfig.U())
						return connection.XX().ToString() ?? "";
					else
						connection.dd(serverConfig.V());
				}
			}
			else if ((serverConfig.W("SSLNegotiatedVersion") || serverConfig.W("SSLNegotiatedCipherEncAlg")
			    || serverConfig.W("SSLNegotiatedCipher") || serverConfig.W("SSLNegotiatedCipherSuite")
			    || serverConfig.W("SSLNegotiatedKeySize") || serverConfig.W("SSLNegotiatedKeyExchange")
				|| serverConfig.W("SSLNegotiatedKeyExchangeSize")) && serverConfig.U())
			{
				// These keys match only on a read, so a write of one falls to the final else and
				// reaches the base class. With an ID the request from k() is answered by that
				// connection; without one the result is "".
				if (!StringUtil.yi(serverConfig.e()))
				{
					ConnectionSettings connection = this.GetConnection(serverConfig.e());
					var result = await connection.ProcessRecordAsync(serverConfig.k());
					return result;
				}
			}
			else {
				var result = await base.ProcessRecordAsync(serverConfig);
				return result;
			}
			return "";
		}

		public byte[] GetReceiveBuffer()
		{
			return receiveBuffer;
		}

		public void SetReceiveBuffer(byte[] value)
		{
			receiveBuffer = value;
		}

		public bool GetVerifyPeer()
		{
			return verifyPeer;
		}

		public void SetVerifyPeer(bool value)
		{
			verifyPeer = value;
		}

		public string GetAllowedClients()
		{
			return allowedClients;
		}

		public void SetAllowedClients(string value)
		{
			allowedClients = value;
		}

		public string GetBlockedClients()
		{
			// blockedClients and MaxConnections are accessed under syncObject, while
			// allowedClients and the other settings are not.
			lock (syncObject) { return blockedClients; }
		}

		public void SetBlockedClients(string value)
		{
			lock (syncObject) { blockedClients = value; }
		}

		public int IsBindExclusively()
		{
			return keepAliveInterval;
		}

		public virtual void SetKeepAliveInterval(int value)
		{
			keepAliveInterval = value;
			// Transport.Wf receives true for any positive interval, so 0 or a negative value
			// passes false.
			Transport.Wf(value > 0);
		}

		public int GetDefaultConnectionTimeout()
		{
			return defaultConnectionTimeout;
		}

		public void SetDefaultConnectionTimeout(int value)
		{
			defaultConnectionTimeout = value;
		}

		public virtual int GetDefaultIdleTimeout()
		{
			return defaultIdleTimeout;
		}

		public virtual void SetDefaultIdleTimeout(int value)
		{
			defaultIdleTimeout = value;
		}

		public int GetMaxLineLength()
		{
			return this.maxLineLength;
		}

		public void SetMaxLineLength(int value)
		{
			this.maxLineLength = value;
		}

		protected internal override bool HasFreeSlot()
		{
			// Same limit test as the first step of AdmitSocketAsync, read without taking
			// syncObject.
			return Connections.Count < this.MaxConnections;
		}

		public override async Task StartListeningAsync(bool secure)
		{
			// Checks run only when starting with verify mode set; stopping (false) goes straight
			// to the base. Missing certificate gives error 282, and the cipher settings are
			// validated last.
			if (secure && IsVerifyModeSet())
			{
				if (GetSslCertificate() == null)
				{
					string message = "A valid certificate is required before the server can be activated.";
					throw new SshException(282, message);
				}
				// Both bits of mask 12288 must be set; flags 4096 alone give 4096, not 12288, so
				// the version check is skipped.
				if (SslProvider == 1 && (GetSecurityFlags() & 12288) == 12288)
				{
					if (!IsTls13Available())
						throw new SshException(202, "TLS1.3 is not supported on the current version of Windows.");
				}
				ConnectionSettings.ValidateCipherSuites(RequiresSecureFallback(), GetHostFilter());
			}
			await base.StartListeningAsync(secure);
		}

		protected internal override async Task<bool> AdmitSocketAsync(Socket socket)
		{
			// The decision sits in a one-element array so the TraceEvent handler can change it;
			// the value checked and returned afterwards is the possibly modified one.
			bool[] acceptParams = new bool[] { Connections.Count < this.MaxConnections };
			// The address must be under the limit, not blocked, and allowed; blocking is tested
			// first.
			acceptParams[0] = acceptParams[0] && !IsClientBlocked(Utilities.GetRemoteAddress(socket)) && IsClientAllowed(Utilities.GetRemoteAddress(socket));
			TraceEvent(Utilities.GetRemoteAddress(socket), Utilities.GetRemotePort(socket), acceptParams);

			if (acceptParams[0])
			{
				ConnectionStarter starter = new ConnectionStarter();
				starter.Server = this;
				// Socket hash code followed by the clock value as decimal text; hash 123 and clock
				// 456 give "123456".
				string connID = socket.GetHashCode().ToString() + ClockSource.y().ToString();
				starter.Connection = CreateConnection(socket, connID);
				ConnectionSettings conn = starter.Connection;
				// Server-wide settings are copied in here, before the connection is stored and its
				// thread starts, so startup sees them already set.
				conn.SetCheckPeer(false);
				conn.SetTimeoutOverride(IsBindExclusively());
				conn.SetStep(GetDefaultConnectionTimeout());
				conn.SetSessionData(GetReceiveBuffer());
				conn.SetPaused(GetVerifyPeer());
				conn.SetTimeout(GetMaxLineLength());
				conn.BK(Bu());
				conn.Bu(Bw());
				conn.Bw(BZ());
				conn.Bx(Bj());
				conn.dF(IsCompressionAllowed());
				conn.BZ(GetChannelWindowSize());
				conn.SetReusable(GetReusable());
				conn.dO(dp());
				conn.SetCharsetMode(GetCharsetMode());
				conn.SetCharsetOption(GetCharset());
				conn.k(((CommandSource)this).Q());
				conn.S(g());
				conn.Bj(dF());
				conn.SetTransportBlocking(IsTransportReady());
				conn.SetFlags(((SessionBase)this).flags);
				conn.SetProviderName(GetProviderName());
				conn.SetSessionLifetime(GetSessionLifetime());
				conn.SetHostFilter(GetHostFilter());
				conn.SetSecurityFlags(GetSecurityFlags());
				conn.SetEcdheGroups(GetEcdheGroups());
				conn.SetKeyShareGroups(GetKeyShareGroups());
				conn.SetPreferredGroups(GetPreferredGroups());
				conn.SetSignatureSchemes(GetSignatureSchemes());
				conn.SetMode(GetMode());
				conn.SetSniEnabled(IsSniEnabled());
				conn.SetVerifyMode(GetVerifyMode());
				conn.SetProviderName(GetProviderName());
				conn.SetAllowWildcards(false);
				conn.SetSslCertificate(GetSslCertificate());
				conn.SetAlpnList(GetAlpnList());
				conn.SetServerName(GetServerName());
				conn.OnSessionChanged(SupportsRenegotiation());
				conn.CopyProtocolFlags(this);
				conn.SetAllowResumption(GetAllowResumption());
				conn.MaxFrameSize = preferredDhGroupBits;
				conn.dd(GetDefaultIdleTimeout());
				conn.SetRequireSni(GetRequireSni());
				conn.SetIgnoreCertErrors(GetIgnoreCertErrors());
				conn.SetUseSessionTickets(GetUseSessionTickets());
				conn.SetServerCommonName(GetServerCommonName());
				conn.SetCertStore(GetCertStore());
				conn.SetSslProvider(GetSslProvider());

				// Stored before the thread starts so GetConnection resolves the ID as soon as
				// startup code uses it.
				Utilities.SetConcurrent<object, object>(Connections, (object)connID, (object)conn);

				new Thread(new ThreadStart(starter.Run)).Start();
			}

			return acceptParams[0];
		}

		/// <summary>
		/// Culture names from g() and Q() are applied to the current thread; any failure, such as
		/// an unknown name, is ignored and startup continues with DoConnectAsync(true, false).
		/// </summary>
		protected internal virtual async Task InitializeConnectionAsync(object connectionObject)
		{
			try
			{
				if (!StringUtil.yi(g()))
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(g());
				if (!StringUtil.yi(((CommandSource)this).Q()))
					Thread.CurrentThread.CurrentCulture = new CultureInfo(((CommandSource)this).Q());
			}
			catch { }

			ClientConnection conn = (ClientConnection)connectionObject;
			await conn.DoConnectAsync(true, false);
		}

		/// <summary>
		/// The default builds a ClientConnection sharing syncObject and using Options as its
		/// authenticator; InitializeConnectionAsync and ProcessRecordAsync cast connections to
		/// ClientConnection.
		/// </summary>
		protected internal virtual ConnectionSettings CreateConnection(Socket socket, string connId)
		{
			ClientConnection conn = new ClientConnection(this, socket, syncObject, connId);
			conn.SetAuthenticator(Options);
			return conn;
		}

		public void SetMaxConnections(int v)
		{
			lock (syncObject) { this.MaxConnections = v; }
		}

		public int GetMaxConnections()
		{
			lock (syncObject) { return this.MaxConnections; }
		}

		public ConcurrentDictionary<object, object> GetConnections() {
			return Connections;
		}

		/// <summary>
		/// The lookup runs under syncObject; a missing ID throws SshException 126 instead of
		/// returning null.
		/// </summary>
		protected internal ConnectionSettings GetConnection(Object index)
		{
			Object connection = null;
			lock (syncObject)
			{
				connection = Utilities.GetConcurrent<object, object>(Connections, index);
			}
			if (connection == null)
			{
				throw new SshException(126, "Invalid connectionID.");
			}
			return (ConnectionSettings)connection;
		}

		public Boolean IsHostName(string host)
		{
			if (host.Contains(":")) return false;

			for (int i = 0; i < host.Length; i++)
			{
				if ((host[i] >= 'a' && host[i] <= 'z') || (host[i] >= 'A' && host[i] <= 'Z') || host[i] == '-')
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each trimmed token is matched against the address with PathMatcher.y; a token that looks
		/// like a host name is also resolved, and the address is compared with each result. Empty,
		/// null or "*" admits all.
		/// </summary>
		public Boolean IsClientAllowed(string client)
		{
			if (allowedClients == null || allowedClients.Equals("*") || allowedClients.Trim().Equals(""))
				return true;

			string[] tokens = StringUtil.N(allowedClients, ",");
			for (int i = 0; i < tokens.Length; i++)
			{
				string tok = tokens[i].Trim();
				if (PathMatcher.y(client, tok))
					return true;

				if (IsHostName(tok))
				{
					string[] ary = Utilities.ResolveAllAddresses(tok);
					for (int i2 = 0; i2 < ary.Length; i2++)
					{
						if (ary[i2].ToString().Equals(client))
							return true;
					}
				}
			}

			return false;
		}

		public Boolean IsClientBlocked(string client)
		{
			// The list is read once under the lock; matching then works as in IsClientAllowed, and
			// an empty list blocks nothing.
			var blocked = GetBlockedClients();
			if (StringUtil.yi(blocked))
				return false;

			string[] tokens = StringUtil.N(blocked, ",");
			for (int i = 0; i < tokens.Length; i++)
			{
				string tok = tokens[i].Trim();
				if (PathMatcher.y(client, tok))
					return true;

				if (IsHostName(tok))
				{
					string[] ary = Utilities.ResolveAllAddresses(tok);
					for (int i2 = 0; i2 < ary.Length; i2++)
					{
						if (ary[i2].ToString().Equals(client))
							return true;
					}
				}
			}

			return false;
		}

		protected internal virtual void TraceEvent(string host, int port, bool[] accept)
		{
			// The handler receives the same array AdmitSocketAsync reads afterwards, so it can
			// veto or admit the socket.
			if (extendedEvents != null)
			{
				extendedEvents.V(host, port, accept);
			}
		}

		public async Task RegisterConnectionAsync(Object connectionId, int retries, string text)
		{
			// Unknown IDs are ignored. retries 0 queues the ID; any other value removes the
			// connection after the event is logged. The ID is cast to string, so a non-string key
			// throws InvalidCastException.
			if (!Connections.ContainsKey(connectionId))
				return;

			if (retries == 0)
			{
				lock (syncObject)
				{
					ConnectionQueue.Add(connectionId);
				}
			}

			await this.LogAsync((string)connectionId, retries, text);

			if (retries != 0 && Connections.ContainsKey(connectionId))
			{
				object removed;
				Connections.TryRemove(connectionId, out removed);
			}
		}

		protected internal virtual async Task LogAsync(string name, int level, string message)
		{
			if (extendedEvents != null)
			{
				extendedEvents.a(name, level, message);
			}
		}

		public async Task SendDataAsync(Object connectionId, byte[] bytes, bool flag)
		{ await this.TraceRawAsync((string)connectionId, bytes, flag); }

		protected internal virtual async Task TraceRawAsync(string name, byte[] bytes, Boolean flag)
		{
			if (extendedEvents != null)
			{ 	
				extendedEvents.B(name, bytes, flag);
			}
		}

		public async Task RemoveConnectionAsync(Object connectionId, int retries, string text)
		{
			if (!Connections.ContainsKey(connectionId))
				return;

			// After logging, the ID leaves Connections and one item is taken from ConnectionQueue
			// under the lock; ConcurrentBag.TryTake returns any item, not necessarily this ID, so
			// the queue shrinks by one along with the dictionary.
			await this.TraceLineAsync((string)connectionId, retries, text);

			lock (syncObject)
			{
				object removed;
				Connections.TryRemove(connectionId, out removed);
				ConnectionQueue.TryTake(out connectionId);
			}
		}

		protected internal virtual async Task TraceLineAsync(string name, int level, string message)
		{
			if (extendedEvents != null)
			{	
				extendedEvents.i(name, level, message);
			}
		}

		public void LogMessageObject(object message)
		{
			LogMessage((string) message);
		}

		public virtual void LogMessage(string message) {
			if (extendedEvents != null) {
				extendedEvents.q(message);
			}
		}

		public void LogEntryObject(Object name, int level, string text)
		{ this.LogEntry((string) name, level, text); }

		protected internal virtual void LogEntry(string name, int level, string text) {
			if (extendedEvents != null) {
				// The text is prefixed with the name; name "7" and text "closed" give "7: closed".
				extendedEvents.s(name, level, name + ": " + text);
			}
		}

		public override void OnError(int code, string text) {
			// Server-level errors are logged under the name "0".
			this.LogEntry("0", code, text);
		}

		public virtual void LogSourcedMessage(Object Sender, string HostKey)
		{
			if (LogSink != null)
			{
				// The sender is cast to string, so it must be a string connection ID.
				LogSink.SendText((string)Sender, HostKey);
			}
		}

		public virtual void LogFileEvent(Object sender, byte[] data, string arg2, string arg3, string arg4, Boolean[] accept)
		{
			if (LogSink != null)
			{
				LogSink.SendFileRecord((string)sender, data, arg2, arg3, arg4, accept);
			}
		}

		public virtual void LogDetailedEvent(Object sender, string user, string authMethods, Int32[] authAttempts, string[] partialMethod, string[] allowedMethods, string[] accept)
		{
			if (LogSink != null)
			{
				LogSink.SendExtendedCommand((string)sender, user, authMethods, authAttempts, partialMethod, allowedMethods, accept);
			}
		}
		 
		internal override async Task ProcessAsync(int TimeOut)
		{
			// After base processing, each connection still present with a positive XX() gets
			// ProcessAsync with the same timeout, one after another.
			await base.ProcessAsync(TimeOut);
			ConcurrentDictionary<object, object> connections = Connections;
			IEnumerator keys = Utilities.GetSnapshotEnumerator(connections);
			while (keys.MoveNext())
			{
				Object c = keys.Current;
				ConnectionSettings conn = (ConnectionSettings)Utilities.GetConcurrent<object, object>(connections, c);
				if ((conn != null) && (conn.XX() > 0))
					await conn.ProcessAsync(TimeOut);
			}
		}

		/// <summary>
		/// Carries the host and connection onto the new thread. Run marks the thread as background
		/// so it does not keep the process alive, and as async void it returns no task, so
		/// exceptions from startup reach no caller.
		/// </summary>
		private sealed class ConnectionStarter
		{
			public ConnectionSettings Connection;
			public ServerHost Server;

			internal async void Run()
			{
				Thread.CurrentThread.IsBackground = true;
				await Server.InitializeConnectionAsync(Connection);
			}
		}
	}
}
