/*
 * Static helpers for the SFTP code: path joining, normalising and root-containment checks,
 * timestamp formatting, moving local file state into SftpAttributes and back, hashing part of a
 * file, byte-pattern substitution for text mode, and building request packets.
 * ResolveCanonicalPath relies on IsPathOutside, which uses NormalizePath, to reject paths that
 * leave the root. RemoteFile uses ApplyAttributes and IsAccessible while listing directories.
 * BuildRequest, CreateWriteRequest and CreateDataRequest all start from CreateHeader, and
 * CreateDataRequest calls ReplaceAll only after IsPatternValid accepts the pattern pair. No state
 * is kept between calls.
 */
using System;
using SftpClient;
using System.IO;
using System.Threading;
namespace SftpClient
{
    internal sealed class FileHelpers
    {
        public static bool IsAccessible(LocalFileInfo file)
        {
            return file.qr();
        }

        /// <summary>
        /// Combines path with root into a LocalFileInfo and takes the value of qD() as the result.
        /// It throws EngineException 2001 when qD() raises an IOException, or when that value falls
        /// outside root; both messages quote the caller's path, not the resolved one.
        /// </summary>
        public static string ResolveCanonicalPath(string root, string path)
        {
            string resolved = path;
            if (IsRootedPath(resolved)) resolved = StringHelper.hk(resolved, 1);
            // A bare drive-style root such as "C:" becomes "C:/" before it is combined with the
            // path and compared in IsPathOutside.
            if (root.EndsWith(":", System.StringComparison.Ordinal)) root += "/";
            LocalFileInfo file = new LocalFileInfo(root, resolved);
            try {
                resolved = file.qD();
            } catch (System.IO.IOException ex) {
                string errorMessage = "Could not get canonical path for\"" + path + "\": " +
                EngineException.e(ex);
                throw new EngineException(2001, errorMessage);
            }
            if (IsPathOutside(resolved, root)) {
                string invalidMessage = "Specified path is invalid (\"" + path + "\")";
                throw new EngineException(2001, invalidMessage);
            }
            return resolved;
        }

        /// <summary>
        /// Returns true when path is neither root nor below it. The comparison ignores case through
        /// invariant lower-casing, and both sides go through NormalizePath first, so . and ..
        /// segments are applied before the prefix test.
        /// </summary>
        public static bool IsPathOutside(string path, string root)
        {
            // A path shorter than root, once root's trailing / and \ are trimmed, is reported
            // outside without normalising. Example: root "/data/" trims to length 5, so "/dat"
            // (length 4) returns true.
            if (path.Length < root.TrimEnd('/', '\\').Length) return true;
            path = NormalizePath(path.ToLower(System.Globalization.CultureInfo.InvariantCulture));
            root = NormalizePath(root.ToLower(System.Globalization.CultureInfo.InvariantCulture));
            // The added / keeps a sibling with the same prefix from matching: root "/data" becomes
            // "/data/", so "/database" is outside while "/data/x" is inside. When path equals
            // root, no / is added and the root itself counts as inside.
            if (!root.EndsWith("/", System.StringComparison.Ordinal) && !path.Equals(root)) root += "/";
            return !path.StartsWith(root, System.StringComparison.Ordinal);
        }

        public static bool IsRootedPath(string path)
        {
            return path.StartsWith("/", System.StringComparison.Ordinal) || path.StartsWith("\\", System.StringComparison.Ordinal);
        }

        public static bool IsDirectoryPath(string path)
        {
            LocalFileInfo file = new LocalFileInfo(path);
            return file.P() && file.qS();
        }

