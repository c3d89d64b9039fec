/*
 * Runs SCP transfers over an SSH exec channel. The setters fill configuration fields, BuildCommand
 * turns them into an "scp -f" (download) or "scp -t" (upload) command, and OpenAsync sends that
 * command as an exec request. DownloadAsync and UploadAsync then drive the SCP record exchange as
 * state machines. Their state lives in the inherited WindowSize property, and Counter marks the
 * running direction (1 download, 2 upload, 0 idle). Incoming packets reach HandleRequestAsync,
 * which either writes file data to the open output stream or appends the bytes to pendingBuffer,
 * where ReadLineAsync and CheckPendingError parse acknowledgements, error replies and text lines.
 * Per-record, progress and error reports go to methods of Connection, and Reset runs once
 * IsCloseSent holds.
 */
using System;
using System.Threading.Tasks;

namespace SftpClient
{
	internal sealed class ScpSession : SshChannel
	{
		/// <summary>
		/// The single zero byte that SCP uses as an acknowledgement, sent before the first record
		/// of a download and after each record or file is handled.
		/// </summary>
		private static readonly byte[] NullAck = new byte[1];
		/// <summary>
		/// Local path separator, treated alongside '/' by AppendSeparator and IsPlainName and used
		/// by JoinPath to build local paths.
		/// </summary>
		private static readonly char PathSeparator = ErrorNotifier.Fa();

		private bool overwrite = false;
		private bool recursive = false;
		private bool continueOnError = true;
		private bool preserveTimestamps = false;
		private bool createdLocalFile = false;
		private bool receivingData = false;
		/// <summary>
		/// Upload pacing value: after each C record is accepted, UploadAsync pumps windowSize / 20
		/// packets, so 20 gives one wait, 100 gives five and anything under 20 gives none.
		/// </summary>
		private int windowSize = 20;

		/* File Information */
		private int modifiedTime = 0;
		/// <summary>
		/// Times from a T record or the local file, in whole seconds; 0 means unset, which the T
		/// parser relies on to fill modifiedTime first and accessTime second.
		/// </summary>
		private int accessTime = 0;
		/// <summary>
		/// -1 means no size is known; it is set from the C record length (download) or the entry's
		/// ByteCount (upload) and compared with bytesTransferred to detect completion.
		/// </summary>
		private long fileSize = -1;
		private long bytesTransferred = 0;
		private string command = "";
		private string remotePath = "";
		private string remoteFileName = "";
		private string localPath = "";
		private string fileMode = "0600";
		private string directoryMode = "0700";
		private string currentLocalFile = "";
		private string currentFileName = "";
		private string currentRemotePath = "";
		/// <summary>
		/// Line read in state 1 and parsed in state 2; it is cleared whenever a record is finished.
		/// </summary>
		private string controlRecord = "";

		private AttributeSet sourceFile = null;
		private AttributeSet localSource = null;
		private AttributeSet outputFile = null;
		/// <summary>
		/// Bytes received outside file data, consumed from the front by ReadLineAsync and
		/// CheckPendingError.
		/// </summary>
		private BufferComparer pendingBuffer = new BufferComparer();
		/// <summary>
		/// Names from the D records entered during a download, innermost last; an E record pops
		/// one, and JoinPath builds both current paths from the stack.
		/// </summary>
		private ItemList directoryStack = new ItemList();
		/// <summary>
		/// Null while no upload runs; UploadAsync fills it on its first pass and clears it after
		/// the close, removing each entry once it reaches state 5.
		/// </summary>
		private ItemList uploadQueue = null;

		public ScpSession(string name) : base(name)
		{
		}

		public void SetOverwrite(bool value)
		{
			overwrite = value;
		}

		public void SetRecursive(bool value)
		{
			recursive = value;
		}

		public void SetContinueOnError(bool value)
		{
			continueOnError = value;
		}

		public void SetPreserveTimestamps(bool value)
		{
			preserveTimestamps = value;
		}

		public void SetWindowSize(int value)
		{
			this.windowSize = value;
		}

		public void SetRemoteDirectory(string value)
		{
			remotePath = value;
		}

		public void SetFileName(string value)
		{
			remoteFileName = value;
		}

		public void SetLocalPath(string value)
		{
			localPath = value;
		}

		public void SetFileMode(string value)
		{
			fileMode = value;
		}

		public void SetDirectoryMode(string value)
		{
			directoryMode = value;
		}

		public void SetSourceFile(AttributeSet value)
		{
			sourceFile = value;
		}

		public void SetLocalSource(AttributeSet value)
		{
			localSource = value;
		}

		public bool IsOverwrite()
		{
			return overwrite;
		}

		public bool GetChannelName()
		{
			return recursive;
		}

		public bool HasPendingData()
		{
			return continueOnError;
		}

		public bool GetDelimiter()
		{
			return preserveTimestamps;
		}

		public int IsActive()
		{
			return this.windowSize;
		}

		public string GetCommand()
		{
			return command;
		}

		public string GetModifiedTime()
		{
			return FormatTime(modifiedTime);
		}

		public string GetOffset()
		{
			return FormatTime(accessTime);
		}

		public string GetRemoteDirectory()
		{
			return remotePath;
		}

		public string ReadPendingData()
		{
			return remoteFileName;
		}

		public string GetChannelType()
		{
			return localPath;
		}

		public string GetFileMode()
		{
			return fileMode;
		}

		public string GetDirectoryMode()
		{
			return directoryMode;
		}

