/*
 * Runs one SCP transfer over an exec channel, with the remote scp started as "scp -f" for
 * downloads or "scp -t" for uploads. Callers set options through the setters, call
 * BuildCommandLine, and ReportCommand then starts the command. Download and Upload are step
 * machines kept in the inherited Step field. In synchronous mode each loops until the channel
 * closes; in async mode each ProcessQueue call runs one pass. ReceiveData sends incoming bytes
 * either into the current output stream or into responseBuffer, which ReadResponseLine and
 * CheckResponse consume; SyncRoot guards the buffer and stream that these paths share.
 */
namespace SftpClient {
	using System;

	internal sealed class ScpCommand : ChannelCore {

		private bool overwrite = false;
		private bool recursive = false;
		private bool continueOnError = true;
		private bool preserveTime = false;
		/// <summary>
		/// Set when Step 3 opened the output file itself, so Step 5 closes it; a caller-supplied
		/// sourceFile is only flushed.
		/// </summary>
		private bool createdOutput = false;
		/// <summary>
		/// True while Download waits in Step 4 for file bytes; ReceiveData clears it once fileSize
		/// bytes have arrived or a write fails.
		/// </summary>
		private bool receivingFile = false;
		/// <summary>
		/// Upload waits windowSize/20 session deadlines after each file header, so the default 20
		/// gives one wait and 100 gives five.
		/// </summary>
		private int windowSize = 20;
		private int modifiedTime = 0;
		private int accessTime = 0;
		/// <summary>
		/// Size from the current C header (download) or queue item (upload); -1 between files.
		/// ReceiveData never writes past it.
		/// </summary>
		private long fileSize = -1;
		private long bytesTransferred = 0;
		private string commandText = "";
		private string remoteDirectory = "";
		private string remoteFileName = "";
		private string localPath = "";
		private string filePermissions = "0600";
		private string directoryPermissions = "0700";
		private string currentLocalPath = "";
		private string currentFileName = "";
		private string currentRemotePath = "";
		/// <summary>
		/// Header line read in Download's Step 1 and parsed in Step 2; emptied in Step 0.
		/// </summary>
		private string responseLine = "";
		/// <summary>
		/// When set, downloaded data goes to this stream instead of a local file.
		/// </summary>
		private TransferStream sourceFile = null;
		private TransferStream inputStream = null;
		/// <summary>
		/// Stream that ReceiveData writes to during a download, guarded by SyncRoot and cleared in
		/// Step 5.
		/// </summary>
		private TransferStream outputStream = null;
		/// <summary>
		/// Server bytes that are not file content: acks, error replies and header lines.
		/// </summary>
		private BufferUtil responseBuffer = new BufferUtil();
		/// <summary>
		/// Names of the D entries open during a recursive download. Each E removes the last one,
		/// and BuildPath joins them under the local and remote base paths.
		/// </summary>
		private CertificateList directoryStack = new CertificateList();
		/// <summary>
		/// Null until the first Upload call builds it. Holds TransferItem entries in send order and
		/// is reset to null once the channel close is sent.
		/// </summary>
		private CertificateList uploadQueue = null;
		/// <summary>
		/// A single zero byte, sent as a positive reply and recognised as one by ReadResponseLine
		/// and CheckResponse.
		/// </summary>
		private static byte[] Ack = new byte[1];
		/// <summary>
		/// Separator for local paths; remote paths are always built with '/'.
		/// </summary>
		private static char Separator = LocalFileInfo.GetSeparator();

		public ScpCommand(string name) : base (name) {}

		public void SetOverwrite(bool value) {overwrite = value;}
		public void SetRecursive(bool value) {recursive = value;}
		public void SetContinueOnError(bool value) {continueOnError = value;}
		public void SetPreserveTime(bool value) {preserveTime = value;}
		public void SetWindowSize(int value) {windowSize = value;}
		public void SetRemoteDirectory(string value) {remoteDirectory = value;}
		public void SetRemoteFileName(string value) {remoteFileName = value;}
		public void SetLocalPath(string value) {localPath = value;}
		public void SetFilePermissions(string value) {filePermissions = value;}
		public void SetDirectoryPermissions(string value) {directoryPermissions = value;}
		public void SetSourceFile(TransferStream value) {sourceFile = value;}
		public void SetInputStream(TransferStream value) {inputStream = value;}

		public bool Overwrite() {
			return overwrite;
		}
		public bool Recursive() {
			return recursive;
		}
		public bool ContinueOnError() {
			return continueOnError;
		}
		public bool PreserveTime() {
			return preserveTime;
		}
		public int WindowSize() {
			return windowSize;
		}
		public string CommandText() {
			return commandText;
		}
		public string ModifiedTimeText() {
			return this.FormatTime(modifiedTime);
		}
		public string AccessTimeText() {
			return this.FormatTime(accessTime);
		}
		public string RemoteDirectory() {
			return remoteDirectory;
		}
		public string RemoteFileName() {
			return remoteFileName;
		}
		public string LocalPath() {
			return localPath;
		}
		public string FilePermissions() {
			return filePermissions;
		}
		public string DirectoryPermissions() {
			return directoryPermissions;
		}
		public TransferStream SourceFile() {
			return sourceFile;
		}
		public TransferStream InputStream() {
			return inputStream;
		}

