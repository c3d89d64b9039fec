/*
 * Runs the server side of an SFTP subsystem over an SSH connection. Bytes arriving on the channel
 * named by WorkingDirectory are reassembled into length-prefixed packets and dispatched by type
 * byte to a handler. The handler decodes the request and answers with a STATUS, HANDLE, DATA,
 * NAME, ATTRS or extended reply. Each operation resolves the client path against rootPath (clamped
 * to it when chroot is on) and raises a before event on the owning SftpSessionHandler that can
 * veto it. It then touches the local file system under localRoot only when localRoot is set, and
 * raises an after event that receives the error array. Results and handler input travel through
 * one-element arrays and shared fields (payload, longName, entries, errorMessage), so the
 * processing flag keeps requests one at a time and the sending flag orders outgoing packets.
 */
namespace SftpClient {
    using System;
    using System.Collections;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    /// <summary>
    /// Inbound packet buffers exclude the 4-byte length prefix, so byte 0 is the type. Outbound
    /// packets built by CreatePacket include the prefix, which is patched in SendPacketAsync just
    /// before sending.
    /// </summary>
    internal sealed class SftpSession : SshConnection, IFileOperations {

        private static string[] EmptyStrings = new string[0];
        /// <summary>
        /// Upper bound for the negotiated protocol version, set through SetDhGroup. CreateChannel
        /// also passes it to SftpSession2.SetRetryLimit.
        /// </summary>
        private int maxProtocolVersion;

        /// <summary>
        /// Version agreed in HandleVersionAsync. It decides the attribute wire layout and whether
        /// NAME entries carry a long name (3 and below). It also decides whether requests carry
        /// extra fields: flags words above 3, and an open access mask from 5.
        /// </summary>
        private int protocolVersion;

        private SftpSessionHandler handler = null;

        /// <summary>
        /// Holds a channel name in the shown code. It is compared with GetChannelName() to route
        /// incoming data to the SFTP parser, and passed to handler.qv to find the reply channel.
        /// Empty means no SFTP channel is bound.
        /// </summary>
        protected internal string WorkingDirectory = "";

        /// <summary>
        /// True while SendPacketAsync is writing; other senders wait until it is cleared.
        /// </summary>
        private bool sending = false;

        /// <summary>
        /// Receive state kept across ParseIncomingAsync calls. readState 0 gathers the four length
        /// bytes into lengthBytes; readState 1 gathers packetLength body bytes into packetBuffer. A
        /// packet may therefore arrive split over any number of chunks.
        /// </summary>
        private byte[] lengthBytes = new byte[4];
        private int lengthBytesRead = 0;
        private int packetLength = 0;
        /// <summary>
        /// Starts at 4096 bytes and is replaced by a larger array when a packet needs more; it
        /// never shrinks.
        /// </summary>
        private byte[] packetBuffer = new byte[4096];
        private int packetBytesRead = 0;
        private int readState = 0;

        /// <summary>
        /// Held for the whole of ProcessRequestAsync, because the request handlers share the fields
        /// below.
        /// </summary>
        private bool processing = false;

        /// <summary>
        /// Written as the language tag of every status reply; nothing here changes it from empty.
        /// </summary>
        private string languageTag = "";
        private string statusText = "";
        /// <summary>
        /// Long name for the entry most recently stat'ed. StatEntry clears it before the
        /// get-attributes event, so a handler can supply one through SetLastError; NAME replies for
        /// versions 3 and below then use it.
        /// </summary>
        private string longName = "";
        /// <summary>
        /// Data shared with the handler. ReadFileChunk puts read bytes here and takes back a
        /// replacement if the handler set one; WriteFileChunkAsync puts incoming write data here
        /// for the write events.
        /// </summary>
        private byte[] payload = SessionBase.emptyBytes;
        /// <summary>
        /// Local directory that SFTP paths map onto. When empty, no operation touches the local
        /// file system and outcomes come only from handler events.
        /// </summary>
        private string localRoot = "";
        /// <summary>
        /// Open file and directory handles keyed by their alias string.
        /// </summary>
        private Hashtable handles = new Hashtable();
        private int handleCounter = 0;
        /// <summary>
        /// Names a handler may supply during the list-directory after-event; entriesSet records
        /// whether SetArguments was called.
        /// </summary>
        private string[] entries = EmptyStrings;
        private string rootPath = "";
        private string user = "";
        /// <summary>
        /// Message for the next status reply. SendStatusAsync falls back to the standard text for
        /// the code when this is empty, and clears it after use.
        /// </summary>
        private string errorMessage = "";

        private bool entriesSet = false;

        private bool chrootEnabled = false;
        private bool followSymlinks = true;
        /// <summary>
        /// Chooses the second argument to FileHandle.Process when a directory is opened: 0 when
        /// true, 1 when false.
        /// </summary>
        private bool defaultListing = true;
        /// <summary>
        /// When true, RemoveFile retries a failed delete after closing an open handle on the same
        /// local path.
        /// </summary>
        private bool closeOnDelete = false;
        /// <summary>
        /// HandleReadDirAsync uses this as the largest number of entries per NAME reply.
        /// </summary>
        private int maxHandles = 200;

        /// <summary>
        /// Events are raised only when the owner is an SftpSessionHandler. Any other owner leaves
        /// handler null, and every Notify method then does nothing and leaves error codes
        /// untouched.
        /// </summary>
        internal SftpSession(object owner, Socket socket, string name) : base(owner, socket, name) {
            if ((owner != null) && owner is SftpSessionHandler) {
                this.handler = (SftpSessionHandler)owner;
            }
            base.W(100, 1);
        }

        /// <summary>
        /// Stores the cap that HandleVersionAsync applies to the client's offered version.
        /// </summary>
        public void SetDhGroup(int value) {
            this.maxProtocolVersion = value;
        }

        public int HasForwarding() {
            return protocolVersion;
        }

        /// <summary>
        /// Reads the channel name kept in WorkingDirectory.
        /// </summary>
        public string GetUserName() {
            return WorkingDirectory;
        }

        public void SetCipherAlgorithmList(string value) {
            WorkingDirectory = value;
        }

        public string GetStatusText() {
            return statusText;
        }

        public void SetStatusText(string value) {
            statusText = value;
        }

        /// <summary>
        /// Lets a handler read the bytes placed in payload during read and write events.
        /// </summary>
        public byte[] GetCompressionNames() {
            return payload;
        }

        public void SetPayload(byte[] value) {
            this.SetPayloadRange(value, 0, (value != null) ? value.Length : 0);
        }

        /// <summary>
        /// Null or zero length stores the shared empty array; otherwise payload becomes
        /// StringUtil.S(value, start, length). ReadFileChunk compares payload by reference, so a
        /// call made during the read event is what makes the handler's bytes replace the file data.
        /// </summary>
        public void SetPayloadRange(byte[] value, int start, int length) {
            if ((value == null) || (length == 0)) {
                payload = SessionBase.emptyBytes;
            } else {
                payload = StringUtil.S(value, start, length);
            }
        }

        public string[] GetRemoteAddress2() {
            return entries;
        }

        /// <summary>
        /// Setting the flag even for a null or empty list lets OpenDirectory tell an explicit empty
        /// listing apart from no listing at all.
        /// </summary>
        public void SetArguments(string[] value) {
            entriesSet = true;
            entries = (value != null) ? value : EmptyStrings;
        }

        public string GetCurrentDirectory() {
            return localRoot;
        }

        /// <summary>
        /// A non-empty value is passed through ErrorNotifier.b(), then loses one trailing slash or
        /// backslash unless it is a single character. So C:\data\ becomes C:\data while / stays as
        /// is. An IOException from b() is rethrown wrapped in SshException. An empty value turns
        /// local file access off.
        /// </summary>
        public void SetHostKeyAlgorithmList(string value) {
            if (value.Length > 0) {
                ErrorNotifier info = new ErrorNotifier(value);
                try {
                    value = info.b();
                    if (((value.EndsWith("\\", StringComparison.Ordinal)) || (value.EndsWith("/", StringComparison.Ordinal))) && (value.Length > 1)) {
                        value = StringUtil.P(value, 0, value.Length - 1);
                    }
                } catch (IOException e) {
                    throw new SshException((Exception)e);
                }
            }
            localRoot = value;
        }