		public AttributeSet GetSourceFile()
		{
			return sourceFile;
		}

		public AttributeSet GetLocalSource()
		{
			return localSource;
		}

		/// <summary>
		/// Create SCP command.
		/// </summary>
		/// <param name="pushFlag">
		/// True to get the file FROM the server, false to put the file TO the server.
		/// </param>
		public void BuildCommand(bool pushFlag)
		{
			// Remote target path, e.g. "/home/u" and "a.txt" give "/home/u/a.txt".
			string LocalFileS = AppendSeparator(remotePath, '/') + remoteFileName;
			// -f makes the remote scp send (download) and -t makes it receive (upload), followed
			// by p for times and r for recursion; a download with both flags set yields "-fpr ".
			string Opts = (pushFlag ? "-f" : "-t") + (preserveTimestamps ? "p" : "") + (recursive ? "r " : " ");

			// For an upload from a local path with a wildcard, or one that passes the Fj check,
			// the remote target is cut back to its directory, so "/home/u/a.txt" becomes
			// "/home/u/" and each file is named by its own C record.
			if (!pushFlag && localSource == null && (HasWildcard(localPath) || new ErrorNotifier(localPath).Fj()))
			{
				LocalFileS = AppendSeparator(GetDirectoryName(LocalFileS), '/');
			}

			// QuoteIfNeeded adds quotes only for a space or backslash, so "scp -t /home/u/" stays
			// unquoted.
			command = "scp " + Opts + QuoteIfNeeded(LocalFileS);
		}

		/// <summary>
		/// Restores the settings and per-file fields to their field-initializer values and replaces
		/// the buffer and directory stack with new empty ones.
		/// </summary>
		public override void OnReset()
		{
			overwrite = false;
			recursive = false;
			continueOnError = true;
			preserveTimestamps = false;
			createdLocalFile = false;
			receivingData = false;
			this.windowSize = 20;

			modifiedTime = 0;
			accessTime = 0;
			fileSize = -1;
			bytesTransferred = 0;
			command = "";
			remotePath = "";
			remoteFileName = "";
			localPath = "";
			currentLocalFile = "";
			this.currentFileName = "";
			currentRemotePath = "";
			controlRecord = "";
			fileMode = "0600";
			directoryMode = "0700";

			sourceFile = null;
			localSource = null;
			outputFile = null;
			pendingBuffer = new BufferComparer();
			directoryStack = new ItemList();
		}

		/// <summary>
		/// Copies configuration and stream references from another ScpSession but no per-file
		/// progress fields; the casts throw InvalidCastException if n is another channel type.
		/// </summary>
		public override void CopyStateFrom(SshChannel n)
		{
			overwrite = ((ScpSession)n).overwrite;
			recursive = ((ScpSession)n).recursive;
			continueOnError = ((ScpSession)n).continueOnError;
			preserveTimestamps = ((ScpSession)n).preserveTimestamps;
			this.windowSize = ((ScpSession)n).windowSize;
			command = ((ScpSession)n).command;
			remotePath = ((ScpSession)n).remotePath;
			remoteFileName = ((ScpSession)n).remoteFileName;
			localPath = ((ScpSession)n).localPath;
			directoryMode = ((ScpSession)n).directoryMode;
			fileMode = ((ScpSession)n).fileMode;
			sourceFile = ((ScpSession)n).sourceFile;
			localSource = ((ScpSession)n).localSource;
			outputFile = ((ScpSession)n).outputFile;
		}

		/// <summary>
		/// Resumes whichever transfer Counter names, and only when Active is set; with Counter 0
		/// nothing happens.
		/// </summary>
		public override async Task CloseAsync()
		{
			if (Active)
			{
				if (Counter == 1)
				{
					await DownloadAsync();
				}
				else if (Counter == 2)
				{
					await UploadAsync();
				}
			}
		}

		public override async Task OpenAsync(SshEngine engine)
		{
			// The base open finishes before the exec request, which carries the command from the
			// last BuildCommand call (empty after OnReset).
			await base.OpenAsync(engine);
			Connection.OB("SCP command: " + GetCommand());
			await engine.A(this, "exec", GetCommand());
		}

