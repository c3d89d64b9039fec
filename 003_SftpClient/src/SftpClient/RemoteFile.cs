/*
 * Represents one open file or directory, serving reads and writes through Stream and listings
 * through Entries, with EntryIndex as the cursor. Flags bits mark read (1), write (2), directory
 * (4) and closed (128). SetDirectory must run before Open, because both open paths use Directory,
 * not FullPath. Open stores the version that FindNextMatch passes to FileHelpers.ApplyAttributes,
 * and its status codes match FileHelpers.GetErrorMessage.
 */
using System;
using System.IO;
namespace SftpClient
{
    internal sealed class RemoteFile
    {
        public string DisplayName;
        public string FullPath;
        public string Directory;
        public int Flags;
        public ByteStream2 Stream;
        public string[] Entries;
        public int EntryIndex;
        private int protocolVersion;
        private SftpAttributes info;
        private bool appendMode = false;
        public RemoteFile(string path, bool isDirectory)
        {
            if (isDirectory) {
                Flags = 4;
            }
            FullPath = path;
        }

        public string GetDisplayName()
        {
            return this.DisplayName;
        }

        public void SetDisplayName(string name)
        {
            this.DisplayName = name;
        }

        public string GetFullPath()
        {
            return FullPath;
        }

        public string GetDirectory()
        {
            return this.Directory;
        }

        public void SetDirectory(string directory)
        {
            this.Directory = directory;
        }

        public void SetEntries(string[] entries)
        {
            Entries = entries;
        }

        public void SetInfo(SftpAttributes attributes)
        {
            info = attributes;
        }

        public SftpAttributes GetInfo()
        {
            return info;
        }

        public bool IsClosed()
        {
            return (Flags & 128) != 0;
        }

        public void MarkClosed()
        {
            Flags |= 128;
        }

        public bool IsDirectory()
        {
            return (Flags & 4) != 0;
        }

        public bool CanRead()
        {
            return (Flags & 1) != 0;
        }

        public bool CanWrite()
        {
            return (Flags & 2) != 0;
        }

        public bool HasNoStream()
        {
            return Stream == null;
        }

        /// <summary>
        /// An object already closed returns 0 without opening anything. Versions above 4 go to
        /// OpenExtended, which always throws.
        /// </summary>
        public int Open(int desiredAccess, int openFlags, SftpAttributes attributes, int version)
        {
            protocolVersion = version;
            if (IsClosed()) return 0;
            LocalFileInfo file = new LocalFileInfo(this.GetDirectory());
            if (IsDirectory()) { return OpenDirectory(file, openFlags); }
            if (version > 4) { return OpenExtended(file, desiredAccess, openFlags, attributes); }
            return OpenFile(file, openFlags, attributes);
        }

        /// <summary>
        /// Returns 0 without reading when there is no stream or when offset is at or past
        /// Stream.P().
        /// </summary>
        public int ReadAt(byte[] buffer, long offset)
        {
            if (Stream == null) return 0;
            if (offset >= Stream.P()) return 0;
            Stream.W(offset);
            return Stream.y(buffer);
        }

        /// <summary>
        /// An offset past P() is first passed to e(). In append mode the caller's offset is
        /// replaced by P().
        /// </summary>
        public void WriteAt(byte[] buffer, long offset)
        {
            if (Stream == null) return;
            if (offset > Stream.P()) { Stream.e(offset); }
            if (appendMode) { offset = Stream.P(); }
            Stream.W(offset);
            Stream.b(buffer);
        }

        /// <summary>
        /// name[0] receives the next entry, and EntryIndex advances before any check. A closed
        /// object returns true with the name but leaves attributes unfilled. Entries for which
        /// ApplyAttributes returns false are skipped, and false means the list is used up or this
        /// is not a directory.
        /// </summary>
        public bool FindNextMatch(string[] name, SftpAttributes attributes, bool resolveOwner)
        {
            if (!IsDirectory()) return false;
            if (Entries == null) return false;
            while (EntryIndex < Entries.Length) {
                name[0] = Entries[EntryIndex++];
                if (IsClosed()) return true;
                LocalFileInfo entry = new LocalFileInfo(this.Directory, name[0]);
                if (FileHelpers.ApplyAttributes(entry, attributes, protocolVersion, resolveOwner)) return true;
            }
            return false;
        }

        /// <summary>
        /// An IOException from I() is swallowed and Stream is nulled, so a second call does
        /// nothing. The closed flag is set only by MarkClosed.
        /// </summary>
        public void Close()
        {
            if (Stream != null) {
                try {
                    Stream.I();
                } catch (System.IO.IOException) {
                }
                Stream = null;
            }
        }

        /// <summary>
        /// Mode is "r", or "rw" when bit 2 is set. Without bit 8 the file must already exist or
        /// status 2 is returned. Bit 0x20 returns 11 for an existing file, and bit 4 turns on
        /// append mode for WriteAt.
        /// </summary>
        private int OpenFile(LocalFileInfo file, int openFlags, SftpAttributes attributes)
        {
            string mode = "r";
            if ((openFlags & 1) != 0) Flags |= 1;
            if ((openFlags & 2) != 0) {
                mode += "w";
                Flags |= 2;
            }
            if ((openFlags & 8) == 0) {
                if (!file.P()) return 2;
            }
            // Bit 0x10 (truncate) calls t() on an existing file before the stream opens, unless
            // bit 0x20 (exclusive) is also set, which fails below instead.
            if ((openFlags & 0x10) != 0) {
                if (file.P() && (openFlags & 0x20) == 0) file.t();
            }
            if ((openFlags & 0x20) != 0) {
                if (file.P()) return 11;
            }
            if ((openFlags & 4) != 0) { appendMode = true; }

            try {
                Stream = new ByteStream2(file, mode);
            } catch (System.IO.PathTooLongException ex) {
                System.IO.FileStream longPathStream = file.V(mode);
                if (longPathStream != null) Stream = new ByteStream2(longPathStream);

                else throw ex;
            }
            return 0;
        }

        private int OpenExtended(LocalFileInfo file, int desiredAccess, int openFlags, SftpAttributes attributes)
        {
            throw new EngineException(-1, "Not supported yet");
        }

        /// <summary>
        /// Returns 19 when qS() is false and 3 when xk() gives null. Each entry is reduced to what
        /// GetFileName returns. With bit 1 of openFlags, only entries for which IsAccessible is
        /// false are kept; the do/while(false) lets break skip that filter.
        /// </summary>
        private int OpenDirectory(LocalFileInfo directory, int openFlags)
        {
            if (!directory.qS()) return 19;
            EntryIndex = 0;
            Entries = directory.xk();
            if (Entries == null) return 3;
            for (int i = 0; i < Entries.Length; i++) {
                Entries[i] = GetFileName(Entries[i]);
            }
            do {
                if ((openFlags & 1) != 1) break;
                CertificateList visible = new CertificateList();
                int index = 0;
                while (index < Entries.Length) {
                    LocalFileInfo entry = new LocalFileInfo(this.GetDirectory() + "\\" + Entries[index]);
                    if (FileHelpers.IsAccessible(entry)) {
                    } else visible.Add((object)Entries[index]);
                    index++;
                }
                Entries = new string[visible.Count];
                for (int j = 0; j < Entries.Length; j++) {
                    Entries[j] = (string)visible[j];
                }
            } while (false);
            return 0;
        }

        private string GetFileName(string path)
        {
            LocalFileInfo file = new LocalFileInfo(path);
            return file.D();
        }
    }
}