        /// <summary>
        /// Joins child onto basePath with one /. A rooted child is returned unchanged when
        /// stripRoot is false; when it is true, the child goes through StringHelper.hk with 1 and
        /// is appended. Example: ("/a", "b") gives "/a/b", and ("/a", "/c", false) gives "/c".
        /// </summary>
        internal static string JoinPath(string basePath, string child, bool stripRoot)
        {
            if (IsRootedPath(child)) {
                if (stripRoot) child = StringHelper.hk(child, 1);
                else return child;
            }
            if (basePath.EndsWith("/", System.StringComparison.Ordinal) ||
            basePath.EndsWith("\\", System.StringComparison.Ordinal)) {
                basePath = StringHelper.TZ(basePath, 0, basePath.Length - 1);
            }
            return basePath + "/" + child;
        }

        /// <summary>
        /// Folds parts into basePath from left to right with stripRoot true, so a rooted part is
        /// appended rather than replacing the path built so far. An empty array returns basePath
        /// unchanged.
        /// </summary>
        internal static string JoinPaths(string basePath, string[] parts)
        {
            for (int i = 0; i < parts.Length; i++) {
                basePath = JoinPath(basePath, parts[i], true);
            }
            return basePath;
        }

        /// <summary>
        /// Works on the segments StringHelper.f yields for / and \ delimiters: each . is nulled,
        /// and each .. is nulled together with the nearest earlier segment still present. Example:
        /// C:, data, .., x becomes C:, null, null, x, which JoinSegments renders as "/C:/x". A ..
        /// with nothing before it is just dropped.
        /// </summary>
        internal static string NormalizePath(string path)
        {
            string[] parts = StringHelper.f(path, "/\\", false, false);
            for (int i = 0; i < parts.Length; i++) {
                if (parts[i].Equals(".")) {
                    parts[i] = null;
                } else if (parts[i].Equals("..")) {
                    parts[i] = null;
                    if (i > 0) {
                        for (int j = i - 1; j >= 0; j--) {
                            if (parts[j] != null) {
                                parts[j] = null;
                                break;
                            }
                        }
                    }
                }
            }
            return JoinSegments(parts);
        }

        /// <summary>
        /// Each non-null segment goes to ci after a "/"; the nulls NormalizePath leaves for removed
        /// segments are skipped. When h() is zero, "/" is returned.
        /// </summary>
        internal static string JoinSegments(string[] segments)
        {
            StringAccumulator builder = new StringAccumulator();
            for (int i = 0; i < segments.Length; i++) {
                if (segments[i] != null) {
                    builder.ci("/");
                    builder.ci(segments[i]);
                }
            }
            if (builder.h() == 0) return "/";
            return builder.U();
        }

        internal static string FormatTimestamp(long time, string format, string defaultFormat)
        {
            return FormatTimestampMode(time, format, defaultFormat, false);
        }

        /// <summary>
        /// Picks the pattern in this order: a non-empty format, then a non-empty defaultFormat,
        /// then a listing style that shows the year for stamps from an earlier year than now and
        /// the time of day otherwise. format must not be null; defaultFormat may be. utc selects
        /// FormatUtc over Format in every branch.
        /// </summary>
        internal static string FormatTimestampMode(long time, string format, string defaultFormat, bool utc)
        {
            ZonedDateTime now = new ZonedDateTime();
            ZonedDateTime stamp = new ZonedDateTime(time);
            if (format.Length > 0) {
                if (utc) return stamp.FormatUtc(format);
                else return stamp.Format(format);
            } else if (defaultFormat != null && defaultFormat.Length > 0) {
                if (utc) return stamp.FormatUtc(defaultFormat);
                else return stamp.Format(defaultFormat);
            } else if (stamp.GetYear() < now.GetYear()) {
                if (utc) return stamp.FormatUtc("MMM dd  yyyy");
                else return stamp.Format("MMM dd  yyyy");
            } else {
                if (utc) return stamp.FormatUtc("MMM dd HH:mm");
                else return stamp.Format("MMM dd HH:mm");
            }
        }

        internal static bool SetPathAttributes(string path, SftpAttributes attributes, int version, bool resolveOwner)
        {
            return ApplyAttributes(new LocalFileInfo(path), attributes, version, resolveOwner);
        }