		/// <summary>
		/// Example: remoteDirectory "/home/u", remoteFileName "f.txt", download with preserveTime
		/// gives "scp -fp /home/u/f.txt"; adding recursive gives "-fpr ".
		/// </summary>
		public void BuildCommandLine(bool download) {

			string path = EnsureTrailingSeparator(remoteDirectory, '/')+remoteFileName;
			string options = (download ? "-f" : "-t")+(preserveTime ? "p" : "")+(recursive ? "r " : " ");
			// A wildcard or directory upload without an input stream targets the remote directory,
			// so "/home/u/f.txt" becomes "/home/u/".
			if (!download && inputStream == null && (HasWildcard(localPath) || new LocalFileInfo(localPath).IsDirectory())) {
				path = EnsureTrailingSeparator(GetDirectoryPart(path), '/');
			}
			// QuoteIfNeeded wraps paths that contain a space or backslash in quotes.
			commandText = "scp "+options+QuoteIfNeeded(path);
		}

		public override void Reset() {
			overwrite = false;
			recursive = false;
			continueOnError = true;
			preserveTime = false;
			createdOutput = false;
			receivingFile = false;
			windowSize = 20;
			modifiedTime = 0;
			accessTime = 0;
			fileSize = -1;
			bytesTransferred = 0;
			commandText = "";
			remoteDirectory = "";
			remoteFileName = "";
			localPath = "";
			currentLocalPath = "";
			currentFileName = "";
			currentRemotePath = "";
			responseLine = "";
			filePermissions = "0600";
			directoryPermissions = "0700";
			sourceFile = null;
			inputStream = null;
			outputStream = null;
			responseBuffer = new BufferUtil();
			directoryStack = new CertificateList();
		}

		/// <summary>
		/// Copies settings and streams, but not progress fields such as Step state, fileSize or
		/// directoryStack. The cast throws InvalidCastException when other is not an ScpCommand.
		/// </summary>
		public override void CopyFrom(ChannelCore other) {
			overwrite = ((ScpCommand)other).overwrite;
			recursive = ((ScpCommand)other).recursive;
			continueOnError = ((ScpCommand)other).continueOnError;
			preserveTime = ((ScpCommand)other).preserveTime;
			windowSize = ((ScpCommand)other).windowSize;
			commandText = ((ScpCommand)other).commandText;
			remoteDirectory = ((ScpCommand)other).remoteDirectory;
			remoteFileName = ((ScpCommand)other).remoteFileName;
			localPath = ((ScpCommand)other).localPath;
			directoryPermissions = ((ScpCommand)other).directoryPermissions;
			filePermissions = ((ScpCommand)other).filePermissions;
			sourceFile = ((ScpCommand)other).sourceFile;
			inputStream = ((ScpCommand)other).inputStream;
			outputStream = ((ScpCommand)other).outputStream;
		}

		/// <summary>
		/// Advances the active direction by one pass in async mode. Synchronous calls loop inside
		/// Download or Upload instead.
		/// </summary>
		public override void ProcessQueue() {
			if (Async) {
				if (Direction == 1) Download(); //in download
				else if (Direction == 2) Upload(); //in upload
			}
		}

		/// <summary>
		/// Starts the exec request with commandText, so BuildCommandLine must run first or an empty
		/// command is sent.
		/// </summary>
		public override void ReportCommand(SecureTransferSession session) {
			base.ReportCommand(session);
			Session.OnDebugMessage("SCP command: "+CommandText());
			session.StartChannelService(this,"exec",CommandText());
		}

