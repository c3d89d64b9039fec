/*
 * Runs a TLS session over an IByteStream using the Windows security-context calls in SSLSockFilter
 * and WinSSL. StartSession acquires or reuses credentials and, in client mode, sends the first
 * handshake token. Incoming bytes enter through ReceiveRecords into receiveBuffer, and
 * ProcessReceived then loops over ContinueHandshake or DecryptReceived until a step needs more
 * bytes, passing what is readable to stream.ReadBytes. Once the handshake completes, the peer
 * certificate is verified, InitStreamSizes sizes sendBuffer and SendApplicationData encrypts in
 * chunks. Setters take effect only at the next StartSession or handshake, and progress text goes
 * to the IChunkReceiver given to SetCallbacks, which StartSession and the handshake call without a
 * null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;
namespace SftpClient{
	internal sealed class SecureStream : RecordingSession, IChannelOps{
		/// <summary>
		/// Set by the static constructor when the OS version is 5.1; DecryptReceived then runs an
		/// extra check that can treat a decrypted record as the end of the session.
		/// </summary>
		public static bool IsWindowsXp;
		/// <summary>
		/// True only when the native NT version is 6.3 or later; StartHandshake drops the ALPN
		/// extension when this is false.
		/// </summary>
		public static bool SupportsAlpn;
        static SecureStream()
		{
			IsWindowsXp = false;
			SupportsAlpn = false;
			Version ver = System.Environment.OSVersion.Version;
			IsWindowsXp = ver.Major == 5 && ver.Minor == 1;
			// If the native version query throws, SupportsAlpn stays false and the type still
			// initializes.
			try
			{
				// The value packs the major version in the high 16 bits and the minor in the low
				// 16: for 6.3, major 6 and minor 3 give true; 6.2 gives false; 10.0 gives true.
				int win32NTVersion = RtlLib.GetWin32NTVersion();
				int minorVersion = win32NTVersion & 65535;
				int majorVersion = win32NTVersion >> 16;
				SupportsAlpn = majorVersion > 6 || (majorVersion == 6 && minorVersion >= 3);
			}
			catch (Exception)
			{
			}
		}
        /// <summary>
        /// True from handshake completion until the peer signals end of session; chooses whether
        /// decryptedLength or bufferedLength limits how much can be read.
        /// </summary>
        private bool isEncrypted = false;
        /// <summary>
        /// True from handshake completion until Shutdown sends its close token; SendApplicationData
        /// encrypts only while this is set and otherwise writes data as is.
        /// </summary>
        private bool sessionOpen = false;
        /// <summary>
        /// Set when the peer ends the session; once the buffer drains, the stream is switched back
        /// to blocking mode.
        /// </summary>
        private bool remoteClosed = false;
        /// <summary>
        /// While true, incoming bytes go to ContinueHandshake, SendApplicationData refuses data and
        /// HasPendingData reports nothing.
        /// </summary>
        private bool handshaking = false;
        private bool isClient = true;
        /// <summary>
        /// Set by DecryptReceived when the peer asks to renegotiate; ProcessReceived turns it back
        /// into handshaking, and on the client starts a new handshake.
        /// </summary>
        private bool renegotiateRequested = false;
        private bool allowResume = false;
        /// <summary>
        /// In server mode this adds a request flag to ContinueHandshake and makes the peer
        /// certificate be verified; it is also part of the key that decides whether cached
        /// credentials can be reused.
        /// </summary>
        private bool requireClientCert = true;
        private bool credentialOption = false;
        /// <summary>
        /// Chooses whether the certificate text passed to the receiver is the whole chain or only
        /// the peer's leaf certificate; SetCertificateRequested writes it.
        /// </summary>
        private bool reportFullChain = false;
        private bool renegotiationAllowed = true;
        /// <summary>
        /// Supplies the revocation modes and flags, the expected hash for the trusted-CA check, and
        /// Strict, which requires a resumed session.
        /// </summary>
        private ClientOptions options = new ClientOptions();
        private int credentialSetting = 0;
        private int protocolFlags = 0;
        private int policyFlags = 0;
        /// <summary>
        /// In encrypted mode, the first decryptedLength bytes of receiveBuffer are plaintext ready
        /// for reading; the bytes after them, up to bufferedLength, have not been decrypted yet.
        /// </summary>
        private int decryptedLength = 0;
        /// <summary>
        /// Count of bytes held at the start of receiveBuffer; every consumer shifts the rest of the
        /// buffer down to offset zero after taking bytes.
        /// </summary>
        private int bufferedLength = 0;
        /// <summary>
        /// The header, maximum message and trailer sizes come from InitStreamSizes and set the
        /// layout of sendBuffer: header space, then payload, then trailer space.
        /// </summary>
        private int headerSize = 0;
        private int maxMessageSize = 0;
        private int trailerSize = 0;
        private int chainFlags = 0;
        private string cipherSpec = "";
        private string serverName = "";
        private string certStoreName = "";
        private string alpnProtocols = "";
        private string negotiatedAlpn = "";
        /// <summary>
        /// Receives the negotiated version, cipher, key size and key-exchange entries from
        /// DescribeConnection and the cipher suite name from ContinueHandshake;
        /// GetNegotiatedVersion reads the version back.
        /// </summary>
        private Hashtable sessionInfo = new Hashtable(6 );
        private string trustedCertificatesPath = "";
        /// <summary>
        /// StartSession allocates 64 KiB for this, and ReceiveRecords grows it when incoming data
        /// does not fit.
        /// </summary>
        private byte[] receiveBuffer = null;
        private byte[] sendBuffer = null;
        /// <summary>
        /// Only SendApplicationData and ReceiveRecords take these locks, so one send and one
        /// receive can run at the same time, but not two of the same kind.
        /// </summary>
        private object sendLock = new object();
        private object receiveLock = new object();
        /// <summary>
        /// GetSession and SetSession expose this handle so another instance can reuse it when
        /// allowResume is set and its settings match.
        /// </summary>
        private CredentialsHandle credentials = null;
        private SecHandle context = null;
        private NativeCertificate localCertificate = null;
        private IByteStream stream = null;
        private IChunkReceiver receiver = null;
        /// <summary>
        /// Stores the role and certificate-policy settings; everything else keeps its field default
        /// until a setter or StartSession changes it.
        /// </summary>
        public SecureStream(bool isClient, bool credentialOption, int credentialSetting, string certStoreName, int policyFlags, bool allowResume, int chainFlags, bool reportFullChain) : base(new object())
		{
			this.isClient = isClient;
			this.credentialOption = credentialOption;
			this.credentialSetting = credentialSetting;
			this.certStoreName = certStoreName;
			this.policyFlags = policyFlags;
			this.allowResume = allowResume;
			this.chainFlags = chainFlags;
			this.reportFullChain = reportFullChain;
		}
        /// <summary>
        /// Releases the native security context if the session was never cleaned up; exceptions are
        /// swallowed because nothing can catch them on the finalizer thread.
        /// </summary>
        ~SecureStream()
		{
			try
			{
				DeleteContext();
			}
			catch
			{
			}
		}
		public void SetCipherSpec(string spec)
		{
			cipherSpec = spec;
		}
		public void SetServerName(string name)
		{
			serverName = name;
		}
		public void SetRequireClientCert(bool value)
		{
			requireClientCert = value;
		}
		public void SetLocalCertificate(NativeCertificate certificate)
		{
			localCertificate = certificate;
		}
		public object GetSession()
		{
			return credentials;
		}
		public void SetSession(object session)
		{
			credentials = (CredentialsHandle)session;
		}
		public void SetProtocolFlags(int flags)
		{
			protocolFlags = flags;
		}
		public void SetSessionCache(CertificateCache2 cache)
		{
		}
		/// <summary>
		/// Objects that do not implement IChunkReceiver are ignored, and any receiver set earlier
		/// stays in place.
		/// </summary>
		public void SetCallbacks(object callbacks)
		{
			if (callbacks is IChunkReceiver)
			{
				receiver = (IChunkReceiver)callbacks;
			}
		}
		public void SetAllowResume(bool value)
		{
			allowResume = value;
		}
		public void SetCertificateRequested(bool value)
		{
			reportFullChain = value;
		}
		public void SetRenegotiationAllowed(bool value)
		{
			renegotiationAllowed = value;
		}
		public object GetUnusedSession()
		{
			return context;
		}
		public void SetAlpnProtocols(string protocols)
		{
			alpnProtocols = protocols;
		}
		/// <summary>
		/// Returns the ALPN protocol taken from the server's ServerHello in ContinueHandshake;
		/// StartSession resets it to empty.
		/// </summary>
		public string GetRecordToFile()
		{
			return negotiatedAlpn;
		}
		public void SetOptions(ClientOptions value)
		{
			options = value;
		}
		public void SetTrustedCertificatesPath(string path)
		{
			trustedCertificatesPath = path;
		}
		public Hashtable GetSessionInfo()
		{
			return sessionInfo;
		}
		/// <summary>
		/// Resets per-session state, prepares credentials and, in client mode only, starts the
		/// handshake; a server waits for the ClientHello to arrive through ReceiveRecords.
		/// </summary>
		public void StartSession(IByteStream byteStream)
		{
			stream = byteStream;
			receiveBuffer = new byte[65536];
			remoteClosed = false;
			isEncrypted = sessionOpen = false;
			negotiatedAlpn = "";
			handshaking = true;
			try
			{
				// The local certificate handle is part of the credential match key, and zero
				// stands for no certificate.
				IntPtr intPtr = ((localCertificate == null) ? IntPtr.Zero : localCertificate.GetContextHandle());
				// A cached handle is reused only when resumption is allowed and every setting
				// matches; on a mismatch it is disposed so a new one is acquired below.
				if (allowResume && credentials != null)
				{
					bool flag = credentials.Matches(protocolFlags, isClient, requireClientCert, credentialOption, credentialSetting, cipherSpec, certStoreName, intPtr);
					if (!flag)
					{
						credentials.Dispose();
						credentials = null;
					}
				}
				// Configure records the settings on the new handle so a later Matches call can
				// compare against them.
				if (!(allowResume && credentials != null))
				{
					try
					{
						SecHandle credential = null;
						if (credentials != null)
						{
							credentials.Dispose();
							credentials = null;
						}
						credential = CertLib.AcquireCredentials(protocolFlags, isClient, requireClientCert, credentialOption, credentialSetting, cipherSpec, certStoreName, intPtr, null);
						credentials = new CredentialsHandle(credential);
						credentials.Configure(protocolFlags, isClient, requireClientCert, credentialOption, credentialSetting, cipherSpec, certStoreName, intPtr);
						receiver.ReceiveMessage(DescribeProtocols(protocolFlags));
					}
					catch (NSSystemException ex4)
					{
						// The outer catch wraps every exception again, including this
						// EngineException, so callers of StartSession always see an
						// EngineException.
						throw new EngineException(ex4, 273, ex4.Message);
					}
				}
				else
				{
					receiver.ReceiveMessage("Resuming previous SSL session.");
				}
				bool flag2 = isClient;
				if (flag2)
				{
					receiver.ReceiveMessage("Starting secure channel handshake.");
					StartHandshake();
				}
				// Sets the processed mark equal to the buffered count before any handshake data
				// has arrived.
				decryptedLength = bufferedLength;
			}
			catch (Exception ex)
			{
				throw new EngineException(ex );
			}
		}
		/// <summary>
		/// Encrypted mode reports decrypted plaintext; with no encryption and no handshake, raw
		/// buffered bytes count; during a handshake nothing is reported.
		/// </summary>
		public bool HasPendingData()
		{
			if (isEncrypted)
			{
				return decryptedLength > 0;
			}
			if (!handshaking)
			{
				return bufferedLength > 0;
			}
			return false;
		}
		/// <summary>
		/// Copies from the front of receiveBuffer and shifts the rest down. Example: bufferedLength
		/// 100, decryptedLength 40, count 64 gives count 40, after which 60 bytes remain buffered
		/// and decryptedLength is 0.
		/// </summary>
		public int ReadPendingData(byte[] buffer, int offset, int count)
		{
			count = Math.Min(buffer.Length - offset, count);
			if (isEncrypted)
			{
				count = Math.Min(decryptedLength, count);
			}
			else
			{
				count = Math.Min(bufferedLength, count);
			}
			Array.Copy(receiveBuffer, 0, buffer, offset, count);
			Array.Copy(receiveBuffer, count, receiveBuffer, 0, bufferedLength - count);
			bufferedLength -= count;
			if (isEncrypted)
			{
				decryptedLength -= count;
			}
			// Once the peer has closed and nothing is left to read, the close token is sent and
			// the stream is returned to blocking mode.
			if (remoteClosed)
			{
				if (bufferedLength == 0)
				{
					Shutdown();
					stream.SetBlocking(true);
				}
			}
			return count;
		}
		/// <summary>
		/// When the free space is too small, the buffer grows to fit exactly one extra byte.
		/// Example: length 65536, 65000 buffered, 1000 arriving gives a new length of 66001.
		/// </summary>
		public void ReceiveRecords(byte[] data, int offset, int count)
		{
			lock (receiveLock)
			{
				if (count > receiveBuffer.Length - bufferedLength)
				{
					byte[] array = new byte[bufferedLength + count + 1];
					Array.Copy(receiveBuffer, 0, array, 0, receiveBuffer.Length);
					receiveBuffer = array;
				}
				Array.Copy(data, offset, receiveBuffer, bufferedLength, count);
				// A count of zero is treated as the remote end disconnecting.
				ProcessReceived(count);
			}
		}
		/// <summary>
		/// Drives the session after new bytes are appended: handshake steps or decryption run until
		/// one returns false, then the readable bytes are offered to stream.ReadBytes.
		/// </summary>
		private void ProcessReceived(int count)
		{
			// Zero bytes during a handshake end the handshake state with a message; outside a
			// handshake nothing changes, and delivery below still runs.
			if (count == 0)
			{
				bool flag = handshaking;
				if (flag)
				{
					string text = "Remote end disconnected during SSL handshake.";
					receiver.ReceiveMessage(text);
					handshaking = false;
				}
			}
			else
			{
				bufferedLength += count;
				bool flag2 = handshaking;
				if (flag2)
				{
					receiver.ReceiveMessage("Receiving " + count.ToString() + " bytes of handshake data.");
				}
				// Both ContinueHandshake and DecryptReceived return true only while undecrypted
				// bytes remain or another handshake round is needed, so the loop stops when more
				// input must arrive.
				bool flag3 = isEncrypted || handshaking;
				while (flag3)
				{
					// A renegotiation request raised by the previous decryption switches the loop
					// into handshake mode for the bytes still buffered.
					bool flag4 = renegotiateRequested;
					if (flag4)
					{
						handshaking = true;
						renegotiateRequested = false;
					}
					bool flag5 = handshaking;
					if (flag5)
					{
						flag3 = ContinueHandshake();
					}
					else
					{
						bool flag6 = isEncrypted;
						if (flag6)
						{
							flag3 = DecryptReceived();
						}
					}
				}
			}
			// A request still pending after the loop starts a new handshake at once if this side
			// is the client; a server just waits for the peer's next hello.
			bool flag7 = renegotiateRequested;
			if (flag7)
			{
				bool flag8 = isClient;
				if (flag8)
				{
					StartHandshake();
				}
				handshaking = true;
				renegotiateRequested = false;
			}
			// stream.ReadBytes reports how many bytes it took, and those bytes are removed from
			// the front. Example: decryptedLength 40, bufferedLength 100, 30 taken leaves
			// decryptedLength 10 and bufferedLength 70.
			bool flag9 = !handshaking;
			if (flag9)
			{
				int num = (isEncrypted ? decryptedLength : bufferedLength);
				num = stream.ReadBytes(receiveBuffer, 0, num);
				bool flag10 = isEncrypted;
				if (flag10)
				{
					decryptedLength -= num;
				}
				bufferedLength -= num;
				Array.Copy(receiveBuffer, num, receiveBuffer, 0, bufferedLength);
			}
			// Once the peer has closed and every buffered byte has been consumed, the stream goes
			// back to blocking mode.
			bool flag11 = remoteClosed;
			if (flag11)
			{
				bool flag12 = bufferedLength == 0;
				if (flag12)
				{
					stream.SetBlocking(true);
				}
			}
		}
		/// <summary>
		/// Encrypts and writes application data while the session is open, or writes it unchanged
		/// otherwise. The mode value controls the extra WriteAll call made after each chunk.
		/// </summary>
		public void SendApplicationData(byte[] data, int offset, int count, int mode)
		{
			lock (sendLock)
			{
				CheckPendingErrorsAndEvents();
				bool flag = handshaking;
				// Data is refused with a SocketException while a handshake is in progress.
				if (flag)
				{
					throw new SocketException(10035);
				}
				bool flag2 = sessionOpen;
				if (flag2)
				{
					// Data is cut into chunks no larger than maxMessageSize. Example:
					// maxMessageSize 16384 and count 40000 give chunks of 16384, 16384 and 7232,
					// and each is encrypted in place after the header space in sendBuffer.
					int num = 0;
					while (count > 0)
					{
						int num2 = Math.Min(count, maxMessageSize);
						Array.Copy(data, offset, sendBuffer, headerSize, num2);
						int num3 = 0;
						try
						{
							num3 = SSLSockFilter.Encrypt(sendBuffer, headerSize, trailerSize, num2, context);
						}
						catch (NSSystemException ex4)
						{
							throw new EngineException(ex4, 283, ex4.Message);
						}
						// Encrypt returns the full record length, header and trailer included; the
						// plaintext length is passed along as the last argument.
						stream.WriteBlock(sendBuffer, 0, num3, 1, num2);
						bool flag3 = mode == 2;
						// Mode 2 also passes a copy of the plaintext chunk to WriteAll, and mode 3
						// calls WriteAll with null.
						if (flag3)
						{
							byte[] array = new byte[num2];
							Array.Copy(data, offset, array, 0, num2);
							stream.WriteAll(array);
						}
						else
						{
							bool flag4 = mode == 3;
							if (flag4)
							{
								stream.WriteAll(null);
							}
						}
						count -= num2;
						offset += num2;
						num += num2;
					}
				}
				else
				{
					// Before the session opens or after it closes, the data goes out unencrypted
					// with the caller's mode.
					stream.WriteBlock(data, offset, count, mode, count);
				}
			}
		}
		/// <summary>
		/// Creates the client's first handshake token, optionally carrying the ALPN list, and sends
		/// it. A negative status clears handshaking and throws error 276; other statuses send
		/// nothing.
		/// </summary>
		private void StartHandshake()
		{
			SecBuffer secBuffer = default(SecBuffer);
			uint num = 49436u;
			uint num2 = 0u;
			ulong num3 = 0uL;
			int num4 = 0;
			byte[] array = BuildAlpnExtension();
			bool flag = array != null;
			if (flag)
			{
				// When ALPN is requested on a system without support, the extension is dropped
				// with a warning and the handshake goes on without it.
				bool flag2 = !SupportsAlpn;
				if (flag2)
				{
					array = null;
					bool flag3 = receiver != null;
					if (flag3)
					{
						receiver.ReceiveMessage("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
					}
				}
			}
			if (array == null)
			{
				num4 = SSLSockFilter.InitalizeSecurityContext(credentials.GetHandle(), serverName, num, ref num2, ref num3, ref context, null, 0u, ref secBuffer);
			}
			else
			{
				num4 = SSLSockFilter.InitalizeSecurityContext(credentials.GetHandle(), serverName, num, ref num2, ref num3, ref context, array, 18u, ref secBuffer);
			}
			// The token is sent only for this one status, and only when the output buffer is
			// non-empty with a non-null pointer; the native buffer is freed even if sending
			// throws.
			bool flag4 = num4 == 590610L && secBuffer.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(secBuffer) != IntPtr.Zero;
			if (flag4)
			{
				try
				{
					bool flag5 = receiver != null;
					if (flag5)
					{
						receiver.ReceiveMessage(DescribeCipherSuites(SSLSockFilter.GetBuffer(secBuffer)));
						receiver.ReceiveMessage("Sending " + secBuffer.cbBuffer.ToString() + " bytes of handshake data.");
					}
					SendToken(secBuffer);
					handshaking = true;
				}
				finally
				{
					SSLSockFilter.FreeContextBuffer(secBuffer);
				}
			}
			else if (num4 < 0)
			{
				handshaking = false;
				throw new EngineException(276, string.Format("Error during handshake: {0}", NSSystem.FormatMessage(num4)));
			}
		}
		/// <summary>
		/// Feeds the buffered handshake bytes to the security context, logs the negotiated hello
		/// details, sends any reply token and, on completion, verifies the peer certificate. The
		/// return value tells ProcessReceived whether to run another step.
		/// </summary>
		private bool ContinueHandshake()
		{
			SecBufferDesc secBufferDesc = default(SecBufferDesc);
			SecBufferDesc secBufferDesc2 = default(SecBufferDesc);
			SecBuffer[] array = new SecBuffer[2];
			SecBuffer secBuffer = default(SecBuffer);
			uint num = 49436u;
			uint num2 = 0u;
			ulong num3 = 0uL;
			int num4 = 0;
			num = 49436u;
			// flag is true in server mode, and text names the peer: "server" when this side is the
			// client, and "client" otherwise.
			bool flag = !isClient;
			string peerName;
			if (!flag)
			{
				peerName = "server";
			}
			else
			{
				peerName = "client";
			}
			string text = peerName;
			// A server that requires a client certificate adds one more request flag to the
			// context flags.
			bool flag2 = flag && requireClientCert;
			if (flag2)
			{
				num |= 2U;
			}
			num4 = SSLSockFilter.GetSecurityContext(receiveBuffer, array, num, credentials.GetHandle(), flag, bufferedLength, decryptedLength, ref secBuffer, ref context, ref num2, ref num3);
			// Work goes on after success, after the continuation status, or after an error whose
			// returned attributes have bit 16384 set, so any output token produced is still sent.
			bool flag3 = num4 == 0 || num4 == 590610 || (num4 < 0 && (num2 & 16384u) != 0u);
			bool flag17;
			bool result;
			if (flag3)
			{
				bool isServer = flag;
				if (isServer)
				{
					// On the server, a record with handshake type 1 is logged only when an output
					// token exists and ValidateClientHello accepts the hello; the version and
					// cipher come from parsing that output token.
					bool flag5 = GetHandshakeType(receiveBuffer) == 1;
					if (flag5)
					{
						int helloLength = 0;
						bool flag7;
						if (secBuffer.cbBuffer != 0)
						{
							flag7 = ValidateClientHello(receiveBuffer, ref helloLength);
						}
						else
						{
							flag7 = false;
						}
						bool flag8 = flag7;
						if (flag8)
						{
							receiver.ReceiveMessage(DescribeCipherSuites(receiveBuffer));
							ServerHello hello = ParseServerHello(SSLSockFilter.GetBuffer(secBuffer));
							receiver.ReceiveMessage("Selected TLS Version: " + hello.GetVersionName());
							receiver.ReceiveMessage("Selected Cipher Suite: " + hello.GetCipherName());
							try
							{
								// Keeps the cipher name up to the character before its first "(":
								// "Name (x)" becomes "Name". A name without "(" makes Substring
								// throw, and the catch skips storing it.
								string value = hello.GetCipherName().Substring(0, hello.GetCipherName().IndexOf("(", StringComparison.Ordinal) - 1);
								ThreadHelper.e(sessionInfo, "SSLNegotiatedCipherSuite", value);
							}
							catch (Exception)
							{
							}
						}
					}
				}
				else
				{
					// On the client, a record with handshake type 2 is parsed for the version,
					// cipher and ALPN protocol chosen by the server.
					bool flag9 = GetHandshakeType(receiveBuffer) == 2;
					if (flag9)
					{
						ServerHello hello = ParseServerHello(receiveBuffer);
						bool flag10 = hello != null;
						if (flag10)
						{
							receiver.ReceiveMessage("Selected TLS Version: " + hello.GetVersionName());
							receiver.ReceiveMessage("Selected Cipher Suite: " + hello.GetCipherName());
							try
							{
								negotiatedAlpn = hello.GetAlpnProtocol();
								string value = hello.GetCipherName().Substring(0, hello.GetCipherName().IndexOf("(", StringComparison.Ordinal) - 1);
								ThreadHelper.e(sessionInfo, "SSLNegotiatedCipherSuite", value);
							}
							catch (Exception)
							{
							}
						}
					}
				}
				bool flag11;
				// Any reply token is sent, and its native buffer is freed even if sending throws.
				if (secBuffer.cbBuffer != 0)
				{
					flag11 = SSLSockFilter.GetPVBuffer(secBuffer) != IntPtr.Zero;
				}
				else
				{
					flag11 = false;
				}
				bool flag12 = flag11;
				if (flag12)
				{
					try
					{
						receiver.ReceiveMessage("Sending " + secBuffer.cbBuffer.ToString() + " bytes of handshake data.");
						SendToken(secBuffer);
					}
					finally
					{
						SSLSockFilter.FreeContextBuffer(secBuffer);
					}
				}
			}
			// This status returns false without touching the counters, so the partial bytes stay
			// buffered until the next ReceiveRecords call.
			bool flag13 = num4 == -2146893032;
			if (flag13)
			{
				flag17 = false;
			}
			else
			{
				// Any other negative status reports error 276 through FinishHandshake and aborts
				// the connection.
				bool flag14 = num4 < 0;
				if (flag14)
				{
					string text2 = string.Format("Error during handshake: {0}", NSSystem.FormatMessage(num4));
					handshaking = false;
					FinishHandshake(new EngineException(276, text2));
					Abort();
				}
				// SaveExtra then recomputes bufferedLength from the buffer array that the context
				// call filled in.
				bufferedLength = decryptedLength;
				SSLSockFilter.SaveExtra(receiveBuffer, array, ref bufferedLength);
				// Status zero means the handshake is complete.
				bool flag15 = num4 == 0;
				if (flag15)
				{
					// Verification runs on every client, and on a server only when it requires a
					// client certificate.
					bool flag16 = isClient || requireClientCert;
					if (flag16)
					{
						IntPtr intPtr = IntPtr.Zero;
						string text3 = null;
						string text4 = null;
						string text5 = null;
						string text6 = null;
						string text7 = "";
						try
						{
							// Retrieves the peer's certificate context; if that fails, error 280
							// is reported and num4 stays non-zero, so the receiver below is told
							// verification failed.
							num4 = SSLSockFilter.QueryContextAttributes(context, ref intPtr);
							bool flag18 = num4 != 0;
							if (flag18)
							{
								string text8 = "Can't find " + text + " certificate. Error " + num4.ToString("X8");
								receiver.ReceiveMessage(text8);
								ReportError(new EngineException(280, text8));
							}
							else
							{
								// A client checks against serverName with auth type 2; a server
								// passes an empty host name and auth type 1.
								num4 = VerifyCertificate(intPtr, (!flag) ? serverName : "", (uint)((!flag) ? 2 : 1), ref text3, ref text4, ref text5, ref text6, ref text7);
								// For this one status, when the high policy bit is still clear and
								// serverName is non-empty, a result of F from CertEncoder.z reruns
								// verification with the high bit set, then clears it again.
								bool flag19 = num4 == -2146762481 && (policyFlags & 2147483648L) == 0;
								if (flag19)
								{
									bool flag20 = !StringHelper.AN(serverName);
									if (flag20)
									{
										try
										{
											NativeCertificate certificate = new NativeCertificate(StringHelper.Ay(text6));
											bool flag21 = CertEncoder.z(serverName, certificate, null) == CertPolicyResult.F;
											if (flag21)
											{
												policyFlags |= int.MinValue ;
												num4 = VerifyCertificate(intPtr, (!flag) ? serverName : "", (uint)((!flag) ? 2 : 1), ref text3, ref text4, ref text5, ref text6, ref text7);
												policyFlags &= int.MaxValue;
											}
										}
										catch (Exception)
										{
										}
									}
								}
								// With a successful chain and a non-zero primary or secondary
								// mode, the first certificate of the chain is checked with
								// CertEncoder.o; a non-zero result sets status 1359 and takes the
								// status text from array3.
								bool flag22;
								if (num4 == 0)
								{
									flag22 = options.PrimaryMode > 0 || options.SecondaryMode > 0;
								}
								else
								{
									flag22 = false;
								}
								bool flag23 = flag22;
								if (flag23)
								{
									int checkFlags = options.GetFlags();
									List<NativeCertificate> list = CertEncoder.Do(text7);
									string[] array2 = new string[1];
									string[] array3 = new string[1];
									uint num5 = CertEncoder.o(list[0], "", text7, "", 0, array2, array3, checkFlags);
									bool flag24 = num5 == 0;
									if (flag24)
									{
										receiver.ReceiveMessage("OCSP/CRL check OK.");
										num4 = 0;
										text3 = "OK";
									}
									else
									{
										num4 = 1359;
										text3 = array3[0];
										receiver.ReceiveMessage(text3);
										ReportError(new EngineException(280, "OCSP/CRL check failed"));
									}
								}
								bool flag25;
								if (num4 != 0)
								{
									flag25 = !StringHelper.AN(trustedCertificatesPath);
								}
								else
								{
									flag25 = false;
								}
								bool flag26 = flag25;
								if (flag26)
								{
									// The first list entry is passed on its own, while entries
									// from index 1 onward are joined into text9, each followed by
									// "\r\n".
									List<NativeCertificate> list = CertEncoder.Do(text7);
									string text9 = "";
									for (int i = 1; i < list.Count; i++)
									{
										text9 += StringHelper.AI(list[i].GetEncoded());
										text9 += "\r\n";
									}
									string[] array4 = new string[1];
									string[] array5 = new string[1];
									// This runs only after an earlier failure. Success against the
									// configured trusted CA path, with the host name (unless the
									// high policy bit skips it) and any configured revocation check
									// passing, overrides the system verdict and sets the status
									// text to "OK".
									uint num6 = CertEncoder.a(list[0], text9, trustedCertificatesPath, options.ExpectedHash, "", 0, array4, array5, 0, true, "");
									bool flag27 = num6 == 0 && (flag || (policyFlags & 2147483648L) != 0 || StringHelper.AN(serverName) || CertEncoder.z(serverName, list[0], null) == CertPolicyResult.F) && ((options.PrimaryMode <= 0 && options.SecondaryMode <= 0) || CertEncoder.o(list[0], "", text7, "", 0, array4, array5, options.GetFlags()) == 0);
									if (flag27)
									{
										receiver.ReceiveMessage("Verified certificate chain with trusted CA certificates successfully");
										num4 = 0;
										text3 = "OK";
									}
									else
									{
										receiver.ReceiveMessage("Verification of certificate chain with trusted CA certificates failed");
									}
								}
								// A failure still left at this point is logged and reported as
								// error 280, but the final decision is left to the receiver below.
								bool flag28 = num4 != 0;
								if (flag28)
								{
									string text10 = "Error verifying " + text + " certificate: " + num4.ToString("X8");
									receiver.ReceiveMessage(text10);
									ReportError(new EngineException(280, text10));
								}
							}
							// The receiver gets the certificate text, subject, issuer and status,
							// plus a one-element flag that starts as the verification result; if
							// the receiver leaves it false, the handshake ends with an error.
							bool[] array6 = new bool[1];
							array6[0] = num4 == 0;
							bool[] array7 = array6;
							receiver.ProcessHandshake(StringHelper.Ay(text6), text4, text5, text3, array7);
							bool flag29 = !array7[0];
							if (flag29)
							{
								receiver.ReceiveMessage(text + " certificate verification failed. Aborting connection...");
								Exception ex4 = new SystemException(text + " certificate verification failed. Connection aborted.");
								FinishHandshake(ex4);
								result = false;
								return result;
							}
						}
						finally
						{
							// The certificate context is freed on every path, the early return
							// above included.
							bool flag30 = intPtr != IntPtr.Zero;
							if (flag30)
							{
								WinSSL.CertFreeCertificateContext(intPtr);
							}
						}
					}
					// Marking the session open before InitStreamSizes is safe because sendBuffer
					// is only used after this method returns; DescribeConnection fills sessionInfo
					// here.
					handshaking = false;
					isEncrypted = sessionOpen = true;
					receiver.ReceiveMessage(DescribeConnection());
					InitStreamSizes();
					// With Strict set, a session that was not resumed ends the handshake with
					// error 293; if the query fails, the structure keeps its default flags and the
					// check fails as well.
					bool requireResumption = options.Strict;
					if (requireResumption)
					{
						SecPkgContext_SessionInfo secPkgContext_SessionInfo = default(SecPkgContext_SessionInfo);
						bool flag33 = SSLSockFilter.QueryContextAttributes(context, ref secPkgContext_SessionInfo) != 0;
						if (flag33)
						{
							receiver.ReceiveMessage("Failed to query session infomartion");
						}
						bool flag34 = secPkgContext_SessionInfo.dwFlags != 1u;
						if (flag34)
						{
							FinishHandshake(new EngineException(293, "TLS session is not resumed"));
							result = false;
							return result;
						}
					}
					FinishHandshake(null);
				}
				// For this status, logged as a client certificate request, the method returns true
				// so the loop runs another handshake step.
				bool flag35 = num4 == 590624;
				if (flag35)
				{
					receiver.ReceiveMessage("Client certificate requested from server.");
					bool flag36 = isClient && localCertificate == null;
					if (flag36)
					{
						receiver.ReceiveMessage("Client certificate is not specified.");
					}
					flag17 = true;
				}
				else
				{
					// Otherwise another step is worth running only while undecrypted bytes remain.
					flag17 = (bufferedLength > decryptedLength);
				}
			}
			result = flag17;
			return result;
		}
		/// <summary>
		/// Turns a certificate context into text: the DER bytes pass through StringHelper.o and
		/// StringHelper.D with the label "CERTIFICATE", and empty DER throws.
		/// </summary>
		private string GetCertificatePem(IntPtr pCerContext)
		{
			byte[] dEREncoded = CertLib.GetDEREncoded(pCerContext);
			bool flag = dEREncoded == null || dEREncoded.Length == 0;
			if (flag)
			{
				throw new Exception();
			}
			byte[] array = StringHelper.D(StringHelper.o(dEREncoded), "CERTIFICATE");
			return StringHelper.AI(array);
		}
		/// <summary>
		/// Decrypts the next record in place and handles end of session, renegotiation and errors.
		/// It returns true only while encryption is still on and undecrypted bytes remain.
		/// </summary>
		private bool DecryptReceived()
		{
			SecBuffer[] array = new SecBuffer[4];
			int num = SSLSockFilter.DecryptData(array, context, receiveBuffer, decryptedLength, bufferedLength);
			// This status returns false with the counters unchanged, so the partial record waits
			// for more bytes.
			bool flag = num == -2146893032;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				// Only on version 5.1: after a successful decrypt, the first buffer of type 1 with
				// zero length ends the scan, and if the byte at decryptedLength is 21 the result
				// is handled as end of session.
				bool flag2 = IsWindowsXp;
				if (flag2)
				{
					bool flag4 = num == 0;
					if (flag4)
					{
						for (int i = 1; i < array.Length; i++)
						{
							bool flag5;
							if (array[i].BufferType == 1U)
							{
								flag5 = (array[i].cbBuffer == 0);
							}
							else
							{
								flag5 = false;
							}
							bool flag6 = flag5;
							if (flag6)
							{
								bool flag7 = receiveBuffer[decryptedLength] == 21;
								if (flag7)
								{
									num = 590615;
								}
								break;
							}
						}
					}
				}
				// End of session stops decryption, so the method returns false, and Shutdown sends
				// the close token if the session is still open.
				bool flag8 = num == 590615;
				if (flag8)
				{
					remoteClosed = true;
					isEncrypted = false;
					receiver.ReceiveMessage("Remote end signaled end of session.");
					bool flag9 = sessionOpen;
					if (flag9)
					{
						Shutdown();
					}
				}
				else
				{
					// A renegotiation request is honored when allowed, or always when "TLS1.3" is
					// the version stored by DescribeConnection; otherwise a non-fatal alert with
					// description 100 is sent.
					bool flag10 = num == 590625;
					if (flag10)
					{
						bool flag11;
						if (renegotiationAllowed)
						{
							flag11 = true;
						}
						else
						{
							flag11 = GetNegotiatedVersion().Equals("TLS1.3", StringComparison.Ordinal);
						}
						bool flag12 = flag11;
						if (flag12)
						{
							renegotiateRequested = true;
							receiver.ReceiveMessage("Renegotiate.");
						}
						else
						{
							receiver.ReceiveMessage("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
							SendAlert(false, 100);
						}
					}
					else
					{
						// Any other failure aborts first when renegotiation is disabled, then
						// throws error 284.
						bool flag13 = num != 0;
						if (flag13)
						{
							bool flag14 = !renegotiationAllowed;
							if (flag14)
							{
								Abort();
							}
							string text = "Error decrypting data: " + NSSystem.FormatMessage(num);
							throw new EngineException(284, text);
						}
					}
				}
				// LocateData updates both counters from the decrypted buffers, and only then can
				// the leftover-bytes check be made.
				SSLSockFilter.LocateData(receiveBuffer, array, ref decryptedLength, ref bufferedLength);
				bool flag15 = isEncrypted;
				if (flag15)
				{
					result = (bufferedLength > decryptedLength);
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Builds the peer's certificate chain, checks it against policy and returns the policy
		/// error code, with 0 meaning success. It also fills status, subject, issuer, the chain
		/// text appended to the caller's string, and the certificate text to report.
		/// </summary>
		private int VerifyCertificate(IntPtr certContext, string hostName, uint authType, ref string status, ref string subject, ref string issuer, ref string certificate, ref string chain)
		{
			IntPtr intPtr = IntPtr.Zero;
			certificate = "";
			int result;
			try
			{
				subject = CertLib.GetSubject(certContext);
				issuer = CertLib.GetIssuer(certContext);
				int num = 0;
				try
				{
					// A failure to build the chain is thrown through Raise as an EngineException.
					intPtr = CertMgrLib.GetChainContext(certContext, chainFlags);
				}
				catch (NSSystemException ex4)
				{
					num = 274;
					Raise(new EngineException(ex4));
					result = num;
					return result;
				}
				CERT_CHAIN_POLICY_STATUS cERT_CHAIN_POLICY_STATUS = default(CERT_CHAIN_POLICY_STATUS);
				bool flag4 = SSLSockFilter.VerifyCertificateChainPolicy(hostName, intPtr, authType, policyFlags, ref cERT_CHAIN_POLICY_STATUS);
				bool flag = !flag4;
				// When the policy call itself fails, Raise throws error 275 with the last system
				// error text.
				if (flag)
				{
					num = 275;
					string text = "Cannot verify certificate chain: " + NSSystem.FormatLastError();
					Raise(new EngineException(275, text));
					result = num;
				}
				else
				{
					num = (int)cERT_CHAIN_POLICY_STATUS.dwError;
					// The status text is the host name, the code in hex and a description, or just
					// "OK" for zero. Example: an unknown code 0x12345678 for host h gives "h
					// [12345678] (unknown status code)".
					status = hostName + " [" + cERT_CHAIN_POLICY_STATUS.dwError.ToString("X8") + "] ";
					switch (cERT_CHAIN_POLICY_STATUS.dwError)
					{
					case 0u:
						status = "OK";
						break;
					case 2148098052u:
						status += "The signature of the certificate cannot be verified.";
						break;
					case 2148098073u:
						status += "The certificate's basic constraints are invalid or missing.";
						break;
					case 2148081680u:
						status += "The certificate or signature has been revoked.";
						break;
					case 2148081683u:
						status += "Since the revocation server was offline, the called function was not able to complete the revocation check.";
						break;
					case 2148204801u:
						status += "A required certificate is not within its validity period.";
						break;
					case 2148204802u:
						status += "The validity periods of the certification chain do not nest correctly.";
						break;
					case 2148204803u:
						status += "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
						break;
					case 2148204806u:
						status += "A certificate is being used for a non permitted purpose.";
						break;
					case 2148204809u:
						status += "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
						break;
					case 2148204810u:
						status += "A chain of certificates was not correctly created.";
						break;
					case 2148204812u:
						status += "A certificate in the chain has been explicitly revoked by its issuer.";
						break;
					case 2148204813u:
						status += "The root certificate is a testing certificate and policy settings disallow test certificates.";
						break;
					case 2148204814u:
						status += "The revocation process could not continue. The certificates could not be checked.";
						break;
					case 2148204815u:
						status += "The certificate's CN name does not match the passed value.";
						break;
					case 2148204816u:
						status += "The certificate is not valid for the requested usage.";
						break;
					default:
						status += "(unknown status code)";
						break;
					}
					// Appends every certificate of every simple chain, separated by "\r\n"; the
					// inner walk stops early at a null certificate context.
					bool flag5 = intPtr != IntPtr.Zero;
					if (flag5)
					{
						IntPtr intPtr2 = CertMgrLib.GetChain(intPtr);
						int chainCount = CertMgrLib.GetChainCount(intPtr);
						for (int i = 0; i < chainCount; i++)
						{
							IntPtr chainElem = CertMgrLib.GetChainElem(intPtr2);
							int chainElemCount = CertMgrLib.GetChainElemCount(intPtr2);
							for (int j = 0; j < chainElemCount && CertMgrLib.GetCertContext(chainElem) != IntPtr.Zero; j++)
							{
								IntPtr elementContext = CertMgrLib.GetCertContext(chainElem);
								bool flag6 = chain.Length > 0;
								if (flag6)
								{
									chain += "\r\n";
								}
								chain += GetCertificatePem(elementContext);
								chainElem = CertMgrLib.GetNextChainElem(chainElem);
							}
							intPtr2 = CertMgrLib.GetNextChain(intPtr2);
						}
					}
					// With reportFullChain the whole chain is reported; otherwise only the peer's
					// own certificate is.
					bool flag7 = reportFullChain;
					if (flag7)
					{
						certificate = chain;
					}
					else
					{
						certificate = GetCertificatePem(certContext);
					}
					result = num;
				}
			}
			finally
			{
				// The chain context is freed on every path, exceptions included.
				bool flag8 = intPtr != IntPtr.Zero;
				if (flag8)
				{
					WinSSL.CertFreeCertificateChain(intPtr);
				}
			}
			return result;
		}
		/// <summary>
		/// Reads the record header, maximum message and trailer sizes and sizes sendBuffer to hold
		/// one record. Example: 5, 16384 and 36 give a 16425-byte buffer. A failed query throws a
		/// SystemException with the status in hex.
		/// </summary>
		private void InitStreamSizes()
		{
			SecPkgContext_StreamSizes secPkgContext_StreamSizes = default(SecPkgContext_StreamSizes);
			int num = SSLSockFilter.QueryContextAttributes(context, ref secPkgContext_StreamSizes);
			bool flag = num != 0;
			if (flag)
			{
				Raise(new SystemException("Could not retrieve needed SSL parameters from the system: 0x" + num.ToString("x")));
			}
			else
			{
				headerSize = secPkgContext_StreamSizes.cbHeader;
				maxMessageSize = secPkgContext_StreamSizes.cbMaximumMessage;
				trailerSize = secPkgContext_StreamSizes.cbTrailer;
				try
				{
					sendBuffer = new byte[headerSize + maxMessageSize + trailerSize];
					return;
				}
				catch (SystemException ex)
				{
					Raise(ex);
					return;
				}
			}
		}
		/// <summary>
		/// Reports an error without throwing: non-engine errors are wrapped, then given to the
		/// stream and, when the receiver implements ICharsetProvider, raised there as well.
		/// </summary>
		private void ReportError(Exception error)
		{
			EngineException engineError;
			bool flag = error is EngineException;
			if (flag)
			{
				engineError = (EngineException)error;
			}
			else
			{
				engineError = new EngineException(error );
			}
			bool flag2 = stream != null;
			if (flag2)
			{
				stream.SetCallback(engineError );
			}
			bool flag3 = receiver != null;
			if (flag3)
			{
				ICharsetProvider provider = receiver as ICharsetProvider;
				bool flag4 = provider != null;
				if (flag4)
				{
					provider.RaiseError(engineError.S(), error.Message);
				}
			}
		}
		/// <summary>
		/// Copies the native token into a managed array and writes all of it with mode 1; nothing
		/// is sent when there is no stream.
		/// </summary>
		private void SendToken(SecBuffer token)
		{
			byte[] buffer = SSLSockFilter.GetBuffer(token);
			bool flag = stream != null;
			if (flag)
			{
				stream.WriteBlock(buffer, 0, buffer.Length, 1, buffer.Length);
			}
		}
		private void DeleteContext()
		{
			bool flag = context != null;
			if (flag)
			{
				WinSSL.DeleteSecurityContext(context);
				context = null;
			}
		}
		/// <summary>
		/// Runs only while the session is open. It applies the shutdown control token, then asks
		/// the context for the close message and sends it if one is produced.
		/// </summary>
		private void Shutdown()
		{
			bool flag = sessionOpen;
			if (flag)
			{
				SecBuffer secBuffer = default(SecBuffer);
				// With no context, or when applying the control token fails, nothing is sent and
				// sessionOpen stays true.
				bool flag2 = context == null || SSLSockFilter.ApplyControlToken(ref secBuffer, ref context) < 0;
				if (!(flag2))
				{
					uint num = 49436u;
					uint num2 = 0u;
					ulong num3 = 0UL;
					int num4 = SSLSockFilter.InitalizeSecurityContext(credentials.GetHandle(), serverName, num, ref num2, ref num3, ref context, null, 0u, ref secBuffer);
					bool flag3 = num4 >= 0;
					if (flag3)
					{
						bool flag4 = SSLSockFilter.GetPVBuffer(secBuffer) != IntPtr.Zero && secBuffer.cbBuffer != 0;
						if (flag4)
						{
							try
							{
								SendToken(secBuffer);
							}
							finally
							{
								SSLSockFilter.FreeContextBuffer(secBuffer);
							}
						}
					}
					sessionOpen = false;
				}
			}
		}
		/// <summary>
		/// Exceptions from Shutdown are passed to this object's ICharsetProvider.I instead of being
		/// thrown.
		/// </summary>
		public void CloseSession()
		{
			try
			{
				Shutdown();
			}
			catch (Exception ex)
			{
				((ICharsetProvider)this).I(ex);
			}
		}
		/// <summary>
		/// Closes the session and, when the receiver is a ClientConnection2, tells it that TLS was
		/// aborted.
		/// </summary>
		private void Abort()
		{
			CloseSession();
			bool flag = receiver != null;
			if (flag)
			{
				bool flag2 = receiver is ClientConnection2;
				if (flag2)
				{
					((ClientConnection2)receiver).OnTlsAborted();
				}
			}
		}
		/// <summary>
		/// Builds an alert through the context, marking this side as server when it is not the
		/// client; a negative status throws, and a non-empty token is sent and then freed.
		/// </summary>
		private void SendAlert(bool fatal, int description)
		{
			SecBuffer secBuffer = default(SecBuffer);
			uint num = 49436u;
			int num2 = SSLSockFilter.BuildAlertMessage(ref secBuffer, credentials.GetHandle(), context, num, !isClient, fatal, (uint)description);
			bool flag = num2 < 0;
			if (flag)
			{
				throw new EngineException("Error during build alert message: " + NSSystem.FormatMessage(num2));
			}
			bool flag2 = SSLSockFilter.GetPVBuffer(secBuffer) != IntPtr.Zero && secBuffer.cbBuffer != 0;
			if (flag2)
			{
				try
				{
					SendToken(secBuffer);
				}
				finally
				{
					SSLSockFilter.FreeContextBuffer(secBuffer);
				}
			}
		}
		/// <summary>
		/// Queries the negotiated connection parameters and returns a one-line summary, storing
		/// five of the values in sessionInfo. If the query fails, it returns a fixed message and
		/// leaves sessionInfo unchanged.
		/// </summary>
		private string DescribeConnection()
		{
			SecPkgContext_ConnectionInfo secPkgContext_ConnectionInfo = default(SecPkgContext_ConnectionInfo);
			int num = SSLSockFilter.QueryContextAttributes(context, ref secPkgContext_ConnectionInfo);
			bool flag = num != 0;
			string result;
			if (flag)
			{
				result = "Connection info not available.";
			}
			else
			{
				string text = "Negotiated SSL parameters:";
				uint num2 = 0u;
				text += " Protocol: ";
				string text2 = "";
				// Each version is matched by either of two protocol bit values; unknown values are
				// shown as 8 hex digits.
				switch (secPkgContext_ConnectionInfo.dwProtocol)
				{
				case 4096u:
				case 8192u:
					text2 = "TLS1.3";
					break;
				case 1024u:
				case 2048u:
					text2 = "TLS1.2";
					break;
				case 256u:
				case 512u:
					text2 = "TLS1.1";
					break;
				case 64u:
				case 128u:
					text2 = "TLS1";
					break;
				case 16u:
				case 32u:
					text2 = "SSL3";
					break;
				case 4u:
				case 8u:
					text2 = "SSL2";
					break;
				case 1u:
				case 2u:
					text2 = "PCT1";
					break;
				default:
					text2 = secPkgContext_ConnectionInfo.dwProtocol.ToString("X8");
					break;
				}
				text = text + text2 + " Cipher: ";
				string text3 = "";
				switch (secPkgContext_ConnectionInfo.aiCipher)
				{
				case 26625u:
					text3 = "RC4";
					break;
				case 26115u:
					text3 = "Triple DES";
					break;
				case 26114u:
					text3 = "RC2";
					break;
				case 26113u:
				case 26124u:
					text3 = "DES";
					break;
				case 26122u:
					text3 = "Skipjack";
					break;
				case 26126u:
				case 26127u:
				case 26128u:
				case 26129u:
					text3 = "AES";
					break;
				default:
					text3 = secPkgContext_ConnectionInfo.aiCipher.ToString("X4");
					break;
				}
				text = text + text3 + " Cipher strength: " + secPkgContext_ConnectionInfo.dwCipherStrength.ToString();
				text += " Hash: ";
				switch (secPkgContext_ConnectionInfo.aiHash)
				{
				case 32771u:
					text += "MD5";
					num2 = 128u;
					break;
				case 32772u:
					text += "SHA";
					num2 = 160u;
					break;
				case 32780u:
					text += "SHA256";
					num2 = 256u;
					break;
				case 32781u:
					text += "SHA384";
					num2 = 384u;
					break;
				case 32782u:
					text += "SHA512";
					num2 = 512u;
					break;
				default:
					text += secPkgContext_ConnectionInfo.aiHash.ToString("X4");
					break;
				}
				// A reported hash strength of 0 falls back to the bit size of the named hash:
				// SHA256 with strength 0 shows "Hash strength: 256", and an unknown hash shows 0.
				text = text + " Hash strength: " + ((secPkgContext_ConnectionInfo.dwHashStrength == 0u) ? num2 : secPkgContext_ConnectionInfo.dwHashStrength).ToString();
				text += " Key exchange: ";
				string text4 = "";
				switch (secPkgContext_ConnectionInfo.aiExch)
				{
				case 9216u:
				case 41984u:
					text4 = "RSA";
					break;
				case 43524u:
					text4 = "KEA";
					break;
				case 43522u:
					text4 = "DH Ephemeral";
					break;
				case 44550u:
					text4 = "ECDH Ephemeral RSA";
					break;
				default:
					text4 = secPkgContext_ConnectionInfo.aiExch.ToString("X4");
					break;
				}
				text = text + text4 + " Key exchange strength: " + secPkgContext_ConnectionInfo.dwExchStrength.ToString();
				ThreadHelper.e(sessionInfo, "SSLNegotiatedVersion", text2);
				ThreadHelper.e(sessionInfo, "SSLNegotiatedCipher", text3);
				ThreadHelper.e(sessionInfo, "SSLNegotiatedKeySize", secPkgContext_ConnectionInfo.dwCipherStrength.ToString());
				ThreadHelper.e(sessionInfo, "SSLNegotiatedKeyExchange", text4);
				ThreadHelper.e(sessionInfo, "SSLNegotiatedKeyExchangeSize", secPkgContext_ConnectionInfo.dwExchStrength.ToString());
				result = text;
			}
			return result;
		}
		/// <summary>
		/// Always throws, so code after a Raise call in the same path does not run.
		/// </summary>
		private void Raise(Exception ex)
		{
			throw ex;
		}
		/// <summary>
		/// A null argument signals success. An error is wrapped if needed and passed to this
		/// object's ICharsetProvider.I, a ClientConnection2 receiver is told the handshake ended,
		/// and the stream is flushed.
		/// </summary>
		private void FinishHandshake(Exception ex)
		{
			EngineException error = null;
			if (ex != null)
			{
				if (ex is EngineException)
				{
					error = (EngineException)ex;
				}
				else
				{
					error = new EngineException(ex );
				}
				((ICharsetProvider)this).I(error);
			}
			if (receiver != null)
			{
				if (receiver is ClientConnection2)
				{
					((ClientConnection2)receiver).OnSslHandshakeEnded(error);
				}
			}
			if (stream != null)
			{
				stream.Flush();
			}
		}
		/// <summary>
		/// Returns null for an empty protocol setting or an empty entry list. Entries longer than
		/// 255 characters are skipped, and each kept entry is written as its length masked to a
		/// byte followed by its bytes.
		/// </summary>
		private byte[] BuildAlpnExtension()
		{
			bool flag = StringHelper.AN(alpnProtocols);
			byte[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				ByteReader writer = new ByteReader();
				string[] array = StringHelper.hh(alpnProtocols, ",");
				bool flag2 = array.Length == 0;
				if (flag2)
				{
					result = null;
				}
				else
				{
					ByteReader protocolList = new ByteReader();
					for (int i = 0; i < array.Length; i++)
					{
						bool flag3 = array[i].Length > 255;
						if (!flag3)
						{
							protocolList.VV((byte)(array[i].Length & 255));
							protocolList.e(StringHelper.Ay(array[i]));
						}
					}
					byte[] array2 = protocolList.I();
					// The list bytes are preceded by three values: the list length plus 6, then 2,
					// then the list length; a 12-byte list gives 18, 2 and 12.
					writer.Vp(array2.Length + 4 + 2);
					writer.Vp(2);
					writer.VB(array2.Length);
					writer.e(array2);
					result = writer.I();
				}
			}
			return result;
		}
		/// <summary>
		/// Reads a record header from the start of data and parses the handshake body as a
		/// ServerHello. It returns null when the record or body is longer than the bytes present,
		/// or when any read throws.
		/// </summary>
		private ServerHello ParseServerHello(byte[] data)
		{
			try
			{
				ByteReader reader = new ByteReader();
				reader.a(data);
				reader.t();
				reader.C();
				int iGet = reader.C();
				// The third value read is the record length; with a 5-byte header, a 60-byte
				// record in a 50-byte array gives 65 > 50, so null is returned.
				bool flag = iGet + 5 > data.Length;
				ServerHello result;
				if (flag)
				{
					result = null;
				}
				else
				{
					// A record of 16384 bytes or more is only logged; parsing goes on.
					bool flag2 = iGet >= 16384;
					if (flag2)
					{
						receiver.ReceiveMessage("Error in response record: The server returned a record larger than the maximum supported size (16K).");
					}
					reader.t();
					iGet = reader.h();
					bool flag3 = iGet > reader.V();
					if (flag3)
					{
						result = null;
					}
					else
					{
						ServerHello hello = new ServerHello();
						hello.Parse(reader.VR(iGet), new int[1]);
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
		/// Checks that a ClientHello's lengths fit together: after the fixed and variable fields,
		/// the reader position plus the extensions length must equal the handshake length plus 9,
		/// and the extensions must use up that length exactly.
		/// </summary>
		private bool ValidateClientHello(byte[] data, ref int length)
		{
			try
			{
				ByteReader reader = new ByteReader();
				reader.a(data);
				reader.t();
				reader.C();
				length = reader.C();
				bool flag = length + 5 > data.Length;
				bool result;
				if (flag)
				{
					result = false;
				}
				else
				{
					bool flag2 = length >= 16384;
					if (flag2)
					{
						receiver.ReceiveMessage("Error in response record: The client returned a record larger than the maximum supported size (16K).");
					}
					reader.t();
					length = reader.h();
					reader.C();
					reader.VR(32);
					reader.VR(reader.t());
					reader.VR(reader.C());
					reader.VR(reader.t());
					int num2 = reader.C();
					bool flag3 = reader.L() + num2 != length + 9;
					if (flag3)
					{
						result = false;
					}
					else
					{
						// Each extension takes 4 bytes plus its data length. Example: an
						// extensions length of 10 holding one extension with 6 data bytes ends at
						// exactly 0 and passes.
						while (num2 > 0)
						{
							reader.C();
							int iLength = reader.C();
							reader.VR(iLength);
							num2 -= 4 + iLength;
						}
						bool flag4 = num2 != 0;
						if (flag4)
						{
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
				return result;
			}
			catch
			{
			}
			return false;
		}
		/// <summary>
		/// Returns the fourth value read from the start of data, compared against 1 and 2 by the
		/// handshake code, or -1 if reading throws.
		/// </summary>
		private int GetHandshakeType(byte[] data)
		{
			try
			{
				ByteReader reader = new ByteReader();
				reader.a(data);
				reader.t();
				reader.C();
				reader.C();
				return reader.t();
			}
			catch
			{
			}
			return -1;
		}
		/// <summary>
		/// Lists the cipher suites offered in a hello, one per line; the suite count is the length
		/// value divided by 2, and each suite is named by CipherSuiteNames.e.
		/// </summary>
		private string DescribeCipherSuites(byte[] data)
		{
			StringAccumulator builder = new StringAccumulator();
			try
			{
				ByteReader reader = new ByteReader();
				reader.a(data);
				reader.t();
				reader.C();
				reader.C();
				reader.t();
				reader.h();
				reader.C();
				reader.VR(32);
				reader.VR(reader.t());
				int num = reader.C() / 2;
				builder.ci("Cipher Suites:\r\n    ");
				for (int i = 0; i < num; i++)
				{
					int num2 = reader.C() & 65535;
					bool flag = i > 0;
					if (flag)
					{
						builder.ci(";\r\n    ");
					}
					builder.ci(CipherSuiteNames.e(num2));
				}
			}
			catch
			{
				builder.e(0);
			}
			return builder.U();
		}
		/// <summary>
		/// Each version is tested against a two-bit mask. Example: flags 3072 give "Enabling TLS
		/// versions: TLS1.2 ", trailing space included.
		/// </summary>
		private string DescribeProtocols(int flags)
		{
			string text = "Enabling TLS versions: ";
			if ((flags & 12288) != 0)
			{
				text += "TLS1.3 ";
			}
			if ((flags & 3072) != 0)
			{
				text += "TLS1.2 ";
			}
			if ((flags & 768) != 0)
			{
				text += "TLS1.1 ";
			}
			if ((flags & 192) != 0)
			{
				text += "TLS1.0 ";
			}
			if ((flags & 48) != 0)
			{
				text += "SSL3.0 ";
			}
			if ((flags & 12) != 0)
			{
				text += "SSL2.0 ";
			}
			if ((flags & -1073741824) != 0)
			{
				text += "UNI ";
			}
			if ((flags & 3) != 0)
			{
				text += "PCT1";
			}
			return text;
		}
		/// <summary>
		/// Reads the version name that DescribeConnection stored when the handshake completed.
		/// </summary>
		private string GetNegotiatedVersion()
		{
			return (string)ThreadHelper.f(sessionInfo, "SSLNegotiatedVersion");
		}
	}
}
