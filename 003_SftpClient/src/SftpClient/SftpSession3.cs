/*
 * Runs the server side of one SFTP session. ProcessBytes rebuilds length-prefixed packets from
 * channel data, and HandlePacket sends each one by type byte to a Handle method. That method
 * parses the request fields, calls an operation method and answers through SendPacket with a
 * status, handle, name, data or attributes packet. Each operation maps the client's virtual path
 * onto a local root when one is set, and fires a before event and an after event on the owning
 * SftpServer. Those events can change the return code, handles and data. HandleInit must run
 * first, because negotiatedVer decides how later requests are read and how replies are written.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;

namespace SftpClient {

internal sealed class SftpSession3 : SshServerConnection, IFileListOps {

	/// <summary>
	/// Highest protocol version this session offers, set through SetMaxVersion. HandleInit compares
	/// it with the version the client asks for.
	/// </summary>
	private int mSFTPVersion;
	/// <summary>
	/// Stays 0 until HandleInit runs. After that it chooses which optional fields are read from
	/// requests and how attributes and names are written.
	/// </summary>
	private int negotiatedVer = 0;
	/// <summary>
	/// Stays null unless the owner passed to the constructor is an SftpServer. Every Notify method,
	/// and ReportError, does nothing when it is null.
	/// </summary>
	private SftpServer tserver = null;

	protected internal string Endpoint = "";

	/// <summary>
	/// Set while one SendPacket call is writing, so that replies from different threads never
	/// interleave on the channel.
	/// </summary>
	private bool moutbusy = false;
	/// <summary>
	/// Holds the 4-byte length prefix while it arrives, possibly split across several ProcessBytes
	/// calls. packetpos counts how many of the 4 bytes are already filled.
	/// </summary>
	private byte[] header = new byte[4];
	private int packetpos = 0;
	private int packetlength = 0;

	/// <summary>
	/// Buffer for the body of the packet being reassembled. It grows to the declared length when a
	/// longer packet arrives and is never shrunk. packetend counts the body bytes received so far.
	/// </summary>
	private byte[] packet = new byte[4096];
	private int packetend = 0;
	/// <summary>
	/// 0 while collecting the length prefix, 1 while collecting the body.
	/// </summary>
	private int packetstate = 0;
	/// <summary>
	/// Set while HandlePacket is dispatching, so requests are handled one at a time.
	/// </summary>
	private bool busy = false;
	private string languageTag = "";
	private string statusMessage = "";
	private string mLastPath = "";

	/// <summary>
	/// Carries file data between operations and events. ReadFile clears it and fills it with what
	/// it read, and WriteFile puts the incoming bytes in it. An event handler can read it with
	/// GetHostKey or replace it with SetReadBuffer or SetReadBufferRange.
	/// </summary>
	private byte[] mBuffer = ByteConstants.EmptyBytes;
	/// <summary>
	/// Canonical local directory that virtual paths map onto. When it is empty, no local file
	/// operations run and everything is left to the events.
	/// </summary>
	private string mRootDir = "";

	/// <summary>
	/// Maps handle strings to RemoteFile objects for open files and open directory listings.
	/// </summary>
	private Hashtable openFiles = new Hashtable();
	private int mNextID = 0;

	/// <summary>
	/// Names an event can supply through SetExtensions to list instead of a local directory.
	/// moutNames records whether SetExtensions was called.
	/// </summary>
	private String[] mNameList = nplist;
	private string mCurrentDir = "";
	private string mActiveDir = "";
	private string mErrorText = "";

	private bool moutNames = false;
	private bool mRestrictToRoot = false;
	private bool mAllowWrite = true;
	private bool mListAll = true;
	private bool mOpenPolicy = false;
	/// <summary>
	/// Upper limit on the number of entries HandleReadDir puts into one name reply.
	/// </summary>
	private int mMaxBatchSize = 200;

	internal SftpSession3 (Object owner, Socket s, string zeroPacket)
		: base(owner, s, zeroPacket) {
		if (owner != null && owner is SftpServer) {
			tserver = (SftpServer)owner;
		}
		SetWindowSize (100, 1);
	}

	/* SFTP version */

	public void SetMaxVersion(int major) {
		mSFTPVersion = major;
	}

	public int GetProtocolVersion() {
		return negotiatedVer;
	}

	public string GetEndpoint() {
		return this.Endpoint;
	}

	public void SetEndpoint(string endpoint) {
		this.Endpoint = endpoint;
	}

	public string GetServerBanner() {
		return statusMessage;
	}

	public void SetStatusMessage(string message) {
		statusMessage = message;
	}

	public void X(string message) {
		SetStatusMessage(message);
	}

	public byte[] GetHostKey() {
		return mBuffer;
	}

	public void SetReadBuffer(byte[] buffer) {
		SetReadBufferRange(buffer, 0, buffer != null? buffer.Length : 0);
	}

	/// <summary>
	/// A null buffer or a length of 0 resets the data to the shared empty array. Otherwise the
	/// slice from start is stored as mBuffer, which ReadFile then notices as new data from an
	/// event.
	/// </summary>
	public void SetReadBufferRange(byte[] buffer, int start, int length) {
		if (buffer == null || length == 0) {
			mBuffer = ByteConstants.EmptyBytes;
		}
		else {
			mBuffer = StringHelper.SubArray(buffer, start, length);
		}
	}

	public string[] GetExtensions() {
		return mNameList;
	}

	public void SetExtensions(string[] nameList) {
		moutNames = true;
		// A null list is stored as the shared empty array, so callers never receive null.
		mNameList = nameList != null ? nameList : nplist;
	}

	public string GetCurrentDirectory() {
		return mRootDir;
	}

	/// <summary>
	/// A non-empty path is made canonical and one trailing separator is removed unless the path is
	/// a single character. For example "/data/" becomes "/data" while "/" stays as it is. An
	/// IOException from canonicalization is rethrown as SftpException.
	/// </summary>
	public void SetPendingOutput(string rootDir) {
		if (rootDir.Length > 0) {
			LocalFile lf = new LocalFile(rootDir);
			try {
				rootDir = lf.GetCanonicalPath();
				if ((rootDir.EndsWith("\\", StringComparison.Ordinal) || rootDir.EndsWith("/", StringComparison.Ordinal)) && rootDir.Length > 1) {
					rootDir = StringHelper.Substring(rootDir, 0, rootDir.Length - 1);
				}
			}
			catch (System.IO.IOException ex) {
				throw new SftpException(ex);
			}
		}
		mRootDir = rootDir;
	}

	public bool GetFilePermissions() {
		// True only when a local root is set. Every operation checks this before touching the
		// local file system.
		return mRootDir.Length > 0;
	}

	public bool GetConnectionName() {
		return mRestrictToRoot;
	}

	public void SetRestrictToRoot(bool restrict) {
		mRestrictToRoot = restrict;
	}

	public bool GetPassword() {
		return mAllowWrite;
	}

	public void SetAllowWrite(bool allowWrite) {
		mAllowWrite = allowWrite;
	}

	public string FormatPermissions() {
		return mCurrentDir;
	}

	public void SetRootDirectory(string currentDir) {
		// Joins the value onto "/", so the virtual starting directory used by ResolveVirtualPath
		// is always rooted.
		this.mCurrentDir = FileHelpers.JoinPath("/", currentDir, true);
	}

	private string NextID() {
		lock (protocolLock) {
			// Increments under protocolLock, so concurrent callers get distinct handle strings
			// "1", "2", "3" and so on.
			return (mNextID += 1).ToString();
		}
	}

	public string GetActiveDirectory() {
		return this.mActiveDir;
	}

	public void SetActiveDirectory(string activeDir) {
		this.mActiveDir = activeDir;
	}

	public string GetLastPath() {
		return mLastPath;
	}

	public void SetLastPath(string lastPath) {
		mLastPath = lastPath;
	}

	public int GetMaxBatchSize() {
		return this.mMaxBatchSize;
	}

	public void SetMaxBatchSize(int maxBatchSize) {
		this.mMaxBatchSize = maxBatchSize;
	}

	public string GetErrorText() {
		return mErrorText;
	}

	public void SetErrorText(string errorText) {
		mErrorText = errorText;
	}

	public override bool IsConnected() {
		return tserver.IsConnected();
	}

	/// <summary>
	/// Waits until no other send is in progress and the key exchange has completed, then claims the
	/// channel. The 4-byte length prefix that CreatePacket reserved is filled in only now, as the
	/// total length minus the prefix. The finally block releases the flag and wakes waiting senders
	/// even when the write throws.
	/// </summary>
	private void SendPacket(SftpPacket packet) {
		lock (protocolLock) {
			while (moutbusy) {
				WaitUntilDeadline();
			}
			if (!moutbusy) {
				while (!IsKeyExchangeComplete()) {
					WaitUntilDeadline();
				}
			}
			moutbusy = true;
		}
		try {
			packet.WriteUInt32At(0, packet.Length() - 4);
			WriteChannelData(ResolveTarget(), packet.GetBuffer(), 0, packet.Length());
		}
		finally {
			LogPacket(packet, true);
			lock (protocolLock) {
				moutbusy = false;
				DictionaryHelper.NotifyAll(protocolLock);
			}
		}
	}

	/// <summary>
	/// With no Endpoint it returns null; otherwise the server looks up the channel registered under
	/// that name.
	/// </summary>
	protected internal SshChannel3 ResolveTarget() {
		if (this.Endpoint == null || this.Endpoint.Length == 0) {
			return null;
		}
		return tserver.FindChannel(this.Endpoint);
	}

	protected internal byte ReadPacketType(SftpPacket packet) {
		return packet.GetByteAt(0);
	}

	/// <summary>
	/// Writes a zero placeholder for the length, which SendPacket overwrites, followed by the type
	/// byte. Callers append the request id and body after these.
	/// </summary>
	private SftpPacket CreatePacket(byte type) {
		SftpPacket packet = new SftpPacket();
		packet.WriteInt(0);
		packet.WriteByte(type);
		return packet;
	}

	/// <summary>
	/// The first pass walks the length prefixes from the current position without consuming
	/// anything, to count the strings. The second pass reads that many strings. For example, a
	/// remainder holding a 3-byte string and then a 1-byte string gives count 2.
	/// </summary>
	private string[] ReadStringArray(SftpPacket packet) {
		int count = 0;
		int pos = packet.Position();
		while (pos < packet.Length()) {
			int len = packet.PeekIntAt(pos);
			pos += 4 + len;
			count++;
		}
		string[] result = new string[count];
		for (int i = 0; i < count; i++) {
			result[i] = packet.ReadString("UTF-8");
		}
		return result;
	}

	/// <summary>
	/// If no operation left a specific error text, the default message for the code is used.
	/// mErrorText is cleared after it is written, so it never carries over to the next reply.
	/// </summary>
	private void SendStatus(int sequenceno, int code) {
		if (mErrorText.Length == 0) {
			mErrorText = FileHelpers.GetErrorMessage(code);
		}
		SftpPacket response = CreatePacket(101);
		response.WriteInt(sequenceno);
		response.WriteInt(code);
		response.WriteString(mErrorText, "UTF-8");
		mErrorText = "";
		response.WriteString(languageTag);
		SendPacket(response);
	}

	/// <summary>
	/// Writes the file name first. Versions 3 and lower also get a long name: the one supplied, or
	/// a line built from the permission string, "1", owner, group (either "0" when empty), the
	/// GetModifiedTime value, a date and the name. Missing attributes are replaced with an empty
	/// set so the attribute block is always present.
	/// </summary>
	private void WriteNameEntry(SftpPacket response, SftpAttributes attributes, string longName, string fileName) {
		response.WriteString(fileName, "UTF-8");
		if (negotiatedVer <= 3) {
			if (longName.Length > 0) {
				response.WriteString(longName, "UTF-8");
			}
			else {
				string dateFormat = "MMM d HH:mm";
				string line = fileName;
				if (attributes != null) {
					line = attributes.ToPermissionString() + " 1";
					line = line + " " + (attributes.GetOwner().Length > 0 ? attributes.GetOwner() : "0");
					line = line + " " + (attributes.GetGroup().Length > 0 ? attributes.GetGroup() : "0");
					line = line + " " + attributes.GetModifiedTime().ToString();
					DateTime modified = new DateTime(UnixTime.FromUnixTime(attributes.GetAllocationSize()));
					long now = DateTime.Now.Ticks;
					// Dividing the tick difference by 10000 gives milliseconds. 15552000000 ms is
					// 180 days, so with Unix-style dates turned on, entries from the future or
					// older than that are shown with a year instead of a time of day.
					long age = (now - modified.Ticks) / 10000L;
					if (tserver != null && tserver.GetUnixStyleDateFormat() && (age < 0L || age > 15552000000L)) {
						dateFormat = "MMM dd yyyy";
					}
					line = line + " " + ZonedDateTime.FormatDate(new DateTime(UnixTime.FromUnixTime(attributes.GetAllocationSize())), dateFormat) + " " + fileName;
				}
				response.WriteString(line, "UTF-8");
			}
		}
		if (attributes == null) {
			attributes = new SftpAttributes();
		}
		attributes.WriteTo(response, negotiatedVer);
	}

	/// <summary>
	/// Sets a fixed flag mask. For version 3 and lower it also ORs a different fixed bit pattern
	/// into the permissions for GetVersion values 1, 2 and 3; other values are left unchanged.
	/// </summary>
	private void AdjustAttributes(SftpAttributes attributes) {
		attributes.SetFlags(4799);
		if (negotiatedVer <= 3) {
			if (attributes.GetVersion() == 2) {
				attributes.SetPermissions(attributes.GetPermissions() | 16384);
			}
			if (attributes.GetVersion() == 1) {
				attributes.SetPermissions(attributes.GetPermissions() | 32768);
			}
			if (attributes.GetVersion() == 3) {
				attributes.SetPermissions(attributes.GetPermissions() | 40960);
			}
		}
	}

	public void LogPacket(SftpPacket packet, bool outgoing) {
		if (GetLogLevel() > 1) {
			// Logging starts above level 1. The flag telling the formatter to add detail is passed
			// only above level 2.
			NotifyDebug(GetLogLevel(), SftpSession5.FormatPacketLog(packet, outgoing, GetLogLevel() > 2, GetFingerprintHashAlgorithm()), "Info");
		}
	}

	/// <summary>
	/// Spins on the busy flag under protocolLock until it can claim it, so only one request is
	/// dispatched at a time. Clearing statusMessage means a text from the previous request does not
	/// leak into this one. Unknown types are answered with status 8, and the request id read comes
	/// right after the type byte.
	/// </summary>
	protected internal void HandlePacket(SftpPacket packet) {
		while (true) {
			lock (protocolLock) {
				if (!busy) {
					busy = true;
					break;
				}
			}
			WaitUntilDeadline();
		}
		statusMessage = "";
		try {
			LogPacket(packet, false);
			switch (ReadPacketType(packet)) {
				case 1:
					HandleInit(packet);
					break;
				case 16:
					HandleOpen(packet);
					break;
				case 11:
					HandleOpenDir(packet);
					break;
				case 12:
					HandleReadDir(packet);
					break;
				case 4:
					HandleClose(packet);
					break;
				case 7:
				case 8:
				case 17:
					HandleStat(packet);
					break;
				case 13:
					HandleRmdir(packet);
					break;
				case 18:
					HandleRename(packet);
					break;
				case 15:
					HandleRemove(packet);
					break;
				case 14:
					HandleMkdir(packet);
					break;
				case 9:
				case 10:
					HandleSetStat(packet);
					break;
				case 3:
					HandleOpenFile(packet);
					break;
				case 5:
					HandleRead(packet);
					break;
				case 6:
					HandleWrite(packet);
					break;
				case 200:
					HandleCheckFile(packet);
					break;
				default:
					LogInfo("Received unsupported SFTP packet type: " + ReadPacketType(packet).ToString() + ".");
					SendStatus(packet.ReadInt(), 8);
					break;
			}
		}
		finally {
			lock (protocolLock) {
				busy = false;
			}
		}
	}

	protected internal void HandleInit(SftpPacket packet) {
		// A version of 0 or below is treated as 1. The result is the lower of the client's version
		// and mSFTPVersion; for example, a client asking for 6 with a maximum of 3 gets 3. Only
		// versions above 3 get the newline extension pair carrying the server's end-of-line
		// string.
		int version = packet.ReadInt();
		if (version <= 0) version = 1;
		negotiatedVer = Math.Min(version, mSFTPVersion);
		LogInfo("Negotiated SFTP protocol draft version: " + negotiatedVer.ToString());
		packet = CreatePacket(2);
		packet.WriteInt(negotiatedVer);
		if (tserver != null && negotiatedVer > 3) {
			packet.WriteString("newline");
			packet.WriteString(tserver.GetServerEol());
		}

		SendPacket(packet);
	}

	protected internal void HandleOpen(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string path = packet.ReadString("UTF-8");
		// The control byte and the list of compose paths are optional and read only while bytes
		// remain. Without them the control byte defaults to 1 and the path list is empty.
		int controlByte = 1;
		String[] composePaths = nplist;
		if (packet.Remaining() > 0) {
			controlByte = packet.ReadByte();
		}
		if (packet.Remaining() > 0) {
			composePaths = ReadStringArray(packet);
		}
		int[] returnCode = new int[1];
		String[] realPath = new String[]{""};
		SftpAttributes fileAttributes = new SftpAttributes();
		OpenFileForRead(path, controlByte, composePaths, realPath, returnCode);

		// After the path is resolved and the event accepts it, the path is statted for the reply.
		// A failed stat produces status 2 only when the control byte is 3. With any other control
		// byte a single-entry name reply is sent with whatever attributes were gathered, and
		// mLastPath, which the stat event may have set, becomes its long name.
		if (returnCode[0] == 0) {
			StatPath(realPath[0], false, 0, fileAttributes, returnCode);
			if (controlByte == 3 && returnCode[0] != 0) {
				SendStatus(sequenceno, 2);
			}
			else {
				SftpPacket response = CreatePacket(104);
				response.WriteInt(sequenceno);
				response.WriteInt(1);
				WriteNameEntry(response, fileAttributes, mLastPath, realPath[0]);
				SendPacket(response);
			}
		}
		else {
			SendStatus(sequenceno, returnCode[0]);
		}
	}

	protected internal void HandleOpenDir(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string path = packet.ReadString("UTF-8");
		string[] handle = new string[]{""};
		int[] returnCode = new int[1];
		ListDirectory(path, handle, returnCode);
		if (returnCode[0] == 0) {
			SftpPacket response = CreatePacket(102);
			response.WriteInt(sequenceno);
			response.WriteString(handle[0]);
			SendPacket(response);
		}
		else {
			SendStatus(sequenceno, returnCode[0]);
		}
	}

	protected internal void HandleClose(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string handle = packet.ReadString();
		int[] returnCode = new int[1];
		CloseFile(handle, returnCode);
		SendStatus(sequenceno, returnCode[0]);
	}

	/// <summary>
	/// Reads up to mMaxBatchSize entries, stopping as soon as ReadDirectoryEntries returns 1
	/// (nothing left) or 9 (bad handle). The entry from that last call is left out. If no entries
	/// were gathered, the client gets that code as a status instead of a name reply.
	/// </summary>
	protected internal void HandleReadDir(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string handle = packet.ReadString();
		int[] returnCode = new int[1];
		string[] name = new string[]{""};
		SftpAttributes[] attributes = new SftpAttributes[this.mMaxBatchSize];
		string[] names = new string[this.mMaxBatchSize];
		string[] longNames = new string[this.mMaxBatchSize];
		int count = this.mMaxBatchSize;
		for (int i = 0; i < this.mMaxBatchSize; i++) {
			attributes[i] = new SftpAttributes();
			ReadDirectoryEntries(handle, name, attributes[i], returnCode);
			names[i] = name[0];
			// mLastPath is reset inside StatPath and can be set by the stat event, so it is
			// captured per entry as that entry's long name.
			longNames[i] = mLastPath;
			if (returnCode[0] == 1 || returnCode[0] == 9) {
				count = i;
				break;
			}
		}
		if (count > 0) {
			SftpPacket response = CreatePacket(104);
			response.WriteInt(sequenceno);
			response.WriteInt(count);
			for (int i = 0; i < count; i++) {
				WriteNameEntry(response, attributes[i], longNames[i], names[i]);
			}
			SendPacket(response);
		}
		else {
			SendStatus(sequenceno, returnCode[0]);
		}
	}

	protected internal void HandleStat(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string path = packet.ReadString("UTF-8");
		// Versions 3 and lower carry no flags field, so every bit is requested. Type 8 means the
		// path field holds a handle instead of a path.
		int flags = 65535;
		if (negotiatedVer > 3) {
			flags = packet.ReadInt();
		}
		bool isHandle = ReadPacketType(packet) == 8;

		int[] returnCode = new int[1];
		SftpAttributes fileAttributes = new SftpAttributes();
		StatPath(path, isHandle, flags, fileAttributes, returnCode);
		if (returnCode[0] == 0) {
			SftpPacket response = CreatePacket(105);
			response.WriteInt(sequenceno);
			fileAttributes.WriteTo(response, negotiatedVer);
			SendPacket(response);
		}
		else {
			SendStatus(sequenceno, returnCode[0]);
		}
	}

	protected internal void HandleSetStat(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string path = packet.ReadString("UTF-8");
		// Type 10 means the path field holds a handle. The attribute block that follows is parsed
		// in the negotiated version's format.
		bool isHandle = ReadPacketType(packet) == 10;
		SftpAttributes attributes = new SftpAttributes(packet, negotiatedVer);
		int[] returnCode = new int[1];
		SetFileAttributes(path, isHandle, attributes, returnCode);
		SendStatus(sequenceno, returnCode[0]);
	}

	protected internal void HandleMkdir(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string path = packet.ReadString("UTF-8");
		SftpAttributes attributes = new SftpAttributes(packet, negotiatedVer);
		int[] returnCode = new int[1];
		CreateDirectory(path, attributes, returnCode);
		SendStatus(sequenceno, returnCode[0]);
	}

	protected internal void HandleRename(SftpPacket packet) {
		int sequenceno = packet.ReadInt();

		string oldPath = packet.ReadString("UTF-8");
		string newPath = packet.ReadString("UTF-8");
		int flags = 0;
		// The rename flags field exists only for versions above 3.
		if (negotiatedVer > 3) {
			flags = packet.ReadInt();
		}

		int[] returnCode = new int[1];
		RenameFile(oldPath, newPath, flags, returnCode);
		SendStatus(sequenceno, returnCode[0]);
	}

	protected internal void HandleRmdir(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string filepath = packet.ReadString("UTF-8");

		int[] returnCode = new int[1];
		RemoveDirectory(filepath, returnCode);
		SendStatus(sequenceno, returnCode[0]);
	}

	protected internal void HandleRemove(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string filepath = packet.ReadString("UTF-8");

		int[] returnCode = new int[1];
		DeleteFile(filepath, returnCode);
		SendStatus(sequenceno, returnCode[0]);
	}

	protected internal void HandleOpenFile(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string filepath = packet.ReadString("UTF-8");
		int access = 0;
		// The access field exists only from version 5 onward. Before that, access is 0 and only
		// the flags are read.
		if (negotiatedVer >= 5) {
			access = packet.ReadInt();
		}
		int flags = packet.ReadInt();
		SftpAttributes attributes = new SftpAttributes(packet, negotiatedVer);
		int[] returnCode = new int[1];
		string[] handle = new string[]{""};
		OpenFile(filepath, access, flags, attributes, handle, returnCode);
		if (returnCode[0] == 0) {
			SftpPacket response = CreatePacket(102);
			response.WriteInt(sequenceno);
			response.WriteString(handle[0]);
			SendPacket(response);
		}
		else {
			SendStatus(sequenceno, returnCode[0]);
		}
	}

	protected internal void HandleRead(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string handle = packet.ReadString();
		long offset = packet.ReadLong();
		int length = Math.Min(packet.ReadInt(), 131072); // at most the largest block (SftpSession4.SetBufferSize); the client asks again for the rest

		int[] returnCode = new int[1];
		// A negative length or offset is rejected with status 4 before any file is touched.
		if (length < 0 || offset < 0L) {
			SendStatus(sequenceno, 4);
			return;
		}
		RemoteFile target = FindHandle(handle);
		// For a local, still-open file, the read is shortened to the bytes left after offset. For
		// example, a 1000-byte file read at offset 900 for 500 bytes gives 100; at offset 1200 it
		// gives 0.
		if (target != null && !target.IsDirectory() && !target.IsClosed() && GetFilePermissions()) {
			string localPath = target.GetDirectory();
			if (!StringHelper.IsNullOrEmpty(localPath)) {
				long available = new LocalFile(localPath).Length() - offset;
				if (available < length) {
					length = (int)Math.Max(0L, available);
				}
			}
		}
		byte[] buffer = new byte[length];
		int bytesRead = ReadFile(handle, offset, length, buffer, returnCode);
		if (returnCode[0] == 0) {
			SftpPacket response = CreatePacket(103);
			response.WriteInt(sequenceno);
			response.WriteData(buffer, 0, bytesRead);
			SendPacket(response);
		}
		else {
			SendStatus(sequenceno, returnCode[0]);
		}
	}

	protected internal void HandleWrite(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string handle = packet.ReadString();
		long offset = packet.ReadLong();
		byte[] buffer = packet.ReadBytes();

		int[] returnCode = new int[1];
		WriteFile(handle, buffer, offset, returnCode);
		SendStatus(sequenceno, returnCode[0]);
	}

	protected internal void HandleCheckFile(SftpPacket packet) {
		int sequenceno = packet.ReadInt();
		string extension = packet.ReadString();
		SftpPacket response = null;
		// Handles the hash extensions, answering by handle or by path. Directories get status 24,
		// unknown handles 9, missing paths 10 and unknown extension names 8. The reply is an
		// extended reply (type 201) carrying the algorithm name and the concatenated hashes.
		if (extension.Equals("check-file-handle") || extension.Equals("check-file-name") || extension.Equals("md5-hash-handle") || extension.Equals("md5-hash")) {
			string algorithm = "";
			string target = packet.ReadString();
			string localPath = "";
			bool isMd5 = extension.Equals("md5-hash-handle") || extension.Equals("md5-hash");
			bool byHandle = extension.Equals("check-file-handle") || extension.Equals("md5-hash-handle");
			long fileSize = 0L;
			if (byHandle) {
				RemoteFile file = FindHandle(target);
				if (file == null) {
					SendStatus(sequenceno, 9);
					return;
				}
				if (file.IsDirectory()) {
					SendStatus(sequenceno, 24);
					return;
				}
				localPath = file.GetDirectory();
				if (StringHelper.IsNullOrEmpty(localPath)) {
					SendStatus(sequenceno, 8);
					return;
				}
				fileSize = new LocalFile(localPath).Length();
			}
			else {
				localPath = ResolveLocalPath(target);
				LocalFile file = new LocalFile(localPath);
				if (file.IsDirectory()) {
					SendStatus(sequenceno, 24);
					return;
				}
				if (!file.Exists()) {
					SendStatus(sequenceno, 10);
					return;
				}
				fileSize = file.Length();
			}
			if (isMd5) {
				algorithm = "md5";
			}
			else {
				// Picks the first proposed name that occurs in the supported list string. If
				// nothing matches, the client gets status 4 with the list of supported algorithms.
				string[] proposed = StringHelper.Split(packet.ReadString(), ",");
				for (int i = 0; i < proposed.Length; i++) {
					if ("sha256,sha224,sha384,sha512,sha1,md5".IndexOf(proposed[i], StringComparison.Ordinal) >= 0) {
						algorithm = proposed[i];
						break;
					}
				}
			}
			if (algorithm.Length == 0) {
				mErrorText = "Unsupported hash algorithms proposed. Supported hash algorithms: sha256,sha224,sha384,sha512,sha1,md5";
				SendStatus(sequenceno, 4);
				return;
			}
			long start = packet.ReadLong();
			long length = packet.ReadLong();
			// A length of 0 means up to the end of the file; for example, size 5000 and start 1000
			// gives 4000. Ranges that reach past the end are rejected.
			if (length == 0L) length = fileSize - start;
			if (start + length > fileSize) {
				mErrorText = "Hash data more than file size.";
				SendStatus(sequenceno, 4);
				return;
			}
			ByteBuffer hashes = new ByteBuffer();
			if (isMd5) {
				string quickHash = packet.ReadString();
				if (fileSize == 0L) {
					SendStatus(sequenceno, 8);
					return;
				}
				// The client's quick hash is compared with the hash of the first 2048 bytes, or of
				// the whole file if it is shorter. Only on a match is the requested range hashed;
				// otherwise an empty hash is returned. Hashing errors are swallowed, which also
				// leaves the hash empty.
				int quickLength = fileSize < 2048L ? (int)fileSize : 2048;
				try {
					hashes.Append(FileHelpers.ComputeHash(localPath, 0L, quickLength, algorithm));
				}
				catch (Exception) {
				}
				if (quickHash.Equals(hashes.ToHexString())) {
					try {
						hashes.Assign(FileHelpers.ComputeHash(localPath, start, length, algorithm));
					}
					catch (Exception) {
					}
				}
				else {
					hashes.Clear();
				}
				response = CreatePacket(201);
				response.WriteInt(sequenceno);
				response.WriteString("md5-hash");
				response.WriteString(hashes.ToHexString());
			}
			else {
				int blockSize = packet.ReadInt();
				try {
					// The number of blocks is the length divided by blockSize, rounded up. The
					// last block takes whatever is left; for example, length 10000 with blockSize
					// 4096 gives blocks of 4096, 4096 and 1808. A blockSize of 0 hashes the whole
					// range as one block.
					int blocks = blockSize == 0 ? 1 : (int)((length + blockSize - 1L) / blockSize);
					for (int i = 0; i < blocks; i++) {
						if (i == blocks - 1) {
							hashes.Append(FileHelpers.ComputeHash(localPath, start + (long)i * blockSize, length - (long)i * blockSize, algorithm));
						}
						else {
							hashes.Append(FileHelpers.ComputeHash(localPath, start + (long)i * blockSize, blockSize, algorithm));
						}
					}
				}
				catch (Exception) {
				}
				response = CreatePacket(201);
				response.WriteInt(sequenceno);
				response.WriteString(algorithm);
				response.WriteData(hashes.ToArray());
			}
		}
		else {
			SendStatus(sequenceno, 8);
			return;
		}
		SendPacket(response);
	}

	/// <summary>
	/// A non-empty Endpoint makes this session open an SftpSession4 channel, set up with this
	/// session's version limit and the server's end-of-line bytes. Otherwise the base channel is
	/// created.
	/// </summary>
	protected internal override SshChannel3 CreateChannelObject(SshTransportBase owner, string channelType, string channelArgs) {
		if (StringHelper.IsNullOrEmpty(this.Endpoint)) {
			return base.CreateChannelObject(owner, channelType, channelArgs);
		}
		SftpSession4 channel = new SftpSession4(owner, channelType, channelArgs);
		channel.SetBufferSize(4096);
		channel.SetRequestedVersion(mSFTPVersion);
		channel.SetNewlineBytes(StringHelper.GetBytes(tserver.GetServerEol()));
		return channel;
	}

	protected internal override void OnChannelClosed(SshChannel3 channel) {
		// Clearing Endpoint when its channel closes stops ResolveTarget from finding a channel
		// that has gone.
		if (StringHelper.AreEqual(this.Endpoint, channel.GetChannelArgs())) {
			this.Endpoint = "";
		}
		base.OnChannelClosed(channel);
	}

	protected internal override void OnChannelOpened(SshChannel3 channel, SftpPacket data) {
		// Data for the channel named by Endpoint is fed into packet reassembly instead of the base
		// handling.
		if (!this.Endpoint.Equals(channel.GetChannelArgs())) {
			base.OnChannelOpened(channel, data);
		}
		else {
			ProcessIncoming(data.ReadBytes());
		}
	}

	private int ArrayCopy(byte[] source, int srcpos, byte[] dest, int dstpos, int length) {
		// Copies no more than the source has left after srcpos and returns the count. ProcessBytes
		// adds that count to its read position.
		length = Math.Min(source.Length - srcpos, length);
		StreamUtil.CopyArray(source, srcpos, dest, dstpos, length);
		return length;
	}

	protected internal void ProcessIncoming(byte[] buffer) {
		ProcessBytes(buffer);
	}

	/// <summary>
	/// Called at channel EOF with a partly received body. If more than 21 bytes are buffered and
	/// the type is a write, it skips the id, handle and offset, then rewrites the data length field
	/// to the bytes actually present. It then rewinds to just after the type byte and dispatches,
	/// so the truncated write is still applied.
	/// </summary>
	protected internal void TryParsePacket() {
		if (packetend > 21) {
			SftpPacket buffer = new SftpPacket(packet, 0, packetend);
			byte sftpType = buffer.ReadByte();
			if (sftpType == 6) {
				buffer.ReadInt();
				buffer.ReadString();
				buffer.ReadLong();
				buffer.WriteUInt32At(buffer.Position(), packetend - buffer.Position() - 4);
				buffer.Seek(1);
				HandlePacket(buffer);
			}
		}
	}

	/// <summary>
	/// Loops until the input is used up. Each pass either completes the length prefix or copies
	/// body bytes. A finished body is wrapped, its type byte consumed, the state reset to expect a
	/// new prefix and the packet dispatched, so one call can handle several packets or part of one.
	/// </summary>
	protected internal void ProcessBytes(byte[] data) {
		int dataRemaining = data.Length;
		int sourceIndex = 0;
		int copied = 0;
		while (dataRemaining > 0) {
			switch (packetstate) {
				case 0:
					copied = Math.Min(dataRemaining, 4 - packetpos);
					sourceIndex += ArrayCopy(data, sourceIndex, header, packetpos, copied);
					packetpos += copied;
					dataRemaining -= copied;

					if (packetpos >= 4) {
						packetlength = StringHelper.ToInt32(header, 0);
						if (packetlength > packet.Length) {
							packet = new byte[packetlength];
						}
						packetend = 0;
						packetstate = 1;
					}
					break;
				default:
					copied = Math.Min(dataRemaining, packetlength - packetend);
					sourceIndex += ArrayCopy(data, sourceIndex, packet, packetend, copied);
					packetend += copied;
					dataRemaining -= copied;

					if (packetend == packetlength) {
						SftpPacket tmpbuffer = new SftpPacket(packet, 0, packetlength);
						tmpbuffer.ReadByte();
						packetpos = 0;
						packetstate = 0;
						HandlePacket(tmpbuffer);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Gives the file a fresh numeric handle and stores it under that key.
	/// </summary>
	private void AddOpenFile(RemoteFile file) {
		lock (protocolLock) {
			file.SetDisplayName(NextID());
			DictionaryHelper.Put(openFiles, file.GetDisplayName(), file);
		}
	}

	/// <summary>
	/// Stores the file under a handle chosen by the caller, usually one that an open event
	/// supplied.
	/// </summary>
	private void AddOpenFile2(RemoteFile file, string handle) {
		lock (protocolLock) {
			file.SetDisplayName(handle);
			DictionaryHelper.Put(openFiles, file.GetDisplayName(), file);
		}
	}

	protected internal RemoteFile FindHandle(String handle) {
		return (RemoteFile)DictionaryHelper.Get(openFiles, handle);
	}

	/// <summary>
	/// Closes the first open entry whose local path equals path and returns true. If that close
	/// throws, it stops and returns false. The entry stays in the handle table either way.
	/// </summary>
	public bool CloseHandlesForPath(string path)
	{
		IEnumerator definitionsEnum = DictionaryHelper.Keys(openFiles);
		while (definitionsEnum.MoveNext())
		{
			object key = definitionsEnum.Current;
			RemoteFile file = (RemoteFile)DictionaryHelper.Get(openFiles, key);
			if (file.GetDirectory().Equals(path))
			{
				try
				{
					file.Close();
					return true;
				}
				catch (Exception) {
					break;
				}
			}
		}
		return false;
	}

	private void RemoveOpenFile (RemoteFile file) {
		openFiles.Remove(file.GetDisplayName());
	}

	/// <summary>
	/// Closes every open entry under the lock. An exception from any close stops the loop, but the
	/// table is cleared regardless. OnDisconnected calls this before the base disconnect handling.
	/// </summary>
	private void CloseOpenFiles() {
		lock (protocolLock) {
			IEnumerator enumerator = DictionaryHelper.Keys(openFiles);
			try {
				while (enumerator.MoveNext()) {
					String handle = (String)enumerator.Current;
					RemoteFile file = (RemoteFile)DictionaryHelper.Get(openFiles, handle);
					file.Close();
				}
			}
			catch (Exception) {
			}
			openFiles.Clear();
		}
	}

	/// <summary>
	/// Relative paths are joined onto the virtual current directory. With mRestrictToRoot set, a
	/// path outside that directory is replaced by the directory itself. The result is normalized.
	/// </summary>
	protected internal String ResolveVirtualPath(String path) {
		if (!FileHelpers.IsRootedPath(path)) {
			path = FileHelpers.JoinPath(FormatPermissions(), path, true);
		}
		if (mRestrictToRoot && FileHelpers.IsPathOutside(path, FormatPermissions())) {
			path = FormatPermissions();
		}
		return FileHelpers.NormalizePath(path);
	}

	/// <summary>
	/// Applies the same joining and clamping as ResolveVirtualPath, then maps the virtual path onto
	/// the local root to get a canonical local path.
	/// </summary>
	protected internal String ResolveLocalPath(String path) {
		if (!FileHelpers.IsRootedPath(path)) {
			path = FileHelpers.JoinPath(FormatPermissions(), path, true);
		}
		if (mRestrictToRoot && FileHelpers.IsPathOutside(path, FormatPermissions())) {
			path = FormatPermissions();
		}
		return FileHelpers.ResolveCanonicalPath(GetCurrentDirectory(), path);
	}

	public override void ReportError(SftpException e) {
		if (tserver != null) {
			tserver.OnError(base.GetConnectionName(), e.GetCode(), e.GetText());
		}
	}

	protected internal override void OnChannelEof(SshChannel3 channel) {
		TryParsePacket();
		base.OnChannelEof(channel);
	}

	public override void OnDisconnected(int errorCode, string description) {
		CloseOpenFiles();
		base.OnDisconnected(errorCode, description);
	}

	/// <summary>
	/// The auth event can return a starting directory through rootDir. On acceptance it becomes the
	/// virtual current directory, and the user name is stored as the active directory, which every
	/// later event receives as its user argument.
	/// </summary>
	protected internal override void NotifyAuthAttempt(string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm) {
		string[] rootDir = new string[]{""};

		if (tserver != null) {
			tserver.FireAuthRequest(base.GetConnectionName(), user, service, authMethod, authParam, accept, partialSuccess, availableMethods, rootDir, keyAlgorithm);
		}
		if (accept[0]) {
			SetRootDirectory(rootDir[0]);
			SetActiveDirectory(user);
		}
	}

	/// <summary>
	/// Compose paths are joined onto path before resolving. realPath starts as the resolved path
	/// and the resolve event may replace it or set a failing code.
	/// </summary>
	public void OpenFileForRead(String path, int controlByte, string[] composePaths, string[] realPath, int[] returnCode) {
		path = ResolveVirtualPath(FileHelpers.JoinPaths(path, composePaths));
		realPath[0] = path;
		NotifyOpen(base.GetConnectionName(), GetActiveDirectory(), path, controlByte, realPath, returnCode);
	}

	/// <summary>
	/// A handle is looked up for its stored virtual path, and an unknown handle gives 9. With a
	/// local root set, the local file's attributes fill the set, and failure gives 2. mLastPath is
	/// cleared so the stat event can supply a fresh long name. Attributes are adjusted after the
	/// event.
	/// </summary>
	public void StatPath(String path, bool isHandle, int flags, SftpAttributes attributes, int[] returnCode) {
		string virtualPath = null;
		if (isHandle) {
			RemoteFile file = FindHandle(path);
			if (file == null) {
				returnCode[0] = 9;
				return;
			}
			virtualPath = file.GetFullPath();
		}
		else {
			virtualPath = ResolveVirtualPath(path);
		}
		if (GetFilePermissions()) {
			try {
				string localPath = ResolveLocalPath(virtualPath);
				if (!FileHelpers.SetPathAttributes(localPath, attributes, negotiatedVer, mAllowWrite)) {
					returnCode[0] = 2;
				}
			}
			catch (SftpException ex) {
				returnCode[0] = 2;
				ReportError(ex);
			}
		}
		mLastPath = "";
		NotifyStat(base.GetConnectionName(), GetActiveDirectory(), virtualPath, flags, attributes, returnCode);
		AdjustAttributes(attributes);
	}

	public void SetFileAttributes(String path, bool isHandle, SftpAttributes attributes, int[] returnCode) {
		string virtualPath = null;
		if (isHandle) {
			RemoteFile file = FindHandle(path);
			if (file == null) {
				returnCode[0] = 9;
				return;
			}
			// A handle with an open stream keeps the attributes on the file, and CloseFile applies
			// them when the file is closed. Otherwise the path is resolved, and the change runs
			// between a before event and an after event; a failing before event skips it.
			if (!file.HasNoStream()) {
				file.SetInfo(attributes);
				return;
			}
			virtualPath = file.GetFullPath();
		}
		else {
			virtualPath = ResolveVirtualPath(path);
		}
		NotifyAttributes(base.GetConnectionName(), GetActiveDirectory(), virtualPath, attributes, true, returnCode);
		if (returnCode[0] != 0) return;
		ApplyAttributes(attributes, returnCode, virtualPath);
		NotifyAttributes(base.GetConnectionName(), GetActiveDirectory(), virtualPath, attributes, false, returnCode);
	}

	/// <summary>
	/// Only the modified time is applied locally. SftpException maps to 2; any other exception maps
	/// to 4 and is reported with code 2003.
	/// </summary>
	private void ApplyAttributes(SftpAttributes attributes, int[] returnCode, string path) {
		if (GetFilePermissions()) {
			try {
				string localPath = ResolveLocalPath(path);
				FileHelpers.SetModifiedTime(localPath, attributes);
			}
			catch (SftpException ex) {
				returnCode[0] = 2;
				ReportError(ex);
			}
			catch (Exception ex) {
				returnCode[0] = 4;
				string msg = ex.Message;
				ReportError(new SftpException(2003, msg));
			}
		}
	}

	public void CreateDirectory(String path, SftpAttributes attributes, int[] returnCode) {
		path = ResolveVirtualPath(path);
		NotifyDirectory(base.GetConnectionName(), GetActiveDirectory(), path, attributes, true, returnCode);
		if (returnCode[0] != 0) return;
		if (GetFilePermissions()) {
			try {
				string localPath = ResolveLocalPath(path);
				LocalFile file = new LocalFile(localPath);
				// After a failed Mkdir, returnCode already holds 4, so SetFileAttributes returns
				// right after its before event unless that handler resets the code. Any other
				// exception gives 2.
				if (!file.Mkdir()) {
					returnCode[0] = 4;
					SetStatusMessage("Cannot create directory \"" + path + "\".");
				}
				SetFileAttributes(path, false, attributes, returnCode);
			}
			catch (Exception ex) {
				string msg = "Could not create directory \"" + path + "\": " + SftpException.GetMessage(ex);
				returnCode[0] = 2;
				OnError(2002, msg);
			}
		}
		NotifyDirectory(base.GetConnectionName(), GetActiveDirectory(), path, attributes, false, returnCode);
	}

	public void DeleteFile(String path, int[] returnCode) {
		path = ResolveVirtualPath(path);
		NotifyRemove(base.GetConnectionName(), GetActiveDirectory(), path, true, returnCode);
		if (returnCode[0] != 0) return;
		if (GetFilePermissions()) {
			try {
				string localPath = ResolveLocalPath(path);
				LocalFile file = new LocalFile(localPath);
				// A false result from Delete becomes code 22.
				if (!file.Delete()) {
					returnCode[0] = 22;
				}
			}
			catch (SftpException e) {
				returnCode[0] = 2;
				ReportError(e);
			}
		}
		NotifyRemove(base.GetConnectionName(), GetActiveDirectory(), path, false, returnCode);
	}

	public void ListDirectory(String path, string[] handle, int[] returnCode) {
		try {
			path = ResolveVirtualPath(path);
			// The name list is cleared before the before event. moutNames is cleared just before
			// the after event, so it is true afterwards only if that event called SetExtensions.
			// In that case the supplied names replace the local listing. Without a local root the
			// directory is marked closed and relies on those names.
			SetExtensions(nplist);
			NotifyMkdir(base.GetConnectionName(), GetActiveDirectory(), path, true, returnCode);
			if (returnCode[0] != 0) return;
			RemoteFile dir = new RemoteFile(path, true);
			if (GetFilePermissions()) {
				string localPath = ResolveLocalPath(path);
				dir.SetDirectory(localPath);
				returnCode[0] = dir.Open(0, mListAll ? 0 : 1, null, negotiatedVer);
			}
			else {
				dir.MarkClosed();
			}
			moutNames = false;
			NotifyMkdir(base.GetConnectionName(), GetActiveDirectory(), path, false, returnCode);
			if (returnCode[0] == 0) {
				if (moutNames) {
					dir.SetEntries(GetExtensions());
					dir.MarkClosed();
				}
				AddOpenFile(dir);
				SetExtensions(nplist);
				handle[0] = dir.GetDisplayName();
			}
		}
		catch (SftpException ex) {
			returnCode[0] = 4;
			SetStatusMessage(ex.GetText());
			OnError(ex.GetCode(), ex.GetText());
		}
		catch (Exception ex) {
			string msg = "Could not get directory listing: " + SftpException.GetMessage(ex);
			returnCode[0] = 4;
			SetStatusMessage(msg);
			OnError(-1, msg);
		}
	}

	/// <summary>
	/// Runs under protocolLock. A missing handle, or one that is not a directory, gives 9, and no
	/// further match gives 1. Each match is statted through its full virtual path, so the stat
	/// event also runs for every entry.
	/// </summary>
	public void ReadDirectoryEntries(String handle, string[] name, SftpAttributes attributes, int[] returnCode) {
		lock (protocolLock) {
			RemoteFile dir = FindHandle(handle);
			if (dir == null || !dir.IsDirectory()) {
				returnCode[0] = 9;
				return;
			}
			if (dir.FindNextMatch(name, attributes, mAllowWrite)) {
				string fullPath = FileHelpers.JoinPath(dir.GetFullPath(), name[0], true);
				StatPath(fullPath, false, 0, attributes, returnCode);
				AdjustAttributes(attributes);
			}
			else {
				returnCode[0] = 1;
			}
		}
	}

	public void OpenFile(String path, int access, int flags, SftpAttributes attributes, string[] handle, int[] returnCode) {
		RemoteFile file = null;
		bool existed = true;
		try {
			path = ResolveVirtualPath(path);
			// The before event can reject the open or supply a handle. Without a local root the
			// file is marked closed and served only through events. After the after event, a
			// non-empty handle is registered as given; otherwise a new numeric one is generated.
			NotifyOpenFile(base.GetConnectionName(), GetActiveDirectory(), path, access, flags, attributes, handle, true, returnCode);
			if (returnCode[0] != 0) return;
			file = new RemoteFile(path, false);
			if (GetFilePermissions()) {
				string localPath = ResolveLocalPath(path);
				file.SetDirectory(localPath);
				existed = new LocalFile(localPath).Exists();
				returnCode[0] = file.Open(access, flags, attributes, negotiatedVer);
				if (returnCode[0] == 0) {
					if (StringHelper.IsNullOrEmpty(handle[0])) handle[0] = NextID();
					file.SetDisplayName(handle[0]);
				}
			}
			else {
				file.MarkClosed();
			}
			NotifyOpenFile(base.GetConnectionName(), GetActiveDirectory(), path, access, flags, attributes, handle, false, returnCode);
			if (returnCode[0] == 0) {
				if (!StringHelper.IsNullOrEmpty(handle[0])) {
					AddOpenFile2(file, handle[0]);
				}
				else {
					AddOpenFile(file);
					handle[0] = file.GetDisplayName();
				}
			}
		}
		catch (SftpException ex) {
			returnCode[0] = 4;
			SetStatusMessage(ex.GetText());
			OnError(ex.GetCode(), ex.GetText());
		}
		catch (Exception ex) {
			string msg = "Could not open file: " + SftpException.GetMessage(ex);
			SetStatusMessage(msg);
			returnCode[0] = 4;
			OnError(-1, msg);
		}
		finally {
			// On any failure the file is closed. A local file that did not exist before this call
			// but does now is deleted, so a failed open leaves no new file behind. Because existed
			// starts true, nothing is deleted when no local path was checked.
			if (returnCode[0] != 0 && file != null) {
				try {
					file.Close();
					LocalFile lf = new LocalFile(file.GetDirectory());
					if (!existed && lf.Exists()) {
						lf.Delete();
					}
				}
				catch (Exception) {}
			}
		}
	}

	/// <summary>
	/// The file is closed before the deferred attributes are applied. Its handle is removed before
	/// the close event, so a handler cannot find it again.
	/// </summary>
	public void CloseFile(String handle, int[] returnCode) {
		lock(protocolLock) {
			RemoteFile file = FindHandle(handle);
			if (file == null) {
				returnCode[0] = 9;
				return;
			}
			file.Close();
			SftpAttributes attributes = file.GetInfo();
			if (attributes != null) {
				ApplyAttributes(attributes, returnCode, file.GetFullPath());
			}
			RemoveOpenFile(file);
			NotifyClose(base.GetConnectionName(), GetActiveDirectory(), file.GetFullPath(), file.GetDisplayName(), returnCode);
		}
	}

	public int ReadFile(String handle, long offset, int length, byte[] b, int[] returnCode) {
		lock (protocolLock) {
			// Clearing mBuffer first lets the code detect, by reference, whether the read event
			// put in new data with SetReadBuffer. If so, up to b.Length bytes of it replace the
			// result; for example, 10 bytes supplied into a 4-byte buffer return 4. A local read
			// of 0 bytes gives 1.
			mBuffer = ByteConstants.EmptyBytes;
			RemoteFile file = FindHandle(handle);
			if (file == null || file.IsDirectory()) {
				returnCode[0] = 9;
				return 0;
			}
			int bytesRead = 0;
			if (!file.IsClosed()) {
				if (!file.CanRead()) {
					returnCode[0] = 9;
					return 0;
				}
				try {
					bytesRead = file.ReadAt(b, offset);
					if (bytesRead == 0) {
						returnCode[0] = 1;
					}
					else {
						mBuffer = bytesRead == b.Length ? b : StringHelper.SubArray(b, 0, bytesRead);
					}
				}
				catch (IOException e) {
					string msg = "Can't read from file \"" + file.GetFullPath() + "\": " + SftpException.GetMessage(e);
					OnError(305, msg);
					returnCode[0] = 4;
					SetStatusMessage(msg);
				}
			}
			byte[] baseBuffer = mBuffer;
			NotifyRead(base.GetConnectionName(), GetActiveDirectory(), handle, offset, length, returnCode);
			if (baseBuffer != mBuffer) {
				bytesRead = Math.Min(mBuffer.Length, b.Length);
				StreamUtil.CopyArray(mBuffer, 0, b, 0, bytesRead);
			}
			return bytesRead;
		}
	}

	public void WriteFile(String handle, byte[] b, long offset, int[] returnCode) {
		lock (protocolLock) {
			// The incoming bytes are placed in mBuffer so the write events can read them. The
			// before event runs, and may stop the write, only for files with an open local stream;
			// the after event always runs.
			mBuffer = b;
			RemoteFile file = FindHandle(handle);
			if (file == null || file.IsDirectory()) {
				returnCode[0] = 9;
				return;
			}
			if (!file.IsClosed()) {
				if (!file.CanWrite()) {
					returnCode[0] = 9;
					return;
				}
				NotifyWrite(base.GetConnectionName(), GetActiveDirectory(), handle, offset, true, returnCode);
				if (returnCode[0] != 0) {
					return;
				}
				try {
					file.WriteAt(b, offset);
				}
				catch (IOException e) {
					string msg = "Can't write to file \"" + file.GetFullPath() + "\": " + SftpException.GetMessage(e);
					OnError(304, msg);
					returnCode[0] = 4;
					SetStatusMessage(msg);
				}
			}
			NotifyWrite(base.GetConnectionName(), GetActiveDirectory(), handle, offset, false, returnCode);
		}
	}

	public void RenameFile(String oldPath, String newPath, int flags, int[] returnCode) {
		oldPath = ResolveVirtualPath(oldPath);
		newPath = ResolveVirtualPath(newPath);
		NotifyRename(base.GetConnectionName(), GetActiveDirectory(), oldPath, newPath, flags, true, returnCode);
		if (returnCode[0] != 0) return;
		if (GetFilePermissions()) {
			try {
				string loldPath = ResolveLocalPath(oldPath);
				string lnewPath = ResolveLocalPath(newPath);
				LocalFile file = new LocalFile(loldPath);
				// A false result from RenameTo gives 4 together with a status text naming both
				// virtual paths.
				if (!file.RenameTo(new LocalFile(lnewPath))) {
					returnCode[0] = 4;
					SetStatusMessage("Cannot rename file \"" + oldPath + "\" to \"" + newPath + "\".");
				}
			}
			catch (SftpException e) {
				returnCode[0] = 2;
				ReportError(e);
			}
		}
		NotifyRename(base.GetConnectionName(), GetActiveDirectory(), oldPath, newPath, flags, false, returnCode);
	}

	public void RemoveDirectory(String path, int[] returnCode) {
		path = ResolveVirtualPath(path);
		NotifyRmdir(base.GetConnectionName(), GetActiveDirectory(), path, true, returnCode);
		if (returnCode[0] != 0) return;
		if (GetFilePermissions()) {
			try {
				string lpath = ResolveLocalPath(path);
				LocalFile file = new LocalFile(lpath);
				if (!file.Delete()) {
					// When Delete fails, the path's open handle is closed and the delete retried
					// only if mOpenPolicy is true. Success turns the code back to 0; otherwise it
					// is 4.
					if (this.mOpenPolicy && CloseHandlesForPath(lpath) && file.Delete()) {
						returnCode[0] = 0;
					}
					else {
						returnCode[0] = 4;
					}
				}
			}
			catch (SftpException e) {
				returnCode[0] = 4;
				SetStatusMessage(e.GetText());
				ReportError(e);
			}
		}
		NotifyRmdir(base.GetConnectionName(), GetActiveDirectory(), path, false, returnCode);
	}

	/// <summary>
	/// Each Notify method forwards its arguments to one server event. When no server is attached,
	/// returnCode and the out arrays stay as the caller left them.
	/// </summary>
	protected internal void NotifyOpen(string connection, string user, string path, int controlByte, string[] realPath, int[] returnCode) {
		if (tserver != null) {
			tserver.FireResolvePath(connection, user, path, controlByte, realPath, returnCode);
		}
	}

	protected internal void NotifyStat(string connection, string user, string path, int flags, SftpAttributes attributes, int[] returnCode) {
		if (tserver != null) {
			tserver.FireGetAttributes(connection, user, path, flags, attributes, returnCode);
		}
	}

	protected internal void NotifyAttributes(string connection, string user, string path, SftpAttributes attributes, bool beforeExec, int[] returnCode) {
		if (tserver != null) {
			tserver.FireSetAttributes(connection, user, path, attributes, beforeExec, returnCode);
		}
	}

	protected internal void NotifyDirectory(string connection, string user, string path, SftpAttributes attributes, bool beforeExec, int[] returnCode) {
		if (tserver != null) {
			tserver.FireDirCreate(connection, user, path, attributes, beforeExec, returnCode);
		}
	}

	protected internal void NotifyRemove(string connection, string user, string path, bool beforeExec, int[] returnCode) {
		if (tserver != null) {
			tserver.FireDirRemove(connection, user, path, beforeExec, returnCode);
		}
	}

	/// <summary>
	/// Used for directory listing: it raises FireDirList.
	/// </summary>
	protected internal void NotifyMkdir(string connection, string user, string path, bool beforeExec, int[] returnCode) {
		if (tserver != null) {
			tserver.FireDirList(connection, user, path, beforeExec, returnCode);
		}
	}

	protected internal void NotifyOpenFile(string connection, string user, string path, int access, int flags, SftpAttributes attributes, string[] handle, bool beforeExec, int[] returnCode) {
		if (tserver != null) {
			tserver.FireFileOpen(connection, user, path, access, flags, attributes, handle, beforeExec, returnCode);
		}
	}

	protected internal void NotifyClose(string connection, string user, string path, string handle, int[] returnCode) {
		if (tserver != null) {
			tserver.FireFileClose(connection, user, path, handle, returnCode);
		}
	}

	protected internal void NotifyRead(string connection, string user, string handle, long offset, int length, int[] returnCode) {
		if (tserver != null) {
			tserver.FireFileRead(connection, user, handle, offset, length, returnCode);
		}
	}

	protected internal void NotifyWrite(string connection, string user, string handle, long offset, bool beforeExec, int[] returnCode) {
		if (tserver != null) {
			tserver.FireFileWrite(connection, user, handle, offset, beforeExec, returnCode);
		}
	}

	protected internal void NotifyRename(string connection, string user, string oldPath, string newPath, int flags, bool beforeExec, int[] returnCode) {
		if (tserver != null) {
			tserver.FireFileRename(connection, user, oldPath, newPath, flags, beforeExec, returnCode);
		}
	}

	/// <summary>
	/// Used by RemoveDirectory: it raises FireFileRemove, while DeleteFile goes through
	/// NotifyRemove and FireDirRemove.
	/// </summary>
	protected internal void NotifyRmdir(string connection, string user, string path, bool beforeExec, int[] returnCode) {
		if (tserver != null) {
			tserver.FireFileRemove(connection, user, path, beforeExec, returnCode);
		}
	}

	/// <summary>
	/// Shared empty array that stands for "no names" wherever a string array is expected.
	/// </summary>
	private static string[] nplist = new string[0];
}
}