		/// <summary>
		/// Returns TransferId. State lives in fields between passes, so async callers re-enter here
		/// through ProcessQueue until the channel close is sent.
		/// </summary>
		public string Download() {

			string remotePath = EnsureTrailingSeparator(remoteDirectory, '/')+remoteFileName;
			// Recursion or a wildcard means several files may arrive. This enables per-file error
			// reporting instead of aborting.
			bool multiple = recursive || HasWildcard(remotePath);

			// init
			if (Direction == 0) {
				// Direction 0 means no transfer is active. The first call clears the directory
				// stack, marks the download, and sends a zero byte to tell the remote source to
				// begin.
				directoryStack.Clear();
				Direction = 1;
				LastError = null;
				if (Async) TransferId = Session.NextOperationId();
				DeliverAll(Ack);
			}

			// A continue inside this loop jumps to the while test, so in async mode it ends the
			// current pass.
			do {
				// Stops once the session is gone or CLOSE is sent; the IsScpCloseRequested
				// check also ends this pass early.
				if (!((Session == null || Session.IsConnected()) && !IsCloseSent()) || Session.IsScpCloseRequested()) break;

				// stop direction
				if (LastError != null) {
					// After an error, the channel is finished with EOF and the loop waits until
					// close is sent, so the tail below can report completion.
					SendEof();
					while(!IsCloseSent())((RecordingSession)Session).WaitUntilDeadline();
					break;
				}

				try {
					//receive answter from sever
					if (Step == 1) {

						// wait for answer
						try {
							responseLine = ReadResponseLine(false);
						} catch (EngineException e) {
							// Code 1104 comes from ReadResponseLine for a reply starting with byte
							// 1. In a multi-file download with continueOnError it is only
							// reported; responseLine stays empty, so the pass stays in Step 1.
							if (continueOnError && multiple && e.GetCode() == 1104) {
								if (Session != null) Session.OnError(TransferId, e.GetCode(), e.GetMessage());
							} else {
								throw new EngineException(e.GetCode(), e.GetMessage());
							}
						}
						// An empty line means a zero-byte ack or nothing read yet, so Download
						// keeps waiting in Step 1.
						if (StringHelper.IsNullOrEmpty(responseLine)) continue;
						// Once close is sent, one more non-blocking read drains what is left in
						// the buffer.
						if (IsCloseSent()) {
							try {
								ReadResponseLine(true);
							} catch (EngineException e) {
								if (continueOnError && multiple && e.GetCode() == 1104) {
									Session.OnError(TransferId, e.GetCode(), e.GetMessage());
								} else {
									throw new EngineException(e.GetCode(), e.GetMessage());
								}
							}
							continue;
						}

						Step = 2;
					}

					if (Step == 2) {
						// Time header. For "T100 0 200 0", 100 fills modifiedTime, the 0 leaves
						// accessTime at 0, 200 then fills it, and the last token stops the loop.
						if (responseLine.StartsWith("T", System.StringComparison.Ordinal)) {
							Tokenizer2 tokens = new Tokenizer2(StringHelper.SubstringFrom(responseLine, 1), " ", false);
							modifiedTime = 0;
							accessTime = 0;
							while (tokens.HasMoreTokens()) {
								string token = tokens.NextToken();
								if (token.Trim().Length == 0) continue;
								try {
									if (modifiedTime == 0) {
										modifiedTime = int.Parse(token);
									} else if (accessTime == 0) {
										accessTime = int.Parse(token);
									} else {
										break;
									}
								} catch (System.Exception) {
								}
							}

							// go on to next process
							DeliverAll(Ack);
							Step = 0;

						} else if (responseLine.StartsWith("E", System.StringComparison.Ordinal)) {

							// An E ends the current directory. The end event reports paths that
							// still include it, and only then is it removed from the stack.
							currentRemotePath = BuildPath(GetDirectoryPart(remotePath), directoryStack, '/');
							currentLocalPath = BuildPath(localPath, directoryStack, Separator);

							Session.ForwardEndTransfer(TransferId, 1, currentLocalPath, "", currentRemotePath);

							directoryStack.RemoveAt(directoryStack.Count-1);

							// go on to next process
							DeliverAll(Ack);
							Step = 0;

						} else {
							// Splits the header at its first two spaces into mode, size and name;
							// for example, "C0644 12 a.txt" gives size 12 and name "a.txt".
							string line = responseLine.Trim();
							int space = line.IndexOf(' ');
							string mode = StringHelper.SubstringRange(line, 1, space);
							line = StringHelper.SubstringFrom(line, space+1);
							space = line.IndexOf(' ');
							long size = StringHelper.ParseLong(StringHelper.SubstringRange(line, 0, space), 10);
							string name = StringHelper.SubstringFrom(line, space+1);

							// Names are appended to local paths, so D and C entries whose name is
							// empty, ".", "..", or contains any separator are refused as a
							// protocol error.
							if ((responseLine.StartsWith("D", System.StringComparison.Ordinal) || responseLine.StartsWith("C", System.StringComparison.Ordinal)) && !IsPlainName(name)) {
								throw new EngineException(1103, "SCP protocol error. Invalid file name: "+name);
							}

							if (responseLine.StartsWith("D", System.StringComparison.Ordinal)) {

								// The new directory is pushed before paths are built, so both
								// paths end with it; for example, localPath "out" and name "a"
								// give "out/a/" with '/' as Separator.
								directoryStack.Add(name);
								currentRemotePath = BuildPath(GetDirectoryPart(remotePath), directoryStack, '/');
								currentLocalPath = BuildPath(localPath, directoryStack, Separator);

								// The received mode is kept in directoryPermissions, overwriting
								// the configured value.
								directoryPermissions = mode;
								Session.ForwardStartTransfer(TransferId,1,currentLocalPath,"",currentRemotePath,new string[] {mode});

								LocalFileInfo directory = new LocalFileInfo(currentLocalPath);
								directory.CreateDirectories();

								// go on to next process
								DeliverAll(Ack);
								Step = 0;

							} else if (responseLine.StartsWith("C", System.StringComparison.Ordinal)) {

								currentRemotePath = BuildPath(GetDirectoryPart(remotePath), directoryStack, '/');
								currentFileName = name;

								// A single-file download into a path that is not a directory uses
								// localPath as the file name. Otherwise the name is appended, so
								// "out" with stack ["a"] and name "f" gives "out/a/f".
								bool isDirectory = false;
								if (!multiple) {
									currentLocalPath = localPath;
									isDirectory = new LocalFileInfo(currentLocalPath).IsDirectory();
								}
								if (multiple || isDirectory) {
									currentLocalPath = BuildPath(localPath, directoryStack, Separator)+currentFileName;
								}

								Session.ForwardStartTransfer(TransferId,1,currentLocalPath,currentFileName,currentRemotePath,new string[] {mode});

								fileSize = size;
								filePermissions = mode;

								// If a close is requested, the pass ends while still in Step 2.
								if (Session.IsScpCloseRequested()) continue;
								Step = 3;

							} else {
								throw new EngineException(1103, "SCP protocol error. "+StringHelper.SubstringFrom(responseLine, 1));
							}
						}
					}

					//open file
					if (Step == 3) {
						// A caller-supplied sourceFile takes priority, and no local file is
						// checked or created.
						outputStream = sourceFile;
						if (outputStream == null) {
							LocalFileInfo target = new LocalFileInfo(currentLocalPath);
							if (!overwrite && target.Exists()) {
								string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
								// In a multi-file download the existing file is reported and the
								// server gets an error reply so it skips the file. In single mode
								// the throw reaches the catch below, and SendError is not reached.
								if (multiple) Session.OnError(TransferId, 1102, message); else throw new EngineException(1102, message);
								this.SendError(message);
								Step = 0;
							} else {
								try {
									outputStream = new CertFile(currentLocalPath, !overwrite);
									createdOutput = true;
								} catch (System.IO.IOException ex) {
									string message = "Cannot create file: "+EngineException.Describe(ex);
									if (multiple) Session.OnError(TransferId, 306, message); else throw new EngineException(306, message);
									this.SendError(message);
									Step = 0;
								}
							}
						}

						// Step is still 3 only if opening succeeded. receivingFile is set before
						// the ack so that bytes sent in reply are routed to the file.
						if (Step == 3) {
							receivingFile = true;
							DeliverAll(Ack);
							Step = 4;
						}
					}

					//wait for receive
					if (Step == 4) {
						((RecordingSession)Session).WaitUntilDeadline();
						if (!Session.IsConnected()) {
							throw new EngineException(1001, "Encountered error while waiting for packet: server disconnected.");
						}
						// Stays in Step 4 until ReceiveData has counted fileSize bytes, unless a
						// write error set LastError.
						if (receivingFile && LastError == null) continue;

						DeliverAll(Ack);
						Session.ForwardEndTransfer(TransferId,1,currentLocalPath,currentFileName,currentRemotePath);
						Step = 5;
					}

					// initialize process
					if (Step == 0) {
						// Clears per-file state, then reads the next header on the next pass. The
						// first pass of a new download also arrives here, because Step starts at
						// none of 1 to 5.
						createdOutput = false;
						receivingFile = false;
						fileSize = -1;
						bytesTransferred = 0;
						currentLocalPath = "";
						currentFileName = "";
						currentRemotePath = "";
						responseLine = "";
						Step = 1;
					}
				} catch (System.Exception e) {
					// Any failure becomes LastError and goes to cleanup; the next pass then sends
					// EOF.
					if (e is EngineException) LastError = (EngineException)e; else LastError = new EngineException(e);

					Session.OnError(TransferId, LastError.GetCode(), LastError.GetMessage());
					Step = 5;
				}

				if (Step == 5) {
					// Flush and close happen under SyncRoot, so ReceiveData cannot write to a
					// stream being released.
					lock(SyncRoot) {
						if (outputStream != null) {
							try {
								outputStream.Flush();
							} catch (System.IO.IOException) {
							}
							if (createdOutput) {
								try {
									outputStream.Close();
								} catch (System.IO.IOException) {
								}
							}
							outputStream = null;
						}
					}
					// With preserveTime, applies the modification time from the last T header to
					// the finished local file.
					UpdateFileTimes(currentLocalPath, false);

					Step = 0;
				}

			} while (!Async);

			bool wasAsync = Async;
			EngineException error = LastError;
			if (IsCloseSent()) {
				// A caller's sourceFile is closed only when the session asks for streams to be
				// closed after transfer.
				if (sourceFile != null && Session != null && Session.GetCloseStreamAfterTransfer()) {
					try {
						sourceFile.Close();
					} catch (System.IO.IOException) {
					}
				}
				Direction = 0;
				if (wasAsync) {
					int errorCode = (error != null ? error.GetCode() : 0);
					string errorText = (error != null ? error.GetMessage() : "");
					Session.OnDownloadComplete(TransferId, errorCode, errorText, localPath, remoteFileName, remoteDirectory);
				}

				base.HasIncomingData();
			}
			// Synchronous callers get the stored error as an exception; async callers get it
			// through OnDownloadComplete.
			if (!wasAsync && error != null) throw error;
			return TransferId;
		}

