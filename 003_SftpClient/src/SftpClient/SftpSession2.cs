/*
 * Holds the settings and runtime state of an SSH channel subclass, mostly as plain fields behind
 * setter and getter pairs. QueueUpload and QueueDownload build SftpConnection records, attach any
 * bytes cached under the handle plus file name, and push them onto the front of activeOperations.
 * CancelOperation later finds one of these records by Banner and marks it with an exception.
 * Changes to the packet queue and the operation list lock syncLock, whose object each constructor
 * picks. Cached byte arrays expire by a timestamp that every load pushes forward, and SweepCache
 * evicts the stale ones.
 */
using System;
namespace SftpClient
{
	using System.Collections;

	internal sealed partial class SftpSession2 : SshChannel
	{
		private int retryCount;

		private bool useDirectConnection = true;
		private bool isStrict = false;
		private bool streamMode = false;
		private int errorCode = 0;
		private int openFlags = 3;
		private int requestId = 0;
		private int bufferCapacity = 0;

		private byte[] greetingBytes = SessionBase.newLineBytes;
		private byte[] commandBytes = SessionBase.crlfBytes;

		private bool closing = false;
		private int skipCount = 0;
		/// <summary>
		/// Newest operations sit at index 0 because InsertOperation always inserts there, so
		/// walking from the end visits the oldest first.
		/// </summary>
		private ItemList activeOperations = new ItemList();
		private ItemList pendingPackets = new ItemList();
		private System.Object syncLock = null;
		private int cacheTimeoutMs = 5000;
		private long nextCacheSweep = 0;
		/// <summary>
		/// Keys are a name followed by "True" or "False" from bool.ToString(), so uploads and
		/// downloads of the same name get separate entries.
		/// </summary>
		private Hashtable cache = new Hashtable();
		private int receivedCount = 0;
		private byte[] headerBuffer = null;
		private int headerOffset = 0;
		private int headerLength = 0;
		private byte[] receiveBuffer = null;
		private int receivedTotal = 0;
		private bool closeRequested = false;
		private string currentDirectory = "";
		private IFileOperations proxySession = null;
		private IClientCallbacks logger = null;
		private bool isPreserved = false;
		private bool autoResume = false;
		private bool isLinked = false;
		private bool strictLogin = true;
		private bool checkFingerprint = true;
		private int fileType = 1;
		private int minorVersion = 1;
		private int limit = 8;
		private long bytesTotal = 0;

		private long modifiedTime = 0;
		private long bytesSent = 0;
		private long bytesReceived = 0;

		private string localRoot = "";
		private string fileName = "";
		private string hostAddress = "";
		private string ownerName = "";
		private string groupName = "";
		private string certificateThumbprint = "";
		private ArchiveEntry cachedDirectory = null;
		private AttributeSet attributes = null;
		private AttributeSet completionHandler = null;
		private ArchiveEntry currentFolder = null;
		private byte[] pendingData = null;
		private int cacheSweepIntervalMs = 2000;
		private long lastActivityTicks = 0;
		private string sessionTag = "";

		#region Public Methods

		/// <summary>
		/// Builds a standalone session that is marked closed. It gets a 4-byte header buffer and a
		/// receive buffer sized by AllocateBuffers(32768), which gives a capacity of 32768 and a
		/// 33024-byte array.
		/// </summary>
		internal SftpSession2(string host) : base(host)
		{
			activeOperations.Clear();
			pendingPackets.Clear();
			cache.Clear();
			this.IsClosed = true;
			headerBuffer = new byte[4];
			AllocateBuffers(32768);
			useDirectConnection = true;
			localRoot = ".";
			this.syncLock = new System.Object();
		}

		/// <summary>
		/// Shares the connection's lock object, so queue changes here serialize with whatever else
		/// locks conn.syncObject. AllocateBuffers is not called, so receiveBuffer stays null and
		/// bufferCapacity stays 0 until a caller sets them.
		/// </summary>
		internal SftpSession2(SshSession conn, string host, string port_) : base(conn, host, port_)
		{
			activeOperations.Clear();
			pendingPackets.Clear();
			cache.Clear();
			this.IsClosed = true;
			headerBuffer = new byte[4];
			this.syncLock = conn.syncObject;
			// A connection that implements IFileOperations turns off direct mode and is kept as
			// proxySession a few lines below.
			useDirectConnection = !(conn is IFileOperations);
			if (conn is IClientCallbacks)
			{
				this.logger = (IClientCallbacks)conn;
			}

			if (conn is IFileOperations)
			{
				proxySession = (IFileOperations)conn;
			}
		}

