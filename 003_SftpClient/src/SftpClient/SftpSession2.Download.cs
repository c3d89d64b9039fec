/*
 * Drives one remote-to-local file download as a resumable state machine whose step number lives in
 * job.ErrorCode: open the local sink, request file attributes, open the remote file, keep a window
 * of read requests pending, write each returned chunk, then close the remote handle. Steps that
 * wait for a reply leave the loop without changing the step when no reply packet is queued. A
 * later call therefore resumes at the same step. Any failure, or finishing the close, leads to
 * step 11, which releases the job, reports the result and sets step 99.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace SftpClient
{
	internal sealed partial class SftpSession2 : SshChannel
	{
		private async Task RunDownloadAsync(SftpConnection job)
		{
			try
			{
				// An exception already stored on the job is rethrown here, so the catch and step
				// 11 handle it before any request is sent.
				if (job.LastException != null)
					throw job.LastException;

				bool running = true;
				while (running)
				{
					switch (job.ErrorCode)
					{
						case 0:
						{
							try
							{
								// Requests start at the resume offset, so a nonzero Position
								// continues a partial download.
								job.BytesReceived = job.Position;
								if (job.Transport != null)
								{
									job.ShouldCloseStreams = this.logger.Tm();
								}
								else if (job.Language.Length > 0)
								{
									ErrorNotifier localFile = new ErrorNotifier(job.Language);
									// A start offset of zero with IsAuthenticated false is refused
									// if the local file already exists. A nonzero offset needs an
									// existing local file to continue.
									if (!job.IsAuthenticated && localFile.h() && job.Position == 0L)
									{
										throw new SshException(1108, "Cannot download file: LocalFile exists and Overwrite is set to false.");
									}
									if (job.Position > 0L && !localFile.h())
									{
										throw new SshException(1107, "Cannot download file: LocalFile does not exist and StartByte > 0");
									}
									try
									{
										// The second argument is true whenever IsAuthenticated is
										// false or the download resumes at a nonzero offset.
										job.Transport = new EncryptingStream2(job.Language, !job.IsAuthenticated || job.Position > 0L);
									}
									catch (IOException ioError)
									{
										throw new SshException(306, "Cannot create file: " + SshException.P(ioError));
									}
								}
							}
							catch (SshException openError)
							{
								// The original open error is rethrown after the job is closed.
								// Errors from the close itself are dropped so they cannot hide it.
								try
								{
									await job.CloseAsync();
								}
								catch (SshException)
								{
								}
								throw openError;
							}

							string[] outputNames = new string[] { "" };
							this.logger.T(job.Banner, 1, job.Language, job.UserName, job.HostName, outputNames);
							this.bytesTotal = 0L;
							job.ErrorCode = 1;
							break;
						}
						case 1:
						{
							string remotePath = job.UserName;
							// Relative remote paths are joined to HostName. Paths that already
							// start with the normalized separator are used as they are.
							if (!remotePath.StartsWith(FileProtocol.NormalizeSeparator(job.IsReadOnly, "\\"), StringComparison.Ordinal))
							{
								remotePath = FileProtocol.BuildFullPath(job.IsReadOnly, job.HostName, remotePath);
							}
							PacketBuffer statRequest = FileProtocol.CreateHeader(job.IsDisposed ? (byte)7 : (byte)17);
							statRequest.WriteEncodedString(remotePath, ((SessionBase)this.GetSession()).GetCharset());
							// The extra 65535 field is written only when errorCode is 4 or higher.
							if (this.errorCode >= 4)
							{
								statRequest.WriteInt32(65535);
							}
							int statId = await this.ReadHandleAsync(statRequest);
							job.AddRequestId(statId);
							job.ErrorCode = 2;
							break;
						}
						case 2:
						{
							if (job.GetPacketCount() == 0)
							{
								await this.GetSession().ThrowPendingErrors();
								running = false;
								break;
							}
							int statReplyId = job.PeekRequestId();
							PacketBuffer statReply = job.PeekPacket();
							await this.WriteChunkAsync(statReply, 105, 0, statReplyId, "Get file properties");
							job.AuthState = new ArchiveEntry(statReply, this.errorCode);
							// The reported size becomes WindowSize, which limits the read
							// requests. A size of 0 means reads continue one request at a time
							// until a status reply ends them.
							if (job.AuthState != null) job.WindowSize = job.AuthState.Size;
							job.RemoveRequestId();
							job.DequeuePacket();
							job.ErrorCode = 3;
							break;
						}
						case 3:
						{
							PacketBuffer openRequest = FileProtocol.CreateOpenRequest(job.HostName, job.UserName, 3, job.Position, this.errorCode, job.Mode, job.IsAuthenticated, job.IsReadOnly, "\\", ((SessionBase)this.GetSession()).GetCharset());
							int openId = await this.ReadHandleAsync(openRequest);
							job.AddRequestId(openId);
							job.ErrorCode = 4;
							break;
						}
						case 4:
						{
							if (job.GetPacketCount() == 0)
							{
								await this.GetSession().ThrowPendingErrors();
								running = false;
								break;
							}
							int openReplyId = job.PeekRequestId();
							PacketBuffer openReply = job.PeekPacket();
							await this.WriteChunkAsync(openReply, 102, 0, openReplyId, "Open remote file");
							job.SessionId = openReply.ReadBlock();
							job.RemoveRequestId();
							job.DequeuePacket();
							job.ErrorCode = 5;
							break;
						}
						case 5:
						{
							// Reads are pipelined. Requests are sent until SendBufferSize are
							// pending or the whole size has been requested. Example: WindowSize
							// 100000, BytesReceived 98000, NextSequence 32768 gives a final chunk
							// of 2000.
							while ((job.GetRequestIdCount() < job.SendBufferSize && job.BytesReceived < job.WindowSize) || job.WindowSize == 0L)
							{
								int chunkSize = (int)(job.WindowSize == 0L || job.NextSequence < job.WindowSize - job.BytesReceived ? job.NextSequence : job.WindowSize - job.BytesReceived);
								PacketBuffer readRequest = FileProtocol.CreateWriteRequest(job.SessionId, job.BytesReceived, chunkSize);
								int readId = await this.ReadHandleAsync(readRequest);
								// BytesReceived counts bytes requested, not bytes written; Retries
								// tracks what reached the sink.
								job.BytesReceived += chunkSize;
								job.AddRequestId(readId);
								if (job.WindowSize == 0L)
								{
									break;
								}
							}
							job.ErrorCode = 6;
							break;
						}
						case 6:
						{
							if (job.GetPacketCount() == 0)
							{
								await this.GetSession().ThrowPendingErrors();
								running = false;
								break;
							}
							int dataReplyId = job.PeekRequestId();
							PacketBuffer dataReply = job.PeekPacket();
							await this.WriteChunkAsync(dataReply, 103, 1, dataReplyId, "Read remote file");
							job.RemoveRequestId();
							job.DequeuePacket();

							bool[] truncatedFlag = null;
							if (dataReply.GetByteAt(0) == 103)
							{
								bool truncated = false;
								int length = dataReply.ReadInt32();
								byte[] payload = dataReply.ReadBytes(length);
								// Data beyond TotalLength is cut off. Example: TotalLength 5000,
								// Retries 4000, and a 2000-byte payload keep 1000 bytes and mark
								// the chunk truncated.
								if (job.TotalLength > 0L && payload.Length + job.Retries > job.TotalLength)
								{
									payload = StringUtil.S(payload, 0, (int)(job.TotalLength - job.Retries));
									truncated = true;
								}
								job.Retries += payload.Length;

								AttributeSet sink = job.Transport;
								if (sink != null)
								{
									// With Mode 1 and differing key values, the chunk goes through
									// ReplacePatternAsync instead of being written directly.
									if (job.Mode == 1 && FileProtocol.HasDifferentContent(job.PrivateKey, job.PublicKey))
									{
										await FileProtocol.ReplacePatternAsync(sink, payload, job.PublicKey, job.PrivateKey);
									}
									else
									{
										sink.pl(payload);
									}
								}

								// Progress is bytes written over the reported size. It is -1 when
								// the size is unknown, so callers cannot compute a percentage.
								int percent = job.WindowSize != 0L ? (int)((double)job.Retries / (double)job.WindowSize * 100d) : -1;
								truncatedFlag = new bool[] { truncated };
								this.logger.T(job.Banner, 1, job.Language, job.UserName, job.HostName, (long)job.Retries, percent, payload, truncatedFlag);
							}
							else if (this.ReadFirstByte(dataReply) == 101 && dataReply.ReadIntAt(5) == 1)
							{
								job.ErrorCode = 7;
								break;
							}

							// Only after every pending read is answered does the machine choose
							// between closing (truncated, or everything requested) and sending
							// another batch. Otherwise it returns to wait for more replies.
							if (job.GetRequestIdCount() == 0)
							{
								if (truncatedFlag[0] || job.BytesReceived == job.WindowSize)
								{
									job.ErrorCode = 7;
								}
								else
								{
									job.ErrorCode = 5;
								}
							}
							else
							{
								running = false;
							}
							break;
						}
						case 7:
						{
							// The close request carries the handle returned by the open reply in
							// step 4.
							PacketBuffer closeRequest = FileProtocol.CreateHeader((byte)4);
							closeRequest.WriteBlock(job.SessionId);
							int closeId = await this.ReadHandleAsync(closeRequest);
							job.AddRequestId(closeId);
							job.ErrorCode = 8;
							break;
						}
						case 8:
						{
							if (job.GetPacketCount() == 0)
							{
								await this.GetSession().ThrowPendingErrors();
								running = false;
								break;
							}
							int closeReplyId = job.PeekRequestId();
							PacketBuffer closeReply = job.PeekPacket();
							await this.WriteChunkAsync(closeReply, 101, 0, closeReplyId, "Close file handle");
							job.RemoveRequestId();
							job.DequeuePacket();
							// Step 11 is reached here, so the cleanup below also runs on success.
							job.ErrorCode = 11;
							break;
						}
						default:
							running = false;
							break;
					}
				}
			}
			catch (Exception ex)
			{
				// Non-SSH exceptions are wrapped so the cleanup can always read a code and
				// message.
				if (ex is SshException)
					job.LastException = (SshException)ex;
				else
					job.LastException = new SshException(ex);
				this.logger.u(job.Banner, job.LastException.y(), job.LastException.b(), job.Language, job.UserName);
				job.ErrorCode = 11;
			}

			if (job.ErrorCode == 11)
			{
				await job.CloseAsync();
				// Code 1103 makes the cleanup call D on an ErrorNotifier built for the local path.
				if (job.LastException != null && job.LastException.y() == 1103)
				{
					ErrorNotifier partialFile = new ErrorNotifier(job.Language);
					partialFile.D();
				}
				this.logger.x(job.Banner, 1, job.Language, job.UserName, job.HostName);
				// Remote access, modified and creation times are copied to the local file only
				// when IsBusy is set and attributes were received.
				if (job.IsBusy && job.AuthState != null) this.SetFileTimes(job.Language, job.AuthState.AccessTime, job.AuthState.ModifiedTime, job.AuthState.CreatedTime);
				if (!StringUtil.yi(job.Banner))
				{
					// A successful download is reported with code 0 and an empty message.
					int code = job.LastException == null ? 0 : job.LastException.y();
					string message = job.LastException == null ? "" : job.LastException.b();
					this.logger.p(job.Banner, code, message, job.Language, job.UserName, job.HostName);
				}
				// Step 99 marks the job finished before it is removed, so a later call finds no
				// step to run.
				job.ErrorCode = 99;
				this.RemoveOperation(job);
			}
		}
	}
}
