/*
 * Runs an SFTP session over an SSH connection. Public calls first set fields such as the remote
 * path, remote file and pending argument; then PerformAction runs one numbered action at a time
 * under SyncRoot. It either sends SFTP requests on its own session channel or, when useSftpChannel
 * is set, forwards the work to the SftpSession4 built by EnsureSftpChannel. WritePacket stamps
 * each outgoing packet with its length and a fresh request id. OnChannelOpened reassembles
 * incoming channel data into receivedPackets, and ReceivePacket drains that list and checks each
 * reply's id, type and status. Transfers run either as a pipelined per-transfer state machine or
 * one round trip at a time, can work through a queue of remote/local pairs, and report progress
 * through IDirectoryEvents.
 */
namespace SftpClient {
    using System;
    using System.ComponentModel.Design;
    using System.Text;
    using System.Security.Permissions;
    using System.Globalization;

    /// <summary>
    /// Besides driving the session, it implements ITransferCallbacks, and the Forward* methods near
    /// the end relay those callbacks into the same event methods that its own transfers use. Every
    /// field below is reset by ResetState, so the constructor and ResetOnReset leave the object in
    /// the same starting state.
    /// </summary>
    internal class SftpSession5 : SshClient, ITransferCallbacks {
        /// <summary>
        /// Set in action 1 to the smaller of the requested and the server's version. It gates
        /// version-dependent packet fields: extensions are parsed only above 3, version 4 and up
        /// add attribute flags and type bytes, and version 1 refuses renames. Example: requested 6
        /// and server 3 gives 3.
        /// </summary>
        public int NegotiatedVersion = 0;
        /// <summary>
        /// Version number written into the INIT packet and handed to the SftpSession4 channel; it
        /// is only read and written through the "ProtocolVersion" setting.
        /// </summary>
        private int protocolVersion = 3;
        /// <summary>
        /// Only 0 or 1 is accepted (SetTransferMode). Value 1 turns on line-ending conversion
        /// between localEol and serverEol in all four transfer loops, provided
        /// FileHelpers.IsPatternValid accepts the pair.
        /// </summary>
        private int transferMode = 0;
        /// <summary>
        /// True while one thread is inside WritePacket; other writers loop on WaitUntilDeadline
        /// until it clears, so packets and request ids never interleave.
        /// </summary>
        private bool sending = false;
        /// <summary>
        /// Raised while SendAndReceive or ReceivePacket waits for a reply and cleared in their
        /// finally blocks, with a NotifyAll so waiters on SyncRoot re-check.
        /// </summary>
        private bool waitingForResponse = false;
        /// <summary>
        /// Set by WaitForCompletion to stop the running action. CheckInterrupted turns it into
        /// error 301, and the pipelined loops move each transfer toward closing instead of starting
        /// queued ones. PerformAction clears it whenever a new action starts.
        /// </summary>
        private bool interrupted = false;
        /// <summary>
        /// Status code from the last SSH_FXP_STATUS that ReceivePacket read, reset to 0 by
        /// SendAndReceive. Callers that allow one non-zero status check it afterwards, for example
        /// 1 to end a listing or download, and 2 to detect a missing path.
        /// </summary>
        private int lastStatusCode = 0;
        private int lastResponseId = 0;
        /// <summary>
        /// Action number now running, 0 when idle; any other action is refused while it is
        /// non-zero. CopyRemoteData sets it to 3 or 4 for a moment, because OpenTransfer and
        /// FileHelpers.CreateRequest choose their behaviour by this value.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Session channel opened by action 1. WritePacket forwards every packet through it, and
        /// the transfer loops read its remote window size and credit.
        /// </summary>
        private SshChannel3 channel = null;
        private bool resolveRealPath = true;
        /// <summary>
        /// Current remote directory. Relative names are joined to it with FileHelpers.CombinePath.
        /// Once ResolveRealPath has run it ends with a slash.
        /// </summary>
        private string remotePath = "";
        private string remoteFile = "";
        /// <summary>
        /// Path or name for the next action. The finally block of PerformAction clears it after
        /// every action except connect (1).
        /// </summary>
        private string pendingArgument = "";
        private string localFile = "";
        private bool ignoreMaskCase = true;
        private TransferStream downloadStream = null;
        private TransferStream uploadStream = null;
        /// <summary>
        /// Resume offset for the next single-file transfer; each single transfer resets it to 0
        /// once it has started. CopyRemoteData uses it as the read offset, and the "SendFileData"
        /// setting uses it as the write offset.
        /// </summary>
        private long startByte = 0L;
        /// <summary>
        /// Copied into each transfer's index field. When above 0, downloads cut the chunk that
        /// would pass it and stop. Example: limit 100, 80 bytes already received and a 32-byte
        /// chunk keeps 20 bytes.
        /// </summary>
        private long transferLimit = 0L;
        /// <summary>
        /// Clamped to the range 4096–131072 by SetMaxFileData. It is the read size requested per
        /// READ and the size of the upload buffer per WRITE.
        /// </summary>
        private int maxFileData = 0;
        /// <summary>
        /// Four-byte buffer that collects an incoming packet's length prefix. The prefix can arrive
        /// split across several OnChannelOpened calls, so lengthBytesRead tracks how much of it has
        /// arrived.
        /// </summary>
        private byte[] lengthBuffer = null;
        private int lengthBytesRead = 0;
        private int packetLength = 0;
        /// <summary>
        /// Reassembly buffer for one packet body. SetMaxFileData sizes it, and OnChannelOpened
        /// enlarges it when a longer packet is announced.
        /// </summary>
        private byte[] packetBuffer = null;
        private int packetBytesRead = 0;
        /// <summary>
        /// Complete incoming SFTP packets, each with its type byte already consumed, waiting for
        /// ReceivePacket. They are added through FileHelpers.InsertByPriority, and the pipelined
        /// loops peek at element 0 to match request ids.
        /// </summary>
        private CertificateList receivedPackets = new CertificateList();
        /// <summary>
        /// 0 while reading the four-byte length, 1 while reading the body; OnChannelOpened switches
        /// between them.
        /// </summary>
        private int readState = 0;
        /// <summary>
        /// Id of the most recently sent request. WritePacket increments it before stamping each
        /// packet except INIT, and the pipelined loops push it into a transfer's pendingQueue right
        /// after writing.
        /// </summary>
        private int requestId = 0;
        /// <summary>
        /// Handle of the open remote directory; empty means none is open, and CloseHandle skips
        /// empty handles.
        /// </summary>
        private byte[] directoryHandle = ICharsetProvider.EmptyBytes;
        /// <summary>
        /// Cached attributes of RemoteFile, or attributes set by the caller for action 12. Changing
        /// the remote file or the GetSymLinkAttrs setting nulls it, so GetFileProperties fetches
        /// them again.
        /// </summary>
        private SftpAttributes fileAttributes = null;
        private string fileTimeFormat = "";
        /// <summary>
        /// Listing built by ListDirectory through AddDirectoryEntry; cleared by every listing and
        /// every directory change.
        /// </summary>
        private CertificateList directoryEntries = new CertificateList();
        private bool overwrite = false;
        private bool allowBackslash = false;
        private bool asyncTransfer = true;
        private bool preserveFileTime = false;
        /// <summary>
        /// Capacity of each transfer's pendingQueue in the pipelined loops, so at most this many
        /// requests per transfer are awaiting replies.
        /// </summary>
        private int maxOutstandingPackets = 8;
        private IDirectoryEvents events = null;
        private byte[] serverEol = ICharsetProvider.DefaultServerEol;
        private byte[] localEol = ICharsetProvider.DefaultLocalEol;
        /// <summary>
        /// When true, an upload that reads no data keeps polling its input until
        /// realTimeUploadAgeLimit seconds pass without new data, instead of finishing at the first
        /// empty read.
        /// </summary>
        private bool realTimeUpload = false;
        private bool checkInterrupt = true;
        private int realTimeUploadAgeLimit = 1;
        /// <summary>
        /// Flat list of pending pairs in the order remote path, then local path (EnqueuePair).
        /// Consumers take elements 0 and 1 together, so a lone trailing element is never started.
        /// </summary>
        private CertificateList transferQueue = new CertificateList();
        /// <summary>
        /// Largest number of transfers the queue-driven loops keep active at once.
        /// </summary>
        private int simultaneousTransferLimit = 5;
        /// <summary>
        /// Written as an extra byte after the path in REALPATH requests, but only when it is 2 or
        /// 3.
        /// </summary>
        private int realPathControlFlag = 1;
        private int cacheCleanupMs = 2000;
        private String[] ignoreEntries = new String[0];
        /// <summary>
        /// When non-empty, RemoteFile and ExcludeFileMask are split on it into several wildcard
        /// masks during listings; when empty, each is used as one mask.
        /// </summary>
        private String fileMaskDelimiter = "";
        private String excludeFileMask = "";
        /// <summary>
        /// When non-empty, action 1 starts the server side with an "exec" request for this command
        /// instead of the "sftp" subsystem.
        /// </summary>
        private String sftpServerExec = "";
        private long freeSpace = 0L;
        private long totalSpace = 0L;
        /// <summary>
        /// Second channel driven by SftpSession4. It is used when useSftpChannel is set, and always
        /// for DownloadRange and UploadRange.
        /// </summary>
        private SftpSession4 sftpChannel = null;
        /// <summary>
        /// When true, PerformAction still reports errors through OnError and records lastError but
        /// does not rethrow them.
        /// </summary>
        private bool suppressErrors = false;
        private bool getSymLinkAttrs = false;
        /// <summary>
        /// When true, actions that need a connection run action 1 first instead of failing with
        /// 32000.
        /// </summary>
        private bool autoConnect = true;
        private bool normalizeRemotePath = true;
        /// <summary>
        /// Routes most public operations to sftpChannel instead of the numbered actions; set by
        /// "UseSFTPChannel" or "EnableDirectUpload".
        /// </summary>
        private bool useSftpChannel = false;
        private EngineException lastError = null;
        /// <summary>
        /// True while EnsureSftpChannel builds sftpChannel; other callers wait on it so only one
        /// channel is opened.
        /// </summary>
        private bool openingChannel = false;
        /// <summary>
        /// When true, attributes come from STAT or LSTAT. When false, GetRemoteAttributes scans the
        /// directory listing, and pipelined downloads skip the STAT step (mode 3 instead of 0).
        /// </summary>
        private bool useFxpStat = true;
        private bool useServerFileTime = false;
        /// <summary>
        /// Makes action 9 ignore failures when creating parent directories, so that only the last
        /// path segment must succeed.
        /// </summary>
        private bool ignoreMkdirPathErrors = false;
        private String copyDestination = "";
        private long copyLength = 0L;
        private long copyWriteOffset = 0L;
        /// <summary>
        /// Attributes of the listing entry being processed. They are set only while
        /// AddDirectoryEntry runs for that entry, so the "Attr*" settings can be read from a
        /// directory-list event handler.
        /// </summary>
        private SftpAttributes currentEntryAttributes = null;

        /// <summary>
        /// When the owner implements IDirectoryEvents, it receives all events. ResetState then puts
        /// every field into its default state.
        /// </summary>
        public SftpSession5(object owner, object context) : base(owner, context) {
            if (owner is IDirectoryEvents) {
                this.events = (IDirectoryEvents)owner;
            }
            this.ResetState();
            base.SetLogChannelData(false);
        }

        /// <summary>
        /// Also runs action 11 with an empty path (through ChangeRemoteDirectory) and closes any
        /// attached transfer streams.
        /// </summary>
        private void ResetState() {
            this.NegotiatedVersion = 0;
            this.protocolVersion = 3;
            this.transferMode = 0;
            this.sending = false;
            this.waitingForResponse = false;
            this.interrupted = false;
            this.lastStatusCode = 0;
            this.lastResponseId = 0;
            // Clearing currentAction before ChangeRemoteDirectory below keeps PerformAction from
            // rejecting action 11 as busy.
            this.currentAction = 0;
            this.channel = null;
            this.resolveRealPath = true;
            // With useSftpChannel off and no connection, action 11 turns "" into "." and stores
            // it, so remotePath becomes ".". Action 1 later resolves that to a real path.
            this.ChangeRemoteDirectory("");
            this.remoteFile = "";
            this.pendingArgument = "";
            this.localFile = "";
            this.ignoreMaskCase = true;
            this.startByte = 0L;
            this.transferLimit = 0L;
            this.maxFileData = 0;
            this.freeSpace = 0L;
            this.totalSpace = 0L;
            this.lengthBuffer = null;
            this.lengthBytesRead = 0;
            this.packetLength = 0;
            this.packetBuffer = null;
            this.packetBytesRead = 0;
            this.receivedPackets = new CertificateList();
            this.readState = 0;
            this.requestId = 0;
            this.directoryHandle = ICharsetProvider.EmptyBytes;
            this.fileAttributes = null;
            this.fileTimeFormat = "";
            this.directoryEntries = new CertificateList();
            this.overwrite = false;
            this.allowBackslash = false;
            this.asyncTransfer = true;
            this.preserveFileTime = false;
            this.maxOutstandingPackets = 8;
            this.serverEol = ICharsetProvider.DefaultServerEol;
            this.localEol = ICharsetProvider.DefaultLocalEol;
            this.realTimeUpload = false;
            this.checkInterrupt = true;
            this.realTimeUploadAgeLimit = 1;
            this.transferQueue = new CertificateList();
            this.simultaneousTransferLimit = 5;
            this.realPathControlFlag = 1;
            this.ignoreEntries = new String[0];
            this.fileMaskDelimiter = "";
            // Close failures are ignored so that a reset always completes and drops both stream
            // references.
            if (this.downloadStream != null) {
                try {
                    this.downloadStream.Close();
                } catch (System.IO.IOException) {
                }
                this.downloadStream = null;
            }
            if (this.uploadStream != null) {
                try {
                    this.uploadStream.Close();
                } catch (System.IO.IOException) {
                }
                this.uploadStream = null;
            }
            // The length buffer is recreated here, and SetMaxFileData below reallocates
            // packetBuffer, which is why both were nulled above.
            this.lengthBuffer = new byte[4];
            this.SetSynchronizeEvents(true);
            this.SetUseMasterThread(true);
            this.SetMaxFileData(32768);
            this.SetCharset("UTF-8");
        }

        /// <summary>
        /// Switches event delivery to the new target only if it implements IDirectoryEvents;
        /// otherwise the previous IDirectoryEvents target stays.
        /// </summary>
        public override void SetEventTarget(object target) {
            if (target is IDirectoryEvents) {
                this.events = (IDirectoryEvents)target;
            }
            base.SetEventTarget(target);
        }

        /// <summary>
        /// Public entry point into the same action dispatcher that the named methods use.
        /// </summary>
        public void ExecuteAction(int action) {
            this.PerformAction(action);
        }

        ///<summary>
        ///<para>Sets the path or name the next action works on.</para>
        ///</summary>
        public void SetPendingArgument(string value) {
            this.pendingArgument = value;
        }

        ///<summary>
        ///<para>Returns the directory contents.</para>
        ///</summary>
        public CertificateList GetDirectoryEntries() {
            return this.directoryEntries;
        }

        ///<summary>
        ///<para>Checks whether no operation is in progress.</para>
        ///</summary>
        public bool IsIdle() {
            return (this.currentAction == 0);
        }

        ///<summary>
        ///<para>Directs whether file mask matching ignores case.</para>
        ///</summary>
        public void SetIgnoreFileMaskCase(bool value) {
            this.ignoreMaskCase = value;
        }

        ///<summary>
        ///<para>Directs whether file mask matching ignores case.</para>
        ///</summary>
        public bool GetIgnoreFileMaskCase() {
            return this.ignoreMaskCase;
        }

        ///<summary>
        ///<para>The size of the data chunks sent in file data packets.</para>
        ///</summary>
        public void SetMaxFileData(int value) {
            // Clamps the value, then sizes packetBuffer to the clamp plus 256, with a floor of
            // 32768. Examples: 1000 gives 4096 and a 32768-byte buffer; 65536 gives a 65792-byte
            // buffer; 200000 gives 131072 and 131328.
            this.maxFileData = Math.Max(4096, Math.Min(value, 131072));
            int bufferSize = Math.Max(this.maxFileData + 256, 32768);
            this.packetBuffer = new byte[bufferSize];
        }

        ///<summary>
        ///<para>The size of the data chunks sent in file data packets.</para>
        ///</summary>
        public int GetMaxFileData() {
            return this.maxFileData;
        }

        private string GetLocalEol() {
            return StringHelper.FromBytes(this.localEol);
        }

        private void SetLocalEol(string value) {
            this.localEol = StringHelper.ToBytes(value);
        }

        /// <summary>
        ///<para>The character(s) used to separate lines on the server.</para>
        /// </summary>
        private string GetServerEol() {
            return StringHelper.FromBytes(this.serverEol);
        }

        /// <summary>
        ///<para>The character(s) used to separate lines on the server.</para>
        /// </summary>
        private void SetServerEol(string value) {
            this.serverEol = StringHelper.ToBytes(value);
        }

        /// <summary>
        ///<para>Specifies whether the file transfer should be an ASCII or Binary transfer.</para>
        /// </summary>
        public void SetTransferMode(int mode) {
            // Any value other than 0 or 1 throws error 202 and leaves the mode unchanged.
            if (mode != 0 && (mode != 1)) {
                throw new EngineException(202, "TransferMode must be either tmBinary or tmASCII.");
            }
            this.transferMode = mode;
        }

        /// <summary>
        ///<para>Specifies whether the file transfer should be an ASCII or Binary transfer.</para>
        /// </summary>
        public int GetTransferMode() {
            return this.transferMode;
        }

        /// <summary>
        ///<para>Specifies whether existing files are overwritten.</para>
        /// </summary>
        public void SetOverwrite(bool value) {
            this.overwrite = value;
            // Also updates an existing SftpSession4 channel; a channel created later copies the
            // value in EnsureSftpChannel.
            if (this.sftpChannel != null) this.sftpChannel.SetOverwriteTargets(value);
        }

        /// <summary>
        ///<para>Specifies whether existing files are overwritten.</para>
        /// </summary>
        public bool GetOverwrite() {
            return this.overwrite;
        }

        /// <summary>
        ///<para>The local (destination) filename for downloads or the local (source) file name      for uploads.</para>
        /// </summary>
        public void SetLocalFile(string path) {
            this.localFile = path;
        }

        /// <summary>
        ///<para>The local (destination) filename for downloads or the local (source) file name      for uploads.</para>
        /// </summary>
        public String GetLocalFile() {
            return this.localFile;
        }

        /// <summary>
        ///<para>The remote (source) filename for downloads or the remote (destination) file name      for uploads.</para>
        /// </summary>
        public void SetRemoteFile2(String path) {
            // With useSftpChannel the name goes to the channel and remoteFile keeps its old value.
            // In both cases the cached attributes are dropped, so the next GetFileProperties reads
            // the new file.
            if (this.useSftpChannel) this.sftpChannel.SetRemoteFile(path);
            else this.remoteFile = path;
            this.fileAttributes = null;
        }