		/// <summary>
		/// Returns TransferId. The first call builds uploadQueue, and each item then moves from
		/// Step 0 through 1 and 4 to 5, where it is removed.
		/// </summary>
		public string Upload() {

			// init
			if (uploadQueue == null) {
				string remotePath = EnsureTrailingSeparator(remoteDirectory, '/')+remoteFileName;
				bool multiple = false;
				Direction = 2;
				LastError = null;
				if (Async) TransferId = Session.NextOperationId();
				uploadQueue = new CertificateList();
				if (inputStream != null) {
					TransferItem item = new TransferItem();
					item.Stream = inputStream;
					try {
						item.Size = inputStream.GetLength();
					} catch (System.IO.IOException) {
					}
					// With no local file, UpdateFileTimes finds no file at "", so a preserved time
					// is the current time.
					UpdateFileTimes("", true);
					item.LocalPath = "";
					item.RemoteFile = GetFileNamePart(remotePath);
					item.RemoteDirectory = GetDirectoryPart(remotePath);
					// A caller stream is closed after sending only if the session reports GetCloseStreamAfterTransfer.
					item.CloseWhenDone = Session.GetCloseStreamAfterTransfer();
					uploadQueue.Add(item);
				} else {
					string directory = "";
					string pattern = "*";
					if (HasWildcard(localPath)) {
						multiple = true;
						directory = GetDirectoryPart(localPath);
						pattern = GetFileNamePart(localPath);
					} else {
						LocalFileInfo local = new LocalFileInfo(localPath);
						if (local.IsDirectory()) {
							multiple = true;
							directory = localPath;
						}
					}
					if (multiple) {
						// Several files go into the remote directory, each under its own local
						// name.
						remotePath = GetDirectoryPart(remotePath);
						QueueDirectory(pattern, directory, remotePath);
					} else {
						QueueFile(localPath, remotePath);
					}
				}
			}

			do {
				if (uploadQueue.Count == 0 || Session.IsScpCloseRequested()) break;

				TransferItem item = (TransferItem)uploadQueue[0];
				try {
					// Once LastError is set, each remaining item fails here, is reported, and is
					// removed in Step 5 until the queue is empty.
					if (LastError != null) throw LastError;

					// process send file
					if (Step == 0) {
						fileSize = item.Size;
						bytesTransferred = 0;
						Step = 1;
						// Ends the async pass after setup; synchronous mode goes straight on to
						// Step 1.
						continue;
					}

					//start sending
					if (Step == 1) {
						// Directory items come in start/end pairs from QueueDirectory: start sends
						// a D header with size 0, end sends E.
						if (item.DirectoryName.Length > 0) {     // directory
							string header = "";
							if (item.IsStart) {   // start
								string[] mode = new string[] {directoryPermissions};
								Session.ForwardStartTransfer(TransferId,0,item.LocalPath,"",item.RemoteFile,mode);
								header = "D"+mode[0]+" 0 "+item.DirectoryName+OsVersionInfo.LineFeed;
								DeliverAll(StringHelper.ToBytes(header));
							} else {      //end
								header = "E"+OsVersionInfo.LineFeed;
								DeliverAll(StringHelper.ToBytes(header));
								Session.ForwardEndTransfer(TransferId,0,item.LocalPath,"",item.RemoteFile);
							}
							Step = 5;
						} else {
							UpdateFileTimes(item.LocalPath, true);

							string[] mode = new string[] {filePermissions};
							Session.ForwardStartTransfer(TransferId,0,item.LocalPath,item.RemoteFile,item.RemoteDirectory,mode);

							if (preserveTime) {
								// The T header carries whole seconds with zero fractional fields;
								// for example, modifiedTime 100 gives "T100 0 100 0\n".
								string times = "T"+modifiedTime.ToString()+" 0 "+accessTime.ToString()+" 0\n";
								DeliverAll(StringHelper.ToBytes(times));
								// An empty reply means the server answered with a zero byte. Any
								// text here is treated as a protocol error.
								string reply = ReadResponseLine(false);
								if (!StringHelper.IsNullOrEmpty(reply)) {
									throw new EngineException(1103, "SCP protocol error. "+reply+".");
								}
							}

							// Example C header: mode "0600", size 12, name "a.txt" gives "C0600 12
							// a.txt" followed by the line feed.
							string header = "C"+mode[0]+" "+item.Size.ToString()+" "+item.RemoteFile+OsVersionInfo.LineFeed;
							DeliverAll(StringHelper.ToBytes(header));

							string answer = ReadResponseLine(false);
							if (!StringHelper.IsNullOrEmpty(answer)) {
								throw new EngineException(1103, "SCP protocol error. "+answer+".");
							}
							for (int wait = 0; wait < (windowSize/20); wait++)((RecordingSession)Session).WaitUntilDeadline();
							((RecordingSession)Session).RefreshTimers(0);
							bytesTransferred = 0;
							Step = 4;
						}
					}

					if (Step == 4) {
						if (!Session.IsConnected()) {
							string message = "Encountered error while waiting for packet: server disconnected.";
							throw new EngineException(1001, message);
						}

						// check error
						try {
							// Checks for a server error without blocking, using only bytes already
							// buffered.
							CheckResponse();
						} catch (EngineException e) {
							throw new EngineException(e.GetCode(), e.GetMessage());
						}
						if (Session.IsScpCloseRequested()) continue;

						//send
						byte[] data = new byte[1024];
						int count = 0;
						try {
							// Reads up to 1024 bytes per pass and wraps any read failure as an
							// EngineException.
							count = item.Stream.Read(data, 0, data.Length);
						} catch (System.Exception ex) {
							throw new EngineException(ex);
						}
						// A read failure ends this item with an error. A negative
						// count skips this pass.
						if (count < 0) {
							continue;
						}

						Deliver(data, 0, count);
						((RecordingSession)Session).RefreshTimers(0);
						bytesTransferred += count;
						// When bytesTransferred reaches a multiple of 262144, for example after
						// 256 full reads, ProcessQueue runs. In async upload mode that re-enters
						// Upload inside this pass.
						if ((bytesTransferred % 262144) == 0) this.ProcessQueue();

						byte[] chunk = StringHelper.CopyRange(data, 0, count);
						// Example: 512 of 2048 bytes gives 25; a zero-byte file reports -1.
						int percent = (fileSize != 0 ? (int)((double)bytesTransferred/fileSize*100.0) : -1);
						Session.OnTransfer(TransferId,0,item.LocalPath,item.RemoteFile,item.RemoteDirectory,bytesTransferred,percent,chunk);
						// Keeps sending until the announced size is reached.
						if (bytesTransferred < fileSize) continue;

						Session.ForwardEndTransfer(TransferId,0,item.LocalPath,item.RemoteFile,item.RemoteDirectory);
						// A zero byte ends the file data, and the server's status reply is then
						// read.
						DeliverAll(Ack);
						ReadResponseLine(false);

						Step = 5;
					}

				} catch (System.Exception e) {
					if (e is EngineException) LastError = (EngineException)e; else LastError = new EngineException(e);

					Session.OnError(TransferId, LastError.GetCode(), LastError.GetMessage());
					Step = 5;
				}

				if (Step == 5) {
					// Only queued local files, and caller streams whose session asked for it, are
					// closed here.
					if (item.CloseWhenDone) {
						try {
							item.Stream.Close();
						} catch (System.IO.IOException) {
						}
					}
					uploadQueue.RemoveAt(0);
					if (uploadQueue.Count == 0) {
						// After the last item, EOF is sent and the loop waits for the close, which
						// lets the tail below report completion.
						SendEof();

						while(!IsCloseSent())((RecordingSession)Session).WaitUntilDeadline();
					}

					Step = 0;
				}

			} while (!Async);

			bool wasAsync = Async;
			EngineException error = LastError;
			if (IsCloseSent()) {
				Direction = 0;
				uploadQueue = null;
				if (wasAsync) {
					int errorCode = (error != null ? error.GetCode() : 0);
					string errorText = (error != null ? error.GetMessage() : "");
					Session.OnUploadComplete(TransferId, errorCode, errorText, localPath, remoteFileName, remoteDirectory);
				}

				base.HasIncomingData();
			}

			if (!wasAsync && error != null) throw error;

			return TransferId;
		}