		public void SetPassiveMode(bool val)
		{
			isStrict = val;
		}

		public void SetStreamMode(bool val)
		{
			streamMode = val;
		}

		/// <summary>
		/// Stores the value in openFlags, which GetRetryLimit returns unchanged.
		/// </summary>
		public void SetRetryLimit(int newVal)
		{
			openFlags = newVal;
		}

		/// <summary>
		/// Stores the value in requestId, which GetThreadCount returns.
		/// </summary>
		public void SetThreadCount(int newVal)
		{
			requestId = newVal;
		}

		/// <summary>
		/// Clamps the requested capacity to 4096..131072 and sizes the array to at least 32768. For
		/// example, 1000 gives capacity 4096 and a 32768-byte array, 100000 gives a 100256-byte
		/// array, and 200000 gives capacity 131072 and a 131328-byte array.
		/// </summary>
		public void AllocateBuffers(int value)
		{
			bufferCapacity = System.Math.Max(4096, System.Math.Min(value,131072));
			// the buffer must be larger than the block size by the maximum message size 
			// to accommodate extra info that goes into partial packets.
			int newSize = System.Math.Max(bufferCapacity + 256, 32768);
			receiveBuffer = new byte[newSize];
		}

		public void SetGreetingBytes(byte[] newVal)
		{
			greetingBytes = newVal;
		}

		public void SetGreetingText(string newVal)
		{
			greetingBytes = StringUtil.ToBytes(newVal);
		}

		public void SetCommandBytes(byte[] newVal)
		{
			commandBytes = newVal;
		}

		public void SetCommandText(string newVal)
		{
			commandBytes = StringUtil.ToBytes(newVal);
		}

		public void SetBytesTotal(long value)
		{
			bytesTotal = value;
		}

		public void SetLocalRoot(string value)
		{
			localRoot = value;
		}

		/// <summary>
		/// Any cached directory is dropped because it belonged to the previous path.
		/// </summary>
		public void SetRemotePath(string value)
		{
			fileName = value;
			cachedDirectory = null;
		}

		public void SetHostAddress(string value)
		{
			hostAddress = value;
		}

		public void SetCertificateThumbprint(string value)
		{
			certificateThumbprint = value;
		}

		public void SetLogEnabled(bool newVal)
		{
			isPreserved = newVal;
		}

		public void SetAutoResume(bool value)
		{
			autoResume = value;
		}

		public void SetUseMachineTime(bool value)
		{
			isLinked = value;
		}

		public void SetStrictLogin(bool newVal)
		{
			strictLogin = newVal;
		}

		public void SetCheckFingerprint(bool newVal)
		{
			checkFingerprint = newVal;
		}

		public void SetUserName(string value)
		{
			ownerName = value;
		}

		/// <summary>
		/// The value is kept in groupName, which GetChannelName returns.
		/// </summary>
		public void SetPassword(string value)
		{
			groupName = value;
		}

		public void SetProgressHandler(AttributeSet newVal)
		{
			attributes = newVal;
		}
		
		public void SetCompletionHandler(AttributeSet newVal)
		{
			completionHandler = newVal;
		}

		public void SetMaxParallel(int newVal)
		{
			limit = newVal;
		}

		public void SetResumeOffset(long newVal)
		{
			modifiedTime = newVal;
		}

		public void SetMinorVersion(int value)
		{
			minorVersion = value;
		}

		public void SetCacheSweepInterval(int value)
		{
			cacheSweepIntervalMs = value;
		}

		public bool IsPassiveMode()
		{
			return isStrict;
		}

		public bool GetWindowSize2()
		{
			return streamMode;
		}

		public long GetBytesTotal()
		{
			return bytesTotal;
		}

		/// <summary>
		/// Returns localRoot, the value set by SetLocalRoot.
		/// </summary>
		public string HasPendingData()
		{
			return localRoot;
		}

		public string GetRemotePath()
		{
			return fileName;
		}

		public string GetRemoteChannelId()
		{
			return hostAddress;
		}

