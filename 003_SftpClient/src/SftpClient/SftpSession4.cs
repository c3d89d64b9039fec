/*
 * Runs one SFTP channel in one of two roles: as a client it turns calls such as download, upload,
 * list, rename or stat into SessionContext requests that step through numbered states, and as a
 * server it answers incoming SFTP requests through an IFileListOps implementation. Channel data
 * arrives in OnDataReceived, is split on a four-byte length field into whole packets, and is
 * queued in _packets. In client mode DispatchPending drains that queue, gives each packet to the
 * pending request that sent its id, and then steps every pending request once; blocking calls loop
 * on DispatchPending until their request reaches state 99. In server mode each finished packet
 * goes straight to ProcessServerPackets, which dispatches on the type and replies with data or a
 * status packet. The queues and the handle cache are guarded by _syncRoot, taken from the
 * transport or session, and InitializeSession must finish the version exchange before any other
 * request is sent.
 */
using System;

namespace SftpClient
{
    internal sealed class SftpSession4 : ChannelCore
    {
        /// <summary>
        /// Version agreed in server mode by HandleInit, the smaller of the client's offer and
        /// _requestedVersion; the Handle methods use it to decide which optional fields to read and
        /// how to write attributes.
        /// </summary>
        private int _serverSideVersion = 0;
        /// <summary>
        /// False only when the transport given to the second constructor implements IFileListOps.
        /// It decides whether SendPacket stamps request ids and whether each finished packet is
        /// handled at once by ProcessServerPackets.
        /// </summary>
        private bool _isClient = true;
        private bool _overwrite = false;
        private bool _windowsPaths = false;
        /// <summary>
        /// Version negotiated by InitializeSession. Client code branches on it: stat flags are sent
        /// only from 4, long names are read only up to 3, and server status text is read only above
        /// 2.
        /// </summary>
        private int _sftpVersion = 0;
        /// <summary>
        /// Version offered in the client init packet and the upper bound of the negotiated version
        /// in both roles; 3 unless SetRequestedVersion changes it.
        /// </summary>
        private int _requestedVersion = 3;
        /// <summary>
        /// Passed to open and data packets and copied to each request's ExtensionCount; a value of
        /// 1 turns on line-ending replacement when a download is written out.
        /// </summary>
        private int _transferMode = 0;
        /// <summary>
        /// Chunk size for reads and writes, held between 4096 and 131072 by SetBufferSize and
        /// copied to each request's MaxRetries.
        /// </summary>
        private int _bufferSize = 0;
        /// <summary>
        /// Byte sequence paired with _newline for line-ending conversion; copied into ReadBuffer of
        /// each request.
        /// </summary>
        private byte[] _localEol = ByteConstants.s;
        /// <summary>
        /// Replaced by the value of the 'newline' extension when the server sends one during
        /// version negotiation; copied into WriteBuffer of each request.
        /// </summary>
        private byte[] _newline = ByteConstants.CrLf;
        /// <summary>
        /// Set while a DispatchPending pass runs; a second caller in that window calls
        /// DictionaryHelper.W on _syncRoot and returns instead of dispatching alongside it.
        /// </summary>
        private bool _dispatching = false;
        /// <summary>
        /// Last id stamped on an outgoing client packet; it is pre-incremented, so the first
        /// request gets id 1.
        /// </summary>
        private int _lastRequestId = 0;
        /// <summary>
        /// Pending client operations. AddRequest inserts at index 0, so the newest request is first
        /// and the backward loops in DispatchPending and CancelRequest meet the oldest first.
        /// </summary>
        private ObjectList2 _requests = new ObjectList2();
        /// <summary>
        /// Complete incoming packets, appended by EnqueuePacket and removed from the front, so they
        /// are consumed in arrival order.
        /// </summary>
        private ObjectList2 _packets = new ObjectList2();
        /// <summary>
        /// Lock object shared with the transport or session; it is null until a constructor with a
        /// transport or OnChannelOpened assigns it, and every lock in this class uses it.
        /// </summary>
        private object _syncRoot = null;
        /// <summary>
        /// Milliseconds a cached handle stays valid after its last use; each store or successful
        /// lookup moves its expiry this far past the current time.
        /// </summary>
        private int _handleCacheTimeout = 5000;
        /// <summary>
        /// Earliest time for the next handle-cache sweep; CollectExpiredHandles moves it
        /// _cacheCleanupMs ahead after each sweep.
        /// </summary>
        private long _nextCacheCleanup = 0;
        /// <summary>
        /// Remote handles kept open between range reads and writes, keyed by directory plus file
        /// name plus "True" for read or "False" for write; each value is a PacketBuffer2 whose
        /// Position holds its expiry time.
        /// </summary>
        private System.Collections.Hashtable _handleCache = new System.Collections.Hashtable();
        /// <summary>
        /// 0 while collecting the four length bytes of a packet, 1 while collecting its payload.
        /// </summary>
        private int _readState = 0;
        /// <summary>
        /// Holds the length field of the packet being received; the bytes of one field may arrive
        /// over several OnDataReceived calls.
        /// </summary>
        private byte[] _lengthBuffer = null;
        private int _lengthBytesRead = 0;
        private int _packetLength = 0;
        /// <summary>
        /// Reused receive buffer for payloads; EnsurePacketCapacity grows it, never past the length
        /// of the packet being read.
        /// </summary>
        private byte[] _packetBuffer = null;
        private int _packetBytesRead = 0;
        /// <summary>
        /// Set while ProcessServerPackets drains the queue so a nested or concurrent call returns
        /// at once.
        /// </summary>
        private bool _processing = false;
        private string _languageTag = "";
        /// <summary>
        /// Server-side file system; set only when the transport implements IFileListOps, and each
        /// server handler checks it for null before use.
        /// </summary>
        private IFileListOps _fileOps = null;
        /// <summary>
        /// Sink for progress, error and completion events of client operations, and the source of
        /// operation ids in ApplyRequestSettings.
        /// </summary>
        private ITransferCallbacks _callbacks = null;
        /// <summary>
        /// Copied to IsAuthenticated; when set, uploads keep polling the source for new data until
        /// PendingRequests seconds pass without any.
        /// </summary>
        private bool _realTimeUpload = false;
        private bool _preserveTimestamps = false;
        private bool _resolveLinks = false;
        private bool _autoResolvePath = true;
        private bool _ignoreMaskCase = true;
        /// <summary>
        /// Copied to WindowSize; ProcessRealPath adds it as a control byte only when it is 2 or 3.
        /// </summary>
        private int _realPathControl = 1;
        /// <summary>
        /// Seconds of idle source before a real-time upload ends; copied to PendingRequests.
        /// </summary>
        private int _realTimeUploadAgeLimit = 1;
        /// <summary>
        /// Copied to DirBufferSize: the number of reads or writes a whole-file transfer keeps in
        /// flight at once.
        /// </summary>
        private int _maxPendingRequests = 8;
        /// <summary>
        /// Resume position copied to TimeoutTicks; downloads and uploads set it back to 0 once
        /// started, so the next operation starts from the beginning unless it is set again.
        /// </summary>
        private long _startOffset = 0;
        /// <summary>
        /// Copied to StartTicks; when positive, a download keeps no more than this many bytes.
        /// </summary>
        private long _byteLimit = 0;
        /// <summary>
        /// Filled by ProcessSpaceQuery; set to 0 when both space queries fail.
        /// </summary>
        private long _freeSpace = 0;
        private long _totalSpace = 0;
        private string _currentDirectory = "";
        private string _remoteFile = "";
        private string _localPath = "";
        private string _fileMaskDelimiter = "";
        private string _fileTimeFormat = "";
        private string _sftpCommand = "";
        /// <summary>
        /// Returned by GetCachedAttributes while non-null; SetRemoteFile and ClearCachedAttributes
        /// set it back to null.
        /// </summary>
        private SftpAttributes _cachedAttributes = null;
        /// <summary>
        /// Caller-supplied destination for downloads; when null, ProcessDownload opens the local
        /// file named by _localPath.
        /// </summary>
        private DataStream _downloadStream = null;
        /// <summary>
        /// Caller-supplied source for uploads; when null, ProcessUpload opens the local file
        /// through TransferState.OpenForUpload.
        /// </summary>
        private DataStream _uploadStream = null;
        /// <summary>
        /// Attributes of the directory entry being reported, non-null only while ForwardDirEntry
        /// runs so a callback can read them through GetCurrentEntry.
        /// </summary>
        private SftpAttributes _currentEntry = null;
        /// <summary>
        /// Directory handle from OpenDirectoryHandle, kept until CloseDirectoryHandle succeeds.
        /// </summary>
        private byte[] _openHandle = null;

        /// <summary>
        /// Minimum interval between handle-cache sweeps; a cache of 500 or more entries is swept
        /// regardless.
        /// </summary>
        private int _cacheCleanupMs = 2000;
        /// <summary>
        /// Offset and directory of the range write being reported, set only for the duration of its
        /// ForwardTransfer call and reset in a finally block.
        /// </summary>
        private long _currentTransferOffset = 0;
        private string _currentTransferPath = "";

        /// <summary>
        /// Builds a session with no transport. _syncRoot and _callbacks stay null until
        /// OnChannelOpened supplies them, and CreateRequest needs both, so requests wait for
        /// OnChannelOpened.
        /// </summary>
        internal SftpSession4(string channelType) : base(channelType)
        {
            _requests.Clear();
            this._packets.Clear();
            _handleCache.Clear();
            opened = true;
            // SetBufferSize also allocates _packetBuffer, which OnDataReceived needs before the
            // first payload byte arrives.
            _lengthBuffer = new byte[4]; SetBufferSize(32768);
            this._isClient = true;
            // "." is turned into an absolute path in OnChannelOpened when _autoResolvePath is set.
            _currentDirectory = ".";
        }

        /// <summary>
        /// Attaches to an existing transport: its izr object becomes the lock, and the interfaces
        /// it implements choose the role and the callback targets.
        /// </summary>
        internal SftpSession4(SshTransportBase transport, string channelName, string channelType) : base(transport, channelName, channelType)
        {
            _requests.Clear();
            this._packets.Clear();
            _handleCache.Clear();
            opened = true;
            _lengthBuffer = new byte[4];
            _syncRoot = transport.izr;
            // A transport that serves files puts this channel in server mode, where OnDataReceived
            // runs ProcessServerPackets and SendPacket leaves request ids untouched.
            this._isClient = !(transport is IFileListOps);
            if (transport is ITransferCallbacks)
            {
                _callbacks = (ITransferCallbacks)transport;
            }

            // _fileOps stays null otherwise, and the server handlers then reply without consulting
            // any file system.
            if (transport is IFileListOps)
            {
                _fileOps = (IFileListOps)transport;
            }
        }

        public void SetOverwriteTargets(bool value)
        {
            _overwrite = value;
        }

        public void SetWindowsPaths(bool value)
        {
            _windowsPaths = value;
        }

        public void SetRequestedVersion(int value)
        {
            _requestedVersion = value;
        }

        public void SetTransferMode(int value)
        {
            _transferMode = value;
        }

        /// <summary>
        /// Clamps the chunk size to 4096..131072 and reallocates the receive buffer at the larger
        /// of 32768 and chunk plus 256. Example: 200000 gives a chunk of 131072 and a 131328-byte
        /// buffer; 1000 gives 4096 and 32768. Any partly received payload held in the old buffer is
        /// dropped.
        /// </summary>
        public void SetBufferSize(int size)
        {
            _bufferSize = System.Math.Max(4096, System.Math.Min(size, 131072));
            int capacity = System.Math.Max(_bufferSize + 256, 32768);
            _packetBuffer = new byte[capacity];
        }

        public void SetLocalEolBytes(byte[] value)
        {
            _localEol = value;
        }

        public void SetLocalEol(string value)
        {
            _localEol = StringHelper.AP(value);
        }

        public void SetNewlineBytes(byte[] value)
        {
            _newline = value;
        }

        public void SetNewline(string value)
        {
            _newline = StringHelper.AP(value);
        }

        public void SetStartOffset(long value)
        {
            _startOffset = value;
        }

        public void SetCurrentDirectory(string value)
        {
            _currentDirectory = value;
        }

        /// <summary>
        /// Changing the target drops the cached attributes so GetCachedAttributes does not return
        /// those of the previous file.
        /// </summary>
        public void SetRemoteFile(string value)
        {
            _remoteFile = value;
            _cachedAttributes = null;
        }

        public void SetLocalPath(string value)
        {
            _localPath = value;
        }

        public void SetSftpCommand(string value)
        {
            _sftpCommand = value;
        }

        public void SetRealTimeUpload(bool value)
        {
            _realTimeUpload = value;
        }

        public void SetPreserveTimestamps(bool value)
        {
            _preserveTimestamps = value;
        }

        public void SetResolveLinks(bool value)
        {
            _resolveLinks = value;
        }

        public void SetAutoResolvePath(bool value)
        {
            _autoResolvePath = value;
        }

        public void SetIgnoreFileMaskCase(bool value)
        {
            _ignoreMaskCase = value;
        }

        public void SetFileMaskDelimiter(string value)
        {
            _fileMaskDelimiter = value;
        }

        public void SetFileTimeFormat(string value)
        {
            _fileTimeFormat = value;
        }

        public void SetDownloadStream(DataStream value)
        {
            _downloadStream = value;
        }

        public void SetUploadStream(DataStream value)
        {
            _uploadStream = value;
        }

        public void SetMaxPendingRequests(int value)
        {
            this._maxPendingRequests = value;
        }

        public void SetByteLimit(long value)
        {
            _byteLimit = value;
        }

        public void SetRealTimeUploadAgeLimit(int value)
        {
            _realTimeUploadAgeLimit = value;
        }

        public void SetCacheCleanupMs(int value)
        {
            this._cacheCleanupMs = value;
        }

        public bool IsOverwriteTargets()
        {
            return _overwrite;
        }

        public bool IsWindowsPaths()
        {
            return _windowsPaths;
        }

        public long GetStartOffset()
        {
            return _startOffset;
        }

        public string GetCurrentDirectory()
        {
            return _currentDirectory;
        }

        public string GetRemoteFile()
        {
            return _remoteFile;
        }

        public string GetLocalPath()
        {
            return _localPath;
        }

        public bool IsRealTimeUpload()
        {
            return _realTimeUpload;
        }

        public bool IsPreserveTimestamps()
        {
            return _preserveTimestamps;
        }

        public bool IsResolveLinks()
        {
            return _resolveLinks;
        }

        public bool IsAutoResolvePath()
        {
            return _autoResolvePath;
        }

        public bool IsIgnoreFileMaskCase()
        {
            return _ignoreMaskCase;
        }

        public string GetLocalEol()
        {
            return StringHelper.AV(_localEol);
        }

        public string GetNewline()
        {
            return StringHelper.AV(_newline);
        }

        public string GetFileMaskDelimiter()
        {
            return _fileMaskDelimiter;
        }

        public string GetFileTimeFormat()
        {
            return _fileTimeFormat;
        }

        public string GetSftpCommand()
        {
            return _sftpCommand;
        }

        public int GetTransferMode()
        {
            return _transferMode;
        }

        public int GetMaxPendingRequests()
        {
            return this._maxPendingRequests;
        }

        public long GetByteLimit()
        {
            return _byteLimit;
        }

        public long GetFreeSpace()
        {
            return _freeSpace;
        }

        public long GetTotalSpace()
        {
            return _totalSpace;
        }

        public int GetRealTimeUploadAgeLimit()
        {
            return _realTimeUploadAgeLimit;
        }

        public int GetBufferSize()
        {
            return _bufferSize;
        }

        public int GetRequestedVersion()
        {
            return _requestedVersion;
        }

        public int GetSftpVersion()
        {
            return _sftpVersion;
        }

        public SftpAttributes GetCurrentEntry()
        {
            return _currentEntry;
        }

        /// <summary>
        /// Puts the receiver back to waiting for a length field with a fresh buffer, discarding any
        /// partial packet; as a side effect _bufferSize returns to 32768.
        /// </summary>
        public void ResetTransferState()
        {
            _readState = 0;
            _lengthBuffer = new byte[4];
            _lengthBytesRead = 0;
            _packetLength = 0;
            _packetBuffer = null;
            SetBufferSize(32768);
        }

        public void ClearCachedAttributes()
        {
            _cachedAttributes = null;
        }

        /// <summary>
        /// Called from OnDataReceived for each finished packet; DispatchPending or
        /// ProcessServerPackets consume them in order.
        /// </summary>
        public void EnqueuePacket(SftpPacket packet)
        {
            lock (_syncRoot)
            {
                _packets.Add(packet);
            }
        }

