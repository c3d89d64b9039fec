using System;
#if !MONO && !NETSTANDARD
#endif
using System.Runtime.CompilerServices;

namespace SftpClient
{
	internal partial class TransferSession : IEngineOptions, IClientCallbacks
	{
		private sealed partial class OpenFileStateMachine : IAsyncStateMachine
		{
			void IAsyncStateMachine.MoveNext()
			{
				int num = this.state;
				TransferItem result;
				try
				{
					TaskAwaiter<bool> existsAwaiter;
					TaskAwaiter<ArchiveEntry> entryAwaiter;
					TaskAwaiter<PacketBuffer> openAwaiter;
					OpenFileStateMachine machine;
					if (num != 2)
					{
						if (num != 1)
						{
							if (num != 0)
							{
								if (this.remotePath.Length == 0)
								{
									this.errorMessage = "You must set RemoteFile before attempting a download or upload.";
									throw new SshException(1107, this.errorMessage);
								}
								this.fileAttributes = null;
								this.isDownload = this.owner.egl == 3;
								this.statRequired = this.isDownload;
								if (!this.statRequired)
								{
									this.isUpload = this.owner.egl == 5;
									this.statResult = this.isUpload;
									if (this.statResult)
									{
										existsAwaiter = this.owner.iA(this.remotePath).GetAwaiter();
										if (!existsAwaiter.IsCompleted)
										{
											this.state = num = 0;
											this.statAwaiter = existsAwaiter;
											machine = this;
											this.builder.AwaitUnsafeOnCompleted<TaskAwaiter<bool>, OpenFileStateMachine>(ref existsAwaiter, ref machine);
											return;
										}
										this.statSucceeded = existsAwaiter.GetResult();
										this.statResult = this.statSucceeded;
									}
									this.statRequired = this.statResult;
								}
							}
							else
							{
								existsAwaiter = this.statAwaiter;
								this.statAwaiter = default(TaskAwaiter<bool>);
								this.state = num = -1;
								this.statSucceeded = existsAwaiter.GetResult();
								this.statResult = this.statSucceeded;
								this.statRequired = this.statResult;
							}
							if (this.statRequired)
							{
								entryAwaiter = this.owner.N(this.remotePath, false).GetAwaiter();
								if (!entryAwaiter.IsCompleted)
								{
									this.state = num = 1;
									this.attributesAwaiter = entryAwaiter;
									machine = this;
									this.builder.AwaitUnsafeOnCompleted<TaskAwaiter<ArchiveEntry>, OpenFileStateMachine>(ref entryAwaiter, ref machine);
									return;
								}
								this.attributesAwaited = entryAwaiter.GetResult();
								this.fileAttributes = this.attributesAwaited;
								this.attributesAwaited = null;
							}
						}
						else
						{
							entryAwaiter = this.attributesAwaiter;
							this.attributesAwaiter = default(TaskAwaiter<ArchiveEntry>);
							this.state = num = -1;
							this.attributesAwaited = entryAwaiter.GetResult();
							this.fileAttributes = this.attributesAwaited;
							this.attributesAwaited = null;
						}
						this.openPacket = FileProtocol.CreateOpenRequest(this.owner.egn, this.remotePath, this.owner.egl, this.offset, this.owner.egd, this.owner.egf, this.owner.Y, this.owner.ehc, SessionBase.backslash, ((SessionBase)this.owner).GetCharset());
						openAwaiter = this.owner.V(this.openPacket, 102, 0, "Open remote file").GetAwaiter();
						if (!openAwaiter.IsCompleted)
						{
							this.state = num = 2;
							this.handleAwaiter = openAwaiter;
							machine = this;
							this.builder.AwaitUnsafeOnCompleted<TaskAwaiter<PacketBuffer>, OpenFileStateMachine>(ref openAwaiter, ref machine);
							return;
						}
					}
					else
					{
						openAwaiter = this.handleAwaiter;
						this.handleAwaiter = default(TaskAwaiter<PacketBuffer>);
						this.state = num = -1;
					}
					this.handlePacket = openAwaiter.GetResult();
					this.fileHandle = this.handlePacket;
					this.handlePacket = null;
					this.I = new TransferItem(this.remotePath, this.fileHandle.ReadBlock());
					if ((this.owner.egl == 5) && (this.fileAttributes != null)) {
						this.I.SetStartByte(this.fileAttributes.Size);
					} else {
						this.I.SetStartByte(this.offset);
					}
					this.I.Retries = this.owner.egt;
					if (this.fileAttributes != null) {
						this.I.SetTransferredBytes(this.fileAttributes.Size);
						this.I.SetContentLength(this.fileAttributes.AccessTime);
						this.I.SetResumeOffset(this.fileAttributes.ModifiedTime);
						this.I.SetFileSize(this.fileAttributes.CreatedTime);
					}
					result = this.I;
				}
				catch (Exception exception)
				{
					this.state = -2;
					this.fileAttributes = null;
					this.openPacket = null;
					this.fileHandle = null;
					this.I = null;
					this.builder.SetException(exception);
					return;
				}
				this.state = -2;
				this.fileAttributes = null;
				this.openPacket = null;
				this.fileHandle = null;
				this.I = null;
				this.builder.SetResult(result);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}
	}
}