		/// <summary>
		/// Appends queue items for one folder, reporting and skipping entries that fail. An empty
		/// directory means ".".
		/// </summary>
		private void QueueDirectory(string pattern, string directory, string remoteBase) {
			if (directory.Equals("")) directory = ".";

			LocalFileInfo folder = null;
			try {
				folder = new LocalFileInfo(directory).GetCanonicalFile();
			} catch (System.IO.IOException ex) {
				string message = "Cannot open LocalFile: "+EngineException.Describe(ex);
				Session.OnError(TransferId, 303, message);
				return;
			}
			string[] names = folder.List();
			if (names == null) return;
			for (int index = 0; index < names.Length; index++) {
				string name = names[index];
				string localFile = EnsureTrailingSeparator(directory, Separator) + name;
				string remoteFile = EnsureTrailingSeparator(remoteBase, '/') + name;
				try {
					LocalFileInfo entry = new LocalFileInfo(localFile);
					// Subdirectories are followed only when recursive and are not matched against
					// the pattern. The start item, the children and the end item keep D and E
					// headers nested.
					if (entry.IsDirectory()) {
						if (recursive) {
							TransferItem item = new TransferItem();
							item.LocalPath = localFile;
							item.RemoteFile = remoteFile;
							item.DirectoryName = name;
							item.IsStart = true;
							uploadQueue.Add(item);

							// nest
							this.QueueDirectory(pattern, localFile, remoteFile);

							item = new TransferItem();
							item.LocalPath = localFile;
							item.RemoteFile = remoteFile;
							item.DirectoryName = name;
							item.IsStart = false;
							uploadQueue.Add(item);
						}
					} else if (WildcardMatcher.MatchIgnoreCase(name, pattern, !('/' == Separator))) {
						QueueFile(localFile, remoteFile);
					}
				} catch (EngineException e) {
					// Code 1001 ends queue building. Other codes are reported, and the loop moves
					// on to the next entry.
					if (e.GetCode() == 1001) {
						throw e;  //global network IO errors
					}
					Session.OnError(TransferId, e.GetCode(), e.GetMessage());
				}
			}
		}

