/*
 * Builds and sends the outgoing handshake messages, each through its own explicit async state
 * machine driven by AsyncTaskMethodBuilder. In most senders MoveNext fills a PacketBuffer that
 * starts from Owner.XH, passes it to Owner.Xd and awaits the task. It then records results on the
 * owning ServerHandshake, for example byi, bxo, HandshakeState or SecurityParameters.KeyExchange,
 * and logs. State follows one scheme in every machine: 0 means suspended on the stored awaiter, -1
 * running, -2 finished. Temporary fields are cleared on both completion paths. ServerFlightSender
 * chooses among Owner.VN, VG and Ve from a stage value and awaits whichever it picks.
 */
using System;
using System.Collections.Generic;
#pragma warning disable CS0108
#pragma warning disable CS0168
#pragma warning disable CS1591
#pragma warning disable CS8618

namespace SftpClient
{
	internal sealed partial class ServerHandshake : IAsyncStreamOps
	{
		private sealed partial class EmptyStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			/// <summary>
			/// Empty body: this hook matters only for value-type state machines that must be boxed,
			/// and a class instance is already on the heap.
			/// </summary>
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Sends a message whose body is only what Owner.XH(14) put into the buffer; nothing is
		/// appended before it goes to Xd.
		/// </summary>
		private sealed class ServerHelloDoneSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			/// <summary>
			/// Resume point. 0 means MoveNext was suspended on awaiter and must collect its result,
			/// -1 means running and -2 means finished; any value other than 0 runs the body from
			/// the start.
			/// </summary>
			public int State;
			/// <summary>
			/// Owns the Task seen by the caller: AwaitUnsafeOnCompleted re-enters MoveNext when the
			/// send finishes, and SetResult or SetException completes the Task.
			/// </summary>
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			/// <summary>
			/// Every step dereferences it, so it must be set before the first MoveNext; if it is
			/// null, the NullReferenceException is caught and faults the Task.
			/// </summary>
			public ServerHandshake Owner;
			private PacketBuffer writer;
			/// <summary>
			/// Holds the send's awaiter only while suspended; the resume path resets it to default.
			/// </summary>
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public ServerHelloDoneSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				// Read once into a local so the branch below tests the value on entry, even though
				// State is reassigned before suspending.
				int state = this.State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					// First entry builds and sends; re-entry with State 0 skips to collecting the
					// awaited result.
					if (state != 0)
					{
						this.writer = this.Owner.XH(14);
						currentAwaiter = this.Owner.Xd(this.writer).GetAwaiter();

						// When Xd's task has already finished, control falls through and the
						// method completes synchronously with no second MoveNext.
						if (!currentAwaiter.IsCompleted)
						{
							// State and awaiter must be stored before AwaitUnsafeOnCompleted,
							// because the continuation may call MoveNext on another thread before
							// this call returns.
							this.State = state = 0;
							this.awaiter = currentAwaiter;
							ServerHelloDoneSender machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, ServerHelloDoneSender>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						// Resume path: take the stored awaiter, clear the field and mark the
						// machine running before GetResult can throw.
						currentAwaiter = this.awaiter;
						this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = state = -1;
					}

					// Rethrows any failure of the send, so the log line below runs only after a
					// successful send and the catch faults the Task otherwise.
					currentAwaiter.GetResult();
					this.Owner.LogMessage("ServerHelloDone message sent");
				}
				catch (System.Exception exception)
				{
					// Marks the machine finished and drops the buffer so a faulted machine keeps
					// no reference to it.
					this.State = -2;
					this.writer = null;
					Builder.SetException(exception);

					return;
				}