		/// <summary>
		/// SCP protocol for downloading files.
		/// </summary>
		/// <returns>
		/// The channel id.
		/// </returns>
		public async Task<string> DownloadAsync()
		{
			string LocalFileS = AppendSeparator(remotePath, '/') + remoteFileName;
			// Quiet marks a multi-file download (recursive or wildcard source); some per-file
			// errors are then reported through Connection.a and the transfer goes on instead of
			// ending.
			bool Quiet = recursive || HasWildcard(LocalFileS);

			// First entry only: clears the directory stack, marks the download as running and
			// sends the null byte that lets the remote scp start sending records.
			if (Counter == 0)
			{
				directoryStack.Clear();
				Counter = 1;
				Failure = null;
				if (Active)
					ChannelId = Connection.qp();

				// Send Initial Null Ack.
				await WriteBufferAsync(NullAck);
			}

			// With Active false the loop runs until a break; with Active true it makes one pass
			// per call, and CloseAsync or the caller must call again.
			do
			{
				if ((Connection != null && !Connection.Tw()) || IsCloseSent() || Connection.Q())
					break;

				// After a failure, EOF is sent and packets are pumped until the close is sent, so
				// the final report below can run.
				if (Failure != null)
				{
					await SendEofAsync();
					while (!IsCloseSent())
						await ((CommandSource)Connection).a();
					break;
				}

				try
				{
					// States are 0 start, 1 read a record, 2 handle it, 3 open the local file, 4
					// receive data and 5 close the file; state 0 sets restart, which clears
					// per-file fields and moves to 1.
					int state = WindowSize;
					bool restart = state == 0;

					if (state == 1)
					{
						// Receive Control Record
						try
						{
							controlRecord = await ReadLineAsync(false);
						}
						catch (SshException ex)
						{
							// In this class code 1104 comes from a reply whose first byte is 1; in
							// a quiet transfer with continueOnError it is only reported, and
							// anything else is rethrown with the same code and text.
							if (continueOnError && Quiet && ex.y() == 1104)
							{
								if (Connection != null)
									Connection.a(ChannelId, ex.y(), ex.b());
							}
							else
								throw new SshException(ex.y(), ex.b());
						}

						if (StringUtil.yi(controlRecord))
						{
							state = -1;
						}
						else if (IsCloseSent())
						{
							// Once the close was sent, one more packet is read so a final message
							// in pendingBuffer is still parsed, and the record is treated as
							// finished.
							try
							{
								await ReadLineAsync(true);
							}
							catch (SshException ex)
							{
								if (continueOnError && Quiet && ex.y() == 1104)
									Connection.a(ChannelId, ex.y(), ex.b());
								else
									throw new SshException(ex.y(), ex.b());
							}
							state = -1;
						}
						else
						{
							WindowSize = 2;
							state = 2;
						}
					}

					if (state == 2)
					{
						// Process Control Record
						if (controlRecord.StartsWith("T", StringComparison.Ordinal))
						{
							// For "T1700 0 1600 0", 1700 fills modifiedTime, the first "0" leaves
							// accessTime at 0 so 1600 fills it, and the last token breaks the
							// loop; tokens that fail to parse are skipped.
							StringTokenizer2 tokens = new StringTokenizer2(StringUtil.Au(controlRecord, 1), " ", false);
							modifiedTime = 0;
							accessTime = 0;

							while (tokens.Q())
							{
								string token = tokens.X();
								if (token.Trim().Length == 0)
									continue;
								try
								{
									if (modifiedTime == 0)
										modifiedTime = int.Parse(token);
									else if (accessTime == 0)
										accessTime = int.Parse(token);
									else
										break;
								}
								catch (Exception)
								{
								}
							}

							await WriteBufferAsync(NullAck);
							restart = true;
						}
						else if (controlRecord.StartsWith("E", StringComparison.Ordinal))
						{
							// The paths passed to Connection.x still include the innermost
							// directory, which is popped only afterwards.
							currentRemotePath = JoinPath(GetDirectoryName(LocalFileS), directoryStack, '/');
							currentLocalFile = JoinPath(localPath, directoryStack, PathSeparator);
							Connection.x(ChannelId, 1, currentLocalFile, "", currentRemotePath);
							directoryStack.RemoveAt(directoryStack.Count - 1);
							await WriteBufferAsync(NullAck);
							restart = true;
						}
						else
						{
							// C and D records have the form type, mode, length and name; the
							// length is parsed in base 10.
							string record = controlRecord.Trim();
							int index = record.IndexOf(' ');
							string permissions = StringUtil.P(record, 1, index);
							record = StringUtil.Au(record, index + 1);

							/* Get length of file from control record */
							index = record.IndexOf(' ');
							long length = StringUtil.AA(StringUtil.P(record, 0, index), 10);

							/* Get name of the file from control record */
							string name = StringUtil.Au(record, index + 1);
							if (controlRecord.StartsWith("D", StringComparison.Ordinal))
							{
								// Names containing a separator, and "." or "..", are refused, so
								// each D record adds exactly one level below localPath.
								if (!IsPlainName(name))
									throw new SshException(1103, "SCP protocol error. Invalid directory name: " + name);

								directoryStack.Add(name);
								currentRemotePath = JoinPath(GetDirectoryName(LocalFileS), directoryStack, '/');
								currentLocalFile = JoinPath(localPath, directoryStack, PathSeparator);

								// The received mode replaces directoryMode here and fileMode for
								// files, so the getters show the last record's mode.
								directoryMode = permissions;
								Connection.T(ChannelId, 1, currentLocalFile, "", currentRemotePath, new string[] { permissions });

								ErrorNotifier directory = new ErrorNotifier(currentLocalFile);
								directory.FK();
								await WriteBufferAsync(NullAck);
								restart = true;
							}
							else
							{
								if (controlRecord.StartsWith("C", StringComparison.Ordinal))
								{
									if (!IsPlainName(name))
										throw new SshException(1103, "SCP protocol error. Invalid file name: " + name);

									currentRemotePath = JoinPath(GetDirectoryName(LocalFileS), directoryStack, '/');
									currentFileName = name;

									// In a single-file download, localPath is the target unless it
									// passes the Fj check, in which case the remote name is
									// appended; quiet downloads always join localPath, the
									// directory stack and the name.
									bool isDirectory = false;
									if (!Quiet)
									{
										currentLocalFile = localPath;
										isDirectory = new ErrorNotifier(currentLocalFile).Fj();
									}

									if (Quiet || isDirectory)
									{
										currentLocalFile = JoinPath(localPath, directoryStack, PathSeparator) + currentFileName;
									}
									Connection.T(ChannelId, 1, currentLocalFile, currentFileName, currentRemotePath, new string[] { permissions });

									fileSize = length;
									fileMode = permissions;
								}
								else
								{
									// Any other record type ends the download with code 1103.
									throw new SshException(1103, "SCP protocol error. " + StringUtil.Au(controlRecord, 1));
								}

								/* If the receive was stopped before we got to writing the file */
								if (!Connection.Q())
								{
									WindowSize = 3;
									state = 3;
								}
							}
						}
					}

					if (state == 3)
					{
						bool ready = true;
						// A caller-supplied sourceFile receives the data instead of a new local
						// file, so no existence check is made and createdLocalFile stays false.
						outputFile = sourceFile;
						if (outputFile == null)
						{
							ErrorNotifier localFile = new ErrorNotifier(currentLocalFile);
							// If the file exists and overwrite is off, a quiet transfer reports
							// 1102, sends an SCP error reply so the server skips the file, and
							// returns to state 1; otherwise the throw reaches the outer catch and
							// no reply is sent.
							if (!overwrite && localFile.h())
							{
								string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
								if (Quiet)
									Connection.a(ChannelId, 1102, message);
								else
									throw new SshException(1102, message);

								await SendErrorAsync(message);
								restart = true;
								ready = false;
							}
							else
							{
								System.IO.IOException createError = null;
								try
								{
									outputFile = new EncryptingStream2(currentLocalFile, !overwrite);
								}
								catch (System.IO.IOException ex)
								{
									createError = ex;
								}

								// A creation failure is handled the same way, with code 306.
								if (createError != null)
								{
									string message = "Cannot create file: " + SshException.P(createError);
									if (Quiet)
										Connection.a(ChannelId, 306, message);
									else
										throw new SshException(306, message);

									await SendErrorAsync(message);
									restart = true;
									ready = false;
								}
								else
								{
									// Marks the stream as opened here, so state 5 also calls pv on
									// it.
									createdLocalFile = true;
								}
							}
						}

						if (ready)
						{
							// receivingData lets HandleRequestAsync write incoming bytes; the null
							// byte then asks the server for the file contents.
							receivingData = true;
							await WriteBufferAsync(NullAck);
							WindowSize = 4;
							state = 4;
						}
					}

					if (state == 4)
					{
						/* Waiting for the file data */
						await ((CommandSource)Connection).a();

						if (!Connection.Tw())
						{
							throw new SshException(1001, "Encountered error while waiting for packet: server disconnected.");
						}

						// HandleRequestAsync clears receivingData once fileSize bytes have arrived
						// or a write has failed, so this branch runs after the file's last packet.
						if (!receivingData || Failure != null)
						{
							/* Send confirmation that the file was received */
							await WriteBufferAsync(NullAck);

							Connection.x(ChannelId, 1, currentLocalFile, currentFileName, currentRemotePath);
							WindowSize = 5;
						}
					}

					// Clears per-file fields and returns to state 1; directoryStack is kept
					// because it spans records.
					if (restart)
					{
						createdLocalFile = false;
						receivingData = false;
						fileSize = -1;
						bytesTransferred = 0;
						currentLocalFile = "";
						currentFileName = "";
						currentRemotePath = "";
						controlRecord = "";
						WindowSize = 1;
					}
				}
				catch (Exception ex)
				{
					// Every exception becomes Failure, is reported and moves the state to 5 so the
					// output stream is still handled; the next pass sees Failure and ends the
					// channel.
					if (ex is SshException)
						Failure = (SshException)ex;
					else
						Failure = new SshException(ex);

					Connection.a(ChannelId, Failure.y(), Failure.b());
					WindowSize = 5;
				}

				/* Close our local file */
				if (WindowSize == 5)
				{
					// IOExceptions from h and pv are ignored so the state still reaches 0.
					if (outputFile != null)
					{
						try
						{
							await outputFile.h();
						}
						catch (System.IO.IOException)
						{
						}

						if (createdLocalFile)
						{
							try
							{
								outputFile.pv();
							}
							catch (System.IO.IOException)
							{
							}
						}

						outputFile = null;
					}

					// Preserve file date
					UpdateFileTimes(currentLocalFile, false);
					// State 0 makes the next pass set restart, ready for the next record.
					WindowSize = 0;
				}
			}
			while (!Active);

			// Active and Failure are captured before Reset so the outcome can still be reported or
			// thrown.
			bool wasActive = Active;
			SshException failure = Failure;

			if (IsCloseSent())
			{
				// pv is called on a caller-supplied sourceFile only when Connection.Tm holds.
				if (sourceFile != null && Connection != null && Connection.Tm())
				{
					try
					{
						sourceFile.pv();
					}
					catch (System.IO.IOException)
					{
					}
				}
				Counter = 0;

				/* Report final error if necessary */
				if (wasActive)
				{
					// Success is reported as code 0 with empty text.
					int code = failure != null ? failure.y() : 0;
					string text = failure != null ? failure.b() : "";
					Connection.p(ChannelId, code, text, localPath, remoteFileName, remotePath);
				}

				Reset();
			}

			// Without Active the failure surfaces as an exception; with Active it was already
			// passed to Connection.p.
			if (!wasActive && failure != null)
				throw failure;

			return ChannelId;
		}