        /// <summary>
        /// Evicts the cached handle for a path, trying the read entry first and then the write
        /// entry, and queues a close for it. Only one entry is removed per call, so a path cached
        /// for both reading and writing needs two calls.
        /// </summary>
        public void RemoveCachedHandle(string path)
        {
            if (_handleCache.Count == 0) return;
            bool isRead = true;
            byte[] handle = GetCachedHandle(path, isRead);
            if (handle == null)
            {
                isRead = false; handle = GetCachedHandle(path, isRead);
            }

            if (handle == null) return;
            // The key is rebuilt with the flag of the entry that was found, matching how
            // CacheHandle stored it.
            _handleCache.Remove(path + isRead.ToString());
            lock (_syncRoot)
            {
                // The close is sent without waiting; its status is consumed later by
                // ProcessCloseResponse during DispatchPending.
                QueueCloseHandle(handle);
            }
        }

        /// <summary>
        /// Turns a directory and file name into the path RemoveCachedHandle looks up; the range
        /// requests call it when an open fails so a stale handle is not reused.
        /// </summary>
        public void RemoveCachedFile(string directory, string fileName)
        {
            string path = fileName;
            // A name that already starts with the separator for the current path style is used as
            // it stands; otherwise FileHelpers.CombinePath joins it to the directory.
            if (!path.StartsWith(FileHelpers.NormalizeSeparator(_windowsPaths, "\\"), System.StringComparison.Ordinal))
            {
                path = FileHelpers.CombinePath(_windowsPaths, directory, fileName);
            }

            RemoveCachedHandle(path);
        }

        private void DequeueIncomingPacket()
        {
            lock (_syncRoot)
            {
                _packets.RemoveAt(0);
            }
        }

        /// <summary>
        /// Reads the head without locking; callers check GetIncomingPacketCount first and call
        /// DequeueIncomingPacket right after.
        /// </summary>
        private SftpPacket PeekIncomingPacket()
        {
            return (SftpPacket)_packets[0];
        }

        private int GetIncomingPacketCount()
        {
            return _packets.Count;
        }

        /// <summary>
        /// Stores a handle with an expiry of now plus _handleCacheTimeout in Position.
        /// </summary>
        private void CacheHandle(string key, bool isRead, byte[] handle)
        {
            PacketBuffer2 entry = new PacketBuffer2(handle);
            entry.Position = StreamUtil.CurrentUnixMilliseconds() + _handleCacheTimeout;
            // The key gets the flag appended as text, so a read handle for "/data/a.bin" is stored
            // under "/data/a.binTrue" and a write handle under "/data/a.binFalse".
            DictionaryHelper.e(_handleCache, key + isRead.ToString(), entry);
        }

        /// <summary>
        /// Returns null on a miss; a hit slides the expiry forward, so a handle in steady use does
        /// not age out.
        /// </summary>
        private byte[] GetCachedHandle(string key, bool isRead)
        {
            PacketBuffer2 entry = (PacketBuffer2)DictionaryHelper.f(_handleCache, key + isRead.ToString());
            if (entry == null) return null;
            entry.Position = StreamUtil.CurrentUnixMilliseconds() + _handleCacheTimeout;
            return entry.Data;
        }

        /// <summary>
        /// Returns null without sweeping until _nextCacheCleanup is reached, unless the cache holds
        /// 500 or more entries. Otherwise it removes expired entries and returns their handles for
        /// closing.
        /// </summary>
        private ObjectList2 CollectExpiredHandles()
        {
            if (StreamUtil.CurrentUnixMilliseconds() < _nextCacheCleanup && _handleCache.Count < 500) return null;
            long grace = 0;
            ObjectList2 expired = new ObjectList2();
            // Each pass removes entries that expire within grace milliseconds from now, and grace
            // grows by 500 per pass while more than 500 remain. Example: 600 entries each 3000 ms
            // from expiry survive the passes with grace 0 to 3000 and are all removed on the pass
            // with grace 3500.
            do
            {
                System.Collections.IEnumerator keys = DictionaryHelper.P(_handleCache);
                while (keys.MoveNext())
                {
                    string key = (string)keys.Current;
                    PacketBuffer2 entry = (PacketBuffer2)DictionaryHelper.f(_handleCache, key);
                    if (StreamUtil.CurrentUnixMilliseconds() + grace > entry.Position)
                    {
                        _handleCache.Remove(key);
                        expired.Add(entry.Data);
                    }
                }

                grace += 500;
            } while (_handleCache.Count > 500);

            // The next sweep is due _cacheCleanupMs from now, 2000 ms unless SetCacheCleanupMs
            // changes it.
            _nextCacheCleanup = StreamUtil.CurrentUnixMilliseconds() + this._cacheCleanupMs;
            return expired;
        }

        /// <summary>
        /// Newest first: DispatchPending steps requests from the end, so they advance in creation
        /// order.
        /// </summary>
        private void AddRequest(SessionContext request)
        {
            lock (_syncRoot)
            {
                _requests.Insert(0, request);
            }
        }

        private SessionContext GetRequest(int index)
        {
            return (SessionContext)_requests[index];
        }

        private void RemoveRequest(SessionContext request)
        {
            lock (_syncRoot)
            {
                _requests.I(request);
            }
        }

        private int GetRequestCount()
        {
            return _requests.Count;
        }

        /// <summary>
        /// Sends a close for every handle the sweep evicted; DispatchPending calls it while it
        /// holds _syncRoot.
        /// </summary>
        private void CloseExpiredHandles()
        {
            ObjectList2 expired = CollectExpiredHandles();
            for (int index = 0; expired != null && index < expired.Count; index++)
            {
                QueueCloseHandle((byte[])expired[index]);
            }
        }

        /// <summary>
        /// Sends a close without waiting. Operation code 19 routes the reply to
        /// ProcessCloseResponse during packet routing, and starting in state 2 makes that method
        /// complete the request as soon as the status arrives.
        /// </summary>
        private void QueueCloseHandle(byte[] handle)
        {
            SessionContext request = new SessionContext();
            request.MaxPacketSize = 19;
            SftpPacket packet = FileHelpers.CreateHeader(4);
            packet.VQ(handle);
            int requestId = SendPacket(packet);
            request.AddRequestId(requestId);
            request.ReadTimeout = 2;
            AddRequest(request);
        }