		private void QueueFile(string path, string remotePath) {
			LocalFileInfo file = new LocalFileInfo(path);
			// A missing file is reported with code 305 and not queued, so Upload continues with
			// the rest.
			if (!file.Exists()) {
				Session.OnError(TransferId, 305, "Could not open file \""+path+"\".");
				return;
			}
			TransferStream stream = null;
			try {
				stream = new LocalFileReader(path);
			} catch (System.IO.IOException ex) {
				string message = "Cannot open LocalFile: "+EngineException.Describe(ex);
				Session.OnError(TransferId, 303, message);
				return;
			}
			TransferItem item = new TransferItem();
			item.Stream = stream;
			item.LocalPath = path;
			item.RemoteFile = GetFileNamePart(remotePath);
			item.RemoteDirectory = GetDirectoryPart(remotePath);
			item.Size = (long)file.Length();
			// The reader opened here belongs to the item, so Step 5 closes it.
			item.CloseWhenDone = true;
			uploadQueue.Add(item);
		}

		/// <summary>
		/// Sends byte 1, the message and a line feed, the reply shape that ReadResponseLine reads
		/// as code 1104.
		/// </summary>
		private void SendError(string message) {
			BufferUtil buffer = new BufferUtil();
			buffer.AppendByte((byte)1);
			buffer.AppendString(message);
			buffer.Append(OsVersionInfo.LineFeedByte);
			DeliverAll(buffer.ToArray());
		}

