/*
 * Runs a TLS session over an IAsyncBuffer transport through the Windows security-package calls
 * wrapped by SSLSockFilter, CertLib and WinSSL, in either client or server role. Inbound bytes
 * enter through WriteAsync into receiveBuffer, and ProcessReceivedAsync then drives either the
 * handshake (StartHandshake and ContinueHandshakeAsync) or record decryption (DecryptRecord)
 * before handing plaintext on through transport.G. Outbound data goes through SendDataAsync, which
 * encrypts it in chunks of at most maxMessageSize once the session is open. receiveBuffer is
 * shared by both phases: decryptedCount marks the plaintext at its front and bufferedCount marks
 * the end of all held bytes. Setters must run before ConnectAsync, and the log sink must be set
 * first, because many paths call logSink without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.Sys.Internal.Public;

namespace SftpClient
{
	internal sealed class SecureChannel : CommandSource, IAsyncStreamOps
	{
		/// <summary>
		/// Set once by the static constructor to true only when the OS version is 5.1; it enables
		/// the extra close detection in DecryptRecord.
		/// </summary>
		public static bool IsXpSystem;

		/// <summary>
		/// Gates whether StartHandshake may send the ALPN extension; it stays false if the version
		/// query throws.
		/// </summary>
		public static bool SupportsAlpn;

		/// <summary>
		/// True from handshake completion until the peer signals close; while true, readable data
		/// is counted by decryptedCount rather than bufferedCount.
		/// </summary>
		private bool isSecure = false;

		/// <summary>
		/// True from handshake completion until SendCloseNotify runs; SendDataAsync encrypts only
		/// while it is set, and sends raw bytes otherwise.
		/// </summary>
		private bool sessionOpen = false;

		/// <summary>
		/// Set when the peer ends the session; once the buffer drains, transport.pF(true) is
		/// called.
		/// </summary>
		private bool remoteClosed = false;

		/// <summary>
		/// While true, incoming bytes are fed to ContinueHandshakeAsync and SendDataAsync refuses
		/// to send.
		/// </summary>
		private bool inHandshake = false;

		private bool isClient = true;

		/// <summary>
		/// Set by DecryptRecord when the peer asks to renegotiate; ProcessReceivedAsync consumes it
		/// by re-entering the handshake.
		/// </summary>
		private bool renegotiateRequested = false;

		/// <summary>
		/// When set and the stored credentials still match the current settings, ConnectAsync keeps
		/// them instead of acquiring new ones.
		/// </summary>
		private bool resumeSession = false;

		private bool verifyPeer = true;

		private bool noKeyExchange = false;

		private bool includeChainInfo = false;

		private bool allowRenegotiation = true;

		private VerificationOptions verificationOptions = new VerificationOptions();

		private int exchangeStrength = 0;

		/// <summary>
		/// Protocol bit mask passed to AcquireCredentials and Matches, and described in the log by
		/// DescribeProtocols; it is set through SetCertStoreFlags.
		/// </summary>
		private int enabledProtocols = 0;

		/// <summary>
		/// Passed to chain-policy verification; ContinueHandshakeAsync sets its high bit only for
		/// the length of one retry.
		/// </summary>
		private int policyFlags = 0;

		/// <summary>
		/// Number of decrypted plaintext bytes at the start of receiveBuffer; it never exceeds
		/// bufferedCount.
		/// </summary>
		private int decryptedCount = 0;

		/// <summary>
		/// Total bytes held in receiveBuffer: plaintext first, then any data not yet processed.
		/// </summary>
		private int bufferedCount = 0;

		/// <summary>
		/// headerSize, maxMessageSize and trailerSize come from InitStreamSizes and set the layout
		/// of sendBuffer for each encrypted record.
		/// </summary>
		private int headerSize = 0;

		private int maxMessageSize = 0;

		private int trailerSize = 0;

		private int chainFlags = 0;

		private string targetHost = "";

		private string serverName = "";

		private string keyExchange = "";

		private string alpnProtocols = "";

		private string negotiatedAlpn = "";

		/// <summary>
		/// Negotiated values stored under string keys by GetConnectionInfo and
		/// ContinueHandshakeAsync; GetNegotiatedVersion reads one of them back.
		/// </summary>
		private Hashtable sslProperties = new Hashtable(6);

		/// <summary>
		/// Set through SetRevocationUrl; when StringUtil.yi reports it as false,
		/// ContinueHandshakeAsync uses it as the trust input for a second chain check after the
		/// system check fails.
		/// </summary>
		private string trustedCertificates = "";

		/// <summary>
		/// Allocated at 65536 bytes by ConnectAsync and grown by WriteAsync when an append would
		/// not fit.
		/// </summary>
		private byte[] receiveBuffer = null;

		/// <summary>
		/// Sized by InitStreamSizes as header plus maximum message plus trailer, so one record can
		/// be encrypted in place.
		/// </summary>
		private byte[] sendBuffer = null;

		private object readLock = new object();

		private object writeLock = new object();

		private CredentialsHandle credentials = null;

		private SecHandle securityContext = null;

		private CertificateContext clientCertificate = null;

		private IAsyncBuffer transport = null;

		private IKeyListOps logSink = null;

		/// <summary>
		/// Each semaphore admits one caller at a time, so that concurrent WriteAsync calls, or
		/// concurrent SendDataAsync calls, do not interleave buffer updates.
		/// </summary>
		private SemaphoreSlim receiveSemaphore = new SemaphoreSlim(1, 1);

		private SemaphoreSlim sendSemaphore = new SemaphoreSlim(1, 1);

		static SecureChannel()
		{
			SecureChannel.IsXpSystem = false;
			SecureChannel.SupportsAlpn = false;
			Version oSVersion = Environment.OSVersion.Version;
			SecureChannel.IsXpSystem = (oSVersion.Major == 5 && oSVersion.Minor == 1);
			try
			{
				// The high 16 bits hold the major version and the low 16 bits the minor version;
				// for example 0x00060003 gives major 6 and minor 3, which turns ALPN on.
				int win32NTVersion = RtlLib.GetWin32NTVersion();
				int num = win32NTVersion & 65535;
				int num2 = win32NTVersion >> 16;
				SecureChannel.SupportsAlpn = (num2 > 6 || (num2 == 6 && num >= 3));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Only stores settings; the transport, the buffers and the credentials are set up later by
		/// ConnectAsync.
		/// </summary>
		public SecureChannel(bool _isClient, bool _noKeyExchange, int _exchStrength, string _keyEx, int _policyFlags, bool _resumeSess, int _chainFlags, bool _includeChain) : base(new object())
		{
			this.isClient = _isClient;
			this.noKeyExchange = _noKeyExchange;
			this.exchangeStrength = _exchStrength;
			this.keyExchange = _keyEx;
			this.policyFlags = _policyFlags;
			this.resumeSession = _resumeSess;
			this.chainFlags = _chainFlags;
			this.includeChainInfo = _includeChain;
		}

		/// <summary>
		/// Releases the security context if the object is finalized without it; exceptions are
		/// swallowed because a finalizer must not throw.
		/// </summary>
		~SecureChannel()
		{
			try
			{
				this.DeleteContext();
			}
			catch
			{
			}
		}

		public void SetTargetHost(string _targetHost)
		{
			this.targetHost = _targetHost;
		}

		public void SetServerName(string _serverName)
		{
			this.serverName = _serverName;
		}

		public void SetVerifyCertificate(bool _verifyPeer)
		{
			this.verifyPeer = _verifyPeer;
		}

		public void SetClientCertificateSource(CertificateContext _value)
		{
			this.clientCertificate = _value;
		}

		/// <summary>
		/// Resets per-connection state, then either keeps or acquires credentials. As a client it
		/// also sends the first handshake token; as a server it waits for the peer's hello to
		/// arrive through WriteAsync.
		/// </summary>
		public async Task ConnectAsync(IAsyncBuffer _transport)
		{
			this.transport = _transport;
			// A fresh buffer discards any bytes left from an earlier connection, but bufferedCount
			// itself is not reset here.
			this.receiveBuffer = new byte[65536];
			this.remoteClosed = false;
			this.isSecure = (this.sessionOpen = false);
			this.negotiatedAlpn = "";
			this.inHandshake = true;
			try
			{
				// A missing client certificate becomes IntPtr.Zero for both the matching and the
				// acquisition calls.
				IntPtr certHandle = (this.clientCertificate == null) ? IntPtr.Zero : this.clientCertificate.SI();
				// Resumed credentials are dropped if any setting changed since they were
				// configured, which forces the acquisition branch below.
				if (this.resumeSession && this.credentials != null)
				{
					if (!this.credentials.Matches(this.enabledProtocols, this.isClient, this.verifyPeer, this.noKeyExchange, this.exchangeStrength, this.targetHost, this.keyExchange, certHandle))
					{
						this.credentials.Dispose();
						this.credentials = null;
					}
				}
				if (!this.resumeSession || this.credentials == null)
				{
					try
					{
						if (this.credentials != null)
						{
							this.credentials.Dispose();
							this.credentials = null;
						}
						SecHandle handle = CertLib.AcquireCredentials(this.enabledProtocols, this.isClient, this.verifyPeer, this.noKeyExchange, this.exchangeStrength, this.targetHost, this.keyExchange, certHandle, null);
						this.credentials = new CredentialsHandle(handle);
						// Configure records the same settings that the next ConnectAsync compares
						// through Matches.
						this.credentials.Configure(this.enabledProtocols, this.isClient, this.verifyPeer, this.noKeyExchange, this.exchangeStrength, this.targetHost, this.keyExchange, certHandle);
						this.logSink.SendMessage(this.DescribeProtocols(this.enabledProtocols));
					}
					catch (NSSystemException ex)
					{
						// A credential failure becomes SshException 273 here, and the outer catch
						// then wraps it once more.
						throw new SshException(ex, 273, ex.Message);
					}
				}
				else
				{
					this.logSink.SendMessage("Resuming previous SSL session.");
				}
				if (this.isClient)
				{
					this.logSink.SendMessage("Starting secure channel handshake.");
					this.StartHandshake();
				}
				// ContinueHandshakeAsync passes both counts to GetSecurityContext, and afterwards
				// rebuilds bufferedCount starting from decryptedCount.
				this.decryptedCount = this.bufferedCount;
			}
			catch (Exception ex2)
			{
				throw new SshException(ex2);
			}
		}

		public object GetCredentials()
		{
			return this.credentials;
		}

		public void SetCredentials(object _value)
		{
			// Throws InvalidCastException for any value that is neither null nor a
			// CredentialsHandle.
			this.credentials = (CredentialsHandle)_value;
		}

		public void SetCertStoreFlags(int _value)
		{
			this.enabledProtocols = _value;
		}

		public void SetStatusCallback(CertificateCache _value)
		{
		}

		public void SetLogSink(object _value)
		{
			// Values of any other type are ignored, and the previous sink stays in place.
			if (_value is IKeyListOps)
			{
				this.logSink = (IKeyListOps)_value;
			}
		}

		public void SetReuseSession(bool _resumeSession)
		{
			this.resumeSession = _resumeSession;
		}

		public void SetIncludeChainInfo(bool _includeChain)
		{
			this.includeChainInfo = _includeChain;
		}

		public void SetAllowRenegotiation(bool _allowRenegotiation)
		{
			this.allowRenegotiation = _allowRenegotiation;
		}

		public object GetSecurityContext()
		{
			return this.securityContext;
		}

		public void SetAlpnProtocols(string _value)
		{
			this.alpnProtocols = _value;
		}

		public string GetNegotiatedAlpn()
		{
			return this.negotiatedAlpn;
		}

		public void SetVerificationOptions(VerificationOptions _value)
		{
			this.verificationOptions = _value;
		}

		public void SetRevocationUrl(string _value)
		{
			this.trustedCertificates = _value;
		}

		public Hashtable GetSslProperties()
		{
			return this.sslProperties;
		}

		/// <summary>
		/// During the handshake this reports false even when bytes are held, because those bytes
		/// are handshake data, not payload.
		/// </summary>
		public bool HasBufferedData()
		{
			if (this.isSecure)
			{
				return this.decryptedCount > 0;
			}
			if (!this.inHandshake)
			{
				return this.bufferedCount > 0;
			}
			return false;
		}

		/// <summary>
		/// Appends a block of incoming transport bytes after bufferedCount, then processes it. For
		/// example, with a buffer length of 65536, bufferedCount 65000 and count 1000, only 536
		/// bytes are free, so a new 66001-byte array is allocated and the old contents are copied
		/// into it.
		/// </summary>
		public async Task WriteAsync(byte[] _buffer, int _offset, int _count)
		{
			await this.receiveSemaphore.WaitAsync();
			try
			{
				if (_count > this.receiveBuffer.Length - this.bufferedCount)
				{
					byte[] larger = new byte[this.bufferedCount + _count + 1];
					Array.Copy(this.receiveBuffer, 0, larger, 0, this.receiveBuffer.Length);
					this.receiveBuffer = larger;
				}
				Array.Copy(_buffer, _offset, this.receiveBuffer, this.bufferedCount, _count);
				// ProcessReceivedAsync adds _count to bufferedCount itself, and a count of zero is
				// treated there as a disconnect.
				await this.ProcessReceivedAsync(_count);
			}
			finally
			{
				this.receiveSemaphore.Release();
			}
		}

		/// <summary>
		/// Copies readable bytes from the front of receiveBuffer and shifts the rest down. For
		/// example, with a buffer length of 10, offset 4 and count 100, the count becomes 6, and
		/// with decryptedCount 3 while secure it becomes 3.
		/// </summary>
		public int ReadBuffered(byte[] _buffer, int _offset, int _count)
		{
			_count = Math.Min(_buffer.Length - _offset, _count);
			if (this.isSecure)
			{
				_count = Math.Min(this.decryptedCount, _count);
			}
			else
			{
				_count = Math.Min(this.bufferedCount, _count);
			}
			Array.Copy(this.receiveBuffer, 0, _buffer, _offset, _count);
			// The shift covers bufferedCount minus the copied count, so undecrypted bytes after
			// the plaintext are kept as well.
			Array.Copy(this.receiveBuffer, _count, this.receiveBuffer, 0, this.bufferedCount - _count);
			this.bufferedCount -= _count;
			if (this.isSecure)
			{
				this.decryptedCount -= _count;
			}
			// After the peer closed and everything was read, close-notify is sent and
			// transport.pF(true) is called.
			if (this.remoteClosed && this.bufferedCount == 0)
			{
				this.SendCloseNotify();
				this.transport.pF(true);
			}
			return _count;
		}

		/// <summary>
		/// Runs handshake or decryption steps until one of them returns false, then passes whatever
		/// plaintext is ready to transport.G.
		/// </summary>
		private async Task ProcessReceivedAsync(int _received)
		{
			if (_received == 0)
			{
				// A zero-length receive during the handshake only logs and clears the flag;
				// outside the handshake it changes nothing here.
				if (this.inHandshake)
				{
					string message = "Remote end disconnected during SSL handshake.";
					this.logSink.SendMessage(message);
					this.inHandshake = false;
				}
			}
			else
			{
				this.bufferedCount += _received;
				if (this.inHandshake)
				{
					this.logSink.SendMessage("Receiving " + _received.ToString() + " bytes of handshake data.");
				}
				// Plain passthrough data, with neither flag set, skips the loop and goes straight
				// to transport.G below.
				bool more = this.isSecure || this.inHandshake;
				while (more)
				{
					// A renegotiation request raised by the previous DecryptRecord switches this
					// same loop over to the handshake.
					if (this.renegotiateRequested)
					{
						this.inHandshake = true;
						this.renegotiateRequested = false;
					}
					if (this.inHandshake)
					{
						more = await this.ContinueHandshakeAsync();
					}
					else if (this.isSecure)
					{
						more = this.DecryptRecord();
					}
				}
			}
			// DecryptRecord can set the request and also return false, which ends the loop; this
			// catches that case. A client then starts a new handshake itself.
			if (this.renegotiateRequested)
			{
				if (this.isClient)
				{
					this.StartHandshake();
				}
				this.inHandshake = true;
				this.renegotiateRequested = false;
			}
			if (!this.inHandshake)
			{
				int available = this.isSecure ? this.decryptedCount : this.bufferedCount;
				// Offers every readable byte from offset 0; only the count that transport.G
				// returns is removed, and the rest is shifted to the front for a later pass.
				available = await this.transport.G(this.receiveBuffer, 0, available);
				if (this.isSecure)
				{
					this.decryptedCount -= available;
				}
				this.bufferedCount -= available;
				Array.Copy(this.receiveBuffer, available, this.receiveBuffer, 0, this.bufferedCount);
			}
			if (this.remoteClosed && this.bufferedCount == 0)
			{
				this.transport.pF(true);
			}
		}

		/// <summary>
		/// While the session is open, splits the data into chunks of at most maxMessageSize,
		/// encrypts each in place inside sendBuffer and writes the record. For example, with a
		/// maximum of 16384 and a count of 40000, the chunks are 16384, 16384 and 7232.
		/// </summary>
		public async Task SendDataAsync(byte[] _buffer, int _offset, int _count, int _mode)
		{
			await this.sendSemaphore.WaitAsync();
			try
			{
				((SessionBase)this).ThrowPendingErrors();
				// Sending during the handshake fails immediately with a SocketException, so
				// application data never mixes with handshake tokens.
				if (this.inHandshake)
				{
					throw new SocketException(10035);
				}
				if (!this.sessionOpen)
				{
					await this.transport.K(_buffer, _offset, _count, _mode, _count);
				}
				else
				{
					while (_count > 0)
					{
						int chunk = Math.Min(_count, this.maxMessageSize);
						// The plaintext goes after headerSize bytes, leaving room for the record
						// header in front and trailerSize bytes after it.
						Array.Copy(_buffer, _offset, this.sendBuffer, this.headerSize, chunk);
						int encrypted = 0;
						try
						{
							encrypted = SSLSockFilter.Encrypt(this.sendBuffer, this.headerSize, this.trailerSize, chunk, this.securityContext);
						}
						catch (NSSystemException ex)
						{
							throw new SshException(ex, 283, ex.Message);
						}
						await this.transport.K(this.sendBuffer, 0, encrypted, 1, chunk);
						// In mode 2 a private copy of each plaintext chunk is passed to
						// transport.Tj; in mode 3 null is passed; other modes pass nothing.
						if (_mode == 2)
						{
							byte[] copy = new byte[chunk];
							Array.Copy(_buffer, _offset, copy, 0, chunk);
							this.transport.Tj(copy);
						}
						else if (_mode == 3)
						{
							this.transport.Tj(null);
						}
						_count -= chunk;
						_offset += chunk;
					}
				}
			}
			finally
			{
				this.sendSemaphore.Release();
			}
		}

		/// <summary>
		/// Produces the client's first handshake token from the current credentials and serverName
		/// and sends it.
		/// </summary>
		private void StartHandshake()
		{
			SecBuffer pvSecBufferHolder = default(SecBuffer);
			uint num = 0U;
			ulong num2 = 0UL;
			uint fContextReq = 49436U;
			int num3 = 0;
			byte[] alpnBytes = this.BuildAlpnExtension();
			// ALPN data is dropped, with a warning when a sink is set, rather than failing on
			// systems that cannot send it.
			if (alpnBytes != null && !SecureChannel.SupportsAlpn)
			{
				alpnBytes = null;
				if (this.logSink != null)
				{
					this.logSink.SendMessage("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
				}
			}
			if (alpnBytes == null)
			{
				num3 = SSLSockFilter.InitalizeSecurityContext(this.credentials.GetHandle(), this.serverName, fContextReq, ref num, ref num2, ref this.securityContext, null, 0U, ref pvSecBufferHolder);
			}
			else
			{
				num3 = SSLSockFilter.InitalizeSecurityContext(this.credentials.GetHandle(), this.serverName, fContextReq, ref num, ref num2, ref this.securityContext, alpnBytes, 18U, ref pvSecBufferHolder);
			}
			// Only this status with a non-empty token sends data and marks the handshake as
			// running; the token buffer is always freed. Other non-negative statuses leave the
			// state unchanged.
			if (num3 == 590610L && pvSecBufferHolder.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(pvSecBufferHolder) != IntPtr.Zero)
			{
				try
				{
					if (this.logSink != null)
					{
						this.logSink.SendMessage(this.DescribeCipherSuites(SSLSockFilter.GetBuffer(pvSecBufferHolder)));
						this.logSink.SendMessage("Sending " + pvSecBufferHolder.cbBuffer.ToString() + " bytes of handshake data.");
					}
					this.SendToken(pvSecBufferHolder);
					this.inHandshake = true;
				}
				finally
				{
					SSLSockFilter.FreeContextBuffer(pvSecBufferHolder);
				}
			}
			else if (num3 < 0)
			{
				this.inHandshake = false;
				throw new SshException(276, string.Format("Error during handshake: {0}", NSSystem.FormatMessage(num3)));
			}
		}

		/// <summary>
		/// Feeds the held bytes to the security package and sends any reply token. On completion it
		/// verifies the peer certificate and opens the session. The return value tells
		/// ProcessReceivedAsync whether another pass could make progress.
		/// </summary>
		private async Task<bool> ContinueHandshakeAsync()
		{
			SecBuffer[] buffers = new SecBuffer[2];
			SecBuffer outToken = default(SecBuffer);
			uint contextAttributes = 0U;
			ulong expiry = 0UL;
			uint contextRequest = 49436U;
			bool isServer = !this.isClient;
			string peerRole = isServer ? "client" : "server";
			// A server that verifies peers adds a request bit so the client is asked for a
			// certificate.
			if (isServer && this.verifyPeer)
			{
				contextRequest |= 2U;
			}
			int status = SSLSockFilter.GetSecurityContext(this.receiveBuffer, buffers, contextRequest, this.credentials.GetHandle(), isServer, this.bufferedCount, this.decryptedCount, ref outToken, ref this.securityContext, ref contextAttributes, ref expiry);
			// An error status whose attributes carry bit 16384 still enters this branch, so a
			// token produced with the error is sent.
			if (status == 0 || status == 590610 || (status < 0 && (contextAttributes & 16384U) != 0U))
			{
				if (isServer)
				{
					// The handshake type is the byte right after the 5-byte record header; TLS
					// uses 1 for a ClientHello and 2 for a ServerHello.
					if (this.GetHandshakeType(this.receiveBuffer) == 1)
					{
						int helloLength = 0;
						if (outToken.cbBuffer != 0 && this.ValidateClientHello(this.receiveBuffer, ref helloLength))
						{
							this.logSink.SendMessage(this.DescribeCipherSuites(this.receiveBuffer));
							TlsServerHello hello = this.ParseServerHello(SSLSockFilter.GetBuffer(outToken));
							this.logSink.SendMessage("Selected TLS Version: " + hello.L());
							this.logSink.SendMessage("Selected Cipher Suite: " + hello.a());
							try
							{
								// Keeps the text before the first "(" and drops the space in front
								// of it. For example, "NAME (X)" gives index 5, so the length is 4
								// and the result is "NAME". With no "(", the length is -2,
								// Substring throws, and the property stays unset.
								string suite = hello.a().Substring(0, hello.a().IndexOf("(", StringComparison.Ordinal) - 1);
								Utilities.SyncSet(this.sslProperties, "SSLNegotiatedCipherSuite", suite);
							}
							catch (Exception)
							{
							}
						}
					}
				}
				else if (this.GetHandshakeType(this.receiveBuffer) == 2)
				{
					TlsServerHello hello = this.ParseServerHello(this.receiveBuffer);
					if (hello != null)
					{
						this.logSink.SendMessage("Selected TLS Version: " + hello.L());
						this.logSink.SendMessage("Selected Cipher Suite: " + hello.a());
						try
						{
							this.negotiatedAlpn = hello.h();
							string suite = hello.a().Substring(0, hello.a().IndexOf("(", StringComparison.Ordinal) - 1);
							Utilities.SyncSet(this.sslProperties, "SSLNegotiatedCipherSuite", suite);
						}
						catch (Exception)
						{
						}
					}
				}
				if (outToken.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(outToken) != IntPtr.Zero)
				{
					try
					{
						this.logSink.SendMessage("Sending " + outToken.cbBuffer.ToString() + " bytes of handshake data.");
						this.SendToken(outToken);
					}
					finally
					{
						SSLSockFilter.FreeContextBuffer(outToken);
					}
				}
			}
			// This status means the input is not yet a complete message; returning before the
			// buffers are reset keeps the bytes so the next WriteAsync can append to them.
			if (status == -2146893032)
			{
				return false;
			}
			// After reporting the failure and aborting, execution continues to the buffer reset
			// below.
			if (status < 0)
			{
				string message = string.Format("Error during handshake: {0}", NSSystem.FormatMessage(status));
				this.inHandshake = false;
				this.CompleteHandshake(new SshException(276, message));
				this.Abort();
			}
			// Drops the consumed handshake bytes, then SaveExtra restores any unconsumed bytes
			// after decryptedCount.
			this.bufferedCount = this.decryptedCount;
			SSLSockFilter.SaveExtra(this.receiveBuffer, buffers, ref this.bufferedCount);
			if (status == 0)
			{
				// A client always checks the server certificate; a server checks the client's only
				// when verifyPeer is set.
				if (!isServer || this.verifyPeer)
				{
					IntPtr certContext = IntPtr.Zero;
					string certStatus = null;
					string subject = null;
					string issuer = null;
					string encoded = null;
					string chain = "";
					try
					{
						int result = SSLSockFilter.QueryContextAttributes(this.securityContext, ref certContext);
						if (result != 0)
						{
							string message = "Can't find " + peerRole + " certificate. Error " + result.ToString("X8");
							this.logSink.SendMessage(message);
							this.ReportError(new SshException(280, message));
						}
						else
						{
							// Policy 1 is used with no host name on the server side, and policy 2
							// is used with serverName on the client side.
							result = this.VerifyCertificateChain(certContext, isServer ? "" : this.serverName, isServer ? 1U : 2U, ref certStatus, ref subject, ref issuer, ref encoded, ref chain);
							// The result -2146762481 is the signed form of status 2148204815. A
							// retry is made only when the high policy bit is clear and
							// StringUtil.yi(serverName) is false. It sets the bit for one more
							// verification and then clears it; for example, policyFlags 5 becomes
							// 0x80000005 and then 5 again.
							if (result == -2146762481 && (this.policyFlags & 2147483648L) == 0L && !StringUtil.yi(this.serverName))
							{
								try
								{
									CertificateContext peerCertificate = new CertificateContext(StringUtil.yp(encoded));
									if (ChainVerifier.o(this.serverName, peerCertificate, null) == TlsUtilities.NullCipherSuite)
									{
										this.policyFlags |= -2147483648;
										result = this.VerifyCertificateChain(certContext, isServer ? "" : this.serverName, isServer ? 1U : 2U, ref certStatus, ref subject, ref issuer, ref encoded, ref chain);
										this.policyFlags &= 2147483647;
									}
								}
								catch (Exception)
								{
								}
							}
							// Only a chain that already passed gets this extra check, which runs
							// when either verificationOptions.d or verificationOptions.Q is above
							// zero; a failure sets result to 1359 and takes certStatus from
							// errors[0].
							if (result == 0 && (this.verificationOptions.d > 0 || this.verificationOptions.Q > 0))
							{
								int options = this.verificationOptions.h();
								List<CertificateContext> certificates = ChainVerifier.uC(chain);
								string[] details = new string[1];
								string[] errors = new string[1];
								uint checkResult = await ChainVerifier.c(certificates[0], "", chain, "", 0, details, errors, options);
								if (checkResult == 0U)
								{
									this.logSink.SendMessage("OCSP/CRL check OK.");
									result = 0;
									certStatus = "OK";
								}
								else
								{
									result = 1359;
									certStatus = errors[0];
									this.logSink.SendMessage(certStatus);
									this.ReportError(new SshException(280, "OCSP/CRL check failed"));
								}
							}
							if (result != 0 && !StringUtil.yi(this.trustedCertificates))
							{
								List<CertificateContext> certificates = ChainVerifier.uC(chain);
								string intermediates = "";
								// Index 0 is the leaf, so only the later chain entries are joined,
								// each followed by CRLF, as intermediates.
								for (int i = 1; i < certificates.Count; i++)
								{
									intermediates = intermediates + StringUtil.pM(certificates[i].RR()) + "\r\n";
								}
								string[] details = new string[1];
								string[] errors = new string[1];
								uint verifyResult = await ChainVerifier.a(certificates[0], intermediates, this.trustedCertificates, this.verificationOptions.R, "", 0, details, errors, 0, true, "");
								// The host name (unless the high policy bit skips it) and any
								// configured revocation check must pass as well.
								if (verifyResult == 0U && (isServer || (this.policyFlags & 2147483648L) != 0L || StringUtil.yi(this.serverName) || ChainVerifier.o(this.serverName, certificates[0], null) == TlsUtilities.NullCipherSuite) && ((this.verificationOptions.d <= 0 && this.verificationOptions.Q <= 0) || await ChainVerifier.c(certificates[0], "", chain, "", 0, details, errors, this.verificationOptions.h()) == 0U))
								{
									this.logSink.SendMessage("Verified certificate chain with trusted CA certificates successfully");
									result = 0;
									certStatus = "OK";
								}
								else
								{
									this.logSink.SendMessage("Verification of certificate chain with trusted CA certificates failed");
								}
							}
							// A failure is reported but not thrown; the final decision is made by
							// ProcessHandshake below.
							if (result != 0)
							{
								string message = "Error verifying " + peerRole + " certificate: " + result.ToString("X8");
								this.logSink.SendMessage(message);
								this.ReportError(new SshException(280, message));
							}
						}
						// The array is read back after the call, so whatever ProcessHandshake
						// leaves in accept[0] decides whether the connection goes on, whatever
						// result was.
						bool[] accept = new bool[] { result == 0 };
						this.logSink.ProcessHandshake(StringUtil.yp(encoded), subject, issuer, certStatus, accept);
						if (!accept[0])
						{
							this.logSink.SendMessage(peerRole + " certificate verification failed. Aborting connection...");
							this.CompleteHandshake(new SystemException(peerRole + " certificate verification failed. Connection aborted."));
							return false;
						}
					}
					finally
					{
						if (certContext != IntPtr.Zero)
						{
							WinSSL.CertFreeCertificateContext(certContext);
						}
					}
				}
				// From here on, inbound bytes are decrypted and outbound data is encrypted with
				// the sizes set by InitStreamSizes.
				this.inHandshake = false;
				this.sessionOpen = (this.isSecure = true);
				this.logSink.SendMessage(this.GetConnectionInfo());
				this.InitStreamSizes();
				// When verificationOptions.B is set, the handshake fails with error 293 unless the
				// session flags equal 1. If the query fails, the zeroed structure gives 0, so it
				// fails as well.
				if (this.verificationOptions.B)
				{
					SecPkgContext_SessionInfo sessionInfo = default(SecPkgContext_SessionInfo);
					if ((long)SSLSockFilter.QueryContextAttributes(this.securityContext, ref sessionInfo) != 0L)
					{
						this.logSink.SendMessage("Failed to query session infomartion");
					}
					if (sessionInfo.dwFlags != 1U)
					{
						this.CompleteHandshake(new SshException(293, "TLS session is not resumed"));
						return false;
					}
				}
				this.CompleteHandshake(null);
			}
			// This status means the server asked for a client certificate; the method returns true
			// so that another pass runs.
			if (status == 590624)
			{
				this.logSink.SendMessage("Client certificate requested from server.");
				if (this.isClient && this.clientCertificate == null)
				{
					this.logSink.SendMessage("Client certificate is not specified.");
				}
				return true;
			}
			// True while bytes beyond decryptedCount remain to be processed.
			return this.bufferedCount > this.decryptedCount;
		}

		private string EncodeCertificate(IntPtr _ctx)
		{
			byte[] derEncoded = CertLib.GetDEREncoded(_ctx);
			// A missing or empty DER encoding throws a bare Exception, which
			// VerifyCertificateChain does not catch.
			if (derEncoded == null || derEncoded.Length == 0)
			{
				throw new Exception();
			}
			byte[] array = StringUtil.f(StringUtil.D(derEncoded), "CERTIFICATE");
			return StringUtil.pM(array);
		}

		/// <summary>
		/// Decrypts one record in place and lets LocateData move the counts. It turns close and
		/// renegotiation statuses into state changes and returns true while more held data could be
		/// decrypted.
		/// </summary>
		private bool DecryptRecord()
		{
			SecBuffer[] array = new SecBuffer[4];
			int num = SSLSockFilter.DecryptData(array, this.securityContext, this.receiveBuffer, this.decryptedCount, this.bufferedCount);
			bool flag = num == -2146893032;
			bool result;
			// An incomplete record is left in the buffer untouched until more bytes arrive.
			if (flag)
			{
				result = false;
			}
			else
			{
				// On systems where IsXpSystem is set, a zero status with an empty data buffer
				// whose record starts with byte 21 is treated as the close status.
				if (SecureChannel.IsXpSystem)
				{
					bool flag2 = num == 0L;
					if (flag2)
					{
						for (int i = 1; i < array.Length; i++)
						{
							bool flag3 = array[i].BufferType == 1U && array[i].cbBuffer == 0;
							if (flag3)
							{
								bool flag4 = this.receiveBuffer[this.decryptedCount] == 21;
								if (flag4)
								{
									num = 590615;
								}
								break;
							}
						}
					}
				}
				bool flag5 = num == 590615L;
				if (flag5)
				{
					// Clearing isSecure makes ProcessReceivedAsync and ReadBuffered count readable
					// data by bufferedCount from now on.
					this.remoteClosed = true;
					this.isSecure = false;
					this.logSink.SendMessage("Remote end signaled end of session.");
					bool flag6 = this.sessionOpen;
					if (flag6)
					{
						this.SendCloseNotify();
					}
				}
				else
				{
					bool flag7 = num == 590625L;
					if (flag7)
					{
						// A renegotiation request is accepted when allowed, and always when the
						// negotiated version stored by GetConnectionInfo is TLS1.3; otherwise
						// alert 100 is sent and the session stays as it is.
						bool flag8 = this.allowRenegotiation || this.GetNegotiatedVersion().Equals("TLS1.3", StringComparison.Ordinal);
						if (flag8)
						{
							this.renegotiateRequested = true;
							this.logSink.SendMessage("Renegotiate.");
						}
						else
						{
							this.logSink.SendMessage("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
							this.SendAlert(false, 100);
						}
					}
					else
					{
						// Any other error status aborts the connection first when renegotiation is
						// disallowed, then throws SshException 284.
						bool flag9 = num != 0L;
						if (flag9)
						{
							bool flag10 = !this.allowRenegotiation;
							if (flag10)
							{
								this.Abort();
							}
							string message = "Error decrypting data: " + NSSystem.FormatMessage(num);
							throw new SshException(284, message);
						}
					}
				}
				SSLSockFilter.LocateData(this.receiveBuffer, array, ref this.decryptedCount, ref this.bufferedCount);
				// Stops once the session has closed, even if bytes are still held.
				result = (this.isSecure && this.bufferedCount > this.decryptedCount);
			}
			return result;
		}

		/// <summary>
		/// Builds the certificate chain, evaluates it against _certPolicy with policyFlags and
		/// turns the policy status into text. It returns the status as an int, so values above
		/// int.MaxValue become negative; for example 2148204815 becomes -2146762481.
		/// </summary>
		private int VerifyCertificateChain(IntPtr _pCertContext, string _certTargetHost, uint _certPolicy, ref string _certStatus, ref string _certSubject, ref string _certIssuer, ref string _certEncoded, ref string _certChain)
		{
			IntPtr chainContext = IntPtr.Zero;
			_certEncoded = "";
			int num = 0;
			_certSubject = CertLib.GetSubject(_pCertContext);
			_certIssuer = CertLib.GetIssuer(_pCertContext);
			try
			{
				try
				{
					chainContext = CertMgrLib.GetChainContext(_pCertContext, this.chainFlags);
				}
				catch (NSSystemException ex)
				{
					num = 274;
					// Fail rethrows its argument, so a chain-building error reaches the caller as
					// an SshException.
					this.Fail(new SshException(ex));
					return num;
				}
				CERT_CHAIN_POLICY_STATUS policyStatus = default(CERT_CHAIN_POLICY_STATUS);
				if (!SSLSockFilter.VerifyCertificateChainPolicy(_certTargetHost, chainContext, _certPolicy, this.policyFlags, ref policyStatus))
				{
					num = 275;
					string message = "Cannot verify certificate chain: " + NSSystem.FormatLastError();
					this.Fail(new SshException(275, message));
					return num;
				}
				num = (int)policyStatus.dwError;
				// The status text starts with the target host and the code in hex, then one of the
				// descriptions below is appended; status 0 replaces the whole text with "OK".
				_certStatus = _certTargetHost + " [" + policyStatus.dwError.ToString("X8") + "] ";
				switch (policyStatus.dwError)
				{
				case 0u:
					_certStatus = "OK";
					break;
				case 2148081680u:
					_certStatus += "The certificate or signature has been revoked.";
					break;
				case 2148081683u:
					_certStatus += "Since the revocation server was offline, the called function was not able to complete the revocation check.";
					break;
				case 2148098052u:
					_certStatus += "The signature of the certificate cannot be verified.";
					break;
				case 2148098073u:
					_certStatus += "The certificate's basic constraints are invalid or missing.";
					break;
				case 2148204801u:
					_certStatus += "A required certificate is not within its validity period.";
					break;
				case 2148204802u:
					_certStatus += "The validity periods of the certification chain do not nest correctly.";
					break;
				case 2148204803u:
					_certStatus += "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
					break;
				case 2148204806u:
					_certStatus += "A certificate is being used for a non permitted purpose.";
					break;
				case 2148204809u:
					_certStatus += "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
					break;
				case 2148204810u:
					_certStatus += "A chain of certificates was not correctly created.";
					break;
				case 2148204812u:
					_certStatus += "A certificate in the chain has been explicitly revoked by its issuer.";
					break;
				case 2148204813u:
					_certStatus += "The root certificate is a testing certificate and policy settings disallow test certificates.";
					break;
				case 2148204814u:
					_certStatus += "The revocation process could not continue. The certificates could not be checked.";
					break;
				case 2148204815u:
					_certStatus += "The certificate's CN name does not match the passed value.";
					break;
				case 2148204816u:
					_certStatus += "The certificate is not valid for the requested usage.";
					break;
				default:
					_certStatus += "(unknown status code)";
					break;
				}
				if (chainContext != IntPtr.Zero)
				{
					IntPtr chain = CertMgrLib.GetChain(chainContext);
					int chainCount = CertMgrLib.GetChainCount(chainContext);
					for (int i = 0; i < chainCount; i++)
					{
						IntPtr element = CertMgrLib.GetChainElem(chain);
						int chainElemCount = CertMgrLib.GetChainElemCount(chain);
						for (int j = 0; j < chainElemCount && CertMgrLib.GetCertContext(element) != IntPtr.Zero; j++)
						{
							IntPtr certContext = CertMgrLib.GetCertContext(element);
							// _certChain is appended to rather than reset, and entries are
							// separated by CRLF.
							if (_certChain.Length > 0)
							{
								_certChain += "\r\n";
							}
							_certChain += this.EncodeCertificate(certContext);
							element = CertMgrLib.GetNextChainElem(element);
						}
						chain = CertMgrLib.GetNextChain(chain);
					}
				}
				// With includeChainInfo the caller gets every chain certificate; otherwise it gets
				// only the encoded leaf.
				if (this.includeChainInfo)
				{
					_certEncoded = _certChain;
				}
				else
				{
					_certEncoded = this.EncodeCertificate(_pCertContext);
				}
			}
			finally
			{
				if (chainContext != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateChain(chainContext);
				}
			}
			return num;
		}

		/// <summary>
		/// Reads the record header, maximum message and trailer sizes from the context and
		/// allocates sendBuffer to hold one full record. For example, sizes of 5, 16384 and 36 give
		/// a 16425-byte buffer.
		/// </summary>
		private void InitStreamSizes()
		{
			SecPkgContext_StreamSizes streamSizes = default(SecPkgContext_StreamSizes);
			int num = SSLSockFilter.QueryContextAttributes(this.securityContext, ref streamSizes);
			bool flag = num != 0L;
			if (flag)
			{
				this.Fail(new SystemException("Could not retrieve needed SSL parameters from the system: 0x" + num.ToString("x")));
			}
			else
			{
				this.headerSize = streamSizes.cbHeader;
				this.maxMessageSize = streamSizes.cbMaximumMessage;
				this.trailerSize = streamSizes.cbTrailer;
				try
				{
					this.sendBuffer = new byte[this.headerSize + this.maxMessageSize + this.trailerSize];
				}
				catch (SystemException ex)
				{
					this.Fail(ex);
				}
			}
		}

		/// <summary>
		/// Passes an SshException to transport.TZ, and to OnStatus when the log sink is a
		/// SessionBase; it never throws, so the handshake goes on after the report.
		/// </summary>
		private void ReportError(Exception _exception)
		{
			SshException error;
			if (_exception is SshException)
			{
				error = (SshException)_exception;
			}
			else
			{
				error = new SshException(_exception);
			}
			if (this.transport != null)
			{
				this.transport.TZ(error);
			}
			if (this.logSink != null)
			{
				SessionBase session;
				if ((session = (this.logSink as SessionBase)) != null)
				{
					session.OnStatus(error.y(), _exception.Message);
				}
			}
		}

		/// <summary>
		/// Copies the token out of the security buffer and writes it as mode 1; nothing is written
		/// when transport is null.
		/// </summary>
		private void SendToken(SecBuffer data)
		{
			byte[] buffer = SSLSockFilter.GetBuffer(data);
			if (this.transport != null)
			{
				this.transport.K(buffer, 0, buffer.Length, 1, buffer.Length);
			}
		}

		private void DeleteContext()
		{
			if (this.securityContext != null)
			{
				WinSSL.DeleteSecurityContext(this.securityContext);
				this.securityContext = null;
			}
		}

		/// <summary>
		/// Exceptions from sending close-notify are passed to this.S instead of being thrown to the
		/// caller.
		/// </summary>
		public async Task ShutdownAsync()
		{
			try
			{
				this.SendCloseNotify();
			}
			catch (Exception ex)
			{
				this.S(ex);
			}
		}

		/// <summary>
		/// Applies a control token to the context, then calls InitalizeSecurityContext to produce a
		/// close token and sends it. If the control step fails, it returns with sessionOpen still
		/// set. Otherwise sessionOpen is cleared even when building the token fails.
		/// </summary>
		private void SendCloseNotify()
		{
			if (this.sessionOpen)
			{
				SecBuffer p;
				p = default(SecBuffer);
				uint num;
				uint pfContextAttr = 0U;
				ulong ptsExpiry = 0UL;
				bool flag = this.securityContext == null || SSLSockFilter.ApplyControlToken(ref p, ref this.securityContext) < 0;
				if (flag)
				{
					return;
				}
				num = 49436U;
				int num2 = SSLSockFilter.InitalizeSecurityContext(this.credentials.GetHandle(), this.serverName, num, ref pfContextAttr, ref ptsExpiry, ref this.securityContext, null, 0U, ref p);
				bool flag2 = num2 < 0;
				if (!flag2)
				{
					bool flag3 = SSLSockFilter.GetPVBuffer(p) != IntPtr.Zero && p.cbBuffer != 0;
					if (flag3)
					{
						try
						{
							this.SendToken(p);
						}
						finally
						{
							SSLSockFilter.FreeContextBuffer(p);
						}
					}
				}
				this.sessionOpen = false;
			}
		}

		/// <summary>
		/// Passes the shutdown task to TaskHelper.W and, when the log sink is a ConnectionSettings,
		/// also passes its DisconnectAsync task.
		/// </summary>
		private void Abort()
		{
			TaskHelper.W(this.ShutdownAsync());
			if (this.logSink != null)
			{
				ConnectionSettings settings;
				if ((settings = (this.logSink as ConnectionSettings)) != null)
				{
					TaskHelper.W(settings.DisconnectAsync());
				}
			}
		}

		private void SendAlert(bool _bAlertNext, int _alertType)
		{
			SecBuffer pvSecBufferHolder;
			pvSecBufferHolder = default(SecBuffer);
			uint contextAttributes = 49436U;
			// The role flag is the inverse of isClient, and the alert number goes through
			// unchanged; for example, DecryptRecord sends 100.
			int num = SSLSockFilter.BuildAlertMessage(ref pvSecBufferHolder, this.credentials.GetHandle(), this.securityContext, contextAttributes, !this.isClient, _bAlertNext, (uint)_alertType);
			bool flag = num < 0;
			if (flag)
			{
				throw new SshException(string.Format("Error during build alert message: {0}", NSSystem.FormatMessage(num)));
			}
			bool flag2 = SSLSockFilter.GetPVBuffer(pvSecBufferHolder) != IntPtr.Zero && pvSecBufferHolder.cbBuffer != 0;
			if (flag2)
			{
				try
				{
					this.SendToken(pvSecBufferHolder);
				}
				finally
				{
					SSLSockFilter.FreeContextBuffer(pvSecBufferHolder);
				}
			}
		}

		/// <summary>
		/// Formats the negotiated protocol, cipher, hash and key exchange into one log line and
		/// stores the names in sslProperties.
		/// </summary>
		private string GetConnectionInfo()
		{
			SecPkgContext_ConnectionInfo connectionInfo = default(SecPkgContext_ConnectionInfo);
			bool flag = SSLSockFilter.QueryContextAttributes(this.securityContext, ref connectionInfo) != 0L;
			string result;
			if (flag)
			{
				result = "Connection info not available.";
			}
			else
			{
				string text = "Negotiated SSL parameters:";
				uint num = 0U;
				text += " Protocol: ";
				string text2 = "";
				switch (connectionInfo.dwProtocol)
				{
				// Each protocol name covers two adjacent bit values; for example both 1024 and
				// 2048 give TLS1.2, and any other value is shown in hex.
				case 1U:
				case 2U:
					text2 = "PCT1";
					break;
				case 4U:
				case 8U:
					text2 = "SSL2";
					break;
				case 16U:
				case 32U:
					text2 = "SSL3";
					break;
				case 64U:
				case 128U:
					text2 = "TLS1";
					break;
				case 256U:
				case 512U:
					text2 = "TLS1.1";
					break;
				case 1024U:
				case 2048U:
					text2 = "TLS1.2";
					break;
				case 4096U:
				case 8192U:
					text2 = "TLS1.3";
					break;
				default:
					text2 = connectionInfo.dwProtocol.ToString("X8");
					break;
				}
				text = text + text2 + " Cipher: ";
				string text3 = "";
				switch (connectionInfo.aiCipher)
				{
				case 26113:
				case 26124:
					text3 = "DES";
					break;
				case 26114:
					text3 = "RC2";
					break;
				case 26115:
					text3 = "Triple DES";
					break;
				case 26122:
					text3 = "Skipjack";
					break;
				case 26126:
				case 26127:
				case 26128:
				case 26129:
					text3 = "AES";
					break;
				case 26625:
					text3 = "RC4";
					break;
				default:
					text3 = connectionInfo.aiCipher.ToString("X4");
					break;
				}
				text = text + text3 + " Cipher strength: " + connectionInfo.dwCipherStrength.ToString();
				text += " Hash: ";
				switch (connectionInfo.aiHash)
				{
				case 32771:
					text += "MD5";
					num = 128U;
					break;
				case 32772:
					text += "SHA";
					num = 160U;
					break;
				case 32780:
					text += "SHA256";
					num = 256U;
					break;
				case 32781:
					text += "SHA384";
					num = 384U;
					break;
				case 32782:
					text += "SHA512";
					num = 512U;
					break;
				default:
					text += connectionInfo.aiHash.ToString("X4");
					break;
				}
				// When the system reports a hash strength of 0, the size from the hash case is
				// used; for example SHA256 gives 256, and an unknown hash gives 0.
				text = text + " Hash strength: " + ((connectionInfo.dwHashStrength == 0U) ? num : connectionInfo.dwHashStrength).ToString();
				text += " Key exchange: ";
				string text4 = "";
				switch (connectionInfo.aiExch)
				{
				case 9216:
				case 41984:
					text4 = "RSA";
					break;
				case 43522:
					text4 = "DH Ephemeral";
					break;
				case 43524:
					text4 = "KEA";
					break;
				case 44550:
					text4 = "ECDH Ephemeral RSA";
					break;
				default:
					text4 = connectionInfo.aiExch.ToString("X4");
					break;
				}
				text = text + text4 + " Key exchange strength: " + connectionInfo.dwExchStrength.ToString();
				// GetNegotiatedVersion reads SSLNegotiatedVersion back, so it is null until this
				// succeeds.
				Utilities.SyncSet(this.sslProperties, "SSLNegotiatedVersion", text2);
				Utilities.SyncSet(this.sslProperties, "SSLNegotiatedCipher", text3);
				Utilities.SyncSet(this.sslProperties, "SSLNegotiatedKeySize", connectionInfo.dwCipherStrength.ToString());
				Utilities.SyncSet(this.sslProperties, "SSLNegotiatedKeyExchange", text4);
				Utilities.SyncSet(this.sslProperties, "SSLNegotiatedKeyExchangeSize", connectionInfo.dwExchStrength.ToString());
				result = text;
			}
			return result;
		}

		private void Fail(Exception E)
		{
			throw E;
		}

		/// <summary>
		/// A null argument means success. A non-null error is turned into an SshException and
		/// passed to this.S. In both cases a ConnectionSettings sink gets OnHandshakeComplete, and
		/// transport.pp is called.
		/// </summary>
		private void CompleteHandshake(Exception E)
		{
			SshException error;
			error = null;
			if (E != null)
			{
				if (E is SshException)
				{
					error = (SshException)E;
				}
				else
				{
					error = new SshException(E);
				}
				this.S(error);
			}
			if (this.logSink != null)
			{
				ConnectionSettings settings;
				if ((settings = (this.logSink as ConnectionSettings)) != null)
				{
					settings.OnHandshakeComplete(error);
				}
			}
			if (this.transport != null)
			{
				this.transport.pp();
			}
		}

		/// <summary>
		/// Turns the comma-separated alpnProtocols into length-prefixed names, skipping any longer
		/// than 255 characters. For example, "h2,http/1.1" gives a 12-byte list, so the writes are
		/// 18 (12 + 6), then 2, then 12, then the list.
		/// </summary>
		private byte[] BuildAlpnExtension()
		{
			bool flag = !StringUtil.yi(alpnProtocols);
			byte[] result;
			if (flag)
			{
				ReversedPacketBuffer extension = new ReversedPacketBuffer();
				string[] array = StringUtil.N(alpnProtocols, ",");
				bool flag2 = array.Length == 0;
				if (flag2)
				{
					result = null;
				}
				else
				{
					ReversedPacketBuffer protocolList = new ReversedPacketBuffer();
					for (int i = 0; i < array.Length; i++)
					{
						bool flag3 = array[i].Length > 255;
						if (!flag3)
						{
							protocolList.WriteRawByte((byte)(array[i].Length & 255));
							protocolList.AppendBytes(StringUtil.yp(array[i]));
						}
					}
					byte[] value = protocolList.ToArray();
					extension.WriteInt32(value.Length + 4 + 2);
					extension.WriteInt32(2);
					extension.WriteInt16(value.Length);
					extension.AppendBytes(value);
					result = extension.ToArray();
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Reads the TLS record header, whose third field is the record length, then a 3-byte
		/// handshake length, and gives the handshake body to TlsServerHello. A length over the
		/// buffer size or any parse exception gives null; records of 16384 bytes or more are only
		/// logged.
		/// </summary>
		private TlsServerHello ParseServerHello(byte[] _buffer)
		{
			try
			{
				PacketBuffer packet = new PacketBuffer();
				packet.SetData(_buffer);
				packet.ReadByte();
				packet.ReadInt16();
				int num = packet.ReadInt16();
				TlsServerHello result;
				if (num + 5 > _buffer.Length)
				{
					result = null;
				}
				else
				{
					bool flag2 = num >= 16384;
					if (flag2)
					{
						this.logSink.SendMessage("Error in response record: The server returned a record larger than the maximum supported size (16K).");
					}
					packet.ReadByte();
					num = packet.ReadInt24();
					bool flag3 = num > packet.GetRemaining();
					if (flag3)
					{
						result = null;
					}
					else
					{
						TlsServerHello hello = new TlsServerHello();
						hello.j(packet.ReadBytes(num), new int[1]);
						result = hello;
					}
				}
				return result;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Walks a ClientHello: version, 32-byte random, session id, cipher suites, compression
		/// methods, then extensions. The extensions must end exactly at handshake length plus 9,
		/// the 5-byte record header plus the 4-byte handshake header; for example, length 200 must
		/// end at offset 209.
		/// </summary>
		private bool ValidateClientHello(byte[] buffer, ref int msgLength)
		{
			try
			{
				PacketBuffer packet = new PacketBuffer();
				packet.SetData(buffer);
				packet.ReadByte();
				packet.ReadInt16();
				msgLength = packet.ReadInt16();
				bool flag = msgLength + 5 > buffer.Length;
				if (flag)
				{
					return false;
				}
				bool flag2 = msgLength >= 16384;
				if (flag2)
				{
					this.logSink.SendMessage("Error in response record: The client returned a record larger than the maximum supported size (16K).");
				}
				packet.ReadByte();
				msgLength = packet.ReadInt24();
				packet.ReadInt16();
				packet.ReadBytes(32);
				packet.ReadBytes(packet.ReadByte());
				packet.ReadBytes(packet.ReadInt16());
				packet.ReadBytes(packet.ReadByte());
				int num = packet.ReadInt16();
				bool flag3 = packet.GetPosition() + num != msgLength + 9;
				if (flag3)
				{
					return false;
				}
				// Each extension takes 4 header bytes plus its data; the count must reach exactly
				// 0, or the hello is rejected.
				while (num > 0)
				{
					packet.ReadInt16();
					int num2 = packet.ReadInt16();
					num -= 4 + num2;
					packet.ReadBytes(num2);
				}
				bool flag4 = num != 0;
				if (flag4)
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the byte at offset 5, the handshake type, or -1 when the buffer is too short to
		/// read it.
		/// </summary>
		private int GetHandshakeType(byte[] buffer)
		{
			int result;
			try
			{
				PacketBuffer packet = new PacketBuffer();
				packet.SetData(buffer);
				packet.ReadByte();
				packet.ReadInt16();
				packet.ReadInt16();
				result = packet.ReadByte();
			}
			catch
			{
				result = -1;
			}
			return result;
		}

		private string DescribeCipherSuites(byte[] array)
		{
			DescriptionBuilder builder = new DescriptionBuilder();
			try
			{
				PacketBuffer packet = new PacketBuffer();
				packet.SetData(array);
				packet.ReadByte();
				packet.ReadInt16();
				packet.ReadInt16();
				packet.ReadByte();
				packet.ReadInt24();
				packet.ReadInt16();
				packet.ReadBytes(32);
				packet.ReadBytes(packet.ReadByte());
				// The cipher suite list length is in bytes and each suite takes two bytes, so 6
				// bytes gives 3 suites.
				int num = packet.ReadInt16() / 2;
				builder.Bi("Cipher Suites:\r\n    ");
				for (int i = 0; i < num; i++)
				{
					int num2 = packet.ReadInt16() & 65535;
					bool flag = i > 0;
					if (flag)
					{
						builder.Bi(";\r\n    ");
					}
					builder.Bi(CipherSuite.a(num2));
				}
			}
			catch
			{
				builder.Q(0);
			}
			return builder.L();
		}

		/// <summary>
		/// Each version uses two bits of the mask; for example 3072 gives "Enabling TLS versions:
		/// TLS1.2 ". Versions are listed from newest to oldest.
		/// </summary>
		private string DescribeProtocols(int p)
		{
			string text = "Enabling TLS versions: ";
			if ((p & 12288) != 0)
			{
				text += "TLS1.3 ";
			}
			if ((p & 3072) != 0)
			{
				text += "TLS1.2 ";
			}
			if ((p & 768) != 0)
			{
				text += "TLS1.1 ";
			}
			if ((p & 192) != 0)
			{
				text += "TLS1.0 ";
			}
			if ((p & 48) != 0)
			{
				text += "SSL3.0 ";
			}
			if ((p & 12) != 0)
			{
				text += "SSL2.0 ";
			}
			if ((p & 3221225472L) != 0L)
			{
				text += "UNI ";
			}
			if ((p & 3) != 0)
			{
				text += "PCT1";
			}
			return text;
		}

		private string GetNegotiatedVersion()
		{
			return (string)Utilities.SyncGet(this.sslProperties, "SSLNegotiatedVersion");
		}
	}
}