        /// <summary>
        /// Reassembles packets from arbitrarily split channel data. State 0 fills the four-byte
        /// length field, state 1 copies payload until _packetLength bytes are held, then the packet
        /// is queued and the state returns to 0. A call can finish several packets or none.
        /// Example: with 13 units remaining and a length field of 9, four units fill the length and
        /// nine complete the packet.
        /// </summary>
        protected internal override void OnDataReceived(SftpPacket data)
        {
            int remaining = data.N();
            int count = 0;
            while (remaining > 0)
            {
                switch (_readState)
                {
                    case 0:
                        // Takes only what is missing from the length field, so a field split
                        // across calls is completed from where the last call stopped.
                        count = System.Math.Min(remaining, 4 - _lengthBytesRead);
                        data.P(_lengthBuffer, _lengthBytesRead, count);
                        _lengthBytesRead += count;
                        remaining -= count;
                        // The field is still short; the loop ends when remaining reaches 0 and the
                        // next call resumes here with _lengthBytesRead kept.
                        if (_lengthBytesRead < 4) continue;

                        _packetLength = StringHelper.hV(_lengthBuffer, 0);
                        // A negative length is rejected with code 1105 before it can size a
                        // buffer; a zero length is accepted and yields an empty packet the next
                        // time state 1 runs.
                        if (_packetLength < 0)
                        {
                            throw new SftpException(1105, "Received invalid packet length " + _packetLength.ToString() + ".");
                        }

                        _packetBytesRead = 0;
                        _readState = 1;
                        break;
                    case 1:
                        // Copies no more than the rest of this packet, so bytes of the next packet
                        // stay in data for state 0.
                        count = System.Math.Min(remaining, _packetLength - _packetBytesRead);
                        EnsurePacketCapacity(_packetBytesRead + count);
                        data.P(_packetBuffer, _packetBytesRead, count);
                        _packetBytesRead += count;
                        remaining -= count;
                        // In server mode the packet is handled right away, inside this call.
                        if (_packetBytesRead == _packetLength)
                        {
                            SftpPacket packet = new SftpPacket(_packetBuffer, 0, _packetLength);
                            packet.t();
                            EnqueuePacket(packet);
                            if (!this._isClient) ProcessServerPackets();
                            _lengthBytesRead = 0;
                            _readState = 0;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Grows the buffer to the larger of double its size and the required count, capped at the
        /// current packet length; the long arithmetic keeps the doubling from overflowing int.
        /// </summary>
        private void EnsurePacketCapacity(int required)
        {
            if (required <= _packetBuffer.Length) return;
            long doubled = (long)_packetBuffer.Length * 2;
            // Example: a 32768-byte buffer holding 30000 bytes of a 50000-byte packet, with 10000
            // more arriving: required 40000, doubled 65536, result capped to 50000.
            int capacity = (int)System.Math.Min((long)_packetLength, System.Math.Max(doubled, (long)required));
            byte[] grown = new byte[capacity];
            // Only the bytes already read for this packet are copied into the new buffer.
            System.Buffer.BlockCopy(_packetBuffer, 0, grown, 0, _packetBytesRead);
            _packetBuffer = grown;
        }

        /// <summary>
        /// Server-side dispatcher. The flag set under the lock makes a nested or concurrent call
        /// return at once, leaving its packet for the running loop, which keeps draining until the
        /// queue is empty.
        /// </summary>
        private void ProcessServerPackets()
        {
            lock (_syncRoot)
            {
                // A call that returns here relies on the running loop's while condition to pick up
                // the packet it just queued.
                if (this._processing) return;
                this._processing = true;
            }

            try
            {
                while (this.GetIncomingPacketCount() > 0)
                {
                    SftpPacket packet = this.PeekIncomingPacket();
                    this.DequeueIncomingPacket();
                    // Logged before dispatch so unsupported or failing requests appear in the log
                    // too.
                    if (_fileOps != null) _fileOps.LogPacket(packet, false);
                    // The type numbers are SFTP request codes; 7, 8 and 17 share HandleStat and 9
                    // and 10 share HandleSetStat, each handler telling them apart by type.
                    switch (GetPacketType(packet))
                    {
                        case 1:
                            HandleInit(packet);
                            break;
                        case 16:
                            HandleRealPath(packet);
                            break;
                        case 11:
                            HandleOpenDirectory(packet);
                            break;
                        case 12:
                            HandleReadDirectory(packet);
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
                            HandleRemove(packet);
                            break;
                        case 18:
                            HandleRename(packet);
                            break;
                        case 15:
                            HandleRemoveDirectory(packet);
                            break;
                        case 14:
                            HandleMakeDirectory(packet);
                            break;
                        case 9:
                        case 10:
                            HandleSetStat(packet);
                            break;
                        case 3:
                            HandleOpen(packet);
                            break;
                        case 5:
                            HandleRead(packet);
                            break;
                        case 6:
                            HandleWrite(packet);
                            break;
                        case 200:
                            HandleExtended(packet);
                            break;
                        // Unknown types are logged and answered with status 8 so the client does
                        // not wait for a reply.
                        default:
                            GetOwner().LogInfo("Received unsupported SFTP packet type: " + GetPacketType(packet).ToString() + ".");
                            SendStatus(packet.N(), 8);
                            break;
                    }
                }
            }
            finally
            {
                // Cleared in finally so a handler that throws does not block later dispatch.
                lock (_syncRoot)
                {
                    this._processing = false;
                }
            }
        }

        /// <summary>
        /// Client-side pump, called in a loop by each blocking operation. It first routes every
        /// queued packet to the request that sent its id, then steps every pending request once in
        /// creation order. A packet whose id no request holds is dropped.
        /// </summary>
        public override void DispatchPending()
        {
            // Without an owner there is no connection to pump yet.
            if (GetOwner() == null) return;
            lock (_syncRoot)
            {
                // Only one thread dispatches at a time; a second caller calls DictionaryHelper.W
                // on _syncRoot and returns, and its own wait loop calls again.
                if (_dispatching)
                {
                    DictionaryHelper.W(_syncRoot, 20);
                    return;
                }

                _dispatching = true;
            }

            bool completed = true;
            try
            {
                while (this.GetIncomingPacketCount() > 0)
                {
                    SftpPacket packet = this.PeekIncomingPacket();
                    this.DequeueIncomingPacket();
                    // The id read with k(1) is matched against each request's outstanding ids; the
                    // first match takes the packet.
                    int requestId = packet.k(1);
                    for (int index = 0; index < this.GetRequestCount(); index++)
                    {
                        SessionContext pending = this.GetRequest(index);
                        if (pending.HasRequestId(requestId))
                        {
                            pending.EnqueuePacket(packet);
                            // Fire-and-forget closes have no case in the state loop below, so they
                            // are finished here as their reply is routed.
                            if (pending.MaxPacketSize == 19) ProcessCloseResponse(pending);
                            break;
                        }
                    }
                }

                lock (_syncRoot)
                {
                    // Requests remove themselves as they finish; walking from the end keeps the
                    // remaining indexes valid and, because AddRequest prepends, steps the oldest
                    // request first.
                    for (int index = this.GetRequestCount() - 1; index >= 0; index--)
                    {
                        SessionContext request = this.GetRequest(index);
                        // A channel-wide LastError is copied into every pending request; the state
                        // machines that check LastError on entry then throw it and finish on this
                        // step.
                        if (this.LastError != null) request.LastError = this.LastError;
                        // MaxPacketSize holds the operation code given to CreateRequest and
                        // selects the state machine; only the range reads and writes report
                        // whether they could proceed.
                        switch (request.MaxPacketSize)
                        {
                            // A false result from a range step means it is waiting for a reply and
                            // sets up the pause after the loop.
                            case 18:
                                if (!ProcessWriteChunk(request)) completed = false;
                                break;
                            case 17:
                                if (!ProcessReadChunk(request)) completed = false;
                                break;
                            case 4:
                            case 5:
                                ProcessUpload(request);
                                break;
                            case 3:
                                ProcessDownload(request);
                                break;
                            case 14:
                                ProcessCreateFile(request);
                                break;
                            case 6:
                                this.ProcessDeleteFile(request);
                                break;
                            case 8:
                                ProcessListDirectory(request);
                                break;
                            case 9:
                                ProcessMakeDirectory(request);
                                break;
                            case 10:
                                ProcessRemoveDirectory(request);
                                break;
                            case 7:
                                ProcessRename(request);
                                break;
                            case 12:
                                ProcessSetAttributes(request);
                                break;
                            case 20:
                                ProcessFileExists(request);
                                break;
                            case 13:
                                ProcessGetAttributes(request);
                                break;
                            case 21:
                                ProcessReadLink(request);
                                break;
                            case 22:
                                ProcessRealPath(request);
                                break;
                            case 16:
                                ProcessSpaceQuery(request);
                                break;
                            case 23:
                                ProcessOpenDirectory(request);
                                break;
                            case 24:
                                ProcessOpenFile(request);
                                break;
                            case 25:
                                ProcessCloseHandle(request);
                                break;
                        }
                    }

                    // Cleared only after every request has seen it; the handle-cache sweep runs
                    // while the lock is still held.
                    this.LastError = null;
                    // Expired handles are closed here, so a cache that is idle between range calls
                    // is only swept when some dispatch pass runs.
                    this.CloseExpiredHandles();
                }
            }
            finally
            {
                // Released in finally so an exception thrown by a state machine does not stop
                // later passes.
                _dispatching = false;
            }

            // When a range read or write is still waiting, DictionaryHelper.W is called on
            // _syncRoot before returning, then the empty OnFlushed hook.
            if (!completed)
            {
                lock (_syncRoot)
                {
                    DictionaryHelper.W(_syncRoot, 20);
                }

                OnFlushed();
            }
        }

        /// <summary>
        /// Empty hook invoked after a dispatch pass that left range transfers waiting.
        /// </summary>
        protected internal void OnFlushed()
        {
        }

        /// <summary>
        /// Blocking range write: pumps DispatchPending until ProcessWriteChunk sets state 99. A
        /// closed channel or lost connection ends the wait with an exception; errors from the state
        /// machine reach here as exceptions thrown by DispatchPending.
        /// </summary>
        public void UploadRange(string directory, string fileName, long offset, int length, byte[] buffer)
        {
            SessionContext request = CreateUploadRangeRequest(directory, fileName, offset, length, buffer);
            try
            {
                // There is no timeout; the loop ends only on completion, channel close,
                // disconnection or an exception from DispatchPending.
                while (!(request.ReadTimeout == 99))
                {
                    if (IsCloseSent()) throw new SftpException("Channel is closed.");
                    if (!GetOwner().IsConnected())
                        throw new SftpException("Connection disconnected.");
                    this.DispatchPending();
                }
            }
            catch (SftpException ex)
            {
                // Removed before rethrowing so later dispatch passes stop stepping a request
                // nobody waits for.
                this.RemoveRequest(request);
                throw ex;
            }
        }

        /// <summary>
        /// Queues a write of length bytes from buffer to the remote file at offset and returns the
        /// request for the caller to wait on.
        /// </summary>
        public SessionContext CreateUploadRangeRequest(string directory, string fileName, long offset, int length, byte[] buffer)
        {
            SessionContext request = new SessionContext();
            request.MaxPacketSize = 18;
            request.HomeDirectory = directory;
            request.UserName = fileName;
            // BytesSent keeps the start offset and BytesReceived the next remote offset;
            // ConnectedTicks counts bytes already taken from buffer.
            request.BytesSent = request.BytesReceived = offset;
            // ErrorCount holds the byte count of the range and ChallengeBytes the source buffer.
            request.ErrorCount = length;
            request.ChallengeBytes = buffer;
            // A cached write handle lets ProcessWriteChunk skip the open; the key is the plain
            // concatenation, e.g. "/data/" and "a.bin" give "/data/a.bin".
            request.SessionKey = GetCachedHandle(directory + fileName, false);
            request.ReadTimeout = 0;
            AddRequest(request);
            return request;
        }

        /// <summary>
        /// Blocking range read; returns RetryCount, the bytes placed in buffer, which is less than
        /// length when an end-of-file status ends the range early.
        /// </summary>
        public int DownloadRange(string directory, string fileName, long offset, int length, byte[] buffer)
        {
            SessionContext request = CreateDownloadRangeRequest(directory, fileName, offset, length, buffer);
            try
            {
                while (!(request.ReadTimeout == 99))
                {
                    if (IsCloseSent()) throw new SftpException("Channel is closed.");
                    if (!GetOwner().IsConnected())
                        throw new SftpException("Connection disconnected.");
                    this.DispatchPending();
                }
            }
            catch (SftpException ex)
            {
                this.RemoveRequest(request);
                throw ex;
            }

            // Only reached when the request finished; errors leave through the catch above.
            return request.RetryCount;
        }

        /// <summary>
        /// Same field layout as the upload range request, except that RetryCount counts bytes
        /// copied into buffer and the handle is looked up in the read half of the cache.
        /// </summary>
        public SessionContext CreateDownloadRangeRequest(string directory, string fileName, long offset, int length, byte[] buffer)
        {
            SessionContext request = new SessionContext();
            request.MaxPacketSize = 17;
            request.HomeDirectory = directory;
            request.UserName = fileName;
            request.BytesSent = request.BytesReceived = offset;
            request.ErrorCount = length;
            request.ChallengeBytes = buffer;
            // A null handle sends ProcessReadChunk through the open states first.
            request.SessionKey = GetCachedHandle(directory + fileName, true);
            request.ReadTimeout = 0;
            AddRequest(request);
            return request;
        }

        /// <summary>
        /// Changes the remote working directory; with a live connection and _autoResolvePath the
        /// server canonicalises the result, so later relative names join an absolute,
        /// slash-terminated path.
        /// </summary>
        public void ChangeDirectory(string path)
        {
            // Null or empty means the current directory itself.
            if (path == null || path.Length == 0)
            {
                path = ".";
            }

            // The new path is joined to the current directory unless StringHelper.AN holds for it.
            if (!StringHelper.AN(_currentDirectory))
            {
                path = FileHelpers.CombinePath(_windowsPaths, _currentDirectory, path);
            }

            // Resolution is a blocking realpath request; if the server reports the path missing,
            // ResolvePath throws and the current directory is left unchanged.
            if (GetOwner() != null && GetOwner().IsConnected() && _autoResolvePath)
            {
                path = ResolvePath(EnsureTrailingSlash(path));
            }

            SetCurrentDirectory(path);
        }

        /// <summary>
        /// Marks the oldest pending request whose operation id equals connectionId with error 1040.
        /// The request is not removed here; state machines that check LastError on entry throw it
        /// on their next step and report it like any other failure.
        /// </summary>
        public void CancelRequest(string connectionId)
        {
            lock (_syncRoot)
            {
                for (int index = this.GetRequestCount() - 1; index >= 0; index--)
                {
                    SessionContext request = this.GetRequest(index);
                    // Blocking calls clear CertificatePath in WaitForRequest, so only async
                    // requests can be matched by the ids they returned.
                    if (connectionId.Equals(request.CertificatePath))
                    {
                        request.LastError = new SftpException(1040, "Operation has been canceled.");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the remote file with operation code 14 and closes it again. With async the
        /// operation id is returned and the outcome comes through OnCreateFileComplete; otherwise
        /// the call blocks and throws on failure.
        /// </summary>
        public string OpenWriteHandle(bool async)
        {
            SessionContext request = CreateRequest(14);
            // The request is already queued and advances only when something calls
            // DispatchPending.
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// State machine for OpenWriteHandle: 0 sends the open, 2 waits for the handle, 7 sends the
        /// close, 8 waits for its status, 11 is done. Any failure is stored in LastError, reported
        /// through ForwardError and moves the request to 11, where the finishing block reports and
        /// removes it.
        /// </summary>
        private void ProcessCreateFile(SessionContext request)
        {
            try
            {
                // A LastError set by CancelRequest or copied from the channel is thrown here so
                // the request ends through the common error path.
                if (request.LastError != null) throw request.LastError;
                switch (request.ReadTimeout)
                {
                    case 0:
                        string path = request.UserName;
                        // IsCompressed carries the Windows-path setting; a name starting with that
                        // style's separator is taken as absolute, otherwise it is joined to
                        // HomeDirectory.
                        if (!request.UserName.StartsWith(FileHelpers.NormalizeSeparator(request.IsCompressed, "\\"), System.StringComparison.Ordinal))
                        {
                            path = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, request.UserName);
                        }

                        // Operation code 14 is passed as the open mode, with offset 0 and the
                        // overwrite and transfer-mode settings copied by ApplyRequestSettings.
                        SftpPacket openPacket = FileHelpers.CreateRequest(request.HomeDirectory, path, request.MaxPacketSize, 0, _sftpVersion, request.ExtensionCount, request.IsReadOnly, request.IsCompressed, "\\", ((ICharsetProvider)(GetOwner())).D());
                        int openId = SendPacket(openPacket);
                        request.AddRequestId(openId);
                        request.ReadTimeout = 2;
                        // goto case lets one step send the request and also consume a reply that
                        // is already queued, without waiting for another pass.
                        goto case 2;
                    case 2:
                        // No reply yet: the owner's WaitUntilDeadline runs and the step ends in
                        // the same state, to be resumed on a later pass.
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int openResponseId = request.PeekRequestId();
                        SftpPacket openResponse = request.PeekPacket();
                        CheckResponse(openResponse, 102, 0, openResponseId, "Open remote file");
                        // The value read with AA() becomes SessionKey and is sent back in the
                        // close packet.
                        request.SessionKey = openResponse.AA();
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // State 7 is entered directly so the close goes out in the same pass as
                        // the handle arrives.
                        request.ReadTimeout = 7;
                        goto case 7;
                    case 7:
                        SftpPacket closePacket = FileHelpers.CreateHeader(4);
                        closePacket.VQ(request.SessionKey);
                        int closeId = SendPacket(closePacket);
                        request.AddRequestId(closeId);
                        request.ReadTimeout = 8;
                        goto case 8;
                    case 8:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int closeResponseId = request.PeekRequestId();
                        SftpPacket closeResponse = request.PeekPacket();
                        CheckResponse(closeResponse, 101, 0, closeResponseId, "Close file handle");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Non-SFTP exceptions are wrapped so waiting callers only see SftpException.
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                // ForwardError runs for blocking requests as well, whose CertificatePath
                // WaitForRequest has set to an empty string.
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                // Completion callbacks are gated on StringHelper.AN(CertificatePath); blocking
                // callers get the outcome from WaitForRequest instead.
                if (!StringHelper.AN(request.CertificatePath))
                {
                    int errorCode = request.LastError == null ? 0 : request.LastError.S();
                    string errorText = request.LastError == null ? "" : request.LastError.J();
                    _callbacks.OnCreateFileComplete(request.CertificatePath, errorCode, errorText, request.UserName, request.HomeDirectory);
                }

                // State 99 is what the wait loops watch for; the request leaves the pending list
                // in the same step.
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Operation code 6, run by ProcessDeleteFile; async returns the operation id and blocking
        /// mode throws on failure.
        /// </summary>
        public string DeleteRemoteFile(bool async)
        {
            SessionContext request = CreateRequest(6);
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// Deletes the remote file with one request and one reply, following the same states and
        /// error handling as ProcessCreateFile.
        /// </summary>
        private void ProcessDeleteFile(SessionContext request)
        {
            try
            {
                if (request.LastError != null) throw request.LastError;
                switch (request.ReadTimeout)
                {
                    case 0:
                        string path = request.UserName;
                        if (!request.UserName.StartsWith(FileHelpers.NormalizeSeparator(request.IsCompressed, "\\"), System.StringComparison.Ordinal))
                        {
                            path = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, request.UserName);
                        }

                        // Type 13 carries only the path, encoded with the owner's charset.
                        SftpPacket removePacket = FileHelpers.CreateHeader(13);
                        removePacket.Q(path, ((ICharsetProvider)(GetOwner())).D());
                        int removeId = SendPacket(removePacket);
                        request.AddRequestId(removeId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        CheckResponse(response, 101, 0, responseId, "File delete");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                int errorCode = request.LastError == null ? 0 : request.LastError.S();
                string errorText = request.LastError == null ? "" : request.LastError.J();
                if (!StringHelper.AN(request.CertificatePath)) _callbacks.OnDeleteFileComplete(request.CertificatePath, errorCode, errorText, request.UserName, request.HomeDirectory);
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// The new name travels in CipherAlgorithms; the old name is the remote file copied by
        /// ApplyRequestSettings.
        /// </summary>
        public string RenameRemoteFile(string newName, bool async)
        {
            SessionContext request = CreateRequest(7);
            request.CipherAlgorithms = newName;
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// Renames with a single request after building both paths, then follows the same finishing
        /// path as ProcessCreateFile.
        /// </summary>
        private void ProcessRename(SessionContext request)
        {
            try
            {
                if (request.LastError != null) throw request.LastError;
                switch (request.ReadTimeout)
                {
                    case 0:
                        string newPath = request.CipherAlgorithms;
                        if (!request.CipherAlgorithms.StartsWith(FileHelpers.NormalizeSeparator(request.IsCompressed, "\\"), System.StringComparison.Ordinal))
                        {
                            newPath = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, request.CipherAlgorithms);
                        }

                        // The old path is joined to HomeDirectory without the absolute-path test
                        // applied to the new name.
                        string oldPath = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, request.UserName);
                        SftpPacket renamePacket = FileHelpers.CreateHeader(18);
                        renamePacket.Q(oldPath, ((ICharsetProvider)(GetOwner())).D());
                        renamePacket.Q(newPath, ((ICharsetProvider)(GetOwner())).D());
                        int renameId = SendPacket(renamePacket);
                        request.AddRequestId(renameId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        CheckResponse(response, 101, 0, responseId, "File rename");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                int errorCode = request.LastError == null ? 0 : request.LastError.S();
                string errorText = request.LastError == null ? "" : request.LastError.J();
                if (!StringHelper.AN(request.CertificatePath)) _callbacks.OnRenameFileComplete(request.CertificatePath, errorCode, errorText, request.UserName, request.HomeDirectory, request.CipherAlgorithms);
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Operation code 20; the answer comes back in AllowPasswordAuth.
        /// </summary>
        public bool CheckFileExists(bool async)
        {
            SessionContext request = CreateRequest(20);
            // In async mode the request still runs, but its answer is not returned and no
            // completion callback is made for it.
            if (async) return false;
            WaitForRequest(request);
            return request.AllowPasswordAuth;
        }

        /// <summary>
        /// Existence test by stat. Status 2 is accepted as an answer rather than an error: a status
        /// reply gives false only when k(5) is 2, and any other passing reply gives true only when
        /// it is an attributes reply (105).
        /// </summary>
        private void ProcessFileExists(SessionContext request)
        {
            try
            {
                switch (request.ReadTimeout)
                {
                    case 0:
                        string path = request.UserName;
                        if (!path.StartsWith(FileHelpers.NormalizeSeparator(request.IsCompressed, "\\"), System.StringComparison.Ordinal))
                        {
                            path = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, path);
                        }

                        SftpPacket statPacket = FileHelpers.CreateHeader(17);
                        statPacket.Q(path, ((ICharsetProvider)(GetOwner())).D());
                        // From version 4 stat carries a flags value after the path; 0 is passed
                        // since only existence matters.
                        if (_sftpVersion >= 4)
                        {
                            statPacket.Vp(0);
                        }

                        int statId = SendPacket(statPacket);
                        request.AddRequestId(statId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        CheckResponse(response, 105, 2, responseId, "Get file properties");
                        // A status that passed CheckResponse is 0 or 2, so this yields true for 0
                        // and false for 2.
                        if (GetPacketType(response) == 101)
                        {
                            request.AllowPasswordAuth = !(response.k(5) == 2);
                        }
                        else
                        {
                            request.AllowPasswordAuth = GetPacketType(response) == 105;
                        }

                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Returns _cachedAttributes when set; otherwise stats the remote file with operation code
        /// 13.
        /// </summary>
        public SftpAttributes GetCachedAttributes(bool async)
        {
            // A non-null cache skips the server round trip entirely, until SetRemoteFile or
            // ClearCachedAttributes clears it.
            if (_cachedAttributes != null) return _cachedAttributes;
            SessionContext request = CreateRequest(13);
            if (async) return null;
            WaitForRequest(request);
            return request.Attributes;
        }

        /// <summary>
        /// Reads the remote file's attributes into request.Attributes. It does not check LastError
        /// on entry, so a cancel only takes effect through errors raised later.
        /// </summary>
        private void ProcessGetAttributes(SessionContext request)
        {
            try
            {
                switch (request.ReadTimeout)
                {
                    case 0:
                        string path = request.UserName;
                        if (!path.StartsWith(FileHelpers.NormalizeSeparator(request.IsCompressed, "\\"), System.StringComparison.Ordinal))
                        {
                            path = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, path);
                        }

                        // IsDisposed, copied from the resolve-links setting, picks packet type 7
                        // when set and 17 otherwise.
                        SftpPacket statPacket = FileHelpers.CreateHeader(request.IsDisposed ? (byte)7 : (byte)17);
                        statPacket.Q(path, ((ICharsetProvider)(GetOwner())).D());
                        if (_sftpVersion >= 4)
                        {
                            // From version 4 the flags value 0xffff is sent after the path.
                            statPacket.Vp(0xffff);
                        }

                        int statId = SendPacket(statPacket);
                        request.AddRequestId(statId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        // Any status reply fails here, since only status 0 is accepted and it is
                        // not an attributes reply.
                        CheckResponse(response, 105, 0, responseId, "Get file properties");
                        request.Attributes = new SftpAttributes(response, _sftpVersion);
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Operation code 12; the attributes to write travel in request.Attributes.
        /// </summary>
        public string SetRemoteAttributes(SftpAttributes attributes, bool async)
        {
            SessionContext request = CreateRequest(12);
            request.Attributes = attributes;
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// Writes attributes to the remote file. From version 4 it opens the file (3-4), sets
        /// attributes through the handle (9-10, type 10) and closes it (7-8); earlier versions set
        /// them by path (type 9) and skip the open and close.
        /// </summary>
        private void ProcessSetAttributes(SessionContext request)
        {
            try
            {
                if (request.LastError != null) throw request.LastError;
                switch (request.ReadTimeout)
                {
                    case 0:
                        // The choice made here is carried by SessionKey: states 9 and 10 use the
                        // handle form only when an open produced one.
                        if (_sftpVersion >= 4)
                        {
                            request.ReadTimeout = 3;
                        }
                        else
                        {
                            request.ReadTimeout = 9;
                            goto case 9;
                        }

                        goto case 3;
                    case 3:
                        // Uses the session fields _currentDirectory, _remoteFile, _startOffset and
                        // _overwrite at the time of this step, not the request's copies.
                        SftpPacket openPacket = FileHelpers.CreateRequest(_currentDirectory, _remoteFile, 14, _startOffset, _sftpVersion, _transferMode, _overwrite, _windowsPaths, "\\", ((ICharsetProvider)(GetOwner())).D());
                        int openId = SendPacket(openPacket);
                        request.AddRequestId(openId);
                        request.ReadTimeout = 4;
                        goto case 4;
                    case 4:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int openResponseId = request.PeekRequestId();
                        SftpPacket openResponse = request.PeekPacket();
                        CheckResponse(openResponse, 102, 0, openResponseId, "Open remote file");
                        request.SessionKey = openResponse.AA();
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 9;
                        goto case 9;
                    case 9:
                        SftpPacket setStatPacket = null;
                        // A non-null SessionKey means a handle was opened above, so the set goes
                        // by handle.
                        if (request.SessionKey != null)
                        {
                            setStatPacket = FileHelpers.CreateHeader(10);
                            setStatPacket.VQ(request.SessionKey);
                        }
                        else
                        {
                            // The by-path form takes the charset from SessionBase.GetCharset,
                            // while the other packets here take it from the owner cast to
                            // ICharsetProvider.
                            string fullPath = FileHelpers.CombinePath(_windowsPaths, _currentDirectory, _remoteFile);
                            setStatPacket = FileHelpers.CreateHeader(9);
                            setStatPacket.Q(fullPath, ((SessionBase)GetOwner()).GetCharset());
                        }

                        request.Attributes.WriteTo(setStatPacket, _sftpVersion);
                        int setStatId = SendPacket(setStatPacket);
                        request.AddRequestId(setStatId);
                        request.ReadTimeout = 10;
                        goto case 10;
                    case 10:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int setStatResponseId = request.PeekRequestId();
                        SftpPacket setStatResponse = request.PeekPacket();
                        CheckResponse(setStatResponse, 101, 0, setStatResponseId, "Set file properties");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // Only a request that opened a handle needs the close states; the by-path
                        // form is finished.
                        if (request.SessionKey != null)
                        {
                            request.ReadTimeout = 7;
                        }
                        else
                        {
                            request.ReadTimeout = 11;
                            goto case 11;
                        }

                        goto case 7;
                    case 7:
                        SftpPacket closePacket = FileHelpers.CreateHeader(4);
                        closePacket.VQ(request.SessionKey);
                        int closeId = SendPacket(closePacket);
                        request.AddRequestId(closeId);
                        request.ReadTimeout = 8;
                        goto case 8;
                    case 8:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int closeResponseId = request.PeekRequestId();
                        SftpPacket closeResponse = request.PeekPacket();
                        CheckResponse(closeResponse, 101, 0, closeResponseId, "Close file handle");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                int errorCode = request.LastError == null ? 0 : request.LastError.S();
                string errorText = request.LastError == null ? "" : request.LastError.J();
                if (!StringHelper.AN(request.CertificatePath)) _callbacks.OnUpdateFileAttributesComplete(request.CertificatePath, errorCode, errorText, request.UserName, request.HomeDirectory);
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Operation code 9; the path to create travels in MacAlgorithms and may name several
        /// missing levels.
        /// </summary>
        public string CreateDirectory(string path, bool async)
        {
            SessionContext request = CreateRequest(9);
            request.MacAlgorithms = path;
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// Creates each missing level of a path in turn. The path is split into segments; for each
        /// one the accumulated path is stat'ed, an existing level moves on to the next segment, and
        /// a missing one (status 2) is created with type 14 before moving on.
        /// </summary>
        private void ProcessMakeDirectory(SessionContext request)
        {
            try
            {
                if (request.LastError != null) throw request.LastError;
                switch (request.ReadTimeout)
                {
                    case 0:
                        // An absolute path starts accumulating from "/", a relative one from
                        // HomeDirectory.
                        string startPath = "";
                        if (request.MacAlgorithms.StartsWith(SshAlgorithms.slash, System.StringComparison.Ordinal))
                        {
                            startPath = "/";
                        }
                        else
                        {
                            startPath = request.HomeDirectory;
                        }

                        // MacAlgorithms is reused as the accumulated path and Extensions as the
                        // queue of segments still to visit.
                        string[] segments = StringHelper.hh(request.MacAlgorithms, SshAlgorithms.slash);
                        request.MacAlgorithms = startPath;
                        for (int segmentIndex = 0; segmentIndex < segments.Length; segmentIndex++)
                        {
                            request.Extensions.Add(segments[segmentIndex]);
                        }

                        request.ReadTimeout = 1;
                        goto case 1;
                    // An empty queue means every level exists or was created; the request
                    // finishes.
                    case 1:
                        if (request.Extensions.Count == 0)
                        {
                            request.ReadTimeout = 11;
                            goto case 11;
                        }

                        // Example: if StringHelper.hh yields "a" and "b" for a relative path under
                        // "/h/", the first visit stats CombinePath("/h/", "a") and the next one
                        // adds "b" to that.
                        request.MacAlgorithms = FileHelpers.CombinePath(request.IsCompressed, request.MacAlgorithms, (string)request.Extensions[0]);
                        request.Extensions.RemoveAt(0);
                        // A result that still lacks the leading separator is joined to
                        // HomeDirectory once more.
                        if (!request.MacAlgorithms.StartsWith(FileHelpers.NormalizeSeparator(request.IsCompressed, "\\"), System.StringComparison.Ordinal))
                        {
                            request.MacAlgorithms = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, request.MacAlgorithms);
                        }

                        SftpPacket statPacket = FileHelpers.CreateHeader(17);
                        statPacket.Q(request.MacAlgorithms, ((ICharsetProvider)(GetOwner())).D());
                        if (_sftpVersion >= 4)
                        {
                            statPacket.Vp(0);
                        }

                        int statId = SendPacket(statPacket);
                        request.AddRequestId(statId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int statResponseId = request.PeekRequestId();
                        SftpPacket statResponse = request.PeekPacket();
                        // Status 2 is accepted so a missing level does not throw; status 0 or an
                        // attributes reply both count as existing.
                        CheckResponse(statResponse, 105, 2, statResponseId, "Get file properties");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // A status reply here is 0 or 2: 0 moves to the next segment and 2 creates
                        // this level.
                        if (GetPacketType(statResponse) == 101)
                        {
                            if (!(statResponse.k(5) == 2))
                            {
                                request.ReadTimeout = 1;
                                goto case 1;
                            }

                            request.ReadTimeout = 5;
                        }
                        else
                        {
                            // An attributes reply means the level exists; any other type has
                            // already failed in CheckResponse.
                            if (GetPacketType(statResponse) == 105)
                            {
                                request.ReadTimeout = 1;
                                goto case 1;
                            }

                            request.ReadTimeout = 5;
                        }

                        goto case 5;
                    case 5:
                        // The path is followed by an attributes block with flags 0; version 4 and
                        // later add the value passed to Va.
                        SftpPacket mkdirPacket = FileHelpers.CreateHeader(14);
                        mkdirPacket.Q(request.MacAlgorithms, ((ICharsetProvider)(GetOwner())).D());
                        mkdirPacket.Vp(0);
                        if (_sftpVersion >= 4)
                        {
                            mkdirPacket.Va(2);
                        }

                        int mkdirId = SendPacket(mkdirPacket);
                        request.AddRequestId(mkdirId);
                        request.ReadTimeout = 6;
                        goto case 6;
                    case 6:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int mkdirResponseId = request.PeekRequestId();
                        SftpPacket mkdirResponse = request.PeekPacket();
                        CheckResponse(mkdirResponse, 101, 0, mkdirResponseId, "Make directory");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // After a successful create the loop returns to state 1 for the next
                        // segment without a further stat of this one.
                        request.ReadTimeout = 1;
                        goto case 1;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                int errorCode = request.LastError == null ? 0 : request.LastError.S();
                string errorText = request.LastError == null ? "" : request.LastError.J();
                // The completion callback reports HomeDirectory, not the path that was created.
                if (!StringHelper.AN(request.CertificatePath)) _callbacks.OnMakeDirectoryComplete(request.CertificatePath, errorCode, errorText, request.HomeDirectory);
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Operation code 10; the directory path travels in MacAlgorithms.
        /// </summary>
        public string RemoveDirectory(string path, bool async)
        {
            SessionContext request = CreateRequest(10);
            request.MacAlgorithms = path;
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// Removes one directory with a single request, following the same states and finishing
        /// path as ProcessDeleteFile.
        /// </summary>
        private void ProcessRemoveDirectory(SessionContext request)
        {
            try
            {
                if (request.LastError != null) throw request.LastError;
                switch (request.ReadTimeout)
                {
                    case 0:
                        string path = "";
                        // The absolute-path test here uses SshAlgorithms.slash rather than the
                        // separator chosen by the Windows-path setting.
                        if (request.MacAlgorithms.StartsWith(SshAlgorithms.slash, System.StringComparison.Ordinal))
                        {
                            path = request.MacAlgorithms;
                        }
                        else
                        {
                            path = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, request.MacAlgorithms);
                        }

                        SftpPacket rmdirPacket = FileHelpers.CreateHeader(15);
                        rmdirPacket.Q(path, ((ICharsetProvider)(GetOwner())).D());
                        int rmdirId = SendPacket(rmdirPacket);
                        request.AddRequestId(rmdirId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        CheckResponse(response, 101, 0, responseId, "Remove directory");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                int errorCode = request.LastError == null ? 0 : request.LastError.S();
                string errorText = request.LastError == null ? "" : request.LastError.J();
                if (!StringHelper.AN(request.CertificatePath)) _callbacks.OnRemoveDirectoryComplete(request.CertificatePath, errorCode, errorText, request.MacAlgorithms, request.HomeDirectory);
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Operation code 8: lists HomeDirectory and reports each entry matching the remote-file
        /// mask through ForwardDirEntry, bracketed by ForwardStartTransfer and ForwardEndTransfer.
        /// </summary>
        public string ReadDirectoryEntries(bool async)
        {
            SessionContext request = CreateRequest(8);
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// Directory listing: 3 sends the open, 4 stores the handle and signals the start, 1 sends
        /// a read, 2 reports a batch of entries and loops back to 1, until a status reply moves to
        /// 7 and 8 for the close. Only one read is in flight at a time, so each batch costs a full
        /// round trip.
        /// </summary>
        private void ProcessListDirectory(SessionContext request)
        {
            try
            {
                if (request.LastError != null) throw request.LastError;
                switch (request.ReadTimeout)
                {
                    case 0:
                        request.ReadTimeout = 3;
                        goto case 3;
                    case 3:
                        SftpPacket openDirPacket = FileHelpers.CreateHeader(11);
                        openDirPacket.Q(request.HomeDirectory, ((ICharsetProvider)(GetOwner())).D());
                        int openDirId = SendPacket(openDirPacket);
                        request.AddRequestId(openDirId);
                        request.ReadTimeout = 4;
                        goto case 4;
                    case 4:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int openDirResponseId = request.PeekRequestId();
                        SftpPacket openDirResponse = request.PeekPacket();
                        CheckResponse(openDirResponse, 102, 0, openDirResponseId, "Open remote directory");
                        request.SessionKey = openDirResponse.AA();
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // The start and end notifications bracket the entries so a callback can
                        // tell one listing from the next.
                        string[] startArgs = new string[] { "" };
                        _callbacks.ForwardStartTransfer(request.CertificatePath, 1, "", request.UserName, request.HomeDirectory, startArgs);
                        request.ReadTimeout = 1;
                        goto case 1;
                    case 1:
                        SftpPacket readDirPacket = FileHelpers.CreateHeader(12);
                        readDirPacket.VQ(request.SessionKey);
                        int readDirId = SendPacket(readDirPacket);
                        request.AddRequestId(readDirId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int readDirResponseId = request.PeekRequestId();
                        SftpPacket readDirResponse = request.PeekPacket();
                        CheckResponse(readDirResponse, 104, 1, readDirResponseId, "Read remote directory");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // An entry count comes first; each entry then carries its name, for
                        // version 3 and below a long name, and an attributes block.
                        if (GetPacketType(readDirResponse) == 104)
                        {
                            int entryCount = readDirResponse.N();
                            for (int entryIndex = 0; entryIndex < entryCount; entryIndex++)
                            {
                                string fileName = readDirResponse.Vf(((ICharsetProvider)(GetOwner())).D());
                                string longName = fileName;
                                // From version 4 there is no long name, so the file name is
                                // reported in its place.
                                if (_sftpVersion <= 3)
                                {
                                    longName = readDirResponse.Vf(((ICharsetProvider)(GetOwner())).D());
                                }

                                SftpAttributes entryAttributes = new SftpAttributes(readDirResponse, _sftpVersion);
                                _currentEntry = entryAttributes;
                                // The time text is built from AllocationSize with the format held
                                // in Prompt, which comes from SetFileTimeFormat.
                                KeyEntryInfo entry = new KeyEntryInfo(longName, fileName, entryAttributes.DirectoryFlag, entryAttributes.SymlinkFlag, entryAttributes.ModifiedTime, FileHelpers.FormatTimestamp(entryAttributes.AllocationSize, request.Prompt, "MM/dd/yyyy HH:mm:ss"));
                                // An empty mask matches every entry.
                                bool matches = request.UserName == null || request.UserName.Length == 0;
                                if (!matches)
                                {
                                    // With a delimiter set, StringHelper.Tu turns the mask into
                                    // several patterns and any one match is enough; otherwise the
                                    // whole mask is a single pattern. AllowKeyAuth carries the
                                    // ignore-case setting.
                                    if (!StringHelper.AN(request.Banner))
                                    {
                                        string[] patterns = StringHelper.Tu(request.UserName, request.Banner, true);
                                        for (int patternIndex = 0; patternIndex < patterns.Length && !matches; patternIndex++)
                                        {
                                            matches = WildcardMatcher.MatchIgnoreCase(fileName, patterns[patternIndex], request.AllowKeyAuth);
                                        }
                                    }
                                    else
                                    {
                                        matches = WildcardMatcher.MatchIgnoreCase(fileName, request.UserName, request.AllowKeyAuth);
                                    }
                                }

                                // Non-matching entries are read and skipped, so the packet
                                // position stays correct for the next entry.
                                if (matches) _callbacks.ForwardDirEntry(request.CertificatePath, entry);
                                _currentEntry = null;
                            }
                        }
                        else if (GetPacketType(readDirResponse) == 101)
                        {
                            request.ReadTimeout = 7;
                            goto case 7;
                        }

                        request.ReadTimeout = 1;
                        goto case 1;
                    case 7:
                        SftpPacket closePacket = FileHelpers.CreateHeader(4);
                        closePacket.VQ(request.SessionKey);
                        int closeId = SendPacket(closePacket);
                        request.AddRequestId(closeId);
                        request.ReadTimeout = 8;
                        goto case 8;
                    case 8:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int closeResponseId = request.PeekRequestId();
                        SftpPacket closeResponse = request.PeekPacket();
                        CheckResponse(closeResponse, 101, 0, closeResponseId, "Close file handle");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                int errorCode = request.LastError == null ? 0 : request.LastError.S();
                string errorText = request.LastError == null ? "" : request.LastError.J();
                // ForwardEndTransfer runs on every finish, including failures before
                // ForwardStartTransfer was reached.
                _callbacks.ForwardEndTransfer(request.CertificatePath, 1, "", request.UserName, request.HomeDirectory);
                if (!StringHelper.AN(request.CertificatePath)) _callbacks.OnListDirectoryComplete(request.CertificatePath, errorCode, errorText, request.HomeDirectory);
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Operation code 21; the target comes back in MacAlgorithms. Async returns an empty string
        /// and the result is not returned.
        /// </summary>
        public string ReadSymbolicLink(string path, bool async)
        {
            SessionContext request = CreateRequest(21);
            request.HomeDirectory = path;
            if (async) return "";
            WaitForRequest(request);
            return request.MacAlgorithms;
        }

        /// <summary>
        /// Reads a symbolic link's target. Versions below 3 are refused with 1103 before anything
        /// is sent.
        /// </summary>
        private void ProcessReadLink(SessionContext request)
        {
            try
            {
                switch (request.ReadTimeout)
                {
                    case 0:
                        if (_sftpVersion < 3)
                        {
                            throw new SftpException(1103, "Not supported for SFTP version " + _sftpVersion.ToString());
                        }

                        SftpPacket readLinkPacket = FileHelpers.CreateHeader(19);
                        readLinkPacket.Q(request.HomeDirectory, ((SessionBase)GetOwner()).GetCharset());
                        int readLinkId = SendPacket(readLinkPacket);
                        request.AddRequestId(readLinkId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        // Status 5 gets past CheckResponse only to be turned into error 1106 with
                        // a message naming the link.
                        CheckResponse(response, 104, 5, responseId, "Read link.");
                        if (response.k(5) == 5)
                        {
                            string message = "Cannot resolve symbol link \"" + request.HomeDirectory + "\": link target does not exist.";
                            throw new SftpException(1106, message);
                        }

                        response.N();
                        request.MacAlgorithms = response.Vf(((SessionBase)GetOwner()).GetCharset());
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Blocking open of a directory handle, kept in _openHandle and replacing any earlier one
        /// until CloseDirectoryHandle.
        /// </summary>
        public void OpenDirectoryHandle(string path)
        {
            SessionContext request = CreateRequest(23);
            request.HomeDirectory = path;
            WaitForRequest(request);
        }

        /// <summary>
        /// Sends a single open-directory request and stores the resulting handle; no start or end
        /// notifications are made.
        /// </summary>
        private void ProcessOpenDirectory(SessionContext request)
        {
            try
            {
                switch (request.ReadTimeout)
                {
                    case 0:
                        SftpPacket openDirPacket = FileHelpers.CreateHeader(11);
                        openDirPacket.Q(request.HomeDirectory, ((SessionBase)GetOwner()).GetCharset());
                        int openDirId = SendPacket(openDirPacket);
                        request.AddRequestId(openDirId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        CheckResponse(response, 102, 0, responseId, "Open remote directory");
                        // The handle goes to the session field rather than the request, so only
                        // one directory handle is held at a time.
                        _openHandle = response.AA();
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Opens a remote file and returns the value read with AA() from the reply; the caller
        /// keeps it and passes it to CloseFileHandle when done.
        /// </summary>
        public byte[] OpenFileHandle(string directory, string fileName, bool forWrite)
        {
            SessionContext request = CreateRequest(24);
            request.HomeDirectory = directory;
            request.UserName = fileName;
            // IsTrusted carries forWrite and selects open mode 4 instead of 3.
            request.IsTrusted = forWrite;
            WaitForRequest(request);
            return request.SessionBuffer;
        }

        /// <summary>
        /// Single open with the mode chosen by IsTrusted, offset 0 and the transfer-mode, overwrite
        /// and path-style settings copied by ApplyRequestSettings.
        /// </summary>
        private void ProcessOpenFile(SessionContext request)
        {
            try
            {
                switch (request.ReadTimeout)
                {
                    case 0:
                        SftpPacket openPacket = FileHelpers.CreateRequest(request.HomeDirectory, request.UserName, request.IsTrusted ? 4 : 3, 0, _sftpVersion, request.ExtensionCount, request.IsReadOnly, request.IsCompressed, "\\", ((ICharsetProvider)(GetOwner())).D());
                        int openId = SendPacket(openPacket);
                        request.AddRequestId(openId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        CheckResponse(response, 102, 0, responseId, "Open remote file");
                        request.SessionBuffer = response.AA();
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Closes the handle held by OpenDirectoryHandle.
        /// </summary>
        public void CloseDirectoryHandle()
        {
            SessionContext request = CreateRequest(25);
            request.SessionBuffer = _openHandle;
            WaitForRequest(request);
            // Cleared only after the close succeeds; a failing close throws from WaitForRequest
            // first and leaves the handle in place.
            _openHandle = null;
        }

        /// <summary>
        /// Closes a handle from OpenFileHandle; the wait throws if the server reports an error.
        /// </summary>
        public void CloseFileHandle(byte[] handle)
        {
            SessionContext request = CreateRequest(25);
            request.SessionBuffer = handle;
            WaitForRequest(request);
        }

        /// <summary>
        /// Sends a close for SessionBuffer and finishes after its status; shared by the directory
        /// and file close calls.
        /// </summary>
        private void ProcessCloseHandle(SessionContext request)
        {
            try
            {
                switch (request.ReadTimeout)
                {
                    case 0:
                        SftpPacket closePacket = FileHelpers.CreateHeader(4);
                        closePacket.VQ(request.SessionBuffer);
                        int closeId = SendPacket(closePacket);
                        request.AddRequestId(closeId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        CheckResponse(response, 101, 0, responseId, "Close Handle");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Operation code 16 for the current directory; the figures are read afterwards through
        /// GetFreeSpace and GetTotalSpace.
        /// </summary>
        public string QueryFileSystemSpace(bool async)
        {
            SessionContext request = CreateRequest(16);
            request.HomeDirectory = _currentDirectory;
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// Fills _freeSpace and _totalSpace. The statvfs extension is tried first; only if it fails
        /// is the "space-available" extension sent.
        /// </summary>
        private void ProcessSpaceQuery(SessionContext request)
        {
            try
            {
                switch (request.ReadTimeout)
                {
                    case 0:
                        SftpPacket statvfsPacket = FileHelpers.CreateHeader(200);
                        // Type 200 requests name the extension before its arguments.
                        statvfsPacket.Vc("statvfs@openssh.com");
                        statvfsPacket.Q(request.HomeDirectory, ((SessionBase)GetOwner()).GetCharset());
                        int statvfsId = SendPacket(statvfsPacket);
                        request.AddRequestId(statvfsId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int statvfsResponseId = request.PeekRequestId();
                        SftpPacket statvfsResponse = request.PeekPacket();
                        try
                        {
                            CheckResponse(statvfsResponse, 201, 0, statvfsResponseId, "Statvfs");
                            // The reply fields are read in order; the second field and the seven
                            // after the free-block count are read and ignored.
                            long blockSize = 0;
                            long totalBlocks = 0;
                            long freeBlocks = 0;
                            blockSize = statvfsResponse.z();
                            statvfsResponse.z();
                            totalBlocks = statvfsResponse.z();
                            freeBlocks = statvfsResponse.z();
                            statvfsResponse.z();
                            statvfsResponse.z();
                            statvfsResponse.z();
                            statvfsResponse.z();
                            statvfsResponse.z();
                            statvfsResponse.z();
                            statvfsResponse.z();
                            // Example: block size 4096 with 1000 free and 5000 total blocks gives
                            // 4096000 bytes free and 20480000 bytes total.
                            _freeSpace = freeBlocks * blockSize;
                            _totalSpace = totalBlocks * blockSize;
                            request.ReadTimeout = 11;
                            goto case 11;
                        }
                        catch (SftpException statvfsError)
                        {
                            // A statvfs failure zeroes the figures, is reported through OnError
                            // and makes the fallback request run.
                            this._freeSpace = _totalSpace = 0;
                            _callbacks.OnError(statvfsError.GetHashCode(), statvfsError.J());
                            request.LastError = statvfsError;
                        }

                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // LastError set by the catch above is what selects the fallback in state
                        // 3.
                        if (request.LastError != null)
                        {
                            request.ReadTimeout = 3;
                        }
                        else
                        {
                            request.ReadTimeout = 11;
                            goto case 11;
                        }

                        goto case 3;
                    case 3:
                        // Fallback request for servers without statvfs, sent for the same
                        // directory.
                        SftpPacket spacePacket = FileHelpers.CreateHeader(200);
                        spacePacket.Vc("space-available");
                        spacePacket.Q(request.HomeDirectory, ((SessionBase)GetOwner()).GetCharset());
                        int spaceId = SendPacket(spacePacket);
                        request.AddRequestId(spaceId);
                        request.ReadTimeout = 4;
                        goto case 4;
                    case 4:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int spaceResponseId = request.PeekRequestId();
                        SftpPacket spaceResponse = request.PeekPacket();
                        try
                        {
                            CheckResponse(spaceResponse, 201, 0, spaceResponseId, "Query avaliable space");
                            long bytesOnDevice = 0;
                            long unusedOnDevice = 0;
                            long bytesForUser = 0;
                            long unusedForUser = 0;
                            bytesOnDevice = spaceResponse.z();
                            unusedOnDevice = spaceResponse.z();
                            bytesForUser = spaceResponse.z();
                            unusedForUser = spaceResponse.z();
                            spaceResponse.N();
                            // Device-wide figures are preferred and per-user ones used when the
                            // device figure is 0; e.g. 0 unused on the device and 5000 for the
                            // user gives 5000 free.
                            _freeSpace = unusedOnDevice > 0 ? unusedOnDevice : unusedForUser;
                            _totalSpace = bytesOnDevice > 0 ? bytesOnDevice : bytesForUser;
                            // A successful fallback clears the statvfs error, so the request
                            // finishes without reporting it.
                            request.LastError = null;
                        }
                        catch (SftpException spaceError)
                        {
                            this._freeSpace = _totalSpace = 0;
                            request.LastError = spaceError;
                        }

                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        goto case 11;
                    case 11:
                        // An error still set at the end is thrown so the common handler reports it
                        // and finishes.
                        if (request.LastError != null) throw request.LastError;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Operation code 3: downloads the remote file to the download stream or the local path;
        /// async returns the operation id.
        /// </summary>
        public string DownloadFile(bool async)
        {
            SessionContext request = CreateRequest(3);
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// Both codes run ProcessUpload, which differs by code in the start state, the expected
        /// size, the starting offsets and the completion callback.
        /// </summary>
        public string UploadFile(bool append, bool async)
        {
            // append picks operation code 4, otherwise 5.
            SessionContext request = CreateRequest(append ? 4 : 5);
            if (async) return request.CertificatePath;
            WaitForRequest(request);
            return "";
        }

        /// <summary>
        /// Whole-file download. 0 prepares the local target and signals the start, 1-2 stat the
        /// remote file for its size, 3-4 open it at the resume offset, 5 keeps reads in flight, 6
        /// consumes replies and writes data out, 7-8 close. BytesReceived is the next offset to
        /// request and RetryCount the bytes actually received.
        /// </summary>
        private void ProcessDownload(SessionContext request)
        {
            try
            {
                if (request.LastError != null) throw request.LastError;
                switch (request.ReadTimeout)
                {
                    case 0:
                        // Reading starts at the resume offset copied from _startOffset.
                        request.BytesReceived = request.TimeoutTicks;
                        string[] startArgs = null;
                        try
                        {
                            // A caller stream is used as it stands; IsEnabled takes the value of
                            // GetCloseStreamAfterTransfer for it.
                            if (request.InputStream != null)
                            {
                                request.IsEnabled = _callbacks.GetCloseStreamAfterTransfer();
                            }
                            else
                            {
                                // Without a caller stream and with an empty local path there is no
                                // destination, and the data is only passed to the progress
                                // callback.
                                if (request.KeyExchangeAlgorithms.Length > 0)
                                {
                                    LocalFile localFile = new LocalFile(request.KeyExchangeAlgorithms);
                                    // IsReadOnly carries the overwrite setting: with it off and no
                                    // resume offset, localFile.P() being true aborts with 1108.
                                    if (!request.IsReadOnly && localFile.P() && request.TimeoutTicks == 0)
                                    {
                                        string existsMessage = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                                        throw new SftpException(1108, existsMessage);
                                    }

                                    // Resuming requires localFile.P() to be true; otherwise the
                                    // download aborts with 1107.
                                    if (request.TimeoutTicks > 0 && !localFile.P())
                                    {
                                        string missingMessage = "Cannot download file: LocalFile does not exist and StartByte > 0";
                                        throw new SftpException(1107, missingMessage);
                                    }

                                    try
                                    {
                                        request.InputStream = new FileOutputStream(request.KeyExchangeAlgorithms, (!request.IsReadOnly || request.TimeoutTicks > 0L));
                                    }
                                    catch (System.IO.IOException ioError)
                                    {
                                        string createMessage = "Cannot create file: " + SftpException.e(ioError);
                                        throw new SftpException(306, createMessage);
                                    }
                                }
                            }
                        }
                        catch (SftpException setupError)
                        {
                            // Streams opened so far are closed before the setup error is rethrown;
                            // a failure while closing is ignored so the original error is the one
                            // reported.
                            try
                            {
                                request.CloseStreams();
                            }
                            catch (SftpException)
                            {
                            }

                            throw setupError;
                        }

                        startArgs = new string[] { "" };
                        _callbacks.ForwardStartTransfer(request.CertificatePath, 1, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory, startArgs);
                        // _startOffset is consumed; later requests start at 0 unless it is set
                        // again.
                        _startOffset = 0;
                        request.ReadTimeout = 1;
                        goto case 1;
                    case 1:
                        string statPath = request.UserName;
                        if (!request.UserName.StartsWith(FileHelpers.NormalizeSeparator(request.IsCompressed, "\\"), System.StringComparison.Ordinal))
                        {
                            statPath = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, request.UserName);
                        }

                        // The same link setting as ProcessGetAttributes picks type 7 or 17.
                        SftpPacket statPacket = FileHelpers.CreateHeader(request.IsDisposed ? (byte)7 : (byte)17);
                        statPacket.Q(statPath, ((ICharsetProvider)(GetOwner())).D());
                        if (_sftpVersion >= 4)
                        {
                            statPacket.Vp(0xffff);
                        }

                        int statId = SendPacket(statPacket);
                        request.AddRequestId(statId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int statResponseId = request.PeekRequestId();
                        SftpPacket statResponse = request.PeekPacket();
                        CheckResponse(statResponse, 105, 0, statResponseId, "Get file properties");
                        request.Attributes = new SftpAttributes(statResponse, _sftpVersion);
                        // Attributes.ModifiedTime becomes LastActivityTicks, the end offset the
                        // read loop aims for; 0 switches to one read per pass with no known end.
                        if (request.Attributes != null) request.LastActivityTicks = request.Attributes.ModifiedTime;
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 3;
                        goto case 3;
                    case 3:
                        SftpPacket openPacket = FileHelpers.CreateRequest(request.HomeDirectory, request.UserName, 3, request.TimeoutTicks, _sftpVersion, request.ExtensionCount, request.IsReadOnly, request.IsCompressed, "\\", ((ICharsetProvider)(GetOwner())).D());
                        int openId = SendPacket(openPacket);
                        request.AddRequestId(openId);
                        request.ReadTimeout = 4;
                        goto case 4;
                    case 4:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int openResponseId = request.PeekRequestId();
                        SftpPacket openResponse = request.PeekPacket();
                        CheckResponse(openResponse, 102, 0, openResponseId, "Open remote file");
                        request.SessionKey = openResponse.AA();
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 5;
                        goto case 5;
                    case 5:
                        // Keeps issuing reads while fewer than DirBufferSize are in flight and the
                        // end offset has not yet been requested. Example: end 100000, chunk 32768,
                        // eight allowed: reads at 0, 32768 and 65536 of 32768 bytes and one at
                        // 98304 of 1696, then the loop stops.
                        while (!(request.GetRequestIdCount() >= request.DirBufferSize || request.BytesReceived >= request.LastActivityTicks) || request.LastActivityTicks == 0)
                        {
                            // The chunk is the full buffer size unless less remains before the
                            // end; with an unknown end it is the full buffer size.
                            int chunkSize = (int)(request.LastActivityTicks == 0 || request.MaxRetries < (request.LastActivityTicks - request.BytesReceived) ? request.MaxRetries : (request.LastActivityTicks - request.BytesReceived));
                            SftpPacket readPacket = FileHelpers.CreateWriteRequest(request.SessionKey, request.BytesReceived, chunkSize);
                            int readId = SendPacket(readPacket);
                            // BytesReceived moves on by the requested size, not by what arrives,
                            // so it marks how far reads have been issued.
                            request.BytesReceived += chunkSize;
                            request.AddRequestId(readId);
                            if (request.LastActivityTicks == 0)
                            {
                                break;
                            }
                        }

                        request.ReadTimeout = 6;
                        goto case 6;
                    case 6:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int readResponseId = request.PeekRequestId();
                        SftpPacket readResponse = request.PeekPacket();
                        // Status 1 is accepted as a normal answer alongside data replies.
                        CheckResponse(readResponse, 103, 1, readResponseId, "Read remote file");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        bool[] cancel = null;
                        if (readResponse.V(0) == 103)
                        {
                            bool limitReached = false;
                            int dataLength = readResponse.N();
                            byte[] data = readResponse.VR(dataLength);
                            // With a byte limit in StartTicks, the chunk that crosses it goes
                            // through StringHelper.TR with the remaining allowance and
                            // limitReached is set. Example: limit 50000 with 40000 received keeps
                            // 10000 bytes of a 32768-byte chunk.
                            if (request.StartTicks > 0 && data.Length + request.RetryCount > request.StartTicks)
                            {
                                data = StringHelper.TR(data, 0, (int)(request.StartTicks - request.RetryCount));
                                limitReached = true;
                            }

                            // RetryCount counts delivered bytes and drives both the percentage and
                            // the limit check.
                            request.RetryCount += data.Length;
                            DataStream output = request.InputStream;
                            if (output != null)
                            {
                                try
                                {
                                    // Transfer mode 1 with valid line-ending patterns writes
                                    // through FileHelpers.ReplaceBytes; otherwise the data goes to
                                    // output.Hc.
                                    if (request.ExtensionCount == 1 && FileHelpers.IsPatternValid(request.ReadBuffer, request.WriteBuffer))
                                        FileHelpers.ReplaceBytes(output, data, request.WriteBuffer, request.ReadBuffer);
                                    else
                                        output.Hc(data);
                                }
                                catch (System.IO.IOException writeError)
                                {
                                    throw new SftpException(304, "Cannot write LocalFile: " + SftpException.e(writeError));
                                }
                            }

                            // Percent compares delivered bytes with the expected size, e.g. 25000
                            // of 100000 gives 25; -1 when the size is unknown.
                            int percent = request.LastActivityTicks != 0 ? (int)(((double)request.RetryCount / request.LastActivityTicks) * 100) : -1;
                            cancel = new bool[] { limitReached };
                            _callbacks.ForwardTransfer(request.CertificatePath, 1, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory, request.RetryCount, percent, data, cancel);
                        }
                        else if (GetPacketType(readResponse) == 101)
                        {
                            // A status reply with k(5) equal to 1 moves straight to the close,
                            // even with other reads still in flight.
                            if (readResponse.k(5) == 1)
                            {
                                request.ReadTimeout = 7;
                                goto case 7;
                            }
                        }

                        // Once every read is answered, the transfer closes if the callback set
                        // cancel or the end offset has been requested; otherwise state 5 issues
                        // more reads.
                        if (request.GetRequestIdCount() == 0)
                        {
                            if (cancel[0] || request.BytesReceived == request.LastActivityTicks)
                            {
                                request.ReadTimeout = 7;
                                goto case 7;
                            }
                            else
                            {
                                request.ReadTimeout = 5;
                            }

                            goto case 5;
                        }

                        // Other replies are still due; the next pass resumes in state 6.
                        break;
                    case 7:
                        SftpPacket closePacket = FileHelpers.CreateHeader(4);
                        closePacket.VQ(request.SessionKey);
                        int closeId = SendPacket(closePacket);
                        request.AddRequestId(closeId);
                        request.ReadTimeout = 8;
                        goto case 8;
                    case 8:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int closeResponseId = request.PeekRequestId();
                        SftpPacket closeResponse = request.PeekPacket();
                        CheckResponse(closeResponse, 101, 0, closeResponseId, "Close file handle");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                request.CloseStreams();
                // Errors with code 1103, the code CheckResponse uses for failing statuses, lead to
                // LocalFile.t() on the local path.
                if (request.LastError != null && request.LastError.S() == 1103)
                {
                    LocalFile partialFile = new LocalFile(request.KeyExchangeAlgorithms);
                    partialFile.t();
                }

                _callbacks.ForwardEndTransfer(request.CertificatePath, 1, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory);
                // IsClosing carries the preserve-timestamps setting; the remote AllocationSize,
                // Size and CreateTime are passed as the modified, accessed and created times.
                if (request.IsClosing && request.Attributes != null)
                    this.SetLocalFileTimes(request.KeyExchangeAlgorithms, request.Attributes.AllocationSize, request.Attributes.Size, request.Attributes.CreateTime);
                if (!StringHelper.AN(request.CertificatePath))
                {
                    int errorCode = request.LastError == null ? 0 : request.LastError.S();
                    string errorText = request.LastError == null ? "" : request.LastError.J();
                    _callbacks.OnDownloadComplete(request.CertificatePath, errorCode, errorText, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory);
                }

                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Whole-file upload for codes 4 and 5. 0 opens the source and signals the start, ending
        /// the pass; code 5 then stats the remote file (1-2) while code 4 goes straight to the open
        /// (3-4). 5 reads chunks and keeps writes in flight, 6 takes their statuses, 7-8 close, and
        /// 9-10 copy local times when timestamps are preserved.
        /// </summary>
        private void ProcessUpload(SessionContext request)
        {
            try
            {
                if (request.LastError != null) throw request.LastError;
                switch (request.ReadTimeout)
                {
                    case 0:
                        long[] fileSize = new long[1];
                        DataStream uploadSource = null;
                        try
                        {
                            if (request.OutputStream == null)
                            {
                                // The one-element array receives the local file's size from
                                // TransferState.OpenForUpload.
                                uploadSource = TransferState.OpenForUpload(request.KeyExchangeAlgorithms, fileSize, request.TimeoutTicks);
                            }
                        }
                        catch (SftpException openError)
                        {
                            if (uploadSource != null)
                            {
                                try
                                {
                                    uploadSource.Hn();
                                }
                                catch (System.IO.IOException)
                                {
                                }
                            }

                            throw openError;
                        }

                        // Writes start at the resume offset; code 5 replaces this with the remote
                        // size once the stat has answered.
                        request.BytesReceived = request.TimeoutTicks;
                        // Code 4 opens right away; code 5 first needs the remote size.
                        if (request.MaxPacketSize == 4) request.ReadTimeout = 3;
                        else if (request.MaxPacketSize == 5) request.ReadTimeout = 1;
                        try
                        {
                            if (request.OutputStream != null)
                            {
                                try
                                {
                                    // A caller stream gets HY(TimeoutTicks) when resuming; an
                                    // IOException becomes error 305.
                                    if (request.TimeoutTicks > 0) request.OutputStream.HY(request.TimeoutTicks);
                                }
                                catch (System.IO.IOException)
                                {
                                    throw new SftpException(305,
                                        "Failed to skip '" + request.TimeoutTicks.ToString() + "' bytes for upload stream.");
                                }

                                // Whether a caller stream is closed at the end comes from
                                // GetCloseStreamAfterTransfer, while a stream opened here is
                                // marked for closing.
                                request.IsEnabled = _callbacks.GetCloseStreamAfterTransfer();
                                try
                                {
                                    // For code 4 the expected total is HA() of the stream plus the
                                    // resume offset; an exception leaves LastActivityTicks as it
                                    // was.
                                    request.LastActivityTicks = request.OutputStream.HA() + (request.MaxPacketSize == 4 ? request.TimeoutTicks : 0);
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                            else
                            {
                                request.OutputStream = uploadSource;
                                request.IsEnabled = true;
                                // Example: a 10000-byte file with offset 4000: code 4 expects
                                // 10000 with progress starting at 4000, code 5 expects 6000.
                                request.LastActivityTicks = fileSize[0] - (request.MaxPacketSize == 4 ? 0 : request.TimeoutTicks);
                            }

                            // Progress for code 4 starts at the resume offset so the percentage
                            // covers the whole file.
                            if (request.MaxPacketSize == 4) request.ConnectedTicks = request.TimeoutTicks;
                        }
                        catch (SftpException setupError)
                        {
                            try
                            {
                                request.CloseStreams();
                            }
                            catch (SftpException)
                            {
                            }

                            throw setupError;
                        }

                        string[] startArgs = new string[] { "" };
                        _callbacks.ForwardStartTransfer(request.CertificatePath, 0, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory, startArgs);
                        break;
                    case 1:
                        string statPath = request.UserName;
                        if (!request.UserName.StartsWith(FileHelpers.NormalizeSeparator(request.IsCompressed, "\\"), System.StringComparison.Ordinal))
                        {
                            statPath = FileHelpers.CombinePath(request.IsCompressed, request.HomeDirectory, request.UserName);
                        }

                        SftpPacket statPacket = FileHelpers.CreateHeader(17);
                        statPacket.Q(statPath, ((ICharsetProvider)(GetOwner())).D());
                        if (_sftpVersion >= 4)
                        {
                            statPacket.Vp(0xffff);
                        }

                        int statId = SendPacket(statPacket);
                        request.AddRequestId(statId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int statResponseId = request.PeekRequestId();
                        SftpPacket statResponse = request.PeekPacket();
                        try
                        {
                            // A failed stat is ignored; code 5 then appends from the resume offset
                            // instead of the remote size.
                            CheckResponse(statResponse, 105, 0, statResponseId, "Get file properties");
                            request.Attributes = new SftpAttributes(statResponse, _sftpVersion);
                        }
                        catch (SftpException)
                        {
                        }

                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 3;
                        goto case 3;
                    case 3:
                        SftpPacket openPacket = FileHelpers.CreateRequest(request.HomeDirectory, request.UserName, request.MaxPacketSize, request.TimeoutTicks, _sftpVersion, request.ExtensionCount, request.IsReadOnly, request.IsCompressed, "\\", ((ICharsetProvider)(GetOwner())).D());
                        int openId = SendPacket(openPacket);
                        request.AddRequestId(openId);
                        request.ReadTimeout = 4;
                        goto case 4;
                    case 4:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int openResponseId = request.PeekRequestId();
                        SftpPacket openResponse = request.PeekPacket();
                        CheckResponse(openResponse, 102, 0, openResponseId, "Open remote file");
                        request.SessionKey = openResponse.AA();
                        // For code 5 the remote Attributes.ModifiedTime becomes the first write
                        // offset.
                        if (request.MaxPacketSize == 5 && request.Attributes != null)
                        {
                            request.BytesReceived = request.Attributes.ModifiedTime;
                        }

                        // _startOffset is consumed here, as in downloads.
                        _startOffset = 0;
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 5;
                        goto case 5;
                    case 5:
                        // Keeps up to DirBufferSize writes in flight, reading one local chunk per
                        // write.
                        while (request.GetRequestIdCount() < request.DirBufferSize)
                        {
                            // Real-time mode: the idle deadline in KeyStore is set PendingRequests
                            // seconds ahead on the first chunk.
                            if (request.IsAuthenticated && request.KeyStore == null)
                            {
                                request.KeyStore = new ZonedDateTime().AddSeconds(request.PendingRequests);
                            }

                            // A new buffer of MaxRetries bytes per chunk, so the ChallengeBytes
                            // later passed to ForwardTransfer is the most recently read chunk, not
                            // necessarily the one just acknowledged.
                            request.ChallengeBytes = new byte[request.MaxRetries];
                            int bytesRead;
                            try
                            {
                                bytesRead = request.OutputStream.Tx(request.ChallengeBytes, 0, request.ChallengeBytes.Length);
                            }
                            catch (System.IO.IOException readError)
                            {
                                throw new SftpException(305, "Cannot read LocalFile: " + SftpException.e(readError));
                            }
                            // No new data: in real-time mode before the deadline the loop reads
                            // again at once without waiting.
                            if (!(bytesRead > 0))
                            {
                                // KeyStore comparing later than now means the idle limit has not
                                // yet passed.
                                if (request.IsAuthenticated && request.KeyStore.CompareWith(ZonedDateTime.CreateNow()) > 0)
                                {
                                    continue;
                                }


                                // With nothing in flight the upload closes; otherwise the
                                // remaining statuses are collected first.
                                if (request.GetRequestIdCount() == 0)
                                {
                                    request.ReadTimeout = 7;
                                    goto case 7;
                                }
                                else
                                {
                                    request.ReadTimeout = 6;
                                }

                                goto case 6;
                            }

                            // Each write goes to BytesReceived, the remote offset, with transfer
                            // mode and line-ending pairs passed for conversion.
                            SftpPacket writePacket = FileHelpers.CreateDataRequest(request.SessionKey, request.BytesReceived, request.ChallengeBytes, 0, bytesRead, request.ExtensionCount, request.ReadBuffer, request.WriteBuffer);
                            int writeId = SendPacket(writePacket);
                            request.AddRequestId(writeId);
                            request.BytesReceived += bytesRead;
                            // ConnectedTicks counts bytes sent for the percentage; for code 4 it
                            // started at the resume offset.
                            request.ConnectedTicks += bytesRead;
                        }

                        request.ReadTimeout = 6;
                        goto case 6;
                    case 6:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int writeResponseId = request.PeekRequestId();
                        SftpPacket writeResponse = request.PeekPacket();
                        CheckResponse(writeResponse, 101, 0, writeResponseId, "Write remote file");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // Percent is sent bytes over the expected total, e.g. 49152 of 98304 gives
                        // 50; -1 in real-time mode or when the total is 0.
                        int percent = (request.LastActivityTicks != 0x00 && !request.IsAuthenticated)
                            ? (int)(((double)request.ConnectedTicks / request.LastActivityTicks) * 100)
                            : -1;
                        bool[] cancel = new bool[1];
                        _callbacks.ForwardTransfer(request.CertificatePath, 0, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory, request.ConnectedTicks, percent, request.ChallengeBytes, cancel);
                        // Each acknowledged write in real-time mode renews the idle deadline.
                        if (request.IsAuthenticated)
                        {
                            request.KeyStore = new ZonedDateTime().AddSeconds(request.PendingRequests);
                        }

                        if (request.GetRequestIdCount() == 0)
                        {
                            // When nothing is in flight the upload closes if the callback set
                            // cancel or, outside real-time mode, the expected total has been sent;
                            // otherwise state 5 reads more.
                            if (cancel[0] || (request.ConnectedTicks == request.LastActivityTicks && !request.IsAuthenticated))
                            {
                                request.ReadTimeout = 7;
                                goto case 7;
                            }
                            else
                            {
                                request.ReadTimeout = 5;
                            }

                            goto case 5;
                        }

                        break;
                    case 7:
                        SftpPacket closePacket = FileHelpers.CreateHeader(4);
                        closePacket.VQ(request.SessionKey);
                        int closeId = SendPacket(closePacket);
                        request.AddRequestId(closeId);
                        request.ReadTimeout = 8;
                        goto case 8;
                    case 8:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int closeResponseId = request.PeekRequestId();
                        SftpPacket closeResponse = request.PeekPacket();
                        CheckResponse(closeResponse, 101, 0, closeResponseId, "Close file handle");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // A close that passed CheckResponse goes on to copy local times when
                        // IsClosing is set, otherwise finishes.
                        if (GetPacketType(closeResponse) == 101)
                        {
                            if (request.IsClosing)
                            {
                                request.ReadTimeout = 9;
                                goto case 9;
                            }
                            else
                            {
                                request.ReadTimeout = 11;
                                goto case 11;
                            }
                        }

                        break;
                    case 9:
                        // Builds a set-stat from the local file's times, by handle from version 4
                        // or by path before that.
                        SftpPacket setTimesPacket = CreateSetTimesRequest(request);
                        int setTimesId = SendPacket(setTimesPacket);
                        request.AddRequestId(setTimesId);
                        request.ReadTimeout = 10;
                        goto case 10;
                    case 10:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int setTimesResponseId = request.PeekRequestId();
                        SftpPacket setTimesResponse = request.PeekPacket();
                        CheckResponse(setTimesResponse, 101, 0, setTimesResponseId, "Set file properties");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                // Streams are closed on success and failure alike, before the end notification.
                request.CloseStreams();
                _callbacks.ForwardEndTransfer(request.CertificatePath, 0, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory);
                if (!StringHelper.AN(request.CertificatePath))
                {
                    int errorCode = request.LastError == null ? 0 : request.LastError.S();
                    string errorText = request.LastError == null ? "" : request.LastError.J();
                    // Code 5 reports OnAppendComplete and code 4 OnUploadComplete.
                    if (request.MaxPacketSize == 5) _callbacks.OnAppendComplete(request.CertificatePath, errorCode, errorText, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory);
                    if (request.MaxPacketSize == 4) _callbacks.OnUploadComplete(request.CertificatePath, errorCode, errorText, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory);
                }

                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Both roles switch on this value to route requests and replies.
        /// </summary>
        protected internal byte GetPacketType(SftpPacket packet)
        {
            return packet.V(0);
        }

        /// <summary>
        /// Server-side status reply carrying the request id, the code, the text from
        /// FileHelpers.GetErrorMessage and the language tag.
        /// </summary>
        private void SendStatus(int requestId, int status)
        {
            string message = FileHelpers.GetErrorMessage(status);
            SftpPacket packet = FileHelpers.CreateHeader(101);
            packet.J(5, requestId);
            packet.Vp(status);
            packet.Q(message, "UTF-8");
            // _languageTag is never changed here, so the tag sent is the empty string.
            packet.Vc(_languageTag);
            SendPacket(packet);
        }

        /// <summary>
        /// Server-side version negotiation: the agreed version is the smaller of the client's and
        /// _requestedVersion. Example: a client offering 6 against 3 agrees on 3 and sends no
        /// extension.
        /// </summary>
        private void HandleInit(SftpPacket packet)
        {
            int clientVersion = packet.N();
            // A version of 0 or below is treated as 1, so the agreed version is at least 1
            // whenever _requestedVersion is.
            if (clientVersion <= 0)
            {
                clientVersion = 1;
            }

            _serverSideVersion = System.Math.Min(clientVersion, _requestedVersion);
            GetOwner().LogInfo("Negotiated SFTP protocol draft version: " + _serverSideVersion.ToString());
            packet = FileHelpers.CreateHeader(2);
            packet.Vp(_serverSideVersion);
            // Above 3 the reply carries the newline extension with this side's line ending.
            if (_serverSideVersion > 3)
            {
                packet.Vc("newline");
                packet.Vc(StringHelper.AI(_newline));
            }

            SendPacket(packet);
        }

        private void HandleRealPath(SftpPacket packet)
        {
            return;
        }

        /// <summary>
        /// Opens a directory through IFileListOps: status 0 replies with the handle string,
        /// anything else with a status reply.
        /// </summary>
        private void HandleOpenDirectory(SftpPacket packet)
        {
            int requestId = packet.N();
            string path = packet.Vf("UTF-8");
            string[] handle = new string[] { "" };
            int[] status = new int[1];
            // Without _fileOps the status stays 0 and an empty handle string is sent.
            if (_fileOps != null) _fileOps.ListDirectory(path, handle, status);
            if (status[0] == 0)
            {
                SftpPacket reply = FileHelpers.CreateHeader(102);
                reply.J(5, requestId);
                reply.Vc(handle[0]);
                SendPacket(reply);
            }
            else
            {
                SendStatus(requestId, status[0]);
            }
        }

        private void HandleReadDirectory(SftpPacket packet)
        {
            return;
        }

        /// <summary>
        /// Replies with a status in every case: the one CloseFile sets, or 0 without _fileOps.
        /// </summary>
        private void HandleClose(SftpPacket packet)
        {
            int requestId = packet.N();
            string handle = packet.AW();
            int[] status = new int[1];
            if (_fileOps != null) _fileOps.CloseFile(handle, status);
            SendStatus(requestId, status[0]);
        }

        /// <summary>
        /// Shared by types 7, 8 and 17; attributes are filled by StatPath and written in the agreed
        /// version's layout.
        /// </summary>
        private void HandleStat(SftpPacket packet)
        {
            int requestId = packet.N();
            string path = packet.Vf("UTF-8");
            // Up to version 3 there is no flags field, so every attribute is asked for.
            int flags = 0xffff;
            if (_serverSideVersion > 3)
            {
                flags = packet.N();
            }

            // Only type 8 sets byHandle.
            bool byHandle = GetPacketType(packet) == 8;
            int[] status = new int[1];
            SftpAttributes attributes = new SftpAttributes();
            if (_fileOps != null) _fileOps.StatPath(path, byHandle, flags, attributes, status);
            if (status[0] == 0)
            {
                SftpPacket reply = FileHelpers.CreateHeader(105);
                reply.J(5, requestId);
                attributes.WriteTo(reply, _serverSideVersion);
                SendPacket(reply);
            }
            else
            {
                SendStatus(requestId, status[0]);
            }
        }

        private void HandleRemove(SftpPacket packet)
        {
            int requestId = packet.N();
            string path = packet.Vf("UTF-8");
            int[] status = new int[1];
            if (_fileOps != null) _fileOps.RemoveDirectory(path, status);
            SendStatus(requestId, status[0]);
        }

        /// <summary>
        /// From version 4 a flags field follows the two paths; earlier versions pass 0.
        /// </summary>
        private void HandleRename(SftpPacket packet)
        {
            int requestId = packet.N();
            string oldPath = packet.Vf("UTF-8");
            string newPath = packet.Vf("UTF-8");
            int flags = 0;
            if (_serverSideVersion > 3)
            {
                flags = packet.N();
            }

            int[] status = new int[1];
            if (_fileOps != null) _fileOps.RenameFile(oldPath, newPath, flags, status);
            SendStatus(requestId, status[0]);
        }

        private void HandleRemoveDirectory(SftpPacket packet)
        {
            int requestId = packet.N();
            string path = packet.Vf("UTF-8");
            int[] status = new int[1];
            if (_fileOps != null) _fileOps.DeleteFile(path, status);
            SendStatus(requestId, status[0]);
        }

        private void HandleMakeDirectory(SftpPacket packet)
        {
            int requestId = packet.N();
            string path = packet.Vf("UTF-8");
            SftpAttributes attributes = new SftpAttributes(packet, _serverSideVersion);
            int[] status = new int[1];
            if (_fileOps != null) _fileOps.CreateDirectory(path, attributes, status);
            SendStatus(requestId, status[0]);
        }

        /// <summary>
        /// Shared by types 9 and 10; only 10 sets byHandle, and the status reply carries whatever
        /// SetFileAttributes reports.
        /// </summary>
        private void HandleSetStat(SftpPacket packet)
        {
            int requestId = packet.N();
            string path = packet.Vf("UTF-8");
            bool byHandle = GetPacketType(packet) == 10;
            SftpAttributes attributes = new SftpAttributes(packet, _serverSideVersion);
            int[] status = new int[1];
            if (_fileOps != null) _fileOps.SetFileAttributes(path, byHandle, attributes, status);
            SendStatus(requestId, status[0]);
        }

        /// <summary>
        /// Opens a file through IFileListOps and replies with the handle string or a status.
        /// </summary>
        private void HandleOpen(SftpPacket packet)
        {
            int requestId = packet.N();
            string path = packet.Vf("UTF-8");
            int desiredAccess = 0;
            // From version 5 a desired-access field comes before the flags; earlier versions pass
            // 0.
            if (_serverSideVersion >= 5)
            {
                desiredAccess = packet.N();
            }

            int flags = packet.N();
            SftpAttributes attributes = new SftpAttributes(packet, _serverSideVersion);
            int[] status = new int[1];
            string[] handle = new string[] { "" };
            if (_fileOps != null) _fileOps.OpenFile(path, desiredAccess, flags, attributes, handle, status);
            if (status[0] == 0)
            {
                SftpPacket reply = FileHelpers.CreateHeader(102);
                reply.J(5, requestId);
                reply.Vc(handle[0]);
                SendPacket(reply);
            }
            else
            {
                SendStatus(requestId, status[0]);
            }
        }

        /// <summary>
        /// Reads through IFileListOps and replies with only the bytes actually read.
        /// </summary>
        private void HandleRead(SftpPacket packet)
        {
            int requestId = packet.N();
            string handle = packet.AW();
            long offset = packet.z();
            int length = System.Math.Max(0, System.Math.Min(packet.N(), 131072)); // at most the largest block (SetBufferSize); the client asks again for the rest
            int[] status = new int[1];
            byte[] buffer = new byte[length];
            // Without _fileOps nothing is read and status stays 0, so an empty data reply is sent.
            int bytesRead = _fileOps == null ? 0 : _fileOps.ReadFile(handle, offset, length, buffer, status);
            if (status[0] == 0)
            {
                SftpPacket reply = FileHelpers.CreateHeader(103);
                reply.J(5, requestId);
                // bytesRead limits the reply, so a short read at the end of a file returns fewer
                // bytes than asked.
                reply.U(buffer, 0, bytesRead);
                SendPacket(reply);
            }
            else
            {
                SendStatus(requestId, status[0]);
            }
        }

        /// <summary>
        /// Writes the received data at the given offset through IFileListOps and answers with its
        /// status.
        /// </summary>
        private void HandleWrite(SftpPacket packet)
        {
            int requestId = packet.N();
            string handle = packet.AW();
            long offset = packet.z();
            byte[] data = packet.AA();
            int[] status = new int[1];
            if (_fileOps != null) _fileOps.WriteFile(handle, data, offset, status);
            SendStatus(requestId, status[0]);
        }

        private void HandleExtended(SftpPacket packet)
        {
        }

        /// <summary>
        /// Range-write steps, one per DispatchPending pass. Returns false while waiting for a reply
        /// so the dispatcher can pause. Exceptions are not caught here; they leave DispatchPending
        /// and reach UploadRange, which removes the request.
        /// </summary>
        private bool ProcessWriteChunk(SessionContext request)
        {
            bool ready = true;
            switch (request.ReadTimeout)
            {
                case 0:
                    // A cached handle skips straight to sending data.
                    if (request.SessionKey == null)
                    {
                        request.ReadTimeout = 1;
                        goto case 1;
                    }
                    else
                    {
                        request.ReadTimeout = 3;
                        goto case 3;
                    }
                case 1:
                    SftpPacket openPacket = FileHelpers.BuildRequest(request.HomeDirectory, request.UserName, request.MaxPacketSize, request.BytesReceived, _sftpVersion, _transferMode, 2, _windowsPaths, "\\", ((ICharsetProvider)(GetOwner())).D());
                    int openId = SendPacket(openPacket);
                    request.AddRequestId(openId);
                    request.ReadTimeout = 2;
                    break;
                case 2:
                    if (request.GetPacketCount() == 0)
                    {
                        ready = false;
                    }
                    else
                    {
                        int openResponseId = request.PeekRequestId();
                        bool openSucceeded = true;
                        SftpPacket openResponse = request.PeekPacket();
                        try
                        {
                            CheckResponse(openResponse, 102, 0, openResponseId, "Open remote file");
                        }
                        catch (SftpException openError)
                        {
                            // A failed open drops any cached entry and retries from state 1; once
                            // SequenceNumber exceeds 5 the error is thrown.
                            openSucceeded = false;
                            request.SequenceNumber++;
                            RemoveCachedFile(request.HomeDirectory, request.UserName);
                            if (request.SequenceNumber > 5) throw openError;
                        }

                        if (openSucceeded)
                        {
                            request.SequenceNumber = 0;
                            request.SessionKey = openResponse.AA();
                        }

                        request.RemoveRequestId();
                        request.DequeuePacket();
                        if (openSucceeded) request.ReadTimeout = 3;
                        else request.ReadTimeout = 1;
                        // The new handle is cached for writing under directory plus name, so the
                        // next range on the same file skips the open.
                        if (openSucceeded) CacheHandle(request.HomeDirectory + request.UserName, false, request.SessionKey);
                    }

                    break;
                case 3:
                    // At most five writes are in flight, independent of the max-pending setting
                    // used by whole-file transfers.
                    while (request.GetRequestIdCount() < 5 && request.ConnectedTicks < request.ErrorCount)
                    {
                        // Example: a 100000-byte range with _bufferSize 32768 sends 32768, 32768,
                        // 32768 and 1696 bytes from buffer offsets 0, 32768, 65536 and 98304.
                        int chunkLength = request.ErrorCount - (int)request.ConnectedTicks > _bufferSize ? _bufferSize : (request.ErrorCount - (int)request.ConnectedTicks);
                        SftpPacket dataPacket = FileHelpers.CreateDataRequest(request.SessionKey, (request.BytesReceived), request.ChallengeBytes, (int)request.ConnectedTicks, chunkLength, _transferMode, _localEol, _newline);
                        int dataId = SendPacket(dataPacket);
                        request.BytesReceived += chunkLength;
                        request.ConnectedTicks += chunkLength;
                        request.AddRequestId(dataId);
                    }

                    request.ReadTimeout = 4;
                    // With nothing in flight and every byte of the range sent, the request
                    // finishes here without waiting.
                    if (request.GetRequestIdCount() == 0 && request.ConnectedTicks == request.ErrorCount)
                    {
                        request.ReadTimeout = 99;
                        this.RemoveRequest(request);
                    }
                    break;
                case 4:
                    if (request.GetPacketCount() == 0)
                    {
                        ready = false;
                    }
                    else
                    {
                        int responseId = request.PeekRequestId();
                        // When the oldest outstanding id is below the k(1) id of the first queued
                        // reply, the step waits instead of checking that reply against the wrong
                        // id.
                        if (responseId < request.PeekPacket().k(1))
                        {
                            ready = false;
                        }
                        else
                        {
                            SftpPacket writeResponse = request.PeekPacket();
                            CheckResponse(writeResponse, 101, 0, responseId, "Write remote file");
                            request.RemoveRequestId();
                            request.DequeuePacket();
                            int percent = -1;
                            bool[] cancel = new bool[1];
                            try
                            {
                                // The offset and directory are visible to the progress callback
                                // only while it runs.
                                _currentTransferOffset = request.BytesSent;
                                _currentTransferPath = request.HomeDirectory;
                                _callbacks.ForwardTransfer(request.CertificatePath, 0, request.KeyExchangeAlgorithms, request.UserName, request.HomeDirectory, request.ConnectedTicks, percent, request.ChallengeBytes, cancel);
                            }
                            finally
                            {
                                _currentTransferOffset = 0;
                                _currentTransferPath = "";
                            }

                            // Once all writes are acknowledged the request finishes if the whole
                            // range went out, else returns to state 3 for the next batch.
                            if (request.GetRequestIdCount() == 0)
                            {
                                if (request.ConnectedTicks == request.ErrorCount)
                                {
                                    request.ReadTimeout = 99;
                                    this.RemoveRequest(request);
                                }
                                else
                                {
                                    request.ReadTimeout = 3;
                                }
                            }
                        }
                    }

                    break;
            }

            return ready;
        }

        /// <summary>
        /// Range-read counterpart of ProcessWriteChunk with the same open, retry and caching steps;
        /// data lands directly in the caller's buffer at RetryCount, so the buffer must hold the
        /// full length.
        /// </summary>
        private bool ProcessReadChunk(SessionContext request)
        {
            bool ready = true;
            switch (request.ReadTimeout)
            {
                case 0:
                    if (request.SessionKey == null)
                    {
                        request.ReadTimeout = 1;
                        goto case 1;
                    }
                    else
                    {
                        request.ReadTimeout = 3;
                        goto case 3;
                    }
                case 1:
                    SftpPacket openPacket = FileHelpers.CreateRequest(request.HomeDirectory, request.UserName, request.MaxPacketSize, request.BytesReceived, _sftpVersion, _transferMode, _overwrite, _windowsPaths, "\\", ((ICharsetProvider)(GetOwner())).D());
                    int openId = SendPacket(openPacket);
                    request.AddRequestId(openId);
                    request.ReadTimeout = 2;
                    break;
                case 2:
                    if (request.GetPacketCount() == 0)
                    {
                        ready = false;
                    }
                    else
                    {
                        int openResponseId = request.PeekRequestId();
                        bool openSucceeded = true;
                        SftpPacket openResponse = request.PeekPacket();
                        try
                        {
                            CheckResponse(openResponse, 102, 0, openResponseId, "Open remote file");
                        }
                        catch (SftpException openError)
                        {
                            openSucceeded = false;
                            RemoveCachedFile(request.HomeDirectory, request.UserName);
                            request.SequenceNumber++;
                            if (request.SequenceNumber > 5) throw openError;
                        }

                        if (openSucceeded)
                        {
                            request.SequenceNumber = 0;
                            request.SessionKey = openResponse.AA();
                        }

                        request.RemoveRequestId();
                        request.DequeuePacket();
                        if (openSucceeded) request.ReadTimeout = 3;
                        else request.ReadTimeout = 1;
                        if (openSucceeded) CacheHandle(request.HomeDirectory + request.UserName, true, request.SessionKey);
                    }

                    break;
                case 3:
                    // BytesReceived minus BytesSent is the amount already requested from the
                    // range.
                    while (request.GetRequestIdCount() < 5 && request.BytesReceived - request.BytesSent < request.ErrorCount)
                    {
                        // Example: offset 1000, length 50000, chunk 32768: reads 32768 bytes at
                        // 1000 and 17232 at 33768.
                        int chunkLength = (int)(_bufferSize < (request.ErrorCount + request.BytesSent - request.BytesReceived) ? _bufferSize : (request.ErrorCount + request.BytesSent - request.BytesReceived));
                        SftpPacket readPacket = FileHelpers.CreateWriteRequest(request.SessionKey, request.BytesReceived, chunkLength);
                        int readId = SendPacket(readPacket);
                        request.BytesReceived += chunkLength;
                        request.AddRequestId(readId);
                    }

                    request.ReadTimeout = 4;
                    break;
                case 4:
                    if (request.GetPacketCount() == 0)
                    {
                        ready = false;
                    }
                    else
                    {
                        int responseId = request.PeekRequestId();
                        // Replies are taken only in the order their requests were sent, which
                        // keeps the data in the buffer contiguous.
                        if (responseId < request.PeekPacket().k(1))
                        {
                            ready = false;
                        }
                        else
                        {
                            SftpPacket readResponse = request.PeekPacket();
                            CheckResponse(readResponse, 103, 1, responseId, "Read remote file");
                            // An end-of-file status adds nothing; RetryCount then stays below the
                            // length.
                            if (readResponse.V(0) == 103)
                            {
                                int dataLength = readResponse.N();
                                readResponse.P(request.ChallengeBytes, request.RetryCount, dataLength);
                                request.RetryCount += dataLength;
                            }

                            request.DequeuePacket();
                            request.RemoveRequestId();
                            // Finished when the buffer is full or every requested byte has been
                            // answered, which covers ranges that reach past the end of the file.
                            if (request.GetRequestIdCount() == 0)
                            {
                                if (request.RetryCount == request.ErrorCount || (request.BytesReceived - request.BytesSent == request.ErrorCount))
                                {
                                    request.ReadTimeout = 99;
                                    this.RemoveRequest(request);
                                }
                                else
                                {
                                    request.ReadTimeout = 3;
                                }
                            }
                        }
                    }

                    break;
            }

            return ready;
        }

        /// <summary>
        /// Adds "/" unless the path already ends with it or StringHelper.AN holds for it; "docs"
        /// becomes "docs/".
        /// </summary>
        private string EnsureTrailingSlash(string path)
        {
            return (StringHelper.AN(path) || path.EndsWith("/", System.StringComparison.Ordinal)) ? path : path + "/";
        }

        /// <summary>
        /// Blocking realpath; returns the server's canonical path, ending in a slash, or throws
        /// 1106 if the path does not exist.
        /// </summary>
        private string ResolvePath(string path)
        {
            SessionContext request = CreateRequest(22);
            request.HomeDirectory = path;
            WaitForRequest(request);
            return request.HomeDirectory;
        }

        /// <summary>
        /// Canonicalises HomeDirectory on the server and writes the result back into it.
        /// </summary>
        private void ProcessRealPath(SessionContext request)
        {
            try
            {
                switch (request.ReadTimeout)
                {
                    case 0:
                        SftpPacket realPathPacket = FileHelpers.CreateHeader(16);
                        realPathPacket.Q(request.HomeDirectory, ((ICharsetProvider)(GetOwner())).D());
                        // WindowSize comes from _realPathControl, 1 by default, so the control
                        // byte is added only when set to 2 or 3.
                        if (request.WindowSize == 2 || request.WindowSize == 3)
                        {
                            realPathPacket.VV((byte)request.WindowSize);
                        }

                        int realPathId = SendPacket(realPathPacket);
                        request.AddRequestId(realPathId);
                        request.ReadTimeout = 2;
                        goto case 2;
                    case 2:
                        if (request.GetPacketCount() == 0)
                        {
                            ((RecordingSession)GetOwner()).WaitUntilDeadline();
                            break;
                        }

                        int responseId = request.PeekRequestId();
                        SftpPacket response = request.PeekPacket();
                        CheckResponse(response, 104, 2, responseId, "Canonicalize path");
                        request.RemoveRequestId();
                        request.DequeuePacket();
                        // Status 2 is accepted by CheckResponse only to be turned into error 1106
                        // naming the path.
                        if (response.k(5) == 2)
                        {
                            string message = "Cannot resolve path \"" + request.HomeDirectory + "\": path does not exist.";
                            throw new SftpException(1106, message);
                        }

                        response.N();
                        request.HomeDirectory = response.Vf(((ICharsetProvider)(GetOwner())).D());
                        // The result is given a trailing slash so file names can be appended to it
                        // directly.
                        if (!request.HomeDirectory.EndsWith(SshAlgorithms.slash, System.StringComparison.Ordinal))
                        {
                            request.HomeDirectory += SshAlgorithms.slash;
                        }

                        request.ReadTimeout = 11;
                        break;
                    case 11:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is SftpException) request.LastError = (SftpException)ex;
                else
                    request.LastError = new SftpException(ex);
                _callbacks.ForwardError(request.CertificatePath, request.LastError.S(), request.LastError.J(), request.KeyExchangeAlgorithms, request.UserName);
                request.ReadTimeout = 11;
            }

            if (request.ReadTimeout == 11)
            {
                request.ReadTimeout = 99;
                this.RemoveRequest(request);
            }
        }

        /// <summary>
        /// Completes a fire-and-forget close from QueueCloseHandle once its reply arrives; a
        /// failing status throws from CheckResponse and leaves DispatchPending.
        /// </summary>
        private void ProcessCloseResponse(SessionContext request)
        {
            switch (request.ReadTimeout)
            {
                case 2:
                    if (request.GetPacketCount() == 0) return;
                    SftpPacket response = request.PeekPacket();
                    CheckResponse(response, 101, 0, request.PeekRequestId(), "Close file handle");
                    request.RemoveRequestId();
                    request.DequeuePacket();
                    this.RemoveRequest(request);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Builds the set-stat for copying local times after an upload, with the same three
        /// attribute fields SetLocalFileTimes reads after a download. Any exception is reported as
        /// 1100, and the packet built so far, or null, is returned.
        /// </summary>
        private SftpPacket CreateSetTimesRequest(SessionContext request)
        {
            SftpPacket packet = null;
            try
            {
                // From version 4 the open handle is used; before that the path is built from
                // _currentDirectory and the request's remote name.
                if (_sftpVersion >= 4)
                {
                    packet = FileHelpers.CreateHeader(10);
                    packet.VQ(request.SessionKey);
                }
                else
                {
                    string path = FileHelpers.CombinePath(_windowsPaths, _currentDirectory, request.UserName);
                    packet = FileHelpers.CreateHeader(9);
                    packet.Q(path, ((ICharsetProvider)(GetOwner())).D());
                }

                SftpAttributes attributes = new SftpAttributes();
                LocalFile localFile = new LocalFile(request.KeyExchangeAlgorithms);
                // Flag 0x38 is set, and the local r(), U() and z() values become AllocationSize,
                // Size and CreateTime.
                attributes.SetFlags(0x38);
                attributes.SetAllocationSize(localFile.r());
                attributes.SetSize(localFile.U());
                attributes.SetCreateTime(localFile.z());
                attributes.WriteTo(packet, _sftpVersion);
            }
            catch (System.Exception ex)
            {
                // A failure here is reported and not thrown, so the upload itself is not marked
                // failed.
                _callbacks.OnError(1100, "Failed to set remote file times. (" + SftpException.e(ex) + ")");
            }

            return packet;
        }

        /// <summary>
        /// Applies each time only when positive and reports each failure separately as 1100, so one
        /// failure does not stop the others.
        /// </summary>
        private void SetLocalFileTimes(string path, long modifiedTime, long accessTime, long createTime)
        {
            LocalFile localFile = new LocalFile(path);
            if (modifiedTime > 0)
            {
                try
                {
                    localFile.L(modifiedTime);
                }
                catch (System.Exception)
                {
                    _callbacks.OnError(1100, "Failed to set last modified time. (file: " + path + ")");
                }
            }

            if (accessTime > 0)
            {
                try
                {
                    localFile.a(accessTime);
                }
                catch (System.Exception)
                {
                    _callbacks.OnError(1100, "Failed to set last accessed time. (file: " + path + ")");
                }
            }

            if (createTime > 0)
            {
                try
                {
                    localFile.h(createTime);
                }
                catch (System.Exception)
                {
                    _callbacks.OnError(1100, "Failed to set creation time. (file: " + path + ")");
                }
            }
        }

        /// <summary>
        /// Sends one packet and returns the id it was given, or 0 when none was stamped. It waits
        /// for the owner's key exchange, fixes the length field, stamps an id in client mode, logs
        /// the packet and calls DictionaryHelper.k on _syncRoot.
        /// </summary>
        private int SendPacket(SftpPacket packet)
        {
            lock (_syncRoot)
            {
                // Sending is held back until IsKeyExchangeComplete is true, with the owner's
                // WaitUntilDeadline run while waiting.
                while (!(GetOwner().IsKeyExchangeComplete()))
                {
                    if (GetOwner() != null)
                        ((RecordingSession)GetOwner()).WaitUntilDeadline();
                }
            }

            int requestId = 0;
            try
            {
                // The length field covers everything after its own four bytes.
                packet.J(0, packet.W() - 4);
                // A V(4) value of 1, used by the init packet built with CreateHeader(1), gets no
                // id, so SendPacket returns 0 for it; CheckResponse skips the id check for its
                // type-2 reply.
                if (_isClient && !(packet.V(4) == 1))
                {
                    requestId = ++_lastRequestId;
                    packet.J(5, requestId);
                }

                // Server mode never stamps an id; its handlers write the client's id into each
                // reply themselves.
                ForwardData(packet.f(), 0, packet.W());
                return requestId;
            }
            finally
            {
                // Logging sits in finally so packets that failed to send are logged too.
                if (this._isClient)
                {
                    if (GetOwner() is SecureTransferSession)
                    {
                        ((SecureTransferSession)(GetOwner())).LogPacket(packet, true);
                    }
                    else
                    {
                        ((SftpSession5)(GetOwner())).LogPacket(packet, true);
                    }
                }
                else
                {
                    if (_fileOps != null) _fileOps.LogPacket(packet, true);
                }

                // DictionaryHelper.k runs on _syncRoot after every send, including failed ones.
                lock (_syncRoot)
                {
                    DictionaryHelper.k(_syncRoot);
                }
            }
        }

        /// <summary>
        /// Validates a reply and throws SftpException on failure: 1105 for a wrong id or type, 1103
        /// for a status other than 0 and acceptedStatus. A status reply that passes is returned
        /// whatever expectedType was, so callers check the type themselves. Example: "File delete"
        /// with status 3 and text "Permission denied" gives "File delete failed [3]: Permission
        /// denied."
        /// </summary>
        private void CheckResponse(SftpPacket response, int expectedType, int acceptedStatus, int expectedId, string operation)
        {
            response.S();
            int responseType = response.t();
            try
            {
                // Type 2 replies carry a version where other replies carry an id, so the id check
                // is skipped for them.
                if (!(responseType == 2))
                {
                    int responseId = response.N();
                    if (responseId != expectedId)
                    {
                        string idMessage = "" + operation + " failed: received invalid response from server (expected response id " +
                                    expectedId.ToString() + "; received " + responseId.ToString() + ").";
                        throw new SftpException(1105, idMessage);
                    }
                }

                // acceptedStatus -1 skips both the status and the type checks.
                if (acceptedStatus != -1)
                {
                    if (responseType == 101)
                    {
                        int status = response.N();
                        if (status != 0 && status != acceptedStatus)
                        {
                            string statusText = null;
                            // From version 3 the server's own text is used; earlier versions get
                            // the local text for the code.
                            if (_sftpVersion > 2)
                            {
                                statusText = response.Vf(((ICharsetProvider)(GetOwner())).D());
                            }
                            else
                            {
                                statusText = FileHelpers.GetErrorMessage(status);
                            }

                            string statusMessage = "" + operation + " failed [" + status.ToString() + "]";
                            if (statusText != null && statusText.Length > 0)
                            {
                                statusMessage = "" + statusMessage + ": " + statusText;
                            }

                            // The message ends with a period, with or without server text.
                            if (!statusMessage.EndsWith(".", System.StringComparison.Ordinal))
                            {
                                statusMessage = "" + statusMessage + ".";
                            }

                            throw new SftpException(1103, statusMessage);
                        }
                    }
                    else if (!(responseType == expectedType))
                    {
                        string typeMessage = "" + operation + " failed: received invalid response from server (expected response type " +
                                    expectedType.ToString() + "; received " + responseType.ToString() + ").";
                        throw new SftpException(1105, typeMessage);
                    }
                }

                // Blocks until GetCredit() is positive before the caller sends its next packet,
                // calling the owner's WaitUntilDeadline meanwhile.
                while (!(GetCredit() > 0))
                    if (GetOwner() != null) ((RecordingSession)GetOwner()).WaitUntilDeadline();
            }
            finally
            {
                // The reply is logged in finally, whether it passed or failed.
                if (_isClient)
                {
                    if (GetOwner() is SecureTransferSession)
                    {
                        ((SecureTransferSession)(GetOwner())).LogPacket(response, false);
                    }
                    else
                    {
                        ((SftpSession5)(GetOwner())).LogPacket(response, false);
                    }
                }
                else
                {
                    if (_fileOps != null) _fileOps.LogPacket(response, false);
                }
            }
        }

        /// <summary>
        /// Attaches to a session: takes its callbacks and lock object, sets UTF-8, clears all
        /// queues and the handle cache, then opens the channel and negotiates the version.
        /// </summary>
        public override void OnChannelOpened(SecureTransferSession session)
        {
            base.OnChannelOpened(session);
            _callbacks = session;
            // Requests and packets from before this point are dropped by the clears below.
            _syncRoot = session.izr;
            session.SetCharset("UTF-8");
            _requests.Clear();
            _packets.Clear();
            _handleCache.Clear();
            // InitializeSession blocks until the version reply arrives.
            InitializeSession(session);
            // A resolution failure is rethrown with the original code and a message naming the
            // path, so the channel does not start in an unresolved directory.
            if (_autoResolvePath)
            {
                try
                {
                    _currentDirectory = ResolvePath(EnsureTrailingSlash(_currentDirectory));
                }
                catch (SftpException ex)
                {
                    string message = "Could not resolve initial remote path \"" + _currentDirectory + "\": " +
                                ex.J();
                    throw new SftpException(ex.S(), message);
                }
            }
        }

        /// <summary>
        /// Queues a request with a copy of the current session settings; most state machines read
        /// those copies, so setters called later do not affect a queued request.
        /// </summary>
        public SessionContext CreateRequest(int operation)
        {
            SessionContext request = new SessionContext();
            request.MaxPacketSize = operation;
            ApplyRequestSettings(request);
            AddRequest(request);
            return request;
        }

        /// <summary>
        /// Pumps DispatchPending until the request reaches state 99, then throws any error it
        /// recorded. A closed channel or lost connection throws and removes the request.
        /// </summary>
        public void WaitForRequest(SessionContext request)
        {
            // CertificatePath, which gates the completion callbacks, is cleared so a blocking
            // caller gets the outcome by exception instead.
            request.CertificatePath = "";
            try
            {
                while (!(request.ReadTimeout == 99))
                {
                    if (IsCloseSent()) throw new SftpException("Channel is closed.");
                    if (!GetOwner().IsConnected())
                        throw new SftpException("Connection disconnected.");
                    this.DispatchPending();
                }
            }
            catch (SftpException ex)
            {
                this.RemoveRequest(request);
                throw ex;
            }

            // Errors recorded by the state machine are thrown here; the request has already
            // removed itself at state 99.
            if (request.LastError != null)
            {
                this.RemoveRequest(request);
                throw request.LastError;
            }
        }

        /// <summary>
        /// Copies session settings into the request: IsAuthenticated is real-time upload,
        /// AllowKeyAuth ignore-case, IsReadOnly overwrite, IsClosing preserve timestamps,
        /// IsCompressed Windows paths, IsDisposed resolve links, MaxRetries the chunk size,
        /// DirBufferSize max pending, TimeoutTicks the start offset, StartTicks the byte limit,
        /// KeyExchangeAlgorithms the local path, HomeDirectory and UserName the directory and
        /// remote file.
        /// </summary>
        public void ApplyRequestSettings(SessionContext request)
        {
            request.IsAuthenticated = _realTimeUpload;
            request.AllowKeyAuth = _ignoreMaskCase;
            request.IsReadOnly = _overwrite;
            request.IsClosing = _preserveTimestamps;
            request.IsCompressed = _windowsPaths;
            request.IsDisposed = _resolveLinks;
            request.MinVersion = _requestedVersion;
            request.MaxRetries = _bufferSize;
            request.DirBufferSize = this._maxPendingRequests;
            request.PendingRequests = _realTimeUploadAgeLimit;
            request.ExtensionCount = _transferMode;
            request.StartTicks = _byteLimit;
            request.Banner = _fileMaskDelimiter;
            request.Prompt = _fileTimeFormat;
            request.KeyExchangeAlgorithms = _localPath;
            request.TimeoutTicks = _startOffset;
            request.WindowSize = _realPathControl;
            request.HomeDirectory = _currentDirectory;
            request.UserName = _remoteFile;
            request.InputStream = _downloadStream;
            request.OutputStream = _uploadStream;
            request.ReadBuffer = _localEol;
            request.WriteBuffer = _newline;
            request.ReadTimeout = 0;
            // Each request gets a fresh operation id from the callbacks, so _callbacks must be set
            // before any request is made.
            request.CertificatePath = _callbacks.NextOperationId();
        }

        /// <summary>
        /// Opens the channel, starts the SFTP service, sends init with _requestedVersion and waits
        /// for the version reply before marking the channel open.
        /// </summary>
        protected internal void InitializeSession(SshClient client)
        {
            client.SendChannelOpen(this, null);
            try
            {
                // A configured command is run with exec; otherwise the sftp subsystem is
                // requested.
                if (!StringHelper.AN(_sftpCommand))
                    client.StartChannelService(this, "exec", _sftpCommand);
                else
                    client.StartChannelService(this, "subsystem", "sftp");
            }
            catch (SftpException)
            {
                // If that request throws, a shell is requested instead and negotiation continues
                // on it.
                client.LogInfo("Request for sftp subsystem failed; attempting fallback.");
                client.StartChannelService(this, "shell", null);
            }

            SftpPacket initPacket = FileHelpers.CreateHeader(1);
            initPacket.Vp(_requestedVersion);
            int initId = SendPacket(initPacket);
            // Waits until OnDataReceived has queued the first packet, which must be the version
            // reply.
            while (this.GetIncomingPacketCount() == 0)
                ((RecordingSession)client).WaitUntilDeadline();
            SftpPacket versionPacket = this.PeekIncomingPacket();
            this.DequeueIncomingPacket();
            // expectedId is 0 here, matching the unstamped init packet; the type check requires a
            // version reply.
            CheckResponse(versionPacket, 2, 0, initId, "FXP initialization");
            _sftpVersion = versionPacket.N();
            // The smaller version wins: requested 3 with a server offering 6 gives 3; requested 6
            // with a server offering 4 gives 4.
            _sftpVersion = System.Math.Min(_requestedVersion, _sftpVersion);
            // Above 3 the extension pairs are scanned; the first one named "newline" replaces
            // _newline and ends the scan.
            if (_sftpVersion > 3)
            {
                while (versionPacket.L() < versionPacket.W())
                {
                    string extensionName = versionPacket.AW();
                    string extensionData = versionPacket.AW();
                    if (extensionName.Equals("newline"))
                    {
                        _newline = StringHelper.AP(extensionData);
                        break;
                    }
                }
            }

            client.LogInfo("Negotiated SFTP protocol draft version: " + _sftpVersion.ToString());
            // ChannelOpen is set only after negotiation, so any failure above leaves it unset.
            base.ChannelOpen = true;
        }
    }
}