		public bool IsLogEnabled()
		{
			return isPreserved;
		}

		public bool GetWindowSize()
		{
			return autoResume;
		}

		public bool UsesMachineTime()
		{
			return isLinked;
		}

		/// <summary>
		/// Returns strictLogin, the flag set by SetStrictLogin.
		/// </summary>
		public bool GetPendingCount()
		{
			return strictLogin;
		}

		public bool ChecksFingerprint()
		{
			return checkFingerprint;
		}

		public string ReadPendingData()
		{
			return StringUtil.FromBytes(greetingBytes);
		}

		public string GetStatus()
		{
			return StringUtil.FromBytes(commandBytes);
		}

		public string GetOffset()
		{
			return ownerName;
		}

		public string GetChannelName()
		{
			return groupName;
		}

		public string GetCertificateThumbprint()
		{
			return certificateThumbprint;
		}

		public int GetThreadCount()
		{
			return requestId;
		}

		public int GetMaxParallel()
		{
			return this.limit;
		}

		public long GetResumeOffset()
		{
			return modifiedTime;
		}

		public long GetBytesSent()
		{
			return bytesSent;
		}

		public long GetBytesReceived()
		{
			return bytesReceived;
		}

		public int GetMinorVersion()
		{
			return minorVersion;
		}

		public int GetBufferCapacity()
		{
			return bufferCapacity;
		}

		public int GetRetryLimit()
		{
			return openFlags;
		}

		public int GetErrorCode()
		{
			return this.errorCode;
		}

		public ArchiveEntry GetCurrentFolder()
		{
			return this.currentFolder;
		}

		/// <summary>
		/// Clears the header-parsing progress and replaces both buffers, so a partly read frame
		/// from before is discarded. The receive buffer comes back with the default 32768 capacity,
		/// and any size chosen earlier is lost.
		/// </summary>
		public void ResetReceiveState()
		{
			this.receivedCount = 0;
			headerBuffer = new byte[4];
			headerOffset = 0;
			headerLength = 0;
			receiveBuffer = null;
			this.AllocateBuffers(32768);

		}

		public void ClearCachedDirectory()
		{
			cachedDirectory = null;
		}

		#endregion

		#region others


		public void EnqueuePacket(PacketBuffer newMessage)
		{
			// Adds and removals lock syncLock. The single-host constructor gives that field its own
			// lock object; the connection-based one uses the connection's.
			lock (this.syncLock)
			{
				this.pendingPackets.Add(newMessage);
			}
		}

		private void DequeuePacket()
		{
			lock (this.syncLock)
			{
				this.pendingPackets.RemoveAt(0);
			}
		}

		/// <summary>
		/// Reads index 0 without taking the lock, so a packet must already be queued. Callers check
		/// GetPendingPacketCount first.
		/// </summary>
		private PacketBuffer PeekPacket()
		{
			return (PacketBuffer)this.pendingPackets[0];
		}

		private int GetPendingPacketCount()
		{
			return this.pendingPackets.Count;
		}

		/// <summary>
		/// The entry's Offset holds its expiry time in milliseconds, now plus cacheTimeoutMs (5000
		/// by default).
		/// </summary>
		private void StoreCacheEntry(string fileName, bool isDownload, byte[] hash)
		{
			ByteBuffer entry;
			entry = new ByteBuffer(hash);
			entry.Offset = ClockSource.GetMillis() + cacheTimeoutMs;
			Utilities.SyncSet(cache, fileName + isDownload.ToString(), entry);
		}

		/// <summary>
		/// A hit slides the expiry forward, so entries that keep being read never age out. A miss
		/// returns null, and that null ends up as the queued operation's SessionId.
		/// </summary>
		private byte[] LoadCacheEntry(string fileName, bool isDownload)
		{
			ByteBuffer entry;
			entry = (ByteBuffer)Utilities.SyncGet(cache, fileName + isDownload.ToString());
			if (entry == null)
			{
				return null;
			}
			entry.Offset = ClockSource.GetMillis() + cacheTimeoutMs;
			return entry.Bytes;
		}

