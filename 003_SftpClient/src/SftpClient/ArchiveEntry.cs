/*
 * Reads and writes one file-attribute record in a PacketBuffer, and tracks one open file or
 * directory listing. The ArchiveEntry constructor decodes a record whose layout depends on the
 * protocol version and on which flag bits are set, and Write encodes it back using only the flags
 * allowed for that version. FileHandle keeps access and state bits in Options. Process opens the
 * handle as a file or a listing, and must run first because it stores the version that
 * FindNextMatch later uses. Read, Write and Close then work on Stream, while FindNextMatch walks
 * Entries using Cursor.
 */
using System;
using System.IO;

namespace SftpClient
{
    internal sealed class ArchiveEntry
    {
        /// <summary>
        /// Bit mask saying which optional fields follow in the record; the constructor and Write
        /// test each bit, and each bit guards exactly one field group.
        /// </summary>
        internal int Flags = 0;
        /// <summary>
        /// Shifting UInt32.MaxValue left by 31 leaves only the top bit, 0x80000000, which marks a
        /// trailing list of extended attribute pairs.
        /// </summary>
        public static System.UInt32 HighBitFlag = UInt32.MaxValue << 31;
        /// <summary>
        /// Type code read from the record for version 4 and above; code 2 marks a directory and
        /// code 3 a symlink, and it defaults to 1.
        /// </summary>
        internal int Kind = 1;
        internal bool IsDirectory = false;
        internal bool IsSymlink = false;
        /// <summary>
        /// Timestamps are multiplied by this factor when read and divided by it when written, so a
        /// wire value of 5 is stored as 5000 and written back as 5.
        /// </summary>
        public static long TimeScale = 1000L;
        internal long Size = 0;
        internal long Attribute = 0;
        internal string OwnerId = "";
        internal string GroupId = "";
        internal int Mode = 0;
        internal long ModifiedTime = 0;
        internal int ModifiedSubsecond = 0;
        internal long CreatedTime = 0;
        internal int CreatedSubsecond = 0;
        internal long AccessTime = 0;
        internal int AccessSubsecond = 0;
        internal string Comment = "";
        internal int DiskNumber = 0;
        internal int InternalAttributes = 0;
        internal int Method = 0;
        internal string Label = "";
        internal int Checksum = 0;
        internal string Tag = "";

        internal ArchiveEntry()
        {
        }

