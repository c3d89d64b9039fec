/*
 * Static helpers for an SFTP client: path resolution and normalisation, ls-style time formatting,
 * filling ArchiveEntry records from local files, a key=value encoding of some ArchiveEntry fields,
 * byte-pattern replacement, and building request packets. ResolvePath relies on IsOutsideRoot,
 * which normalises both sides through NormalizePath and JoinSegments. BuildOpenRequest relies on
 * CreateHeader, NormalizeSeparator and BuildFullPath, and CreateTransformRequest relies on
 * HasDifferentContent and ReplaceBytes. No state is shared: every method is static and works only
 * on its arguments.
 */
using System;

namespace SftpClient
{
    internal sealed class FileProtocol
    {
        public static bool IsValidEntry(ErrorNotifier b)
        {
            return b.FF();
        }
        /// <summary>
        /// b is the root and c is the path to resolve. The result is the value f.b() returns for
        /// the root and the adjusted path, as long as IsOutsideRoot accepts it against the root.
        /// Either kind of failure raises SshException 2001, and the message quotes the caller's
        /// original c.
        /// </summary>
        public static string ResolvePath(string b, string c)
        {
            string d = c;
            if (IsAbsolutePath(d))
            {
                // A path starting with '/' or '\' is passed through StringUtil.Au with 1 before it
                // is combined with the root.
                d = StringUtil.Au(d, 1);
            }
            // A root ending in ':' gets '/' appended, so a drive-style root such as "C:" becomes
            // "C:/" before it is combined and later compared.
            if (b.EndsWith(":", System.StringComparison.Ordinal))
            {
                b += "/";
            }
            ErrorNotifier f = new ErrorNotifier(b, d);
            try
            {
                d = f.b();
            }
            catch (System.IO.IOException m)
            {
                string n = "Could not get canonical path for\"" + c + "\": " + SshException.P(m);
                throw new SshException(2001, n);
            }
            // The check uses the resolved value d, so the value f.b() produced is what gets
            // compared with the root b.
            if (IsOutsideRoot(d, b))
            {
                string q = "Specified path is invalid (\"" + c + "\")";
                throw new SshException(2001, q);
            }
            return d;
        }
        /// <summary>
        /// b is the path and c is the root, and true means outside. Example: with root "/home/u"
        /// and path "/home/user", the path is longer, is not equal to the root and does not start
        /// with "/home/u/", so the result is true.
        /// </summary>
        public static bool IsOutsideRoot(string b, string c)
        {
            // A path shorter than the root (without its trailing separators) cannot lie inside
            // it. This is checked before normalising.
            if (b.Length < c.TrimEnd('/', '\\').Length)
            {
                return true;
            }
            else
            {
                // Both sides are lower-cased with the invariant culture and normalised, so the
                // prefix test ignores case, separator style and "."/".." segments. The path must
                // equal the root or continue after a separator.
                b = NormalizePath(b.ToLower(System.Globalization.CultureInfo.InvariantCulture));
                c = NormalizePath(c.ToLower(System.Globalization.CultureInfo.InvariantCulture));
                string r = c.EndsWith("/", System.StringComparison.Ordinal) ? c : c + "/";
                return !(b.Equals(c) || b.StartsWith(r, System.StringComparison.Ordinal));
            }
        }
        /// <summary>
        /// Only the first character is tested, so a drive path such as "C:/x" does not count as
        /// absolute here.
        /// </summary>
        public static bool IsAbsolutePath(string b)
        {
            return b.StartsWith("/", System.StringComparison.Ordinal) || b.StartsWith("\\", System.StringComparison.Ordinal);
        }
        public static bool IsExistingEntry(string b)
        {
            ErrorNotifier c = new ErrorNotifier(b);
            return c.h() && c.Fj();
        }
        /// <summary>
        /// Joins c onto b with '/'. When d is false, an absolute c is returned unchanged. When d is
        /// true, an absolute c goes through StringUtil.Au with 1 and is then joined like a relative
        /// part. A b ending in either separator is first passed through StringUtil.P with its
        /// length minus one.
        /// </summary>
        internal static string CombinePath(string b, string c, bool d)
        {
            if (IsAbsolutePath(c))
            {
                if (d)
                {
                    c = StringUtil.Au(c, 1);
                }
                else
                {
                    return c;
                }
            }
            if (b.EndsWith("/", System.StringComparison.Ordinal) || b.EndsWith("\\", System.StringComparison.Ordinal))
            {
                b = StringUtil.P(b, 0, b.Length - 1);
            }
            return b + "/" + c;
        }
        /// <summary>
        /// Folds each element of c onto b with CombinePath and d = true, so an absolute element
        /// never replaces the path built so far. An empty c returns b as given.
        /// </summary>
        internal static string CombinePaths(string b, string[] c)
        {
            for (int d = 0; d < c.Length; d++)
            {
                b = CombinePath(b, c[d], true);
            }
            return b;
        }
        /// <summary>
        /// Parts equal to '.' are nulled. A '..' nulls itself and the nearest earlier part still
        /// present; a '..' with nothing before it is simply dropped, so the result cannot climb
        /// above '/'. For parts a, ., b, .., c, only a and c survive.
        /// </summary>
        internal static string NormalizePath(string b)
        {
            string[] c = StringUtil.g(b, "/\\", false, false);
            for (int d = 0; d < c.Length; d++)
            {
                if (c[d].Equals("."))
                {
                    c[d] = null;
                }
                else if (c[d].Equals(".."))
                {
                    c[d] = null;
                    if (d > 0)
                    {
                        for (int m = d - 1; !(m < 0); m--)
                        {
                            if (c[m] != null)
                            {
                                c[m] = null;
                                break;
                            }
                        }
                    }
                }
            }
            return JoinSegments(c);
        }
        /// <summary>
        /// Every non-null part is written after a '/', which gives a leading slash and no trailing
        /// one. When c.P() is 0, "/" is returned instead.
        /// </summary>
        internal static string JoinSegments(string[] b)
        {
            DescriptionBuilder c = new DescriptionBuilder();
            for (int d = 0; d < b.Length; d++)
            {
                if (b[d] != null)
                {
                    c.Bi("/");
                    c.Bi(b[d]);
                }
            }
            if (c.P() == 0)
            {
                return "/";
            }
            else return c.L();
        }
        /// <summary>
        /// Same as FormatTimeOrDefault with f set to false, so FormatAs is used rather than
        /// FormatUtc.
        /// </summary>
        internal static string FormatTime(long b, string c, string d)
        {
            return FormatTimeOrDefault(b, c, d, false);
        }
        /// <summary>
        /// A non-empty c wins, then a non-null, non-empty d, then a pattern chosen by year. A time
        /// whose year is earlier than that of g, an AsnTime built without arguments, shows the year
        /// ("MMM dd  yyyy"); any other time shows hour and minute ("MMM dd HH:mm"). c must not be
        /// null, because its Length is read first. In every branch, f selects FormatUtc over
        /// FormatAs.
        /// </summary>
        internal static string FormatTimeOrDefault(long b, string c, string d, bool f)
        {
            AsnTime g = new AsnTime();
            AsnTime i = new AsnTime(b);
            if (c.Length > 0)
            {
                if (f) return i.FormatUtc(c); else return i.FormatAs(c);
            }
            else if (d != null && d.Length > 0)
            {
                if (f) return i.FormatUtc(d); else return i.FormatAs(d);
            }
            else if(i.GetYear() < g.GetYear())
            {
                if (f) return i.FormatUtc("MMM dd  yyyy"); else return i.FormatAs("MMM dd  yyyy");
            }
            else
            {
                if (f) return i.FormatUtc("MMM dd HH:mm"); else return i.FormatAs("MMM dd HH:mm");
            }
        }
        /// <summary>
        /// Wraps the path b in an ErrorNotifier and passes it, with the same flags, to FillStat.
        /// </summary>
        internal static bool FillStatForPath(string b, ArchiveEntry c, int d, bool f)
        {
            return FillStat(new ErrorNotifier(b), c, d, f);
        }
        /// <summary>
        /// Hashes up to d bytes read from a CryptoStream on b, after i.ps(c), using the algorithm
        /// named by f.
        /// </summary>
        internal static async System.Threading.Tasks.Task<byte[]> ComputeHashAsync(string b, long c, long d, string f)
        {
            CryptoFacade g = new CryptoFacade();
            g.StartHash(f);
            CryptoStream i = new CryptoStream(b);
            byte[] m = new byte[4096];
            int n = 0;
            i.ps(c);
            // Each read asks for at most 4096 bytes and never more than what is left of d, so the
            // requested count drops to 0 once d is used up. The loop stops when a read returns 0
            // or less.
            while ((n = await i.e(m, 0, (int)System.Math.Min(d, 4096L))) > 0)
            {
                g.ProcessRange(m, 0, n, false);
                d -= n;
            }
            i.pv();
            // i.pv() runs before this check, so it is called whether or not the exception follows.
            // A d still above zero means the reads ended before d bytes were hashed.
            if (d > 0) throw new SshException(305, "Failed to calculator hash.");
            // The last call passes an empty array with true, and only after it is GetHashResult
            // read.
            g.ProcessBytes(new byte[0], true);
            return g.GetHashResult();
        }
        /// <summary>
        /// Fills c from the entry b and returns true, or returns false without touching c when
        /// b.h() is false. d is compared with 3 to decide whether type bits are added to the mode,
        /// and f asks for owner and group names.
        /// </summary>
        internal static bool FillStat(ErrorNotifier b, ArchiveEntry c, int d, bool f)
        {
            if (!b.h())
            {
                return false;
            }
            else
            {
                int g = 0;
                if (b.Fj())
                {
                    c.SetKind(2);
                    // 493 is octal 0755. When d is 3 or less, bit 14 (octal 040000) is added
                    // alongside these permissions.
                    g = 493;
                    if (!(d > 3))
                    {
                        g |= 1 << 14;
                    }
                }
                else
                {
                    c.SetKind(1);
                    // 420 is octal 0644. When b.Fe() is false, clearing bit 7 (octal 0200) removes
                    // owner write. When d is 3 or less, bit 15 (octal 0100000) is added. Only this
                    // branch sets a size.
                    g = 420;
                    if (!b.Fe())
                    {
                        g &= ~(1 << 7);
                    }
                    if (!(d > 3))
                    {
                        g |= 1 << 15;
                    }
                    c.SetSize(b.Q());
                }
                c.SetMode(g);
                // One value feeds the access, creation and modification times. i % 1000 times
                // 1000000 turns its last three digits into the sub-second value: i = 1234567 gives
                // 567 * 1000000 = 567000000. That fits in an int, since the largest result is
                // 999000000.
                long i = b.V();
                int m = (int)((i % 1000) * 1000000);
                c.SetAccessTime(i);
                c.SetAccessSubsecond(m);
                c.SetCreatedTime(i);
                c.SetCreatedSubsecond(m);
                c.SetModifiedTime(i);
                c.SetModifiedExtra(m);
                // Owner and group are read only when f is set and SessionBase reports Windows and
                // not Mono. A "DOMAIN\name" style account keeps only the text after the first
                // backslash. Any exception is swallowed, which leaves owner and group unset, and
                // the method still returns true.
                if (f && !SessionBase.IsMono() && SessionBase.IsWindows())
                {
                    try
                    {
                        var securityInfo = System.IO.File.GetAccessControl(b.z());
                        var ownerIdentifier = (System.Security.Principal.SecurityIdentifier)securityInfo.GetOwner(typeof(System.Security.Principal.SecurityIdentifier));
                        string userName = ownerIdentifier.Translate(typeof(System.Security.Principal.NTAccount)).ToString();
                        if (userName.Contains("\\")) userName = userName.Substring(userName.IndexOf("\\") + 1);
                        var groupIdentifier = (System.Security.Principal.SecurityIdentifier)securityInfo.GetGroup(typeof(System.Security.Principal.SecurityIdentifier));
                        var groupName = groupIdentifier.Translate(typeof(System.Security.Principal.NTAccount)).ToString();
                        if (groupName.Contains("\\")) groupName = groupName.Substring(groupName.IndexOf("\\") + 1);
                        c.SetOwnerId(userName);
                        c.SetGroupId(groupName);
                    }
                    catch (System.Exception) {}
                }
                return true;
            }
        }
        public static void TouchFile(string b, ArchiveEntry c)
        {
            ErrorNotifier d = new ErrorNotifier(b);
            // The whole seconds of the time are taken and the sub-second value, divided down to
            // milliseconds, is added to them.
            long f = c.GetAccessTime() / 1000 * 1000 + (c.GetAccessSubsecond() / 1000000);
            // For an access time of 1234567 and a sub-second value of 890000000, 1234567 / 1000 *
            // 1000 = 1234000 plus 890 gives 1234890, which is passed to d.L.
            d.L(f);
        }
        /// <summary>
        /// Parses the ';'-separated text made by BuildStatAttributes, handing each item to
        /// ConfigurationRequest and matching it by key. The key-to-setter pairing mirrors
        /// BuildStatAttributes exactly, including ATimeNS going to the modified-extra field and
        /// MTimeNS to the access sub-second field, so a round trip restores every field. Unknown
        /// keys are ignored, and a repeated key leaves the last value.
        /// </summary>
        public static void ApplyStatAttributes(ArchiveEntry b, string c)
        {
            string[] d = StringUtil.g(c, ";", true, false);
            for (int f = 0; f < d.Length; f++)
            {
                ConfigurationRequest g = new ConfigurationRequest(d[f]);
                if (g.W("MIMEType"))
                {
                    b.SetLabel(g.I());
                }
                else if(g.W("AllocationSize"))
                {
                    b.SetAttribute(g.N());
                }
                else if(g.W("ATimeNS"))
                {
                    b.SetModifiedExtra(g.V());
                }
                else if(g.W("MTimeNS"))
                {
                    b.SetAccessSubsecond(g.V());
                }
                else if(g.W("CreateTimeNS"))
                {
                    b.SetCreatedSubsecond(g.V());
                }
                else if(g.W("TextHint"))
                {
                    b.SetMethod(g.V());
                }
                else if(g.W("LinkCount"))
                {
                    b.SetChecksum(g.V());
                }
                else if(g.W("UntranslatedName"))
                {
                    b.SetTag(g.I());
                }
            }
        }
        /// <summary>
        /// Writes all eight keys in a fixed order, each followed by ';' except the last, in the
        /// form that ApplyStatAttributes reads back.
        /// </summary>
        public static string BuildStatAttributes(ArchiveEntry b)
        {
            DescriptionBuilder c = new DescriptionBuilder();
            c.Bi("MIMEType").Bi("=").Bi(b.GetLabel()).Bi(";");
            c.Bi("AllocationSize").Bi("=").Bi(b.GetAttribute()).Bi(";");
            c.Bi("ATimeNS").Bi("=").Bi(b.GetModifiedExtra()).Bi(";");
            c.Bi("MTimeNS").Bi("=").Bi(b.GetAccessSubsecond()).Bi(";");
            c.Bi("CreateTimeNS").Bi("=").Bi(b.GetCreatedSubsecond()).Bi(";");
            c.Bi("TextHint").Bi("=").Bi(b.GetMethod()).Bi(";");
            c.Bi("LinkCount").Bi("=").Bi(b.GetChecksum()).Bi(";");
            c.Bi("UntranslatedName").Bi("=").Bi(b.GetTag());
            return c.L();
        }
        /// <summary>
        /// Maps a status code to text. Code 4 and any code not listed fall through to "Server
        /// error.", and 25 and 26 share the byte-range message.
        /// </summary>
        public static string GetErrorMessage(int b)
        {
            switch (b)
            {
                case 0: return "OK";
                case 1: return "End of file reached.";
                case 2: return "File does not exist.";
                case 3: return "Permission denied.";
                case 5: return "Bad message received.";
                case 6: return "No connection.";
                case 7: return "Connection lost";
                case 8: return "Operation not supported.";
                case 9: return "The handle value was invalid.";
                case 10: return "The file path does not exist or is invalid.";
                case 11: return "File already exists.";
                case 12: return "The file is on read-only media, or the media is write protected.";
                case 13: return "The requested operation cannot be completed because there is nomedia available in the drive.";
                case 14: return "Out of space.";
                case 15: return "Quota exceeded.";
                case 16: return "The principal specified is unknown.";
                case 17: return "The file could not be opened because it is locked by another process.";
                case 18: return "The directory is not empty.";
                case 19: return "The specified file is not a directory.";
                case 20: return "The filename is not valid.";
                case 21: return "Too many symbolic links.";
                case 22: return "The file cannot be deleted.";
                case 23: return "One of the parameters was invalid.";
                case 24: return "The specified file is a directory.";
                case 25:
                case 26: return "The byte range could not be locked.";
                case 27: return "An operation was attempted on a file for which a delete operation is pending.";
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
        /// <summary>
        /// Turns a lone backslash into '/' only when b is true. Any other c, including longer
        /// strings that contain backslashes, comes back unchanged.
        /// </summary>
        public static string NormalizeSeparator(bool b, string c)
        {
            if (b && c.Equals("\\")) return "/";
            else return c;
        }
        /// <summary>
        /// With b true, the join happens here with '/'. Null parts count as empty, and a d starting
        /// with '/' is returned alone. A '/' is inserted only when c is non-empty and lacks one, so
        /// ("/home", "x") and ("/home/", "x") both give "/home/x". With b false,
        /// Utilities.CombinePath joins the parts and every backslash in the result becomes
        /// SshAlgorithmLists.SeparatorText.
        /// </summary>
        public static string BuildFullPath(bool b, string c, string d)
        {
            if(b)
            {
                if (c == null) c = "";
                if (d == null) d = "";
                if (d.StartsWith("/", StringComparison.Ordinal))return d;
                else
                {
                    if (c.Length > 0 && !c.EndsWith("/", StringComparison.Ordinal)) c += "/";
                    return c + d;
                }
            }
            else
            {
                var tmp = Utilities.CombinePath(c, d);
                return tmp.Replace("\\", SshAlgorithmLists.SeparatorText);
            }
        }
        /// <summary>
        /// True only when both arrays are non-null and non-empty and StringUtil.t returns false for
        /// the pair. If either side is null or empty, the result is false.
        /// </summary>
        public static bool HasDifferentContent(byte[] b, byte[] c)
        {
            return b != null && b.Length > 0 && c != null && c.Length > 0 && !StringUtil.t(b, c);
        }
        /// <summary>
        /// Copies c into b, writing f in place of each occurrence of d. Matches are found left to
        /// right and never overlap, because the scan resumes after a match. A position too close to
        /// the end for d to fit is copied as a single byte. Example: c = "aXXb", d = "XX" and f =
        /// "Y" write a, Y, b.
        /// </summary>
        public static async System.Threading.Tasks.Task ReplacePatternAsync(AttributeSet b, byte[] c, byte[] d, byte[] f)
        {
            int g = 0;
            while (g < c.Length)
            {
                bool i = true;
                if (g + d.Length > c.Length)
                {
                    i = false;
                }
                else
                {
                    for (int m = 0; m < d.Length; m++)
                    {
                        i = c[g + m] == d[m];
                        if (!i)
                        {
                            break;
                        }
                    }
                }
                if (i)
                {
                    b.pl(f);
                    g += d.Length;
                }
                else
                {
                    await b.L(c, g, 1);
                    g++;
                }
            }
        }
        /// <summary>
        /// Uses the same left-to-right, non-overlapping scan as ReplacePatternAsync, but only
        /// positions below f are visited and the output goes through g.N. m tracks the net growth,
        /// d.Length minus c.Length per match, so the result is f + m bytes. Example: b = "abcab", c
        /// = "ab", d = "xyz" and f = 5 give "xyzcxyz", with m = 2 and length 7.
        /// </summary>
        public static byte[] ReplaceBytes(byte[] b, byte[] c, byte[] d, int f)
        {
            BufferComparer g = new BufferComparer();
            int i = 0;
            int m = 0;
            while (i < f)
            {
                bool q = true;
                if (i + c.Length> b.Length)
                {
                    q = false;
                }
                else
                {
                    for (int r = 0; r < c.Length; r++)
                    {
                        q = b[i + r] == c[r];
                        if (!q)
                        {
                            break;
                        }
                    }
                }
                if (q)
                {
                    for (int n = 0; n < d.Length; n++) g.N(d[n]);
                    m += d.Length - c.Length;
                    i += c.Length;
                }
                else
                {
                    g.N(b[i]);
                    i++;
                }
            }
            byte[] p = new byte[f + m];
            System.Array.Copy(g.V(), 0, p, 0, p.Length);
            return p;
        }
        /// <summary>
        /// Keeps c ordered by the int each PacketBuffer returns from ReadIntAt(1), smallest first.
        /// An empty list, a value of exactly 2, or a value not below that of the element
        /// ElementStackUtil.W returns is appended at once without scanning.
        /// </summary>
        public static void InsertByPriority(PacketBuffer b, ItemList c)
        {
            if (c.Count == 0)
            {
                c.Add(b);
            }
            else
            {
                int d = b.ReadIntAt(1);
                if (d == 2)
                {
                    c.Add(b);
                    return;
                }
                PacketBuffer f = (PacketBuffer)ElementStackUtil.W(c);
                if (f.ReadIntAt(1) <= d)
                {
                    c.Add(b);
                }
                else
                {
                    // The scan walks back to the last entry with a smaller or equal value and
                    // inserts after it, so items with the same value keep their arrival order;
                    // at index 0 if none is smaller or equal.
                    for (int n = c.Count - 2; !(n < 0); n--)
                    {
                        PacketBuffer p = (PacketBuffer)c[n];
                        if (p.ReadIntAt(1) <= d)
                        {
                            c.a(b, n + 1);
                            return;
                        }
                    }
                    c.a(b, 0);
                }
            }
        }
        /// <summary>
        /// Writes a zero int32, then the type byte b, then a second zero int32 for every type other
        /// than 1.
        /// </summary>
        public static PacketBuffer CreateHeader(byte b)
        {
            PacketBuffer c = new PacketBuffer();
            c.WriteInt32(0);
            c.WriteRawByte(b);
            if (b != 1)
            {
                c.WriteInt32(0);
            }
            return c;
        }
        /// <summary>
        /// Converts the bool m to 1 or 0, so through this entry point the BuildOpenRequest branch
        /// that sets w = 3 for other m values is never taken.
        /// </summary>
        public static PacketBuffer CreateOpenRequest(string b, string c, int d, long f, int g, int i, bool m, bool n, string p, string q)
        {
            return BuildOpenRequest(b, c, d, f, g, i, m ? 1 : 0, n, p, q);
        }
        /// <summary>
        /// Builds a type-3 packet containing the path, then an optional int32, then the flag word
        /// w, then an ArchiveEntry with kind 1 and flags 0 written with g. d selects the case, and
        /// g is compared with 4 and 5 throughout.
        /// </summary>
        public static PacketBuffer BuildOpenRequest(string b, string c, int d, long f, int g, int i, int m, bool n, string p, string q)
        {
            string r = c;
            // c is used as it is when it already starts with the separator p, where a lone
            // backslash counts as '/' when n is true. Otherwise BuildFullPath joins it to b.
            if (!r.StartsWith(NormalizeSeparator(n, p), System.StringComparison.Ordinal))
            {
                r = BuildFullPath(n, b, c);
            }
            PacketBuffer s = CreateHeader(3);
            s.WriteEncodedString(r, q);
            int w = 0;
            switch (d)
            {
                case 3:
                case 17:
                    if (!(g < 5))
                    {
                        s.WriteInt32(129);
                    }
                    if (!(g > 4))
                    {
                        w = 1;
                    }
                    else
                    {
                        w = 2;
                    }
                    break;
                case 12:
                    if (!(g < 5))
                    {
                        int bq = 258;
                        s.WriteInt32(bq);
                        w = 2;
                    }
                    else
                    {
                        w = 2;
                    }
                    break;
                case 4:
                case 14:
                case 18:
                    // For g of 5 or more, the extra int32 is 258, with 4 OR-ed in when f is
                    // positive. For g of 4 or less, w starts at 2 and, only when f is 0, gains 8
                    // and then 16 for m = 1 or 32 for m = 0: d = 4, g = 3, f = 0 and m = 1 give 2
                    // | 8 | 16 = 26. For g above 4, w is 1, 0 or 3 depending on m.
                    if (!(g < 5))
                    {
                        int bw = 258;
                        if (f > 0)
                        {
                            bw |= 4;
                        }
                        s.WriteInt32(bw);
                    }
                    if (!(g > 4))
                    {
                        w = 2;
                        if (f == 0)
                        {
                            w |= 8;
                            if (m == 1)
                            {
                                w |= 16;
                            }
                            else if (m == 0)
                            {
                                w |= 32;
                            }
                        }
                    }
                    else
                    {
                        if (m == 1)
                        {
                            w = 1;
                        }
                        else if (m == 0)
                        {
                            w = 0;
                        }
                        else
                        {
                            w = 3;
                        }
                    }
                    break;
                case 5:
                    if (!(g < 5))
                    {
                        s.WriteInt32(262);
                    }
                    if (!(g > 4))
                    {
                        w = 14;
                    }
                    else
                    {
                        w = 11;
                    }
                    break;
                // Case 15 only sets w to 1, and 13 and 16 leave it at 0. Any unlisted d also keeps
                // w at 0, and none of these write the extra int32.
                case 15:
                    w = 1;
                    break;
                case 13:
                    break;
                case 16:
                    break;
            }
            // When i is 1 and g is at least 4, one more flag is OR-ed in: 64 when g is exactly 4,
            // and 32 when it is higher.
            if (i == 1 && !(g < 4))
            {
                if (g == 4)
                {
                    w |= 64;
                }
                else
                {
                    w |= 32;
                }
            }
            s.WriteInt32(w);
            //fill in attrs
            ArchiveEntry attrs = new ArchiveEntry();
            attrs.SetKind(1);
            attrs.SetFlags(0);
            attrs.Write(s, g);
            return s;
        }
        /// <summary>
        /// Builds a type-5 packet holding the block b, the 64-bit c and the 32-bit d, and nothing
        /// else.
        /// </summary>
        public static PacketBuffer CreateWriteRequest(byte[] b, long c, int d)
        {
            PacketBuffer f = CreateHeader(5);
            f.WriteBlock(b);
            f.WriteInt64(c);
            f.WriteInt32(d);
            return f;
        }
        /// <summary>
        /// Builds a type-6 packet holding block b, the 64-bit c, and then g bytes of d starting at
        /// index f. When i is 1 and HasDifferentContent accepts m and n, those bytes are copied out
        /// and every m in them is replaced by n through ReplaceBytes. The block written is then the
        /// replaced result, whose length may differ from g. c is written before this step and is
        /// not adjusted.
        /// </summary>
        public static PacketBuffer CreateTransformRequest(byte[] b, long c, byte[] d, int f, int g, int i, byte[] m, byte[] n)
        {
            PacketBuffer p = CreateHeader(6);
            p.WriteBlock(b);
            p.WriteInt64(c);
            byte[] q = null;
            if (i == 1 && HasDifferentContent(m, n))
            {
                byte[] s = new byte[g];
                System.Array.Copy(d, f, s, 0, g);
                q = ReplaceBytes(s, m, n, g);
                g = q.Length;
                p.WriteBlockRange(q, 0, g);
            }
            else
            {
                p.WriteBlockRange(d, f, g);
            }
            return p;
        }
    }
}