        /// <summary>
        ///<para>The remote (source) filename for downloads or the remote (destination) file name      for uploads.</para>
        /// </summary>
        public String GetRemoteFile() {
            if (this.useSftpChannel) return this.sftpChannel.GetRemoteFile();
            return this.remoteFile;
        }

        /// <summary>
        ///<para>The byte offset into a file at which To resume a file transfer from.</para>
        /// </summary>
        public long GetStartByte() {
            return this.startByte;
        }

        /// <summary>
        ///<para>The byte offset into a file at which To resume a file transfer from.</para>
        /// </summary>
        public void SetStartByte(long offset) {
            this.startByte = offset;
        }

        ///<summary>
        ///<para>
        ///Specifies the maximum number of bytes To be written or read from/to a file.</para>
        ///</summary>
        public long GetTransferredLimit() {
            return this.transferLimit;
        }

        ///<summary>
        ///<para>
        ///Specifies the maximum number of bytes To be written or read from/to a file.</para>
        ///</summary>
        public void SetTransferredLimit(long limit) {
            this.transferLimit = limit;
        }

        /// <summary>
        /// Same as ChangeRemoteDirectory.
        /// </summary>
        public void ChangeDirectory(String path) {
            this.ChangeRemoteDirectory(path);
        }

        /// <summary>
        /// Without the SFTP channel, the path is stored and action 11 runs under SyncRoot, so it
        /// combines the path with the current directory and resolves it.
        /// </summary>
        public void ChangeRemoteDirectory(String path) {
            if (this.useSftpChannel) {
                this.sftpChannel.ChangeDirectory(path);
            } else {
                lock (this.SyncRoot) {
                    this.SetPendingArgument(path);
                    this.PerformAction(11);
                }
            }
        }

        /// <summary>
        /// Reads the channel's directory in channel mode; otherwise reads remotePath under
        /// SyncRoot.
        /// </summary>
        public String GetRemoteDirectory() {
            if (this.useSftpChannel) return this.sftpChannel.GetCurrentDirectory();
            lock (this.SyncRoot) {
                return this.remotePath;
            }
        }

        public void SetRealPathResolution(bool value) {
            this.resolveRealPath = value;
        }

        public bool GetRealPathResolution() {
            return this.resolveRealPath;
        }

        /// <summary>
        /// Runs the base reset first, then restores this class's defaults.
        /// </summary>
        public override void ResetOnReset() {
            base.ResetOnReset();
            this.ResetState();
        }

        /// <summary>
        /// Action 5 uses the same upload loops as action 4. With the pipelined loop it first sends
        /// STAT, and OpenTransfer takes the start offset from an existing target's attributes.
        /// </summary>
        public void StartAppend() {
            this.PerformAction(5);
        }

        /// <summary>
        /// Action 14 opens a handle on the path through OpenTransfer and closes it straight away.
        /// Names that start with the separator are used as given; others are joined to remotePath.
        /// </summary>
        public void TouchRemoteFile(String path) {
            if (this.useSftpChannel) {
                this.sftpChannel.SetRemoteFile(path);
                this.sftpChannel.OpenWriteHandle(false);
            } else {
                this.SetPendingArgument(path);
                this.PerformAction(14);
            }
        }

        /// <summary>
        /// Action 6 sends SSH_FXP_REMOVE for the path, made absolute against remotePath unless it
        /// already starts with the separator.
        /// </summary>
        public void DeleteRemoteFile(String path) {
            if (this.useSftpChannel) {
                this.sftpChannel.SetRemoteFile(path);
                this.sftpChannel.DeleteRemoteFile(false);
            } else {
                this.SetPendingArgument(path);
                this.PerformAction(6);
            }
        }

        public void StartDownload() {
            this.PerformAction(3);
        }

        /// <summary>
        /// Always uses sftpChannel, whatever useSftpChannel is set to, and creates it on first use
        /// (or waits while another thread is creating it).
        /// </summary>
        public int DownloadRange(String directory, String path, long offset, int length, byte[] data) {
            if (this.sftpChannel == null || this.openingChannel) this.EnsureSftpChannel();
            return this.sftpChannel.DownloadRange(directory, path, offset, length, data);
        }

        /// <summary>
        /// Action 0 bypasses the busy check in PerformAction and goes straight to
        /// WaitForCompletion.
        /// </summary>
        public override void Cancel() {
            this.PerformAction(0);
        }

        /// <summary>
        /// Action 8 runs ListDirectory, which fills directoryEntries and raises one directory-list
        /// event per kept entry.
        /// </summary>
        public void RequestDirectoryListing() {
            if (this.useSftpChannel) {
                this.sftpChannel.ReadDirectoryEntries(false);
            } else this.PerformAction(8);
        }

        /// <summary>
        /// In channel mode, the base session starts and then a fresh sftpChannel is opened and
        /// moved to its default directory. Otherwise action 1 opens this class's own channel and
        /// runs the INIT/VERSION exchange.
        /// </summary>
        protected internal override void StartSession() {
            if (this.useSftpChannel) {
                base.StartSession();
                this.BeginBlockingCall();
                this.sftpChannel = null;
                this.EnsureSftpChannel();
                this.sftpChannel.ChangeDirectory("");
            } else this.PerformAction(1);
        }

        /// <summary>
        /// Action 26 is one of the four actions that do not need a connection, so disconnecting
        /// never triggers an automatic connect.
        /// </summary>
        public override void Disconnect() {
            this.PerformAction(26);
        }

        /// <summary>
        /// Action 9 creates each missing segment of a relative or absolute path; see the action 9
        /// case for how parent directories are handled.
        /// </summary>
        public void CreateRemoteDirectory(String path) {
            if (this.useSftpChannel) {
                this.sftpChannel.CreateDirectory(path, false);
            } else {
                this.SetPendingArgument(path);
                this.PerformAction(9);
            }
        }

        public void RemoveRemoteDirectory(String path) {
            if (this.useSftpChannel) {
                this.sftpChannel.RemoveDirectory(path, false);
            } else {
                this.SetPendingArgument(path);
                this.PerformAction(10);
            }
        }

        /// <summary>
        /// Renames RemoteFile, taken relative to remotePath, to newName. newName is also made
        /// absolute against remotePath unless it starts with the separator.
        /// </summary>
        public void RenameRemoteFile(String newName) {
            if (this.useSftpChannel) {
                this.sftpChannel.RenameRemoteFile(newName, false);
            } else {
                this.SetPendingArgument(newName);
                this.PerformAction(7);
            }
        }

        /// <summary>
        /// A stream set here replaces the local file for single downloads; the closeStreamsAfterUse
        /// setting decides whether the transfer closes it.
        /// </summary>
        public void SetDownloadStream(TransferStream stream) {
            this.downloadStream = stream;
        }

        public void StartUpload() {
            this.PerformAction(4);
        }

        /// <summary>
        /// Like DownloadRange, this always goes through sftpChannel, creating it if needed.
        /// </summary>
        public void UploadRange(String directory, String path, long offset, int length, byte[] data) {
            if (this.sftpChannel == null || this.openingChannel) this.EnsureSftpChannel();
            this.sftpChannel.UploadRange(directory, path, offset, length, data);
        }

        /// <summary>
        /// A stream set here replaces the local file for single uploads. It is skipped forward by
        /// startByte before the first write.
        /// </summary>
        public void SetUploadStream(TransferStream stream) {
            this.uploadStream = stream;
        }

        /// <summary>
        /// Action 12 requires fileAttributes to be set first, then reloads them from the server
        /// after applying them.
        /// </summary>
        public void ApplyFileProperties() {
            if (this.useSftpChannel) {
                this.sftpChannel.SetRemoteAttributes(this.fileAttributes, false);
            } else this.ExecuteAction(12);
        }

        /// <summary>
        /// The remote path goes in first. Every consumer reads index 0 as remote and index 1 as
        /// local, then removes both.
        /// </summary>
        public void EnqueuePair(String localPath, String remotePath) {
            lock (this.SyncRoot) {
                this.transferQueue.Add(remotePath);
                this.transferQueue.Add(localPath);
            }
        }

        public void ClearTransferQueue() {
            lock (this.SyncRoot) {
                this.transferQueue.Clear();
            }
        }

        /// <summary>
        /// Runs STAT for RemoteFile directly, without going through PerformAction.
        /// </summary>
        public bool RemoteFileExists() {
            return this.CheckRemoteFileExists();
        }

        /// <summary>
        /// Dispatches settings by name. A get returns the value as text, and a set returns "". Some
        /// names act only on get (CheckFileHash, GetSpaceInfo, OpenFile, the Attr* values) or only
        /// on set (ReadLink, SendSFTPPacket, CloseFile, SendFileData, the copy commands). A name
        /// that matches no branch is passed to the base class, including the set side of a get-only
        /// name.
        /// </summary>
        protected internal override String GetOrSetConfig(ChannelRequest request) {
            if (request.Is("FileTimeFormat")) {
                if (request.IsGet()) {
                    return this.fileTimeFormat;
                }
                this.fileTimeFormat = request.GetValue();
            } else if (request.Is("TransferMode")) {
                if (request.IsGet()) {
                    return this.GetTransferMode().ToString() ?? "";
                }
                this.SetTransferMode(request.GetInt());
            } else if (request.Is("DisableRealPath")) {
                if (request.IsGet()) {
                    // The setting is the negation of resolveRealPath, so setting "DisableRealPath"
                    // to true turns resolution off.
                    return (!this.GetRealPathResolution()).ToString() ?? "";
                }
                this.SetRealPathResolution(!request.GetBool());
            } else if (request.Is("MaxFileData")) {
                if (request.IsGet()) {
                    return this.GetMaxFileData().ToString() ?? "";
                }
                this.SetMaxFileData(request.GetInt());
            } else if (request.Is("ProtocolVersion")) {
                if (request.IsGet()) {
                    return this.protocolVersion.ToString() ?? "";
                }
                this.protocolVersion = request.GetInt();
            } else if (request.Is("IgnoreFileMaskCasing")) {
                if (request.IsGet()) {
                    return this.GetIgnoreFileMaskCase().ToString() ?? "";
                }
                this.SetIgnoreFileMaskCase(request.GetBool());
            } else if (request.Is("StartByte")) {
                if (request.IsGet()) {
                    return this.GetStartByte().ToString() ?? "";
                }
                this.SetStartByte(request.GetLong());
            } else if (request.Is("TransferredDataLimit")) {
                if (request.IsGet()) {
                    return this.GetTransferredLimit().ToString() ?? "";
                }
                this.SetTransferredLimit(request.GetLong());
            } else if (request.Is("ResetRemotePath")) {
                if (request.IsGet()) {
                    return this.remotePath;
                }
                this.SetRemotePathValue(request.GetValue());
            } else if (request.Is("LocalEOL")) {
                if (request.IsGet()) {
                    return this.GetLocalEol() ?? "";
                }
                this.SetLocalEol(request.GetValue());
            } else if (request.Is("ServerEOL")) {
                if (request.IsGet()) {
                    return this.GetServerEol() ?? "";
                }
                this.SetServerEol(request.GetValue());
            } else if (request.Is("RealTimeUpload")) {
                if (request.IsGet()) {
                    return this.realTimeUpload.ToString() ?? "";
                }
                this.realTimeUpload = request.GetBool();
            } else if (request.Is("CheckInterrupt")) {
                if (request.IsGet()) {
                    return this.checkInterrupt.ToString() ?? "";
                }
                this.checkInterrupt = request.GetBool();
            } else if (request.Is("RealTimeUploadAgeLimit")) {
                if (request.IsGet()) {
                    return this.realTimeUploadAgeLimit.ToString() ?? "";
                }
                this.realTimeUploadAgeLimit = request.GetInt();
            } else if (request.Is("IgnoreEntries")) {
                if (request.IsGet()) {
                    return StringHelper.Join(this.ignoreEntries, ",");
                } else {
                    // Split on commas, and each entry is lowercased later in AddDirectoryEntry
                    // before it is compared. Example: ".,.." drops the "." and ".." entries.
                    this.ignoreEntries = StringHelper.Split(request.GetValue(), ",", true, false);
                }
            } else if (request.Is("SimultaneousTransferLimit")) {
                if (request.IsGet()) {
                    return this.simultaneousTransferLimit.ToString() ?? "";
                }
                this.simultaneousTransferLimit = request.GetInt();
            } else if ((request.Is("NegotiatedProtocolVersion")) && request.IsGet()) {
                return this.NegotiatedVersion.ToString() ?? "";
            } else if (request.Is("RealPathControlFlag")) {
                if (request.IsGet()) {
                    return this.realPathControlFlag.ToString() ?? "";
                }
                this.realPathControlFlag = request.GetInt();
            } else if (request.Is("AllowBackslashInName")) {
                if (request.IsGet()) {
                    return this.allowBackslash.ToString() ?? "";
                }
                this.allowBackslash = request.GetBool();
            } else if ((request.Is("ReadLink")) && !request.IsGet()) {
                return this.ReadLink(request.GetValue());
            } else if ((request.Is("SendSFTPPacket")) && !request.IsGet()) {
                return this.SendRawPacket(request.GetValue());
            } else if (request.Is("AsyncTransfer")) {
                if (request.IsGet()) {
                    return this.asyncTransfer.ToString() ?? "";
                }
                this.asyncTransfer = request.GetBool();
            } else if (request.Is("PreserveFileTime")) {
                if (request.IsGet()) {
                    return this.preserveFileTime.ToString() ?? "";
                }
                this.preserveFileTime = request.GetBool();
            } else if (request.Is("MaxOutstandingPackets")) {
                if (request.IsGet()) {
                    return this.maxOutstandingPackets.ToString() ?? "";
                }
                this.maxOutstandingPackets = request.GetInt();
            } else if (request.Is("FileMaskDelimiter")) {
                if (request.IsGet()) {
                    return this.fileMaskDelimiter;
                }
                this.fileMaskDelimiter = request.GetRawValue();
            } else if (request.Is("ExcludeFileMask")) {
                if (request.IsGet()) {
                    return this.excludeFileMask;
                }
                this.excludeFileMask = request.GetRawValue();
            } else if ((request.Is("CheckFileHash")) && request.IsGet()) {
                // Action 15 throws when the hashes differ unless suppressErrors is set, so "True"
                // is returned only when they match or errors are suppressed.
                this.PerformAction(15);
                return "True";
            } else if ((request.Is("FreeSpace")) && request.IsGet()) {
                return this.freeSpace.ToString() ?? "";
            } else if ((request.Is("TotalSpace")) && request.IsGet()) {
                return this.totalSpace.ToString() ?? "";
            } else if ((request.Is("GetSpaceInfo")) && request.IsGet()) {
                if (this.useSftpChannel) {
                    this.sftpChannel.QueryFileSystemSpace(false);
                    this.freeSpace = this.sftpChannel.GetFreeSpace();
                    this.totalSpace = this.sftpChannel.GetTotalSpace();
                } else {
                    this.PerformAction(16);
                }
            } else if (request.Is("GetSymLinkAttrs")) {
                if (request.IsGet()) return this.getSymLinkAttrs.ToString() ?? "";
                // Changing the flag drops the cached attributes, because it switches
                // GetRemoteAttributes between LSTAT and STAT.
                if (this.getSymLinkAttrs != request.GetBool()) {
                    this.getSymLinkAttrs = request.GetBool();
                    this.fileAttributes = null;
                }
            } else if (request.Is("NormalizeRemotePath")) {
                if (request.IsGet()) return this.normalizeRemotePath.ToString() ?? "";
                this.normalizeRemotePath = request.GetBool();
            } else if ((request.Is("AttrAccessTime")) && request.IsGet()) {
                return (this.currentEntryAttributes == null) ? "" : this.FormatFileTime(this.currentEntryAttributes.Size);
            } else if ((request.Is("AttrCreationTime")) && request.IsGet()) {
                return (this.currentEntryAttributes == null) ? "" : this.FormatFileTime(this.currentEntryAttributes.CreateTime);
            } else if ((request.Is("AttrFileType")) && request.IsGet()) {
                // Numeric attribute reads return "-1", and text ones return "", when no listing
                // entry is being processed.
                return (this.currentEntryAttributes != null) ? this.currentEntryAttributes.Version.ToString() ?? "" : "-1";
            } else if ((request.Is("AttrGroupId")) && request.IsGet()) {
                return (this.currentEntryAttributes == null) ? "" : this.currentEntryAttributes.Group;
            } else if ((request.Is("AttrLinkCount")) && request.IsGet()) {
                return (this.currentEntryAttributes != null) ? this.currentEntryAttributes.AclFlag.ToString() ?? "" : "-1";
            } else if ((request.Is("AttrOwnerId")) && request.IsGet()) {
                return (this.currentEntryAttributes == null) ? "" : this.currentEntryAttributes.Owner;
            } else if ((request.Is("AttrPermission")) && request.IsGet()) {
                return (this.currentEntryAttributes != null) ? this.currentEntryAttributes.Permissions.ToString() ?? "" : "-1";
            } else if (request.Is("SftpServerExec")) {
                if (request.IsGet()) return this.sftpServerExec;
                this.sftpServerExec = request.GetValue();
            } else if (request.Is("UseFxpStat")) {
                if (request.IsGet()) return this.useFxpStat.ToString() ?? "";
                this.useFxpStat = request.GetBool();
            } else if (request.Is("UseServerFileTime")) {
                if (request.IsGet()) return this.useServerFileTime.ToString() ?? "";
                this.useServerFileTime = request.GetBool();
            } else if ((request.Is("OpenFile")) && request.IsGet()) {
                // Opens the channel's current remote file for writing and returns its handle as
                // hex; "CloseFile" takes that hex text back.
                return StringHelper.ToHex(this.OpenRemoteFileHandle(this.sftpChannel.GetCurrentDirectory(), this.sftpChannel.GetRemoteFile(), true));
            } else if ((request.Is("CloseFile")) && !request.IsGet()) {
                this.CloseRemoteHandle(StringHelper.FromHex(request.GetRawValue()));
            } else if ((request.Is("SendFileData")) && !request.IsGet()) {
                byte[] data = StringHelper.FromHex(request.GetRawValue());
                // Writes the hex-decoded bytes through sftpChannel at the offset in startByte.
                this.sftpChannel.UploadRange(this.sftpChannel.GetCurrentDirectory(), this.sftpChannel.GetRemoteFile(), this.startByte, data.Length, data);
            } else if (request.Is("UseSFTPChannel") || request.Is("EnableDirectUpload")) {
                if (request.IsGet()) return this.useSftpChannel.ToString() ?? "";
                this.useSftpChannel = request.GetBool();
            } else if (request.Is("IgnoreMkdirPathErrors")) {
                if (request.IsGet()) return this.ignoreMkdirPathErrors.ToString() ?? "";
                this.ignoreMkdirPathErrors = request.GetBool();
            } else if ((request.Is("CopyRemoteFile")) && !request.IsGet()) {
                this.copyDestination = request.GetRawValue();
                this.PerformAction(27);
            } else if ((request.Is("CopyRemoteData")) && !request.IsGet()) {
                // The value is a ";"-separated list of key=value pairs with keys matched
                // case-insensitively. Example: "destfile=/b.bin;length=100;writeoffset=10" copies
                // 100 bytes to /b.bin at offset 10. A number that does not parse becomes 0, and
                // pairs without "=" or starting with "=" are skipped.
                this.copyLength = 0L;
                this.copyWriteOffset = 0L;
                String[] pairs = StringHelper.Tokenize(request.GetRawValue(), ";", true);
                for (int i = 0; i < pairs.Length; i++) {
                    int separator = pairs[i].IndexOf("=", System.StringComparison.Ordinal);
                    if (separator > 0) {
                        String key = StringHelper.Substring(pairs[i], 0, separator);
                        String value = StringHelper.SubstringFrom(pairs[i], separator + 1);
                        if (StringHelper.EqualsIgnoreCase(key, "destfile")) {
                            this.copyDestination = value;
                        }
                        else if (StringHelper.EqualsIgnoreCase(key, "length")) {
                            try {
                                this.copyLength = long.Parse(value);
                            } catch (Exception) {
                                this.copyLength = 0L;
                            }
                        }
                        else if (StringHelper.EqualsIgnoreCase(key, "writeoffset")) {
                            try {
                                this.copyWriteOffset = long.Parse(value);
                            } catch (Exception) {
                                this.copyWriteOffset = 0L;
                            }
                        }
                    }
                }
                this.PerformAction(28);
            } else return base.GetOrSetConfig(request);
            return "";
        }