        /// <summary>
        /// Hashes length bytes starting at offset. Each pass asks Tx for at most min(remaining,
        /// 4096) bytes and subtracts the count it returns; the loop ends when Tx returns 0 or less.
        /// Example: length 10000 with full reads asks for 4096, 4096 and 1808, and the next request
        /// is for 0 bytes.
        /// </summary>
        internal static byte[] ComputeHash(string path, long offset, long length, string algorithm)
        {
            CryptoDispatcher hasher = new CryptoDispatcher();
            hasher.BeginHash(algorithm);
            LocalFileReader reader = new LocalFileReader(path);
            byte[] buffer = new byte[4096];
            int read = 0;
            reader.HY(offset);
            while ((read = reader.Tx(buffer, 0, (int)System.Math.Min(length, 4096))) > 0) {
                hasher.AppendHashRange(buffer, 0, read, false);
                length -= read;
            }
            reader.Hn();
            // Hitting the end before length bytes were hashed raises code 305; the reader has
            // already been passed to Hn() by then.
            if (length > 0) throw new EngineException(305, "Failed to calculator hash.");
            // Every data range was appended with false; this empty append passes true before
            // GetHashValue is read.
            hasher.AppendHashData(new byte[0], true);
            return hasher.GetHashValue();
        }

        /// <summary>
        /// Returns false, setting nothing, when P() is false. Directories and files get different
        /// versions and permission masks. The value from r() and its remainder below 1000 then fill
        /// several fields, and owner and group are added only when requested.
        /// RemoteFile.FindNextMatch skips entries for which this returns false.
        /// </summary>
        internal static bool ApplyAttributes(LocalFileInfo file, SftpAttributes attributes, int version, bool resolveOwner)
        {
            if (!file.P()) return false;
            int permissions = 0;
            if (file.qS()) {
                attributes.SetVersion(2);
                // 0x1ed is 0755 in octal; the 0x4000 bit is added only for protocol version 3 or
                // lower.
                permissions = 0x1ed;
                if (version <= 3) permissions |= 0x4000;
            } else {
                attributes.SetVersion(1);
                // 420 is 0644 in octal. When qU() is false the 0x80 bit is cleared, giving 0444.
                // The 0x8000 bit is added only for version 3 or lower.
                permissions = 420;
                if (!file.qU()) permissions = permissions & ~0x80;
                if (version <= 3) permissions |= 0x8000;
                attributes.SetModifiedTime(file.S());
            }
            attributes.SetPermissions(permissions);
            long modified = file.r();
            // The remainder below 1000 is scaled by 1000000: r() = 1234567 gives 567000000. The
            // whole value goes to AllocationSize, CreateTime and Size, and the scaled remainder to
            // ExtendedFlags, ExtendedCount and ExtendedType.
            int nanoseconds = (int)((modified % 1000) * 1000000);
            attributes.SetAllocationSize(modified);
            attributes.SetExtendedFlags(nanoseconds);
            attributes.SetCreateTime(modified);
            attributes.SetExtendedCount(nanoseconds); attributes.SetSize(modified);
            attributes.SetExtendedType(nanoseconds);
            // Runs only when resolveOwner is set, ICharsetProvider.y() is false and W() is true.
            // The owner and group SIDs are translated to account names, and a DOMAIN\name form is
            // cut to the text after the first backslash. Any exception leaves owner and group
            // unset, and the method still returns true.
            if (resolveOwner && (!ICharsetProvider.y()) && ICharsetProvider.W()) {
                try {
                    System.Security.AccessControl.FileSecurity security = System.IO.File.GetAccessControl(file.qt());
                    System.Security.Principal.SecurityIdentifier ownerSid = (System.Security.Principal.SecurityIdentifier)security.GetOwner(typeof(System.Security.Principal.SecurityIdentifier));
                    string owner = ownerSid.Translate(typeof(System.Security.Principal.NTAccount)).ToString();
                    if (owner.Contains("\\")) owner = owner.Substring(owner.IndexOf("\\", System.StringComparison.Ordinal) + 1);
                    System.Security.Principal.SecurityIdentifier groupSid = (System.Security.Principal.SecurityIdentifier)security.GetGroup(typeof(System.Security.Principal.SecurityIdentifier));
                    string group = groupSid.Translate(typeof(System.Security.Principal.NTAccount)).ToString();
                    if (group.Contains("\\")) group = group.Substring(group.IndexOf("\\", System.StringComparison.Ordinal) + 1);
                    attributes.SetOwner(owner);
                    attributes.SetGroup(group);
                } catch (System.Exception) { }
            }
            return true;
        }