        /// <summary>
        /// Fields must be read in exactly this order, because each read consumes bytes and a
        /// skipped or reordered read would misalign every later field. Groups whose flag bit is
        /// clear, or whose version threshold is not met, are absent from the buffer and keep their
        /// defaults.
        /// </summary>
        internal ArchiveEntry(PacketBuffer buffer, int version)
        {
            Flags = buffer.ReadInt32();
            if (version >= 4)
            {
                Kind = buffer.ReadByte();
                // From version 4 the directory and symlink flags come from Kind; below version 4
                // they are derived from the mode bits further down.
                IsDirectory = (Kind == 2);
                IsSymlink = (Kind == 3);
            }
            if ((Flags & 0x1) == 0x1)
                Size = buffer.ReadInt64(); // Size
            if ((version >= 6) && ((Flags & 0x400) == 0x400)) // Size2
                Attribute = buffer.ReadInt64();
            if (version < 4)
            {
                if ((Flags & 0x2) == 0x2)
                { // UserName/GroupName
                    // Before version 4 the owner and group are numeric, so they are kept as
                    // decimal strings; Write parses them back.
                    OwnerId = buffer.ReadInt32().ToString();
                    GroupId = buffer.ReadInt32().ToString();
                }
            }
            else
            {
                if ((Flags & 0x80) == 0x80)
                {
                    OwnerId = buffer.ReadDecoded();
                    GroupId = buffer.ReadDecoded();
                }
            }
            if ((Flags & 0x4) == 0x4)
            {
                this.Mode = buffer.ReadInt32(); // Permissions
                if (version < 4)
                {
                    // Uses the standard POSIX file-type field of the mode: 0x4000 is a directory
                    // and 0xA000 a symlink, so a mode of 0x41ED sets IsDirectory.
                    IsDirectory = ((this.Mode & 0xF000) == 0x4000);
                    IsSymlink = ((this.Mode & 0xF000) == 0xA000);
                }
            }
            if (version < 4)
            {
                if ((Flags & 0x8) == 0x8)
                {
                    // Int32 times the long TimeScale is computed as a long, so scaling cannot
                    // overflow the 32-bit wire value.
                    ModifiedTime = buffer.ReadInt32() * TimeScale; // ATime
                    AccessTime = buffer.ReadInt32() * TimeScale; // MTime
                }
            }
            else
            {
                if ((Flags & 0x8) == 0x8)
                {
                    ModifiedTime = buffer.ReadInt64() * TimeScale; // ATime
                    // The 0x100 bit adds a sub-second Int32 after each timestamp present, so it is
                    // checked again inside every timestamp group.
                    if ((Flags & 0x100) == 0x100)
                        ModifiedSubsecond = buffer.ReadInt32(); // ATimeNs
                }
                if ((Flags & 0x10) == 0x10)
                {
                    this.CreatedTime = buffer.ReadInt64() * TimeScale; // CTime
                    if ((Flags & 0x100) == 0x100)
                        CreatedSubsecond = buffer.ReadInt32(); // CTimeNs
                }
                if ((Flags & 0x20) == (long)0x20)
                {
                    // The sub-second value for this timestamp is read only to advance the buffer;
                    // it is not stored.
                    AccessTime = buffer.ReadInt64() * TimeScale; // MTime
                    if ((Flags & 0x100) == (long)0x100)
                        buffer.ReadInt32(); // MTimeNs
                }
                // This timestamp and its sub-second part are consumed and discarded so the fields
                // after them stay aligned.
                if ((Flags & 0x8000) == (long)0x8000)
                {
                    buffer.ReadInt64(); // BTime
                    if ((Flags & 0x100) == (long)0x100)
                        buffer.ReadInt32(); // BTimeNs
                }
            }
            if ((version >= 4) && ((Flags & 0x40) == 0x40))
                Comment = buffer.ReadDecoded(); // Linktarget
            if ((version >= 5) && ((Flags & 0x200) == 0x200))
            {
                DiskNumber = buffer.ReadInt32(); // TextFormat
                if (version >= 6)
                    InternalAttributes = buffer.ReadInt32(); // TextSeconds
            }
            if (version >= 6)
            {
                if ((Flags & 0x800) == 0x800)
                    Method = buffer.ReadByte(); // RDev
                if ((Flags & 0x1000) == 0x1000)
                    Label = buffer.ReadDecoded(); // DataType
                if ((Flags & 0x2000) == 0x2000)
                    Checksum = buffer.ReadInt32(); // ByteOrder
                if ((Flags & 0x4000) == 0x4000)
                    Tag = buffer.ReadDecoded(); // Buffer
            }
            // Flags is widened to long and masked with 0x80000000, so the test holds only when bit
            // 31 of Flags is set. Each counted pair of strings is read and thrown away.
            if ((Flags & (long)HighBitFlag) == (long)HighBitFlag)
            {
                var count = buffer.ReadInt32();
                for (var index = 0; index < count; index++)
                { // Attributes
                    buffer.ReadDecoded();
                    buffer.ReadDecoded();
                }
            }
        }