        /// <summary>
        /// Every file operation checks this before touching the local file system.
        /// </summary>
        public bool GetHostKeyAlgorithmNames() {
            return (localRoot.Length > 0);
        }

        public bool GetMacAlgorithmNames() {
            return chrootEnabled;
        }

        public void SetChrootEnabled(bool value) {
            chrootEnabled = value;
        }

        public bool GetLocalPort2() {
            return followSymlinks;
        }

        public void SetFollowSymlinks(bool value) {
            followSymlinks = value;
        }

        /// <summary>
        /// Returns rootPath, the base for relative client paths and the chroot boundary.
        /// </summary>
        public string SerializePrompts() {
            return rootPath;
        }

        /// <summary>
        /// Stores the value combined under "/", so the root handed to ResolvePath and
        /// ResolveLocalPath starts from the top level.
        /// </summary>
        public void SetRootPath(string value) {
            rootPath = FileProtocol.CombinePath("/", value, true);
        }

        /// <summary>
        /// Aliases are successive counter values as decimal strings, starting at "1". The lock
        /// keeps concurrent callers from getting the same number; callers already holding
        /// syncObject re-enter it.
        /// </summary>
        private string NextHandleId() {
            lock (syncObject) {
                return (++this.handleCounter).ToString();
            }
        }

        /// <summary>
        /// Returns the user name stored at authentication, passed as the user argument to every
        /// event.
        /// </summary>
        public string IsChannelEnabled() {
            return user;
        }

        public void SetOutputBuffer(string value) {
            user = value;
        }

        public string GetLastError() {
            return longName;
        }

        /// <summary>
        /// Handlers call this during the get-attributes event to supply the long name used in NAME
        /// replies.
        /// </summary>
        public void SetLastError(string value) {
            longName = value;
        }

        public int GetMaxHandles() {
            return maxHandles;
        }

        public void SetMaxHandles(int value) {
            maxHandles = value;
        }

        public string GetCipherNames() {
            return errorMessage;
        }

        /// <summary>
        /// Sets the message that the next status reply will carry instead of the standard text.
        /// </summary>
        public void SetMacAlgorithmList(string value) {
            errorMessage = value;
        }

        public override bool GetExpectClose() {
            return handler.Tv();
        }

        /// <summary>
        /// Waits first for any send in progress and then for IsAuthComplete(), awaiting
        /// ((CommandSource)this).a() between checks. The placeholder length is set to the total
        /// length minus its own four bytes, so a 13-byte packet gets 9. The finally block logs the
        /// packet and releases the flag even when the send throws.
        /// </summary>
        private async Task SendPacketAsync(PacketBuffer packet) {
            while (this.sending) {
                await ((CommandSource)this).a();
            }
            while (!this.IsAuthComplete()) {
                await ((CommandSource)this).a();
            }
            this.sending = true;
            try {
                packet.WriteIntAt(0, packet.GetLength() - 4);
                await this.SendChannelAsync(this.GetAuthenticatedChannel(), packet.GetData(), 0, packet.GetLength());
            } finally {
                this.LogPacket(packet, true);
                lock (this.syncObject) {
                    this.sending = false;
                    Utilities.Ignore(this.syncObject);
                }
            }
        }

        /// <summary>
        /// Returns null when no channel name is stored, so callers must have a bound SFTP channel
        /// before sending.
        /// </summary>
        protected internal SshChannel2 GetAuthenticatedChannel() {
            if ((object)WorkingDirectory == null || WorkingDirectory.Length == 0) {
                return null;
            }
            return handler.qv(WorkingDirectory);
        }

        /// <summary>
        /// Reads the absolute byte 0, so the type is found whatever the current read position is.
        /// </summary>
        protected internal byte ReadPacketType(PacketBuffer packet) {
            return packet.GetByteAt(0);
        }

        /// <summary>
        /// Writes a zero placeholder for the length, which SendPacketAsync overwrites, then the
        /// type byte. Callers append the request id and body.
        /// </summary>
        private PacketBuffer CreatePacket(byte type) {
            PacketBuffer packet = new PacketBuffer();
            packet.WriteInt32(0);
            packet.WriteRawByte(type);
            return packet;
        }

        /// <summary>
        /// Counts the remaining strings first by hopping over each four-byte length and its body,
        /// then reads that many UTF-8 strings. For remaining bytes 00 00 00 02 'a' 'b' 00 00 00 01
        /// 'c', the first pass counts 2. The walk treats everything left in the packet as strings.
        /// </summary>
        private string[] ReadStringList(PacketBuffer packet) {
            int count = 0;
            int position = packet.GetPosition();
            while (position < packet.GetLength()) {
                int length = packet.ReadIntAt(position);
                position += 4 + length;
                count++;
            }
            string[] result = new string[count];
            for (int i = 0; i < count; i++) {
                result[i] = packet.ReadEncoded("UTF-8");
            }
            return result;
        }

        /// <summary>
        /// Reply layout is id, code, message, then language tag. Clearing errorMessage after
        /// writing keeps a custom message out of later replies. Code 0 is sent through here too, as
        /// the success reply.
        /// </summary>
        private async Task SendStatusAsync(int requestId, int code) {
            if (this.errorMessage.Length == 0) {
                this.errorMessage = FileProtocol.GetErrorMessage(code);
            }
            PacketBuffer reply = this.CreatePacket((byte)101);
            reply.WriteInt32(requestId);
            reply.WriteInt32(code);
            reply.WriteEncodedString(this.errorMessage, "UTF-8");
            this.errorMessage = "";
            reply.WriteString(this.languageTag);
            await this.SendPacketAsync(reply);
        }

        /// <summary>
        /// Writes the file name, then (for versions 3 and below) a long name, then the attributes.
        /// A null attrs is replaced by a fresh ArchiveEntry so the attribute block is always
        /// present.
        /// </summary>
        private void WriteNameEntry(PacketBuffer packet, ArchiveEntry attrs, string entryLongName, string fileName) {
            packet.WriteEncodedString(fileName, "UTF-8");
            if (!(protocolVersion > 3)) {
                // A long name already supplied wins. Otherwise an ls -l style line is built:
                // permission string, link count 1, owner and group ("0" when empty), size, date,
                // then name. Without attrs the line is just the file name.
                if (entryLongName.Length > 0) {
                    packet.WriteEncodedString(entryLongName, "UTF-8");
                } else {
                    string format = "MMM d HH:mm";
                    string line = fileName;
                    if (attrs != null) {
                        line = attrs.ToPermissionString() + " 1";
                        line = line + " " + (attrs.GetOwnerId().Length > 0 ? attrs.GetOwnerId() : "0");
                        line = line + " " + (attrs.GetGroupId().Length > 0 ? attrs.GetGroupId() : "0");
                        line = line + " " + attrs.GetSize().ToString();
                        // The date shown is the access time, turned into ticks by TimeUtil.D.
                        DateTime time = new DateTime(TimeUtil.D(attrs.GetAccessTime()));
                        long now = DateTime.Now.Ticks;
                        // Age in milliseconds, since a tick is 100 ns.
                        long age = (now - time.Ticks) / 10000L;
                        // older than about six months or in the future: show the year instead of the time
                        if (handler != null && handler.GetUnixStyleDateFormat() && (age < 0L || age > 15552000000L)) {
                            format = "MMM dd yyyy";
                        }
                        line = line + " " + AsnTime.FormatDateTime(new DateTime(TimeUtil.D(attrs.GetAccessTime())), format) + " " + fileName;
                    }
                    packet.WriteEncodedString(line, "UTF-8");
                }
            }
            if (attrs == null) {
                attrs = new ArchiveEntry();
            }
            attrs.Write(packet, protocolVersion);
        }

        /// <summary>
        /// Sets flags to 4799 on every call. For versions 3 and below the file type travels only
        /// inside the permission bits. So kinds 1, 2 and 3 (regular, directory and symbolic link in
        /// SFTP type numbering) OR in the POSIX type bits 0100000, 040000 and 0120000 octal.
        /// Repeated calls leave the mode unchanged.
        /// </summary>
        private void AdjustAttributes(ArchiveEntry attrs) {
            attrs.SetFlags(4799);
            if (!(protocolVersion > 3)) {
                if (attrs.GetKind() == 2) {
                    attrs.SetMode(attrs.GetMode() | 16384);
                }
                if (attrs.GetKind() == 1) {
                    attrs.SetMode(attrs.GetMode() | 32768);
                }
                if (attrs.GetKind() == 3) {
                    attrs.SetMode(attrs.GetMode() | 40960);
                }
            }
        }