        /// <summary>
        /// Reverses the split in ApplyAttributes. Example: AllocationSize 1234567 and ExtendedFlags
        /// 567000000 give 1234000 + 567 = 1234567, which is passed to L().
        /// </summary>
        public static void SetModifiedTime(string path, SftpAttributes attributes)
        {
            LocalFileInfo file = new LocalFileInfo(path);
            long time = attributes.GetAllocationSize() / 1000 * 1000 + attributes.GetExtendedFlags() / 1000000;
            file.L(time);
        }

        /// <summary>
        /// Each entry StringHelper.f yields for ";" is wrapped in ChannelRequest and sets the field
        /// whose key entry.a accepts. The keys map to the same fields BuildAttributeString reads,
        /// so its output parses back onto them. A repeated key keeps the last value, and an entry
        /// no key accepts sets nothing.
        /// </summary>
        public static void ParseAttributes(SftpAttributes attributes, string text)
        {
            string[] entries = StringHelper.f(text, ";", true, false);
            for (int i = 0; i < entries.Length; i++) {
                ChannelRequest entry = new ChannelRequest(entries[i]);
                if (entry.a("MIMEType")) attributes.SetExtendedValue(entry.I()); else if (entry.a("AllocationSize")) attributes.SetAccessTime(entry.N()); else if (entry.a("ATimeNS")) attributes.SetExtendedType(entry.V()); else if (entry.a("MTimeNS")) attributes.SetExtendedFlags(entry.V()); else if (entry.a("CreateTimeNS")) attributes.SetExtendedCount(entry.V()); else if (entry.a("TextHint")) attributes.SetUid(entry.V()); else if (entry.a("LinkCount")) attributes.SetAclFlag(entry.V()); else if (entry.a("UntranslatedName")) attributes.SetAclData(entry.I());
            }
        }

        /// <summary>
        /// Emits the eight key=value pairs in the order ParseAttributes tests them, with no ";"
        /// after the last pair.
        /// </summary>
        public static string BuildAttributeString(SftpAttributes attributes)
        {
            StringAccumulator builder = new StringAccumulator();
            builder.ci("MIMEType").ci("=").ci(attributes.GetExtendedValue()).ci(";");
            builder.ci("AllocationSize").ci("=").ci((object)attributes.GetAccessTime()).ci(";");
            builder.ci("ATimeNS").ci("=").ci((object)attributes.GetExtendedType()).ci(";");
            builder.ci("MTimeNS").ci("=").ci((object)attributes.GetExtendedFlags()).ci(";");
            builder.ci("CreateTimeNS").ci("=").ci((object)attributes.GetExtendedCount()).ci(";");
            builder.ci("TextHint").ci("=").ci((object)attributes.GetUid()).ci(";");
            builder.ci("LinkCount").ci("=").ci((object)attributes.GetAclFlag()).ci(";");
            builder.ci("UntranslatedName").ci("=").ci(attributes.GetAclData());
            return builder.U();
        }