		/// <summary>
		/// Blocks until one reply is complete, or runs a single pass when once is true. A zero byte
		/// returns "", a line starting with byte 1 or 2 throws 1104 or 1103, and any other complete
		/// line is returned without its line feed. For example, a buffer holding "C0644 12 a" and a
		/// line feed returns "C0644 12 a".
		/// </summary>
		private string ReadResponseLine(bool once) {
			string line = "";
			while (!IsCloseSent() | once) {
				lock (SyncRoot) {
					((RecordingSession)Session).WaitUntilDeadline();
					if (responseBuffer.Length() > 0) {
						int end = -1;
						if (responseBuffer.ByteAt(0) == 0) {
							responseBuffer.Remove(0, 1);
							break;
						} else if (responseBuffer.ByteAt(0) == 1 || responseBuffer.ByteAt(0) == 2) {
							end = responseBuffer.IndexOf(OsVersionInfo.LineFeedByte);
							// An error line without its line feed yet stays buffered until more
							// data arrives.
							if (end > 0) {
								string message = StringHelper.FromBytes(responseBuffer.GetRange(1, end));
								int code = (responseBuffer.ByteAt(0) == 1 ? 1104 : 1103);
								responseBuffer.Remove(0, end+1);
								throw new EngineException(code, message);
							}
						} else {
							end = responseBuffer.IndexOf(OsVersionInfo.LineFeedByte);
							if (end > 0) {
								line = StringHelper.FromBytes(responseBuffer.GetRange(0, end));
								responseBuffer.Remove(0, end+1);
								break;
							}
						}
					}
				}
				if (once) return line;
				// Checked after every incomplete pass, so a lost connection ends the wait with
				// code 1001.
				if (Session != null && !Session.IsConnected()) {
					throw new EngineException(1001, "Encountered error while waiting for packet: server disconnected.");
				}
			}
			return line;
		}

		/// <summary>
		/// Non-blocking form of ReadResponseLine for use while sending. It drops one ack or text
		/// line, throws for an error line, and leaves incomplete data buffered.
		/// </summary>
		private void CheckResponse() {
			if (responseBuffer.Length() > 0) {
				int end = -1;
				if (responseBuffer.ByteAt(0) == 0) {
					responseBuffer.Remove(0, 1);
				} else if (responseBuffer.ByteAt(0) == 1 || responseBuffer.ByteAt(0) == 2) {
					end = responseBuffer.IndexOf(OsVersionInfo.LineFeedByte);
					if (end > 0) {
						string message = StringHelper.FromBytes(responseBuffer.GetRange(1, end));
						int code = (responseBuffer.ByteAt(0) == 1 ? 1104 : 1103);
						responseBuffer.Remove(0, end+1);
						throw new EngineException(code, message);
					}
				} else {
					end = responseBuffer.IndexOf(OsVersionInfo.LineFeedByte);
					if (end > 0) {
						responseBuffer.Remove(0, end+1);
					}
				}
			}
		}

		/// <summary>
		/// For upload, fills both time fields from the local file's modification time in seconds,
		/// or from the current time if the file is missing. For download, writes modifiedTime back,
		/// reporting failure as 1105 rather than throwing.
		/// </summary>
		private void UpdateFileTimes(string path, bool reading) {
			if (reading) {  //upload
				modifiedTime = accessTime = 0;
				if (preserveTime) {
					if (new LocalFileInfo(path).Exists()) {
						LocalFileInfo file = new LocalFileInfo(path);
						// LastModified is in milliseconds; for example, 100500 becomes 100
						// seconds.
						modifiedTime = (int)(file.LastModified()/1000);
						accessTime = modifiedTime;
					} else {
						modifiedTime = (int)(new ZonedDateTime().ToUnixMilliseconds()/1000);
						accessTime = modifiedTime;
					}
				}
			} else {  //download
				try {
					if (preserveTime) {
						// Seconds go back to milliseconds; for example, 100 becomes 100000.
						long time = modifiedTime*1000L;
						new LocalFileInfo(path).SetLastModified(time);
					}
				} catch (System.Exception) {
					Session.OnError(TransferId, 1105, "Failed to set the file time.(file:"+path+")");
				}
			}
		}