        /// <summary>
        /// Builds the log text for one packet. Outgoing packets still carry their four-byte length
        /// prefix, so their type byte is at offset 4; incoming ones were stored without it, so
        /// theirs is at 0.
        /// </summary>
        public static String FormatPacketLog(ByteReader packet, bool outgoing, bool dumpData, bool dumpFileData) {
            StringAccumulator text = new StringAccumulator();

            text.Append("[SFTP] ");
            text.Append(outgoing ? "Outgoing" : "Incoming");
            text.Append(" packet type ");

            int offset = outgoing ? 4 : 0;
            String typeName = "------";
            int type = packet.GetByte(offset) & 0xFF;
            text.Append("(" + type.ToString() + ")");
            // Pads the type number so the names line up: type 5 gives "(5)  : ", 17 gives "(17) :
            // ", and 101 gives "(101): ".
            text.Append((type >= 100) ? ": " : (type >= 10) ? " : " : "  : ");

            switch (type) {
                case 1:
                    typeName = "SSH_FXP_INIT";
                    break;
                case 2:
                    typeName = "SSH_FXP_VERSION";
                    break;
                case 3:
                    typeName = "SSH_FXP_OPEN";
                    break;
                case 4:
                    typeName = "SSH_FXP_CLOSE";
                    break;
                case 5:
                    typeName = "SSH_FXP_READ";
                    break;
                case 6:
                    typeName = "SSH_FXP_WRITE";
                    break;
                case 7:
                    typeName = "SSH_FXP_LSTAT";
                    break;
                case 8:
                    typeName = "SSH_FXP_FSTAT";
                    break;
                case 9:
                    typeName = "SSH_FXP_SETSTAT";
                    break;
                case 10:
                    typeName = "SSH_FXP_FSETSTAT";
                    break;
                case 11:
                    typeName = "SSH_FXP_OPENDIR";
                    break;
                case 12:
                    typeName = "SSH_FXP_READDIR";
                    break;
                case 13:
                    typeName = "SSH_FXP_REMOVE";
                    break;
                case 14:
                    typeName = "SSH_FXP_MKDIR";
                    break;
                case 15:
                    typeName = "SSH_FXP_RMDIR";
                    break;
                case 16:
                    typeName = "SSH_FXP_REALPATH";
                    break;
                case 17:
                    typeName = "SSH_FXP_STAT";
                    break;
                case 18:
                    typeName = "SSH_FXP_RENAME";
                    break;
                case 19:
                    typeName = "SSH_FXP_READLINK";
                    break;
                case 20:
                    typeName = "SSH_FXP_SYMLINK";
                    break;
                case 101:
                    typeName = "SSH_FXP_STATUS";
                    break;
                case 102:
                    typeName = "SSH_FXP_HANDLE";
                    break;
                case 103:
                    typeName = "SSH_FXP_DATA";
                    break;
                case 104:
                    typeName = "SSH_FXP_NAME";
                    break;
                case 105:
                    typeName = "SSH_FXP_ATTRS";
                    break;
                case 200:
                    typeName = "SSH_FXP_EXTENDED";
                    break;
                case 201:
                    typeName = "SSH_FXP_EXTENDED_REPLY";
                    break;
            }
            text.Append(typeName);

            // A separate reader is used for the detail fields, moved past the length prefix so
            // that it starts on the type byte.
            ByteReader reader = new ByteReader(packet.GetBytes());
            reader.ReadBytes(offset);

            // INIT (1) and VERSION (2) carry a version number where other packets carry the
            // request id, so no id is printed for them.
            if (packet.GetByte(offset) != 1 && packet.GetByte(offset) != 2) {
                text.Append(", RequestId: " + packet.GetInt32(offset + 1).ToString());
            }

            text.Append(", Size: " + (packet.GetLength() - offset).ToString());

            long length = 0L, position = 0L;
            byte[] handle = ICharsetProvider.EmptyBytes;

            // Each case first skips the type byte and request id. READ and WRITE then show handle,
            // 64-bit offset and length; the length is masked as unsigned, so 0xFFFFFFFF prints as
            // 4294967295, not -1.
            switch (packet.GetByte(offset)) {
                case 5:
                    reader.ReadByte();
                    reader.ReadInt32();
                    handle = reader.ReadBlob();
                    position = reader.ReadInt64();
                    length = reader.ReadInt32() & 0xFFFFFFFFL;

                    text.Append(" (Offset=" + position.ToString() + " Len=" + length.ToString() + " Handle=" + StringHelper.ToHex(handle) + ")");
                    break;
                case 6:
                    reader.ReadByte();
                    reader.ReadInt32();

                    handle = reader.ReadBlob();
                    position = reader.ReadInt64();
                    length = reader.ReadInt32() & 0xFFFFFFFFL;

                    text.Append(" (Offset=" + position.ToString() + " Len=" + length.ToString() + " Handle=" + StringHelper.ToHex(handle) + ")");

                    // File payloads of WRITE and DATA packets are left out of the hex dump unless
                    // the transport's SFTP file-data logging is on.
                    if (!dumpFileData) {
                        dumpData = false;
                    }
                    break;
                case 17:
                    reader.ReadByte();
                    reader.ReadInt32();
                    text.Append(" (Path=" + reader.ReadString("UTF-8") + ")");
                    break;
                case 7:
                    reader.ReadByte();
                    reader.ReadInt32();
                    text.Append(" (Path=" + reader.ReadString("UTF-8") + ")");
                    break;
                case 103:
                    reader.ReadByte();
                    reader.ReadInt32();
                    text.Append(" (Len=" + reader.ReadInt32().ToString() + ")");
                    if (!dumpFileData) {
                        dumpData = false;
                    }
                    break;
                case 102:
                    reader.ReadByte();
                    reader.ReadInt32();
                    handle = reader.ReadBlob();
                    text.Append(" (Handle=" + StringHelper.ToHex(handle) + ")");
                    break;
                case 3:
                    reader.ReadByte();
                    reader.ReadInt32();
                    text.Append(" (Path=" + reader.ReadString("UTF-8") + ")");
                    break;
            }

            if (dumpData) {
                HexDumpBuilder dump = new HexDumpBuilder();
                dump.SetLineBreak("\r\n");
                dump.Append(packet.Slice(offset, packet.GetLength() - offset));
                text.Append(dump.GetText());
            }
            return text.GetText();
        }

        /// <summary>
        /// Log level above 1 adds a one-line summary per packet; above 2 also adds a hex dump of
        /// the packet.
        /// </summary>
        public void LogPacket(ByteReader packet, bool outgoing) {
            if (this.GetLogLevel() > 1) {
                this.OnLog(this.GetLogLevel(), SftpSession5.FormatPacketLog(packet, outgoing, this.GetLogLevel() > 2, ((SshTransportBase)this).GetLogSftpFileData()), "Info");
            }
        }

        private void SetRemotePathValue(String path) {
            this.remotePath = path;
        }

        /// <summary>
        /// Actions 3, 4 and 8 (download, upload, listing) count as transfers for WaitForCompletion;
        /// append (5) does not.
        /// </summary>
        private bool IsTransferInProgress() {
            lock (this.SyncRoot) {
                return this.currentAction == 3 || this.currentAction == 4 || this.currentAction == 8;
            }
        }

        /// <summary>
        /// Used by Cancel. It returns at once if not connected or already interrupted. Otherwise it
        /// raises interrupted and wakes waiters. With no transfer running it waits through the base
        /// class and then calls ChangeConnection(false, false). During a transfer, a thread other
        /// than the active one waits until currentAction changes.
        /// </summary>
        internal override void WaitForCompletion() {
            if (!this.IsConnected()) return;
            bool notTransferring = !this.IsTransferInProgress();
            lock (this.SyncRoot) {
                if (this.interrupted) return;
                this.interrupted = true;
                ThreadHelper.NotifyAll(this.SyncRoot);
            }
            if (notTransferring) {
                base.WaitForCompletion();
                this.ChangeConnection(false, false);
            } else if (ThreadHelper.CurrentThread() != this.GetActiveThread()) {
                int action = this.currentAction;
                while (this.currentAction == action) this.WaitUntilDeadline();
            }
        }

        /// <summary>
        /// Creates sftpChannel once. Callers wait while another thread is opening it, and the null
        /// check is repeated after the wait. The id search starts at _nextChannelId and wraps
        /// modulo GetMaxChannelCount. Example: next id 5, ids 5 and 6 taken, maximum 8 gives 7.
        /// Coming back to the start id throws 1020.
        /// </summary>
        private void EnsureSftpChannel() {
            lock (this.SyncRoot) {
                while (this.openingChannel) this.WaitUntilDeadline();
                if (this.sftpChannel != null) return;
                this.openingChannel = true;

                try {
                    if (this.sftpChannel != null) return;
                    int channelId = base._nextChannelId;
                    while (ThreadHelper.Lookup(base._channels, channelId.ToString() ?? "") != null) {
                        channelId = (channelId + 1) % this.GetMaxChannelCount();
                        if (channelId == base._nextChannelId) {
                            throw new EngineException(1020, "No channels available.");
                        }
                    }
                    base._nextChannelId = channelId;
                    this.LogInfo("Attempting to open \"session\" channel [" + channelId.ToString() + "].");
                    this.sftpChannel = new SftpSession4(this, "session", channelId.ToString() ?? "");
                    this.sftpChannel.SetWindow(channelId, this.GetMaxWindowSize(), this.GetMaxPacketSize());
                    ThreadHelper.Store(base._channels, channelId.ToString() ?? "", this.sftpChannel);
                    // The new channel copies the current settings. Settings changed afterwards
                    // reach it only where a setter forwards them, as SetOverwrite does.
                    this.sftpChannel.SetOverwriteTargets(this.overwrite);
                    this.sftpChannel.SetTransferMode(this.transferMode);
                    this.sftpChannel.SetWindowsPaths(this.allowBackslash);
                    this.sftpChannel.SetBufferSize(this.maxFileData);
                    this.sftpChannel.SetLocalEolBytes(this.localEol);
                    this.sftpChannel.SetRequestedVersion(this.protocolVersion);
                    this.sftpChannel.SetCacheCleanupMs(this.cacheCleanupMs);
                    this.sftpChannel.SetSftpCommand(this.sftpServerExec);
                    this.sftpChannel.InitializeSession(this);
                } finally {
                    // Cleared in finally so that waiting threads are released even if
                    // InitializeSession throws.
                    this.openingChannel = false;
                }
            }
        }