		/// <summary>
		/// SCP protocol for uploading files.
		/// </summary>
		/// <returns>
		/// The channel id.
		/// </returns>
		public async Task<string> UploadAsync()
		{
			// The queue is built only on the first call of a transfer; later Active-mode calls
			// resume with the existing queue and state.
			if (uploadQueue == null)
			{
				string LocalFileS = AppendSeparator(remotePath, '/') + remoteFileName;
				bool Quiet = false;
				Counter = 2;
				Failure = null;
				if (Active)
					ChannelId = Connection.qp();
				uploadQueue = new ItemList();

				// A caller-supplied stream becomes the only entry: its name and remote directory
				// come from the remote path, and IsFailed follows Connection.Tm, which decides
				// whether pv is called on the stream at the end.
				if (localSource != null)
				{
					CommandOptions entry = new CommandOptions();
					entry.Output = localSource;
					try
					{
						entry.ByteCount = localSource.pK();
					}
					catch (System.IO.IOException)
					{
					}
					UpdateFileTimes("", true);
					entry.CommandText = "";
					entry.FilePath = GetFileName(LocalFileS);
					entry.Label = GetDirectoryName(LocalFileS);
					entry.IsFailed = Connection.Tm();
					uploadQueue.Add(entry);
				}
				else
				{
					string directory = "";
					string pattern = "*";
					// A wildcard path is split into its directory part and its last name, which
					// serves as the pattern; a path passing the Fj check is listed with pattern
					// "*".
					if (HasWildcard(localPath))
					{
						Quiet = true;
						directory = GetDirectoryName(localPath);
						pattern = GetFileName(localPath);
					}
					else
					{
						ErrorNotifier local = new ErrorNotifier(localPath);
						if (local.Fj())
						{
							Quiet = true;
							directory = localPath;
						}
					}

					// Many-file uploads target the directory of the remote path, since each C
					// record carries its own name.
					if (Quiet)
					{
						LocalFileS = GetDirectoryName(LocalFileS);
						QueueDirectory(pattern, directory, LocalFileS);
					}
					else
					{
						QueueFile(localPath, LocalFileS);
					}
				}
			}

			do
			{
				if (uploadQueue.Count == 0 || Connection.Q())
					break;

				CommandOptions current = (CommandOptions)uploadQueue[0];

				try
				{
					// Once a transfer has failed, each remaining entry goes straight to state 5
					// through the catch, so the queue drains and EOF is still sent.
					if (Failure != null)
						throw Failure;

					int state = WindowSize;
					if (state == 0)
					{
						// Preliminaries
						fileSize = current.ByteCount;
						bytesTransferred = 0;
						WindowSize = 1;
					}
					else if (state == 1)
					{
						// A non-empty ErrorText marks a directory entry from QueueDirectory:
						// IsEnabled true sends a D record with directoryMode and length 0, and
						// false sends E; neither carries data, so the entry goes straight to state
						// 5.
						if (current.ErrorText.Length > 0)
						{
							// Enter or leave a directory
							if (current.IsEnabled)
							{
								string[] modes = new string[] { directoryMode };
								Connection.T(ChannelId, 0, current.CommandText, "", current.FilePath, modes);
								string record = "D" + modes[0] + " 0 " + current.ErrorText + PlatformInfo.W;
								await WriteBufferAsync(StringUtil.yp(record));
							}
							else
							{
								await WriteBufferAsync(StringUtil.yp("E" + PlatformInfo.W));
								Connection.x(ChannelId, 0, current.CommandText, "", current.FilePath);
							}
							WindowSize = 5;
						}
						else
						{
							// Send file name
							UpdateFileTimes(current.CommandText, true);

							// Times were read from the local file just above so the optional T
							// record can precede the C record; each record needs a reply accepted
							// by StringUtil.yi, and any other text ends the entry with 1103.
							string[] modes = new string[] { fileMode };
							Connection.T(ChannelId, 0, current.CommandText, current.FilePath, current.Label, modes);

							if (preserveTimestamps)
							{
								// modifiedTime 1700 and accessTime 1700 give "T1700 0 1700 0\n".
								string timeRecord = "T" + modifiedTime.ToString() + " 0 " + accessTime.ToString() + " 0\n";
								await WriteBufferAsync(StringUtil.yp(timeRecord));
								string timeReply = await ReadLineAsync(false);
								if (!StringUtil.yi(timeReply))
									throw new SshException(1103, "SCP protocol error. " + timeReply + ".");
							}

							// Mode 0644, 1234 bytes and name "a.txt" give "C0644 1234 a.txt"
							// followed by PlatformInfo.W.
							string fileRecord = "C" + modes[0] + " " + current.ByteCount.ToString() + " " + current.FilePath + PlatformInfo.W;
							await WriteBufferAsync(StringUtil.yp(fileRecord));
							string fileReply = await ReadLineAsync(false);
							if (!StringUtil.yi(fileReply))
								throw new SshException(1103, "SCP protocol error. " + fileReply + ".");

							for (int wait = 0; wait < windowSize / 20; wait++)
							{
								await ((CommandSource)Connection).a();
							}
							((CommandSource)Connection).dc(0);
							bytesTransferred = 0;
							WindowSize = 4;
							state = 4;
						}
					}

					if (state == 4)
					{
						// Send file
						if (!Connection.Tw())
						{
							string message = "Encountered error while waiting for packet: server disconnected.";
							throw new SshException(1001, message);
						}

						try
						{
							CheckPendingError();
						}
						catch (SshException ex)
						{
							throw new SshException(ex.y(), ex.b());
						}

						if (!Connection.Q())
						{
							// Each pass sends at most 1024 bytes, so a 3000-byte file needs three
							// passes through state 4.
							byte[] buffer = new byte[1024];
							int count = 0;
							count = await current.Output.e(buffer, 0, buffer.Length);

							// A read failure ends this entry through the outer catch, so only a
							// successful read reaches here.
							if (count >= 0)
							{
								await WriteRangeAsync(buffer, 0, count);
								((CommandSource)Connection).dc(0);
								bytesTransferred += count;
								// Whenever the running total is a multiple of 262144 (256 chunks
								// of 1024), CloseAsync is awaited, and with Active set and Counter
								// 2 it calls UploadAsync again.
								if (bytesTransferred % 262144 == 0)
								{
									await CloseAsync();
								}

								byte[] data = StringUtil.S(buffer, 0, count);
								// 512 of 2048 bytes gives 25, and a zero fileSize gives -1.
								int percent = fileSize != 0 ? (int)(((double)bytesTransferred / (double)fileSize) * 100) : -1;
								Connection.w(ChannelId, 0, current.CommandText, current.FilePath, current.Label, bytesTransferred, percent, data);

								// After the last chunk the null byte ends the file's data and one
								// reply line is read before the entry is retired.
								if (bytesTransferred >= fileSize)
								{
									Connection.x(ChannelId, 0, current.CommandText, current.FilePath, current.Label);
									await WriteBufferAsync(NullAck);
									await ReadLineAsync(false);
									WindowSize = 5;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (ex is SshException)
						Failure = (SshException)ex;
					else
						Failure = new SshException(ex);

					Connection.a(ChannelId, Failure.y(), Failure.b());
					WindowSize = 5;
				}

				if (WindowSize == 5)
				{
					// Streams from QueueFile, and a caller stream when Tm held, get pv called;
					// IOExceptions are ignored.
					if (current.IsFailed)
					{
						try
						{
							current.Output.pv();
						}
						catch (System.IO.IOException)
						{
						}
					}

					uploadQueue.RemoveAt(0);
					// After the last entry, EOF is sent and packets are pumped until the close is
					// sent, letting the final report run.
					if (uploadQueue.Count == 0)
					{
						await SendEofAsync();
						while (!IsCloseSent())
						{
							await ((CommandSource)Connection).a();
						}
					}

					WindowSize = 0;
				}
			}
			while (!Active);

			bool wasActive = Active;
			SshException failure = Failure;

			// Same ending as DownloadAsync, also clearing uploadQueue so the next upload builds a
			// new one; the outcome goes to Connection.q.
			if (IsCloseSent())
			{
				Counter = 0;
				uploadQueue = null;

				/* Report final error if necessary */
				if (wasActive)
				{
					int code = failure != null ? failure.y() : 0;
					string text = failure != null ? failure.b() : "";

					Connection.q(ChannelId, code, text, localPath, remoteFileName, remotePath);
				}

				Reset();
			}

			if (!wasActive && failure != null)
				throw failure;

			return ChannelId;
		}

		/// <summary>
		/// Helper function for uploading. Queues the matching files of a local directory.
		/// </summary>
		/// <param name="pattern">
		/// File name pattern
		/// </param>
		/// <param name="localDirectory">
		/// The local directory to list.
		/// </param>
		/// <param name="remoteDirectory">
		/// The remote directory the files go to.
		/// </param>
		private void QueueDirectory(string pattern, string localDirectory, string remoteDirectory)
		{
			// An empty directory is listed as ".".
			if (localDirectory.Equals(""))
				localDirectory = ".";

			ErrorNotifier directory = null;

			try
			{
				// If X throws an IOException, 303 is reported and nothing is queued.
				directory = new ErrorNotifier(localDirectory).X();
			}
			catch (System.IO.IOException ex)
			{
				string message = "Cannot open LocalFile: " + SshException.P(ex);
				Connection.a(ChannelId, 303, message);
				return;
			}

			// Only a successful listing reaches this point.
			string[] names = directory.FL();
			// A null name list from FL queues nothing.
			if (names == null)
			{
				return;
			}

			for (int index = 0; index < names.Length; index++)
			{
				string name = names[index];
				string localFile = AppendSeparator(localDirectory, PathSeparator) + name;
				string remoteFile = AppendSeparator(remoteDirectory, '/') + name;
				try
				{
					ErrorNotifier file = new ErrorNotifier(localFile);
					// Subdirectories are queued only when recursive is set, as an enter entry,
					// their contents and a leave entry; "sub" holding "a.txt" gives enter sub,
					// sub/a.txt, leave sub, which goes out as D, C, E. Without recursive they are
					// skipped.
					if (file.Fj())
					{
						if (recursive)
						{
							CommandOptions entry = new CommandOptions();
							entry.CommandText = localFile;
							entry.FilePath = remoteFile;
							entry.ErrorText = name;
							entry.IsEnabled = true;
							uploadQueue.Add(entry);
							QueueDirectory(pattern, localFile, remoteFile);

							entry = new CommandOptions();
							entry.CommandText = localFile;
							entry.FilePath = remoteFile;
							entry.ErrorText = name;
							entry.IsEnabled = false;
							uploadQueue.Add(entry);
						}
					}
					else if (PathMatcher.Q(name, pattern, PathSeparator != '/'))
					{
						QueueFile(localFile, remoteFile);
					}
				}
				catch (SshException ex)
				{
					// Code 1001 (the server-disconnected code thrown elsewhere here) ends the
					// whole listing; other SshExceptions are reported and the next name is tried.
					if (ex.y() == 1001)
					{
						throw ex;
					}

					Connection.a(ChannelId, ex.y(), ex.b());
				}
			}
		}

		/// <summary>
		/// Helper function for uploading.
		/// </summary>
		/// <param name="localFile">
		/// Local file name.
		/// </param>
		/// <param name="remoteFile">
		/// Remote file name.
		/// </param>
		private void QueueFile(string localFile, string remoteFile)
		{
			// Files failing the h check are reported with 305 and open failures with 303; a queued
			// entry holds the local path, remote name and directory, the size from Q, and IsFailed
			// true so UploadAsync calls pv on the stream when done.
			ErrorNotifier file = new ErrorNotifier(localFile);

			if (!file.h())
			{
				Connection.a(ChannelId, 305, "Could not open file \"" + localFile + "\".");
			}
			else
			{
				AttributeSet stream = null;

				try
				{
					stream = new CryptoStream(localFile);
				}
				catch (System.IO.IOException ex)
				{
					string message = "Cannot open LocalFile: " + SshException.P(ex);
					Connection.a(ChannelId, 303, message);
					return;
				}

				CommandOptions entry = new CommandOptions();
				entry.Output = stream;
				entry.CommandText = localFile;
				entry.FilePath = GetFileName(remoteFile);
				entry.Label = GetDirectoryName(remoteFile);
				entry.ByteCount = file.Q();
				entry.IsFailed = true;

				uploadQueue.Add(entry);
			}
		}

		/// <summary>
		/// Send error
		/// </summary>
		/// <param name="errorMessage">
		/// The error message.
		/// </param>
		private async Task SendErrorAsync(string errorMessage)
		{
			// The reply is byte 1, then the message, then PlatformInfo.G; ReadLineAsync turns the
			// same leading byte from the server into code 1104.
			BufferComparer message = new BufferComparer();
			message.N((byte)1);
			message.f(errorMessage);
			message.L(PlatformInfo.G);
			await WriteBufferAsync(message.V());
		}

		/// <summary>
		/// Get a line terminated with \n from the input stream. Caller should always check the return value.
		/// </summary>
		/// <param name="readOnce">
		/// Whether to read a single packet and return.
		/// </param>
		/// <returns>
		/// The line without its terminator, or an empty string on a plain acknowledgement.
		/// </returns>
		private async Task<string> ReadLineAsync(bool readOnce)
		{
			// Pumps one packet at a time and checks pendingBuffer's first byte: 0 is consumed and
			// returns the empty line, 1 or 2 wait for the PlatformInfo.G terminator and throw 1104
			// or 1103 with the text after that byte, and anything else waits for the terminator
			// and returns the text before it.
			string line = "";
			while (!IsCloseSent() || readOnce)
			{
				// Get next packet and process.
				await ((CommandSource)Connection).a();

				if (pendingBuffer.Q() > 0)
				{
					int index = -1;
					if (pendingBuffer.Va(0) == 0)
					{
						pendingBuffer.V(0, 1);
						break;
					}
					else if (pendingBuffer.Va(0) == 1 || pendingBuffer.Va(0) == 2)
					{
						index = pendingBuffer.X(PlatformInfo.G);
						// index > 0 means the terminator follows at least one byte; until it
						// arrives the loop keeps pumping packets.
						if (index > 0)
						{
							string message = StringUtil.pM(pendingBuffer.N(1, index));
							int code = pendingBuffer.Va(0) == 1 ? 1104 : 1103;

							pendingBuffer.V(0, index + 1);

							throw new SshException(code, message);
						}
					}
					else
					{
						index = pendingBuffer.X(PlatformInfo.G);
						if (index > 0)
						{
							line = StringUtil.pM(pendingBuffer.N(0, index));
							pendingBuffer.V(0, index + 1);

							break;
						}
					}
				}

				// readOnce returns after a single packet whether or not a line was complete, so
				// the result may be empty.
				if (readOnce)
				{
					return line;
				}

				// A lost connection ends the wait with 1001 instead of looping.
				if (Connection != null && !Connection.Tw())
				{
					throw new SshException(1001, "Encountered error while waiting for packet: server disconnected.");
				}
			}

			return line;
		}

		private void CheckPendingError()
		{
			// Non-blocking form of ReadLineAsync's parse, used while uploading: it pumps no
			// packets, drops a pending acknowledgement or complete line, and throws only for an
			// error reply whose terminator has arrived.
			if (pendingBuffer.Q() > 0)
			{
				int index = -1;
				if (pendingBuffer.Va(0) == 0)
				{
					pendingBuffer.V(0, 1);
				}
				else if (pendingBuffer.Va(0) == 1 || pendingBuffer.Va(0) == 2)
				{
					index = pendingBuffer.X(PlatformInfo.G);
					if (index > 0)
					{
						string message = StringUtil.pM(pendingBuffer.N(1, index));
						int code = pendingBuffer.Va(0) == 1 ? 1104 : 1103;

						pendingBuffer.V(0, index + 1);

						throw new SshException(code, message);
					}
				}
				else
				{
					index = pendingBuffer.X(PlatformInfo.G);
					if (index > 0)
					{
						pendingBuffer.V(0, index + 1);
					}
				}
			}
		}

		private void UpdateFileTimes(string path, bool read)
		{
			// With read true, both times become 0, and when preserveTimestamps is set they take
			// the local file's V value divided by 1000, or the current time when the h check
			// fails; with read false, modifiedTime times 1000 goes to the downloaded file, and a
			// failure is reported as 1105, not thrown.
			if (read)
			{
				modifiedTime = accessTime = 0;
				if (preserveTimestamps)
				{
					if (new ErrorNotifier(path).h())
					{
						ErrorNotifier file = new ErrorNotifier(path);
						modifiedTime = (int)(file.V() / 1000L);
						accessTime = modifiedTime;
					}
					else
					{
						modifiedTime = (int)(new AsnTime().ToUnixMilliseconds() / 1000L);
						accessTime = modifiedTime;
					}
				}
			}
			else
			{
				try
				{
					if (preserveTimestamps)
					{
						long milliseconds = modifiedTime * 1000L;
						new ErrorNotifier(path).L(milliseconds);
					}
				}
				catch (Exception)
				{
					Connection.a(ChannelId, 1105, "Failed to set the file time.(file:" + path + ")");
				}
			}
		}

		/// <summary>
		/// Writes received file data to the local file.
		/// </summary>
		/// <param name="DataObject">
		/// Object that holds the data.
		/// </param>
		public override async Task HandleRequestAsync(PacketBuffer DataObject)
		{
			byte[] bytes = DataObject.ReadBlock();

			if (Counter == 1 && receivingData)
			{
				try
				{
					// Writes at most the bytes still due: with fileSize 1500 and 1024 already
					// written, a 1024-byte packet writes 476, and only those reach the progress
					// report.
					int count = (int)Math.Min(fileSize - bytesTransferred, (long)bytes.Length);
					bytesTransferred += count;
					if (outputFile != null)
					{
						await outputFile.L(bytes, 0, count);
					}

					bytes = StringUtil.S(bytes, 0, count);
					int percent = fileSize != 0 ? (int)(((double)bytesTransferred / (double)fileSize) * 100) : -1;

					Connection.w(ChannelId, 1, currentLocalFile, currentFileName, currentRemotePath, bytesTransferred, percent, bytes);

					// Stop receiving once the whole file is processed.
					if (bytesTransferred >= fileSize)
						receivingData = false;
				}
				catch (System.IO.IOException ex)
				{
					// A write failure is reported, stored as Failure and stops receiving, so state
					// 4 finishes the file and the next pass ends the download.
					string message = "Cannot write LocalFile: " + SshException.P(ex);
					Connection.a(ChannelId, 304, message);
					this.Failure = new SshException(304, message);
					receivingData = false;
				}
			}
			else if (bytes.Length != 0)
			{
				// Unexpected packet: keep the data for the next read.
				pendingBuffer.L(bytes);
			}
		}

		private string FormatTime(int seconds)
		{
			// Seconds are widened to long before multiplying by 1000, so large values don't
			// overflow int.
			return new AsnTime(seconds * 1000L).FormatUtc("MM/dd/yyyy HH:mm:ss");
		}

		private static string JoinPath(string path, ItemList parts, char separator)
		{
			// "C:\\dl" with parts "a" and "b" and '\\' gives "C:\\dl\\a\\b\\"; each part is
			// followed by the separator, so a file name can be appended directly.
			path = AppendSeparator(path, separator);
			for (int index = 0; index < parts.Count; index++)
			{
				path = path + (string)parts[index] + separator.ToString();
			}
			return path;
		}

		private static string AppendSeparator(string path, char separator)
		{
			if (StringUtil.yi(path))
				return "";

			char last = path[path.Length - 1];
			// A trailing '/' or local separator is kept, so "/home/u/" stays unchanged while
			// "/home/u" with '/' becomes "/home/u/".
			if (last == PathSeparator || last == '/')
				return path;

			return path + separator.ToString();
		}

		private static string QuoteIfNeeded(string path)
		{
			if (StringUtil.yi(path))
				return path;
			// Already-quoted paths, and paths with no space or backslash, are returned unchanged;
			// "my dir/a.txt" gets wrapped in quotes.
			if (path[0] == '"' && path[path.Length - 1] == '"')
				return path;
			if (path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0)
				return path;
			return "\"" + path + "\"";
		}

		private static bool IsPlainName(string name)
		{
			if (string.IsNullOrEmpty(name) || name == "." || name == "..")
				return false;
			return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(PathSeparator) < 0;
		}

		private static bool HasWildcard(string path)
		{
			for (int index = 0; index < path.Length; index++)
			{
				char current = path[index];
				// '?', '*' and '<' count as wildcards, so "*.txt" is true and "a.txt" false.
				if (current == '?' || current == '*' || current == '<')
					return true;
			}
			return false;
		}

		private static int LastSeparatorIndex(string path)
		{
			int backslash = path.LastIndexOf('\\');
			int slash = path.LastIndexOf('/');
			// Takes whichever separator comes later: for "a/b\\c" slash is 1 and backslash 3,
			// giving 3; the result is -1 when there is none.
			if (backslash > slash)
				slash = backslash;
			return slash;
		}

		private static string GetDirectoryName(string path)
		{
			int index = LastSeparatorIndex(path);
			// A separator at index 0, or one right after a drive colon, is kept in the result (the
			// colon case passes index + 1); no separator gives the empty string.
			if (index == 0)
				return StringUtil.P(path, 0, 1);
			else if (index == -1)
				return "";
			else if (index > 1 && path[index - 1] == ':')
				return StringUtil.P(path, 0, index + 1);
			else
				return StringUtil.P(path, 0, index);
		}

		private static string GetFileName(string path)
		{
			int index = LastSeparatorIndex(path);
			// Without a separator, the whole path is the name.
			if (index == -1)
			{
				return path;
			}
			else
			{
				return StringUtil.Au(path, index + 1);
			}
		}
	}
}