        /// <summary>
        /// Logs only when the channel counter is above 1, and passes whether it is above 2 to
        /// TransferSession.a.
        /// </summary>
        public void LogPacket(PacketBuffer packet, bool outgoing) {
            if (this.GetChannelCounter() > 1) {
                this.OnStatus(this.GetChannelCounter(), TransferSession.a(packet, outgoing, (this.GetChannelCounter() > 2), base.HasForwarding()), "Info");
            }
        }

        /// <summary>
        /// Sets the processing flag under syncObject. When another request holds it, awaits
        /// ((CommandSource)this).a() and tries again. The flag is cleared in finally, so a throwing
        /// handler does not block later requests.
        /// </summary>
        protected internal async Task ProcessRequestAsync(PacketBuffer packet) {
            bool acquired = false;
            while (!acquired) {
                lock (this.syncObject) {
                    if (!this.processing) {
                        this.processing = true;
                        acquired = true;
                    }
                }
                if (!acquired) {
                    await ((CommandSource)this).a();
                }
            }
            // Each request starts with no status text, so text from an earlier failure does not
            // carry over.
            this.statusText = "";

            try {
                this.LogPacket(packet, false);
                byte type = this.ReadPacketType(packet);

                // SFTP type numbers: 1 INIT, 3 OPEN, 4 CLOSE, 5 READ, 6 WRITE, 7 LSTAT, 8 FSTAT,
                // 17 STAT, 9 SETSTAT, 10 FSETSTAT, 11 OPENDIR, 12 READDIR, 13 REMOVE, 14 MKDIR, 15
                // RMDIR, 16 REALPATH, 18 RENAME, 200 EXTENDED.
                switch (type) {
                case 1:
                    await this.HandleVersionAsync(packet);
                    break;
                case 3:
                    await this.HandleOpenFileAsync(packet);
                    break;
                case 4:
                    await this.HandleCloseAsync(packet);
                    break;
                case 5:
                    await this.HandleReadFileAsync(packet);
                    break;
                case 6:
                    await this.HandleWriteFileAsync(packet);
                    break;
                case 7:
                case 8:
                case 17:
                    await this.HandleFileStatAsync(packet);
                    break;
                case 9:
                case 10:
                    await this.HandleMkdirAsync(packet);
                    break;
                case 11:
                    await this.HandleOpenDirAsync(packet);
                    break;
                case 12:
                    await this.HandleReadDirAsync(packet);
                    break;
                case 13:
                    await this.HandleRemoveAsync(packet);
                    break;
                case 14:
                    await this.HandleSetStatAsync(packet);
                    break;
                case 15:
                    await this.HandleRmdirAsync(packet);
                    break;
                case 16:
                    await this.HandleStatAsync(packet);
                    break;
                case 18:
                    await this.HandleRenameAsync(packet);
                    break;
                case 200:
                    await this.HandleCheckFileAsync(packet);
                    break;
                default:
                    // Status 8 is the SFTP operation-unsupported code. The int after the type byte
                    // is taken as the request id.
                    this.LogInfo("Received unsupported SFTP packet type: " + this.ReadPacketType(packet).ToString() + ".");
                    await this.SendStatusAsync(packet.ReadInt32(), 8);
                    break;
                }
            } finally {
                lock (this.syncObject) {
                    this.processing = false;
                }
            }
        }

        /// <summary>
        /// A version of 0 or less counts as 1 and is then capped by maxProtocolVersion, so a client
        /// offering 6 to a session capped at 4 gets 4. Above 3, with a handler present, the reply
        /// adds a "newline" extension carrying the server line ending.
        /// </summary>
        protected internal async Task HandleVersionAsync(PacketBuffer packet) {
            int version = packet.ReadInt32();
            if (!(version > 0)) {
                version = 1;
            }
            this.protocolVersion = Math.Min(version, this.maxProtocolVersion);
            this.LogInfo("Negotiated SFTP protocol draft version: " + this.protocolVersion.ToString());

            PacketBuffer reply = this.CreatePacket((byte)2);
            reply.WriteInt32(this.protocolVersion);
            if ((this.handler != null) && (this.protocolVersion > 3)) {
                reply.WriteString("newline");
                reply.WriteString(this.handler.GetServerEol());
            }
            await this.SendPacketAsync(reply);
        }

        /// <summary>
        /// Serves REALPATH. The control byte defaults to 1 and the compose-path list to empty when
        /// the request omits them. The stat runs whatever the control value. Only control 3 turns a
        /// stat failure into status 2; otherwise one NAME entry is sent with whatever attributes
        /// were filled.
        /// </summary>
        protected internal async Task HandleStatAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string path = packet.ReadEncoded("UTF-8");
            int control = 1;
            string[] composePath = EmptyStrings;
            if (packet.GetRemaining() > 0) {
                control = packet.ReadByte();
            }
            if (packet.GetRemaining() > 0) {
                composePath = this.ReadStringList(packet);
            }
            int[] error = new int[1];
            string[] resolved = new string[]{""};
            ArchiveEntry attrs = new ArchiveEntry();

            this.ExpandPathPattern(path, control, composePath, resolved, error);
            if (error[0] != 0) {
                await this.SendStatusAsync(requestId, error[0]);
                return;
            }
            this.StatEntry(resolved[0], false, 0, attrs, error);
            if ((control == 3) && (error[0] != 0)) {
                await this.SendStatusAsync(requestId, 2);
                return;
            }
            PacketBuffer reply = this.CreatePacket((byte)104);
            reply.WriteInt32(requestId);
            reply.WriteInt32(1);
            this.WriteNameEntry(reply, attrs, this.longName, resolved[0]);
            await this.SendPacketAsync(reply);
        }

        /// <summary>
        /// Replies HANDLE with the alias OpenDirectory registered, or a status carrying its code.
        /// </summary>
        protected internal async Task HandleOpenDirAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string path = packet.ReadEncoded("UTF-8");
            string[] handleName = new string[]{""};
            int[] error = new int[1];

