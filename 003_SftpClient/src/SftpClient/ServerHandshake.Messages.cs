/*
 * Builds and parses handshake messages and derives the session keys for the TLS-style record layer
 * behind this client, covering both the older master-secret schedule and the newer extract/expand
 * key schedule. The shared TlsContext in currentState carries the randoms, ciphers and derived
 * secrets between steps, and recordBuffer holds the handshake transcript that the key derivation
 * and verify-data steps hash. ParseExtensions sets handshakeComplete when extension 23 is seen,
 * and DeriveMasterSecretTls12 reads that flag later, so the extensions must be parsed before the
 * master secret is set. Most async methods here only create a state machine, seed its fields and
 * start it; the work runs in that state machine type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace SftpClient
{
	internal sealed partial class ServerHandshake : IAsyncStreamOps
	{
		/// <summary>
		/// Creates an EncryptedExtensionsSender, hands it this handshake and the context, and
		/// starts it; Start runs the body on the calling thread until its first incomplete await,
		/// and the returned Task finishes when the body does.
		/// </summary>
		[AsyncStateMachine(typeof(EncryptedExtensionsSender))]
		private Task SendFlightAsync(TlsContext context)
		{
			var stateMachine = new EncryptedExtensionsSender();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.owner = this;
			stateMachine.hello = context;
			// A state of -1 marks a state machine that has not run yet; every launcher in this
			// file sets it before Start.
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		/// <summary>
		/// Launches HandshakeFlow with the certificate entry stored in its resumption field.
		/// </summary>
		[AsyncStateMachine(typeof(HandshakeFlow))]
		private Task ResumeSessionAsync(CertificateEntry entry)
		{
			var stateMachine = new HandshakeFlow();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.owner = this;
			stateMachine.resumption = entry;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		/// <summary>
		/// Runs the extract/expand key schedule in order: early secret from the pre-shared key,
		/// handshake secret from the key-exchange shared secret, traffic secrets from the
		/// transcript hash, then record keys, IVs and finished keys, and finally the master secret
		/// that is kept in currentState.SessionHash. Each stage feeds the next, so the steps cannot
		/// be reordered.
		/// </summary>
		private void DeriveHandshakeKeys()
		{
			// Clears any earlier pre-shared key, so a value left over from a previous pass is
			// never reused; without resumption the zero-filled key below is used instead.
			currentState.ClientRandom = null;
			currentState.KeyExchange.ComputeKeys();
			byte[] sharedSecret = currentState.KeyExchange.GetSharedSecret();
			LogBytes("dhSecret", sharedSecret);
			currentState.SelectRecordVersion();
			CipherSuite suite = currentState.LocalRecordState.Cipher;
			// zeroKey is as long as one hash output, for example 32 bytes for a 32-byte hash, and
			// serves as the salt for the early extract and as the input for the final extract.
			byte[] zeroKey = new byte[suite.GetHashLength()];
			if (isResumed)
			{
				// On resumption the pre-shared key comes from handshakeHash and masterSecret2
				// under the label "resumption", one hash length long.
				currentState.ClientRandom = CipherSuite.ExpandLabel(suite.GetHashAlgorithm(), handshakeHash, StringUtil.ToUtf8Bytes("resumption"), masterSecret2, suite.GetHashLength(), TlsUtilities.EmptyLabel);
			}
			else if (currentState.ClientRandom == null)
			{
				currentState.ClientRandom = zeroKey;
			}
			LogBytes("PSK", currentState.ClientRandom);
			// The early secret extracts the pre-shared key with zeroKey as salt; for a fresh
			// handshake both inputs are the zero-filled array.
			byte[] earlySecret = CipherSuite.Extract(suite.GetHashAlgorithm(), zeroKey, currentState.ClientRandom);
			// Key-log lines are written only when a key log path is set; each line is keyed by
			// currentState.MasterSecret, the same value that DeriveMasterSecretTls12 logs as the
			// client random.
			if (keyLogFile.Length > 0)
				AppendKeyLog("CLIENT_EARLY_TRAFFIC_SECRET", currentState.MasterSecret, earlySecret);
			LogBytes("Tls13_EarlySecret", earlySecret);
			// Hash of SessionBase.emptyBytes with the suite's hash; it is the context for both
			// DerivedLabel steps in this method.
			byte[] emptyHash = CryptoHelper.CreateHash(suite.GetHashName()).ComputeHash(SessionBase.emptyBytes);
			LogBytes("h0", emptyHash);
			byte[] preHandshakeSecret = earlySecret;
			preHandshakeSecret = CipherSuite.DeriveSecret(suite.GetHashAlgorithm(), earlySecret, TlsUtilities.DerivedLabel, emptyHash, TlsUtilities.EmptyLabel);
			LogBytes("preHandshakeSecret", preHandshakeSecret);
			// The handshake secret mixes the key-exchange shared secret into the chain, so both
			// sides only agree on it when they computed the same shared secret.
			byte[] handshakeSecret = CipherSuite.Extract(suite.GetHashAlgorithm(), preHandshakeSecret, sharedSecret);
			LogBytes("Tls13_HandshakeSecret", handshakeSecret);
			if (isDebugLogging)
				LogBytes("h2 bytes:", recordBuffer.ToArray());
			// The transcript hash covers whatever recordBuffer holds at this moment, so the
			// traffic secrets depend on exactly which messages were recorded before this call.
			byte[] transcriptHash = currentState.ComputeHandshakeHash(recordBuffer.ToArray());
			LogBytes("h2", transcriptHash);
			// The client and server handshake traffic secrets differ only in their label; both are
			// kept in fields because the finished keys are expanded from them again below.
			clientFinishedVerify = CipherSuite.DeriveSecret(suite.GetHashAlgorithm(), handshakeSecret, TlsUtilities.ClientHandshakeTrafficLabel, transcriptHash, TlsUtilities.EmptyLabel);
			if (keyLogFile.Length > 0)
				AppendKeyLog("CLIENT_HANDSHAKE_TRAFFIC_SECRET", currentState.MasterSecret, clientFinishedVerify);
			LogBytes("Tls13_ClientHandshakeTrafficSecret", clientFinishedVerify);
			serverFinishedVerify = CipherSuite.DeriveSecret(suite.GetHashAlgorithm(), handshakeSecret, TlsUtilities.ServerHandshakeTrafficLabel, transcriptHash, TlsUtilities.EmptyLabel);
			if (keyLogFile.Length > 0)
				AppendKeyLog("SERVER_HANDSHAKE_TRAFFIC_SECRET", currentState.MasterSecret, serverFinishedVerify);
			LogBytes("Tls13_ServerHandshakeTrafficSecret", serverFinishedVerify);
			// Key and IV lengths come from the cipher suite, while the expansion uses the suite's
			// hash; the four expansions differ only in secret and label.
			byte[] clientKey = CipherSuite.ExpandLabel(suite.GetHashAlgorithm(), clientFinishedVerify, StringUtil.ToUtf8Bytes("key"), SessionBase.emptyBytes, suite.GetKeyLength(), TlsUtilities.EmptyLabel);
			LogBytes("Tls13_ClientHandshakeKey", clientKey);
			byte[] clientIv = CipherSuite.ExpandLabel(suite.GetHashAlgorithm(), clientFinishedVerify, StringUtil.ToUtf8Bytes("iv"), SessionBase.emptyBytes, suite.GetIvLength(), TlsUtilities.EmptyLabel);
			LogBytes("Tls13_ClientHandshakeIV", clientIv);
			byte[] serverKey = CipherSuite.ExpandLabel(suite.GetHashAlgorithm(), serverFinishedVerify, StringUtil.ToUtf8Bytes("key"), SessionBase.emptyBytes, suite.GetKeyLength(), TlsUtilities.EmptyLabel);
			LogBytes("Tls13_ServerHandshakeKey", serverKey);
			byte[] serverIv = CipherSuite.ExpandLabel(suite.GetHashAlgorithm(), serverFinishedVerify, StringUtil.ToUtf8Bytes("iv"), SessionBase.emptyBytes, suite.GetIvLength(), TlsUtilities.EmptyLabel);
			LogBytes("Tls13_ServerHandshakeIV", serverIv);
			// A second derived step feeds the handshake secret into the final extract;
			// ComputeVerifyData later reads the result from SessionHash as its secret.
			byte[] derivedSecret = CipherSuite.DeriveSecret(suite.GetHashAlgorithm(), handshakeSecret, TlsUtilities.DerivedLabel, emptyHash, TlsUtilities.EmptyLabel);
			currentState.SessionHash = CipherSuite.Extract(suite.GetHashAlgorithm(), derivedSecret, zeroKey);
			LogBytes("MasterSecret", currentState.SessionHash);
			// This side decrypts with the client key and IV and encrypts with the server key and
			// IV.
			currentState.InitReadCipher(clientKey, clientIv);
			currentState.InitWriteCipher(serverKey, serverIv);
			// Finished keys are one hash length long and are stored for checking and producing the
			// finished messages.
			byte[] clientFinishedKey = CipherSuite.ExpandLabel(suite.GetHashAlgorithm(), clientFinishedVerify, TlsUtilities.FinishedLabel, SessionBase.emptyBytes, suite.GetHashLength(), TlsUtilities.EmptyLabel);
			LogBytes("client_finished_key", clientFinishedKey);
			byte[] serverFinishedKey = CipherSuite.ExpandLabel(suite.GetHashAlgorithm(), serverFinishedVerify, TlsUtilities.FinishedLabel, SessionBase.emptyBytes, suite.GetHashLength(), TlsUtilities.EmptyLabel);
			LogBytes("server_finished_key", serverFinishedKey);
			currentState.SetCipherKeys(clientFinishedKey, serverFinishedKey);
			currentState.SetMacKeys(clientIv, serverIv);
			// New keys start their record sequence numbers at zero, so both directions are reset
			// after the ciphers change.
			currentState.LocalRecordState.ResetSequence();
			currentState.PeerRecordState.ResetSequence();
			// The first time, previousHello becomes the same object as currentState; later passes
			// copy the new state into it instead of replacing it.
			if (previousHello == null)
				previousHello = currentState;
			else
				previousHello.CopyStateFrom(currentState);
		}

		/// <summary>
		/// Launches NoOpStateMachine with the reader and the remaining byte count.
		/// </summary>
		[AsyncStateMachine(typeof(NoOpStateMachine))]
		private Task ProcessHandshakeAsync(PacketBuffer reader, int remaining)
		{
			var stateMachine = new NoOpStateMachine();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.owner = this;
			stateMachine.reader = reader;
			stateMachine.remaining = remaining;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		/// <summary>
		/// Walks an extension block of remaining bytes; each entry is a two-byte type, a two-byte
		/// length and a body.
		/// </summary>
		private void ParseExtensions(PacketBuffer reader, int remaining)
		{
			while (remaining > 0)
			{
				int extensionType = reader.ReadInt16();
				int extensionLength = reader.ReadInt16();
				switch (extensionType)
				{
				// Extension 16 holds a two-byte list length followed by one-byte-length-prefixed
				// names; each name consumes its length plus one byte of the list, so a two-byte
				// name reduces listLength by 3.
				case 16:
				{
					int listLength = reader.ReadInt16();
					while (listLength > 0)
					{
						int nameLength = reader.ReadByte();
						if (cipherSuiteNames.Length > 0)
						{
							cipherSuiteNames += ",";
						}
						cipherSuiteNames = StringUtil.FromUtf8Bytes(reader.ReadBytes(nameLength));
						listLength -= nameLength + 1;
					}
					break;
				}
				// For extension 23 handshakeComplete is set only when the local builder also
				// enabled ExtendedMasterSecret; DeriveMasterSecretTls12 then switches to the
				// transcript-hash seed. No body bytes are read here.
				case 23:
					if (extensionsBuilder.ExtendedMasterSecret)
					{
						handshakeComplete = true;
					}
					break;
				// Unknown extensions are skipped by reading and dropping their body.
				default:
					reader.ReadBytes(extensionLength);
					break;
				}
				// The count drops by the four header bytes plus the declared length, so an
				// extension with a six-byte body takes 10 from remaining.
				remaining -= 4 + extensionLength;
			}
		}

		/// <summary>
		/// Looks ahead in a hello body for extension 43 and writes its two-byte value into
		/// version[0]; the reader's position is always restored, so the caller can parse the same
		/// bytes again afterwards.
		/// </summary>
		private bool TryReadSupportedVersion(PacketBuffer reader, int[] version)
		{
			int startPosition = reader.GetPosition();
			try
			{
				// Skips a one-byte-length-prefixed field, then two bytes and one more byte, to
				// reach the extension block.
				reader.ReadBytes(reader.ReadByte());
				reader.ReadInt16();
				reader.ReadByte();
				// More than two bytes left means an extension block with its two-byte length is
				// present; otherwise the method returns false.
				if (reader.GetRemaining() > 2)
				{
					int extensionsLength = reader.ReadInt16();
					int end = extensionsLength + reader.GetPosition();
					while (reader.GetPosition() < end)
					{
						int extensionType = reader.ReadInt16();
						int extensionLength = reader.ReadInt16();
						if (extensionType == 43)
						{
							version[0] = reader.ReadInt16();
							return true;
						}
						reader.ReadBytes(extensionLength);
					}
				}
				// Reaching the end of the block without extension 43 gives false, as does any read
				// that throws.
				return false;
			}
			catch (Exception)
			{
			}
			finally
			{
				// Runs on every exit, including the early return with a found version and a
				// swallowed exception.
				reader.SetPosition(startPosition);
			}
			return false;
		}

		/// <summary>
		/// Launches CertificateStateMachine with the reader and the message length.
		/// </summary>
		[AsyncStateMachine(typeof(CertificateStateMachine))]
		private Task ReadFragmentAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new CertificateStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Reader = reader;
			stateMachine.Length = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches CertificateVerifyStateMachine with the reader and the message length.
		/// </summary>
		[AsyncStateMachine(typeof(CertificateVerifyStateMachine))]
		private Task SendServerHelloAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new CertificateVerifyStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Reader = reader;
			stateMachine.Length = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches ServerKeyExchangeStateMachine with the reader and the message length.
		/// </summary>
		[AsyncStateMachine(typeof(ServerKeyExchangeStateMachine))]
		private Task SendCertificateAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new ServerKeyExchangeStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Reader = reader;
			stateMachine.Length = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches CertificateRequestStateMachine with the reader and the message length.
		/// </summary>
		[AsyncStateMachine(typeof(CertificateRequestStateMachine))]
		private Task SendKeyExchangeAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new CertificateRequestStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Reader = reader;
			stateMachine.Length = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches CertificateRequestTypesStateMachine with the reader and the message length.
		/// </summary>
		[AsyncStateMachine(typeof(CertificateRequestTypesStateMachine))]
		private Task SendCertificateRequestAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new CertificateRequestTypesStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Reader = reader;
			stateMachine.Length = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches EcdhKeyExchangeStateMachine with the reader and the message length.
		/// </summary>
		[AsyncStateMachine(typeof(EcdhKeyExchangeStateMachine))]
		private Task ReadFinishedAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new EcdhKeyExchangeStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Reader = reader;
			stateMachine.Length = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches DhKeyExchangeStateMachine with the reader and the message length.
		/// </summary>
		[AsyncStateMachine(typeof(DhKeyExchangeStateMachine))]
		private Task ReadHeartbeatAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new DhKeyExchangeStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Reader = reader;
			stateMachine.Length = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches ProcessServerKeyExchange; this launcher fills Handshake and Buffer instead of
		/// Owner and Reader.
		/// </summary>
		[AsyncStateMachine(typeof(ProcessServerKeyExchange))]
		private Task ReadHandshakeAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new ProcessServerKeyExchange();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.Buffer = reader;
			stateMachine.Length = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches ProcessServerHelloDone with the given phase number.
		/// </summary>
		[AsyncStateMachine(typeof(ProcessServerHelloDone))]
		private Task SendHelloRequestAsync(int phase)
		{
			var stateMachine = new ProcessServerHelloDone();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.Phase = phase;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches VerifyFinished; the reader is stored as hashBuffer and the length as
		/// seedLength.
		/// </summary>
		[AsyncStateMachine(typeof(VerifyFinished))]
		private Task ReadClientCertificateAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new VerifyFinished();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.hashBuffer = reader;
			stateMachine.seedLength = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches SendClientKeyExchange; the length argument is stored in its exchangeType field.
		/// </summary>
		[AsyncStateMachine(typeof(SendClientKeyExchange))]
		private Task ReadClientKeyExchangeAsync(PacketBuffer reader, int length)
		{
			var stateMachine = new SendClientKeyExchange();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.keyBuffer = reader;
			stateMachine.exchangeType = length;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Reads an RSA-encrypted pre-master secret and sets the master secret from it, or from 48
		/// random bytes when the decrypted value fails any check.
		/// </summary>
		private void ProcessRsaKeyExchange(PacketBuffer reader, int length)
		{
			LogInfo2("ClientKeyExchange message with rsa encrypted pre-master-secret received");
			int encryptedLength = length;
			// From the version checked by IsAtLeastTls10 onward the ciphertext carries its own
			// two-byte length; before that the whole message length is the ciphertext.
			if (currentState.IsAtLeastTls10())
			{
				encryptedLength = reader.ReadInt16();
			}
			byte[] encrypted = reader.ReadBytes(encryptedLength);
			byte[] preMaster = null;
			// A decryption failure is swallowed and leaves preMaster null, which the check below
			// turns into the random path instead of an error.
			try
			{
				preMaster = currentState.DecryptPreMasterSecret(encrypted);
			}
			catch (Exception)
			{
			}
			// The expected first two bytes are the high and low bytes of CipherSuiteId; for 0x0303
			// both are 3.
			short major = (byte)(currentState.CipherSuiteId >> 8);
			short minor = (byte)(currentState.CipherSuiteId & 0xFF);
			// Null, wrong length and mismatched leading bytes all take the same path, so the
			// handshake goes on with a random secret and the response does not show which check
			// failed; the finished messages will then not match.
			if (preMaster == null || preMaster.Length != 48 || preMaster[0] != major || preMaster[1] != minor)
			{
				preMaster = CryptoHelper.GetRandomBytes(48);
				LogInfo2("Failed to decrypt Client RSA pre-master-secret, generating new random one");
			}
			SetMasterSecret(preMaster);
			// The pre-master secret is wiped once the master secret has been derived from it.
			ZeroBuffer(preMaster);
		}

		/// <summary>
		/// Reads the client's two-byte-length-prefixed Diffie-Hellman public key and derives the
		/// master secret from the shared secret.
		/// </summary>
		private void ProcessDhKeyExchange(PacketBuffer reader, int length)
		{
			LogInfo2("ClientKeyExchange with client's diffie-hellman public key received");
			byte[] publicKey = reader.ReadBytes(reader.ReadInt16());
			if (publicKey.Length != 0)
			{
				currentState.KeyExchange.SetPeerPublicKey(publicKey);
			}
			else
			{
				// An empty key is always rejected; the error code only tells whether the peer sent
				// a certificate.
				if (currentState.PeerCertificate == null)
				{
					throw new SshException(276, "Client has no certificate and didn't provide DH keys");
				}
				throw new SshException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
			}
			byte[] secret = currentState.KeyExchange.ComputeSharedSecret();
			// A leading zero byte is stripped from the shared secret before it becomes the
			// pre-master secret.
			SetMasterSecret(TlsContext.StripLeadingZero(secret));
			ZeroBuffer(secret);
		}

		/// <summary>
		/// Reads the client's one-byte-length-prefixed elliptic-curve public key and derives the
		/// master secret from the shared secret, which is used without stripping.
		/// </summary>
		private void ProcessEcdhKeyExchange(PacketBuffer reader)
		{
			LogInfo2("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
			// The mask keeps the length in 0..255, so a key can be at most 255 bytes.
			int keyLength = (reader.ReadByte() & 0xFF);
			byte[] publicKey = reader.ReadBytes(keyLength);
			if (publicKey.Length != 0)
			{
				currentState.KeyExchange.SetPeerPublicKey(publicKey);
			}
			else
			{
				if (currentState.PeerCertificate == null)
				{
					throw new SshException(276, "Client has no certificate and didn't provide ECDH keys");
				}
				throw new SshException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
			}
			// For key-exchange types 13 and 14 the local private key is taken from the key in
			// certificateInfo instead of the generated one.
			if (currentState.LocalRecordState.Cipher.GetKeyExchangeType() == 14 || currentState.LocalRecordState.Cipher.GetKeyExchangeType() == 13)
			{
				EdDsaKey certificateKey = (EdDsaKey)ChainVerifier.ExtractKey(certificateInfo);
				((EcdhKeyExchange)(object)currentState.KeyExchange).SetPrivateKey(certificateKey);
			}
			// The shared secret is wiped once SetMasterSecret has used it.
			byte[] secret = currentState.KeyExchange.ComputeSharedSecret();
			SetMasterSecret(secret);
			ZeroBuffer(secret);
		}

		/// <summary>
		/// Launches ReportSessionParameters.
		/// </summary>
		[AsyncStateMachine(typeof(ReportSessionParameters))]
		private Task SendServerDoneAsync()
		{
			var stateMachine = new ReportSessionParameters();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches UnexpectedMessage with the given message name.
		/// </summary>
		[AsyncStateMachine(typeof(UnexpectedMessage))]
		private Task SendErrorAsync(string messageName)
		{
			var stateMachine = new UnexpectedMessage();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.messageName = messageName;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches SendClientCertificate.
		/// </summary>
		[AsyncStateMachine(typeof(SendClientCertificate))]
		private Task ReadServerHelloAsync()
		{
			var stateMachine = new SendClientCertificate();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches SendSsl2ClientHello.
		/// </summary>
		[AsyncStateMachine(typeof(SendSsl2ClientHello))]
		private Task ReadCertificateAsync()
		{
			var stateMachine = new SendSsl2ClientHello();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches SendClientHello.
		/// </summary>
		[AsyncStateMachine(typeof(SendClientHello))]
		private Task SendNewSessionTicketAsync()
		{
			var stateMachine = new SendClientHello();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Builds a handshake message of type 1 from currentState: CipherSuiteId, the MasterSecret
		/// bytes, a length-prefixed session identifier, the supportedGroups list, a one-entry byte
		/// list holding 0, and the extension block from BuildExtensions.
		/// </summary>
		private PacketBuffer BuildServerHello()
		{
			PacketBuffer hello = CreateHeaderRecord(1);
			hello.WriteShort(currentState.CipherSuiteId);
			hello.AppendBytes(currentState.MasterSecret);
			// Without a session identifier a single zero length byte is written, so the field is
			// always present.
			if (currentState.SessionIdentifier != null)
			{
				hello.WriteByte(currentState.SessionIdentifier.Length);
				hello.AppendBytes(currentState.SessionIdentifier);
			}
			else
			{
				hello.WriteByte(0);
			}
			// Each entry is written as two bytes, so three entries give a length field of 6.
			hello.WriteInt16(supportedGroups.Length * 2);
			for (int index = 0; index < supportedGroups.Length; index++)
			{
				hello.WriteInt16(supportedGroups[index]);
			}
			hello.WriteByte(1);
			hello.WriteByte(0);
			PacketBuffer extensions = BuildExtensions();
			// The two-byte extension length is always written, even when it is 0 and no extension
			// bytes follow.
			hello.WriteInt16(extensions.GetLength());
			if (extensions.GetLength() > 0)
			{
				hello.AppendBytes(extensions.ToArray());
			}
			return hello;
		}

		/// <summary>
		/// Writes one extension: type, total body length, then an inner length prefix of lengthSize
		/// bytes and the data. Every caller in this file passes 1 or 2; for ten data bytes with
		/// lengthSize 1 the body length is 11 and the prefix byte is 10.
		/// </summary>
		private void WriteExtension(PacketBuffer buffer, int extensionType, byte[] data, int lengthSize)
		{
			buffer.WriteInt16(extensionType);
			buffer.WriteInt16(data.Length + lengthSize);
			if (lengthSize == 1)
			{
				buffer.WriteByte(data.Length);
			}
			else
			{
				buffer.WriteInt16(data.Length);
			}
			buffer.AppendBytes(data);
		}

		/// <summary>
		/// Builds the extension block in a fixed order. The version list, key shares and PSK modes
		/// are added only when IsCipherGroupFiveEnabled is true; otherwise curve lists and
		/// signature algorithms take their place. Server name, protocol list, extension 23 and the
		/// ticket entries follow. When key-share entries are generated, the groups and their key
		/// pairs are kept in keyShareGroups and clientCipherSuites.
		/// </summary>
		private PacketBuffer BuildExtensions()
		{
			PacketBuffer extensions = new PacketBuffer();
			if (IsCipherGroupFiveEnabled())
			{
				PacketBuffer versions = new PacketBuffer();
				// extensionTypes is rebuilt to match the version values written next, starting
				// with 772 and then each lower value whose group is enabled.
				extensionTypes.Clear();
				versions.WriteInt16(772);
				extensionTypes.Add(772);
				if (IsCipherGroupFourEnabled())
				{
					versions.WriteInt16(771);
					extensionTypes.Add(771);
				}
				if (IsCipherGroupThreeEnabled())
				{
					versions.WriteInt16(770);
					extensionTypes.Add(770);
				}
				if (IsCipherGroupTwoEnabled())
				{
					versions.WriteInt16(769);
					extensionTypes.Add(769);
				}
				if (IsCipherGroupOneEnabled())
				{
					versions.WriteInt16(768);
					extensionTypes.Add(768);
				}
				WriteExtension(extensions, 43, versions.ToArray(), 1);
				// Groups and key pairs are generated only when one of the two lists is empty;
				// otherwise the stored shares are sent again with the same public keys.
				if (clientCipherSuites.Count == 0 || keyShareGroups.Count == 0)
				{
					string[] groups = StringUtil.Split(keyExchangeGroups, ",", true, false);
					for (int groupIndex = 0; groupIndex < groups.Length; groupIndex++)
					{
						string groupName = groups[groupIndex];
						// In FIPS mode, group names missing from this list are skipped and neither
						// listed nor given a key share.
						if (SessionBase.useFipsMode && !"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(groupName))
						{
							continue;
						}
						int groupId = TlsUtilities.NamedGroupFromName(groupName);
						keyShareGroups.Add(groupId);
						// A group gets a key pair when its name is in cipherSuites, or, with
						// UseExtendedMasterSecret set, only when its id equals MaxFragmentLength;
						// in that case the loop stops after the first match.
						bool selected = cipherSuites.Contains(groupName);
						if (currentState.UseExtendedMasterSecret)
						{
							selected = groupId == currentState.MaxFragmentLength;
						}
						if (selected)
						{
							KeyExchangeGroup group;
							// Elliptic-curve groups generate a key pair right away; other groups
							// are set up through the finite-field path.
							if (IsEcdheGroup(groupId))
							{
								group = KeyExchangeGroup.CreateEcdh();
								EcdhKeyExchange ecdh = (EcdhKeyExchange)(object)group;
								ecdh.Initialize(groupId, true);
								ecdh.GenerateKeys();
							}
							else
							{
								group = KeyExchangeGroup.CreateFfdh();
								group.Setup(false, groupId, true);
							}
							clientCipherSuites.Add(group);
							if (currentState.UseExtendedMasterSecret)
							{
								break;
							}
						}
					}
				}
				// Every group in keyShareGroups is listed, but only groups in clientCipherSuites
				// get a key-share entry with a two-byte group id, a two-byte key length and the
				// key.
				PacketBuffer groupList = new PacketBuffer();
				PacketBuffer keyShares = new PacketBuffer();
				for (int index = 0; index < keyShareGroups.Count; index++)
				{
					groupList.WriteInt16((int)keyShareGroups[index]);
				}
				for (int index = 0; index < clientCipherSuites.Count; index++)
				{
					KeyExchangeGroup share = (KeyExchangeGroup)clientCipherSuites[index];
					keyShares.WriteInt16(share.GetGroupId());
					byte[] publicKey = share.GetPublicKey();
					keyShares.WriteInt16(publicKey.Length);
					keyShares.AppendBytes(publicKey);
					LogBytes("send keyshare pbk", publicKey);
				}
				WriteExtension(extensions, 10, groupList.ToArray(), 2);
				WriteExtension(extensions, 51, keyShares.ToArray(), 2);
				// ExporterSecret is sent as extension 44 only when UseExtendedMasterSecret is set
				// and a value exists.
				if (IsCipherGroupFiveEnabled() && currentState.UseExtendedMasterSecret && currentState.ExporterSecret != null)
				{
					WriteExtension(extensions, 44, currentState.ExporterSecret, 2);
				}
				// The PSK mode list holds one entry, the value 1.
				PacketBuffer pskModes = new PacketBuffer();
				pskModes.WriteByte(1);
				WriteExtension(extensions, 45, pskModes.ToArray(), 1);
			}
			// The server-name entry is nested: a two-byte list length, a name-type byte of 0, a
			// two-byte name length and the ASCII name. For an 11-byte name the body length is 16
			// and the list length is 14.
			if (IsHostName(serverName))
			{
				byte[] hostBytes = StringUtil.ToAsciiBytes(serverName);
				extensions.WriteInt16(0);
				extensions.WriteInt16(hostBytes.Length + 1 + 2 + 2);
				extensions.WriteInt16(hostBytes.Length + 1 + 2);
				extensions.WriteByte(0);
				extensions.WriteInt16(hostBytes.Length);
				extensions.AppendBytes(hostBytes);
			}
			// With group five enabled, the signature schemes come from the comma-separated
			// signatureAlgorithms names; otherwise curve lists are added only if supportedGroups
			// contains elliptic-curve suites.
			if (IsCipherGroupFiveEnabled())
			{
				PacketBuffer schemes = new PacketBuffer();
				string[] schemeNames = StringUtil.Split(signatureAlgorithms, ",", true, false);
				for (int index = 0; index < schemeNames.Length; index++)
				{
					schemes.WriteInt16(TlsUtilities.SignatureSchemeFromName(schemeNames[index]));
				}
				WriteExtension(extensions, 13, schemes.ToArray(), 2);
			}
			else
			{
				bool hasEccSuites = CipherSuite.HasEllipticCurveSuites(supportedGroups);
				if (hasEccSuites)
				{
					PacketBuffer curves = new PacketBuffer();
					string[] curveNames = StringUtil.Split(groupNames, ",", true, false);
					for (int index = 0; index < curveNames.Length; index++)
					{
						int curveId = TlsUtilities.NamedGroupFromName(curveNames[index]);
						curves.WriteInt16(curveId);
					}
					WriteExtension(extensions, 10, curves.ToArray(), 2);
					// The buffer is reused for extension 11, whose body is the bytes of
					// SharedIntBuffer with a one-byte length prefix.
					curves.Reset();
					for (int index = 0; index < SharedIntBuffer.Length; index++)
					{
						curves.WriteByte(SharedIntBuffer[index]);
					}
					WriteExtension(extensions, 11, curves.ToArray(), 1);
				}
				// ParseSignatureAlgorithms output is added only when it is not empty.
				if (IsCipherGroupFourEnabled() && !StringUtil.IsNullOrEmpty(signatureAlgorithmNames))
				{
					byte[] algorithms = ParseSignatureAlgorithms(signatureAlgorithmNames);
					if (algorithms.Length != 0)
					{
						extensions.WriteInt16(13);
						extensions.WriteInt16(algorithms.Length + 2);
						extensions.WriteInt16(algorithms.Length);
						extensions.AppendBytes(algorithms);
					}
				}
			}
			// Builds the protocol-name list: each name has a one-byte length, so names over 255
			// characters are skipped. For names of 2 and 8 bytes the list is 12 bytes and the
			// extension body 14.
			if (!StringUtil.IsNullOrEmpty(alpnProtocols))
			{
				string[] protocols = StringUtil.SplitSimple(alpnProtocols, ",");
				if (protocols.Length != 0)
				{
					PacketBuffer protocolList = new PacketBuffer();
					for (int index = 0; index < protocols.Length; index++)
					{
						if (protocols[index].Length > 255)
						{
							continue;
						}
						protocolList.WriteRawByte((byte)(protocols[index].Length & 0xFF));
						protocolList.AppendBytes(StringUtil.ToUtf8Bytes(protocols[index]));
					}
					byte[] protocolBytes = protocolList.ToArray();
					extensions.WriteInt16(16);
					extensions.WriteInt16(protocolBytes.Length + 2);
					extensions.WriteInt16(protocolBytes.Length);
					extensions.AppendBytes(protocolBytes);
				}
			}
			// Extension 23 is added with an empty body whenever the builder enables
			// ExtendedMasterSecret.
			if (extensionsBuilder.ExtendedMasterSecret)
			{
				extensions.AppendBytes(new byte[4] { 0, 23, 0, 0 });
			}
			// Extension 65281 carries clientRandom only when isClosed is set and group five is
			// off.
			if (isClosed && !IsCipherGroupFiveEnabled())
			{
				WriteExtension(extensions, 65281, clientRandom, 1);
			}
			// Extension 57 carries exporterSecret with only the outer length and no inner prefix.
			if (isSecure && exporterSecret != null)
			{
				extensions.WriteInt16(57);
				extensions.WriteInt16(exporterSecret.Length);
				extensions.AppendBytes(exporterSecret);
			}
			// Caller-supplied extension bytes are appended as they are.
			if (extraExtensions != null && extraExtensions.Length != 0)
				extensions.AppendBytes(extraExtensions);
			// A resumable session with a stored ticket sends it either as extension 41 or as
			// extension 35; otherwise an empty extension 35 is sent.
			if (CanResumeSession() && certificateHandler.GetHash().Length != 0)
			{
				if (certificateHandler.HasNonce())
				{
					byte[] ticket = certificateHandler.GetHash();
					PacketBuffer pskData = new PacketBuffer();
					// The identity list length covers the two-byte ticket length, the ticket and
					// the four-byte sequenceNumber; a length-prefixed emptyBytes entry follows as
					// the second list.
					pskData.WriteInt16(2 + ticket.Length + 4);
					pskData.WriteInt16(ticket.Length);
					pskData.AppendBytes(ticket);
					pskData.WriteLong32(sequenceNumber);
					pskData.WriteInt16(1 + emptyBytes.Length);
					pskData.WriteByte(emptyBytes.Length);
					pskData.AppendBytes(emptyBytes);
					extensions.WriteInt16(41);
					extensions.WriteInt16(pskData.GetLength());
					extensions.AppendBytes(pskData.ToArray());
				}
				else
				{
					extensions.WriteInt16(35);
					extensions.WriteInt16(certificateHandler.GetHash().Length);
					extensions.AppendBytes(certificateHandler.GetHash());
				}
			}
			else
			{
				// Four fixed bytes: type 35 with a zero-length body.
				extensions.AppendBytes(new byte[4] { 0, 35, 0, 0 });
			}
			return extensions;
		}

		/// <summary>
		/// Launches EmptyStateMachine with the context stored in its parameters field.
		/// </summary>
		[AsyncStateMachine(typeof(EmptyStateMachine))]
		private Task ProcessFinishedAsync(TlsContext context)
		{
			var stateMachine = new EmptyStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Handshake = this;
			stateMachine.parameters = context;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches ServerHelloDoneSender.
		/// </summary>
		[AsyncStateMachine(typeof(ServerHelloDoneSender))]
		private Task FlushBufferAsync()
		{
			var stateMachine = new ServerHelloDoneSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches CertificateRequestSender.
		/// </summary>
		[AsyncStateMachine(typeof(CertificateRequestSender))]
		private Task ReadEarlyDataAsync()
		{
			var stateMachine = new CertificateRequestSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches CertificateRequestAuthoritiesSender.
		/// </summary>
		[AsyncStateMachine(typeof(CertificateRequestAuthoritiesSender))]
		private Task ReadAlertAsync()
		{
			var stateMachine = new CertificateRequestAuthoritiesSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches ChangeCipherSpecSender.
		/// </summary>
		[AsyncStateMachine(typeof(ChangeCipherSpecSender))]
		private Task ReadApplicationDataAsync()
		{
			var stateMachine = new ChangeCipherSpecSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches FinishedSender with the context stored as KeyHelper.
		/// </summary>
		[AsyncStateMachine(typeof(FinishedSender))]
		private Task SendApplicationDataAsync(TlsContext context)
		{
			var stateMachine = new FinishedSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.KeyHelper = context;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Gives both record states their own copies of their ciphers, then keys them from the
		/// context: reading from SessionTicket and VerifyData, writing from PskIdentity and
		/// CertificateRequestContext.
		/// </summary>
		private void SyncCipherStates(TlsContext context)
		{
			context.LocalRecordState.SetCipher(context.LocalRecordState.Cipher.CreateCopy());
			context.PeerRecordState.SetCipher(context.PeerRecordState.Cipher.CreateCopy());
			context.InitReadCipher(context.SessionTicket, context.VerifyData);
			context.InitWriteCipher(context.PskIdentity, context.CertificateRequestContext);
			context.SetMacKeys(context.VerifyData, context.CertificateRequestContext);
			// Sequence numbers restart at zero for the newly keyed ciphers in both directions.
			context.LocalRecordState.ResetSequence();
			context.PeerRecordState.ResetSequence();
		}

		/// <summary>
		/// Launches AlertSender with the two version numbers.
		/// </summary>
		[AsyncStateMachine(typeof(AlertSender))]
		private Task SendRecordAsync(int versionMajor, int versionMinor)
		{
			var stateMachine = new AlertSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.VersionMajor = versionMajor;
			stateMachine.VersionMinor = versionMinor;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Returns the raw buffered handshake messages, not a hash; callers hash them with the
		/// suite's algorithm.
		/// </summary>
		private byte[] GetTranscriptHash()
		{
			return recordBuffer.ToArray();
		}

		/// <summary>
		/// Launches CertificateSender.
		/// </summary>
		[AsyncStateMachine(typeof(CertificateSender))]
		private Task SendKeyUpdateAsync()
		{
			var stateMachine = new CertificateSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches ServerFlightSender.
		/// </summary>
		[AsyncStateMachine(typeof(ServerFlightSender))]
		private Task ReadServerFinishedAsync()
		{
			var stateMachine = new ServerFlightSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches RsaKeyExchangeSender.
		/// </summary>
		[AsyncStateMachine(typeof(RsaKeyExchangeSender))]
		private Task SendServerFinishedAsync()
		{
			var stateMachine = new RsaKeyExchangeSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches DhKeyExchangeSender2.
		/// </summary>
		[AsyncStateMachine(typeof(DhKeyExchangeSender2))]
		private Task ReadKeyUpdateAsync()
		{
			var stateMachine = new DhKeyExchangeSender2();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches EcdhKeyExchangeSender.
		/// </summary>
		[AsyncStateMachine(typeof(EcdhKeyExchangeSender))]
		private Task SendHeartbeatAsync()
		{
			var stateMachine = new EcdhKeyExchangeSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches FinishedFlightSender.
		/// </summary>
		[AsyncStateMachine(typeof(FinishedFlightSender))]
		private Task ReadEndOfEarlyDataAsync()
		{
			var stateMachine = new FinishedFlightSender();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Launches RsaKeyExchangeSender2.
		/// </summary>
		[AsyncStateMachine(typeof(RsaKeyExchangeSender2))]
		private Task SendEndOfEarlyDataAsync()
		{
			var stateMachine = new RsaKeyExchangeSender2();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.owner = this;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		/// <summary>
		/// Launches EcdhKeyExchangeSender2.
		/// </summary>
		[AsyncStateMachine(typeof(EcdhKeyExchangeSender2))]
		private Task ReadSessionTicketAsync()
		{
			var stateMachine = new EcdhKeyExchangeSender2();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.owner = this;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		/// <summary>
		/// Launches DhKeyExchangeSender.
		/// </summary>
		[AsyncStateMachine(typeof(DhKeyExchangeSender))]
		private Task SendSessionTicketAsync()
		{
			var stateMachine = new DhKeyExchangeSender();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.owner = this;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		/// <summary>
		/// Launches CertificateVerifySender.
		/// </summary>
		[AsyncStateMachine(typeof(CertificateVerifySender))]
		private Task ProcessSessionTicketAsync()
		{
			var stateMachine = new CertificateVerifySender();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.owner = this;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		/// <summary>
		/// Computes finished verify data from the transcript and the secret in SessionHash,
		/// choosing the method by protocol version: the MD5/SHA1 construction, an HMAC over the
		/// transcript hash, or a seeded PRF.
		/// </summary>
		private byte[] ComputeVerifyData(TlsContext context, byte[] sender, bool isClient)
		{
			byte[] secret = context.SessionHash;
			byte[] messages = GetTranscriptHash();
			LogBytes("masterSecret", secret);
			LogBytes("data for hsMessages", messages);
			if (context.IsSsl3())
			{
				return ComputeLegacyPrf(sender, secret, messages);
			}
			// In the newer scheme the MAC key comes from the cipher that SelectVersionInfo picks
			// for the given side, and the sender label is not used.
			if (context.IsTls13())
			{
				byte[] hash = context.ComputeHandshakeHash(messages);
				LogBytes("hash", hash);
				CipherSuite suite = context.SelectVersionInfo(isClient);
				LogBytes("cipher hmac base key", suite.GetMacKey());
				return suite.ComputeMac(hash);
			}
			byte[] digest = context.ComputeHandshakeHash(messages);
			CipherSuite cipher = context.PeerRecordState.Cipher;
			// The peer cipher decides the verify-data length; the local cipher stands in when none
			// is set yet.
			if (cipher == null)
				cipher = context.LocalRecordState.Cipher;
			return previousHello.ComputeSeededPrf(secret, sender, digest, cipher.GetVerifyDataLength());
		}

		/// <summary>
		/// Builds the legacy finished value: for each hash, the inner hash of messages, sender and
		/// secret plus pad 1, then the outer hash of secret, pad 2 and that inner result. The
		/// result is 16 MD5 bytes followed by 20 SHA1 bytes, 36 in all.
		/// </summary>
		private byte[] ComputeLegacyPrf(byte[] sender, byte[] secret, byte[] messages)
		{
			HashAlgorithm md5 = CryptoHelper.CreateHashAlgorithm("MD5");
			HashAlgorithm sha1 = CryptoHelper.CreateHashAlgorithm("SHA1");
			PacketBuffer input = new PacketBuffer();
			input.AppendBytes(messages);
			// A null sender leaves the label out of the inner hash.
			if (sender != null)
			{
				input.AppendBytes(sender);
			}
			input.AppendBytes(secret);
			byte[] md5Part = HashWithTwoSeeds(md5, secret, CipherSuite.Md5Pad2, HashWithSeed(md5, input.ToArray(), CipherSuite.Md5Pad1));
			byte[] sha1Part = HashWithTwoSeeds(sha1, secret, CipherSuite.Sha1Pad2, HashWithSeed(sha1, input.ToArray(), CipherSuite.Sha1Pad1));
			return TlsUtilities.Concat(md5Part, sha1Part);
		}

		/// <summary>
		/// Derives the 48-byte master secret into currentState.SessionHash with the schedule that
		/// matches the version, and logs it under CLIENT_RANDOM when a key log path is set.
		/// </summary>
		private void SetMasterSecret(byte[] preMasterSecret)
		{
			LogBytes("pre-master-secret", preMasterSecret);
			currentState.SessionHash = (currentState.IsAtLeastTls10() ? DeriveMasterSecretTls12(preMasterSecret) : DeriveMasterSecretLegacy(preMasterSecret));
			if (keyLogFile.Length > 0)
				AppendKeyLog("CLIENT_RANDOM", currentState.MasterSecret, currentState.SessionHash);
			LogBytes("master-secret", currentState.SessionHash);
			LogInfo2("Master Secret Key generated");
		}

		/// <summary>
		/// Uses the extended form when ParseExtensions set handshakeComplete; otherwise the classic
		/// seed.
		/// </summary>
		private byte[] DeriveMasterSecretTls12(byte[] preMasterSecret)
		{
			if (handshakeComplete)
			{
				byte[] sessionHash = SessionBase.emptyBytes;
				LogInfo2("Use extended master secret");
				byte[] messages = GetTranscriptHash();
				sessionHash = currentState.ComputeHandshakeHash(messages);
				// The seed is the extended-master-secret label, the hash of the current transcript
				// and SessionBase.emptyBytes, so the result depends on the messages recorded so
				// far.
				byte[] seed = TlsUtilities.ConcatThree(TlsUtilities.ExtendedMasterSecretLabel, sessionHash, SessionBase.emptyBytes);
				LogBytes("calc Session hash, hsMessages", messages);
				LogBytes("seed", seed);
				return currentState.ComputePrf(preMasterSecret, seed, 48);
			}
			byte[] label = TlsUtilities.MasterSecretLabel;
			byte[] clientRandomBytes = currentState.MasterSecret;
			LogBytes("client-random", clientRandomBytes);
			byte[] serverRandomBytes = currentState.PreMasterSecret;
			LogBytes("server-random", serverRandomBytes);
			// The classic seed is the label, then MasterSecret, then PreMasterSecret, the two
			// values logged as client and server random.
			byte[] labelSeed = TlsUtilities.ConcatThree(label, clientRandomBytes, serverRandomBytes);
			return currentState.ComputePrf(preMasterSecret, labelSeed, 48);
		}

		/// <summary>
		/// The older schedule uses no label: the seed is MasterSecret followed by PreMasterSecret,
		/// expanded to 48 bytes.
		/// </summary>
		private byte[] DeriveMasterSecretLegacy(byte[] preMasterSecret)
		{
			byte[] clientRandomBytes = currentState.MasterSecret;
			LogBytes("client-random", clientRandomBytes);
			byte[] serverRandomBytes = currentState.PreMasterSecret;
			LogBytes("server-random", serverRandomBytes);
			byte[] seed = TlsUtilities.Concat(clientRandomBytes, serverRandomBytes);
			return currentState.ComputePrf(preMasterSecret, seed, 48);
		}

		/// <summary>
		/// Hashes first then second as one message and returns the digest.
		/// </summary>
		private byte[] HashWithSeed(HashAlgorithm hash, byte[] first, byte[] second)
		{
			// Initialize resets the object, so the same hash instance can be used for both the
			// inner and the outer hash in ComputeLegacyPrf.
			hash.Initialize();
			hash.TransformBlock(first, 0, first.Length, first, 0);
			hash.TransformFinalBlock(second, 0, second.Length);
			return CryptoHelper.GetHash(hash);
		}

		/// <summary>
		/// Hashes first, second and third in that order as one message; it resets the hash first,
		/// like HashWithSeed.
		/// </summary>
		private byte[] HashWithTwoSeeds(HashAlgorithm hash, byte[] first, byte[] second, byte[] third)
		{
			hash.Initialize();
			hash.TransformBlock(first, 0, first.Length, first, 0);
			hash.TransformBlock(second, 0, second.Length, second, 0);
			hash.TransformFinalBlock(third, 0, third.Length);
			return CryptoHelper.GetHash(hash);
		}
	}
}