		/// <summary>
		/// Returns null without work when the next sweep time has not arrived and the cache holds
		/// fewer than 500 entries. Otherwise it returns the byte arrays of the evicted entries,
		/// which may be an empty list.
		/// </summary>
		private ItemList SweepCache()
		{
			if (ClockSource.GetMillis() < nextCacheSweep && cache.Count < 500)
				return null;
			ItemList expired;
			long elapsed;
			elapsed = 0;
			expired = new ItemList();
			// Each extra pass widens the cutoff by 500 ms until 500 or fewer entries remain. For
			// example, with 800 entries the first pass removes only expired ones. If 650 remain,
			// the second pass also removes those expiring within 500 ms, and so on.
			do
			{
				IEnumerator ienum = Utilities.GetSnapshotEnumerator(cache);
				while (ienum.MoveNext())
				{
					string next = (string)ienum.Current;
					ByteBuffer entry;
					entry = (ByteBuffer)Utilities.SyncGet(cache, next);
					if (ClockSource.GetMillis() + elapsed > entry.Offset)
					{
						cache.Remove(next);
						expired.Add(entry.Bytes);
					}
				}
				elapsed = elapsed + 500;
			} while (cache.Count > 500);
			// The next timed sweep is scheduled only after a sweep has actually run.
			nextCacheSweep = ClockSource.GetMillis() + cacheSweepIntervalMs;
			return expired;
		}

		private void InsertOperation(SftpConnection newMessage)
		{
			lock (this.syncLock)
			{
				this.activeOperations.Insert(0, newMessage);
			}
		}

		/// <summary>
		/// Indexes without locking. CancelOperation calls it while holding syncLock.
		/// </summary>
		private SftpConnection GetOperation(int qIndex)
		{
			return (SftpConnection)activeOperations[qIndex];
		}

		private void RemoveOperation(SftpConnection message)
		{
			lock (this.syncLock)
			{
				this.activeOperations.RemoveItem(message);
			}
		}

		private int GetOperationCount()
		{
			return this.activeOperations.Count;
		}

		protected internal void OnTick()
		{
		}

		/// <summary>
		/// Status 18 marks an upload. The offset seeds both byte counters, Timeout carries the
		/// length and Nonce the data. The cache lookup uses handle+filename with the upload flag,
		/// so the key ends in "False".
		/// </summary>
		public SftpConnection QueueUpload(string handle, string filename, long offset, int length, byte[] data)
		{
			SftpConnection message;
			message = new SftpConnection();
			message.Status = 18;
			message.HostName = handle;
			message.UserName = filename;
			message.BytesSent = message.BytesReceived = offset;
			message.Timeout = length;
			message.Nonce = data;
			message.SessionId = this.LoadCacheEntry(handle + filename, false);
			message.ErrorCode = 0;
			this.InsertOperation(message);
			return message;
		}

		/// <summary>
		/// Same as QueueUpload except Status 17 and a cache key ending in "True".
		/// </summary>
		public SftpConnection QueueDownload(string handle, string filename, long offset, int length, byte[] data)
		{
			SftpConnection message;
			message = new SftpConnection();
			message.Status = 17;
			message.HostName = handle;
			message.UserName = filename;
			message.BytesSent = message.BytesReceived = offset;
			message.Timeout = length;
			message.Nonce = data;
			message.SessionId = this.LoadCacheEntry(handle + filename, true);
			message.ErrorCode = 0;
			this.InsertOperation(message);
			return message;
		}

		/// <summary>
		/// Scans from the oldest operation and stops at the first whose Banner equals ticket. The
		/// record stays in the list with LastException set, and a non-matching ticket changes
		/// nothing. ticket must not be null because Equals is called on it.
		/// </summary>
		public void CancelOperation(string ticket)
		{
			lock (this.syncLock)
			{
				for (int index = GetOperationCount() - 1; index >= 0; index--)
				{
					SftpConnection message;
					message = this.GetOperation(index);
					if (ticket.Equals(message.Banner))
					{
						message.LastException = new SshException(1040, "Operation has been canceled.");
						break;
					}
				}
			}
		}

		/// <summary>
		/// Expects a packet with at least one byte and returns that first byte.
		/// </summary>
		protected internal byte ReadFirstByte(PacketBuffer packet)
		{
			return packet.GetByteAt(0);
		}

		private void OnPacketSent(PacketBuffer mess)
		{
		}

		private void OnPacketReceived(PacketBuffer message)
		{
		}

		#endregion

	}
}