				this.State = -2;
				this.writer = null;
				this.Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Sends the XH(13) message with a constant three-byte prefix, an optional TLS 1.2
		/// algorithm field and a length-prefixed list of CA names capped near 16384 bytes.
		/// </summary>
		private sealed class CertificateRequestSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			public ServerHandshake Owner;
			private PacketBuffer writer;
			private System.Collections.Generic.List<CertificateContext> caCertificates;
			/// <summary>
			/// Buffer position of the 16-bit placeholder that receives the CA list length after the
			/// loop.
			/// </summary>
			private int sizeMarker;
			/// <summary>
			/// Running size of the CA list, counting each entry's 2-byte length prefix.
			/// </summary>
			private int caListLength;
			private byte[] sigAlgorithms;
			private int caIndex;
			private byte[] caBytes;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public CertificateRequestSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = this.State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					if (state != 0)
					{
						writer = Owner.XH(13);
						// The constant bytes 2, 1, 2 follow XH's output directly and do not depend
						// on session data.
						writer.WriteByte(2);
						writer.WriteByte(1);
						writer.WriteByte(2);

						// Only when IsTls12 is true does a 16-bit length plus the bytes Rg builds
						// from the comma list sit before the CA list; otherwise that field is
						// absent.
						if (Owner.SecurityParameters.IsTls12())
						{
							sigAlgorithms = ServerHandshake.Rg("sha256-rsa,sha1-dsa");

							writer.WriteInt16(sigAlgorithms.Length);
							writer.AppendBytes(sigAlgorithms);
							sigAlgorithms = null;
						}

						// Source paths are one semicolon-separated string; the loop walks whatever
						// list kx returns, so an empty result leaves a CA list length of 0.
						caCertificates = ChainVerifier.kx("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
						// Reserve a zero length and remember where it is; the real total is
						// patched in by WriteShortAt once the loop is done.
						sizeMarker = writer.GetPosition();
						writer.WriteInt16(0);

						caListLength = 0;
						caIndex = 0;

						while (caIndex < caCertificates.Count)
						{
							this.caBytes = SftpClient.DistinguishedName.EncodeString(caCertificates[caIndex].RH());

							// The check counts the current buffer position, not only the CA list.
							// Example: position 16000 and a 400-byte name gives 16000 + 400 + 2 =
							// 16402 > 16384, so the loop stops.
							if (writer.GetPosition() + caBytes.Length + 2 > 16384)
							{
								// The loop breaks rather than skipping, so every name after the
								// first one that does not fit is dropped, even a shorter later
								// one.
								Owner.LogMessage("CA certificates list exceeds 16K. The list will be truncated.");
								break;
							}

							writer.WriteInt16(caBytes.Length);
							writer.AppendBytes(caBytes);
							// Example: a 95-byte encoded name adds 97, the name plus its 2-byte
							// prefix.
							caListLength = caListLength + caBytes.Length + 2;
							this.caBytes = null;
							caIndex++;
						}

						// Writes the final total over the placeholder; a list truncated by the
						// break still gets a length matching the bytes actually written.
						writer.WriteShortAt(sizeMarker, caListLength);
						currentAwaiter = Owner.Xd(writer).GetAwaiter();

						if (!currentAwaiter.IsCompleted)
						{
							this.State = state = 0;
							awaiter = currentAwaiter;
							CertificateRequestSender machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, CertificateRequestSender>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						currentAwaiter = awaiter;
						awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = state = -1;
					}

					currentAwaiter.GetResult();
					// HandshakeState becomes 3 only after the send succeeds; a failed send leaves
					// it unchanged.
					Owner.HandshakeState = 3;
					Owner.LogMessage("CertificateRequest message sent");
				}
				catch (System.Exception exception)
				{
					this.State = -2;
					writer = null;
					caCertificates = null;
					Builder.SetException(exception);

					return;
				}

				// Both completion paths release the CA list along with the writer.
				this.State = -2;
				writer = null;
				caCertificates = null;
				this.Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Also sends an XH(13) message and logs the same text as CertificateRequestSender, but the
		/// body here is a length-prefixed SessionSecret followed by a block of 16-bit scheme
		/// values.
		/// </summary>
		private sealed class CertificateRequestAuthoritiesSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			public ServerHandshake Owner;
			private PacketBuffer writer;
			private int authorityLength;
			private PacketBuffer nameWriter;
			private string[] authorities;
			private int authorityIndex;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public CertificateRequestAuthoritiesSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = this.State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					if (state != 0)
					{
						writer = Owner.XH(13);
						// Length 0 when SessionSecret is null; it is written as one byte, and the
						// bytes follow only when it is positive.
						authorityLength = Owner.SecurityParameters.SessionSecret != null ? Owner.SecurityParameters.SessionSecret.Length : 0;

						writer.WriteByte(authorityLength);

						if (authorityLength > 0)
							writer.AppendBytes(Owner.SecurityParameters.SessionSecret);

						// Built in its own buffer so its total size can be written in front of it
						// in writer.
						nameWriter = new PacketBuffer();
						nameWriter.WriteInt16(13);
						// ClientSignatureSchemeNames is split on commas; each resulting name
						// contributes one 16-bit value below.
						authorities = StringUtil.g(Owner.ClientSignatureSchemeNames, ",", true, false);
						// Outer length counts the inner length field plus the entries. Example
						// with 3 names: writes 13, then 8, then 6, then three values, for a block
						// of 12 bytes.
						nameWriter.WriteInt16(authorities.Length * 2 + 2);
						// With no names the block is 13, 2, 0 and nothing else.
						nameWriter.WriteInt16(authorities.Length * 2);

						authorityIndex = 0;

						while (authorityIndex < authorities.Length)
						{
							// Each name becomes the value returned by
							// TlsUtilities.SignatureSchemeFromName.
							nameWriter.WriteInt16(TlsUtilities.SignatureSchemeFromName(authorities[authorityIndex]));
							authorityIndex++;
						}

						// Total size of nameWriter's content, then the content itself; 12 for the
						// three-name example.
						writer.WriteInt16(nameWriter.GetLength());
						writer.AppendBytes(nameWriter.ToArray());
						currentAwaiter = Owner.Xd(writer).GetAwaiter();

						if (!currentAwaiter.IsCompleted)
						{
							this.State = state = 0;
							this.awaiter = currentAwaiter;
							CertificateRequestAuthoritiesSender machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, CertificateRequestAuthoritiesSender>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						currentAwaiter = this.awaiter;
						this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = state = -1;
					}

					currentAwaiter.GetResult();
					Owner.LogMessage("CertificateRequest message sent");
				}
				catch (System.Exception exception)
				{
					this.State = -2;
					writer = null;
					nameWriter = null;
					authorities = null;
					Builder.SetException(exception);

					return;
				}

				this.State = -2;
				writer = null;
				nameWriter = null;
				authorities = null;
				Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Sends a one-byte body through Owner.a instead of Xd, and updates the owner's session and
		/// record state only after that send completes.
		/// </summary>
		private sealed class ChangeCipherSpecSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			public ServerHandshake Owner;
			private PacketBuffer writer;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public ChangeCipherSpecSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = this.State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					if (state != 0)
					{
						// Built directly rather than through XH: the body is the single byte 1,
						// passed to Owner.a with 20 and the current ProtocolVersion.
						writer = new PacketBuffer();
						writer.WriteByte(1);

						currentAwaiter = this.Owner.a((byte)20, this.Owner.SecurityParameters.ProtocolVersion, writer).GetAwaiter();

						if (!currentAwaiter.IsCompleted)
						{
							this.State = state = 0;
							this.awaiter = currentAwaiter;
							ChangeCipherSpecSender machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, ChangeCipherSpecSender>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						currentAwaiter = this.awaiter;
						this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = state = -1;
					}

					currentAwaiter.GetResult();

					// Runs only after GetResult, so the message is already out before any of this
					// state changes. A server keeps the new entry in bxu and names it from bxz,
					// while a client passes it to RB.
					if (this.Owner.IsServer)
					{
						this.Owner.bxu = new CertificateEntry(this.Owner.SecurityParameters.SessionIdentifier, this.Owner.SecurityParameters.SessionHash);
						this.Owner.bxu.SetName(this.Owner.bxz);
					}
					else
					{
						this.Owner.RB(new CertificateEntry(this.Owner.SecurityParameters.SessionIdentifier, this.Owner.SecurityParameters.SessionHash));
					}

					// A client always replaces bxo with the current SecurityParameters; a server
					// fills bxo only when it is null and keeps an existing one.
					if (this.Owner.IsServer == false || this.Owner.bxo == null)
					{
						this.Owner.bxo = this.Owner.SecurityParameters;
					}

					// Copies PeerRecordState into bxo and calls y() on it; when bxo is
					// SecurityParameters itself, the copy assigns the field to itself.
					this.Owner.bxo.PeerRecordState = this.Owner.SecurityParameters.PeerRecordState;
					this.Owner.bxo.PeerRecordState.y();
					this.Owner.LogMessage("ChangeCipherSpec message sent. Switching write context");
				}
				catch (System.Exception exception)
				{
					this.State = -2;
					writer = null;
					Builder.SetException(exception);

					return;
				}

				this.State = -2;
				writer = null;
				Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Sends the XH(20) message whose body is the bytes Owner.ReadSignatureSchemes computes
		/// from KeyHelper and the label.
		/// </summary>
		private sealed class FinishedSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			/// <summary>
			/// Must be set by the caller before starting; it supplies the label and is passed on to
			/// ReadSignatureSchemes.
			/// </summary>
			public TlsContext KeyHelper;
			public ServerHandshake Owner;
			private byte[] verifyData;
			private PacketBuffer writer;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public FinishedSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					if (state != 0)
					{
						// Label requested with true; it is used only as input to
						// ReadSignatureSchemes below.
						this.verifyData = KeyHelper.GetFinishedLabel(true);
						this.writer = Owner.XH(20);

						// FailWithAlert decides which Owner field keeps the computed bytes, y when
						// true and bza otherwise; in both cases the same bytes become the body.
						if (Owner.FailWithAlert())
						{
							Owner.y = Owner.ReadSignatureSchemes(KeyHelper, this.verifyData, true);
							this.writer.AppendBytes(Owner.y);
						}
						else
						{
							Owner.bza = Owner.ReadSignatureSchemes(KeyHelper, this.verifyData, true);
							this.writer.AppendBytes(Owner.bza);
						}

						currentAwaiter = Owner.Xd(this.writer).GetAwaiter();

						if (!currentAwaiter.IsCompleted)
						{
							State = state = 0;
							this.awaiter = currentAwaiter;
							FinishedSender machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, FinishedSender>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						currentAwaiter = this.awaiter;
						this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						State = state = -1;
					}

					currentAwaiter.GetResult();
					Owner.LogMessage("Finished message sent");
				}
				catch (System.Exception exception)
				{
					State = -2;
					this.verifyData = null;
					this.writer = null;
					Builder.SetException(exception);

					return;
				}

				this.State = -2;
				this.verifyData = null;
				this.writer = null;
				Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Sends a two-byte body through Owner.a with 21 and a record version taken from the
		/// session, logging nothing on success.
		/// </summary>
		private sealed class AlertSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			/// <summary>
			/// First byte of the body; VersionMinor follows as the second.
			/// </summary>
			public int VersionMajor;
			public int VersionMinor;
			public ServerHandshake Owner;
			private PacketBuffer writer;
			private short recordVersion;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public AlertSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = this.State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					if (state != 0)
					{
						// Capacity 2 matches the two bytes written next.
						writer = new PacketBuffer(2);
						writer.WriteByte(VersionMajor);
						writer.WriteByte(VersionMinor);
						// Falls back to bxo's version when SecurityParameters is null; if bxo is
						// null too, the exception is thrown inside the try and faults the Task.
						recordVersion = Owner.SecurityParameters != null ? Owner.SecurityParameters.ProtocolVersion : Owner.bxo.ProtocolVersion;

						currentAwaiter = Owner.a((byte)21, recordVersion, writer).GetAwaiter();

						if (!currentAwaiter.IsCompleted)
						{
							this.State = state = 0;
							this.awaiter = currentAwaiter;
							AlertSender machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, AlertSender>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						currentAwaiter = this.awaiter;
						this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = state = -1;
					}

					currentAwaiter.GetResult();
				}
				catch (System.Exception exception)
				{
					this.State = -2;
					this.writer = null;
					Builder.SetException(exception);

					return;
				}

				this.State = -2;
				this.writer = null;
				this.Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Sends an XH(11) message carrying the local certificate chain, or an empty list when
		/// ClientSignatureSchemes is null, after checking the chain against CA bundles and any PEM
		/// text in byh.
		/// </summary>
		private sealed class CertificateSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			public ServerHandshake Owner;
			private PacketBuffer writer;
			private PacketBuffer chainWriter;
			/// <summary>
			/// Chain returned by ClientSignatureSchemes.f; replaced by a one-element array if
			/// building it throws SshException.
			/// </summary>
			private CertificateContext[] chain;
			private ItemList certificates;
			private CertificateStore2 pemReader;
			private ItemList pemEntries;
			private int pemIndex;
			/// <summary>
			/// Trust anchors for ks: bundle CAs first, then the certificates loaded from byh.
			/// </summary>
			private System.Collections.Generic.List<CertificateContext> trustList;
			private System.Collections.Generic.List<CertificateContext> caList;
			private System.Collections.Generic.List<CertificateContext> chainList;
			private int caIndex;
			private int certIndex;
			private int chainIndex;
			private SshException chainError;
			private int derIndex;
			private byte[] derBytes;
			private int emptyLength;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public CertificateSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = this.State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					if (state != 0)
					{
						writer = Owner.XH(11);

						// DTLS only: one length byte, 0 when SessionSecret is null, followed by
						// the secret's bytes.
						if (Owner.IsDtls)
						{
							writer.WriteByte(Owner.SecurityParameters.SessionSecret == null ? 0 : Owner.SecurityParameters.SessionSecret.Length);

							if (Owner.SecurityParameters.SessionSecret != null)
							{
								writer.AppendBytes(Owner.SecurityParameters.SessionSecret);
							}
						}

						// No certificate configured: the body ends with a 24-bit zero, that is an
						// empty list; the log line is written only for a resumed client session.
						if (Owner.ClientSignatureSchemes == null)
						{
							writer.WriteInt24(0);

							if (Owner.SecurityParameters.IsClient && (Owner.SecurityParameters.IsSessionResumed))
							{
								Owner.LogMessage("Client certificate is not specified.");
							}
						}
						else
						{
							chainWriter = new PacketBuffer();
							chain = null;

							try
							{
								certificates = new ItemList();

								// When StringUtil.yi(Owner.byh) is false, byh is read through
								// CertificateStore2 and each entry's W() result becomes a
								// CertificateContext.
								if (!StringUtil.yi(Owner.byh))
								{
									pemReader = new CertificateStore2();
									pemReader.D(Owner.byh);
									pemEntries = pemReader.ql();
									pemIndex = 0;

									while (pemIndex < pemEntries.Count)
									{
										certificates.Add(new CertificateContext(((global::CertificateEntry)(pemEntries[pemIndex])).W()));
										pemIndex++;
									}

									pemReader = null;
									pemEntries = null;
								}

								// The loaded certificates are passed to f, which returns the chain
								// to send.
								chain = Owner.ClientSignatureSchemes.f(certificates);

								// ks verification is skipped only when the chain is non-empty and
								// its last element passes Sz; an empty chain or a last element
								// failing Sz is checked.
								if (!(chain.Length != 0 && chain[chain.Length - 1].Sz()))
								{
									trustList = new System.Collections.Generic.List<CertificateContext>();
									this.caList = ChainVerifier.kx("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
									caIndex = 0;

									while (caIndex < this.caList.Count)
									{
										trustList.Add(this.caList[caIndex]);
										caIndex++;
									}

									certIndex = 0;

									while (certIndex < certificates.Count)
									{
										trustList.Add((CertificateContext)(certificates[certIndex]));
										certIndex++;
									}

									this.chainList = new System.Collections.Generic.List<CertificateContext>();
									chainIndex = 0;

									while (chainIndex < chain.Length)
									{
										this.chainList.Add(chain[chainIndex]);
										chainIndex++;
									}

									// A false result from ks is reported through Owner.a with 279
									// and the message text.
									if (!ChainVerifier.ks(this.chainList, trustList))
									{
										Owner.a(279, "Could not get certificate chain for our certificate");
									}

									trustList = null;
									this.caList = null;
									this.chainList = null;
								}

								certificates = null;
							}
							catch (SshException error)
							{
								chainError = error;
								Owner.a(279, "Could not get certificate chain for our certificate");
								chain = new CertificateContext[] { Owner.ClientSignatureSchemes };
							}

							derIndex = 0;

							while (chain != null && derIndex < chain.Length)
							{
								// In a chain of two or more, the last element is not sent when it
								// passes Sz. A lone certificate is always sent.
								if (derIndex == chain.Length - 1 && derIndex > 0 && chain[derIndex].Sz())
								{
									break;
								}

								// Elements whose RJ result is null or empty are skipped, so fewer
								// certificates can be written than chain holds.
								this.derBytes = chain[derIndex].RJ();

								if (this.derBytes != null && this.derBytes.Length != 0)
								{
									// Each certificate gets a 24-bit length prefix; under DTLS a
									// 16-bit zero follows every entry.
									chainWriter.WriteInt24(this.derBytes.Length);
									chainWriter.AppendBytes(this.derBytes);

									if (Owner.IsDtls)
									{
										emptyLength = 0;
										chainWriter.WriteInt16(emptyLength);
									}
								}

								this.derBytes = null;
								derIndex++;
							}

							// AppendRange copies only the first GetLength() bytes of GetData, so
							// unused capacity in chainWriter is not sent.
							writer.WriteInt24(chainWriter.GetLength());
							writer.AppendRange(chainWriter.GetData(), 0, chainWriter.GetLength());
							// byi is taken from ClientSignatureSchemes.Sc() once the chain has
							// been written.
							Owner.byi = Owner.ClientSignatureSchemes.Sc();
							chainWriter = null;
							chain = null;
						}

						currentAwaiter = Owner.Xd(writer).GetAwaiter();

						if (!currentAwaiter.IsCompleted)
						{
							this.State = state = 0;
							this.awaiter = currentAwaiter;
							CertificateSender machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, CertificateSender>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						currentAwaiter = this.awaiter;
						this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = state = -1;
					}

					currentAwaiter.GetResult();

					// The log line only confirms a certificate was sent; the empty-list case
					// completes without it.
					if (Owner.ClientSignatureSchemes != null)
						Owner.LogMessage("Certificate sent to peer");
				}
				catch (System.Exception exception)
				{
					this.State = -2;
					writer = null;
					Builder.SetException(exception);

					return;
				}

				this.State = -2;
				writer = null;
				this.Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Reads a stage number from LocalRecordState and awaits at most one of Owner.VN, VG or Ve;
		/// other stages complete at once with nothing sent.
		/// </summary>
		private sealed class ServerFlightSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			public ServerHandshake Owner;
			/// <summary>
			/// Stage read once at the start; the resume path does not read it again.
			/// </summary>
			private int stage;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public ServerFlightSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					// States 0, 1 and 2 are the three resume points, one per possible task; all
					// resume alike because nothing follows the await.
					if (state >= 0 && state <= 2)
					{
						currentAwaiter = awaiter;
						awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						State = state = -1;
						currentAwaiter.GetResult();
					}
					else
					{
						System.Threading.Tasks.Task next = null;
						int nextState = -1;

						this.stage = Owner.SecurityParameters.LocalRecordState.j.b();

						switch (this.stage)
						{
							// Stage 2 sends only when IsLegacyRsaKey is true; otherwise next stays
							// null.
							case 2:
								if (Owner.SecurityParameters.IsLegacyRsaKey())
								{
									next = Owner.VN();
									nextState = 0;
								}

								break;

							// Stages 5 through 10 all await VG.
							case 5:
							case 6:
							case 7:
							case 8:
							case 9:
							case 10:
								next = Owner.VG();
								nextState = 1;
								break;

							// Stages 11, 12 and 15 await Ve; stages 13 and 14 fall outside every
							// case.
							case 11:
							case 12:
							case 15:
								next = Owner.Ve();
								nextState = 2;
								break;
						}

						// No task chosen, for example stage 3 or stage 2 without a legacy RSA key:
						// the machine finishes immediately with success.
						if (next != null)
						{
							currentAwaiter = next.GetAwaiter();

							if (!currentAwaiter.IsCompleted)
							{
								// The stored state records which of the three calls was pending.
								State = state = nextState;
								awaiter = currentAwaiter;
								ServerFlightSender machine = this;
								Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, ServerFlightSender>(ref currentAwaiter, ref machine);

								return;
							}

							currentAwaiter.GetResult();
						}
					}
				}
				catch (System.Exception exception)
				{
					State = -2;
					Builder.SetException(exception);
					return;
				}

				State = -2;
				Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Sends an XH(12) message with ephemeral RSA modulus and exponent, an optional TLS 1.2
		/// algorithm field, and the VL result computed over the parameter bytes.
		/// </summary>
		private sealed class RsaKeyExchangeSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			public ServerHandshake Owner;
			private System.Security.Cryptography.RSAParameters rsaParameters;
			private byte[] modulus;
			private byte[] exponent;
			private PacketBuffer paramWriter;
			private byte[] serverParams;
			private PacketBuffer writer;
			private bool useMd5Sha1;
			private string signatureHash;
			private byte[] signature;
			private string digestName;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public RsaKeyExchangeSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = this.State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					if (state != 0)
					{
						// Both values have a leading zero stripped before they are
						// length-prefixed.
						rsaParameters = TlsContext.GetExportRsaParameters();
						modulus = TlsContext.StripLeadingZero(rsaParameters.Modulus);
						this.exponent = TlsContext.StripLeadingZero(rsaParameters.Exponent);
						// The unstripped parameters are stored on the session before anything is
						// sent.
						Owner.SecurityParameters.SetRsaParameters(rsaParameters);
						// Capacity is the two values plus two 2-byte prefixes. Example: a 128-byte
						// modulus and a 3-byte exponent give 135.
						paramWriter = new PacketBuffer(modulus.Length + this.exponent.Length + 4);
						paramWriter.WriteInt16(modulus.Length);
						paramWriter.AppendBytes(modulus);
						paramWriter.WriteInt16(this.exponent.Length);
						paramWriter.AppendBytes(this.exponent);
						this.serverParams = paramWriter.ToArray();

						writer = Owner.XH(12);
						writer.AppendBytes(this.serverParams);

						// This flag from hs() selects the hash name and, under TLS 1.2, the -rsa
						// or -dsa suffix.
						useMd5Sha1 = Owner.SecurityParameters.LocalRecordState.j.hs();
						// Example: flag false gives SHA1, and under TLS 1.2 the field built from
						// "sha1-dsa".
						signatureHash = "SHA1";

						if (useMd5Sha1)
							signatureHash = "MD5SHA1";

						if (Owner.SecurityParameters.IsTls12())
						{
							digestName = "sha1";

							// With the flag true, ProtocolVersionIndex 1 gives sha256 and SHA256,
							// index 2 gives sha384 and SHA384, and any other index keeps sha1 with
							// MD5SHA1.
							if ((useMd5Sha1 == true) && Owner.SecurityParameters.ProtocolVersionIndex == 1)
							{
								digestName = "sha256";
								signatureHash = "SHA256";
							}

							if ((useMd5Sha1 == true) && Owner.SecurityParameters.ProtocolVersionIndex == 2)
							{
								digestName = "sha384";
								signatureHash = "SHA384";
							}

							writer.AppendBytes(ServerHandshake.Rg(digestName + (useMd5Sha1 ? "-rsa" : "-dsa")));
							digestName = null;
						}

						// VL receives only serverParams and the chosen hash name; its result is
						// written with a 16-bit length.
						signature = Owner.VL(this.serverParams, signatureHash);
						writer.WriteInt16(signature.Length);
						writer.AppendBytes(signature);

						currentAwaiter = Owner.Xd(writer).GetAwaiter();

						if (!currentAwaiter.IsCompleted)
						{
							this.State = state = 0;
							this.awaiter = currentAwaiter;
							RsaKeyExchangeSender machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, RsaKeyExchangeSender>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						currentAwaiter = this.awaiter;
						this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = state = -1;
					}

					currentAwaiter.GetResult();
					Owner.LogMessage("ServerKeyExchange message with ephemeral RSA keys sent");
					// Here byi is derived only after a successful send, whereas the DH and ECDH
					// senders set it before sending.
					Owner.byi = Owner.DeriveSessionKeys(Owner.SecurityParameters.LocalCertificate, signatureHash, false);
				}
				catch (System.Exception exception)
				{
					this.State = -2;
					rsaParameters = default(System.Security.Cryptography.RSAParameters);
					modulus = null;
					this.exponent = null;
					paramWriter = null;
					this.serverParams = null;
					writer = null;
					signatureHash = null;
					signature = null;
					Builder.SetException(exception);

					return;
				}

				this.State = -2;
				rsaParameters = default(System.Security.Cryptography.RSAParameters);
				modulus = null;
				this.exponent = null;
				paramWriter = null;
				this.serverParams = null;
				writer = null;
				signatureHash = null;
				signature = null;
				Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Sends an XH(12) message with Diffie-Hellman prime, generator and public value, adding
		/// the hash/signature block only when hN() is false.
		/// </summary>
		private sealed class DhKeyExchangeSender2 : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			public ServerHandshake Owner;
			private KeyExchangeGroup dhParameters;
			private byte[] prime;
			private byte[] generator;
			private byte[] publicKey;
			private PacketBuffer paramWriter;
			private byte[] serverParams;
			private PacketBuffer writer;
			private bool useMd5Sha1;
			private string hashName;
			private byte[] signature;
			private string digestName;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public DhKeyExchangeSender2() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = this.State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					if (state != 0)
					{
						// Group taken from KeyExchangeGroup.f and initialised with hM(), byd and
						// false before its values are read.
						dhParameters = KeyExchangeGroup.f();
						dhParameters.S(Owner.SecurityParameters.LocalRecordState.j.hM(), Owner.byd, false);

						// Prime and public value have a leading zero stripped, while the generator
						// is written as returned.
						this.prime = TlsContext.StripLeadingZero(dhParameters.o());
						generator = dhParameters.L();
						this.publicKey = TlsContext.StripLeadingZero(dhParameters.pZ());

						// Capacity is the three values plus three 2-byte prefixes. Example: 256 +
						// 1 + 256 + 6 = 519.
						paramWriter = new PacketBuffer(this.prime.Length + generator.Length + this.publicKey.Length + 6);
						paramWriter.WriteInt16(this.prime.Length);
						paramWriter.AppendBytes(this.prime);
						paramWriter.WriteInt16(generator.Length);
						paramWriter.AppendBytes(generator);
						paramWriter.WriteInt16(this.publicKey.Length);
						paramWriter.AppendBytes(this.publicKey);

						this.serverParams = paramWriter.ToArray();

						writer = Owner.XH(12);
						writer.AppendBytes(this.serverParams);

						// When hN() is true, the message carries only the parameters and byi is
						// left unchanged.
						if (!Owner.SecurityParameters.LocalRecordState.j.hN())
						{
							useMd5Sha1 = Owner.SecurityParameters.LocalRecordState.j.hs();
							hashName = "SHA1";

							if (useMd5Sha1 == true)
								hashName = "MD5SHA1";

							if (Owner.SecurityParameters.IsTls12())
							{
								digestName = "sha1";

								// Same hash and suffix choice as the RSA sender: flag true with
								// index 1 gives sha256, with index 2 gives sha384.
								if ((useMd5Sha1 == true) && Owner.SecurityParameters.ProtocolVersionIndex == 1)
								{
									digestName = "sha256";
									hashName = "SHA256";
								}

								if ((useMd5Sha1 == true) && Owner.SecurityParameters.ProtocolVersionIndex == 2)
								{
									digestName = "sha384";
									hashName = "SHA384";
								}

								writer.AppendBytes(ServerHandshake.Rg(digestName + (useMd5Sha1 ? "-rsa" : "-dsa")));
								digestName = null;
							}

							signature = Owner.VL(this.serverParams, hashName);
							writer.WriteInt16(signature.Length);
							writer.AppendBytes(signature);
							// byi is set before the send, so it changes even if the send later
							// fails.
							Owner.byi = Owner.DeriveSessionKeys(Owner.SecurityParameters.LocalCertificate, hashName, false);
							hashName = null;
							signature = null;
						}

						// The group is stored on the session before sending, so a failed send
						// still leaves it in place.
						Owner.SecurityParameters.KeyExchange = dhParameters;
						currentAwaiter = Owner.Xd(writer).GetAwaiter();

						if (!currentAwaiter.IsCompleted)
						{
							this.State = state = 0;
							this.awaiter = currentAwaiter;
							DhKeyExchangeSender2 machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, DhKeyExchangeSender2>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						currentAwaiter = this.awaiter;
						this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = state = -1;
					}

					currentAwaiter.GetResult();
					Owner.LogMessage("ServerKeyExchange message with Diffie-Hellman keys sent");
				}
				catch (System.Exception exception)
				{
					this.State = -2;
					dhParameters = null;
					this.prime = null;
					generator = null;
					this.publicKey = null;
					paramWriter = null;
					this.serverParams = null;
					writer = null;
					Builder.SetException(exception);

					return;
				}

				this.State = -2;
				dhParameters = null;
				this.prime = null;
				generator = null;
				this.publicKey = null;
				paramWriter = null;
				this.serverParams = null;
				writer = null;
				Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Sends an XH(12) message with the ECDH public point from the session's key exchange and,
		/// unless hN() is true, a signature block.
		/// </summary>
		private sealed class EcdhKeyExchangeSender : System.Runtime.CompilerServices.IAsyncStateMachine
		{
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			public ServerHandshake Owner;
			private EcdhKeyExchange ecdhParameters;
			private byte[] publicPoint;
			private PacketBuffer paramWriter;
			private byte[] serverParams;
			private PacketBuffer writer;
			private string hashName;
			private byte[] signature;
			private int hashAlgorithmId;
			private int signatureAlgorithmId;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public EcdhKeyExchangeSender() : base()
			{
				return;
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int state = State;

				try
				{
					System.Runtime.CompilerServices.TaskAwaiter currentAwaiter;

					if (state != 0)
					{
						// KeyExchange must already hold an EcdhKeyExchange; any other type throws
						// InvalidCastException and faults the Task.
						ecdhParameters = (EcdhKeyExchange)(object)(Owner.SecurityParameters.KeyExchange);
						// y() is called before pZ() is read for the public point.
						ecdhParameters.y();
						this.publicPoint = ecdhParameters.pZ();
						this.paramWriter = new PacketBuffer();
						// Layout: byte 3, the 16-bit value from b(), one length byte, then the
						// point; a 65-byte point is preceded by the byte 65.
						this.paramWriter.WriteByte(3);
						this.paramWriter.WriteInt16(ecdhParameters.b());
						this.paramWriter.WriteByte(this.publicPoint.Length);
						this.paramWriter.AppendBytes(this.publicPoint);
						serverParams = this.paramWriter.ToArray();

						writer = Owner.XH(12);
						writer.AppendBytes(serverParams);

						if (!Owner.SecurityParameters.LocalRecordState.j.hN())
						{
							// Before TLS 1.2 the hash name stays MD5SHA1 and no algorithm bytes
							// are written.
							hashName = "MD5SHA1";

							if (Owner.SecurityParameters.IsTls12())
							{
								// Index 1 gives id 4 with sha256, index 2 gives id 5 with sha384,
								// and any other index gives id 2 with sha1.
								if (Owner.SecurityParameters.ProtocolVersionIndex == 1)
								{
									hashAlgorithmId = 4;
									hashName = "sha256";
								}
								else if (Owner.SecurityParameters.ProtocolVersionIndex == 2)
								{
									hashAlgorithmId = 5;
									hashName = "sha384";
								}
								else
								{
									hashAlgorithmId = 2;
									hashName = "sha1";
								}

								// Second byte is 3 when the stage from j.b() is 11 and 1 for every
								// other stage.
								if (Owner.SecurityParameters.LocalRecordState.j.b() == 11)
									signatureAlgorithmId = 3;
								else
									signatureAlgorithmId = 1;

								writer.WriteByte(hashAlgorithmId);
								writer.WriteByte(signatureAlgorithmId);
							}

							signature = Owner.VL(serverParams, hashName);
							writer.WriteInt16(signature.Length);
							writer.AppendBytes(signature);
							// byi is derived before sending from LocalCertificate and the same
							// hash name.
							Owner.byi = Owner.DeriveSessionKeys(Owner.SecurityParameters.LocalCertificate, hashName, false);
							hashName = null;
							signature = null;
						}

						currentAwaiter = Owner.Xd(writer).GetAwaiter();

						if (!currentAwaiter.IsCompleted)
						{
							State = state = 0;
							this.awaiter = currentAwaiter;
							EcdhKeyExchangeSender machine = this;
							Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, EcdhKeyExchangeSender>(ref currentAwaiter, ref machine);

							return;
						}
					}
					else
					{
						currentAwaiter = this.awaiter;
						this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						State = state = -1;
					}

					currentAwaiter.GetResult();
					Owner.LogMessage("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
				}
				catch (System.Exception exception)
				{
					State = -2;
					ecdhParameters = null;
					this.publicPoint = null;
					this.paramWriter = null;
					serverParams = null;
					this.writer = null;
					Builder.SetException(exception);

					return;
				}

				this.State = -2;
				ecdhParameters = null;
				this.publicPoint = null;
				this.paramWriter = null;
				serverParams = null;
				writer = null;
				Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		private sealed partial class FinishedFlightSender
		{
			/// <summary>
			/// Same State, Builder and Owner layout as the other senders in this class.
			/// </summary>
			public int State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			public ServerHandshake Owner;
			private int pending;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;

			public FinishedFlightSender() : base()
			{
				return;
			}
		}
	}
}