        /// <summary>
        /// Code 4, and any code outside 0 to 31, falls to "Server error."; 25 and 26 share a
        /// message. RemoteFile.Open returns codes 2, 3, 11 and 19 from this table.
        /// </summary>
        public static string GetErrorMessage(int code)
        {
            switch (code) {
                case 0:
                    return "OK";

                case 1:
                    return "End of file reached.";

                case 2:
                    return "File does not exist.";

                case 3:
                    return "Permission denied.";

                case 5:
                    return "Bad message received.";

                case 6:
                    return "No connection.";

                case 7:
                    return "Connection lost";

                case 8:
                    return "Operation not supported.";

                case 9:
                    return "The handle value was invalid.";

                case 10:
                    return "The file path does not exist or is invalid.";

                case 11:
                    return "File already exists.";

                case 12:
                    return "The file is on read-only media, or the media is write protected.";

                case 13:
                    return "The requested operation cannot be completed because there is no" + "media available in the drive.";

                case 14:
                    return "Out of space.";

                case 15:
                    return "Quota exceeded.";

                case 16:
                    return "The principal specified is unknown.";

                case 17:
                    return "The file could not be opened because it is locked by another" + " process.";

                case 18:
                    return "The directory is not empty.";

                case 19:
                    return "The specified file is not a directory.";

                case 20:
                    return "The filename is not valid.";

                case 21:
                    return "Too many symbolic links.";

                case 22:
                    return "The file cannot be deleted.";

                case 23:
                    return "One of the parameters was invalid.";

                case 24:
                    return "The specified file is a directory.";

                case 25:
                case 26:
                    return "The byte range could not be locked.";

                case 27:
                    return "An operation was attempted on a file for which a delete operation" + " is pending.";

                case 28:
                    return "File is corrupt.";

                case 29:
                    return "The specified owner is not valid.";

                case 30:
                    return "The specified group is not valid.";

                case 31:
                    return "The byte range lock could not be obtained.";

                default:
                    return "Server error.";
            }
        }

        public static string NormalizeSeparator(bool unixStyle, string separator)
        {
            if (unixStyle && separator.Equals("\\")) return "/"; else return separator;
        }

        /// <summary>
        /// In unix style, nulls become empty strings, and a path starting with / is returned as is.
        /// Otherwise a / is inserted unless the base is empty or already ends with one: ("/home",
        /// "a") gives "/home/a", while ("", "a") gives "a". The other style uses ThreadHelper.t and
        /// swaps backslashes for SshAlgorithms.slash.
        /// </summary>
        public static string CombinePath(bool unixStyle, string basePath, string path)
        {
            if (unixStyle) {
                if (basePath == null) basePath = "";
                if (path == null) path = "";
                if (path.StartsWith("/", System.StringComparison.Ordinal)) return path;

                if (basePath.Length > 0 && !basePath.EndsWith("/", System.StringComparison.Ordinal)) basePath += "/";
                return basePath + path;
            } else {
                string combined = ThreadHelper.t(basePath, path);
                return combined.Replace("\\", SshAlgorithms.slash);
            }
        }

        /// <summary>
        /// Both arrays must be non-null and non-empty, and StringHelper.M must be false for the
        /// pair. ReplaceBytes and ReplaceAll need a non-empty pattern for a match to advance the
        /// position.
        /// </summary>
        public static bool IsPatternValid(byte[] pattern, byte[] replacement)
        {
            if (pattern == null) return false;
            if (pattern.Length == 0) return false;
            if (replacement == null) return false;
            if (replacement.Length == 0) return false;
            return !StringHelper.M(pattern, replacement);
        }