        /// <summary>
        /// Runs one numbered action. It rejects a second action while one runs, connects first
        /// where needed, and reports errors through OnError. It always restores currentAction and,
        /// except after action 1, clears pendingArgument on the way out.
        /// </summary>
        private void PerformAction(int action) {
            int previousAction = this.currentAction;
            lock (this.SyncRoot) {
                // Action 0 means cancel: it is handled before the busy check so that it can stop a
                // running action.
                if (action == 0) {
                    this.WaitForCompletion();
                    return;
                }
                if (this.currentAction != 0) {
                    throw new EngineException(143, "Busy performing current action.");
                }
                // Connect (1), action 2, change directory (11) and disconnect (26) run without a
                // connection. Any other action runs action 1 first when autoConnect is set, while
                // currentAction is still 0, so the nested connect passes the busy check.
                if (action != 1 && action != 2 && action != 11 && action != 26) {
                    if (!this.IsConnected()) {
                        if (this.autoConnect) this.ExecuteAction(1);
                        else throw new EngineException(32000, "Connection disconnected.");
                    }
                }
                this.currentAction = action;
                this.interrupted = false;
            }
            this.BeginBlockingCall();
            this.lastError = null;
            try {
                ByteReader request = null;
                ByteReader response = null;
                String path = null;
                int serverVersion; String touchPath;
                TransferState touchTransfer; String deletePath, newName, directory; String[] segments; String removePath; TransferState attributesTransfer;
                switch (action) {
                    // Opens a session channel and asks for the sftp subsystem, or exec of
                    // sftpServerExec. If that request fails, it falls back to a shell. It then
                    // sends INIT with protocolVersion and expects VERSION (2).
                    case 1:
                        base.StartSession();
                        this.BeginBlockingCall();
                        this.sftpChannel = null;
                        this.channel = this.OpenChannel2("session");
                        try {
                            if (!StringHelper.IsNullOrEmpty(this.sftpServerExec)) {
                                this.StartChannelService(this.channel, "exec", this.sftpServerExec);
                            } else this.StartChannelService(this.channel, "subsystem", "sftp");
                        } catch (EngineException) {
                            this.LogInfo("Request for sftp subsystem failed; attempting fallback.");
                            this.StartChannelService(this.channel, "shell", null);
                        }
                        request = FileHelpers.CreateHeader(1);
                        request.WriteInt32(this.protocolVersion);
                        response = this.SendAndReceive(request, (byte)2, 0, "FXP initialization");
                        serverVersion = response.ReadInt32();
                        this.NegotiatedVersion = Math.Min(this.protocolVersion, serverVersion);
                        // Extensions are read as name/data pairs only above version 3; the
                        // "newline" extension sets serverEol and ends the scan.
                        if (this.NegotiatedVersion > 3) {
                            while (response.GetPosition() < response.GetLength()) {
                                String extensionName = response.ReadAsciiString();
                                String extensionData = response.ReadAsciiString();
                                if (extensionName.Equals("newline")) {
                                    this.serverEol = StringHelper.ToBytes(extensionData);
                                    break;
                                }
                            }
                        }
                        this.LogInfo("Negotiated SFTP protocol draft version: " + this.NegotiatedVersion.ToString());
                        // The starting directory is resolved right after connecting; on failure
                        // the error keeps its code and gains the path in its message.
                        if (this.resolveRealPath) {
                            try {
                                this.remotePath = this.ResolveRealPath(this.AppendTrailingSlash(this.remotePath));
                            } catch (EngineException ex) {
                                String message = "Could not resolve initial remote path \"" + this.remotePath + "\": " + ex.GetMessageText();
                                throw new EngineException(ex.GetCode(), message);
                            }
                        }
                        break;
                    case 26:
                        base.Disconnect();
                        break;
                    case 2:
                        break;
                    case 3:
                        if (this.asyncTransfer) {
                            this.DownloadPipelined();
                        } else {
                            this.DownloadSequential();
                        }
                        break;
                    case 4:
                    case 5:
                        if (this.asyncTransfer) {
                            this.UploadPipelined();
                        } else {
                            this.UploadSequential();
                        }
                        break;
                    // Touch: absolute names are used as given, and relative ones are joined to
                    // remotePath before OpenTransfer opens them with action code 14.
                    case 14:
                        touchPath = "";
                        if (this.pendingArgument.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                            touchPath = this.pendingArgument;
                        } else {
                            touchPath = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, this.pendingArgument);
                        }
                        touchTransfer = null;
                        try {
                            touchTransfer = this.OpenTransfer(touchPath, 0L);
                        } finally {
                            if (touchTransfer != null) {
                                this.CloseRemoteHandle(touchTransfer.GetBuffer());
                            }
                        }
                        break;
                    case 6:
                        deletePath = "";
                        if (this.pendingArgument.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                            deletePath = this.pendingArgument;
                        } else {
                            deletePath = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, this.pendingArgument);
                        }
                        request = FileHelpers.CreateHeader(13);
                        request.WriteString(deletePath, this.GetCharset());
                        this.SendAndReceive(request, (byte)101, 0, "File delete");
                        break;
                    // Rename source is RemoteFile joined to remotePath, and the target is the
                    // pending argument. Version 1 servers are refused with error 1104 before any
                    // packet is sent.
                    case 7:
                        newName = this.pendingArgument;
                        if (!this.pendingArgument.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                            newName = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, newName);
                        }
                        if (this.NegotiatedVersion == 1) {
                            String message = "Server does not support renaming (version " + this.NegotiatedVersion.ToString() + ").";
                            throw new EngineException(1104, message);
                        }
                        path = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, this.remoteFile);
                        request = FileHelpers.CreateHeader(18);
                        request.WriteString(path, this.GetCharset());
                        request.WriteString(newName, this.GetCharset());
                        this.SendAndReceive(request, (byte)101, 0, "File rename");
                        break;
                    case 8:
                        this.ListDirectory();
                        break;
                    // Mkdir. An absolute argument starts from "/", otherwise from remotePath, and
                    // each slash-separated segment is appended in turn. The attribute block is a
                    // zero flags word, plus the type byte 2 from version 4 up.
                    case 9:
                        directory = null;
                        if (this.pendingArgument.StartsWith(SshAlgorithms.slash, System.StringComparison.Ordinal)) {
                            directory = "/";
                        } else {
                            directory = this.remotePath;
                        }
                        segments = StringHelper.SplitPath(this.pendingArgument, SshAlgorithms.slash);
                        // Example: "a/b/c" under "/home/u/" sends MKDIR for /home/u/a and
                        // /home/u/a/b ignoring failures, then /home/u/a/b/c, whose failure is
                        // raised.
                        if (this.ignoreMkdirPathErrors) {
                            for (int i = 0; i < segments.Length - 1; i++) {
                                directory = FileHelpers.CombinePath(this.allowBackslash, directory, segments[i]);
                                request = FileHelpers.CreateHeader(14);
                                request.WriteString(directory, this.GetCharset());
                                request.WriteInt32(0);
                                if (this.NegotiatedVersion >= 4) {
                                    request.AppendByte(2);
                                }
                                try {
                                    this.SendAndReceive(request, (byte)101, 0, "Make directory");
                                } catch (EngineException) {
                                }
                            }
                            directory = FileHelpers.CombinePath(this.allowBackslash, directory, segments[segments.Length - 1]);
                            request = FileHelpers.CreateHeader(14);
                            request.WriteString(directory, this.GetCharset());
                            request.WriteInt32(0);
                            if (this.NegotiatedVersion >= 4) {
                                request.AppendByte(2);
                            }
                            this.SendAndReceive(request, (byte)101, 0, "Make directory");
                        } else {
                            // Without ignoreMkdirPathErrors, only segments for which FileExists
                            // returns false get a MKDIR, so existing parents are skipped and any
                            // MKDIR failure is raised.
                            for (int i = 0; i < segments.Length; i++) {
                                directory = FileHelpers.CombinePath(this.allowBackslash, directory, segments[i]);
                                if (!this.FileExists(directory)) {
                                    request = FileHelpers.CreateHeader(14);
                                    request.WriteString(directory, this.GetCharset());
                                    request.WriteInt32(0);
                                    if (this.NegotiatedVersion >= 4) {
                                        request.AppendByte(2);
                                    }
                                    this.SendAndReceive(request, (byte)101, 0, "Make directory");
                                }
                            }
                        }
                        break;
                    case 10:
                        removePath = "";
                        if (this.pendingArgument.StartsWith(SshAlgorithms.slash, System.StringComparison.Ordinal)) {
                            removePath = this.pendingArgument;
                        } else {
                            removePath = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, this.pendingArgument);
                        }
                        request = FileHelpers.CreateHeader(15);
                        request.WriteString(removePath, this.GetCharset());
                        this.SendAndReceive(request, (byte)101, 0, "Remove directory");
                        break;
                    // Change directory. Empty means "."; a relative path is joined to a non-empty
                    // current directory. When connected and resolution is on, the path is resolved
                    // with a trailing slash. Example: "/home/u/" plus "docs" becomes
                    // "/home/u/docs/" before REALPATH.
                    case 11:
                        path = this.pendingArgument;
                        if ((path == null) || (path.Length == 0)) {
                            path = ".";
                        }
                        if ((this.remotePath != null) && (this.remotePath.Length > 0) && !path.Equals(".")) {
                            path = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, path);
                        }
                        if (this.IsConnected() && this.resolveRealPath) {
                            path = this.ResolveRealPath(this.AppendTrailingSlash(path));
                        }
                        this.remotePath = path;
                        // The old listing belongs to the previous directory, so it is dropped.
                        this.directoryEntries.Clear();
                        break;
                    // Applies fileAttributes to RemoteFile: from version 4 it uses FSETSTAT on an
                    // opened handle, otherwise SETSTAT on the joined path. The handle is closed in
                    // finally and the attributes are read back so the cache matches the server.
                    case 12:
                        if (this.fileAttributes == null) {
                            String message = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
                            throw new EngineException(1100, message);
                        }
                        attributesTransfer = null;
                        try {
                            // The channel's cached entry for this file would now be out of date,
                            // so it is removed first.
                            if (this.sftpChannel != null) this.sftpChannel.RemoveCachedFile(this.remotePath, this.remoteFile);
                            if (this.NegotiatedVersion >= 4) {
                                attributesTransfer = this.OpenTransfer(this.remoteFile, this.startByte);
                            }
                            if (attributesTransfer != null) {
                                request = FileHelpers.CreateHeader(10);
                                request.WriteBlob(attributesTransfer.GetBuffer());
                            } else {
                                path = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, this.remoteFile);
                                request = FileHelpers.CreateHeader(9);
                                request.WriteString(path, this.GetCharset());
                            }
                            this.fileAttributes.WriteTo(request, this.NegotiatedVersion);
                            this.SendAndReceive(request, (byte)101, 0, "Set file properties");
                        } finally {
                            if (this.NegotiatedVersion >= 4 && this.IsConnected() && attributesTransfer != null) {
                                this.CloseRemoteHandle(attributesTransfer.GetBuffer());
                            }
                        }
                        this.fileAttributes = this.GetRemoteAttributes(this.remoteFile, this.getSymLinkAttrs);
                        break;
                    case 13:
                        this.fileAttributes = this.GetRemoteAttributes(this.remoteFile, this.getSymLinkAttrs);
                        break;
                    case 15:
                        this.CheckFileHash();
                        break;
                    case 16:
                        this.QuerySpaceInfo();
                        break;
                    case 27:
                        this.CopyRemoteFile();
                        break;
                    case 28:
                        this.CopyRemoteData();
                        break;
                }
            } catch (EngineException ex) {
                this.OnError(ex.GetCode(), ex.GetMessageText());
                this.lastError = ex;
            } finally {
                this.PopThread();
                lock (this.SyncRoot) {
                    // currentAction still holds this action here. Keeping the argument after
                    // action 1 means that an automatic connect, run inside another action's setup,
                    // leaves that action's argument in place.
                    if (this.currentAction != 1) {
                        this.pendingArgument = "";
                    }
                    this.currentAction = previousAction;
                    // Rethrown only after currentAction is restored, so the session is idle again
                    // when the caller sees the error.
                    if (this.lastError != null && !this.suppressErrors) throw this.lastError;
                    this.ThrowPendingErrors();
                }
                // After the action ends, the SFTP channel gets a chance to deliver its queued
                // work.
                if (this.sftpChannel != null) this.sftpChannel.DispatchPending();
            }
        }

        /// <summary>
        /// With useFxpStat, sends LSTAT (7) when symLinkAttrs is set, otherwise STAT (17), adding
        /// the 0xFFFF flags word from version 4. Otherwise it lists remotePath and returns the
        /// attributes of the entry whose joined name equals the path, or null if the listing ends
        /// without a match.
        /// </summary>
        private SftpAttributes GetRemoteAttributes(String path, bool symLinkAttrs) {
            if (!path.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                path = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, path);
            }
            if (this.useFxpStat) {
                ByteReader request = FileHelpers.CreateHeader(symLinkAttrs ? (byte)7 : (byte)17);
                request.WriteString(path, this.GetCharset());
                if (this.NegotiatedVersion >= 4) {
                    request.WriteInt32(0xFFFF);
                }
                ByteReader response = this.SendAndReceive(request, (byte)105, 0, "Get file properties");
                return new SftpAttributes(response, this.NegotiatedVersion);
            } else {
                this.OpenRemoteDirectory(this.remotePath);
                ByteReader request; bool done = false;
                try {
                    do {
                        this.CheckInterrupted();
                        request = FileHelpers.CreateHeader(12);
                        request.WriteBlob(this.directoryHandle);
                        ByteReader response = this.SendAndReceive(request, (byte)104, 1, "Read remote directory");
                        // A NAME reply carries a count of entries; a STATUS reply (end of
                        // directory, status 1 allowed) ends the scan.
                        if (SshTransportBase.GetMessageType(response) == 104) {
                            for (int count = response.ReadInt32(), i = 0; i < count; i++) {
                                String name = response.ReadString(this.GetCharset());
                                // Up to version 3 every entry carries a long-name string after the
                                // file name, which must be skipped before the attributes can be
                                // parsed.
                                if (this.NegotiatedVersion <= 3) response.ReadString(this.GetCharset());
                                SftpAttributes attributes = new SftpAttributes(response, this.NegotiatedVersion);
                                if (path.Equals(FileHelpers.CombinePath(this.allowBackslash, this.remotePath, name))) return attributes;
                            }
                        } else if (SshTransportBase.GetMessageType(response) == 101) {
                            done = true;
                        }
                    } while (!done);
                } finally {
                    this.CloseRemoteDirectory();
                }
                return null;
            }
        }

        /// <summary>
        /// Opens RemoteFile and sends the "check-file-handle" extended request with an algorithm
        /// list (md5 left out in FIPS mode). It then hashes the whole local file with the algorithm
        /// the server chose and compares the result with the rest of the reply. The handle is
        /// closed in finally.
        /// </summary>
        private void CheckFileHash() {
            TransferState transfer = null;
            try {
                transfer = this.OpenTransfer(this.remoteFile, this.startByte);
                ByteReader request = FileHelpers.CreateHeader(200);
                request.WriteString("check-file-handle");
                request.WriteBlob(transfer.GetBuffer());
                request.WriteString(ICharsetProvider.FipsMode ? "sha256,sha224,sha384,sha512,sha1" : "sha256,sha224,sha384,sha512,sha1,md5");
                request.WriteInt64(0L);
                request.WriteInt64(0L);
                request.WriteInt32(0);
                ByteReader response = this.SendAndReceive(request, (byte)201, 0, "Check file hash");

                String algorithm = response.ReadAsciiString();
                byte[] remoteHash = response.ReadBytes(response.GetRemaining());
                BufferUtil localHash = new BufferUtil();
                try {
                    // If the local file cannot be hashed, localHash stays empty and its length
                    // differs from the server's hash, so error 1109 is raised.
                    long length = new LocalFileInfo(this.localFile).GetLength();
                    localHash.Append(FileHelpers.ComputeHash(this.localFile, 0L, length, algorithm));
                } catch (Exception) { }

                if (localHash.GetLength() == remoteHash.Length) {
                    bool equal = true;
                    for (int i = 0; i < remoteHash.Length; i++) {
                        if (localHash.GetByte(i) != remoteHash[i]) {
                            equal = false;
                            break;
                        }
                    }
                    if (equal) return;
                }

                throw new EngineException(1109, "Hashes do not match. The remote file is different from the localfile.");
            } finally {
                if (transfer != null) this.CloseRemoteHandle(transfer.GetBuffer());
            }
        }

        private void QuerySpaceInfo() {
            ByteReader request = FileHelpers.CreateHeader(200);
            request.WriteString("statvfs@openssh.com");
            request.WriteString(this.remotePath);
            ByteReader response = new ByteReader();
            try {
                response = this.SendAndReceive(request, (byte)201, 0, "Statvfs");
                long blockSize = 0L, totalBlocks = 0L, freeBlocks = 0L;
                blockSize = response.ReadInt64();
                response.ReadInt64();
                totalBlocks = response.ReadInt64();
                freeBlocks = response.ReadInt64();
                response.ReadInt64();
                response.ReadInt64();
                response.ReadInt64();
                response.ReadInt64();
                response.ReadInt64();
                response.ReadInt64();
                response.ReadInt64();
                this.freeSpace = freeBlocks * blockSize;
                this.totalSpace = totalBlocks * blockSize;
                return;
            } catch (Exception ex) {
                this.freeSpace = this.totalSpace = 0L;
                this.OnError((int)ex.GetHashCode(), EngineException.Describe(ex));
            }

            request = FileHelpers.CreateHeader(200);
            request.WriteString("space-available");
            request.WriteString(this.remotePath);
            response = new ByteReader();
            try {
                response = this.SendAndReceive(request, (byte)201, 0, "Query avaliable space");
            } catch (Exception ex) {
                this.totalSpace = this.freeSpace = 0L;
                this.OnError((int)ex.GetHashCode(), EngineException.Describe(ex));
                return;
            }
            try {
                long bytesOnDevice = 0L, unusedBytesOnDevice = 0L, bytesAvailable = 0L, unusedBytesAvailable = 0L;
                bytesOnDevice = (long)response.ReadInt64();
                unusedBytesOnDevice = (long)response.ReadInt64();
                bytesAvailable = (long)response.ReadInt64();
                unusedBytesAvailable = (long)response.ReadInt64();
                response.ReadInt32(); // reserved
                // Device-wide figures are preferred when non-zero, otherwise the figures available
                // to the user. Example: bytesOnDevice 0 and bytesAvailable 5000 give a total of
                // 5000. If the reply cannot be parsed, both values become 0.
                this.freeSpace = unusedBytesOnDevice > 0 ? unusedBytesOnDevice : unusedBytesAvailable;
                this.totalSpace = bytesOnDevice > 0 ? bytesOnDevice : bytesAvailable;
            } catch (Exception ) {
                this.totalSpace = this.freeSpace = 0L;
            }
        }

        /// <summary>
        /// Sends the "copy-file" extended request. Relative source and destination names are joined
        /// to remotePath, and the overwrite flag is passed on. A failing status raises the error
        /// from ReceivePacket.
        /// </summary>
        public void CopyRemoteFile() {
            String source = this.remoteFile;
            if (!source.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                source = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, this.remoteFile);
            }
            String destination = this.copyDestination;
            if (!destination.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                destination = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, this.copyDestination);
            }

            ByteReader request = FileHelpers.CreateHeader(200);
            request.WriteString("copy-file");
            request.WriteString(source);
            request.WriteString(destination);
            request.WriteBool(this.overwrite);
            ByteReader response = this.SendAndReceive(request, (byte)101, 0, "Copy remote file");
        }

        /// <summary>
        /// Opens the source for reading and the destination for writing, then sends "copy-data" so
        /// the server copies copyLength bytes from startByte to copyWriteOffset. Both handles are
        /// closed in finally if they were opened.
        /// </summary>
        public void CopyRemoteData() {
            TransferState source = null, destination = null;
            try {
                String sourcePath = this.remoteFile;
                if (!sourcePath.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                    sourcePath = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, this.remoteFile);
                }
                try {
                    // OpenTransfer and FileHelpers.CreateRequest choose read or write by
                    // currentAction, so it is set to 3 (download) and then 4 (upload) while
                    // opening, and restored to 28 either way.
                    this.currentAction = 3;
                    source = this.OpenTransfer(sourcePath, 0L);
                }
                finally {
                    this.currentAction = 28;
                }
                String destinationPath = this.copyDestination;
                if (!destinationPath.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                    destinationPath = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, this.copyDestination);
                }
                try {
                    this.currentAction = 4;
                    destination = this.OpenTransfer(destinationPath, this.copyWriteOffset);
                }
                finally {
                    this.currentAction = 28;
                }
                ByteReader request = FileHelpers.CreateHeader(200);
                request.WriteString("copy-data");
                request.WriteBlob(source.GetBuffer());
                request.WriteInt64(this.startByte); //read-data-offset
                request.WriteInt64(this.copyLength); //read-data-length
                request.WriteBlob(destination.GetBuffer());
                request.WriteInt64(this.copyWriteOffset); //write-data-offset
                ByteReader response = this.SendAndReceive(request, (byte)101, 0, "Copy remote data");

            } finally {
                if (source != null) this.CloseHandle(source.GetBuffer());
                if (destination != null) this.CloseHandle(destination.GetBuffer());
            }
        }

        /// <summary>
        /// Sends one request and waits for the reply that carries the id WritePacket just stamped.
        /// A STATUS equal to allowedStatus (or 0) returns normally and leaves its code in
        /// lastStatusCode; -1 skips all type and status checks.
        /// </summary>
        private ByteReader SendAndReceive(ByteReader request, byte expectedType, int allowedStatus, String operation) {
            try {
                lock (this.SyncRoot) {
                    this.waitingForResponse = true;
                    this.lastStatusCode = 0;
                }
                this.WritePacket(request);
                return this.ReceivePacket((int)expectedType, allowedStatus, this.requestId, operation);
            } finally {
                lock (this.SyncRoot) {
                    this.waitingForResponse = false;
                    ThreadHelper.NotifyAll(this.SyncRoot);
                }
            }
        }

        /// <summary>
        /// Gives the decoded packet four zero bytes in front for its length, which WritePacket
        /// fills in together with a new request id (unless the type is INIT). The reply is returned
        /// encoded, without any type or status check.
        /// </summary>
        private String SendRawPacket(String packetText) {
            byte[] data = this.DecodePacket(packetText);
            ByteReader packet = new ByteReader();
            packet.WriteInt32(0);
            packet.WriteBytes(data);
            ByteReader response = this.SendAndReceive(packet, (byte)0, -1, "");
            return this.EncodePacket(response.GetBytes());
        }

        /// <summary>
        /// A key re-exchange in progress also counts as incomplete, so WritePacket holds packets
        /// until it ends.
        /// </summary>
        protected internal override bool IsKeyExchangeComplete() {
            return base.IsKeyExchangeComplete() && !this._keyReexchangeInProgress;
        }

        /// <summary>
        /// Waits until no other thread is sending and key exchange is complete, then fills in the
        /// length as total minus the four-byte prefix. Example: a 13-byte buffer gets length 9.
        /// Every packet except INIT (type 1, which carries the version there) gets the next request
        /// id at offset 5.
        /// </summary>
        private void WritePacket(ByteReader packet) {
            lock (this.SyncRoot) {
                while (this.sending) {
                    this.WaitUntilDeadline();
                }
                if (!this.sending) {
                    while (!this.IsKeyExchangeComplete()) {
                        this.WaitUntilDeadline();
                    }
                }
                this.sending = true;
            }
            try {
                packet.SetInt32(0, packet.GetLength() - 4);
                if (packet.GetByte(4) != 1) {
                    packet.SetInt32(5, ++this.requestId);
                }
                this.channel.ForwardData(packet.GetBuffer(), 0, packet.GetLength());
            } finally {
                // Logging and the release of the sending flag run in finally, so a failed send
                // still wakes other writers.
                this.LogPacket(packet, true);
                lock (this.SyncRoot) {
                    this.sending = false;
                    ThreadHelper.NotifyAll(this.SyncRoot);
                }
            }
        }

        /// <summary>
        /// Blocks until a packet is queued, failing with 1001 if the connection drops while
        /// waiting. It takes the head packet and checks its id against expectedId (VERSION has
        /// none) and its type against expectedType. A STATUS other than 0 or allowedStatus becomes
        /// error 1103. Then it waits for positive channel credit before returning.
        /// </summary>
        protected internal ByteReader ReceivePacket(int expectedType, int allowedStatus, int expectedId, String operation) {
            lock (this.SyncRoot) {
                this.waitingForResponse = true;
                try {
                    while (this.receivedPackets.Count == 0) {
                        this.WaitUntilDeadline();
                        if (!this.IsConnected()) {
                            String message = "Encountered error while waiting for packet: server disconnected.";
                            throw new EngineException(1001, message);
                        }
                    }
                } finally {
                    this.waitingForResponse = false;
                    ThreadHelper.NotifyAll(this.SyncRoot);
                }
            }

            ByteReader packet = null;
            lock (this.SyncRoot) {
                packet = (ByteReader)this.receivedPackets[0];
                this.receivedPackets.RemoveAt(0);
            }

            int type = SshTransportBase.GetMessageType(packet);
            try {
                if (type != 2) {
                    this.lastResponseId = packet.ReadInt32();
                    if (this.lastResponseId != expectedId) {
                        String message = operation + " failed: received invalid response from server (expected response id " + expectedId.ToString() + "; received " + this.lastResponseId.ToString() + ").";
                        throw new EngineException(1105, message);
                    }
                }
                if (allowedStatus != -1) {
                    if (type == 101) {
                        this.lastStatusCode = packet.ReadInt32();
                        if ((this.lastStatusCode != 0) && (this.lastStatusCode != allowedStatus)) {
                            String errorText = null;
                            // From version 3 the server sends its own error text; older versions
                            // get a local message for the code. Example: code 2 during a delete
                            // gives "File delete failed [2]: " plus the text, with a period added
                            // if missing.
                            if (this.NegotiatedVersion > 2) {
                                errorText = packet.ReadString(this.GetCharset());
                            } else {
                                errorText = FileHelpers.GetErrorMessage(this.lastStatusCode);
                            }
                            String message = operation + " failed [" + this.lastStatusCode.ToString() + "]";
                            if ((errorText != null) && (errorText.Length > 0)) {
                                message = message + ": " + errorText;
                            }
                            if (!message.EndsWith(".", System.StringComparison.Ordinal)) {
                                message += ".";
                            }
                            throw new EngineException(1103, message);
                        }
                    } else if (type != expectedType) {
                        String message = operation + " failed: received invalid response from server (expected response type " + expectedType.ToString() + "; received " + type.ToString() + ").";
                        throw new EngineException(1105, message);
                    }
                }
                while (this.channel.GetCredit() <= 0L) {
                    this.WaitUntilDeadline();
                }
            } finally {
                this.LogPacket(packet, false);
            }
            return packet;
        }

        /// <summary>
        /// Does nothing without a connection or with an empty handle; otherwise it sends CLOSE and
        /// requires status 0.
        /// </summary>
        private void CloseHandle(byte[] handle) {
            if (!this.IsConnected()) return;
            if (!BufferUtil.AreEqual(handle, ICharsetProvider.EmptyBytes)) {
                ByteReader request = FileHelpers.CreateHeader(4);
                request.WriteBlob(handle);
                this.SendAndReceive(request, (byte)101, 0, "Close file handle");
            }
        }

        /// <summary>
        /// Closes the local streams of each transfer and, while still connected, the remote handle
        /// of each transfer that has one.
        /// </summary>
        private void CloseTransfers(CertificateList transfers) {
            for (int i = 0; i < transfers.Count; i++) {
                TransferState transfer = (TransferState)transfers[i];
                if (!transfer.IsClosed()) transfer.CloseStreams();
                if ((transfer.GetBuffer() != null) && (transfer.GetBuffer().Length > 0) && this.IsConnected()) {
                    this.CloseRemoteHandle(transfer.GetBuffer());
                }
            }
        }

        /// <summary>
        /// Sends OPENDIR (11) and keeps the returned handle in directoryHandle for READDIR and
        /// CloseRemoteDirectory.
        /// </summary>
        public void OpenRemoteDirectory(String path) {
            if (this.useSftpChannel) {
                this.sftpChannel.OpenDirectoryHandle(path);
            } else {
                ByteReader request = FileHelpers.CreateHeader(11);
                request.WriteString(path, this.GetCharset());
                ByteReader response = this.SendAndReceive(request, (byte)102, 0, "Open remote directory");
                this.directoryHandle = response.ReadBlob();
            }
        }

        ///<summary>
        /// <para>Closes the current remote directory.</para>
        /// </summary>
        public void CloseRemoteDirectory() {
            if (this.useSftpChannel) {
                this.sftpChannel.CloseDirectoryHandle();
            } else {
                this.CloseHandle(this.directoryHandle);
                this.directoryHandle = ICharsetProvider.EmptyBytes;
            }
        }

        /// <summary>
        /// Lists remotePath by calling READDIR until the server returns STATUS (status 1 allowed)
        /// or an empty NAME packet. The directory handle is always closed, but the end-transfer
        /// event is raised only when the listing completes.
        /// </summary>
        private void ListDirectory() {
            this.directoryEntries.Clear();
            ByteReader request;  bool done;
            if ((this.remotePath == null) || (this.remotePath.Length == 0)) {
                String message = "You must set RemotePath before attempting to list the directory.";
                throw new EngineException(1106, message);
            }
            this.OpenRemoteDirectory(this.remotePath);
            done = false;
            try {
                this.OnStartTransfer(1, "", this.remotePath);
                do {
                    this.CheckInterrupted();
                    request = FileHelpers.CreateHeader(12);
                    request.WriteBlob(this.directoryHandle);
                    ByteReader response = this.SendAndReceive(request, (byte)104, 1, "Read remote directory");
                    if (SshTransportBase.GetMessageType(response) == 104) {
                        int count = response.ReadInt32();
                        if (count == 0) {
                            this.OnLog(1, "Empty directory listing packet. Aborting read remote directory.", "Info");
                            done = true;
                        }
                        for (int i = 0; i < count; i++) {
                            String name = response.ReadString(this.GetCharset());

                            String longName = name;
                            if (this.NegotiatedVersion <= 3) {
                                longName = response.ReadString(this.GetCharset());
                            }

                            SftpAttributes attributes = new SftpAttributes(response, this.NegotiatedVersion);
                            this.currentEntryAttributes = attributes;
                            KeyEntryInfo entry = new KeyEntryInfo(longName, name, attributes.DirectoryFlag, attributes.SymlinkFlag, attributes.ModifiedTime, this.FormatFileTime(attributes.AllocationSize));
                            // With no RemoteFile mask and no exclude mask every entry is kept.
                            // Otherwise an entry must match a RemoteFile mask (or there is none)
                            // and must match no exclude mask. Example: masks "*.txt|*.log" with
                            // delimiter "|" and exclude "old*" keep "a.log" but drop "old.txt".
                            bool include = StringHelper.IsNullOrEmpty(this.remoteFile) && StringHelper.IsNullOrEmpty(this.excludeFileMask);
                            if (!include) {
                                if (!StringHelper.IsNullOrEmpty(this.fileMaskDelimiter)) {
                                    if (!StringHelper.IsNullOrEmpty(this.remoteFile)) {
                                        String[] masks = StringHelper.Tokenize(this.remoteFile, this.fileMaskDelimiter, true);
                                        for (int m = 0; (m < masks.Length) && !include; m++) {
                                            include = WildcardMatcher.MatchIgnoreCase(name, masks[m], this.ignoreMaskCase);
                                        }
                                    }
                                    else {
                                        include = true;
                                    }
                                    if (!StringHelper.IsNullOrEmpty(this.excludeFileMask)) {
                                        String[] excludeMasks = StringHelper.Tokenize(this.excludeFileMask, this.fileMaskDelimiter, true);
                                        bool excluded = false;
                                        for (int m = 0; (m < excludeMasks.Length) && !excluded; m++) {
                                            excluded = WildcardMatcher.MatchIgnoreCase(name, excludeMasks[m], this.ignoreMaskCase);
                                        }
                                        if (excluded) include = false;
                                    }
                                } else {
                                    if (!StringHelper.IsNullOrEmpty(this.remoteFile)) {
                                        include = WildcardMatcher.MatchIgnoreCase(name, this.remoteFile, this.ignoreMaskCase);
                                    } else {
                                        include = true;
                                    }
                                    if (!StringHelper.IsNullOrEmpty(this.excludeFileMask)) {
                                        bool excluded = WildcardMatcher.MatchIgnoreCase(name, this.excludeFileMask, this.ignoreMaskCase);
                                        if (excluded) include = false;
                                    }
                                }
                            }
                            if (include) this.AddDirectoryEntry(entry);
                            // Cleared after each entry so that the Attr* settings answer only
                            // during that entry's event.
                            this.currentEntryAttributes = null;
                        }
                    } else if (SshTransportBase.GetMessageType(response) == 101) {
                        done = true;
                    }
                } while (!done);
            } finally {
                this.CloseRemoteDirectory();
            }
            this.OnEndTransfer(1, "", this.remotePath);
        }

        /// <summary>
        /// Passes action code 4 for writing and 3 for reading to FileHelpers.CreateRequest, with
        /// offset 0, and returns the raw handle from the HANDLE reply.
        /// </summary>
        public byte[] OpenRemoteFileHandle(String directory, String path, bool forWriting) {
            if (this.useSftpChannel) return this.sftpChannel.OpenFileHandle(directory, path, forWriting);
            ByteReader request = FileHelpers.CreateRequest(directory, path, (forWriting ? 4 : 3), 0L, this.NegotiatedVersion, this.transferMode, this.overwrite, this.allowBackslash, ICharsetProvider.PathSeparator, this.GetCharset());
            ByteReader response = this.SendAndReceive(request, (byte)102, 0, "Open remote file");
            return response.ReadBlob();
        }

        /// <summary>
        /// Opens a remote file for the action in currentAction. An empty name is error 1107. For a
        /// download, or an append to an existing file, it first fetches attributes, which seed the
        /// transfer's size and time fields; for such an append the start byte is the attributes'
        /// ModifiedTime value instead of offset.
        /// </summary>
        private TransferState OpenTransfer(String path, long offset) {
            if (path.Length == 0) {
                String message = "You must set RemoteFile before attempting a download or upload.";
                throw new EngineException(1107, message);
            }
            SftpAttributes attributes = null;
            if (this.currentAction == 3 || (this.currentAction == 5 && this.FileExists(path))) {
                attributes = this.GetRemoteAttributes(path, false);
            }

            ByteReader request = FileHelpers.CreateRequest(this.remotePath, path, this.currentAction, offset, this.NegotiatedVersion, this.transferMode, this.overwrite, this.allowBackslash, ICharsetProvider.PathSeparator, this.GetCharset());
            ByteReader response = this.SendAndReceive(request, (byte)102, 0, "Open remote file");

            TransferState transfer = new TransferState(path, response.ReadBlob());

            if (this.currentAction == 5 && attributes != null) {
                transfer.SetStartByte(attributes.ModifiedTime);
            }
            else {
                transfer.SetStartByte(offset);
            }

            transfer.index = this.transferLimit;

            if (attributes != null) {
                transfer.SetBytesReceived(attributes.ModifiedTime);
                transfer.SetOffset(attributes.AllocationSize);
                transfer.SetBytesSent(attributes.Size);
                transfer.SetRate(attributes.CreateTime);
            }

            return transfer;
        }

        public void CloseRemoteHandle(byte[] handle) {
            if (this.useSftpChannel) {
                this.sftpChannel.CloseFileHandle(handle);
            } else this.CloseHandle(handle);
        }

        /// <summary>
        /// Starts queued pairs until the queue holds fewer than two entries or the transfer limit
        /// is reached. Downloads open the remote file and then the local one; uploads open the
        /// local input first and close it if the remote open fails. A failure is reported for that
        /// pair and the loop moves on.
        /// </summary>
        private void StartQueuedTransfers(CertificateList transfers) {
            lock (this.SyncRoot) {
                while (this.transferQueue.Count >= 2 && transfers.Count < this.simultaneousTransferLimit) {
                    string remoteName; string localName;

                    if (!this.IsConnected()) {
                        String message = "Connection closed unexpectedly.";
                        throw new EngineException(32000, message);
                    }

                    remoteName = (String)this.transferQueue[0];
                    localName = (String)this.transferQueue[1];

                    this.transferQueue.RemoveAt(0);
                    this.transferQueue.RemoveAt(0);

                    try {
                        TransferState transfer = null;
                        if (this.currentAction == 3) {
                            transfer = this.OpenTransfer(remoteName, 0L);
                            transfer.StartDownload(localName, this.overwrite);
                            this.OnStartTransfer(1, transfer.GetLocalPath(), transfer.GetFileName());
                        } else {
                            long[] fileLength = new long[1];
                            TransferStream input = null;
                            try {
                                input = TransferState.OpenForUpload(localName, fileLength, 0L);
                                transfer = this.OpenTransfer(remoteName, 0L);
                                transfer.StartUpload(localName, input, true);
                                transfer.SetBytesReceived(fileLength[0]);
                                this.OnStartTransfer(0, transfer.GetLocalPath(), transfer.GetFileName());
                            } catch (EngineException ex) {
                                if (input != null) {
                                    try {
                                        input.Close();
                                    } catch (System.IO.IOException) {}
                                }
                                throw ex;
                            }
                        }

                        if (transfer != null) {
                            transfers.Add(transfer);
                        }
                    } catch (EngineException ex) {
                        this.ReportTransferError(ex.GetCode(), ex.GetMessageText(), localName, remoteName);
                    }
                }
            }
        }
        
        /// <summary>
        /// Requires version 3 or higher. Sends READLINK and accepts status 5, which becomes error
        /// 1106. From the NAME reply it skips the count and returns the first name.
        /// </summary>
        private String ReadLink(String path) {
            if (this.NegotiatedVersion < 3) throw new EngineException(1103, "Not supported for SFTP version " + this.NegotiatedVersion.ToString());
            ByteReader request = FileHelpers.CreateHeader(19);
            request.WriteString(path, this.GetCharset());
            ByteReader response = this.SendAndReceive(request, (byte)104, 5, "Read link.");
            if (this.lastStatusCode == 5) {
                string message = "Cannot resolve symbol link \"" + path + "\": link target does not exist.";
                throw new EngineException(1106, message);
            }
            response.ReadInt32();
            path = response.ReadString(this.GetCharset());
            return path;
        }

        /// <summary>
        /// Pipelined download. Each transfer's pendingQueue holds the ids of its unanswered
        /// requests and a mode: 0 send STAT, 2 await attributes, 3 send OPEN, 4 await handle, 5
        /// reading, 6 send CLOSE, 7 await close, 10 finished, 1 closed locally. Requests are sent
        /// while the queue has room, and replies are matched to the transfer with the oldest
        /// pending id.
        /// </summary>
        private void DownloadPipelined() {
            CertificateList transfers = new CertificateList();
            bool single = false;
            lock (this.SyncRoot) {
                // With an empty queue this is a single download of RemoteFile. The handle is still
                // unknown, and bytesExpected holds the next read offset, starting at startByte.
                if (!(this.transferQueue.Count > 0)) {
                    single = true;
                    TransferState transfer = new TransferState(this.remoteFile, null);
                    transfer.index = this.transferLimit;
                    transfer.SetStartByte(this.startByte);
                    transfer.SetBytesExpected(this.startByte);
                    transfer.SetLocalPath(this.localFile);
                    transfer.SetFileName(this.remoteFile);
                    transfer.pendingQueue.SetCapacity(this.maxOutstandingPackets);
                    // With STAT enabled, the transfer learns the file size before opening (mode
                    // 0); otherwise it opens directly (mode 3).
                    if (this.useFxpStat) transfer.pendingQueue.SetMode(0); else transfer.pendingQueue.SetMode(3);
                    try {
                        if (this.downloadStream != null) {
                            transfer.AttachOutput(this.downloadStream, this.closeStreamsAfterUse);
                        } else {
                            transfer.StartDownload(this.localFile, this.overwrite);
                        }
                    } catch (EngineException ex) {
                        try {
                            transfer.CloseStreams();
                        } catch (EngineException) {}
                        throw ex;
                    }
                    transfers.Add(transfer);
                    this.OnStartTransfer(1, transfer.GetLocalPath(), transfer.GetFileName());
                    this.startByte = 0L;
                }
            }
            if (!this.IsConnected()) {
                String message = "Connection closed unexpectedly.";
                this.CloseTransfers(transfers);
                throw new EngineException(32000, message);
            }
            lock (this.SyncRoot) {
                try {
                    while (this.transferQueue.Count > 0 || transfers.Count > 0) {
                        if (this.transferQueue.Count > 0) {
                            // After an interruption no queued pair is started, and the loop ends
                            // once active transfers are gone.
                            if (this.interrupted && (transfers.Count == 0)) {
                                break;
                            }
                            while (!this.interrupted && (this.transferQueue.Count >= 2) && (transfers.Count < this.simultaneousTransferLimit)) {
                                string remoteName, localName, message;
                                if (!this.IsConnected()) {
                                    message = "Connection closed unexpectedly.";
                                    throw new EngineException(32000, message);
                                }
                                remoteName = (string)this.transferQueue[0];
                                localName = (string)this.transferQueue[1];

                                this.transferQueue.RemoveAt(0);
                                this.transferQueue.RemoveAt(0);

                                try {
                                    TransferState queued = new TransferState(remoteName, null);
                                    queued.SetLocalPath(localName);
                                    queued.SetFileName(remoteName);
                                    queued.pendingQueue.SetCapacity(this.maxOutstandingPackets);
                                    if (this.useFxpStat) queued.pendingQueue.SetMode(0); else queued.pendingQueue.SetMode(3);
                                    queued.StartDownload(localName, this.overwrite);
                                    this.OnStartTransfer(1, queued.GetLocalPath(), queued.GetFileName());
                                    if (queued != null) {
                                        transfers.Add(queued);
                                    }
                                } catch (EngineException ex) {
                                    this.ReportTransferError(ex.GetCode(), ex.GetMessageText(), localName, remoteName);
                                }
                            }
                        }

                        for (int i = 0; i < transfers.Count; i++) {
                            TransferState transfer = null;
                            EngineException error = null;
                            bool finished = false;

                            if (!this.IsConnected()) {
                                String message = "Connection closed unexpectedly.";
                                throw new EngineException(32000, message);
                            }

                            transfer = (TransferState)transfers[i];

                            if (transfer.IsClosed()) {
                                transfer.pendingQueue.SetMode(1);
                            } else {
                                // On interruption, transfers in modes 4 or 5 go to close (6), and
                                // those not yet holding a handle (mode 3 or lower) finish at once
                                // (10).
                                if (this.interrupted && !transfer.pendingQueue.IsFull()) {
                                    if (3 < transfer.pendingQueue.GetMode() && transfer.pendingQueue.GetMode() < 6) {
                                        transfer.pendingQueue.SetMode(6);
                                    }
                                    else if (transfer.pendingQueue.GetMode() <= 3) {
                                        transfer.pendingQueue.SetMode(10);
                                    }
                                }

                                if (transfer.pendingQueue.GetMode() == 0 && !transfer.pendingQueue.IsFull()) {
                                    string path;
                                    ByteReader statRequest;
                                    if (transfer.GetFileName().Length == 0) {
                                        string message = "You must set RemoteFile before attempting a download or upload.";
                                        throw new EngineException(1107, message);
                                    }
                                    path = transfer.GetFileName();
                                    if (!path.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                                        path = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, transfer.GetFileName());
                                    }
                                    statRequest = FileHelpers.CreateHeader(17);
                                    statRequest.WriteString(path, this.GetCharset());
                                    if (this.NegotiatedVersion >= 4) {
                                        statRequest.WriteInt32(0xFFFF);
                                    }
                                    this.WritePacket(statRequest);
                                    transfer.pendingQueue.Push(this.requestId);
                                    transfer.pendingQueue.SetMode(2);
                                } else if (transfer.pendingQueue.GetMode() == 3 && !transfer.pendingQueue.IsFull()) {
                                    ByteReader openRequest = FileHelpers.CreateRequest(this.remotePath, transfer.GetFileName(), this.currentAction, this.startByte, this.NegotiatedVersion, this.transferMode, this.overwrite, this.allowBackslash, ICharsetProvider.PathSeparator, this.GetCharset());
                                    this.WritePacket(openRequest);
                                    transfer.pendingQueue.Push(this.requestId);
                                    transfer.pendingQueue.SetMode(4);
                                } else if (transfer.pendingQueue.GetMode() == 5 && !transfer.pendingQueue.IsFull()) {
                                    long outstanding = transfer.GetBytesExpected() - transfer.GetStartByte();
                                    long offset = transfer.GetBytesExpected();
                                    if (!((transfer.GetBytesReceived() != 0L && offset <= transfer.GetBytesReceived()) || transfer.pendingQueue.GetCount() != 0) || (offset <= transfer.GetBytesReceived() && outstanding < this.channel.GetRemoteWindowSize())) {
                                        ByteReader readRequest = FileHelpers.CreateHeader(5);
                                        readRequest.WriteBlob(transfer.GetBuffer());
                                        readRequest.WriteInt64(offset);

                                        // A read that would overflow the remote window asks only
                                        // for what fits. Example: window 40000, maxFileData 32768,
                                        // outstanding 10000 requests 30000 bytes.
                                        if ((this.channel.GetRemoteWindowSize() < (this.maxFileData + outstanding)) && (outstanding < this.channel.GetRemoteWindowSize())) {
                                            readRequest.WriteUInt32(this.channel.GetRemoteWindowSize() - outstanding);
                                            transfer.SetBytesExpected(offset + this.channel.GetRemoteWindowSize() - outstanding);
                                        } else {
                                            readRequest.WriteInt32(this.maxFileData);
                                            transfer.SetBytesExpected(offset + this.maxFileData);
                                        }

                                        this.WritePacket(readRequest);
                                        transfer.pendingQueue.Push(this.requestId);
                                    }
                                }
                                else if (transfer.pendingQueue.GetMode() == 6 && !transfer.pendingQueue.IsFull()) {
                                    ByteReader closeRequest = FileHelpers.CreateHeader(4);
                                    closeRequest.WriteBlob(transfer.GetBuffer());
                                    this.WritePacket(closeRequest);
                                    transfer.pendingQueue.Push(this.requestId);
                                    transfer.pendingQueue.SetMode(7);
                                }

                                // Gives the channel a chance to deliver replies before the loop
                                // checks receivedPackets.
                                this.WaitUntilDeadline();

                                try {
                                    if (this.receivedPackets.Count > 0) {
                                        // Finds the transfer whose oldest pending id is lowest. If
                                        // the head packet carries a higher id, the reply for that
                                        // request has not arrived yet, so nothing is consumed this
                                        // pass. Note that transfer now refers to the chosen
                                        // transfer, not necessarily transfers[i].
                                        int lowestId = this.requestId;
                                        for (int j = 0; j < transfers.Count; j++) {
                                            TransferState candidate = (TransferState)transfers[j];
                                            if ((candidate.pendingQueue.GetCount() > 0) && (candidate.pendingQueue.PeekHead() < lowestId)) {
                                                transfer = candidate;
                                                lowestId = candidate.pendingQueue.PeekHead();
                                            }
                                        }
                                        if (((ByteReader)this.receivedPackets[0]).GetInt32(1) > lowestId) continue;
                                        if (transfer.pendingQueue.GetMode() == 2) {
                                            ByteReader attributesResponse = this.ReceivePacket(105, 0, lowestId, "Get file properties");
                                            transfer.pendingQueue.Observer = new SftpAttributes(attributesResponse, this.NegotiatedVersion);
                                            transfer.pendingQueue.RemoveHead(lowestId);
                                            transfer.pendingQueue.SetMode(3);
                                        } else if (transfer.pendingQueue.GetMode() == 4) {
                                            ByteReader handleResponse = this.ReceivePacket(102, 0, lowestId, "Open remote file");
                                            transfer.SetBuffer(handleResponse.ReadBlob());
                                            if (transfer.pendingQueue.Observer != null) {
                                                transfer.SetBytesReceived(transfer.pendingQueue.Observer.ModifiedTime);
                                                transfer.SetOffset(transfer.pendingQueue.Observer.AllocationSize);
                                                transfer.SetBytesSent(transfer.pendingQueue.Observer.Size);
                                                transfer.SetRate(transfer.pendingQueue.Observer.CreateTime);
                                            }
                                            transfer.pendingQueue.RemoveHead(lowestId);
                                            transfer.pendingQueue.SetMode(5);
                                        } else if (transfer.pendingQueue.GetMode() == 5) {
                                            ByteReader dataResponse = null;
                                            try {
                                                dataResponse = this.ReceivePacket(103, 1, lowestId, "Read remote file");
                                            } catch (EngineException ex) {
                                                // Status 23 while more bytes are expected than the
                                                // known size is turned into a local STATUS packet,
                                                // so the transfer closes normally instead of
                                                // failing.
                                                if ((this.lastStatusCode == 23) && (transfer.GetBytesExpected() > transfer.GetBytesReceived())) {
                                                    dataResponse = new ByteReader();
                                                    dataResponse.WriteByte((byte)101);
                                                } else {
                                                    throw ex;
                                                }
                                            }
                                            transfer.pendingQueue.RemoveHead(lowestId);
                                            if (SshTransportBase.GetMessageType(dataResponse) == 103) {
                                                bool limitReached = false;
                                                byte[] data = dataResponse.ReadBlob();
                                                if ((transfer.index > 0L) && ((data.Length + transfer.GetChunkCount()) > transfer.index)) {
                                                    data = StringHelper.SubArray(data, 0, (int)(transfer.index - transfer.GetChunkCount()));
                                                    limitReached = true;
                                                }
                                                transfer.SetStartByte(transfer.GetStartByte() + data.Length);
                                                // Once the received count reaches the known size,
                                                // the next read offset is pulled back to it, so no
                                                // more READs are issued past the end.
                                                if (transfer.GetStartByte() == transfer.GetBytesReceived()) transfer.SetBytesExpected(transfer.GetBytesReceived());
                                                transfer.AddChunks(data.Length);
                                                TransferStream output = transfer.GetOutput();
                                                if (output != null) {
                                                    if (this.transferMode == 1 && FileHelpers.IsPatternValid(this.localEol, this.serverEol)) FileHelpers.ReplaceBytes(output, data, this.serverEol, this.localEol);
                                                    else output.Write(data);
                                                }
                                                // Percent is bytes received over the size from the
                                                // attributes, or -1 when the size is unknown.
                                                // Example: 5000 of 20000 gives 25.
                                                int percent = transfer.GetBytesReceived() != 0L ? (int)(((double)transfer.GetStartByte() / (double)transfer.GetBytesReceived()) * 100.0) : -1;
                                                // The cancel flag starts true when the transfer
                                                // limit was hit, so the transfer closes even if the
                                                // event handler does not cancel it.
                                                bool[] cancel = new bool[] { limitReached };
                                                this.OnTransfer(1, transfer.GetLocalPath(), transfer.GetFileName(), transfer.GetStartByte(), percent, data, cancel);
                                                if (cancel[0]) {
                                                    transfer.pendingQueue.SetMode(6);
                                                }
                                            } else if (SshTransportBase.GetMessageType(dataResponse) == 101) {
                                                // End of data (1), or status 23 before the known
                                                // size is reached, moves the transfer to close.
                                                if ((this.lastStatusCode == 1) || ((this.lastStatusCode == 23) && (transfer.GetBytesExpected() > transfer.GetBytesReceived()))) {
                                                    transfer.pendingQueue.SetMode(6);
                                                } 
                                            }
                                        } else if (transfer.pendingQueue.GetMode() == 7) {
                                            ByteReader closeResponse = null;
                                            try {
                                                closeResponse = this.ReceivePacket(103, 1, lowestId, "Close file handle");
                                            } catch (EngineException ex) {
                                                // A failed close is reported but treated as a STATUS
                                                // reply, so the transfer can still finish.
                                                this.OnError(ex.GetCode(), EngineException.Describe(ex));
                                                closeResponse = new ByteReader();
                                                closeResponse.WriteByte((byte)101);
                                            }
                                            transfer.pendingQueue.RemoveHead(lowestId);
                                            if ((SshTransportBase.GetMessageType(closeResponse) == 101) && transfer.pendingQueue.GetCount() == 0) {
                                                transfer.pendingQueue.SetMode(10);
                                            }
                                        }
                                    }
                                }catch (EngineException ex) {
                                    error = ex;
                                }catch (System.IO.IOException ex) {
                                    String message = "Cannot write LocalFile: " + EngineException.Describe(ex);
                                    error = new EngineException(304, message);
                                }

                                // Error 1103 comes from a server status failure; in that case the
                                // partly written local file is deleted after its streams close.
                                if ((transfer.pendingQueue.GetMode() == 10) || error != null) {
                                    transfer.CloseStreams();
                                    if ((error != null) && (error.GetCode() == 1103)) {
                                        LocalFileInfo partialFile = new LocalFileInfo(transfer.GetLocalPath());
                                        partialFile.Delete();
                                    }
                                    finished = true;
                                }


                                // A single download rethrows its error and ends the action; in
                                // queue mode the error is reported for that file and the others
                                // continue.
                                if (error != null) {
                                    if (single) {
                                        throw error;
                                    }
                                    this.ReportTransferError(error.GetCode(), error.GetMessageText(), transfer.GetLocalPath(), transfer.GetFileName());
                                } else if (finished) {
                                    this.OnEndTransfer(1, transfer.GetLocalPath(), transfer.GetFileName());
                                    if (this.preserveFileTime) this.SetLocalFileTimes(transfer.GetLocalPath(), transfer.GetOffset(), transfer.GetBytesSent(), transfer.GetRate());
                                }
                            }
                        }

                        // Transfers that are closed, finished (10) or marked closed (1) are
                        // dropped so the outer loop ends when none remain.
                        int removeIndex = 0;
                        while (removeIndex < transfers.Count) {
                            TransferState transfer = (TransferState)transfers[removeIndex];
                            if (transfer.IsClosed() || (transfer.pendingQueue.GetMode() == 10) || (transfer.pendingQueue.GetMode() == 1)) {
                                transfers.RemoveAt(removeIndex);
                            } else {
                                removeIndex++;
                            }
                        }
                    }
                } finally {
                    // An interruption surfaces as error 301 once the loop has ended.
                    this.CheckInterrupted();
                    this.CloseTransfers(transfers);
                }
            }
        }

        /// <summary>
        /// Sequential download: one READ at a time per transfer, round-robin over the active
        /// transfers, each waiting for its reply. A single download (empty queue) opens RemoteFile
        /// at startByte; otherwise queued pairs are started, and more are started after each pass.
        /// </summary>
        private void DownloadSequential() {
            CertificateList transfers = new CertificateList();
            bool single = false;
            bool singleRequest = false;
            lock (this.SyncRoot) {
                if (this.transferQueue.Count > 0) {
                    this.StartQueuedTransfers(transfers);
                } else {
                    singleRequest = true;
                    single = true;
                    TransferState transfer = this.OpenTransfer(this.remoteFile, this.startByte);

                    transfer.index = this.transferLimit;
                    try {
                        if (this.downloadStream != null) {
                            transfer.AttachOutput(this.downloadStream, this.closeStreamsAfterUse);
                        } else {
                            transfer.StartDownload(this.localFile, this.overwrite);
                        }
                    } catch (EngineException ex) {
                        try {
                            transfer.CloseStreams();
                            this.CloseRemoteHandle(transfer.GetBuffer());
                        } catch (EngineException) { }
                        throw ex;
                    }
                    transfers.Add(transfer);
                    this.OnStartTransfer(1, transfer.GetLocalPath(), transfer.GetFileName());
                    this.startByte = 0L;
                }
            }

            if (!this.IsConnected()) {
                String message = "Connection closed unexpectedly.";
                this.CloseTransfers(transfers);
                throw new EngineException(32000, message);
            }
            lock (this.SyncRoot) {
                try {
                    while (true) {
                        bool removed = false;
                        int removeIndex;
                        int i = 0;
                        while (i < transfers.Count) {
                            TransferState transfer; EngineException error; bool done;
                            if (!this.IsConnected()) {
                                string message = "Connection closed unexpectedly.";
                                throw new EngineException(32000, message);
                            }

                            this.CheckInterrupted();
                            this.ThrowPendingErrors();

                            transfer = (TransferState)transfers[i];

                            if (transfer.IsClosed()) {
                                removed = true;
                            } else {
                                error = null;
                                done = false;
                                try {
                                    ByteReader request = FileHelpers.CreateHeader(5);
                                    request.WriteBlob(transfer.GetBuffer());
                                    request.WriteInt64(transfer.GetStartByte());

                                    // Reads are limited to the remote window when it is smaller
                                    // than maxFileData.
                                    if (this.channel.GetRemoteWindowSize() < this.maxFileData) {
                                        request.WriteInt32(this.channel.GetRemoteWindowSize());
                                    } else {
                                        request.WriteInt32(this.maxFileData);
                                    }

                                    ByteReader response = this.SendAndReceive(request, (byte)103, 1, "Read remote file");
                                    if (SshTransportBase.GetMessageType(response) == 103) {
                                        bool limitReached = false;
                                        byte[] data = response.ReadBlob();
                                        if ((transfer.index > 0L) && ((data.Length + transfer.GetChunkCount()) > transfer.index)) {
                                            data = StringHelper.SubArray(data, 0, (int)(transfer.index - transfer.GetChunkCount()));
                                            limitReached = true;
                                        }
                                        transfer.SetStartByte(transfer.GetStartByte() + data.Length);
                                        transfer.AddChunks(data.Length);
                                        TransferStream output = transfer.GetOutput();
                                        if (output != null) {
                                            if (this.transferMode == 1 && FileHelpers.IsPatternValid(this.localEol, this.serverEol)) {
                                                FileHelpers.ReplaceBytes(output, data, this.serverEol, this.localEol);
                                            } else output.Write(data);
                                        }
                                        int percent = transfer.GetBytesReceived() != 0L ? (int)(((double)transfer.GetStartByte() / (double)transfer.GetBytesReceived()) * 100.0) : -1;
                                        bool[] cancel = new bool[] { limitReached };
                                        this.OnTransfer(1, transfer.GetLocalPath(), transfer.GetFileName(), transfer.GetStartByte(), percent, data, cancel);
                                        done = cancel[0];
                                    } else if (SshTransportBase.GetMessageType(response) == 101) {
                                        // End of data (status 1) completes the transfer; any other
                                        // allowed status leaves it to read again.
                                        done = this.lastStatusCode == 1;
                                    }
                                } catch (EngineException ex) {
                                    error = ex;
                                } catch (System.IO.IOException ex) {
                                    string message = "Cannot write LocalFile: " + EngineException.Describe(ex);
                                    error = new EngineException(304, message);
                                }

                                if (done || (error != null)) {
                                    removed = true;
                                    transfer.CloseStreams();

                                    // For error 201 the remote handle is not closed. A failed
                                    // close becomes the error if there was none; otherwise it is
                                    // reported separately so that the first error is kept.
                                    if ((error == null) || (error.GetCode() != 201)) {
                                        try {
                                            this.CloseRemoteHandle(transfer.GetBuffer());
                                        } catch (EngineException ex) {
                                            if (error == null) {
                                                error = ex;
                                            } else {
                                                this.ReportTransferError(ex.GetCode(), "Failed to close remote file: " + ex.GetMessageText(), transfer.GetLocalPath(), transfer.GetFileName());
                                            }
                                        }
                                    }

                                }

                                if (error != null) {
                                    if (single) {
                                        throw error;
                                    }
                                    this.ReportTransferError(error.GetCode(), error.GetMessageText(), transfer.GetLocalPath(), transfer.GetFileName());
                                } else if (done) {
                                    this.OnEndTransfer(1, transfer.GetLocalPath(), transfer.GetFileName());
                                    if (this.preserveFileTime) this.SetLocalFileTimes(transfer.GetLocalPath(), transfer.GetOffset(), transfer.GetBytesSent(), transfer.GetRate());
                                }
                            }
                            i++;
                        }

                        removeIndex = 0;
                        while (removed && (removeIndex < transfers.Count)) {
                            TransferState transfer = (TransferState)transfers[removeIndex];
                            if (transfer.IsClosed()) {
                                transfers.RemoveAt(removeIndex);
                            } else {
                                removeIndex++;
                            }
                        }

                        // Only queue mode polls events and tops up active transfers after each
                        // pass; a single download just runs until it is removed.
                        if (!singleRequest) {
                            this.PollEvents(0);
                            this.StartQueuedTransfers(transfers);
                        }

                        if (!(transfers.Count > 0)) {
                            break;
                        }
                        single = single && !(transfers.Count > 1);
                    }
                } finally {
                    this.CloseTransfers(transfers);
                }
            }
        }

        /// <summary>
        /// Pipelined upload, with the same id-matching scheme as DownloadPipelined plus modes 8/9
        /// for setting file times. Upload (4) starts at mode 3; append (5) starts at mode 0, so
        /// STAT can find the existing size. Local data is read in maxFileData chunks and written at
        /// the transfer's running offset.
        /// </summary>
        private void UploadPipelined() {
            CertificateList transfers = new CertificateList();
            bool single = false;
            bool firstTransfer = false;
            byte[] buffer, sentData; EngineException error;
            lock (this.SyncRoot) {
                this.BeginBlockingCall();
                if (!(this.transferQueue.Count > 0)) {
                    single = true;
                    firstTransfer = true;
                    long[] fileLength = new long[1];
                    TransferStream input = null;
                    TransferState transfer;
                    try {
                        if (this.uploadStream == null) {
                            input = TransferState.OpenForUpload(this.localFile, fileLength, this.startByte);
                        }
                    } catch (EngineException ex) {
                        if (input != null) {
                            try {
                                input.Close();
                            } catch (System.IO.IOException) { }
                        }
                        throw ex;
                    }
                    transfer = new TransferState(this.remoteFile, null);
                    transfer.index = this.transferLimit;
                    transfer.SetStartByte(this.startByte);
                    transfer.SetLocalPath(this.localFile);
                    transfer.SetFileName(this.remoteFile);
                    transfer.pendingQueue.SetCapacity(this.maxOutstandingPackets);
                    if (this.currentAction == 4) transfer.pendingQueue.SetMode(3); else if (this.currentAction == 5) transfer.pendingQueue.SetMode(0);
                    try {
                        if (this.uploadStream != null) {
                            try {
                                if (this.startByte > 0L) this.uploadStream.Skip(this.startByte);
                            } catch (System.IO.IOException) { 
                                throw new EngineException(305, "Failed to skip '" + this.startByte.ToString() + "' bytes for upload stream.");
                            }
                            transfer.StartUpload("", this.uploadStream, this.closeStreamsAfterUse);
                            try {
                                // The expected total counts the resumed part for action 4, so
                                // percent runs from startByte. Example: with a total of 1000 and
                                // startByte 400, sending 200 more shows 60 percent.
                                transfer.SetBytesReceived(this.uploadStream.GetLength() + (this.currentAction == 4 ? this.startByte : 0L));
                            } catch (Exception ) {}
                        } else {
                            transfer.StartUpload(this.localFile, input, true);
                            transfer.SetBytesReceived(fileLength[0] - (this.currentAction == 4 ? 0L : this.startByte));
                        }
                        if (this.currentAction == 4) transfer.AddTransferred(this.startByte);
                    } catch (EngineException ex) {
                        try {
                            transfer.CloseStreams();
                            this.CloseRemoteHandle(transfer.GetBuffer());
                        } catch (EngineException) { }
                        throw ex;
                    }
                    transfers.Add(transfer);
                    this.OnStartTransfer(0, transfer.GetLocalPath(), transfer.GetFileName());
                }
            }

            if (!this.IsConnected()) {
                string message = "Connection closed unexpectedly.";
                this.CloseTransfers(transfers);
                throw new EngineException(32000, message);
            }

            buffer = new byte[this.maxFileData];
            sentData = null;
            error = null;
            lock (this.SyncRoot) {
                try {
                    while (this.transferQueue.Count > 0 || transfers.Count > 0) {
                        if (this.transferQueue.Count > 0) {
                            if (this.interrupted && (transfers.Count == 0)) {
                                break;
                            }
                            // Queued uploads always start at offset 0 of the local file, and their
                            // size becomes the expected total.
                            while (!this.interrupted && (this.transferQueue.Count >= 2) && (transfers.Count < this.simultaneousTransferLimit)) {
                                string remoteName, localName; string message;
                                TransferState queued;
                                if (!this.IsConnected()) {
                                    message = "Connection closed unexpectedly.";
                                    throw new EngineException(32000, message);
                                }

                                remoteName = (String)this.transferQueue[0];
                                localName = (String)this.transferQueue[1];

                                this.transferQueue.RemoveAt(0);
                                this.transferQueue.RemoveAt(0);

                                try {
                                    queued = new TransferState(remoteName, null);
                                    queued.SetLocalPath(localName);
                                    queued.SetFileName(remoteName);
                                    queued.pendingQueue.SetCapacity(this.maxOutstandingPackets);
                                    if (this.currentAction == 4) queued.pendingQueue.SetMode(3); else if (this.currentAction == 5) queued.pendingQueue.SetMode(0);
                                    long[] queuedLength = new long[1];
                                    TransferStream queuedInput = null;
                                    try {
                                        queuedInput = TransferState.OpenForUpload(localName, queuedLength, 0L);
                                        queued.StartUpload(localName, queuedInput, true);
                                        queued.SetBytesReceived(queuedLength[0]);
                                        this.OnStartTransfer(0, queued.GetLocalPath(), queued.GetFileName());
                                    } catch (EngineException ex) {
                                        if (queuedInput != null) {
                                            try {
                                                queuedInput.Close();
                                            } catch (System.IO.IOException) { }
                                        }
                                        throw ex;
                                    }
                                    if (queued != null) {
                                        transfers.Add(queued);
                                    }
                                } catch (EngineException ex) {
                                    this.ReportTransferError(ex.GetCode(), ex.GetMessageText(), localName, remoteName);
                                }
                            }
                        }

                        for (int i = 0; i < transfers.Count; i++) {
                            TransferState transfer = null;
                            bool finished = false;
                            error = null;

                            if (!this.IsConnected()) {
                                string message = "Connection closed unexpectedly.";
                                throw new EngineException(32000, message);
                            }

                            transfer = (TransferState)transfers[i];

                            if (transfer.IsClosed()) {
                                transfer.pendingQueue.SetMode(1);
                            } else {
                                if (this.interrupted && !transfer.pendingQueue.IsFull()) {
                                    if (3 < transfer.pendingQueue.GetMode() && transfer.pendingQueue.GetMode() < 6) {
                                        transfer.pendingQueue.SetMode(6);
                                    } else if (transfer.pendingQueue.GetMode() <= 3) {
                                        transfer.pendingQueue.SetMode(10);
                                    }
                                }

                                if (transfer.pendingQueue.GetMode() == 0 && !transfer.pendingQueue.IsFull()) {
                                    // STAT is needed only for append, to learn where the existing
                                    // file ends. Plain uploads jump to mode 3 and skip the rest of
                                    // this pass.
                                    if (this.currentAction == 5) {
                                        string path;
                                        ByteReader statRequest;
                                        if (transfer.GetFileName().Length == 0) {
                                            string message = "You must set RemoteFile before attempting a download or upload.";
                                            throw new EngineException(1107, message);
                                        }

                                        path = transfer.GetFileName();
                                        if (!path.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                                            path = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, transfer.GetFileName());
                                        }

                                        statRequest = FileHelpers.CreateHeader(17);
                                        statRequest.WriteString(path, this.GetCharset());
                                        if (this.NegotiatedVersion >= 4) {
                                            statRequest.WriteInt32(0xFFFF);
                                        }

                                        this.WritePacket(statRequest);
                                        transfer.pendingQueue.Push(this.requestId);
                                        transfer.pendingQueue.SetMode(2);
                                    } else {
                                        transfer.pendingQueue.SetMode(3);
                                        continue;
                                    }
                                } else if (transfer.pendingQueue.GetMode() == 3 && !transfer.pendingQueue.IsFull()) {
                                    ByteReader openRequest;
                                    if (transfer.GetFileName().Length == 0) {
                                        string message = "You must set RemoteFile before attempting a download or upload.";
                                        throw new EngineException(1107, message);
                                    }

                                    openRequest = FileHelpers.CreateRequest(this.remotePath, transfer.GetFileName(), this.currentAction, this.startByte, this.NegotiatedVersion, this.transferMode, this.overwrite, this.allowBackslash, ICharsetProvider.PathSeparator, this.GetCharset());
                                    this.WritePacket(openRequest);
                                    transfer.pendingQueue.Push(this.requestId);
                                    transfer.pendingQueue.SetMode(4);
                                }
                                else if (transfer.pendingQueue.GetMode() == 5 && !transfer.pendingQueue.IsFull()) {
                                    
                                    // Sets the real-time deadline to now plus the age limit the
                                    // first time data is read; each acknowledged write pushes it
                                    // forward.
                                    if (this.realTimeUpload && (transfer.GetProgress() == null)) {
                                        transfer.SetProgress(new ZonedDateTime().AddSeconds(this.realTimeUploadAgeLimit));
                                    }

                                    try {
                                        int count = transfer.GetInput().Read(buffer, 0, buffer.Length);
                                        if (count <= 0) {
                                            // An empty read before the deadline waits for more
                                            // data. After it, the transfer closes once all writes
                                            // are acknowledged.
                                            if (this.realTimeUpload && (transfer.GetProgress().CompareWith(ZonedDateTime.CreateNow()) > 0)) {   // Real-time uploading
                                                continue;
                                            }
                                            if (transfer.pendingQueue.GetCount() == 0) transfer.pendingQueue.SetMode(6);
                                        } else {
                                            ByteReader writeRequest = FileHelpers.CreateHeader(6);
                                            writeRequest.WriteBlob(transfer.GetBuffer());
                                            writeRequest.WriteInt64(transfer.GetStartByte());
                                            // Line-ending conversion can change the chunk size, so
                                            // the expected total is adjusted by the difference.
                                            // Example: if 10 bytes hold two line ends and each
                                            // shrinks by one byte, 8 bytes are sent and the total
                                            // drops by 2.
                                            if (this.transferMode == 1 && FileHelpers.IsPatternValid(this.localEol, this.serverEol)) {
                                                int originalCount = count;
                                                sentData = FileHelpers.ReplaceAll(buffer, this.localEol, this.serverEol, count);
                                                count = sentData.Length;
                                                writeRequest.WriteBlob(sentData, 0, count);
                                                if (!this.realTimeUpload) transfer.SetBytesReceived(transfer.GetBytesReceived() + (count - originalCount));
                                            } else {
                                                writeRequest.WriteBlob(buffer, 0, count);
                                                sentData = new byte[count];
                                                StreamUtil.CopyArray(buffer, 0, sentData, 0, count);
                                            }
                                            this.WritePacket(writeRequest);
                                            transfer.pendingQueue.Push(this.requestId);
                                            transfer.SetStartByte(transfer.GetStartByte() + count);
                                            transfer.AddTransferred(count);
                                        }
                                    } catch (EngineException ex) {
                                        error = ex;
                                    } catch (System.IO.IOException ex) {
                                        String message = "Cannot read LocalFile: " + EngineException.Describe(ex);
                                        error = new EngineException(305, message);
                                    }
                                }
                                else if (transfer.pendingQueue.GetMode() == 6 && !transfer.pendingQueue.IsFull()) {
                                    ByteReader closeRequest = FileHelpers.CreateHeader(4);
                                    closeRequest.WriteBlob(transfer.GetBuffer());
                                    this.WritePacket(closeRequest);
                                    transfer.pendingQueue.Push(this.requestId);
                                    transfer.pendingQueue.SetMode(7);
                                } else if (transfer.pendingQueue.GetMode() == 8 && !transfer.pendingQueue.IsFull()) {
                                    ByteReader setTimesRequest = this.CreateSetTimesPacket(transfer);
                                    this.WritePacket(setTimesRequest);
                                    transfer.pendingQueue.Push(this.requestId);
                                    transfer.pendingQueue.SetMode(9);
                                }

                                this.WaitUntilDeadline();

                                try {
                                    if (this.receivedPackets.Count > 0) {
                                        int lowestId = this.requestId;
                                        for (int j = 0; j < transfers.Count; j++) {
                                            TransferState candidate = (TransferState)transfers[j];
                                            if ((candidate.pendingQueue.GetCount() > 0) && (candidate.pendingQueue.PeekHead() < lowestId)) {
                                                transfer = candidate;
                                                lowestId = candidate.pendingQueue.PeekHead();
                                            }
                                        }
                                        if (((ByteReader)this.receivedPackets[0]).GetInt32(1) > lowestId) continue;
                                        if (transfer.pendingQueue.GetMode() == 2) {
                                            try {
                                                ByteReader attributesResponse = this.ReceivePacket(105, 0, lowestId, "Get file properties");
                                                transfer.pendingQueue.Observer = new SftpAttributes(attributesResponse, this.NegotiatedVersion);
                                            } catch (EngineException) {}
                                            transfer.pendingQueue.RemoveHead(lowestId);
                                            transfer.pendingQueue.SetMode(3);
                                        } else if (transfer.pendingQueue.GetMode() == 4) {
                                            ByteReader handleResponse = null;
                                            // For a single upload a failed open is fatal. A queued
                                            // transfer closes its input, finishes as mode 10 and
                                            // has its error reported, while the others go on.
                                            if (firstTransfer)  {
                                                handleResponse = this.ReceivePacket(102, 0, lowestId, "Open remote file");
                                            } else {
                                                try {
                                                    handleResponse = this.ReceivePacket(102, 0, lowestId, "Open remote file");
                                                } catch (EngineException ex) {
                                                    if (transfer.GetInput() != null) {
                                                        try {
                                                            transfer.GetInput().Close();
                                                        } catch (System.IO.IOException) { }
                                                    }
                                                    transfer.pendingQueue.RemoveHead(lowestId);
                                                    transfer.pendingQueue.SetMode(10);
                                                    this.ReportTransferError(ex.GetCode(), ex.GetMessageText(), transfer.GetLocalPath(), transfer.GetFileName());
                                                    continue;
                                                }
                                            }
                                            if (error == null) {
                                                transfer.SetBuffer(handleResponse.ReadBlob());
                                                if (this.currentAction == 5 && transfer.pendingQueue.Observer != null) {
                                                    transfer.SetStartByte(transfer.pendingQueue.Observer.ModifiedTime);
                                                }
                                                transfer.pendingQueue.SetMode(5);
                                            }
                                            // Cleared after the first open so that transfers
                                            // started later do not inherit the resume offset.
                                            this.startByte = 0L;
                                            transfer.pendingQueue.RemoveHead(lowestId);
                                        } else if (transfer.pendingQueue.GetMode() == 5) {
                                            try {
                                                this.ReceivePacket(101, 0, lowestId, "Write remote file");
                                            } catch (EngineException ex) {
                                                // A failed write drops its id and shrinks the queue
                                                // capacity to the number still pending, so no new
                                                // request goes out at that moment. The error is
                                                // raised only when nothing else is pending.
                                                if (ex.GetCode() == 1103) {
                                                    transfer.pendingQueue.RemoveHead(lowestId);
                                                    if (transfer.pendingQueue.GetCount() > 0) {
                                                        transfer.pendingQueue.SetCapacity(transfer.pendingQueue.GetCount());
                                                        continue;
                                                    }
                                                }
                                                throw ex;
                                            }
                                            transfer.pendingQueue.RemoveHead(lowestId);

                                            // Real-time uploads report -1, because their total
                                            // size is not known in advance.
                                            int percent = (transfer.GetBytesReceived() != 0L) && !this.realTimeUpload ? (int)(((double)transfer.GetTransferred() / (double)transfer.GetBytesReceived()) * 100.0) : -1;
                                            bool[] cancel = new bool[] { false };
                                            this.OnTransfer(0, transfer.GetLocalPath(), transfer.GetFileName(), transfer.GetTransferred(), percent, sentData, cancel);
                                            if (cancel[0]) {
                                                transfer.pendingQueue.SetMode(6);
                                            }
                                            if (this.realTimeUpload) {
                                                transfer.SetProgress(new ZonedDateTime().AddSeconds(this.realTimeUploadAgeLimit));
                                            }
                                        } else if (transfer.pendingQueue.GetMode() == 7) {
                                            ByteReader closeResponse = this.ReceivePacket(103, 1, lowestId, "Close file handle");
                                            transfer.pendingQueue.RemoveHead(lowestId);
                                            if ((SshTransportBase.GetMessageType(closeResponse) == 101) && transfer.pendingQueue.GetCount() == 0) {
                                                // When preserveFileTime is set and the upload was
                                                // not interrupted, the close leads to setting file
                                                // times (mode 8); otherwise the transfer finishes.
                                                if (this.preserveFileTime && !this.interrupted) transfer.pendingQueue.SetMode(8); else transfer.pendingQueue.SetMode(10);
                                            }
                                        } else if (transfer.pendingQueue.GetMode() == 9) {
                                            ByteReader setTimesResponse = this.ReceivePacket(101, 0, lowestId, "Set file properties");
                                            transfer.pendingQueue.RemoveHead(lowestId);
                                            if ((SshTransportBase.GetMessageType(setTimesResponse) == 101) && transfer.pendingQueue.GetCount() == 0) {
                                                transfer.pendingQueue.SetMode(10);
                                            }
                                        }
                                    }
                                }catch (EngineException ex) {
                                    error = ex;
                                }
                                finished = false;
                                if ((transfer.pendingQueue.GetMode() == 10) || (error != null)) {
                                    transfer.CloseStreams();
                                    finished = true;
                                }

                                if (error != null) {
                                    if (single) {
                                        throw error;
                                    }
                                    this.ReportTransferError(error.GetCode(), error.GetMessageText(), transfer.GetLocalPath(), transfer.GetFileName());
                                } else if (finished) {
                                    this.OnEndTransfer(0, transfer.GetLocalPath(), transfer.GetFileName());
                                }
                            }
                        }

                        int removeIndex = 0;
                        while (removeIndex < transfers.Count) {
                            TransferState transfer = (TransferState)transfers[removeIndex];
                            if (transfer.IsClosed() || (transfer.pendingQueue.GetMode() == 10) || (transfer.pendingQueue.GetMode() == 1)) {
                                transfers.RemoveAt(removeIndex);
                            } else {
                                removeIndex++;
                            }
                        }
                    }
                } finally {
                    this.CheckInterrupted();
                    this.CloseTransfers(transfers);
                }
            }
        }

        /// <summary>
        /// Sequential upload. A single upload records each write's id in pendingWrites and reads
        /// replies only as they arrive, so writes overlap. Queued uploads wait for each write with
        /// SendAndReceive. All pending replies are drained before the remote handle is closed.
        /// </summary>
        private void UploadSequential() {
            CertificateList transfers = new CertificateList();
            bool single = false;
            CertificateList pendingWrites = null;
            lock (this.SyncRoot) {
                this.BeginBlockingCall();
                if (this.transferQueue.Count > 0) {
                    this.StartQueuedTransfers(transfers);
                } else {
                    pendingWrites = new CertificateList();

                    single = true;
                    long[] fileLength = new long[1];
                    TransferStream input = null;
                    TransferState transfer;
                    try {
                        if (this.uploadStream == null) {
                            input = TransferState.OpenForUpload(this.localFile, fileLength, this.startByte);
                        }
                    }catch (EngineException ex) {
                        if (input != null) {
                            try {
                                input.Close();
                            } catch (System.IO.IOException) { }
                        }
                        throw ex;
                    }

                    transfer = null;
                    try {
                        transfer = this.OpenTransfer(this.remoteFile, this.startByte);
                    } catch (EngineException ex) {
                        if (input != null) {
                            try {
                                input.Close();
                            } catch (System.IO.IOException) { }
                        }
                        // When the remote open fails, a caller stream is also closed if
                        // closeStreamsAfterUse asks for it, besides any local input opened here.
                        if (this.uploadStream != null && this.closeStreamsAfterUse) {
                            try {
                                this.uploadStream.Close();
                            } catch (System.IO.IOException) { }
                        }
                        throw ex;
                    }
                    try {
                        if (this.uploadStream != null) {
                            try {
                                if (this.startByte > 0L) this.uploadStream.Skip(this.startByte);
                            } catch (System.IO.IOException) { 
                                throw new EngineException(305, "Failed to skip '" + this.startByte.ToString() + "' bytes for upload stream.");
                            }
                            transfer.StartUpload("", this.uploadStream, this.closeStreamsAfterUse);
                            try {
                                transfer.SetBytesReceived(this.uploadStream.GetLength() + (this.currentAction == 4 ? this.startByte : 0L));
                            } catch (System.IO.IOException) {}
                        } else {
                            transfer.StartUpload(this.localFile, input, true);
                            transfer.SetBytesReceived(fileLength[0] - (this.currentAction == 4 ? 0L : this.startByte));
                        }
                        if (this.currentAction == 4) transfer.AddTransferred(this.startByte);
                    } catch (EngineException ex) {
                        try {
                            transfer.CloseStreams();
                            this.CloseRemoteHandle(transfer.GetBuffer());
                        } catch (EngineException) { }
                        throw ex;
                    }
                    transfers.Add(transfer);
                    this.OnStartTransfer(0, transfer.GetLocalPath(), transfer.GetFileName());
                    this.startByte = 0L;
                }
            }

            if (!this.IsConnected()) {
                string message = "Connection closed unexpectedly.";
                this.CloseTransfers(transfers);
                throw new EngineException(32000, message);
            }
            lock (this.SyncRoot) {
                try {
                    byte[] buffer = new byte[this.maxFileData];
                    while (true) {
                        bool removed = false;
                        int removeIndex;
                        for (int i = 0; i < transfers.Count; i++) {
                            TransferState transfer; EngineException error; bool done; byte[] sentData; ByteReader setTimesPacket;
                            if (!this.IsConnected()) {
                                string message = "Connection closed unexpectedly.";
                                throw new EngineException(32000, message);
                            }

                            this.CheckInterrupted();
                            this.ThrowPendingErrors();

                            transfer = (TransferState)transfers[i];

                            if (transfer.IsClosed()) {
                                removed = true;
                            } else {
                                if (this.realTimeUpload && (transfer.GetProgress() == null)) {
                                    transfer.SetProgress(new ZonedDateTime().AddSeconds(this.realTimeUploadAgeLimit));
                                }

                                error = null;
                                done = false;
                                sentData = null;

                                try {
                                    int count = transfer.GetInput().Read(buffer, 0, buffer.Length);
                                    if (count <= 0) {
                                        if (this.realTimeUpload && (transfer.GetProgress().CompareWith(ZonedDateTime.CreateNow()) > 0)) {  // Real-time uploading
                                            continue;
                                        }
                                        done = true;
                                    }
                                    if (!done) {
                                        ByteReader request = FileHelpers.CreateHeader(6);
                                        request.WriteBlob(transfer.GetBuffer());
                                        request.WriteInt64(transfer.GetStartByte());
                                        if (this.transferMode == 1 && FileHelpers.IsPatternValid(this.localEol, this.serverEol)) {
                                            int originalCount = count;
                                            sentData = FileHelpers.ReplaceAll(buffer, this.localEol, this.serverEol, count);
                                            count = sentData.Length;
                                            request.WriteBlob(sentData, 0, count);
                                            if (!this.realTimeUpload) transfer.SetBytesReceived(transfer.GetBytesReceived() + (count - originalCount));
                                        } else {
                                            request.WriteBlob(buffer, 0, count);
                                            sentData = new byte[count];
                                            StreamUtil.CopyArray(buffer, 0, sentData, 0, count);
                                        }
                                        this.lastStatusCode = 0;
                                        if (pendingWrites != null) {
                                            this.WritePacket(request);
                                            pendingWrites.Add(this.requestId);
                                            // More than 200 unanswered writes trigger an event
                                            // poll so that the replies can be read in.
                                            if (pendingWrites.GetSize() > 200) {
                                                this.PollEvents(0);
                                            }
                                            while (this.receivedPackets.Count > 0) {
                                                try {
                                                    this.ReceivePacket(101, 0, (int)pendingWrites[0], "Write remote file");
                                                } catch (EngineException ex) {
                                                    if (error == null) {
                                                        error = ex;
                                                    }
                                                } finally {
                                                    pendingWrites.RemoveAt(0);
                                                }
                                            }
                                        } else {
                                            this.SendAndReceive(request, (byte)101, 0, "Write remote file");
                                        }
                                        transfer.SetStartByte(transfer.GetStartByte() + count);
                                        transfer.AddTransferred(count);
                                        int percent = (transfer.GetBytesReceived() != 0L) && !this.realTimeUpload ? (int)(((double)transfer.GetTransferred() / (double)transfer.GetBytesReceived()) * 100.0) : -1;
                                        bool[] cancel = new bool[] { false };
                                        this.OnTransfer(0, transfer.GetLocalPath(), transfer.GetFileName(), transfer.GetTransferred(), percent, sentData, cancel);
                                        done = cancel[0];
                                        if (this.realTimeUpload) {
                                            transfer.SetProgress(new ZonedDateTime().AddSeconds(this.realTimeUploadAgeLimit));
                                        }
                                    }
                                }catch (EngineException ex) {
                                    error = ex;
                                }catch (System.IO.IOException ex) {
                                    String message = "Cannot read LocalFile: " + EngineException.Describe(ex);
                                    error = new EngineException(305, message);
                                }

                                setTimesPacket = null;

                                if (done || (error != null)) {
                                    removed = true;
                                    // The set-times packet is built before the streams and the
                                    // handle are closed, while the transfer still has them.
                                    if ((error == null) && done && this.preserveFileTime) setTimesPacket = this.CreateSetTimesPacket(transfer);

                                    transfer.CloseStreams();
                                    try {
                                        while (pendingWrites != null && pendingWrites.Count > 0) {
                                            try {
                                                this.ReceivePacket(101, 0, (int)pendingWrites[0], "Write remote file");
                                            } catch (EngineException ex) {
                                                if (error == null) {
                                                    error = ex;
                                                }
                                            } finally {
                                                pendingWrites.RemoveAt(0);
                                            }
                                        }
                                        // Clearing pendingWrites makes later passes use the queue
                                        // branch below.
                                        pendingWrites = null;
                                        this.CloseRemoteHandle(transfer.GetBuffer());
                                    } catch (EngineException ex) {
                                        error = ex;
                                    }
                                }

                                if (error != null) {
                                    if (single) {
                                        throw error;
                                    }
                                    this.ReportTransferError(error.GetCode(), error.GetMessageText(), transfer.GetLocalPath(), transfer.GetFileName());
                                } else if (done) {
                                    if (setTimesPacket != null) {
                                        try {
                                            this.SendAndReceive(setTimesPacket, (byte)101, 0, "Set file properties");
                                        } catch (Exception ex) {
                                            // Failing to set times is reported but does not fail
                                            // the transfer.
                                            this.OnError(1100, "Failed to set remote file times. (" + EngineException.Describe(ex) + ")");
                                        }
                                    }
                                    this.OnEndTransfer(0, transfer.GetLocalPath(), transfer.GetFileName());
                                }
                            }
                        }

                        removeIndex = 0;
                        while (removed && (removeIndex < transfers.Count)) {
                            TransferState transfer = (TransferState)transfers[removeIndex];
                            if (transfer.IsClosed()) {
                                transfers.RemoveAt(removeIndex);
                            } else {
                                removeIndex++;
                            }
                        }

                        // pendingWrites is null in queue mode (and after a single transfer ends),
                        // so only then are events polled and queued pairs started.
                        if (pendingWrites == null) {
                            this.PollEvents(0);
                            this.StartQueuedTransfers(transfers);
                        }

                        if (!(transfers.Count > 0)) {
                            break;
                        }
                        single = single && !(transfers.Count > 1);
                    }
                } finally {
                    this.CloseTransfers(transfers);
                }
            }
        }

        /// <summary>
        /// Builds a request that copies the local file's times to the remote file: from version 4
        /// FSETSTAT on the handle, otherwise SETSTAT on the joined path. A failure is reported
        /// through OnError and whatever packet exists is returned, which can be null.
        /// </summary>
        private ByteReader CreateSetTimesPacket(TransferState transfer) {
            ByteReader packet = null;
            try {
                if (this.NegotiatedVersion >= 4) {
                    packet = FileHelpers.CreateHeader(10);
                    packet.WriteBlob(transfer.GetBuffer());
                }
                else {
                    String path = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, transfer.GetFileName());
                    packet = FileHelpers.CreateHeader(9);
                    packet.WriteString(path, this.GetCharset());
                }
                SftpAttributes attributes = new SftpAttributes();
                LocalFileInfo file = new LocalFileInfo(transfer.GetLocalPath());
                attributes.SetFlags(56);
                attributes.SetAllocationSize(file.GetAccessTime());
                attributes.SetSize(file.GetModifiedTime());
                attributes.SetCreateTime(file.GetCreationTime());
                attributes.WriteTo(packet, this.NegotiatedVersion);
            } catch (Exception ex) {
                this.OnError(1100, "Failed to set remote file times. (" + EngineException.Describe(ex) + ")");
            }
            return packet;
        }

        /// <summary>
        /// Does nothing when checkInterrupt is off; otherwise it waits on SyncRoot with a zero
        /// timeout and throws 301 if interrupted is set.
        /// </summary>
        private void CheckInterrupted() {
            if (this.checkInterrupt) {
                lock (this.SyncRoot) {
                    ThreadHelper.Wait(this.SyncRoot, 0);
                    if (this.interrupted) {
                        throw new EngineException(301, "Interrupted.");
                    }
                }
            }
        }

        /// <summary>
        /// Adds "/" only when the path is non-empty, normalization is on, and the path does not end
        /// with "/", "." or "..". Example: "/home/u" becomes "/home/u/", while "." and "" stay as
        /// they are.
        /// </summary>
        private string AppendTrailingSlash(string path) {
            if (!StringHelper.IsNullOrEmpty(path) && this.normalizeRemotePath && !path.EndsWith("/", System.StringComparison.Ordinal) && !path.EndsWith(".", System.StringComparison.Ordinal) && !path.EndsWith("..", System.StringComparison.Ordinal)) {
                path = path + "/";
            }
            return path;
        }

        /// <summary>
        /// Sends REALPATH and accepts status 2, which becomes error 1106 naming the path. It
        /// returns the first name of the reply, with a slash appended if missing. Example:
        /// "/home/u/../x/" resolved by the server to "/home/x" comes back as "/home/x/".
        /// </summary>
        private string ResolveRealPath(string path) {
            ByteReader request = FileHelpers.CreateHeader(16);
            request.WriteString(path, this.GetCharset());
            if (this.realPathControlFlag == 2 || this.realPathControlFlag == 3)
                request.WriteByte((byte)this.realPathControlFlag);
            ByteReader response = this.SendAndReceive(request, (byte)104, 2, "Canonicalize path");
            if (this.lastStatusCode == 2) {
                string message = "Cannot resolve path \"" + path + "\": path does not exist.";
                throw new EngineException(1106, message);
            }
            response.ReadInt32();
            path = response.ReadString(this.GetCharset());
            if (!path.EndsWith(SshAlgorithms.slash, System.StringComparison.Ordinal)) {
                path += SshAlgorithms.slash;
            }
            return path;
        }

        /// <summary>
        ///<para>Checks if the specified remote file exists.</para>
        /// </summary>
        public bool CheckRemoteFileExists() {
            return this.FileExists(this.remoteFile);
        }

        /// <summary>
        /// Returns false without a connection. Otherwise it sends STAT (with a zero flags word from
        /// version 4) and treats status 2 as missing and an ATTRS reply as present. Any other
        /// failing status is thrown by ReceivePacket.
        /// </summary>
        public bool FileExists(string path) {
            if (!this.IsConnected()) return false;
            if (!path.StartsWith(FileHelpers.NormalizeSeparator(this.allowBackslash, ICharsetProvider.PathSeparator), System.StringComparison.Ordinal)) {
                path = FileHelpers.CombinePath(this.allowBackslash, this.remotePath, path);
            }
            ByteReader request = FileHelpers.CreateHeader(17);
            request.WriteString(path, this.GetCharset());
            if (this.NegotiatedVersion >= 4) {
                request.WriteInt32(0);
            }
            ByteReader response = this.SendAndReceive(request, (byte)105, 2, "Get file properties");
            if (SshTransportBase.GetMessageType(response) == 101) {
                return !(this.lastStatusCode == 2);
            } else return SshTransportBase.GetMessageType(response) == 105;
        }

        /// <summary>
        ///<para>Retrieves the file properties of the remote file.</para>
        /// </summary>
        public void LoadFileProperties() {
            if (this.useSftpChannel) {
                this.fileAttributes = this.sftpChannel.GetCachedAttributes(false);
            } else {
                this.ExecuteAction(13);
            }
        }

        /// <summary>
        ///<para>Returns the file properties of the remote file, retrieving them first if needed.</para>
        /// </summary>
        public SftpAttributes GetFileProperties() {
            if (this.fileAttributes == null) {
                this.LoadFileProperties();
            }
            return this.fileAttributes;
        }

        /// <summary>
        ///<para>Sets the file properties to apply to the remote file.</para>
        /// </summary>
        public void SetFileProperties(SftpAttributes attributes) {
            this.fileAttributes = attributes;
        }

        /// <summary>
        /// Passes the FileTimeFormat setting, a fallback pattern and the UseServerFileTime flag to
        /// FileHelpers.FormatTimestampMode.
        /// </summary>
        public string FormatFileTime(long time) {
            return FileHelpers.FormatTimestampMode(time, this.fileTimeFormat, "MM/dd/yyyy HH:mm:ss", this.useServerFileTime);
        }

        /// <summary>
        /// Only positive times are applied. Each setter that fails is reported separately, and the
        /// others are still tried.
        /// </summary>
        private void SetLocalFileTimes(string path, long modifiedTime, long accessTime, long creationTime) {
            LocalFileInfo file = new LocalFileInfo(path);
            if (modifiedTime > 0L) {
                try {
                    file.SetModifiedTime(modifiedTime);
                } catch (Exception) {
                    this.OnError(1100, "Failed to set last modified time. (file: " + path + ")");
                }
            }
            if (accessTime > 0L) {
                try {
                    file.SetAccessTime(accessTime);
                } catch (Exception) {
                    this.OnError(1100, "Failed to set last accessed time. (file: " + path + ")");
                }
            }
            if (creationTime > 0L) {
                try {
                    file.SetCreationTime(creationTime);
                } catch (Exception) {
                    this.OnError(1100, "Failed to set creation time. (file: " + path + ")");
                }
            }
        }

        public override void OnConnected(int code, string description) {
            if (this.events != null) {
                this.events.FireConnected(code, description);
            }
        }

        /// <summary>
        /// Reassembles SFTP packets from channel data. The data starts with the number of bytes it
        /// carries. State 0 collects the four-byte length, which may be split across calls; state 1
        /// copies the body. A finished packet has its type byte consumed, is queued, and waiting
        /// threads are woken.
        /// </summary>
        protected internal override void OnChannelOpened(SshChannel3 sourceChannel, ByteReader data) {
            int remaining = data.ReadInt32();
            int count = 0;

            while (remaining > 0) {
                switch(this.readState) {
                    case 0:
                        count = Math.Min(remaining, 4 - this.lengthBytesRead);
                        data.ReadInto(this.lengthBuffer, this.lengthBytesRead, count);
                        this.lengthBytesRead += count;
                        remaining -= count;

                        if (this.lengthBytesRead < 4) {
                            continue;
                        }

                        this.packetLength = StringHelper.ReadInt32(this.lengthBuffer, 0);

                        // A zero or negative length resets the reader to expect a new length, then
                        // throws 1105.
                        if (this.packetLength <= 0) {
                            this.lengthBytesRead = 0;
                            this.readState = 0;
                            throw new EngineException(1105, "Received invalid packet length from server: " + this.packetLength.ToString() + ".");
                        }

                        // The buffer grows to fit larger packets and is never shrunk here.
                        if (this.packetLength > this.packetBuffer.Length) {
                            this.packetBuffer = new byte[this.packetLength];
                        }

                        this.packetBytesRead = 0;
                        this.readState = 1;
                        continue;
                    case 1:
                        count = Math.Min(remaining, this.packetLength - this.packetBytesRead);
                        data.ReadInto(this.packetBuffer, this.packetBytesRead, count);
                        this.packetBytesRead += count;
                        remaining -= count;

                        if (this.packetBytesRead == this.packetLength) {
                            ByteReader packet = new ByteReader(this.packetBuffer, 0, this.packetLength);
                            packet.ReadByte();
                            FileHelpers.InsertByPriority(packet, this.receivedPackets);
                            this.lengthBytesRead = 0;
                            this.readState = 0;
                            ThreadHelper.NotifyAll(this.SyncRoot);
                        }
                        continue;
                }
            }
        }

        public override void OnConnectionStatus(string connectionEvent, int code, string description, string details) {
            if (this.events != null) {
                this.events.FireConnectionStatus(connectionEvent, code, description);
            }
        }

        /// <summary>
        /// A channel closing outside a deliberate disconnect marks the connection as down.
        /// </summary>
        protected internal override void OnChannelClosed(SshChannel3 closedChannel) {
            base.OnChannelClosed(closedChannel);
            if (!this.disconnecting) {
                this.ChangeConnection(false, false);
            }
        }

        /// <summary>
        /// An entry is dropped when GetFormat equals any ignore entry after that entry is
        /// lowercased. Kept entries are added to the listing and raised as a directory-list event.
        /// </summary>
        public void AddDirectoryEntry(KeyEntryInfo entry) {
            for (int i = 0; i < this.ignoreEntries.Length; i++) {
                if (entry.GetFormat().Equals(this.ignoreEntries[i].ToLower(CultureInfo.InvariantCulture))) {
                    return;
                }
            }
            this.directoryEntries.Add(entry);
            if (this.events != null) {
                this.events.FireDirList(entry.GetName(), entry.GetFormat(), entry.GetIsHidden(), entry.GetLength(), entry.GetDescription(), entry.GetIsReadOnly());
            }
        }

        public override void OnDisconnected(int code, string description) {
            if (this.events != null) {
                this.events.FireDisconnected(code, description);
            }
        }

        public void OnEndTransfer(int direction, string localPath, string remotePath) {
            if (this.events != null) {
                this.events.FireEndTransfer(direction, localPath, remotePath);
            }
        }

        /// <summary>
        /// General errors go through the same event as transfer errors, with empty local and remote
        /// paths.
        /// </summary>
        public override void OnError(int code, string description) {
            this.ReportTransferError(code, description, "", "");
        }

        public void ReportTransferError(int code, string description, string localPath, string remotePath) {
            if (this.events != null) {
                this.events.FireError(code, description, localPath, remotePath);
            }
        }

        public void OnStartTransfer(int direction, string localPath, string remotePath) {
            if (this.events != null) {
                this.events.FireStartTransfer(direction, localPath, remotePath);
            }
        }

        public void OnTransfer(int direction, string localPath, string remotePath, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {
            if (this.events != null) {
                this.events.FireTransfer(direction, localPath, remotePath, bytesTransferred, percentDone, text, cancel);
            }
        }

        /// <summary>
        /// Always returns the empty string.
        /// </summary>
        public string NextOperationId() {
            return "";
        }

        /// <summary>
        /// The Forward* callbacks ignore connectionId and route to the same events as this
        /// session's own transfers.
        /// </summary>
        public void ForwardError(string connectionId, int code, string description, string localPath, string remotePath) {
            this.ReportTransferError(code, description, localPath, remotePath);
        }

        public void ForwardTransfer(string connectionId, int direction, string localPath, string remotePath, string fileName, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {
            this.OnTransfer(direction, localPath, remotePath, bytesTransferred, percentDone, text, cancel);
        }

        public void ForwardStartTransfer(string connectionId, int direction, string localPath, string remotePath, string fileName, string[] arguments) {
            this.OnStartTransfer(direction, localPath, remotePath);
        }

        public void ForwardEndTransfer(string connectionId, int direction, string localPath, string remotePath, string fileName) {
            this.OnEndTransfer(direction, localPath, remotePath);
        }

        public void ForwardDirEntry(string connectionId, KeyEntryInfo entry) {
            this.AddDirectoryEntry(entry);
        }

        /// <summary>
        /// Completion callbacks have no effect; results arrive through the forwarded start, end,
        /// transfer and error events.
        /// </summary>
        public void OnDownloadComplete(string connectionId, int code, string first, string second, string third, string fourth) { }
        public void OnUploadComplete(string connectionId, int code, string first, string second, string third, string fourth) { }
        public void OnAppendComplete(string connectionId, int code, string first, string second, string third, string fourth) { }
        public void OnCreateFileComplete(string connectionId, int code, string first, string second, string third) { }
        public void OnDeleteFileComplete(string connectionId, int code, string first, string second, string third) { }
        public void OnListDirectoryComplete(string connectionId, int code, string first, string second) { }
        public void OnMakeDirectoryComplete(string connectionId, int code, string first, string second) { }
        public void OnRemoveDirectoryComplete(string connectionId, int code, string first, string second, string third) { }
        public void OnRenameFileComplete(string connectionId, int code, string first, string second, string third, string fourth) { }
        public void OnUpdateFileAttributesComplete(string connectionId, int code, string first, string second, string third) { }
    }
}