            this.OpenDirectory(path, handleName, error);
            if (error[0] != 0) {
                await this.SendStatusAsync(requestId, error[0]);
                return;
            }
            PacketBuffer reply = this.CreatePacket((byte)102);
            reply.WriteInt32(requestId);
            reply.WriteString(handleName[0]);
            await this.SendPacketAsync(reply);
        }

        /// <summary>
        /// CloseHandle's code, 0 included, is sent back as the status.
        /// </summary>
        protected internal async Task HandleCloseAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string handleName = packet.ReadDecoded();
            int[] error = new int[1];
            this.CloseHandle(handleName, error);
            await this.SendStatusAsync(requestId, error[0]);
        }

        /// <summary>
        /// Fills one NAME reply with up to maxHandles entries. The loop stops on code 1 (end of
        /// listing) or 9 (bad handle) and drops the entry read at that step. With maxHandles 200
        /// and three entries left, steps 0 to 2 fill, step 3 gets 1, and count is 3. The next
        /// request gets count 0 and a status carrying 1.
        /// </summary>
        protected internal async Task HandleReadDirAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string handleName = packet.ReadDecoded();
            int[] error = new int[1];
            string[] name = new string[]{""};
            ArchiveEntry[] attrs = new ArchiveEntry[this.maxHandles];
            string[] names = new string[this.maxHandles];
            string[] longNames = new string[this.maxHandles];
            int count = this.maxHandles;

            for (int i = 0; i < this.maxHandles; i++) {
                attrs[i] = new ArchiveEntry();
                this.ReadDirectoryEntry(handleName, name, attrs[i], error);
                names[i] = name[0];
                longNames[i] = this.longName;
                if (error[0] == 1 || error[0] == 9) {
                    count = i;
                    break;
                }
            }

            if (count > 0) {
                PacketBuffer reply = this.CreatePacket((byte)104);
                reply.WriteInt32(requestId);
                reply.WriteInt32(count);
                for (int i = 0; i < count; i++) {
                    this.WriteNameEntry(reply, attrs[i], longNames[i], names[i]);
                }
                await this.SendPacketAsync(reply);
            } else {
                await this.SendStatusAsync(requestId, error[0]);
            }
        }

        /// <summary>
        /// Serves LSTAT, FSTAT and STAT. Versions above 3 send a requested-attribute flags word;
        /// older ones get 65535. For FSTAT (type 8) the string is a handle alias, which StatEntry
        /// looks up instead of resolving it as a path.
        /// </summary>
        protected internal async Task HandleFileStatAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string path = packet.ReadEncoded("UTF-8");
            int flags = 65535;
            if (this.protocolVersion > 3) {
                flags = packet.ReadInt32();
            }
            bool byHandle = (this.ReadPacketType(packet) == 8);
            int[] error = new int[1];
            ArchiveEntry attrs = new ArchiveEntry();

            this.StatEntry(path, byHandle, flags, attrs, error);
            if (error[0] != 0) {
                await this.SendStatusAsync(requestId, error[0]);
                return;
            }
            PacketBuffer reply = this.CreatePacket((byte)105);
            reply.WriteInt32(requestId);
            attrs.Write(reply, this.protocolVersion);
            await this.SendPacketAsync(reply);
        }

        /// <summary>
        /// Serves SETSTAT (9) and FSETSTAT (10). The string is a path for 9 and a handle alias for
        /// 10; the attributes follow in the negotiated version's layout.
        /// </summary>
        protected internal async Task HandleMkdirAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string path = packet.ReadEncoded("UTF-8");
            bool byHandle = (this.ReadPacketType(packet) == 10);
            ArchiveEntry attrs = new ArchiveEntry(packet, this.protocolVersion);
            int[] error = new int[1];
            this.SetEntryAttributes(path, byHandle, attrs, error);
            await this.SendStatusAsync(requestId, error[0]);
        }

        /// <summary>
        /// Serves MKDIR (14): a path followed by initial attributes, handed to CreateDirectory.
        /// </summary>
        protected internal async Task HandleSetStatAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string path = packet.ReadEncoded("UTF-8");
            ArchiveEntry attrs = new ArchiveEntry(packet, this.protocolVersion);
            int[] error = new int[1];
            this.CreateDirectory(path, attrs, error);
            await this.SendStatusAsync(requestId, error[0]);
        }

        /// <summary>
        /// Versions above 3 add a rename flags word; older requests use 0.
        /// </summary>
        protected internal async Task HandleRenameAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string oldPath = packet.ReadEncoded("UTF-8");
            string newPath = packet.ReadEncoded("UTF-8");
            int flags = 0;
            if (this.protocolVersion > 3) {
                flags = packet.ReadInt32();
            }
            int[] error = new int[1];
            this.RenameFile(oldPath, newPath, flags, error);
            await this.SendStatusAsync(requestId, error[0]);
        }

        protected internal async Task HandleRemoveAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string path = packet.ReadEncoded("UTF-8");
            int[] error = new int[1];
            this.RemoveFile(path, error);
            await this.SendStatusAsync(requestId, error[0]);
        }

        /// <summary>
        /// Serves RMDIR (15) through CheckDirectory.
        /// </summary>
        protected internal async Task HandleRmdirAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string path = packet.ReadEncoded("UTF-8");
            int[] error = new int[1];
            this.CheckDirectory(path, error);
            await this.SendStatusAsync(requestId, error[0]);
        }

        /// <summary>
        /// Versions 5 and up send an access mask before the open flags; older requests leave it 0.
        /// Attributes follow the flags.
        /// </summary>
        protected internal async Task HandleOpenFileAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string path = packet.ReadEncoded("UTF-8");
            int access = 0;
            if (!(this.protocolVersion < 5)) {
                access = packet.ReadInt32();
            }
            int flags = packet.ReadInt32();
            ArchiveEntry attrs = new ArchiveEntry(packet, this.protocolVersion);
            int[] error = new int[1];
            string[] handleName = new string[]{""};

            this.OpenFile(path, access, flags, attrs, handleName, error);
            if (error[0] != 0) {
                await this.SendStatusAsync(requestId, error[0]);
                return;
            }
            PacketBuffer reply = this.CreatePacket((byte)102);
            reply.WriteInt32(requestId);
            reply.WriteString(handleName[0]);
            await this.SendPacketAsync(reply);
        }

        /// <summary>
        /// Math.Max turns a negative requested length into 0. The DATA reply carries only
        /// readLength bytes. That can be fewer than asked at end of file, or different when the
        /// handler supplies its own data. Code 1 from ReadFileChunk goes out as a status instead.
        /// </summary>
        protected internal async Task HandleReadFileAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string handleName = packet.ReadDecoded();
            long offset = packet.ReadInt64();
            int length = System.Math.Max(0, System.Math.Min(packet.ReadInt32(), 131072)); // at most the largest block (SftpSession2.AllocateBuffers); the client asks again for the rest
            int[] error = new int[1];
            byte[] data = new byte[length];

            int readLength = this.ReadFileChunk(handleName, offset, length, data, error);
            if (error[0] != 0) {
                await this.SendStatusAsync(requestId, error[0]);
                return;
            }
            PacketBuffer reply = this.CreatePacket((byte)103);
            reply.WriteInt32(requestId);
            reply.WriteBlockRange(data, 0, readLength);
            await this.SendPacketAsync(reply);
        }

        /// <summary>
        /// The status carries the write's code, 0 on success.
        /// </summary>
        protected internal async Task HandleWriteFileAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string handleName = packet.ReadDecoded();
            long offset = packet.ReadInt64();
            byte[] data = packet.ReadBlock();
            int[] error = new int[1];

            await this.WriteFileChunkAsync(handleName, data, offset, error);
            await this.SendStatusAsync(requestId, error[0]);
        }

        /// <summary>
        /// Serves the check-file-handle, check-file-name, md5-hash-handle and md5-hash extensions;
        /// any other name gets status 8. The -handle forms take an open handle, the others a path
        /// mapped into the local root. Directory handles and directories get 24, a path failing h()
        /// gets 10, and an unknown handle gets 9.
        /// </summary>
        protected internal async Task HandleCheckFileAsync(PacketBuffer packet) {
            int requestId = packet.ReadInt32();
            string request = packet.ReadDecoded();
            PacketBuffer reply = null;

            if (!(request.Equals("check-file-handle") || request.Equals("check-file-name") || request.Equals("md5-hash-handle") || request.Equals("md5-hash"))) {
                await this.SendStatusAsync(requestId, 8);
                return;
            }

            string algorithm = "";
            string name = packet.ReadDecoded();
            string file = "";
            bool useMd5 = (request.Equals("md5-hash-handle") || request.Equals("md5-hash"));
            bool byHandle = (request.Equals("check-file-handle") || request.Equals("md5-hash-handle"));
            long fileLength = 0L;

            if (byHandle) {
                FileHandle handle = this.FindHandle(name);
                if (handle == null) {
                    await this.SendStatusAsync(requestId, 9);
                    return;
                }
                if (handle.IsListing()) {
                    await this.SendStatusAsync(requestId, 24);
                    return;
                }
                file = handle.GetBaseDirectory();
                if (StringUtil.yi(file)) {
                    await this.SendStatusAsync(requestId, 8);
                    return;
                }
                fileLength = new ErrorNotifier(file).Q();
            } else {
                file = this.ResolveLocalPath(name);
                ErrorNotifier localFile = new ErrorNotifier(file);
                if (localFile.Fj()) {
                    await this.SendStatusAsync(requestId, 24);
                    return;
                }
                if (!localFile.h()) {
                    await this.SendStatusAsync(requestId, 10);
                    return;
                }
                fileLength = localFile.Q();
            }

            if (useMd5) {
                algorithm = "md5";
            } else {
                // The client's comma-separated list is scanned in its own order. The first name
                // found anywhere inside the supported-list string (ordinal match) is chosen.
                string[] proposed = StringUtil.N(packet.ReadDecoded(), ",");
                for (int j = 0; j < proposed.Length; j++) {
                    if ("sha256,sha224,sha384,sha512,sha1,md5".IndexOf(proposed[j], StringComparison.Ordinal) >= 0) {
                        algorithm = proposed[j];
                        break;
                    }
                }
            }

            if (algorithm.Length == 0) {
                this.errorMessage = "Unsupported hash algorithms proposed. Supported hash algorithms: sha256,sha224,sha384,sha512,sha1,md5";
                await this.SendStatusAsync(requestId, 4);
                return;
            }

            // A length of 0 means up to end of file: fileLength 1000 and start 200 give 800. A
            // range ending past the file is refused with status 4 and a message.
            long start = packet.ReadInt64();
            long length = packet.ReadInt64();
            if (length == 0L) {
                length = fileLength - start;
            }

            if ((start + length) > fileLength) {
                this.errorMessage = "Hash data more than file size.";
                await this.SendStatusAsync(requestId, 4);
                return;
            }

            BufferComparer hashes = new BufferComparer();

            // md5-hash form: the client's expected value is compared with hashes.f() after hashing
            // the first 2048 bytes, or the whole file if shorter (e.g. 500 of 500). Only on a
            // match is the requested range hashed. Empty files get 8. Hash exceptions are
            // swallowed, so failures show only in what hashes returns.
            if (useMd5) {
                string expected = packet.ReadDecoded();
                if (fileLength == 0L) {
                    await this.SendStatusAsync(requestId, 8);
                    return;
                }

                int quickLength = fileLength < 2048L ? (int)fileLength : 2048;
                try {
                    hashes.L(await FileProtocol.ComputeHashAsync(file, 0L, (long)quickLength, algorithm));
                } catch (Exception) {
                }

                if (expected.Equals(hashes.f())) {
                    try {
                        hashes.Q(await FileProtocol.ComputeHashAsync(file, start, length, algorithm));
                    } catch (Exception) {
                    }
                } else {
                    hashes.a();
                }

                reply = this.CreatePacket((byte)201);
                reply.WriteInt32(requestId);
                reply.WriteString("md5-hash");
                reply.WriteString(hashes.f());
            } else {
                // blockCount rounds up. Length 10000 with blockSize 4096 gives 3 blocks at 0, 4096
                // and 8192 past start, the last hashing the remaining 1808 bytes. blockSize 0
                // hashes the whole range as one block. An exception ends hashing silently, keeping
                // the hashes gathered so far.
                int blockSize = packet.ReadInt32();
                try {
                    int blockCount = (blockSize == 0) ? 1 : (int)((length + blockSize - 1L) / blockSize);
                    for (int block = 0; block < blockCount; block++) {
                        long blockStart = (long)block * blockSize;
                        if (block == (blockCount - 1)) {
                            hashes.L(await FileProtocol.ComputeHashAsync(file, start + blockStart, length - blockStart, algorithm));
                        } else {
                            hashes.L(await FileProtocol.ComputeHashAsync(file, start + blockStart, (long)blockSize, algorithm));
                        }
                    }
                } catch (Exception) {
                }

                reply = this.CreatePacket((byte)201);
                reply.WriteInt32(requestId);
                reply.WriteString(algorithm);
                reply.AppendBytes(hashes.V());
            }

            await this.SendPacketAsync(reply);
        }

        /// <summary>
        /// When StringUtil.yi(WorkingDirectory) is false, new channels are SftpSession2 instances
        /// set up with 4096-byte buffers, maxProtocolVersion as retry limit and the server line
        /// ending as command bytes. Otherwise the base class creates them.
        /// </summary>
        protected internal override SshChannel2 CreateChannel(SshSession session, string type, string name) {
            if (StringUtil.yi(WorkingDirectory)) {
                return base.CreateChannel(session, type, name);
            } else {
                SftpSession2 channel = new SftpSession2(session, type, name);
                channel.AllocateBuffers(4096);
                channel.SetRetryLimit(maxProtocolVersion);
                channel.SetCommandBytes(StringUtil.yp(handler.GetServerEol()));
                return channel;
            }
        }

        /// <summary>
        /// Clears WorkingDirectory when StringUtil.Ao matches it with the opened channel's name,
        /// before the base handles the open.
        /// </summary>
        protected internal override async Task ProcessChannelOpenAsync(SshChannel2 channel) {
            if (StringUtil.Ao(this.WorkingDirectory, channel.GetChannelName())) {
                this.WorkingDirectory = "";
            }
            await base.ProcessChannelOpenAsync(channel);
        }

        /// <summary>
        /// Messages on the channel named by WorkingDirectory carry SFTP bytes and go to the packet
        /// parser; all others go to the base.
        /// </summary>
        protected internal override async Task SendChannelMessageAsync(SshChannel2 channel, PacketBuffer packet) {
            if (this.WorkingDirectory.Equals(channel.GetChannelName())) {
                await this.FeedDataAsync(packet.ReadBlock());
            } else {
                await base.SendChannelMessageAsync(channel, packet);
            }
        }

        /// <summary>
        /// Never copies past the end of source. Returns the count actually copied, which callers
        /// add to their offset.
        /// </summary>
        private int CopyAvailable(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count) {
            count = Math.Min(source.Length - sourceOffset, count);
            Array.Copy(source, sourceOffset, target, targetOffset, count);
            return count;
        }

        protected internal async Task FeedDataAsync(byte[] data) {
            await this.ParseIncomingAsync(data);
        }

        /// <summary>
        /// Runs at channel EOF on a packet still being received. Only a WRITE (type 6) longer than
        /// 21 bytes is used, since type, request id, an empty handle string, offset and data length
        /// already take 1+4+4+8+4 = 21. The data length field is rewritten to the bytes actually
        /// received. The position goes back to 1 so the write handler re-reads from the request id.
        /// </summary>
        protected internal async Task ProcessBufferedAsync() {
            if (this.packetBytesRead > 21) {
                PacketBuffer packet = new PacketBuffer(this.packetBuffer, 0, this.packetBytesRead);
                int type = packet.ReadByte();
                if (type == 6) {
                    packet.ReadInt32();
                    packet.ReadDecoded();
                    packet.ReadInt64();
                    packet.WriteIntAt(packet.GetPosition(), this.packetBytesRead - packet.GetPosition() - 4);
                    packet.SetPosition(1);
                    await this.ProcessRequestAsync(packet);
                }
            }
        }

        /// <summary>
        /// Splits arbitrary chunks into packets. A 3-byte chunk fills lengthBytes to 3 and returns.
        /// A following 20-byte chunk adds the fourth length byte, gets packetLength from
        /// StringUtil.AP, then copies body bytes until packetLength is reached. Each complete
        /// packet is processed before the rest of the chunk is parsed.
        /// </summary>
        protected internal async Task ParseIncomingAsync(byte[] data) {
            int remaining = data.Length;
            int offset = 0;
            int count = 0;
            while (remaining > 0) {
                if (this.readState == 0) {
                    count = Math.Min(remaining, 4 - this.lengthBytesRead);
                    offset += this.CopyAvailable(data, offset, this.lengthBytes, this.lengthBytesRead, count);
                    this.lengthBytesRead += count;
                    remaining -= count;
                    if (this.lengthBytesRead < 4) {
                        continue;
                    }
                    // packetBuffer grows here when needed, and the body count restarts at 0.
                    this.packetLength = StringUtil.AP(this.lengthBytes, 0);
                    if (this.packetLength > this.packetBuffer.Length) {
                        this.packetBuffer = new byte[this.packetLength];
                    }
                    this.packetBytesRead = 0;
                    this.readState = 1;
                    continue;
                }

                count = Math.Min(remaining, this.packetLength - this.packetBytesRead);
                offset += this.CopyAvailable(data, offset, this.packetBuffer, this.packetBytesRead, count);
                this.packetBytesRead += count;
                remaining -= count;
                if (this.packetBytesRead == this.packetLength) {
                    // The type byte is consumed so handlers read from the request id on; the state
                    // is reset before processing so the next packet starts cleanly.
                    PacketBuffer packet = new PacketBuffer(this.packetBuffer, 0, this.packetLength);
                    packet.ReadByte();
                    this.lengthBytesRead = 0;
                    this.readState = 0;
                    await this.ProcessRequestAsync(packet);
                }
            }
        }

        /// <summary>
        /// Aliases come from NextHandleId, which re-enters syncObject.
        /// </summary>
        private void RegisterHandle(FileHandle handle) {
            lock (syncObject) {
                handle.SetAlias(this.NextHandleId());
                Utilities.SyncSet((IDictionary)handles, (object)handle.GetAlias(), (object)handle);
            }
        }

        /// <summary>
        /// Registers under a caller-chosen alias, used by OpenFile when a name was given by the
        /// handler or assigned during the open.
        /// </summary>
        private void RegisterNamedHandle(FileHandle handle, string alias) {
            lock (syncObject) {
                handle.SetAlias(alias);
                Utilities.SyncSet((IDictionary)handles, (object)handle.GetAlias(), (object)handle);
            }
        }

        protected internal FileHandle FindHandle(string name) {
            return (FileHandle)Utilities.SyncGet(handles, name);
        }

        /// <summary>
        /// Matches on GetBaseDirectory(), the local path set at open, so callers pass a local path.
        /// Closes only the first match and leaves it in the table. An exception from Close ends the
        /// search and yields false.
        /// </summary>
        public bool TryCloseHandleByName(string path) {
            IEnumerator keys = Utilities.GetSnapshotEnumerator(handles);
            while (keys.MoveNext()) {
                FileHandle handle = (FileHandle)Utilities.SyncGet(handles, keys.Current);
                if (handle.GetBaseDirectory().Equals(path)) {
                    try {
                        handle.Close();
                        return true;
                    } catch (Exception) {
                        break;
                    }
                }
            }
            return false;
        }

        private void RemoveHandle(FileHandle handle) {
            handles.Remove((object)handle.GetAlias());
        }

        /// <summary>
        /// A Close exception ends the closing loop, but Clear still runs, so the table is emptied
        /// either way.
        /// </summary>
        private void CloseAllHandles() {
            lock (syncObject) {
                IEnumerator keys = Utilities.GetSnapshotEnumerator(handles);
                try {
                    while (keys.MoveNext()) {
                        string key = (string)keys.Current;
                        FileHandle handle = (FileHandle)Utilities.SyncGet(handles, key);
                        handle.Close();
                    }
                } catch (Exception) {
                }
                handles.Clear();
            }
        }

        /// <summary>
        /// Relative paths are joined onto rootPath. With chroot on, a path that
        /// FileProtocol.IsOutsideRoot reports as outside is replaced by the root itself rather than
        /// rejected. The result is normalized but stays an SFTP-side path.
        /// </summary>
        protected internal string ResolvePath(string path) {
            if (!FileProtocol.IsAbsolutePath(path)) {
                path = FileProtocol.CombinePath(this.SerializePrompts(), path, true);
            }

            if (chrootEnabled && FileProtocol.IsOutsideRoot(path, this.SerializePrompts())) {
                path = this.SerializePrompts();
            }

            return FileProtocol.NormalizePath(path);
        }

        /// <summary>
        /// Same joining and clamping as ResolvePath, then FileProtocol.ResolvePath maps the result
        /// onto localRoot to give a local file system path.
        /// </summary>
        protected internal string ResolveLocalPath(string path) {
            if (!FileProtocol.IsAbsolutePath(path)) {
                path = FileProtocol.CombinePath(this.SerializePrompts(), path, true);
            }

            if (chrootEnabled && FileProtocol.IsOutsideRoot(path, this.SerializePrompts())) {
                path = this.SerializePrompts();
            }

            return FileProtocol.ResolvePath(GetCurrentDirectory(), path);
        }

        public override void ReportError(SshException error) {
            if (handler != null) {
                handler.OnError(GetConnectionId(), error.y(), error.b());
            }
        }

        /// <summary>
        /// Handles any partial write before the base processes the EOF.
        /// </summary>
        protected internal override async Task HandleChannelEofAsync(SshChannel2 channel) {
            await this.ProcessBufferedAsync();
            await base.HandleChannelEofAsync(channel);
        }

        /// <summary>
        /// Closes every open handle before the base call.
        /// </summary>
        public override async Task BindAsync(int code, string description) {
            this.CloseAllHandles();
            await base.BindAsync(code, description);
        }

        /// <summary>
        /// The handler may fill newRootPath and set accept[0]. On acceptance the root is stored
        /// under "/" and the user name is kept for every later event.
        /// </summary>
        protected internal override void SendUserAuthRequest(string user, string service, string method, string credential, bool[] accept, bool[] partialSuccess, string[] methods, string message) {
            string[] newRootPath = new string[]{""};

            if (handler != null) {
                handler.FireUserAuthRequest(GetConnectionId(), user, service, method, credential, accept, partialSuccess, methods, newRootPath, message);
            }

            if (accept[0]) {
                this.SetRootPath(newRootPath[0]);
                this.SetOutputBuffer(user);
            }
        }

        /// <summary>
        /// Joins the compose-path parts onto path, resolves it and seeds resolved[0] with the
        /// result. The handler may replace resolved[0] or set an error.
        /// </summary>
        public void ExpandPathPattern(string path, int control, string[] composePath, string[] resolved, int[] error) {
            path = this.ResolvePath(FileProtocol.CombinePaths(path, composePath));
            resolved[0] = path;

            this.NotifyPathExpanded(GetConnectionId(), this.IsChannelEnabled(), path, control, resolved, error);
        }

        /// <summary>
        /// Fills attrs for a path, or with byHandle for an open handle's full path (an unknown
        /// alias gives 9). With a local root, FillStatForPath returning false or an SshException
        /// gives 2. The get-attributes event runs even after a local failure, so a handler can fill
        /// attrs and change the code. AdjustAttributes then sets the mode bits.
        /// </summary>
        public void StatEntry(string path, bool byHandle, int flags, ArchiveEntry attrs, int[] error) {
            string target = null;

            if (byHandle) {
                FileHandle handle = FindHandle(path);
                if (handle == null) {
                    error[0] = 9;
                    return;
                }
                target = handle.GetFullPath();
            } else {
                target = this.ResolvePath(path);
            }

            if (GetHostKeyAlgorithmNames()) {
                try {
                    string localPath = ResolveLocalPath(target);
                    if (!FileProtocol.FillStatForPath(localPath, attrs, this.protocolVersion, followSymlinks)) {
                        error[0] = 2;
                    }
                } catch (SshException e) {
                    error[0] = 2;
                    this.ReportError(e);
                }
            }

            this.longName = "";
            this.NotifyEntryStat(GetConnectionId(), this.IsChannelEnabled(), target, flags, attrs, error);
            AdjustAttributes(attrs);
        }

        /// <summary>
        /// For a handle whose stream is still open, the attributes are only stored with SetHeader,
        /// no events fire, and CloseHandle applies them later. Otherwise the before event may veto,
        /// the attributes are applied locally, and the after event runs with the resulting code.
        /// </summary>
        public void SetEntryAttributes(string path, bool byHandle, ArchiveEntry attrs, int[] error) {
            string target = null;

            if (byHandle) {
                FileHandle handle = FindHandle(path);
                if (handle == null) {
                    error[0] = 9;
                    return;
                }
                if (!handle.IsStreamClosed()) {
                    handle.SetHeader(attrs);
                    return;
                }
                target = handle.GetFullPath();
            } else {
                target = this.ResolvePath(path);
            }

            this.NotifyAttributesSet(GetConnectionId(), this.IsChannelEnabled(), target, attrs, true, error);
            if (error[0] != 0) return;

            this.ApplyLocalAttributes(attrs, error, target);

            this.NotifyAttributesSet(GetConnectionId(), this.IsChannelEnabled(), target, attrs, false, error);
        }

        /// <summary>
        /// SshException maps to 2 and other exceptions to 4, each reported through ReportError.
        /// Without a local root nothing happens and error keeps its value.
        /// </summary>
        private void ApplyLocalAttributes(ArchiveEntry attrs, int[] error, string path) {
            if (GetHostKeyAlgorithmNames()) {
                try {
                    string localPath = ResolveLocalPath(path);
                    FileProtocol.TouchFile(localPath, attrs);
                } catch (SshException e) {
                    error[0] = 2;
                    this.ReportError(e);
                } catch (Exception e) {
                    error[0] = 4;
                    string message = e.Message;
                    this.ReportError(new SshException(2003, message));
                }
            }
        }

        /// <summary>
        /// A false FK() result gives 4 with status text, yet SetEntryAttributes still runs on the
        /// same SFTP path. Exceptions give 2 and go to OnStatus with 2002.
        /// </summary>
        public void CreateDirectory(string path, ArchiveEntry attrs, int[] error) {
            path = this.ResolvePath(path);
            this.NotifyCreateDirectory(GetConnectionId(), this.IsChannelEnabled(), path, attrs, true, error);
            if (error[0] != 0) return;

            if (GetHostKeyAlgorithmNames()) {
                try {
                    string localPath = ResolveLocalPath(path);
                    ErrorNotifier directory = new ErrorNotifier(localPath);
                    if (!directory.FK()) {
                        error[0] = 4;
                        SetStatusText("Cannot create directory \"" + path + "\".");
                    }
                    SetEntryAttributes(path, false, attrs, error);
                } catch (Exception e) {
                    string message = "Could not create directory \"" + path + "\": " + SshException.P(e);
                    error[0] = 2;
                    OnStatus(2002, message);
                }
            }

            this.NotifyCreateDirectory(GetConnectionId(), this.IsChannelEnabled(), path, attrs, false, error);
        }

        /// <summary>
        /// Raises the NotifyOpenDirectory events around the local step; with a local root, a false
        /// D() result gives 22 and an SshException gives 2.
        /// </summary>
        public void CheckDirectory(string path, int[] error) {
            path = this.ResolvePath(path);
            this.NotifyOpenDirectory(GetConnectionId(), this.IsChannelEnabled(), path, true, error);
            if (error[0] != 0) return;

            if (GetHostKeyAlgorithmNames()) {
                try {
                    string localPath = ResolveLocalPath(path);
                    ErrorNotifier directory = new ErrorNotifier(localPath);
                    if (!directory.D()) {
                        error[0] = 22;
                    }
                } catch (SshException e) {
                    error[0] = 2;
                    this.ReportError(e);
                }
            }

            this.NotifyOpenDirectory(GetConnectionId(), this.IsChannelEnabled(), path, false, error);
        }

        /// <summary>
        /// Clears entries before the before event. With a local root the handle is processed as a
        /// listing; without one it is marked finished. The handle is registered only if the code is
        /// still 0, and entries are cleared again afterwards. Both exception kinds give 4 with
        /// status text.
        /// </summary>
        public void OpenDirectory(string path, string[] handleName, int[] error) {
            try {
                path = this.ResolvePath(path);
                this.SetArguments(EmptyStrings);
                this.NotifyListDirectory(GetConnectionId(), this.IsChannelEnabled(), path, true, error);
                if (error[0] != 0) return;

                FileHandle handle = new FileHandle(path, true);
                if (GetHostKeyAlgorithmNames()) {
                    string localPath = ResolveLocalPath(path);
                    handle.SetBaseDirectory(localPath);
                    error[0] = handle.Process(0, defaultListing ? 0 : 1, null, this.protocolVersion);
                } else {
                    handle.MarkFinished();
                }

                // Reset here, which also discards the flag set by the clearing call above. Only a
                // SetArguments call made during the after event replaces the listing with
                // handler-supplied names and marks the handle finished.
                entriesSet = false;
                this.NotifyListDirectory(GetConnectionId(), this.IsChannelEnabled(), path, false, error);
                if (error[0] == 0) {
                    if (entriesSet) {
                        handle.SetEntries(this.GetRemoteAddress2());
                        handle.MarkFinished();
                    }
                    this.RegisterHandle(handle);
                    this.SetArguments(EmptyStrings);
                    handleName[0] = handle.GetAlias();
                }
            } catch (SshException e) {
                error[0] = 4;
                SetStatusText(e.b());
                OnStatus(e.y(), e.b());
            } catch (Exception e) {
                string message = "Could not get directory listing: " + SshException.P(e);
                error[0] = 4;
                SetStatusText(message);
                OnStatus(-1, message);
            }
        }

        /// <summary>
        /// Runs under syncObject. A missing or non-listing handle gives 9, and an exhausted listing
        /// gives 1. Each found name is stat'ed through StatEntry on its SFTP path, which also
        /// refreshes longName for the NAME reply.
        /// </summary>
        public void ReadDirectoryEntry(string handleName, string[] fileName, ArchiveEntry attrs, int[] error) {
            lock (syncObject) {
                FileHandle handle = FindHandle(handleName);
                if (handle == null || !handle.IsListing()) {
                    error[0] = 9;
                    return;
                }

                if (handle.FindNextMatch(fileName, attrs, followSymlinks)) {
                    string path = FileProtocol.CombinePath(handle.GetFullPath(), fileName[0], true);
                    this.StatEntry(path, false, 0, attrs, error);
                    AdjustAttributes(attrs);
                } else {
                    error[0] = 1;
                }
            }
        }

        /// <summary>
        /// The before event may veto or pre-fill handleName. With a local root, h() is recorded
        /// before Process opens the file, and a successful open gets an alias (a new counter value
        /// if none was given). After the after event a non-empty name is registered as it stands;
        /// otherwise a counter alias is assigned. Any failure code closes the handle in finally.
        /// </summary>
        public void OpenFile(string path, int access, int flags, ArchiveEntry attrs, string[] handleName, int[] error) {
            FileHandle handle = null;
            bool existed = true;
            try {
                path = this.ResolvePath(path);
                this.NotifyOpenFile(GetConnectionId(), this.IsChannelEnabled(), path, access, flags, attrs, handleName, true, error);
                if (error[0] != 0) return;

                handle = new FileHandle(path, false);
                if (GetHostKeyAlgorithmNames()) {
                    string localPath = ResolveLocalPath(path);
                    handle.SetBaseDirectory(localPath);
                    existed = new ErrorNotifier(localPath).h();
                    error[0] = handle.Process(access, flags, attrs, this.protocolVersion);
                    if (error[0] == 0) {
                        if (StringUtil.yi(handleName[0])) handleName[0] = this.NextHandleId();
                        handle.SetAlias(handleName[0]);
                    }
                } else {
                    handle.MarkFinished();
                }

                this.NotifyOpenFile(GetConnectionId(), this.IsChannelEnabled(), path, access, flags, attrs, handleName, false, error);
                if (error[0] == 0) {
                    if (!StringUtil.yi(handleName[0])) {
                        this.RegisterNamedHandle(handle, handleName[0]);
                    } else {
                        this.RegisterHandle(handle);
                        handleName[0] = handle.GetAlias();
                    }
                }
            } catch (SshException e) {
                error[0] = 4;
                SetStatusText(e.b());
                OnStatus(e.y(), e.b());
            } catch (Exception e) {
                string message = "Could not open file: " + SshException.P(e);
                SetStatusText(message);
                error[0] = 4;
                OnStatus(-1, message);
            } finally {
                // When h() was false before the open and is true now, D() is applied to the local
                // path. Exceptions are swallowed so the original code is what gets reported.
                if (error[0] != 0 && handle != null) {
                    try {
                        handle.Close();
                        ErrorNotifier file = new ErrorNotifier(handle.GetBaseDirectory());
                        if (!existed && file.h()) {
                            file.D();
                        }
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Attributes stored by SetEntryAttributes on the open stream are applied only after Close,
        /// using the handle's SFTP path. The handle is removed even if that step set an error, and
        /// the close event sees the code.
        /// </summary>
        public void CloseHandle(string handleName, int[] error) {
            lock (syncObject) {
                FileHandle handle = FindHandle(handleName);
                if (handle == null) {
                    error[0] = 9;
                    return;
                }

                handle.Close();
                ArchiveEntry attrs = handle.GetHeader();
                if (attrs != null) {
                    this.ApplyLocalAttributes(attrs, error, handle.GetFullPath());
                }

                this.RemoveHandle(handle);
                this.NotifyCloseHandle(GetConnectionId(), this.IsChannelEnabled(), handle.GetFullPath(), handle.GetAlias(), error);
            }
        }

        /// <summary>
        /// payload starts empty, so a changed reference after the read event means the handler
        /// called SetPayload; its bytes then replace the file data and must fit in buffer for
        /// Array.Copy. A finished handle skips local reading and gives 0 bytes unless the handler
        /// supplies some. Read returning 0 gives 1; an IOException gives 4.
        /// </summary>
        public int ReadFileChunk(string handleName, long offset, int length, byte[] buffer, int[] error) {
            lock (syncObject) {
                payload = SessionBase.emptyBytes;
                FileHandle handle = FindHandle(handleName);
                if ((handle == null) || (handle.IsListing())) {
                    error[0] = 9;
                    return 0;
                }

                int readLength = 0;
                if (!handle.IsFinished()) {
                    if (!handle.IsReadable()) {
                        error[0] = 9;
                        return 0;
                    }

                    try {
                        readLength = handle.Read(buffer, offset);
                        if (readLength == 0) {
                            error[0] = 1;
                        } else {
                            payload = (readLength == buffer.Length) ? buffer : StringUtil.S(buffer, 0, readLength);
                        }
                    } catch (IOException e) {
                        string message = "Can't read from file \"" + handle.GetFullPath() + "\": " + SshException.P(e);
                        OnStatus(305, message);
                        error[0] = 4;
                        SetStatusText(message);
                    }
                }

                byte[] previous = payload;
                this.NotifyReadFile(GetConnectionId(), this.IsChannelEnabled(), handleName, offset, length, error);
                if (previous != payload) {
                    readLength = payload.Length;
                    Array.Copy(payload, 0, buffer, 0, readLength);
                }
                return readLength;
            }
        }

        /// <summary>
        /// Exposes data through payload for the events. An unfinished handle needs write access
        /// (else 9) and passes a before event that may veto; then the data is written at offset,
        /// with an IOException giving 4. The after event also runs for finished handles, so a
        /// handler can receive the data itself. Everything runs synchronously under syncObject.
        /// </summary>
        public async Task WriteFileChunkAsync(string handleName, byte[] data, long offset, int[] error) {
            lock (syncObject) {
                payload = data;
                FileHandle handle = this.FindHandle(handleName);
                if ((handle == null) || (handle.IsListing())) {
                    error[0] = 9;
                    return;
                }

                if (!handle.IsFinished()) {
                    if (!handle.IsWritable()) {
                        error[0] = 9;
                        return;
                    }

                    this.NotifyWriteFile(GetConnectionId(), this.IsChannelEnabled(), handleName, offset, true, error);
                    if (error[0] != 0) return;

                    try {
                        handle.Write(data, offset);
                    } catch (IOException e) {
                        string message = "Can't write to file \"" + handle.GetFullPath() + "\": " + SshException.P(e);
                        OnStatus(304, message);
                        error[0] = 4;
                        SetStatusText(message);
                    }
                }

                this.NotifyWriteFile(GetConnectionId(), this.IsChannelEnabled(), handleName, offset, false, error);
            }
        }

        /// <summary>
        /// Both paths are resolved and clamped before the before event. With a local root, a false
        /// result from D(new ErrorNotifier(newLocalPath)) gives 4 with status text, and an
        /// SshException gives 2.
        /// </summary>
        public void RenameFile(string oldPath, string newPath, int flags, int[] error) {
            oldPath = this.ResolvePath(oldPath);
            newPath = this.ResolvePath(newPath);
            this.NotifyRename(GetConnectionId(), this.IsChannelEnabled(), oldPath, newPath, flags, true, error);
            if (error[0] != 0) return;

            if (GetHostKeyAlgorithmNames()) {
                try {
                    string oldLocalPath = ResolveLocalPath(oldPath);
                    string newLocalPath = ResolveLocalPath(newPath);

                    ErrorNotifier file = new ErrorNotifier(oldLocalPath);
                    if (!file.D(new ErrorNotifier(newLocalPath))) {
                        error[0] = 4;
                        SetStatusText("Cannot rename file \"" + oldPath + "\" to \"" + newPath + "\".");
                    }
                } catch (SshException e) {
                    error[0] = 2;
                    this.ReportError(e);
                }
            }
            this.NotifyRename(GetConnectionId(), this.IsChannelEnabled(), oldPath, newPath, flags, false, error);
        }

        /// <summary>
        /// A false D() gives 4, unless closeOnDelete is set, a handle on that local path closes and
        /// a second D() returns true, in which case the code is 0. An SshException gives 4. The
        /// after event sees the final code.
        /// </summary>
        public void RemoveFile(string path, int[] error) {
            path = this.ResolvePath(path);

            this.NotifyRemoveFile(GetConnectionId(), this.IsChannelEnabled(), path, true, error);
            if (error[0] != 0) return;

            if (GetHostKeyAlgorithmNames()) {
                try {
                    string localPath = ResolveLocalPath(path);
                    ErrorNotifier file = new ErrorNotifier(localPath);
                    if (!file.D()) {
                        if (closeOnDelete && TryCloseHandleByName(localPath) && file.D()) {
                            error[0] = 0;
                        } else {
                            error[0] = 4;
                        }
                    }
                } catch (SshException e) {
                    error[0] = 4;
                    SetStatusText(e.b());
                    this.ReportError(e);
                }
            }

            this.NotifyRemoveFile(GetConnectionId(), this.IsChannelEnabled(), path, false, error);
        }

        /// <summary>
        /// Each Notify method passes the connection id, user and arguments on to the matching
        /// handler event. With no handler it does nothing, so codes and outputs keep what the local
        /// step set.
        /// </summary>
        protected internal void NotifyPathExpanded(string connectionId, string user, string path, int control, string[] resolved, int[] error) {
            if (handler != null) {
                handler.NotifyResolvePath(connectionId, user, path, control, resolved, error);
            }
        }

        protected internal void NotifyEntryStat(string connectionId, string user, string path, int flags, ArchiveEntry attrs, int[] error) {
            if (handler != null) {
                handler.NotifyGetAttributes(connectionId, user, path, flags, attrs, error);
            }
        }

        protected internal void NotifyAttributesSet(string connectionId, string user, string path, ArchiveEntry attrs, bool before, int[] error) {
            if (handler != null) {
                handler.NotifySetAttributes(connectionId, user, path, attrs, before, error);
            }
        }

        protected internal void NotifyCreateDirectory(string connectionId, string user, string path, ArchiveEntry attrs, bool before, int[] error) {
            if (handler != null) {
                handler.NotifyDirCreate(connectionId, user, path, attrs, before, error);
            }
        }

        /// <summary>
        /// CheckDirectory uses this for RMDIR; it forwards to handler.NotifyDirRemove.
        /// </summary>
        protected internal void NotifyOpenDirectory(string connectionId, string user, string path, bool before, int[] error) {
            if (handler != null) {
                handler.NotifyDirRemove(connectionId, user, path, before, error);
            }
        }

        protected internal void NotifyListDirectory(string connectionId, string user, string path, bool before, int[] error) {
            if (handler != null) {
                handler.NotifyDirList(connectionId, user, path, before, error);
            }
        }

        protected internal void NotifyOpenFile(string connectionId, string user, string path, int access, int flags, ArchiveEntry attrs, string[] handleName, bool before, int[] error) {
            if (handler != null) {
                handler.NotifyFileOpen(connectionId, user, path, access, flags, attrs, handleName, before, error);
            }
        }

        protected internal void NotifyCloseHandle(string connectionId, string user, string path, string handleName, int[] error) {
            if (handler != null) {
                handler.NotifyFileClose(connectionId, user, path, handleName, error);
            }
        }

        protected internal void NotifyReadFile(string connectionId, string user, string handleName, long offset, int length, int[] error) {
            if (handler != null) {
                handler.NotifyFileRead(connectionId, user, handleName, offset, length, error);
            }
        }

        protected internal void NotifyWriteFile(string connectionId, string user, string handleName, long offset, bool before, int[] error) {
            if (handler != null) {
                handler.NotifyFileWrite(connectionId, user, handleName, offset, before, error);
            }
        }

        protected internal void NotifyRename(string connectionId, string user, string oldPath, string newPath, int flags, bool before, int[] error) {
            if (handler != null) {
                handler.NotifyFileRename(connectionId, user, oldPath, newPath, flags, before, error);
            }
        }

        protected internal void NotifyRemoveFile(string connectionId, string user, string path, bool before, int[] error) {
            if (handler != null) {
                handler.NotifyFileRemove(connectionId, user, path, before, error);
            }
        }
    }
}