		/**
		 * Retrieves data from the server, stores it into a buffer.
		 */
		public override void ReceiveData(ByteReader packet) {
			byte[] data = packet.ReadAll();
			if (Direction == 1 && receivingFile) {
				try {
					// Writes are capped at the bytes still expected; for example, with fileSize
					// 1000, 900 already received and a 300-byte packet, 100 bytes are written.
					int count = (int)Math.Min(fileSize-bytesTransferred, data.Length);
					bytesTransferred += count;
					lock (SyncRoot) {
						if (outputStream != null) {
							outputStream.Write(data, 0, count);
						}
					}
					data = StringHelper.CopyRange(data, 0, count);
					int percent = (fileSize != 0 ? (int)((double)bytesTransferred/fileSize*100.0) : -1);
					Session.OnTransfer(TransferId, 1, currentLocalPath, currentFileName, currentRemotePath, bytesTransferred, percent, data);
					// Reaching fileSize lets Step 4 in Download finish the file.
					if (!(bytesTransferred < fileSize)) {
						receivingFile = false;
					}
				} catch (System.IO.IOException ex) {
					string message = "Cannot write LocalFile: "+EngineException.Describe(ex);
					Session.OnError(TransferId, 304, message);
					LastError = new EngineException(304, message);
					// The failure is stored and reception stops, so Step 4 moves on and the next
					// pass sends EOF.
					receivingFile = false;
				}
			} else {
				// Outside file reception, everything is buffered for ReadResponseLine and
				// CheckResponse.
				if (data.Length != 0) responseBuffer.Append(data);
			}
		}

		private string FormatTime(int seconds) {
			// Seconds are scaled to milliseconds, and the time is formatted in UTC.
			ZonedDateTime time = new ZonedDateTime(((long)seconds)*1000);
			return time.FormatUtc("MM/dd/yyyy HH:mm:ss");
		}

		/// <summary>
		/// Joins the base and each stack entry, each followed by separator; for example, "out" with
		/// ["a","b"] and '/' gives "out/a/b/".
		/// </summary>
		private static string BuildPath(string path, CertificateList parts, char separator) {
			path = EnsureTrailingSeparator(path, separator);
			for (int index = 0; index < parts.Count; index++) {
				path = path + (string)parts[index] + separator;
			}
			return path;
		}

		/**
		 * Makes the given path end with a separator, appending the specified
		 * character if needed. An empty path gives an empty string.
		 */
		private static string EnsureTrailingSeparator(string path, char separator) {
			if (StringHelper.IsNullOrEmpty(path)) return "";
			char last = path[path.Length-1];
			// Accepts either the local Separator or '/' as already present, whatever separator was
			// passed in.
			if (last == Separator||last == '/') return path;
			return path+separator;
		}

		/**
		 * Put out a string inside ". Controlling space and \ chars.
		 */
		private static string QuoteIfNeeded(string path) {
			// Already-quoted paths and paths with no space or backslash are returned unchanged;
			// for example, "my dir/f" becomes "\"my dir/f\"".
			if (StringHelper.IsNullOrEmpty(path)) return path;
			if (path[0] == '"' && path[path.Length-1] == '"') return path;
			if (path.IndexOf(' ') < 0 && path.IndexOf('\\') < 0) return path;
			return "\""+path+"\"";
		}

		/**
		 * Test whether a given path include '*','?','<'
		 */
		private static bool HasWildcard(string path) {
			for (int index = 0; index < path.Length; index++) {
				char c = path[index];
				// '<' is counted as a wildcard together with '*' and '?'.
				if (c == '?' || c == '*' || c == '<') return true;
			}
			return false;
		}

		private static bool IsPlainName(string name) {
			// Only a single path component passes, so a received name cannot climb up or open
			// subfolders.
			if (StringHelper.IsNullOrEmpty(name) || name == "." || name == "..") return false;
			return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(Separator) < 0;
		}

		/// <summary>
		/// Either slash counts; for example, "a/b\\c" gives the index of the backslash.
		/// </summary>
		private static int LastSeparatorIndex(string path) {
			int backslash = path.LastIndexOf('\\');
			int slash = path.LastIndexOf('/');
			if (backslash > slash) slash = backslash;
			return slash;
		}

		private static string GetDirectoryPart(string path) {
			// For example, "/f" gives "/", "f" gives "", "C:\\f" keeps the root as "C:\\", and
			// "dir/sub/f" gives "dir/sub".
			int index = LastSeparatorIndex(path);
			if (index == 0) return StringHelper.SubstringRange(path, 0, 1);
			else if (index == -1) return "";
			else if (index > 1 && path[index-1] == ':') return StringHelper.SubstringRange(path, 0, index+1);
			return StringHelper.SubstringRange(path, 0, index);
		}

		private static string GetFileNamePart(string path) {
			// For example, "dir/sub/f" gives "f"; a path with no separator is returned whole.
			int index = LastSeparatorIndex(path);
			if (index == -1) {
				return path;
			}
			return StringHelper.SubstringFrom(path, index+1);
		}

	}

	/// <summary>
	/// Pairs a command text with its owning channel; Index is a public slot set by other code.
	/// </summary>
	internal sealed class CommandEntry : CloneableBase {
		public string Text = "";
		public ChannelCore Owner = null;
		public int Index = 0;
		public CommandEntry(string text, ChannelCore owner) {
			Text = text;
			Owner = owner;
		}
		public string TextOrEmpty() {
			return Text == null ? "" : Text;
		}
		/// <summary>
		/// The clone copies Text and Owner only, so its Index starts at 0.
		/// </summary>
		public override object Clone() {
			CommandEntry entry = new CommandEntry(Text, Owner);
			return entry;
		}
	}
}
