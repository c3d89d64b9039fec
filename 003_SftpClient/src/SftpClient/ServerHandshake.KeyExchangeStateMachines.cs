/*
 * Implements, as IAsyncStateMachine classes, the awaited steps of a TLS-style handshake run by
 * ServerHandshake: sending key-exchange and CertificateVerify messages, checking the peer
 * certificate chain and a key-exchange signature, and choosing the protocol version. Every machine
 * keeps the same state convention: -1 while running, 0 to 2 while suspended at a numbered await
 * with its awaiter parked in a field, and -2 once finished. MoveNext either starts or resumes,
 * registers itself with the builder when an awaiter is not yet complete, and on success or failure
 * sets -2, clears its buffer fields and completes the builder. Data moves through the owner's
 * SecurityParameters, which the senders read and the verifiers consult.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace SftpClient
{
	internal sealed partial class ServerHandshake : IAsyncStreamOps
	{
		private sealed partial class FinishedFlightSender : IAsyncStateMachine
		{
			/// <summary>
			/// Any state outside 0..2 counts as a fresh start; 0, 1 and 2 record which of three
			/// sends is pending, but all share one awaiter field, so resuming just collects that
			/// result and continues to Rl.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int b = this.State;
				try
				{
					TaskAwaiter bd;
					if (b < 0 || b > 2)
					{
						// The value from j.b() picks the send: 1 or 2 awaits VX, 11 through 15
						// awaits VY, and anything else, such as 0 or 3 to 10, awaits VZ; for
						// example 12 awaits VY and would park in state 1.
						this.pending = this.Owner.SecurityParameters.PeerRecordState.j.b();
						if (this.pending == 1 || this.pending == 2)
						{
							bd = this.Owner.VX().GetAwaiter();
							b = 0;
						}
						else if (this.pending >= 11 && this.pending <= 15)
						{
							bd = this.Owner.VY().GetAwaiter();
							b = 1;
						}
						else
						{
							bd = this.Owner.VZ().GetAwaiter();
							b = 2;
						}
						if (!bd.IsCompleted)
						{
							this.State = b;
							this.awaiter = bd;
							FinishedFlightSender be = this;
							this.Builder.AwaitUnsafeOnCompleted(ref bd, ref be);
							return;
						}
					}
					else
					{
						bd = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.State = b = -1;
					}
					bd.GetResult();
					// Rl runs only after the chosen send finishes without error; a fault from
					// GetResult jumps to the catch and Rl is skipped.
					this.Owner.Rl(this.Owner.SecurityParameters);
				}
				catch (Exception bn)
				{
					this.State = -2;
					this.Builder.SetException(bn);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine b)
			{
			}
		}

		/// <summary>
		/// Sends the RSA-style ClientKeyExchange: it fills a 48-byte secret, encrypts it into a
		/// packet, and once the send completes gives the plain secret to Rs and RH.
		/// </summary>
		private sealed class RsaKeyExchangeSender2 : IAsyncStateMachine
		{

			public int state;
			public AsyncTaskMethodBuilder builder;
			public ServerHandshake owner;
			private byte[] preMasterSecret;
			private PacketBuffer encryptedSecret;
			private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int b = this.state;
				try
				{
					TaskAwaiter r;
					if (b != 0)
					{
						this.preMasterSecret = CryptoHelper.Q(48);
						// The first two of the 48 bytes are overwritten with the high and low
						// bytes of CipherSuiteId, so 0x0303 gives 0x03, 0x03; the other 46 bytes
						// stay as CryptoHelper.Q returned them.
						this.preMasterSecret[0] = (byte)(this.owner.SecurityParameters.CipherSuiteId >> 8);
						this.preMasterSecret[1] = (byte)(this.owner.SecurityParameters.CipherSuiteId & 255);
						this.encryptedSecret = this.owner.XH(16);
						this.owner.SecurityParameters.EncryptPreMasterSecret(this.preMasterSecret, this.encryptedSecret);
						r = this.owner.Xd(this.encryptedSecret).GetAwaiter();
						if (!r.IsCompleted)
						{
							this.state = b = 0;
							this.awaiter = r;
							RsaKeyExchangeSender2 t = this;
							this.builder.AwaitUnsafeOnCompleted(ref r, ref t);
							return;
						}
					}
					else
					{
						r = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = b = -1;
					}
					r.GetResult();
					this.owner.LogMessage("ClientKeyExchange message with encrypted pre-master-secret sent");
					// Rs and RH receive the unencrypted secret, and only after Xd has completed;
					// if the send throws, neither is called.
					this.owner.Rs(this.preMasterSecret);
					this.owner.RH(this.preMasterSecret);
				}
				catch (Exception bd)
				{
					this.state = -2;
					// Both exit paths null the secret and the packet, so the finished machine
					// keeps no reference to them.
					this.preMasterSecret = null;
					this.encryptedSecret = null;
					this.builder.SetException(bd);
					return;
				}
				this.state = -2;
				this.preMasterSecret = null;
				this.encryptedSecret = null;
				this.builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine b)
			{
			}
		}

		/// <summary>
		/// ECDH variant: S is called on the key exchange first, then pZ supplies the public key
		/// bytes written into the message.
		/// </summary>
		private sealed class EcdhKeyExchangeSender2 : IAsyncStateMachine
		{

			public int state;
			public AsyncTaskMethodBuilder builder;
			public ServerHandshake owner;
			private byte[] keyBytes;
			private int keyLength;
			private PacketBuffer message;
			private byte[] encodedKey;
			private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int b = this.state;
				try
				{
					TaskAwaiter r;
					if (b != 0)
					{
						this.owner.SecurityParameters.KeyExchange.S();
						this.keyBytes = this.owner.SecurityParameters.KeyExchange.pZ();
						this.keyLength = this.keyBytes.Length;
						this.message = this.owner.XH(16);
						// The key gets a single-byte length prefix, so a 65-byte key goes out as
						// the byte 65 followed by its 65 bytes.
						this.message.WriteByte(this.keyLength);
						this.message.AppendBytes(this.keyBytes);
						r = this.owner.Xd(this.message).GetAwaiter();
						if (!r.IsCompleted)
						{
							this.state = b = 0;
							this.awaiter = r;
							EcdhKeyExchangeSender2 t = this;
							this.builder.AwaitUnsafeOnCompleted(ref r, ref t);
							return;
						}
					}
					else
					{
						r = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = b = -1;
					}
					r.GetResult();
					this.owner.LogMessage("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
					// Rs and RH are given the value pw returns after the send, not the public key
					// bytes that were sent.
					this.encodedKey = this.owner.SecurityParameters.KeyExchange.pw();
					this.owner.Rs(this.encodedKey);
					this.owner.RH(this.encodedKey);
				}
				catch (Exception bd)
				{
					this.state = -2;
					this.keyBytes = null;
					this.message = null;
					this.encodedKey = null;
					this.builder.SetException(bd);
					return;
				}
				this.state = -2;
				this.keyBytes = null;
				this.message = null;
				this.encodedKey = null;
				this.builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine b)
			{
			}
		}

		/// <summary>
		/// DH variant: writes the public key from qF with a 16-bit length prefix, then passes pw's
		/// value on to Rs and RH.
		/// </summary>
		private sealed class DhKeyExchangeSender : IAsyncStateMachine
		{

			public int state;
			public AsyncTaskMethodBuilder builder;
			public ServerHandshake owner;
			private byte[] publicKey;
			private PacketBuffer message;
			private byte[] encodedKey;
			private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int r = this.state;
				try
				{
					TaskAwaiter bd;
					if (r != 0)
					{
						this.owner.SecurityParameters.KeyExchange.S();
						this.publicKey = this.owner.SecurityParameters.KeyExchange.qF();
						this.message = this.owner.XH(16);
						// An odd-length key has its first byte dropped: a 257-byte key is written
						// with length 256 followed by bytes 1 through 256. An even-length key is
						// written whole.
						if ((this.publicKey.Length & 1) != 0)
						{
							this.message.WriteInt16(this.publicKey.Length - 1);
							PacketBuffer d = this.message;
							byte[] g = this.publicKey;
							d.AppendRange(g, 1, this.publicKey.Length - 1);
						}
						else
						{
							this.message.WriteInt16(this.publicKey.Length);
							PacketBuffer f = this.message;
							f.AppendBytes(this.publicKey);
						}
						bd = this.owner.Xd(this.message).GetAwaiter();
						if (!bd.IsCompleted)
						{
							this.state = r = 0;
							this.awaiter = bd;
							DhKeyExchangeSender be = this;
							this.builder.AwaitUnsafeOnCompleted(ref bd, ref be);
							return;
						}
					}
					else
					{
						bd = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = r = -1;
					}
					bd.GetResult();
					this.owner.LogMessage("ClientKeyExchange message with Diffie-Hellman public key sent");
					this.encodedKey = this.owner.SecurityParameters.KeyExchange.pw();
					ServerHandshake z = this.owner;
					byte[] y = this.encodedKey;
					// Rs gets pw's value after TlsContext.StripLeadingZero, while RH gets it
					// unchanged.
					z.Rs(TlsContext.StripLeadingZero(y));
					this.owner.RH(this.encodedKey);
				}
				catch (Exception bf)
				{
					this.state = -2;
					this.publicKey = null;
					this.message = null;
					this.encodedKey = null;
					this.builder.SetException(bf);
					return;
				}
				this.state = -2;
				this.publicKey = null;
				this.message = null;
				this.encodedKey = null;
				this.builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine r)
			{
			}
		}

		/// <summary>
		/// Builds and sends the CertificateVerify signature; when the owner's
		/// ClientSignatureSchemes is null, it sends nothing and completes at once.
		/// </summary>
		private sealed class CertificateVerifySender : IAsyncStateMachine
		{

			public int state;
			public AsyncTaskMethodBuilder builder;
			public ServerHandshake owner;
			private PacketBuffer message;
			private byte[] hsMessages;
			private byte[] toVerify;
			private byte[] signature;
			private bool isRsa;
			private string hashName;
			private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int b = this.state;
				try
				{
					TaskAwaiter bo;
					if (b == 0)
					{
						bo = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = b = -1;
						// On resume, the only work left is collecting the send result; control
						// then falls through to the common completion.
						bo.GetResult();
					}
					else if (this.owner.ClientSignatureSchemes != null)
					{
						this.message = this.owner.XH(15);
						this.hsMessages = this.owner.DebugDump();
						this.owner.DebugDump("Calc certificate verify, hsMessages:", this.hsMessages);
						this.toVerify = null;
						// The data to sign depends on the version. SSL 3 uses SignData over
						// SessionHash and the handshake messages, and TLS 1.3 uses
						// ComputeCertificateVerifyHash. Otherwise, a certificate whose SG() is 1
						// uses ComputeHandshakeHash, and any other gets a plain SHA1 of the
						// messages.
						if (this.owner.SecurityParameters.IsSsl3())
						{
							this.toVerify = this.owner.SignData(null, this.owner.SecurityParameters.SessionHash, this.hsMessages);
						}
						else
						{
							if (this.owner.SecurityParameters.IsTls13())
							{
								this.toVerify = this.owner.SecurityParameters.ComputeCertificateVerifyHash(this.hsMessages, true);
							}
							else
							{
								this.toVerify = this.owner.SecurityParameters.LocalCertificate.SG() != 1 ? CryptoHelper.f("SHA1").ComputeHash(this.hsMessages) : this.owner.SecurityParameters.ComputeHandshakeHash(this.hsMessages);
							}
						}
						this.owner.DebugDump("Calc certificate verify, toVerify:", this.toVerify);
						this.signature = this.owner.SecurityParameters.SignHandshakeHash(this.toVerify);
						this.owner.DebugDump("Calc certificate verify, signature:", this.signature);
						// Under TLS 1.2 the hash label starts as sha1 and is raised only for RSA
						// keys: ProtocolVersionIndex 1 gives "sha256-rsa" and 2 gives
						// "sha384-rsa", while a non-RSA key always gets "sha1-dsa". The Rg
						// encoding of that label goes before the signature, and the same label is
						// passed to DeriveSessionKeys, whose result is stored in byi.
						if (this.owner.SecurityParameters.IsTls12())
						{
							this.isRsa = this.owner.SecurityParameters.LocalCertificate.SG() == 1;
							this.hashName = "sha1";
							if (this.isRsa && this.owner.SecurityParameters.ProtocolVersionIndex == 1) this.hashName = "sha256";
							if (this.isRsa && this.owner.SecurityParameters.ProtocolVersionIndex == 2) this.hashName = "sha384";
							this.message.AppendBytes(ServerHandshake.Rg(string.Concat(new string[]
							{
								this.hashName,
								"-",
								this.isRsa ? "rsa" : "dsa"
							})));
							this.owner.byi = this.owner.DeriveSessionKeys(this.owner.SecurityParameters.LocalCertificate, this.hashName, false);
							this.hashName = null;
						}
						else
						{
							if (this.owner.SecurityParameters.IsTls13())
							{
								// TLS 1.3 writes the negotiated scheme as a 16-bit value; versions
								// other than 1.2 and 1.3 write no algorithm field before the
								// signature.
								this.message.WriteInt16(this.owner.SecurityParameters.NegotiatedSignatureScheme);
							}
						}
						// The signature follows with its own 16-bit length prefix.
						this.message.WriteInt16(this.signature.Length);
						this.message.AppendBytes(this.signature);
						bo = this.owner.Xd(this.message).GetAwaiter();
						if (!bo.IsCompleted)
						{
							this.state = b = 0;
							this.awaiter = bo;
							CertificateVerifySender bq = this;
							this.builder.AwaitUnsafeOnCompleted(ref bo, ref bq);
							return;
						}
						bo.GetResult();
					}
				}
				catch (Exception br)
				{
					this.state = -2;
					this.message = null;
					this.hsMessages = null;
					this.toVerify = null;
					this.signature = null;
					this.builder.SetException(br);
					return;
				}
				this.state = -2;
				this.message = null;
				this.hsMessages = null;
				this.toVerify = null;
				this.signature = null;
				this.builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine b)
			{
			}
		}

		/// <summary>
		/// Verifies the peer's certificate chain and returns whether it was accepted; a rejection
		/// sends an alert and throws, so a normal return always yields true.
		/// </summary>
		private sealed class ServerCertificateVerifier : IAsyncStateMachine
		{

			public int state;
			public AsyncTaskMethodBuilder<bool> builder;
			public CertificateContext context;
			public ItemList certificates;
			public ServerHandshake owner;
			private string[] crlUrls;
			private string[] errorMessages;
			private string certificatePem;
			private int ocspEnabled;
			private uint status;
			private string peerRole;
			private bool accepted;
			private int index;
			private uint result;
			private string errorText;
			private TaskAwaiter<uint> resultAwaiter;
			private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int b = this.state;
				bool r;
				try
				{
					TaskAwaiter cd = default(TaskAwaiter);
					if (b != 1)
					{
						TaskAwaiter<uint> be;
						if (b != 0)
						{
							// crlUrls and errorMessages are one-element arrays that ChainVerifier
							// calls fill as output slots; only slot 0 is read afterwards.
							this.crlUrls = new string[1];
							this.errorMessages = new string[1];
							this.certificatePem = "";
							this.index = 0;
							// Each certificate in the list is wrapped as a CERTIFICATE block by
							// StringUtil.f and pM, and the blocks are joined with CRLF into one
							// string. That string is both verified and later handed to the
							// acceptance callbacks.
							while (this.index < this.certificates.Count)
							{
								this.certificatePem = string.Concat(new string[]
								{
									this.certificatePem,
									StringUtil.pM(StringUtil.f((byte[])this.certificates[this.index], "CERTIFICATE")),
									"\r\n"
								});
								this.index++;
							}
							this.ocspEnabled = this.owner.byj.h();
							be = ChainVerifier.a(this.context, this.certificatePem, this.owner.H, this.owner.byj.R, this.owner.byx, this.owner.byb, this.crlUrls, this.errorMessages, this.ocspEnabled, this.owner.bzf, "").GetAwaiter();
							if (!be.IsCompleted)
							{
								this.state = b = 0;
								this.resultAwaiter = be;
								ServerCertificateVerifier bf = this;
								this.builder.AwaitUnsafeOnCompleted(ref be, ref bf);
								return;
							}
						}
						else
						{
							be = this.resultAwaiter;
							this.resultAwaiter = default(TaskAwaiter<uint>);
							this.state = b = -1;
						}
						this.result = be.GetResult();
						this.status = this.result;
						// TlsUtilities.NullCipherSuite serves as the success status here. On the
						// server side the extra checks V (TLS 1.2 only) and o (only while bit 31
						// of byb is clear) run only when the status is still successful, and their
						// result replaces it.
						if (this.status == TlsUtilities.NullCipherSuite && this.owner.IsServer && this.owner.SecurityParameters.IsTls12())
						{
							this.status = ChainVerifier.V(this.owner.byc, this.context, this.errorMessages);
						}
						if (this.status == TlsUtilities.NullCipherSuite && this.owner.IsServer && (this.owner.byb & 2147483648L) == 0L)
						{
							this.status = ChainVerifier.o(this.owner.bxz, this.context, this.errorMessages);
						}
						if (this.ocspEnabled != 0 && this.status == TlsUtilities.NullCipherSuite) this.owner.LogMessage("OCSP/CRL check OK.");
						// The first CRL slot is reported through owner.a with code 280 unless
						// StringUtil.yi holds for it; this happens whatever the status.
						if (!StringUtil.yi(this.crlUrls[0]))
						{
							this.owner.a(280, this.crlUrls[0]);
						}
						// A status of 280 aborts straight away with its message, without
						// consulting the acceptance callbacks.
						if (this.status == 280u)
						{
							this.owner.LogMessage(this.errorMessages[0]);
							throw new SshException(280, this.errorMessages[0]);
						}
						this.peerRole = this.owner.IsServer ? "Server" : "Client";
						// Any other non-success status is logged with its value formatted by
						// StringUtil.a and reported via owner.a, but processing continues to the
						// callback, which may still accept it.
						if (!(this.status == TlsUtilities.NullCipherSuite))
						{
							this.errorText = string.Concat(new string[]
							{
								"Error verifying ",
								this.peerRole,
								" certificate: ",
								StringUtil.a((long)this.status, 4, true),
								" ",
								this.errorMessages[0]
							});
							this.owner.LogMessage(this.errorText);
							this.owner.a(280, this.errorText);
							this.errorText = null;
						}
						this.accepted = false;
						// The server side asks owner.a and the client side asks FailWithAlert;
						// both receive the PEM text from yp, the context, the status and the first
						// error message.
						if (this.owner.IsServer) this.accepted = this.owner.a(StringUtil.yp(this.certificatePem), this.context, this.status, this.errorMessages[0]); else this.accepted = this.owner.FailWithAlert(StringUtil.yp(this.certificatePem), this.context, this.status, this.errorMessages[0]);
						if (!this.accepted)
						{
							// A rejection sends alert level 2 with description 46 (fatal
							// certificate_unknown in TLS) before throwing. Because accepted is a
							// field, a resumed run still sees false and reaches the throw.
							cd = this.owner.RaiseAlert(2, 46).GetAwaiter();
							if (!cd.IsCompleted)
							{
								this.state = b = 1;
								this.awaiter = cd;
								ServerCertificateVerifier ce = this;
								this.builder.AwaitUnsafeOnCompleted(ref cd, ref ce);
								return;
							}
						}
					}
					else
					{
						cd = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = b = -1;
					}
					if (!this.accepted)
					{
						cd.GetResult();
						this.owner.LogMessage(string.Concat(new string[]
						{
							this.peerRole,
							" certificate verification failed. Aborting connection..."
						}));
						throw new SshException(280, string.Concat(new string[]
						{
							this.peerRole,
							" certificate verification failed. Connection aborted."
						}));
					}
					r = this.accepted;
				}
				catch (Exception ce)
				{
					this.state = -2;
					this.crlUrls = null;
					this.errorMessages = null;
					this.certificatePem = null;
					this.peerRole = null;
					this.builder.SetException(ce);
					return;
				}
				this.state = -2;
				this.crlUrls = null;
				this.errorMessages = null;
				this.certificatePem = null;
				this.peerRole = null;
				this.builder.SetResult(r);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine b)
			{
			}
		}

		/// <summary>
		/// Checks a key-exchange signature. It hashes MasterSecret, PreMasterSecret and the
		/// parameters, joined by ConcatThree, with the algorithm from Xn. It then reads a signature
		/// with a 16-bit length prefix from signatureMessage and verifies it against that digest.
		/// </summary>
		private sealed class KeyExchangeSignatureVerifier : IAsyncStateMachine
		{

			public int state;
			public AsyncTaskMethodBuilder builder;
			public byte[] keyExchangeParams;
			public PacketBuffer signatureMessage;
			public string hashAlgorithm;
			public bool verifyFlag;
			public ServerHandshake owner;
			private byte[] digest;
			private HashAlgorithm hasher;
			private byte[] expected;
			private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int b = this.state;
				try
				{
					TaskAwaiter @as = default(TaskAwaiter);
					// verified is a local, so it is false again on resume; the machine suspends
					// only after a failed check, so the resumed path goes on to the throw.
					bool verified = false;
					if (b != 0)
					{
						this.digest = TlsUtilities.ConcatThree(this.owner.SecurityParameters.MasterSecret, this.owner.SecurityParameters.PreMasterSecret, this.keyExchangeParams);
						this.hasher = this.owner.Xn(this.hashAlgorithm);
						this.digest = this.hasher.ComputeHash(this.digest);
						this.expected = this.signatureMessage.ReadBytes(this.signatureMessage.ReadInt16());
						verified = this.owner.SecurityParameters.VerifySignatureWithFlag(this.digest, this.expected, this.hashAlgorithm, this.verifyFlag);
						if (!verified)
						{
							// Failure sends alert level 1 with description 40 (warning
							// handshake_failure in TLS), then throws SshException 276.
							@as = this.owner.RaiseAlert(1, 40).GetAwaiter();
							if (!@as.IsCompleted)
							{
								this.state = b = 0;
								this.awaiter = @as;
								KeyExchangeSignatureVerifier bd = this;
								this.builder.AwaitUnsafeOnCompleted(ref @as, ref bd);
								return;
							}
						}
					}
					else
					{
						@as = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = b = -1;
					}
					if (!verified)
					{
						@as.GetResult();
						throw new SshException(276, "Failed to verify key exchange signature");
					}
				}
				catch (Exception be)
				{
					this.state = -2;
					this.digest = null;
					this.hasher = null;
					this.expected = null;
					this.builder.SetException(be);
					return;
				}
				this.state = -2;
				this.digest = null;
				this.hasher = null;
				this.expected = null;
				this.builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine b)
			{
			}
		}

		/// <summary>
		/// Answers a client's offered version with the highest of 771, 770, 769 and 768 (TLS 1.2,
		/// 1.1, 1.0, SSL 3.0) whose owner check is true and which is not above clientVersion.
		/// </summary>
		private sealed class ProtocolVersionNegotiator : IAsyncStateMachine
		{

			public int state;
			public AsyncTaskMethodBuilder<short> builder;
			public short clientVersion;
			public ServerHandshake owner;
			private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int b = this.state;
				short r = 0;
				try
				{
					TaskAwaiter bn = default(TaskAwaiter);
					if (b != 0)
					{
						// Anything below 768 is rejected with code 278 and no alert is sent.
						if (this.clientVersion < 768)
						{
							throw new SshException(278, "SSL 2.0 not supported");
						}
						// 771 is chosen when either L() or W() is true, so the result never
						// exceeds 771; for example, clientVersion 772 with only J() true yields
						// 769.
						if ((this.owner.L() || this.owner.W()) && this.clientVersion >= 771)
						{
							r = 771;
						}
						else if (this.owner.VerifyKeyExchangeSignature() && this.clientVersion >= 770)
						{
							r = 770;
						}
						else if (this.owner.J() && this.clientVersion >= 769)
						{
							r = 769;
						}
						else if (this.owner.DeriveSessionKeys() && this.clientVersion >= 768)
						{
							r = 768;
						}
						// An r of 0 means no version fit, so a fatal handshake_failure alert (2,
						// 40) is sent. Since r is a local reset to 0 on resume, the resumed run
						// reaches the throw naming the client version and the owner's Bs()
						// version.
						if (r == 0)
						{
							bn = this.owner.RaiseAlert(2, 40).GetAwaiter();
							if (!bn.IsCompleted)
							{
								this.state = b = 0;
								this.awaiter = bn;
								ProtocolVersionNegotiator bo = this;
								this.builder.AwaitUnsafeOnCompleted(ref bn, ref bo);
								return;
							}
						}
					}
					else
					{
						bn = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = b = -1;
					}
					if (r == 0)
					{
						bn.GetResult();
						throw new SshException(276, string.Concat(new string[]
						{
							"Client wants ",
							this.owner.Ru(this.clientVersion),
							" protocol, but the lowest enabled protocol is ",
							this.owner.Ru(this.owner.Bs())
						}));
					}
				}
				catch (Exception bq)
				{
					this.state = -2;
					this.builder.SetException(bq);
					return;
				}
				this.state = -2;
				this.builder.SetResult(r);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine b)
			{
			}
		}

		/// <summary>
		/// Walks config.W() in list order and returns the first entry from 772 down to 768 whose
		/// matching owner check is true; any other value never matches.
		/// </summary>
		private sealed class ProtocolVersionSelector : IAsyncStateMachine
		{

			public int state;
			public AsyncTaskMethodBuilder<short> builder;
			public CipherSuiteList config;
			public ServerHandshake owner;
			private int[] suites;
			private string names;
			private int index;
			private int suite;
			private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int b = this.state;
				short r = 0;
				try
				{
					TaskAwaiter bn = default(TaskAwaiter);
					bool found = false;
					if (b != 0)
					{
						// A config.w below 768 is rejected before the list is examined.
						if (this.config.w < 768)
						{
							throw new SshException(278, "SSL 2.0 not supported");
						}
						this.suites = this.config.W();
						this.names = "";
						this.index = 0;
						while (this.index < this.suites.Length)
						{
							this.suite = this.suites[this.index];
							bool br = (this.suite == 772 && this.owner.W())
								|| (this.suite == 771 && this.owner.L())
								|| (this.suite == 770 && this.owner.VerifyKeyExchangeSignature())
								|| (this.suite == 769 && this.owner.J())
								|| (this.suite == 768 && this.owner.DeriveSessionKeys());
							if (br)
							{
								r = (short)this.suite;
								found = true;
								break;
							}
							// names gathers only the rejected entries via Ru, separated by commas.
							// When nothing matches it therefore lists every offered version; for
							// example, [772, 771] with only L() true returns 771, and names holds
							// just the 772 label.
							if (this.names.Length > 0) this.names += ",";
							this.names += this.owner.Ru((short)this.suite);
							this.index++;
						}
						if (!found)
						{
							bn = this.owner.RaiseAlert(2, 40).GetAwaiter();
							if (!bn.IsCompleted)
							{
								this.state = b = 0;
								this.awaiter = bn;
								ProtocolVersionSelector bo = this;
								this.builder.AwaitUnsafeOnCompleted(ref bn, ref bo);
								return;
							}
						}
					}
					else
					{
						bn = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = b = -1;
					}
					// found is a local, false again on resume, so the run throws once the alert
					// completes; an empty list also ends here, with an empty names string.
					if (!found)
					{
						bn.GetResult();
						throw new SshException(276, string.Concat("Negotiate SSL version failed: client wants ", this.names));
					}
				}
				catch (Exception bq)
				{
					this.state = -2;
					this.suites = null;
					this.names = null;
					this.builder.SetException(bq);
					return;
				}
				this.state = -2;
				this.suites = null;
				this.names = null;
				this.builder.SetResult(r);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine b)
			{
			}
		}
	}
}
