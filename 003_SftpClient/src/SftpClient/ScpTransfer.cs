/*
 * Runs SCP uploads and downloads over an SSH session channel: it opens a channel, executes a
 * remote "scp -t" (upload) or "scp -f" (download) command, and then exchanges SCP control lines,
 * single-byte status replies and raw file bytes over that channel. ProcessStateAsync is the common
 * entry point; it claims the busy state, runs DownloadAsync, UploadAsync or a session release, and
 * puts currentAction back in its finally block. Incoming channel data arrives through
 * ConsumeInputAsync. While a download is receiving file bytes, that data is written to
 * outputStream; otherwise it is queued in responseBuffer for ReadLineAsync and
 * CheckServerMessages. Progress, start, end and error notifications go to the owner only when it
 * implements IFileTransferEvents. commandRunning is cleared by the channel-close callbacks, and
 * that ends every read loop.
 */
using System;

namespace SftpClient
{
    using System.IO;
    using System.Runtime.ExceptionServices;
    using System.Threading.Tasks;
    internal sealed class ScpTransfer : SessionBase
	{
		/// <summary>
		/// Values 3 and 4 mark a running download and upload, 1 a stop, 2 an action with no body,
		/// and 0 idle; IsTransferring and ConsumeInputAsync test this field.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Opened by SendScpCommandAsync and closed and nulled by ReleaseSessionAsync, so at most
		/// one SCP command channel exists at a time.
		/// </summary>
		private SshChannel2 channel = null;
		/// <summary>
		/// When set, downloaded data is written here instead of to local files, and UpdateFileTimes
		/// does not touch any file time.
		/// </summary>
		private ByteStream downloadStream = null;
		/// <summary>
		/// Target of ConsumeInputAsync for the current file: either downloadStream or a
		/// ContentWriter that DownloadAsync created and must close itself.
		/// </summary>
		private ByteStream outputStream = null;
		private ByteStream uploadStream = null;
		private IFileTransferEvents events = null;
		private string remotePath = "";
		private string remoteFile = "";
		private string localFile = "";
		/// <summary>
		/// Set by WaitForIdleAsync and cleared when each action starts; ThrowIfInterrupted turns it
		/// into code 301 inside the transfer loops.
		/// </summary>
		private bool interrupted = false;
		/// <summary>
		/// Size announced by the current C header. It caps how many incoming bytes are written; it
		/// is -1 while no file is active.
		/// </summary>
		private long fileSize = -1L;
		private string currentLocalPath = "";
		private string currentRemoteFile = "";
		private string currentRemotePath = "";
		private long bytesReceived = 0L;
		/// <summary>
		/// Octal mode strings sent in C and D lines on upload; a download overwrites them with the
		/// modes the server sends.
		/// </summary>
		private string filePermissions = "0600";
		private string directoryPermissions = "0700";
		private bool overwrite = false;
		/// <summary>
		/// Switches ConsumeInputAsync between writing file bytes and buffering protocol text.
		/// </summary>
		private bool receivingData = false;
		/// <summary>
		/// Holds the protocol bytes received but not yet parsed; readers consume them from the
		/// front.
		/// </summary>
		private ByteBuffer2 responseBuffer = new ByteBuffer2();
		private bool recursive = false;
		/// <summary>
		/// Set once the exec request has been sent and cleared by ResetReadyAsync or
		/// OnSessionDisconnectedAsync; the read loops stop when it is false.
		/// </summary>
		private bool commandRunning = false;
		/// <summary>
		/// During a multi-file download, a warning reply (code 1104) is reported and skipped
		/// instead of ending the download, but only while this is true.
		/// </summary>
		private bool ignoreWarning = true;
		/// <summary>
		/// KeepAliveAsync pumps events responseWindow / 20 times, so the default of 20 gives one
		/// pump and values below 20 give none.
		/// </summary>
		private int responseWindow = 20;
		/// <summary>
		/// Times are whole seconds. A download fills them from a T line; an upload fills them from
		/// the local file.
		/// </summary>
		private int lastModified = 0;
		private int lastAccessed = 0;
		/// <summary>
		/// Adds "p" to the scp options, sends T lines on upload and applies the received time to
		/// downloaded files.
		/// </summary>
		private bool preserveFileTime = true;
		/// <summary>
		/// Thin wrappers that let the overrides below reach the base implementations from inside
		/// async methods.
		/// </summary>
		private Task BaseReinitializeAsync()
		{
			return base.ReinitializeAsync();
		}
		private Task<string> BaseHandleRequestAsync(AttributeReader request)
		{
			return base.HandleRequestAsync(request);
		}
		private Task BaseStopActionAsync()
		{
			return base.StopActionAsync();
		}
		/// <summary>
		/// events is assigned only when the owner implements IFileTransferEvents; ResetState then
		/// applies all defaults.
		/// </summary>
		public ScpTransfer(object owner, object context) : base(owner, context)
		{

			if (owner is IFileTransferEvents)
			{
				events = (IFileTransferEvents)owner;

			}
			this.ResetState();
		}