        /// <summary>
        /// Replaces non-overlapping matches, scanning left to right. A match sends replacement
        /// through Hc and skips pattern.Length bytes; any other position sends one byte through Tu.
        /// Example: a \n b with pattern \n and replacement \r \n gives a \r \n b. A pattern that
        /// would run past the end never matches, so the last bytes are copied singly.
        /// </summary>
        public static void ReplaceBytes(TransferStream output, byte[] data, byte[] pattern, byte[] replacement)
        {
            int position = 0;
            while (position < data.Length) {
                bool matched = true;
                if ((position + pattern.Length) > data.Length) {
                    matched = false;
                } else {
                    for (int k = 0; k < pattern.Length; k++) {
                        matched = data[position + k] == pattern[k];
                        if (!matched) {
                            break;
                        }
                    }
                }
                if (matched) {
                    output.Hc(replacement);
                    position += pattern.Length;
                } else {
                    output.Tu(data, position, 1);
                    position++;
                }
            }
        }

        /// <summary>
        /// Uses the same scan as ReplaceBytes, limited to positions below length and collected in a
        /// BufferUtil. growth adds replacement.Length - pattern.Length for each match, so the
        /// result has length + growth bytes. Example: length 3, a \n b, \n to \r \n gives growth 1
        /// and a 4-byte result.
        /// </summary>
        public static byte[] ReplaceAll(byte[] data, byte[] pattern, byte[] replacement, int length)
        {
            BufferUtil buffer = new BufferUtil();
            int position = 0;
            int growth = 0;
            while (position < length) {
                bool matched = true;
                if ((position + pattern.Length) > data.Length) {
                    matched = false;
                } else {
                    for (int k = 0; k < pattern.Length; k++) {
                        matched = data[position + k] == pattern[k];
                        if (!matched) {
                            break;
                        }
                    }
                }
                if (matched) {
                    for (int r = 0; r < replacement.Length; r++)
                        buffer.V(replacement[r]);
                    growth += (replacement.Length - pattern.Length);
                    position += pattern.Length;
                } else {
                    buffer.V(data[position]);
                    position++;
                }
            }
            byte[] result = new byte[length + growth];
            StreamUtil.CopyArray(buffer.f(), 0, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Orders queue by the value k(1) returns and keeps equal values in arrival order. An empty
        /// queue, or a value of 2, appends at once. Otherwise the packet goes after the last entry
        /// whose value is not greater, or at the front when every entry's value is greater.
        /// Example: 0, 1, 1, 3 plus a new 1 gives 0, 1, 1, 1, 3.
        /// </summary>
        public static void InsertByPriority(ByteReader packet, CertificateList queue)
        {
            if (queue.Count == 0) {
                queue.Add((object)packet);
                return;
            }
            int priority = packet.k(1);
            if (priority == 2) queue.Add((object)packet);
            else {
                ByteReader last = (ByteReader)ListUtil.r(queue);
                if (last.k(1) <= priority) queue.Add((object)packet);
                else {
                    // The last entry was already compared, so the scan starts at Count - 2.
                    for (int i = queue.Count - 2; i >= 0; i--) {
                        ByteReader current = (ByteReader)queue[i];
                        if (current.k(1) <= priority) {
                            queue.a(packet, i + 1);
                            return;
                        }
                    }
                    queue.a(packet, 0);
                }
            }
        }

        /// <summary>
        /// Only type 1 skips the second Vp(0); types 3, 5 and 6 used below all get it.
        /// </summary>
        public static ByteReader CreateHeader(byte type)
        {
            ByteReader packet = new ByteReader();
            packet.Vp(0);
            packet.VV(type);
            if (type != 1) packet.Vp(0);
            return packet;
        }

        public static ByteReader CreateRequest(string basePath, string path, int access, long size, int version, int textMode, bool overwrite, bool unixStyle, string separator, string charset)
        {
            return BuildRequest(basePath, path, access, size, version, textMode, overwrite ? 1 : 0, unixStyle, separator, charset);
        }

        /// <summary>
        /// Writes the target path, then an access value for version 5 and up, then openFlags, then
        /// an empty attribute block. A path that does not start with the separator is first
        /// combined with basePath through CombinePath.
        /// </summary>
        public static ByteReader BuildRequest(string basePath, string path, int access, long size, int version, int textMode, int overwrite, bool unixStyle, string separator, string charset)
        {
            string target = path;
            if (!target.StartsWith(NormalizeSeparator(unixStyle, separator), System.StringComparison.Ordinal)) target = CombinePath(unixStyle, basePath, path);
            ByteReader packet = CreateHeader(3);
            packet.Q(target, charset);
            int openFlags = 0;
            // Access values 13 and 16, and unlisted ones, leave openFlags at 0 and write no access
            // value. Value 15 gives 1 at every version without one.
            switch (access) {
                case 3:
                case 17:
                    if (version >= 5) packet.Vp(129);
                    if (version <= 4) openFlags = 1; else openFlags = 2;
                    break;

                case 12:
                    if (version >= 5) {
                        int readWriteAccess = 258;
                        packet.Vp(readWriteAccess);
                        openFlags = 2;
                    } else openFlags = 2;
                    break;

                case 4:
                case 14:
                case 18:
                    if (version >= 5) {
                        int writeAccess = 258;
                        if (size > 0) writeAccess |= 4;
                        packet.Vp(writeAccess);
                    }
                    // Up to version 4, a zero size adds 8, plus 16 when overwrite is 1 or 32 when
                    // it is 0. Example: version 3, size 0, overwrite 1 gives 2 | 8 | 16 = 26. From
                    // version 5, overwrite values 1, 0 and anything else give 1, 0 and 3.
                    if (version <= 4) {
                        openFlags = 2;
                        if (size == 0) {
                            openFlags |= 8;
                            if (overwrite == 1) openFlags |= 16;
                            else if (overwrite == 0) openFlags |= 32;
                        }
                    } else {
                        if (overwrite == 1) openFlags = 1; else if (overwrite == 0) openFlags = 0; else openFlags = 3;
                    }
                    break;

                case 5:
                    if (version >= 5) packet.Vp(262);
                    if (version <= 4) openFlags = 0xe; else openFlags = 0xb;
                    break;

                case 15:
                    openFlags = 1;
                    break;

                case 13:
                    break;

                case 16:
                    break;
            }
            // Text mode adds 64 at version 4 and 32 above it; below 4 it adds nothing.
            if (textMode == 1 && version >= 4) {
                if (version == 4) openFlags |= 64; else openFlags |= 32;
            }
            packet.Vp(openFlags);
            SftpAttributes attributes = new SftpAttributes();
            attributes.SetVersion(1);
            attributes.SetFlags(0);
            attributes.WriteTo(packet, version);
            return packet;
        }

        public static ByteReader CreateWriteRequest(byte[] handle, long offset, int length)
        {
            ByteReader packet = CreateHeader(5);
            packet.VQ(handle);
            packet.Vu(offset);
            packet.Vp(length);
            return packet;
        }

        /// <summary>
        /// In text mode with a valid pattern pair, data[start, start + length) is copied and run
        /// through ReplaceAll, and the result is written with its own, possibly larger, length.
        /// Otherwise the slice is written directly.
        /// </summary>
        public static ByteReader CreateDataRequest(byte[] handle, long offset, byte[] data, int start, int length, int textMode, byte[] pattern, byte[] replacement)
        {
            ByteReader packet = CreateHeader(6);
            packet.VQ(handle);
            packet.Vu(offset);
            byte[] payload = null;
            if (textMode == 1 && IsPatternValid(pattern, replacement)) {
                byte[] source = new byte[length];
                StreamUtil.CopyArray(data, start, source, 0, length);
                payload = ReplaceAll(source, pattern, replacement, length);
                length = payload.Length;
                packet.U(payload, 0, length);
            } else {
                packet.U(data, start, length);
                payload = new byte[length];
                StreamUtil.CopyArray(data, start, payload, 0, length);
            }
            return packet;
        }
    }
}
