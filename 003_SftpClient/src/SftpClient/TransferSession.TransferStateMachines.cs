/*
 * Holds hand-written async state machines for a transfer session: one writes a buffer through one
 * of two owner paths, one resolves a symbolic link, one drains queued name pairs into transfer
 * items, and one declares the state of a larger transfer loop. Each MoveNext reads the saved state
 * and either resumes the awaiter it parked before suspending or starts fresh. It finishes by
 * setting state to -2 and completing its builder with a result or the caught exception. Values
 * that must survive a suspension, such as the current names and the open stream, are kept in
 * fields rather than locals.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SftpClient
{
	internal partial class TransferSession : IEngineOptions, IClientCallbacks
	{
		/// <summary>
		/// Awaits a single write of buffer, routed by owner.eib: through owner.ehw.GR when it is
		/// set, otherwise through owner.Yx; states 0 and 1 mark which of the two awaits was parked.
		/// </summary>
		private sealed class WriteBufferStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// -1 while running, 0 or 1 while suspended on the matching await, -2 once finished.
			/// </summary>
			public int state;

			public AsyncTaskMethodBuilder builder;

			private TaskAwaiter awaiter;

			public TransferSession owner;

			public byte[] buffer;

			void IAsyncStateMachine.MoveNext()
			{
				int num = this.state;
				try
				{
					TaskAwaiter taskAwaiter;
					WriteBufferStateMachine machine;
					// Both parked states resume the same way because both awaits share one awaiter
					// field of one type, so the route chosen before suspending no longer matters.
					if (num == 0 || num == 1)
					{
						taskAwaiter = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = num = -1;
						// GetResult rethrows any failure of the write, so the catch below faults
						// the builder instead of completing it.
						taskAwaiter.GetResult();
					}
					else if (this.owner.eib)
					{
						taskAwaiter = this.owner.ehw.GR(this.buffer).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							this.state = num = 0;
							this.awaiter = taskAwaiter;
							machine = this;
							this.builder.AwaitUnsafeOnCompleted<TaskAwaiter, WriteBufferStateMachine>(ref taskAwaiter, ref machine);
							return;
						}
						taskAwaiter.GetResult();
					}
					else
					{
						taskAwaiter = this.owner.Yx(this.buffer).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							this.state = num = 1;
							this.awaiter = taskAwaiter;
							machine = this;
							this.builder.AwaitUnsafeOnCompleted<TaskAwaiter, WriteBufferStateMachine>(ref taskAwaiter, ref machine);
							return;
						}
						taskAwaiter.GetResult();
					}
				}
				catch (Exception exception)
				{
					this.state = -2;
					this.builder.SetException(exception);
					return;
				}
				this.state = -2;
				this.builder.SetResult();
			}

			/// <summary>
			/// Left empty: the machine is a class and is handed to the builder by reference at each
			/// await.
			/// </summary>
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine A_0)
			{
			}

			public WriteBufferStateMachine()
			{
			}
		}

		/// <summary>
		/// Resolves path to its link target, returning the decoded name from the reply and also
		/// storing it back into path.
		/// </summary>
		private sealed class ReadLinkStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder<string> builder;

			private PacketBuffer requestPacket;

			private PacketBuffer responsePacket;

			private PacketBuffer responseHolder;

			private string message;

			public TransferSession owner;

			public string path;

			private TaskAwaiter<PacketBuffer> awaiter;

			void IAsyncStateMachine.MoveNext()
			{

				int num = this.state;
				string result;
				try
				{
					TaskAwaiter<PacketBuffer> taskAwaiter;
					if (num != 0)
					{
						// Sessions whose negotiated version (owner.egd) is below 3 are refused
						// with error 1103 before any packet is built.
						if (this.owner.egd < 3) throw new SshException(1103, "Not supported for SFTP version " + this.owner.egd.ToString());
						this.requestPacket = FileProtocol.CreateHeader(19);
						// The path is encoded with the session charset, and the reply is decoded
						// with the same charset below.
						this.requestPacket.WriteEncodedString(this.path, ((SessionBase)this.owner).GetCharset());
						taskAwaiter = this.owner.V(this.requestPacket, 104, 5, "Read link.").GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							this.state = num = 0;
							this.awaiter = taskAwaiter;
							ReadLinkStateMachine machine = this;
							this.builder.AwaitUnsafeOnCompleted<TaskAwaiter<PacketBuffer>, ReadLinkStateMachine>(ref taskAwaiter, ref machine);
							return;
						}
					}
					else
					{
						taskAwaiter = this.awaiter;
						this.awaiter = default(TaskAwaiter<PacketBuffer>);
						this.state = num = -1;
					}
					this.responseHolder = taskAwaiter.GetResult();
					this.responsePacket = this.responseHolder;
					this.responseHolder = null;
					// owner.egj is checked once the reply arrives; when it equals 5 the link is
					// reported as unresolvable with error 1106 and the packet is not read.
					if (this.owner.egj == 5) {
						this.message = "Cannot resolve symbol link \"" + this.path + "\": link target does not exist.";
						throw new SshException(1106, this.message);
					}
					// The leading integer is read and discarded only to move the cursor to the
					// name string.
					this.responsePacket.ReadInt32();
					this.path = this.responsePacket.ReadEncoded(((SessionBase)this.owner).GetCharset());
					result = this.path;
				}
				catch (Exception exception)
				{
					// Packet references are cleared on both exits so the finished machine no
					// longer holds them.
					this.state = -2;
					this.requestPacket = null;
					this.responsePacket = null;
					this.builder.SetException(exception);
					return;
				}
				this.state = -2;
				this.requestPacket = null;
				this.responsePacket = null;
				this.builder.SetResult(result);
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine A_0)
			{
			}

			public ReadLinkStateMachine()
			{
			}
		}

		/// <summary>
		/// Takes remote/local name pairs off the front of owner.ehm, opens each through owner.a,
		/// and adds the resulting items to results until the queue holds fewer than two entries or
		/// results reaches owner.ehn.
		/// </summary>
		private sealed class ReceiveFilesStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public ItemList results;

			public TransferSession owner;

			private string remoteName;

			private string localName;

			private string errorText;

			private TransferItem currentFile;

			private TransferItem openedFile;

			private long[] sizes;

			private AttributeSet stream;

			private TransferItem awaitedFile;

			private SshException transferError;

			private IOException closeError;

			private SshException fatalError;

			private TaskAwaiter<TransferItem> awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = this.state;
				try
				{
					bool resuming = num == 0 || num == 1;
					// A failed pair adds nothing to results, so the loop keeps going: with three
					// queued pairs, ehn of 2 and the first pair failing, the second and third
					// succeed and the loop ends with two items. An odd trailing entry stays in the
					// queue.
					while (resuming || (this.owner.ehm.Count >= 2 && this.results.Count < this.owner.ehn))
					{
						if (!resuming)
						{
							// This check sits outside the per-pair try, so a closed connection
							// ends the whole run with error 32000 rather than being reported for
							// one pair.
							if (!this.owner.Tw()) {
								this.errorText = "Connection closed unexpectedly.";
								throw new SshException(32000, this.errorText);
							}
							this.remoteName = (string)this.owner.ehm[0];
							this.localName = (string)this.owner.ehm[1];
							// Removing index 0 twice drops the remote name and then the local
							// name, which has shifted to the front.
							this.owner.ehm.RemoveAt(0);
							this.owner.ehm.RemoveAt(0);
						}
						resuming = false;
						try
						{
							TaskAwaiter<TransferItem> taskAwaiter;
							ReceiveFilesStateMachine machine;
							if (num != 0 && num != 1)
							{
								this.currentFile = null;
							}
							// State 0 resumes the branch taken when owner.egl is 3; state 1
							// resumes the other branch, whatever egl holds by then.
							if (num == 0 || (num != 1 && this.owner.egl == 3))
							{
								if (num != 0)
								{
									taskAwaiter = this.owner.a(this.remoteName, 0L).GetAwaiter();
									if (!taskAwaiter.IsCompleted)
									{
										this.state = num = 0;
										this.awaiter = taskAwaiter;
										machine = this;
										this.builder.AwaitUnsafeOnCompleted<TaskAwaiter<TransferItem>, ReceiveFilesStateMachine>(ref taskAwaiter, ref machine);
										return;
									}
								}
								else
								{
									taskAwaiter = this.awaiter;
									this.awaiter = default(TaskAwaiter<TransferItem>);
									this.state = num = -1;
								}
								this.openedFile = taskAwaiter.GetResult();
								this.currentFile = this.openedFile;
								this.openedFile = null;
								// In this branch the item is bound to the local file path with
								// owner.Y, and owner.X is told with code 1; the other branch uses
								// code 0.
								this.currentFile.BeginDownloadToFile(this.localName, this.owner.Y);
								this.owner.X(1, this.currentFile.GetRemoteFile(), this.currentFile.GetLocalFile());
							}
							else
							{
								if (num != 1)
								{
									// sizes is a one-element array so CreateUploadStream can fill
									// in sizes[0], which is later passed to SetTransferredBytes.
									this.sizes = new long[1];
									this.stream = null;
								}
								try
								{
									if (num != 1)
									{
										this.stream = TransferItem.CreateUploadStream(this.localName, this.sizes, 0L);
										taskAwaiter = this.owner.a(this.remoteName, 0L).GetAwaiter();
										if (!taskAwaiter.IsCompleted)
										{
											this.state = num = 1;
											this.awaiter = taskAwaiter;
											machine = this;
											this.builder.AwaitUnsafeOnCompleted<TaskAwaiter<TransferItem>, ReceiveFilesStateMachine>(ref taskAwaiter, ref machine);
											return;
										}
									}
									else
									{
										taskAwaiter = this.awaiter;
										this.awaiter = default(TaskAwaiter<TransferItem>);
										this.state = num = -1;
									}
									this.awaitedFile = taskAwaiter.GetResult();
									this.currentFile = this.awaitedFile;
									this.awaitedFile = null;
									this.currentFile.BeginDownloadToStream(this.localName, this.stream, true);
									this.currentFile.SetTransferredBytes(this.sizes[0]);
									this.owner.X(0, this.currentFile.GetRemoteFile(), this.currentFile.GetLocalFile());
								}
								catch (SshException exception)
								{
									this.transferError = exception;
									// The stream opened before the await is closed with pv on
									// failure; an IOException from that close is kept aside so the
									// original SshException is the one rethrown.
									if (this.stream != null)
									{
										try
										{
											this.stream.pv();
										}
										catch (IOException ioException)
										{
											this.closeError = ioException;
										}
									}
									throw this.transferError;
								}
								this.sizes = null;
								this.stream = null;
							}
							if (this.currentFile != null)
							{
								this.results.Add(this.currentFile);
							}
							this.currentFile = null;
						}
						catch (SshException exception)
						{
							this.fatalError = exception;
							// Any SshException for a pair is handed to owner.J with its two parts
							// and both names, and the loop moves on to the next pair.
							this.owner.J(this.fatalError.y(), this.fatalError.b(), this.localName, this.remoteName);
						}
						// Names are cleared only after the pair is finished; they live in fields
						// because a suspension at either await must find them again.
						this.remoteName = null;
						this.localName = null;
					}
				}
				catch (Exception exception)
				{
					this.state = -2;
					this.builder.SetException(exception);
					return;
				}
				this.state = -2;
				this.builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine A_0)
			{
			}

			public ReceiveFilesStateMachine()
			{
			}
		}

		private sealed partial class TransferLoop : IAsyncStateMachine
		{
			/// <summary>
			/// Same convention as the other machines: the saved resume point, -1 while running and
			/// -2 when done.
			/// </summary>
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public TransferSession Owner;

			private ItemList items;

			private SshException firstError;

			private bool isFirst;

			private TransferItem startItem;

			private SshException pendingError;

			private object caughtError;

			private int catchState;

			private string closedMessage;

			private object deferredException;

			private int countA;

			private int countB;

			private string headerText;

			private string pendingLocalPath;

			private string connectionMessage;

			private TransferItem newItem;

			private SshException queueError;

			private int itemIndex;

			private TransferItem currentItem;

			private SshException lastError;

			private bool completed;

			private string abortMessage;

			private string localPath;

			private PacketBuffer openCommand;

			private string missingRemoteMessage;

			private PacketBuffer packetB;

			private long chunkOffset;

			private long fileOffset;

			private PacketBuffer packetC;

			private PacketBuffer closeCommand;

			private int indexA;

			private int loopIndex;

			private TransferItem candidate;

			private PacketBuffer packetE;

			private PacketBuffer packetF;

			private PacketBuffer openReply;

			private PacketBuffer openResult;

			private PacketBuffer packetI;

			private PacketBuffer packetJ;

			private SshException exceptionA;

			private bool flagB;

			private byte[] bufferA;

			private AttributeSet localStream;

			private int indexC;

			private bool[] flags;

			private PacketBuffer closeReply;

			private PacketBuffer closeResult;

			private SshException closeError;

			private SshException exceptionC;

			private IOException ioError;

			private string ioMessage;

			private ErrorNotifier nestedState;

			private TransferItem fileB;

			/// <summary>
			/// Awaiters parked across suspensions, one for awaits without a result and one for
			/// awaits that yield a packet.
			/// </summary>
			private TaskAwaiter awaiterA;

			private TaskAwaiter<PacketBuffer> awaiterB;
		}
	}
}