        /// <summary>
        /// Encodes the record in the same field order the constructor reads. It first masks Flags
        /// to the bits the target version supports, so fields the version cannot carry are neither
        /// flagged nor written.
        /// </summary>
        public void Write(PacketBuffer buffer, int version)
        {
            int validFlags = 0;
            // For example Flags 0x40D at version 6 becomes 0x00D: the 0x400 bit is not in 0x7BFD
            // and is dropped, so Attribute is never written. Bits 0x2 and 0x8000 and the top bit
            // are also outside every mask from version 4 up, and below version 4 only 0x1 to 0x8
            // survive.
            if (version >= 6)
                validFlags = Flags & 0x7BFD; // Valid flags
            else if (version >= 5)
                validFlags = Flags & 0x3fd;
            else if (version >= 4)
                validFlags = Flags & 0x1fd;
            else
                validFlags = Flags & 0x0f;
            // The masked value, not Flags, is written and tested below, so the header and the
            // fields that follow it always agree.
            buffer.WriteInt32(validFlags);
            if (version >= 4)
            {
                buffer.WriteByte(Kind);
            }
            if ((validFlags & 0x1) == 0x1)
                buffer.WriteInt64(Size); // Size
            if (version < 4)
            {
                if ((validFlags & 0x2) == 0x2)
                { // UserName/GroupName
                    // Empty IDs are replaced in the fields themselves, so this call changes
                    // OwnerId and GroupId on the object.
                    if (OwnerId.Length == 0)
                        OwnerId = "0";
                    if (GroupId.Length == 0)
                        GroupId = "0";
                    // A non-numeric ID such as "staff" fails to parse and is written as 0 instead
                    // of aborting the record.
                    try { buffer.WriteInt32(Int32.Parse(OwnerId)); } catch (System.Exception) { buffer.WriteInt32(0); }
                    try { buffer.WriteInt32(Int32.Parse(GroupId)); } catch (System.Exception) { buffer.WriteInt32(0); }
                }
            }
            else
            {
                if ((validFlags & 0x80) == 0X80)
                {
                    buffer.WriteString(OwnerId);
                    buffer.WriteString(GroupId);
                }
            }
            if ((validFlags & 0x4) == (long)0x4)
                buffer.WriteInt32(this.Mode); // Permissions
            if (version < 4)
            {
                if ((validFlags & 0x8) == 0x8)
                { // ATime/MTime
                    // Dividing by TimeScale undoes the scaling applied on read; any remainder
                    // below 1000 is truncated.
                    buffer.WriteInt32((int)(ModifiedTime / TimeScale));
                    buffer.WriteInt32((int)(AccessTime / TimeScale));
                }
            }
            else
            {
                if ((validFlags & 0x8) == 0x8)
                {
                    buffer.WriteInt64(ModifiedTime / TimeScale); // ATime
                    if ((validFlags & 0x100) == 0x100)
                        buffer.WriteInt32(ModifiedSubsecond); // ATimeNs
                }
                if ((validFlags & 0x10) == 0x10)
                {
                    buffer.WriteInt64(this.CreatedTime / TimeScale); // CTime
                    if ((validFlags & 0x100) == 0x100)
                        buffer.WriteInt32(CreatedSubsecond); // CTimeNs
                }
                if ((validFlags & 0x20) == 0x20)
                {
                    // AccessSubsecond is written here, while the constructor reads this sub-second
                    // slot without keeping it, so a decoded entry carries its default of 0 back
                    // out.
                    buffer.WriteInt64(AccessTime / TimeScale); // MTime
                    if ((validFlags & 0x100) == 0x100)
                        buffer.WriteInt32(AccessSubsecond); // MTimeNs
                }
            }
            if ((version >= 4) && ((validFlags & 0x40) == 0x40))
                buffer.WriteString(Comment); // LinkTarget
            if ((version >= 5) && ((validFlags & 0x200) == 0x200))
            {
                buffer.WriteInt32(DiskNumber); // TextFormat
                if (version >= 6)
                    buffer.WriteInt32(InternalAttributes); // TextSeconds
            }
            if (version >= 6)
            {
                if ((validFlags & 0x800) == 0x800)
                    buffer.WriteByte(Method); // RDev
                if ((validFlags & 0x1000) == 0x1000)
                    buffer.WriteString(Label); // DataType
                if ((validFlags & 0x2000) == 0x2000)
                    buffer.WriteInt32(Checksum); // ByteOrder
                if ((validFlags & 0x4000) == 0x4000)
                    buffer.WriteString(Tag); // Buffer
            }
        }

        /// <summary>
        /// Builds an ls-style string by starting from full permissions and blanking each position
        /// whose mode bit is clear.
        /// </summary>
        public string ToPermissionString()
        { // Stringify mode
            byte[] chars = StringUtil.yp("-rwxrwxrwx");
            if ((IsDirectory) || (GetKind() == 2))
                chars[0] = (byte)'d';
            // Tested after the directory case, so an entry flagged as both shows 'l'.
            if ((IsSymlink) || (GetKind() == 3))
                chars[0] = (byte)'l';
            // The bit walks 256, 128, … 1 (octal 400 down to 1) over positions 1 to 9; a Mode of
            // 493 (octal 755) gives "rwxr-xr-x", or "drwxr-xr-x" for a directory.
            int bit = 256;
            int position = 1;
            while (bit > 0)
            {
                if ((bit & this.Mode) != bit)
                    chars[position] = (byte)'-';
                bit /= 2;
                position++;
            }
            return StringUtil.pM(chars);
        }