		/// <summary>
		/// Returns every field to its default. Any of the three streams still held is closed with
		/// IOException ignored, and this includes caller-supplied download and upload streams. A
		/// fresh responseBuffer drops any unread bytes from an earlier command.
		/// </summary>
		private void ResetState()
		{
			currentAction = 0;
			channel = null;
			this.remotePath = "";
			remoteFile = "";
			localFile = "";
			this.interrupted = false;
			this.fileSize = -1L;
			currentLocalPath = "";
			this.currentRemoteFile = "";
			currentRemotePath = "";
			bytesReceived = 0L;
			filePermissions = "0600";
			directoryPermissions = "0700";
			overwrite = false;
			receivingData = false;
			responseBuffer = new ByteBuffer2();
			recursive = false;
			commandRunning = false;
			ignoreWarning = true;
			responseWindow = 20;
			lastModified = 0;
			this.lastAccessed = 0;
			preserveFileTime = true;
			if (this.downloadStream != null)
			{
				try
				{
					this.downloadStream.Close();
				}
				catch (IOException)
				{
				}
				this.downloadStream = null;
			}

			if (this.outputStream != null)
			{
				try
				{
					this.outputStream.Close();
				}
				catch (IOException)
				{
				}
				this.outputStream = null;
			}

			if (this.uploadStream != null)
			{
				try
				{
					this.uploadStream.Close();
				}
				catch (IOException)
				{
				}
				this.uploadStream = null;
			}

			((IConnectionBase)this).SetActive(true);
			this.SetDefaultMode(true);
			this.SetCharsetOption("UTF-8");
		}
		/// <summary>
		/// An owner that does not implement IFileTransferEvents leaves the previous events sink in
		/// place; it is not cleared.
		/// </summary>
		public override void SetOwner(object owner)
		{

			if (owner is IFileTransferEvents)
			{
				events = (IFileTransferEvents)owner;

			}
			base.SetOwner(owner);
		}
		/// <summary>
		/// Passes a raw action number to ProcessStateAsync, so the same busy and connection rules
		/// apply.
		/// </summary>
		public async Task ChangeStateAsync(int action)
		{
			await this.ProcessStateAsync(action);

		}
		public void SetLocalFile(string value)
		{
			localFile = value;

		}
		public string GetLocalFile()
		{
			return this.localFile;
		}
		public string GetRemotePath()
		{
			return this.remotePath;
		}
		public void SetRemotePath(string value)
		{
			this.remotePath = value;

		}
		public void SetRemoteFile(string value)
		{
			remoteFile = value;

		}
		public string GetRemoteFile()
		{
			return this.remoteFile;
		}
		public bool IsOverwrite()
		{
			return overwrite;

		}
		public void SetOverwrite(bool value)
		{
			overwrite = value;

		}
		public string GetFilePermissions()
		{
			return filePermissions;

		}
		public void SetFilePermissions(string value)
		{
			// A null value is stored as an empty string.
			filePermissions = value != null ? value : "";

		}
		/// <summary>
		/// The base state is reset first, then the local transfer state and streams.
		/// </summary>
		public override async Task ReinitializeAsync()
		{
			await this.BaseReinitializeAsync();
			this.ResetState();

		}
		/// <summary>
		/// Action 2 has no case in ProcessStateAsync's switch, so it only claims and releases the
		/// busy state.
		/// </summary>
		public async Task SetStateTwoAsync()
		{
			await this.ProcessStateAsync(2);

		}
		/// <summary>
		/// Action 3 is the download path.
		/// </summary>
		public async Task ConnectAndWaitAsync()
		{
			await this.ProcessStateAsync(3);

		}
		/// <summary>
		/// Action 4 is the upload path.
		/// </summary>
		public async Task SetStateFourAsync()
		{
			await this.ProcessStateAsync(4);

		}
		/// <summary>
		/// Action 0 goes to WaitForIdleAsync, which sets interrupted. Calling this therefore asks a
		/// running transfer to stop and waits for it to end.
		/// </summary>
		public override async Task StartActionAsync()
		{
			await this.ProcessStateAsync(0);

		}
		/// <summary>
		/// Action 1 releases the channel and then runs the base stop logic.
		/// </summary>
		protected internal override async Task StopActionAsync()
		{
			await this.ProcessStateAsync(1);

		}
		/// <summary>
		/// The stream is only stored here; DownloadAsync uses it in place of a local file.
		/// </summary>
		public async Task AssignDownloadStreamAsync(ByteStream stream)
		{
			this.downloadStream = stream;

		}
		public async Task AssignUploadStreamAsync(ByteStream stream)
		{
			this.uploadStream = stream;

		}
		/// <summary>
		/// Handles named get and set requests for this class's own settings. A get of a bool
		/// returns its ToString text ("True" or "False"). The two time properties answer only gets;
		/// a set for them, and any other name, falls through to the base handler.
		/// </summary>
		protected internal override async Task<string> HandleRequestAsync(AttributeReader request)
		{
			if (request.Is("RecursiveMode"))
			{
				if (request.IsGet())
				{
					return this.recursive.ToString() ?? "";

				}
				this.recursive = request.GetBool();
				return "";

			}
			if (request.Is("DirectoryPermissions"))
			{
				if (request.IsGet())
				{
					return this.directoryPermissions;

				}
				this.directoryPermissions = request.GetString();
				return "";

			}
			if (request.Is("IgnoreWarning"))
			{
				if (request.IsGet())
				{
					return this.ignoreWarning.ToString() ?? "";

				}
				this.ignoreWarning = request.GetBool();
				return "";

			}
			if (request.Is("ServerResponseWindow"))
			{
				if (request.IsGet())
				{
					return this.responseWindow.ToString() ?? "";

				}
				this.responseWindow = request.GetInt();
				return "";

			}
			if (request.Is("LastModifiedTime") && request.IsGet())
			{
				return this.FormatFileTime(this.lastModified);

			}
			if (request.Is("LastAccessedTime") && request.IsGet())
			{
				return this.FormatFileTime(this.lastAccessed);

			}
			if (request.Is("PreserveFileTime"))
			{
				if (request.IsGet())
				{
					return this.preserveFileTime.ToString() ?? "";

				}
				this.preserveFileTime = request.GetBool();
				return "";

			}
			string value = await this.BaseHandleRequestAsync(request);
			return value;

		}
		/// <summary>
		/// Marks the transfer interrupted. It returns at once if it is already interrupted or if it
		/// is called on the owner thread. Otherwise it pumps events until currentAction is no
		/// longer 3 or 4.
		/// </summary>
		internal override async Task WaitForIdleAsync()
		{
			lock (this.syncObject)
			{
				if (this.interrupted)
				{
					return;

				}
				this.interrupted = true;
				if ((object)((IConnectionBase)this).GetOwnerThread() == (object)Utilities.CurrentThread())
				{
					return;

				}
				Utilities.Ignore(this.syncObject);

			}
			// The running transfer notices interrupted through ThrowIfInterrupted on its next pass
			// and leaves; ProcessStateAsync then restores currentAction.
			while (this.IsTransferring())
			{
				await ((IConnectionBase)this).DoEventsAsync();

			}

		}
		private bool IsTransferring()
		{
			lock (this.syncObject)
			{
				return this.currentAction == 3 || this.currentAction == 4;

			}

		}
		private void ThrowIfInterrupted()
		{
			lock (this.syncObject)
			{
				if (this.interrupted)
				{
					throw new SshException(301, "Interrupted.");

				}

			}

		}
		/// <summary>
		/// Examples: responseWindow 100 gives 5 event pumps before the upload data starts, and 20
		/// gives 1.
		/// </summary>
		private async Task KeepAliveAsync()
		{
			for (int i = 0; i < this.responseWindow / 20; i++)
			{
				await ((IConnectionBase)this).DoEventsAsync();
			}

		}
		/// <summary>
		/// Runs one action at a time. Action 0 is handled before the busy check so it can interrupt
		/// a transfer. Any other action throws code 143 while one is already in progress. A
		/// transfer on a disconnected session first runs action 1, which releases the session.
		/// </summary>
		private async Task ProcessStateAsync(int action)
		{
			int previous = this.currentAction;
				if (action == 0)
				{
					await this.WaitForIdleAsync();
					return;

				}
				if (this.currentAction != 0)
				{
					throw new SshException(143, "Busy performing current action.");

				}
				if (action != 1 && action != 2 && !this.IsConnected())
				{
					await this.ChangeStateAsync(1);

				}

				// These are set before the try, so the finally always restores the idle state even
				// when the action throws.
				this.currentAction = action;
				this.interrupted = false;
				this.ResetTimeout();

				try
				{
					try
					{
						switch (action)
						{
							case 3:
							{
								await this.DownloadAsync();

								break;

							}
							case 4:
							{
								await this.UploadAsync();

								break;

							}
							case 1:
							{
								await this.ReleaseSessionAsync();

								await this.BaseStopActionAsync();

								this.ResetTimeout();

								break;

							}

						}

					}
					catch (SshException ex)
					{
						// Only SshException is caught here and handed to SetError. Other
						// exceptions still pass through the finally before propagating.
						this.SetError(ex);

					}

				}
				finally
				{
					((IConnectionBase)this).CompleteAction();
					lock (this.syncObject)
					{
						// previous is 0 on every path that reaches here, because any other value
						// threw code 143 above, so the object returns to idle.
						this.currentAction = previous;
						this.ThrowPendingErrors();

					}

				}

		}
		/// <summary>
		/// Releases any earlier channel, opens a new session channel and runs "scp" plus the
		/// arguments, for example "scp -tp /home/u/a.txt". commandRunning enables the response
		/// readers.
		/// </summary>
		private async Task SendScpCommandAsync(string arguments)
		{
			await this.ReleaseSessionAsync();
			this.channel = await this.OpenChannelAsync("session");
			string command = "scp " + arguments;
			this.Log("SCP command: " + command);
			await this.SendChannelRequestAsync(this.channel, "exec", command);
			this.commandRunning = true;

		}
		private async Task FinishAsync()
		{
			await this.ReleaseSessionAsync();

		}
		/// <summary>
		/// Walks one local directory. Matching files go to SendFileAsync. Subdirectories are sent
		/// only in recursive mode, wrapped in a D line and an E line around a recursive call. A
		/// failure on one entry is reported through RaiseError and the walk continues, except code
		/// 1001 (server disconnected), which ends the whole upload.
		/// </summary>
		private async Task SendDirectoryAsync(string pattern, string localDir, string remoteDir)
		{
				// An empty local directory means the current directory.
				if (localDir.Equals(""))
				{
					localDir = ".";
				}
				LocalFile2 directory = null;
				try
				{
					directory = new LocalFile2(localDir).GetCanonicalFile();

				}
				catch (IOException ex)
				{
					// If the directory cannot be resolved, the error is reported with code 303 and
					// nothing in it is sent.
					string message = "Cannot open LocalFile: " + SshException.Describe(ex);
					this.RaiseError(303, message, localDir, "", remoteDir);
					return;

				}
				string[] names = directory.List();
				if (names != null)
				{
					for (int i = 0; i < names.Length; i++)
					{
						string name = names[i];
						this.ThrowIfInterrupted();
						await this.WaitAsync(1);

						// Example: localDir "C:\data" and name "a.txt" give "C:\data\a.txt", and
						// remoteDir "/home/u" gives "/home/u/a.txt".
						string localPath = EnsureTrailingSeparator(localDir, PathSeparator) + name;
						string remoteEntryPath = EnsureTrailingSeparator(remoteDir, '/') + name;

						try
						{

							LocalFile2 entry = new LocalFile2(localPath);
							if (entry.IsDirectory())
							{
								if (this.recursive)
								{
									// Subdirectories are entered whatever the pattern; the pattern
									// filters only files. An example directory line is "D0700 0
									// sub\n".
									string[] permissions = { this.directoryPermissions };
									this.RaiseStartTransfer(0, localPath, "", remoteEntryPath, permissions);
									string cmd = "D" + permissions[0] + " 0 " + name + "\n";
									await this.SendChannelDataAsync(this.channel, StringUtil.ToBytes(cmd));
									await this.SendDirectoryAsync(pattern, localPath, remoteEntryPath);
									// The E line closes the directory opened by the D line above;
									// it is sent after all of the directory's contents.
									await this.SendChannelDataAsync(this.channel, StringUtil.ToBytes("E\n"));
									this.RaiseEndTransfer(0, localPath, "", remoteEntryPath);


								}


							}
							else if (PatternMatcher.Matches(name, pattern, '/' != PathSeparator))
							{
								await this.SendFileAsync(localPath, remoteEntryPath);

							}

						}
						catch (SshException ex)
						{
							if (ex.GetCode() == 1001)
							{
								throw ex;

							}
							this.RaiseError(ex.GetCode(), ex.GetMessage(), localPath, name, remoteDir);

						}

					}

				}

		}
		/// <summary>
		/// Sends one local file. A missing file throws code 305 and an unopenable one code 303. The
		/// times are captured before the upload so the T line can carry them. The read stream is
		/// closed in every case.
		/// </summary>
		private async Task SendFileAsync(string localPath, string remoteFilePath)
		{
				LocalFile2 file = new LocalFile2(localPath);
				if (!file.Exists())
				{
					throw new SshException(305, "Could not open file \"" + localPath + "\".");

				}
				ByteStream stream = null;
				try
				{
					stream = new FileReadStream(localPath);

				}
				catch (IOException ex)
				{
					string message = "Cannot open LocalFile: " + SshException.Describe(ex);
					throw new SshException(303, message);

				}
				try
				{
					this.UpdateFileTimes(localPath, true);
					// Example: "/home/u/a.txt" gives the name "a.txt" and the directory "/home/u".
					await this.UploadStreamAsync(stream, localPath, GetFileName(remoteFilePath), GetDirectoryName(remoteFilePath), file.GetLength());

				}
				finally
				{
					try
					{
						stream.Close();
					}
					catch (IOException)
					{
					}

				}

		}
		/// <summary>
		/// Sends one file through the SCP sink protocol: an optional "T&lt;mtime&gt; 0
		/// &lt;atime&gt; 0" line, then "C&lt;mode&gt; &lt;size&gt; &lt;name&gt;", then the raw
		/// bytes and a zero byte. Each step waits for the reply; a zero-byte reply comes back as an
		/// empty string, and any other text is a protocol error (code 1103).
		/// </summary>
		private async Task UploadStreamAsync(ByteStream stream, string localPath, string remoteFileName, string remoteDir, long size)
		{
				string[] permissions = new string[] { this.filePermissions };
				this.RaiseStartTransfer(0, localPath, remoteFileName, remoteDir, permissions);
				if (this.preserveFileTime)
				{
					string cmd = "T" + this.lastModified + " 0 " + this.lastAccessed + " 0\n";
					await this.SendChannelDataAsync(this.channel, StringUtil.ToBytes(cmd));

					string timeResponse = await this.ReadResponseAsync();
					if (!IsNullOrEmpty(timeResponse))
					{
						throw new SshException(1103, "SCP protocol error. " + timeResponse + ".");

					}

				}

				// Example: mode "0600", size 5 and name "a.txt" give "C0600 5 a.txt\n".
				string str = "C" + permissions[0] + " " + size + " " + remoteFileName + "\n";
				await this.SendChannelDataAsync(this.channel, StringUtil.ToBytes(str));

				string response = await this.ReadResponseAsync();
				if (!IsNullOrEmpty(response))
				{
					throw new SshException(1103, "SCP protocol error. " + response + ".");

				}

				SshException failure = null;
				try
				{
					long sent = 0L;
					await this.KeepAliveAsync();
					((IConnectionBase)this).SetIdleCount(0);

					// Each pass checks for disconnection, consumes any waiting acknowledgement or
					// server error line, and honours interruption before sending the next block of
					// up to 1024 bytes.
					while (sent < size)
					{
						if (!this.IsConnected())
						{
							string message = "Encountered error while waiting for packet: server disconnected.";
							throw new SshException(1001, message);

						}
						this.CheckServerMessages();
						this.ThrowIfInterrupted();
						this.ThrowPendingErrors();

						byte[] buffer = new byte[1024];
						int read = await stream.ReadAsync(buffer, 0, buffer.Length);
						if (read < 0)
						{
							break;

						}
						await this.WriteChannelDataAsync(this.channel, buffer, 0, read);
						((IConnectionBase)this).SetIdleCount(0);
						sent = sent + read;
						// Events are pumped only when sent lands exactly on a multiple of 262144
						// bytes; with full 1024-byte reads, that is every 256 blocks.
						if (sent % 0x40000 == 0)
							await ((IConnectionBase)this).DoEventsAsync();
						byte[] chunk = StringUtil.Slice(buffer, 0, read);
						// Example: 512 of 2048 bytes gives 25. A zero-byte file reports -1 rather
						// than dividing by zero.
						int percent = size != 0 ? (int)((double)sent / (double)size * 100.0) : -1;
						this.RaiseTransfer(0, localPath, remoteFileName, remoteDir, sent, percent, chunk);

					}

					this.RaiseEndTransfer(0, localPath, remoteFileName, remoteDir);
					// The zero byte marks the end of the file data; the reply to it is read but
					// not checked.
					await this.SendChannelDataAsync(this.channel, AckByte);
					await this.ReadResponseAsync();

				}
				catch (IOException ex)
				{
					string message = "Cannot read file: " + SshException.Describe(ex);
					throw new SshException(305, message);

				}
				catch (SshException ex)
				{
					// A protocol failure is held so that one pass of ReadLineAsync can collect the
					// server's status line first. If that line is an error or a warning, its
					// exception is thrown instead of the held one.
					failure = ex;

				}
				if (failure != null)
				{
					await this.ReadLineAsync(true);
					throw failure;

				}

		}
		/// <summary>
		/// Uploads from either uploadStream or localFile. localFile may name a single file, a
		/// directory, or a wildcard pattern in a directory. Whatever fails, FinishAsync closes the
		/// channel before the failure is rethrown.
		/// </summary>
		private async Task UploadAsync()
		{
				if (IsNullOrEmpty(this.remoteFile) && IsNullOrEmpty(this.remotePath))
				{
					throw new SshException(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");

				}
				if (this.uploadStream == null && IsNullOrEmpty(this.localFile))
				{
					throw new SshException(1101, "You must set LocalFile or UploadStream before attempting to upload.");

				}
				// Example: remotePath "/home/u" and remoteFile "a.txt" give "/home/u/a.txt". An
				// empty remotePath leaves just "a.txt".
				string target = EnsureTrailingSeparator(this.remotePath, '/') + this.remoteFile;
				bool isDirectory = false;
				// Examples: preserving times in recursive mode gives "-tpr ", and neither option
				// gives "-t ".
				string options = "-t" + (this.preserveFileTime ? "p" : "") + (this.recursive ? "r " : " ");
				Exception failure = null;
				try
				{
					if (this.uploadStream != null)
					{
						await this.SendScpCommandAsync(options + QuoteIfNeeded(target));
						try
						{
							long length = 0L;
							try
							{
								// If the length cannot be read, 0 is announced in the C line.
								length = this.uploadStream.GetLength();
							}
							catch (IOException)
							{
							}
							this.UpdateFileTimes("", true);
							await this.UploadStreamAsync(this.uploadStream, "", GetFileName(target), GetDirectoryName(target), length);

						}
						finally
						{
							// A caller-supplied upload stream is closed only when
							// CloseStreamAfterTransfer asks for it.
							if (this.CloseStreamAfterTransfer)
							{
								try
								{
									this.uploadStream.Close();
								}
								catch (IOException)
								{
								}
							}

						}

					}
					else
					{
						string localDir = "";
						string pattern = "*";
						// Example: "C:\out\*.log" gives localDir "C:\out" and pattern "*.log". A
						// plain directory name keeps the pattern "*".
						if (HasWildcard(this.localFile))
						{
							isDirectory = true;
							localDir = GetDirectoryName(this.localFile);
							pattern = GetFileName(this.localFile);

						}
						else
						{
							LocalFile2 file = new LocalFile2(this.localFile);
							if (file.IsDirectory())
							{
								isDirectory = true;
								localDir = this.localFile;

							}

						}
						if (isDirectory)
						{
							// In directory mode the remote target is a directory. Example:
							// remotePath "/home/u" with no remoteFile gives "/home/u/", which
							// becomes "/home/u" here and is sent as "/home/u/".
							target = GetDirectoryName(target);
							await this.SendScpCommandAsync(options + QuoteIfNeeded(EnsureTrailingSeparator(target, '/')));
							await this.SendDirectoryAsync(pattern, localDir, target);

						}
						else
						{
							await this.SendScpCommandAsync(options + QuoteIfNeeded(target));
							await this.SendFileAsync(this.localFile, target);

						}

					}

				}
				catch (Exception ex)
				{
					failure = ex;

				}
				// FinishAsync runs on success and on failure. ExceptionDispatchInfo rethrows the
				// captured failure with its original stack trace.
				await this.FinishAsync();
				if (failure != null)
				{
					ExceptionDispatchInfo.Capture(failure).Throw();

				}

		}
		/// <summary>
		/// Runs the SCP source side. Each control line read from the server is acknowledged with a
		/// zero byte: T sets the times, D opens a directory, E closes one and C starts a file. The
		/// file bytes themselves arrive through ConsumeInputAsync. The loop ends when the command's
		/// channel closes.
		/// </summary>
		private async Task DownloadAsync()
		{
				if (this.downloadStream == null && IsNullOrEmpty(this.localFile))
				{
					throw new SshException(1101, "You must set LocalFile or DownloadStream before attempting to download.");

				}
				if (IsNullOrEmpty(this.remoteFile) && IsNullOrEmpty(this.remotePath))
				{
					throw new SshException(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");

				}
				string source = EnsureTrailingSeparator(this.remotePath, '/') + this.remoteFile;
				string options = "-f" + (this.preserveFileTime ? "p" : "") + (this.recursive ? "r " : " ");
				// A recursive or wildcard source can yield several files. In that case per-file
				// problems are reported and skipped instead of ending the download.
				bool multiple = this.recursive || HasWildcard(source);
				await this.SendScpCommandAsync(options + QuoteIfNeeded(source));
				this.HandleError(this.pendingError, "", "", "", false);
				// The first zero byte tells the remote scp to start sending.
				await this.SendChannelDataAsync(this.channel, AckByte);

				Exception failure = null;
				try
				{
					// Stack of the directory names opened by D lines; E lines pop it, and local
					// and remote paths are built from it.
					ObjectList directories = new ObjectList();
					while (this.IsConnected() && this.commandRunning)
					{
						this.currentLocalPath = "";
						this.currentRemoteFile = "";
						this.currentRemotePath = "";
						this.fileSize = -1L;
						this.receivingData = false;
						this.bytesReceived = 0L;
						this.pendingError = null;
						string line = "";
						// Zero-byte acknowledgements come back as empty strings and are skipped
						// here. Warnings (1104) in a multi-file download with ignoreWarning set
						// are reported; any other error is thrown.
						while (IsNullOrEmpty(line) && this.commandRunning)
						{
							try
							{
								line = await this.ReadResponseAsync();

							}
							catch (SshException ex)
							{
								this.HandleError(ex, "", "", "", this.ignoreWarning & multiple && ex.GetCode() == 1104);

							}

						}
						// The command has ended. One more pass collects any final status line, and
						// then the loop stops.
						if (!this.commandRunning)
						{
							try
							{
								await this.ReadLineAsync(true);

							}
							catch (SshException ex)
							{
								this.HandleError(ex, "", "", "", this.ignoreWarning & multiple && ex.GetCode() == 1104);

							}
							break;

						}
						this.HandleError(this.pendingError, "", "", "", false);
						// Example: "T1000 0 2000 0" tokenises to 1000, 0, 2000, 0. The first value
						// sets lastModified to 1000, the zero leaves lastAccessed at 0, 2000 fills
						// it, and the last token hits the break. Unparsable tokens are skipped.
						if (line.StartsWith("T", StringComparison.Ordinal))
						{
							Tokenizer tokens = new Tokenizer(StringUtil.SubstringFrom(line, 1), " ", false);
							this.lastModified = 0;
							this.lastAccessed = 0;
							while (tokens.HasMoreTokens())
							{
								string token = tokens.NextToken();
								if (token.Trim().Length == 0)
								{
									continue;

								}
								try
								{
									if (this.lastModified == 0)
									{
										this.lastModified = int.Parse(token);
									}
									else if (this.lastAccessed == 0)
									{
										this.lastAccessed = int.Parse(token);
									}
									else
									{
										break;
									}

								}
								catch (Exception)
								{
								}

							}
							await this.SendChannelDataAsync(this.channel, AckByte);
							continue;

						}
						// The end event carries the path of the directory being closed, so it is
						// built before the name is popped.
						if (line.StartsWith("E", StringComparison.Ordinal))
						{
							this.currentRemotePath = JoinPath(GetDirectoryName(source), directories, '/');
							this.currentLocalPath = JoinPath(this.localFile, directories, PathSeparator);
							this.RaiseEndTransfer(1, this.currentLocalPath, "", this.currentRemotePath);
							directories.RemoveAt(directories.Count - 1);
							await this.SendChannelDataAsync(this.channel, AckByte);
							continue;

						}
						// Splits the header at its first two spaces. The mode is the text between
						// the type letter and the first space, then comes the size, and the rest
						// is the name, which may contain spaces. Example: "C0644 5 a.txt" gives
						// size 5 and name "a.txt".
						string header = line.Trim();
						int space = header.IndexOf(' ');
						string permissions = StringUtil.Substring(header, 1, space);
						header = StringUtil.SubstringFrom(header, space + 1);
						space = header.IndexOf(' ');
						long size = StringUtil.ParseLong(StringUtil.Substring(header, 0, space), 10);
						string name = StringUtil.SubstringFrom(header, space + 1);
						// Names from D and C lines must be a single path segment. Empty names, "."
						// and "..", and names with a separator are refused, so local paths stay
						// below localFile.
						if ((line.StartsWith("D", StringComparison.Ordinal) || line.StartsWith("C", StringComparison.Ordinal)) && !IsPlainEntryName(name))
						{
							throw new SshException(1103, "SCP protocol error. Invalid file name \"" + name + "\".");

						}
						// Example: localFile "C:\out" with directories ["sub"] gives
						// "C:\out\sub\", which is created locally before the acknowledgement is
						// sent.
						if (line.StartsWith("D", StringComparison.Ordinal))
						{
							directories.Add((object)name);
							this.currentRemotePath = JoinPath(GetDirectoryName(source), directories, '/');
							this.currentLocalPath = JoinPath(this.localFile, directories, PathSeparator);
							this.directoryPermissions = permissions;
							this.RaiseStartTransfer(1, this.currentLocalPath, "", this.currentRemotePath, new string[] { permissions });
							LocalFile2 directory = new LocalFile2(this.currentLocalPath);
							directory.MakeDirectories();
							await this.SendChannelDataAsync(this.channel, AckByte);
							continue;

						}
						if (line.StartsWith("C", StringComparison.Ordinal))
						{
							this.currentRemotePath = JoinPath(GetDirectoryName(source), directories, '/');
							this.currentRemoteFile = name;
							bool localIsDirectory = false;
							// A single-file download goes to localFile itself unless that is an
							// existing directory. In that case, and in every multi-file case, the
							// remote name is appended to the joined directory path.
							if (!multiple)
							{
								this.currentLocalPath = this.localFile;
								localIsDirectory = new LocalFile2(this.currentLocalPath).IsDirectory();

							}
							if (multiple | localIsDirectory)
							{
								this.currentLocalPath = JoinPath(this.localFile, directories, PathSeparator) + this.currentRemoteFile;

							}
							this.RaiseStartTransfer(1, this.currentLocalPath, this.currentRemoteFile, this.currentRemotePath, new string[] { permissions });
							this.fileSize = size;
							this.filePermissions = permissions;

						}
						else
						{
							// Any other line type is passed to HandleError with report false,
							// which throws it as code 1103.
							string protocolError = "SCP protocol error. " + StringUtil.SubstringFrom(line, 1);
							this.HandleError(new SshException(1103, protocolError), "", "", "", false);
							continue;

						}
						this.ThrowIfInterrupted();
						// Only a ContentWriter created here is closed after the file; a caller's
						// downloadStream stays open.
						bool ownsStream = false;
						this.outputStream = this.downloadStream;
						if (this.outputStream == null)
						{
							LocalFile2 target = new LocalFile2(this.currentLocalPath);
							if (!this.overwrite && target.Exists())
							{
								string existsError = "Cannot download file: LocalFile exists and Overwrite is set to false.";
								// In a multi-file download the conflict is reported, and a
								// status-1 line tells the server to skip this file. In a
								// single-file download HandleError throws instead.
								this.HandleError(new SshException(1102, existsError), this.currentLocalPath, this.currentRemoteFile, this.currentRemotePath, multiple);
								await this.SendNotificationAsync(existsError);
								continue;

							}
							string createError = null;
							try
							{
								this.outputStream = new ContentWriter(this.currentLocalPath, !this.overwrite);

							}
							catch (IOException ex)
							{
								createError = "Cannot create file: " + SshException.Describe(ex);

							}
							if (createError != null)
							{
								// A failure to create the file follows the same rule, with code
								// 306.
								this.HandleError(new SshException(306, createError), "", "", "", multiple);
								await this.SendNotificationAsync(createError);
								continue;

							}
							ownsStream = true;

						}
						Exception transferFailure = null;
						try
						{
							try
							{
								this.receivingData = true;
								// This zero byte asks for the file bytes. The loop then pumps
								// events until ConsumeInputAsync has taken fileSize bytes or has
								// set a write error.
								await this.SendChannelDataAsync(this.channel, AckByte);
								while (this.receivingData && this.pendingError == null)
								{
									await ((IConnectionBase)this).DoEventsAsync();
									if (!this.IsConnected())
									{
										string message = "Encountered error while waiting for packet: server disconnected.";
										throw new SshException(1001, message);

									}
									this.ThrowIfInterrupted();
									// A reported error in a multi-file download breaks out of the
									// wait. An unreported one is thrown by HandleError.
									if (this.HandleError(this.pendingError, this.currentLocalPath, this.currentRemoteFile, this.currentRemotePath, multiple))
									{
										break;

									}

								}
								await this.SendChannelDataAsync(this.channel, AckByte);
								this.RaiseEndTransfer(1, this.currentLocalPath, this.currentRemoteFile, this.currentRemotePath);

							}
							catch (SshException ex)
							{
								// A protocol error is kept as pendingError so cleanup still runs.
								// Any other exception is held in transferFailure and rethrown
								// after cleanup.
								this.pendingError = ex;

							}

						}
						catch (Exception ex)
						{
							transferFailure = ex;

						}
						// Cleanup order: leave data mode so later packets are buffered, flush,
						// close only a stream this method owns, and drop the reference.
						this.receivingData = false;
						if (this.outputStream != null)
						{
							try
							{
								await this.outputStream.FlushAsync();
							}
							catch (IOException)
							{
							}
							if (ownsStream)
							{
								try
								{
									this.outputStream.Close();
								}
								catch (IOException)
								{
								}
							}
							this.outputStream = null;

						}
						if (transferFailure != null)
						{
							ExceptionDispatchInfo.Capture(transferFailure).Throw();

						}
						// Applies the time from the last T line to the file, unless a
						// downloadStream is in use or preserveFileTime is off.
						this.UpdateFileTimes(this.currentLocalPath, false);
						// Code 201, or any pending error in a single-file download, is rethrown
						// and stops the download; other pending errors were already reported.
						if (this.pendingError != null && (!multiple || this.pendingError.GetCode() == 201))
						{
							throw this.pendingError;

						}

					}
					// A caller-supplied download stream is closed after the whole command only
					// when CloseStreamAfterTransfer asks for it.
					if (this.downloadStream != null && this.CloseStreamAfterTransfer)
					{
						try
						{
							this.downloadStream.Close();
						}
						catch (IOException)
						{
						}

					}

				}
				catch (Exception ex)
				{
					failure = ex;

				}
				await this.FinishAsync();
				if (failure != null)
				{
					ExceptionDispatchInfo.Capture(failure).Throw();

				}

		}
		/// <summary>
		/// Errors while closing the channel are ignored, and the field is cleared in every case so
		/// a new command can open its own channel.
		/// </summary>
		private async Task ReleaseSessionAsync()
		{
			try
			{
				try
				{
					if (this.channel != null)
					{
						await this.CloseChannelAsync(this.channel);

					}

				}
				catch (Exception)
				{
				}

			}
			finally
			{
				this.channel = null;

			}

		}
		/// <summary>
		/// Sends an SCP warning reply: status byte 1, the message and a line feed.
		/// </summary>
		private async Task SendNotificationAsync(string message)
		{
			ByteBuffer2 notification = new ByteBuffer2();
			notification.AppendByte((byte)1);
			notification.AppendString(message);
			notification.Append(SessionBase.lineFeedByte);
			await this.SendChannelDataAsync(this.channel, notification.ToArray());

		}
		/// <summary>
		/// Blocks until a reply arrives. A zero-byte acknowledgement yields an empty string.
		/// </summary>
		private async Task<string> ReadResponseAsync()
		{
			string response = await this.ReadLineAsync(false);
			return response;

		}
		/// <summary>
		/// Pumps events until responseBuffer holds a full reply. A zero byte is removed and returns
		/// the empty line. Status 1 or 2 with its text up to the line feed is thrown as 1104 or
		/// 1103. Any other complete line is returned without the line feed. singlePass makes one
		/// pump and returns even when nothing has arrived, and it also runs after commandRunning
		/// has been cleared.
		/// </summary>
		private async Task<string> ReadLineAsync(bool singlePass)
		{
			string line = "";
			while (this.commandRunning | singlePass)
			{
				await ((IConnectionBase)this).DoEventsAsync();
				if (this.responseBuffer.GetCount() > 0)
				{
					int end = -1;
					if (this.responseBuffer.GetByte(0) == 0)
					{
						this.responseBuffer.Remove(0, 1);
						return line;

					}
					if (this.responseBuffer.GetByte(0) == 1 || this.responseBuffer.GetByte(0) == 2)
					{
						end = this.responseBuffer.IndexOf(SessionBase.lineFeedByte);
						if (end > 0)
						{
							string message = StringUtil.FromBytes(this.responseBuffer.GetRange(1, end));
							int code = this.responseBuffer.GetByte(0) == 1 ? 1104 : 1103;
							this.responseBuffer.Remove(0, end + 1);
							throw new SshException(code, message);

						}

					}
					else
					{
						end = this.responseBuffer.IndexOf(SessionBase.lineFeedByte);
						if (end > 0)
						{
							line = StringUtil.FromBytes(this.responseBuffer.GetRange(0, end));
							this.responseBuffer.Remove(0, end + 1);
							return line;

						}

					}

				}
				if (singlePass)
				{
					return line;

				}
				if (!this.IsConnected())
				{
					string message = "Encountered error while waiting for packet: server disconnected.";
					throw new SshException(1001, message);

				}

			}
			// Once commandRunning is cleared, a blocking read returns an empty string;
			// DownloadAsync treats that as the end of the command.
			return line;

		}
		/// <summary>
		/// A non-blocking version of ReadLineAsync used during uploads. It consumes at most one
		/// acknowledgement or one complete line, discards ordinary lines, and throws on status 1 or
		/// 2. An incomplete line is left in the buffer.
		/// </summary>
		private void CheckServerMessages()
		{
			if (this.responseBuffer.GetCount() > 0)
			{
				int end = -1;
				if (this.responseBuffer.GetByte(0) == 0)
				{
					this.responseBuffer.Remove(0, 1);

				}
				else if (this.responseBuffer.GetByte(0) == 1 || this.responseBuffer.GetByte(0) == 2)
				{
					end = this.responseBuffer.IndexOf(SessionBase.lineFeedByte);
					if (end > 0)
					{
						string message = StringUtil.FromBytes(this.responseBuffer.GetRange(1, end));
						int code = this.responseBuffer.GetByte(0) == 1 ? 1104 : 1103;
						this.responseBuffer.Remove(0, end + 1);
						throw new SshException(code, message);

					}

				}
				else
				{
					end = this.responseBuffer.IndexOf(SessionBase.lineFeedByte);
					if (end > 0)
					{
						this.responseBuffer.Remove(0, end + 1);

					}

				}

			}

		}
		/// <summary>
		/// Returns false for no error. With report set, it raises the error event and returns true;
		/// otherwise it throws the error.
		/// </summary>
		private bool HandleError(SshException error, string localPath, string remoteFileName, string remoteDir, bool report)
		{
			if (error != null)
			{
				if (report)
				{
					this.RaiseError(error.GetCode(), error.GetMessage(), localPath, remoteFileName, remoteDir);

				}
				else
				{
					throw error;

				}
				return true;

			}
			return false;

		}
		private string FormatFileTime(int seconds)
		{
			// Seconds are converted to milliseconds for AsnTime and formatted in UTC as
			// "MM/dd/yyyy HH:mm:ss".
			return new AsnTime(seconds * 1000L).FormatUtc("MM/dd/yyyy HH:mm:ss");

		}
		/// <summary>
		/// With read set, it captures times for an upload: zero when times are not preserved,
		/// otherwise the local file's modification time (milliseconds divided by 1000, so 5000500
		/// becomes 5000), or the current time when no file exists at path. Without read, it applies
		/// lastModified to a downloaded file and reports any failure as code 1105 instead of
		/// throwing.
		/// </summary>
		private void UpdateFileTimes(string path, bool read)
		{
			if (read)
			{
				this.lastModified = this.lastAccessed = 0;
				if (this.preserveFileTime)
				{
					if (new LocalFile2(path).Exists())
					{
						LocalFile2 file = new LocalFile2(path);
						this.lastModified = (int)(file.GetLastModified() / 1000L);
						this.lastAccessed = this.lastModified;

					}
					else
					{
						this.lastModified = (int)(new AsnTime().ToUnixMilliseconds() / 1000L);
						this.lastAccessed = this.lastModified;

					}

				}

			}
			else
			{
				try
				{
					if (this.preserveFileTime && this.downloadStream == null)
					{
						long time = this.lastModified * 1000L;
						new LocalFile2(path).SetLastModified(time);

					}

				}
				catch (Exception)
				{
					this.ReportError(1105, "Failed to set the file time.(file:" + path + ")");

				}

			}

		}
		/// <summary>
		/// Routes incoming channel data. While a download is receiving, at most the bytes still
		/// owed for the file are written. Example: fileSize 10, 8 already received and a 5-byte
		/// packet give count 2; the total reaches 10 and receivingData turns off. At other times
		/// the data is queued for the protocol readers.
		/// </summary>
		protected internal override async Task ConsumeInputAsync(SshChannel2 source, PacketBuffer packet)
		{
				byte[] data = packet.ReadBlock();
				if (this.currentAction == 3 && this.receivingData)
				{
					try
					{
						int count = (int)Math.Min(this.fileSize - this.bytesReceived, (long)data.Length);
						this.bytesReceived = this.bytesReceived + count;
						if (this.outputStream != null)
						{
							await this.outputStream.WriteAsync(data, 0, count);

						}
						data = StringUtil.Slice(data, 0, count);
						int percent = this.fileSize != 0L ? (int)((double)this.bytesReceived / (double)this.fileSize * 100d) : -1;
						this.RaiseTransfer(1, this.currentLocalPath, this.currentRemoteFile, this.currentRemotePath, this.bytesReceived, percent, data);
						if (!(this.bytesReceived < this.fileSize))
						{
							this.receivingData = false;

						}

					}
					catch (IOException ex)
					{
						string message = "Cannot write LocalFile: " + SshException.Describe(ex);
						// A write failure becomes pendingError with code 304 and ends data mode;
						// DownloadAsync's wait loop then picks it up.
						this.pendingError = new SshException(304, message);
						this.receivingData = false;

					}

				}
				else if (data.Length != 0)
				{
					this.responseBuffer.Append(data);

				}

		}
		private static bool IsNullOrEmpty(string value)
		{
			return value == null || !(value.Length > 0);

		}
		private static bool IsPlainEntryName(string name)
		{
			if (IsNullOrEmpty(name) || name == "." || name == "..")
				return false;
			return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(PathSeparator) < 0;

		}
		/// <summary>
		/// Example: "C:\out" with parts ["a", "b"] and '\' gives "C:\out\a\b\". An empty path gives
		/// "a\b\".
		/// </summary>
		private static string JoinPath(string path, ObjectList parts, char separator)
		{
			path = EnsureTrailingSeparator(path, separator);
			for (int i = 0; i < parts.Count; i++)
			{
				path = path + ((string)parts[i]) + separator;

			}
			return path;

		}
		/// <summary>
		/// A path ending in either the local separator or '/' is left unchanged, so "dir/" never
		/// becomes "dir/\". An empty path stays empty rather than becoming a root.
		/// </summary>
		private static string EnsureTrailingSeparator(string path, char separator)
		{
			if (IsNullOrEmpty(path))
			{
				return "";

			}
			char last = path[path.Length - 1];
			if (last == PathSeparator || last == '/')
				return path;
			return path + separator;

		}
		/// <summary>
		/// Wraps a path in double quotes when it has a space or backslash and is not already
		/// quoted. Example: my file.txt becomes "my file.txt".
		/// </summary>
		private static string QuoteIfNeeded(string path)
		{
			if (IsNullOrEmpty(path))
				return path;

			if (path[0] == '"' && path[path.Length - 1] == '"')
				return path;

			if (path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0)
				return path;
			return "\"" + path + "\"";

		}
		public static bool HasWildcard(string path)
		{
			for (int i = 0; i < path.Length; i++)
			{
				char current = path[i];
				// The characters '?', '*' and '<' count as wildcards.
				if (current == '?' || current == '*' || current == '<')
					return true;

			}
			return false;

		}
		/// <summary>
		/// Returns the later of the last '\' and the last '/', or -1 when there is neither.
		/// </summary>
		private static int LastSeparatorIndex(string path)
		{
			int backslash = path.LastIndexOf('\\');
			int slash = path.LastIndexOf('/');
			if (backslash > slash)
				slash = backslash;
			return slash;

		}
		/// <summary>
		/// Examples: "/a" gives "/", "a.txt" gives "", "C:\x" keeps its root as "C:\", and
		/// "/home/u/a.txt" gives "/home/u".
		/// </summary>
		private static string GetDirectoryName(string path)
		{
			int index = LastSeparatorIndex(path);
			if (index == 0)
				return path.Substring(0, 1);

			if (index == -1)
				return "";

			if (index > 1 && path[index - 1] == ':')
				return path.Substring(0, index + 1);
			return path.Substring(0, index);

		}
		/// <summary>
		/// Examples: "/home/u/a.txt" gives "a.txt", a path ending in a separator gives "", and a
		/// path without separators is returned whole.
		/// </summary>
		private static string GetFileName(string path)
		{
			int index = LastSeparatorIndex(path);
			if (index == -1)
			{
				return path;

			}
			else
			{
				return path.Substring(index + 1);

			}

		}
		/// <summary>
		/// Both channel-end callbacks clear commandRunning, which stops ReadLineAsync and the
		/// download loop.
		/// </summary>
		protected internal override async Task ResetReadyAsync(SshChannel2 source)
		{
			this.commandRunning = false;

		}
		protected internal override async Task OnSessionDisconnectedAsync(SshChannel2 source)
		{
			this.commandRunning = false;

		}
		/// <summary>
		/// Each event raiser forwards only when the owner implements IFileTransferEvents; otherwise
		/// the event is dropped.
		/// </summary>
		public override async Task NotifyConnectedAsync(int code, string description)
		{
			if (this.events != null)
			{
				this.events.FireConnected(code, description);

			}

		}

		public override void RaiseConnectionStatus(string connectionEvent, int code, string description, string detail)
		{
			if (this.events != null)
			{
				// The detail argument is not passed on.
				this.events.FireConnectionStatus(connectionEvent, code, description);

			}

		}
		public override async Task NotifyDisconnectedAsync(int code, string description)
		{
			if (this.events != null)
			{
				this.events.FireDisconnected(code, description);

			}

		}

		/// <summary>
		/// In these raisers, direction 0 is used for upload events and 1 for download events.
		/// </summary>
		public void RaiseEndTransfer(int direction, string localPath, string remoteFileName, string remoteDir)
		{
			if (this.events != null)
			{
				this.events.FireEndTransfer(direction, localPath, remoteFileName, remoteDir);

			}

		}
		public override void ReportError(int code, string description)
		{
			// Errors without file context are raised with empty paths.
			this.RaiseError(code, description, "", "", "");

		}
		public void RaiseError(int code, string description, string localPath, string remoteFileName, string remoteDir)
		{
			if (this.events != null)
			{
				this.events.FireError(code, description, localPath, remoteFileName, remoteDir);

			}

		}
		public void RaiseStartTransfer(int direction, string localPath, string remoteFileName, string remoteDir, string[] permissions)
		{
			if (this.events != null)
			{
				this.events.FireStartTransfer(direction, localPath, remoteFileName, remoteDir, permissions);

			}

		}
		public void RaiseTransfer(int direction, string localPath, string remoteFileName, string remoteDir, long bytesTransferred, int percentDone, byte[] text)
		{
			if (this.events != null)
			{
				this.events.FireTransfer(direction, localPath, remoteFileName, remoteDir, bytesTransferred, percentDone, text);

			}

		}

		/// <summary>
		/// A single zero byte: the SCP "OK" reply and the go-ahead signal sent after each control
		/// line and after each file.
		/// </summary>
		private static byte[] AckByte = new byte[1];
		/// <summary>
		/// The local file system's separator; paths are built with it locally and with '/' for
		/// remote paths.
		/// </summary>
		private static char PathSeparator = LocalFile2.SeparatorChar();
	}

}
