/*
 * Runs SFTP directory work as resumable steps keyed by each SftpConnection's ErrorCode: removing a
 * directory, listing one, reading a link and opening a directory handle, alongside short entry
 * points that build a request with CreateRequest and pass it to DispatchAsync. Each step method
 * sends a request, queues its id on the operation, and, when no reply packet is queued yet, calls
 * a() on the session and returns so a later call resumes at the saved step. Failures are kept in
 * LastException and move the operation to step 11, which logs where needed, sets step 99 and calls
 * RemoveOperation.
 */
#pragma warning disable 109


namespace SftpClient {
internal sealed partial class SftpSession2 : SshChannel {

/// <summary>
/// ErrorCode is the step number here: 0 sends the request, 2 handles the reply, 11 finishes and 99
/// marks the operation as done.
/// </summary>
public async System.Threading.Tasks.Task RemoveDirectoryAsync(SftpConnection operation) {
	try {
		// An error stored by an earlier pass is rethrown so that it goes through the catch below
		// and ends the operation at step 11.
		if (operation.LastException != null) {
			throw operation.LastException;
		}
		int step = operation.ErrorCode;
		if (step == 0) {
			string remotePath = "";
			// A Locale that starts with SeparatorText is sent unchanged; any other Locale is
			// joined with HostName through BuildFullPath.
			if (operation.Locale.StartsWith(SshAlgorithmLists.SeparatorText, System.StringComparison.Ordinal)) {
				remotePath = operation.Locale;
			}
			else {
				remotePath = FileProtocol.BuildFullPath(operation.IsReadOnly, operation.HostName, operation.Locale);
			}
			PacketBuffer packet = FileProtocol.CreateHeader((byte)15);
			packet.WriteEncodedString(remotePath, ((SessionBase)GetSession()).GetCharset());
			// The request id is queued on the operation so that the reply can be matched when this
			// method runs again at step 2.
			int requestId = await ReadHandleAsync(packet);
			operation.AddRequestId(requestId);
			operation.ErrorCode = 2;
			step = 2;
		}
		if (step == 2) {
			// With no reply queued yet, ErrorCode stays 2, so the next call resumes here instead
			// of sending the request again.
			if (operation.GetPacketCount() == 0) {
				await GetSession().a();
				return;
			}
			int handle = operation.PeekRequestId();
			PacketBuffer directoryPacket = operation.PeekPacket();
			// The reply goes to WriteChunkAsync with 101 as the expected type. The id and the
			// packet leave their queues only after that call returns, so if it throws they stay
			// queued.
			await WriteChunkAsync(directoryPacket, 101, 0, handle, "Remove directory");
			operation.RemoveRequestId();
			operation.DequeuePacket();
			operation.ErrorCode = 11;
		}
	}
	catch (System.Exception ex) {
		// Errors that are not SshException are wrapped, so LastException always gives the code
		// from y() and the message from b() used in the logging.
		if (ex is SshException) {
			operation.LastException = (SshException)ex;
		}
		else {
			operation.LastException = new SshException(ex);
		}
		logger.u(operation.Banner, operation.LastException.y(), operation.LastException.b(), operation.Language, operation.UserName);
		operation.ErrorCode = 11;
	}
	// Step 11 is reached both on success and on failure. With no LastException, code 0 and an
	// empty message are logged.
	if (operation.ErrorCode == 11) {
		int code = ((operation.LastException == null) ? 0 : operation.LastException.y());
		string errorMessage = ((operation.LastException == null) ? "" : operation.LastException.b());
		if (!StringUtil.yi(operation.Banner)) {
			logger.Z(operation.Banner, code, errorMessage, operation.Locale, operation.HostName);
		}
		operation.ErrorCode = 99;
		RemoveOperation(operation);
	}
}

/// <summary>
/// When isCached is true, the operation's Banner is returned without dispatching. Otherwise the
/// request is dispatched and an empty string is returned.
/// </summary>
public async System.Threading.Tasks.Task<string> ReadGreetingAsync(bool isCached) {
	SftpConnection operation = CreateRequest(8);
	if (isCached) {
		return operation.Banner;
	}
	await DispatchAsync(operation);
	return "";
}

/// <summary>
/// The listing runs from step 3 (open) and step 4 (handle reply) into a loop of read requests (step
/// 1) and replies (step 2), then closes the handle at steps 7 and 8. A pass can stop at any wait
/// and resume later from ErrorCode.
/// </summary>
public async System.Threading.Tasks.Task ProcessListAsync(SftpConnection operation) {
	try {
		if (operation.LastException != null) {
			throw operation.LastException;
		}
		int step = operation.ErrorCode;
		if (step == 0) {
			operation.ErrorCode = 3;
			step = 3;
		}
		if (step == 3) {
			PacketBuffer openPacket = FileProtocol.CreateHeader((byte)11);
			openPacket.WriteEncodedString(operation.HostName, ((SessionBase)GetSession()).GetCharset());
			int openId = await ReadHandleAsync(openPacket);
			operation.AddRequestId(openId);
			operation.ErrorCode = 4;
			step = 4;
		}
		if (step == 4) {
			if (operation.GetPacketCount() == 0) {
				await GetSession().a();
				return;
			}
			int dirHandle = operation.PeekRequestId();
			PacketBuffer dirPacket = operation.PeekPacket();
			await WriteChunkAsync(dirPacket, 102, 0, dirHandle, "Open remote directory");
			// The directory handle from the open reply is kept in SessionId and used by every read
			// and close request after this point.
			operation.SessionId = dirPacket.ReadBlock();
			operation.RemoveRequestId();
			operation.DequeuePacket();
			string[] pathArray = new string[] { "" };
			logger.T(operation.Banner, 1, "", operation.UserName, operation.HostName, pathArray);
			operation.ErrorCode = 1;
			step = 1;
		}
		// Each pass sends one read request on the handle and handles one reply. The loop ends only
		// on a 101 reply or when no reply is queued yet.
		while (step == 1 || step == 2) {
			if (step == 1) {
				PacketBuffer requestPacket = FileProtocol.CreateHeader((byte)12);
				requestPacket.WriteBlock(operation.SessionId);
				int requestId = await ReadHandleAsync(requestPacket);
				operation.AddRequestId(requestId);
				operation.ErrorCode = 2;
				step = 2;
			}
			if (operation.GetPacketCount() == 0) {
				await GetSession().a();
				return;
			}
			int readHandle = operation.PeekRequestId();
			PacketBuffer readPacket = operation.PeekPacket();
			await WriteChunkAsync(readPacket, 104, 1, readHandle, "Read remote directory");
			operation.RemoveRequestId();
			operation.DequeuePacket();
			// A 104 reply holds a count followed by that many entries, and each entry is read in
			// turn from the same packet.
			if (ReadFirstByte(readPacket) == 104) {
				int entryCount = readPacket.ReadInt32();
				for (int entryIndex = 0; entryIndex < entryCount; entryIndex++) {
					string entryName = readPacket.ReadEncoded(((SessionBase)GetSession()).GetCharset());
					string entryShortName = entryName;
					// When the session's errorCode field is 3 or less, a second string follows the
					// name and becomes the short name. Otherwise the name serves as both.
					if (!(errorCode > 3)) {
						entryShortName = readPacket.ReadEncoded(((SessionBase)GetSession()).GetCharset());
					}
					ArchiveEntry entryAttributes = new ArchiveEntry(readPacket, errorCode);
					// currentFolder holds the attributes only while one entry is being handled and
					// is set back to null at the end of each pass.
					currentFolder = entryAttributes;
					RemoteEntry entry = new RemoteEntry(entryShortName, entryName, entryAttributes.IsDirectory, entryAttributes.IsSymlink, entryAttributes.Size, FileProtocol.FormatTime(entryAttributes.AccessTime, operation.ClientVersion, "MM/dd/yyyy HH:mm:ss"));
					// An empty or null UserName lets every entry through. Otherwise, when
					// StringUtil.yi is false for ServerVersion, the pieces that StringUtil.V
					// returns are tried in order with PathMatcher.Q, stopping at the first match.
					bool patternMatched = operation.UserName == null || operation.UserName.Length == 0;
					if (!patternMatched) {
						if (!StringUtil.yi(operation.ServerVersion)) {
							string[] patterns = StringUtil.V(operation.UserName, operation.ServerVersion, true);
							for (int patternIndex = 0; patternIndex < patterns.Length && !patternMatched; patternIndex++) {
								patternMatched = PathMatcher.Q(entryName, patterns[patternIndex], operation.IsEncrypted);
							}
						}
						else {
							patternMatched = PathMatcher.Q(entryName, operation.UserName, operation.IsEncrypted);
						}
					}
					if (patternMatched) {
						logger.Z(operation.Banner, entry);
					}
					currentFolder = null;
				}
			}
			else if (ReadFirstByte(readPacket) == 101) {
				// A 101 reply ends the read loop and moves the listing on to closing the handle.
				operation.ErrorCode = 7;
				step = 7;
				break;
			}
			// Any reply other than 101 leads to another read request on the same handle.
			operation.ErrorCode = 1;
			step = 1;
		}
		if (step == 7) {
			PacketBuffer closePacket = FileProtocol.CreateHeader((byte)4);
			closePacket.WriteBlock(operation.SessionId);
			int closeId = await ReadHandleAsync(closePacket);
			operation.AddRequestId(closeId);
			operation.ErrorCode = 8;
			step = 8;
		}
		if (step == 8) {
			if (operation.GetPacketCount() == 0) {
				await GetSession().a();
				return;
			}
			int closeHandle = operation.PeekRequestId();
			PacketBuffer closeReply = operation.PeekPacket();
			await WriteChunkAsync(closeReply, 101, 0, closeHandle, "Close file handle");
			operation.RemoveRequestId();
			operation.DequeuePacket();
			operation.ErrorCode = 11;
		}
	}
	catch (System.Exception ex) {
		if (ex is SshException) {
			operation.LastException = (SshException)ex;
		}
		else {
			operation.LastException = new SshException(ex);
		}
		logger.u(operation.Banner, operation.LastException.y(), operation.LastException.b(), operation.Language, operation.UserName);
		operation.ErrorCode = 11;
	}
	if (operation.ErrorCode == 11) {
		int code = ((operation.LastException == null) ? 0 : operation.LastException.y());
		string errorMessage = ((operation.LastException == null) ? "" : operation.LastException.b());
		// logger.x is called on every finish, success or failure. logger.w is called only when
		// StringUtil.yi is false for Banner.
		logger.x(operation.Banner, 1, "", operation.UserName, operation.HostName);
		if (!StringUtil.yi(operation.Banner)) {
			logger.w(operation.Banner, code, errorMessage, operation.HostName);
		}
		operation.ErrorCode = 99;
		RemoveOperation(operation);
	}
}

/// <summary>
/// path is stored in HostName. When isCached is true, the method returns an empty string without
/// dispatching. Otherwise it returns whatever Locale holds after dispatch.
/// </summary>
public async System.Threading.Tasks.Task<string> ResolveRealPathAsync(string path, bool isCached) {
	SftpConnection operation = CreateRequest(21);
	operation.HostName = path;
	if (isCached) {
		return "";
	}
	await DispatchAsync(operation);
	return operation.Locale;
}

/// <summary>
/// Unlike the other step methods, this one does not rethrow a stored LastException when it starts.
/// </summary>
public async System.Threading.Tasks.Task ReadLinkAsync(SftpConnection operation) {
	try {
		int step = operation.ErrorCode;
		if (step == 0) {
			// An errorCode below 3 fails with code 1106's sibling code 1103 before any packet is
			// built.
			if (errorCode < 3) {
				throw new SshException(1103, string.Concat("Not supported for SFTP version ", errorCode.ToString()));
			}
			PacketBuffer linkPacket = FileProtocol.CreateHeader((byte)19);
			linkPacket.WriteEncodedString(operation.HostName, ((SftpVersionInfo)this).S());
			int linkStatus = await ReadHandleAsync(linkPacket);
			operation.AddRequestId(linkStatus);
			operation.ErrorCode = 2;
			step = 2;
		}
		if (step == 2) {
			if (operation.GetPacketCount() == 0) {
				await GetSession().a();
				return;
			}
			int handle = operation.PeekRequestId();
			PacketBuffer readPacket = operation.PeekPacket();
			await WriteChunkAsync(readPacket, 104, 5, handle, "Read link.");
			// A reply carrying 5 at offset 5 is treated as a dangling link and raised as error
			// 1106, with HostName in the message.
			if (readPacket.ReadIntAt(5) == 5) {
				string targetMessage = string.Concat("Cannot resolve symbol link \"", operation.HostName, "\": link target does not exist.");
				throw new SshException(1106, targetMessage);
			}
			// The entry count is read and discarded, and only the first name is kept as the link
			// target in Locale.
			readPacket.ReadInt32();
			operation.Locale = readPacket.ReadEncoded(((SftpVersionInfo)this).S());
			operation.RemoveRequestId();
			operation.DequeuePacket();
			operation.ErrorCode = 11;
		}
	}
	catch (System.Exception ex) {
		if (ex is SshException) {
			operation.LastException = (SshException)ex;
		}
		else {
			operation.LastException = new SshException(ex);
		}
		logger.u(operation.Banner, operation.LastException.y(), operation.LastException.b(), operation.Language, operation.UserName);
		operation.ErrorCode = 11;
	}
	if (operation.ErrorCode == 11) {
		operation.ErrorCode = 99;
		RemoveOperation(operation);
	}
}

/// <summary>
/// path goes into HostName, and the request is dispatched with nothing returned to the caller.
/// </summary>
public async System.Threading.Tasks.Task DeleteAsync(string path) {
	SftpConnection operation = CreateRequest(23);
	operation.HostName = path;
	await DispatchAsync(operation);
}

public async System.Threading.Tasks.Task OpenDirectoryAsync(SftpConnection operation) {
	try {
		int step = operation.ErrorCode;
		if (step == 0) {
			PacketBuffer openPacket = FileProtocol.CreateHeader((byte)11);
			openPacket.WriteEncodedString(operation.HostName, ((SftpVersionInfo)this).S());
			int openResult = await ReadHandleAsync(openPacket);
			operation.AddRequestId(openResult);
			operation.ErrorCode = 2;
			step = 2;
		}
		if (step == 2) {
			if (operation.GetPacketCount() == 0) {
				await GetSession().a();
				return;
			}
			int handle = operation.PeekRequestId();
			PacketBuffer dirPacket = operation.PeekPacket();
			await WriteChunkAsync(dirPacket, 102, 0, handle, "Open remote directory");
			// The handle is stored in the session's pendingData field, not on the operation, so a
			// later open overwrites it.
			pendingData = dirPacket.ReadBlock();
			operation.RemoveRequestId();
			operation.DequeuePacket();
			operation.ErrorCode = 11;
		}
	}
	catch (System.Exception ex) {
		if (ex is SshException) {
			operation.LastException = (SshException)ex;
		}
		else {
			operation.LastException = new SshException(ex);
		}
		logger.u(operation.Banner, operation.LastException.y(), operation.LastException.b(), operation.Language, operation.UserName);
		operation.ErrorCode = 11;
	}
	if (operation.ErrorCode == 11) {
		operation.ErrorCode = 99;
		RemoveOperation(operation);
	}
}

/// <summary>
/// remotePath, rootPath and overwrite are carried in HostName, UserName and IsFlushing. Signature
/// is returned as it stands after dispatch.
/// </summary>
public async System.Threading.Tasks.Task<byte[]> DownloadBytesAsync(string remotePath, string rootPath, bool overwrite) {
	SftpConnection operation = CreateRequest(24);
	operation.HostName = remotePath;
	operation.UserName = rootPath;
	operation.IsFlushing = overwrite;
	await DispatchAsync(operation);
	return operation.Signature;
}
}
}
#pragma warning restore 109