        public int GetFlags()
        {
            return Flags;
        }

        public void SetFlags(int value)
        {
            Flags = value;
        }

        public long GetModifiedTime()
        {
            return ModifiedTime;
        }

        public void SetModifiedTime(long value)
        {
            ModifiedTime = value;
        }

        public int GetModifiedExtra()
        {
            return ModifiedSubsecond;
        }

        public void SetModifiedExtra(int value)
        {
            ModifiedSubsecond = value;
        }

        public string GetComment()
        {
            return Comment;
        }
        public void SetComment(string value)
        {
            Comment = value;
        }

        public long GetAttribute()
        {
            return Attribute;
        }

        public void SetAttribute(long value)
        {
            Attribute = value;
        }

        public int GetDiskNumber()
        {
            return DiskNumber;
        }

        public void SetDiskNumber(int value)
        {
            DiskNumber = value;
        }

        public int GetInternalAttributes()
        {
            return InternalAttributes;
        }

        public void SetInternalAttributes(int value)
        {
            InternalAttributes = value;
        }

        public long GetCreatedTime()
        {
            return this.CreatedTime;
        }

        public void SetCreatedTime(long value)
        {
            this.CreatedTime = value;
        }

        public int GetCreatedSubsecond()
        {
            return CreatedSubsecond;
        }

        public void SetCreatedSubsecond(int value)
        {
            CreatedSubsecond = value;
        }

        public long GetSize()
        {
            return Size;
        }

        public void SetSize(long value)
        {
            Size = value;
        }

        public int GetKind()
        {
            return Kind;
        }

        public void SetKind(int value)
        {
            Kind = value;
        }

        public string GetGroupId()
        {
            return GroupId;
        }

        public void SetGroupId(string value)
        {
            GroupId = value;
        }

        public bool GetIsDirectory()
        {
            return IsDirectory;
        }

        public bool GetIsSymlink()
        {
            return IsSymlink;
        }

        public int GetChecksum()
        {
            return Checksum;
        }

        public void SetChecksum(int value)
        {
            Checksum = value;
        }

        public string GetTag()
        {
            return Tag;
        }

        public void SetTag(string value)
        {
            Tag = value;
        }

        public String GetLabel()
        {
            return Label;
        }

        public void SetLabel(String value)
        {
            Label = value;
        }

        public long GetAccessTime()
        {
            return AccessTime;
        }

        public void SetAccessTime(long value)
        {
            AccessTime = value;
        }

        public int GetAccessSubsecond()
        {
            return AccessSubsecond;
        }

        public void SetAccessSubsecond(int value)
        {
            AccessSubsecond = value;
        }

        public string GetOwnerId()
        {
            return OwnerId;
        }

        public void SetOwnerId(string value)
        {
            OwnerId = value;
        }

        public int GetMode()
        {
            return this.Mode;
        }

        public void SetMode(int value)
        {
            this.Mode = value;
        }

        /// <summary>
        /// Mode 493 returns "755", with no leading zero.
        /// </summary>
        public string GetModeOctal()
        {
            return Convert.ToString(this.Mode, 8);
        }

        /// <summary>
        /// When StringUtil.yi returns true for the value, Mode is cleared to 0. Otherwise the value
        /// is parsed as base 8, so "644" gives 420, and a string with digits 8 or 9 makes Convert
        /// throw FormatException.
        /// </summary>
        public void SetModeOctal(string value)
        {
            if (StringUtil.yi(value))
                this.Mode = 0;
            else
                this.Mode = Convert.ToInt32(value, 8);
        }

        public int GetMethod()
        {
            return Method;
        }

        public void SetMethod(int value)
        {
            Method = value;
        }

        /// <summary>
        /// MemberwiseClone copies every field shallowly; all fields are value types or immutable
        /// strings, so the copy shares no changeable state with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    internal sealed class FileHandle
    {
        public string Alias;
        public string FullPath;
        public string BaseDirectory;
        /// <summary>
        /// Bit set: 0x1 readable, 0x2 writable, 0x4 listing, 0x80 finished. Access bits are added
        /// by OpenFile, and the listing bit comes from the constructor.
        /// </summary>
        public int Options;
        public FileChannel Stream;
        /// <summary>
        /// Set by Process and passed to FileProtocol.FillStat in FindNextMatch, so calling
        /// FindNextMatch before Process uses 0.
        /// </summary>
        private int version;
        private ArchiveEntry header;
        private bool appendMode = false;
        /// <summary>
        /// Names produced by OpenDirectory; Cursor indexes the next one FindNextMatch will return.
        /// </summary>
        public string[] Entries;
        public int Cursor;

        public FileHandle(string fullPath, bool isDirectory)
        {
            if (isDirectory)
                this.Options = 4;
            this.FullPath = fullPath;
        }

        public string GetAlias()
        {
            return Alias;
        }

        public void SetAlias(string value)
        {
            Alias = value;
        }

        public string GetFullPath()
        {
            return this.FullPath;
        }

        public string GetBaseDirectory()
        {
            return BaseDirectory;
        }

        public void SetBaseDirectory(string value)
        {
            BaseDirectory = value;
        }

        public void SetEntries(string[] value)
        {
            Entries = value;
        }
        public void SetHeader(ArchiveEntry value)
        {
            header = value;
        }

        public ArchiveEntry GetHeader()
        {
            return header;
        }

        public bool IsFinished()
        {
            return (this.Options & 0x80) != 0;
        }

        public void MarkFinished()
        {
            this.Options |= 0x80;
        }

        public bool IsListing()
        {
            return (this.Options & 0x4) != 0;
        }

        public bool IsReadable()
        { // IsReadable
            return (this.Options & 0x1) != 0;
        }

        public bool IsWritable()
        { // IsWritable
            return (this.Options & 0x2) != 0;
        }

        public bool IsStreamClosed()
        {
            return Stream == null;
        }

        /// <summary>
        /// Stores the protocol version, then chooses how to open the handle: a listing goes to
        /// OpenDirectory, and a file goes to OpenFile at version 4 and below or to OpenExtended
        /// above it. A finished handle returns 0 without opening anything.
        /// </summary>
        public int Process(int access, int flags, ArchiveEntry entry, int protocolVersion)
        {
            version = protocolVersion;
            if (IsFinished())
                return 0;
            // Built from BaseDirectory, so BaseDirectory must be set before Process.
            ErrorNotifier file = new ErrorNotifier(GetBaseDirectory());
            if (this.IsListing())
            { // Directory
                return OpenDirectory(file, flags);
            }
            if (protocolVersion <= 4)
            {
                return OpenFile(file, flags, entry);
            }
            return OpenExtended(file, access, flags, entry);
        }

        /// <summary>
        /// Returns 0 both when no stream is open and when offset is at or beyond Stream.J();
        /// otherwise it calls Stream.b with the offset, then returns what Stream.y returns for the
        /// buffer.
        /// </summary>
        public int Read(byte[] data, long offset)
        {
            if (Stream == null)
                return 0;
            if (offset >= Stream.J())
                return 0; // Read beyond EOF;
            Stream.b(offset);
            return Stream.y(data);
        }

        public void Write(byte[] data, long offset)
        {
            if (Stream == null)
                return;
            // Stream.D runs with the requested offset before the append override below, so a far
            // offset still reaches D even in append mode.
            if (offset > Stream.J())
                Stream.D(offset);
            // In append mode the caller's offset is replaced by Stream.J(), whatever was passed
            // in.
            if (appendMode) // WriteAppend
                offset = Stream.J();
            Stream.b(offset);
            Stream.k(data);
        }

        /// <summary>
        /// name is a one-element array used to hand back the matched name. Returns false for a
        /// non-listing handle, a null Entries, or once every entry is consumed.
        /// </summary>
        public bool FindNextMatch(string[] name, ArchiveEntry entry, bool followLinks)
        {
            if (this.IsListing())
            {
                if (Entries != null)
                {
                    while (Cursor < Entries.Length)
                    {
                        // Cursor advances before the checks, so an entry rejected by FillStat is
                        // skipped for good rather than retried.
                        name[0] = Entries[Cursor++];
                        // A finished handle returns true with the name set but without filling
                        // entry.
                        if (IsFinished())
                            return true;
                        ErrorNotifier file = new ErrorNotifier(BaseDirectory, name[0]);
                        if (FileProtocol.FillStat(file, entry, version, followLinks))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// IOException from closing is swallowed, and Stream is cleared either way, so a second
        /// Close does nothing and IsStreamClosed reports true.
        /// </summary>
        public void Close()
        { // Close
            if (Stream != null)
            {
                try
                {
                    Stream.S();
                }
                catch (System.IO.IOException)
                {
                }
                Stream = null;
            }
        }

        /// <summary>
        /// Adds Options bits for the requested access and builds the mode string "r" or "rw". It
        /// then applies the existence checks in the order written, which decides the result when
        /// several bits are combined. It returns 0 on success, or 2 or 11 from the checks.
        /// </summary>
        private int OpenFile(ErrorNotifier file, int flags, ArchiveEntry entry)
        {
            string mode = "r";
            if ((flags & 0x0001) != 0)
            { // Read
                this.Options |= 0x0001;
            }
            if ((flags & 0x0002) != 0)
            { // Write
                mode += "w";
                this.Options |= 0x0002;
            }
            // With bit 0x8 clear, the call fails with 2 whenever file.h() is false.
            if ((flags & 0x0008) == 0)
            { // CreateNew
                if (!file.h())
                    return 2;
            }
            // file.D() runs only when bit 0x20 is clear, so combining 0x10 with 0x20 skips it and
            // falls through to the 0x20 test.
            if ((flags & 0x0010) != 0)
            { // Overwrite
                if (file.h() && (flags & 0x0020) == 0)
                    file.D();
            }
            // With bit 0x20 set, a true file.h() returns 11 before any stream is created.
            if ((flags & 0x0020) != 0)
            { // Exclusive
                if (file.h())
                    return 11;
            }
            if ((flags & 0x0004) != 0)
            { // Append
                appendMode = true;
            }
            // If the FileChannel constructor throws PathTooLongException, the code asks file.V for
            // a FileStream and wraps that instead; when V returns null, the original exception
            // propagates.
            try
            {
                Stream = new FileChannel(file, mode);
            }
            catch (System.IO.PathTooLongException ex)
            {
                System.IO.FileStream fileStream = file.V(mode);
                if (fileStream != null)
                    Stream = new FileChannel(fileStream);
                else
                    throw ex;
            }
            return 0;
        }

        private int OpenExtended(ErrorNotifier file, int access, int flags, ArchiveEntry entry)
        {
            throw new SshException(-1, "Not supported yet");
        }

        /// <summary>
        /// Requires directory.Fj() to be true (else 19) and a non-null result from FL (else 3). It
        /// resets Cursor so FindNextMatch starts from the first name.
        /// </summary>
        private int OpenDirectory(ErrorNotifier directory, int flags)
        { // List
            if (!(directory.Fj()))
                return 19;
            Cursor = 0;
            Entries = directory.FL();
            if (Entries == null)
                return 3;
            // Each raw name is replaced in place by what GetEntryName returns for it.
            for (int i = 0; i < Entries.Length; i++)
                Entries[i] = GetEntryName(Entries[i]);
            // With bit 0x01 set, names for which FileProtocol.IsValidEntry returns true are
            // dropped, and the survivors keep their order. Paths are built by joining
            // BaseDirectory and the name with a backslash.
            if ((flags & 0x01) == 0x1)
            {
                ItemList validEntries = new ItemList();
                for (int i = 0; i < Entries.Length; i++)
                {
                    ErrorNotifier entryFile = new ErrorNotifier(GetBaseDirectory() + "\\" + Entries[i]);
                    if (FileProtocol.IsValidEntry(entryFile))
                        continue;
                    validEntries.Add(Entries[i]);
                }
                // The filtered list is copied into a new array, so Entries.Length matches the kept
                // count and FindNextMatch stops after the last kept name.
                Entries = new string[validEntries.Count];
                for (int i = 0; i < Entries.Length; i++)
                    Entries[i] = (string)validEntries[i];
            }
            return 0;
        }

        /// <summary>
        /// Wraps the path in an ErrorNotifier and returns its a() result.
        /// </summary>
        private string GetEntryName(string path)
        {
            ErrorNotifier file = new ErrorNotifier(path);
            return file.a();
        }
    }
}
