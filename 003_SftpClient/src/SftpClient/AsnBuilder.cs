using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
namespace SftpClient {
internal sealed partial class AsnBuilder {

	// the internal buffer
	private BufferComparer buffer = new BufferComparer();

	// a Node object pointed to by the element that is currently being opened
	private AsnFrame current = null;

	// push a new node for the element being opened
	private AsnFrame PushFrame()
	{
		AsnFrame node = new AsnFrame();
		
		if (this.current == null) {
			this.current = node;
			return node;
		}
		
		this.current.Child = node;
		node.Parent = this.current;
		this.current = node;
		
		return node;
	}

	// pop the last node and return it
	private AsnFrame PopFrame()
	{
		if (this.current == null) throw new SshException(446, "CAsnBuilder: no more element to pop.");
		
		AsnFrame node = this.current;
		
		this.current = this.current.Parent;
		if (this.current != null) this.current.Child = null;
		
		return node;
	}
	
	// put a tag to the buffer
	private void WriteTag(int tag)
	{
		buffer.N((byte)(tag & 0xff));
		GrowOpenFrames(1);
	}
	
	// put contents to the buffer
	private void Append(byte[] data)
	{
		buffer.L(data);
		GrowOpenFrames(data.Length);
	}

	// put contents to the buffer at the given position
	private void InsertAt(byte[] data, int start)
	{
		buffer.Q(data, start);
		GrowOpenFrames(data.Length);
	}
	
	// notify all the opened TLV elements that their V has grown
	private void GrowOpenFrames(int len)
	{
		for (AsnFrame node = current; node != null; node = node.Parent) node.ContentLength += len;
	}

	// encode long length in BER encoding bytes, see X.690 ASN.1 8.1.3.6
	private byte[] EncodeLength(long len)
	{
		// one byte short-form if (len < 128)
		if (len < 128) return new byte[] {(byte)(len & 0xff)};

		// max. long encode 8 bytes, and one more byte for encode length
		byte[] ret = new byte[9];
		int i = 8;
		
		while (len > 0)
		{
			ret[i] = (byte)(len & 0xff);
			len >>= 8;
			i--;
		}
		
		ret[i] = (byte)(0x80 | (8 - i));
		
		return StringUtil.S(ret, i, 9 - i);
	}
	
	//// member method to appending new ASN.1 elements - SEQUENCE, SET, STRING...

	// create a new tag, remember this tag element in a node
	// the node is a helper to store the tag type, length, and data start position
	public void BeginTag(int tag)
	{
		this.WriteTag(tag);
		AsnFrame node = this.PushFrame();
		node.Tag = tag;
		node.StartPosition = buffer.Q();
	}

	// pop an element and update its length block when invoking end[XXXX]()
	//   * the length block will NOT be moved, you can assume that
	//     all the data following it (including itself) is a 'data area'
	// i.e. UPDATE the length block of target element
	public void EndConstructed()
	{
		AsnFrame node = PopFrame();
		if (node.DeclaredLength == -1)
		{
			// NULL: update its length block (1 byte is enough), and NO data to assert
			Append(new byte[2]);
		}
		else
		{
			// update its length block
			InsertAt(this.EncodeLength(node.ContentLength), node.StartPosition);
		}
	}
	
	// SEQUENCE
	public void BeginSequence()
	{
		this.BeginTag(48);
	}

	public void EndSequence()
	{
		if (this.current != null && this.current.Tag != 48) throw new SshException(445, "CAsnBuilder: expect Sequence tag to end");
		this.EndConstructed();
	}

	// SET
	public void BeginSet()
	{
		this.BeginTag(49);
	}

	public void EndSet()
	{
		if (this.current != null && this.current.Tag != 49) throw new SshException(445, "CAsnBuilder: expect Set tag to end");
		this.EndConstructed();
	}
	
	// directly append a tag and value - 'primitive' element
	public void WriteTlv(int tag, byte[] data)
	{
		// append tag
		this.WriteTag(tag);

		// append length encoded buffer
		this.Append(this.EncodeLength(data.Length));
			
		// append element data
		this.Append(data);
	}

	// append raw bytes
	public void WriteRaw(byte[] data)
	{
		this.Append(data);
	}

	//// member method to append primitive ASN.1 element - NULL, INTEGER, OBJECT IDENTIFIER...
	
	// append INTEGER from its encoded bytes
	public void WriteIntegerBytes(byte[] data)
	{
		this.WriteTlv(2, data);
	}

	// append INTEGER. INTEGER only valid for long range
	public void WriteInteger(int value)
	{
		this.WriteTlv(2, EncodeInteger(value));
	}

	// append BOOLEAN
	public void WriteBoolean(bool value)
	{
		// append fixed 3 byte buffer: tag (BOOLEAN), length (FIXED 1) and data
		if (value) this.Append(new byte[] {1, 1, 0xff});
		else this.Append(new byte[] {1, 1, 0x00});
	}

	// append NULL
	public void WriteNull()
	{
		// append fixed 2 byte buffer: tag (NULL) and length (FIXED array 0,...)
		this.Append(new byte[] {5, 0x00});
	}

	// append 'BIT' string - first octet is for(!) indicating no. of partial 'bit' of last octet
	public void WriteBitString(byte[] data)
	{
		this.WriteTaggedBits(3, data);
	}

	public void WriteTaggedBits(int tag, byte[] data)
	{
		// construct content: data[0] = 0, data[1...] = data
		byte[] odata = new byte[data.Length + 1];
		odata[0] = 0x00;
		System.Array.Copy(data, 0, odata, 1, data.Length);
		this.WriteTlv(tag, odata);
	}

	// append 'OCTET' string (IMPLICIT)
	public void WriteOctetString(byte[] data)
	{
		this.WriteTlv(4, data);
	}

	// append text as 'OCTET' string (IMPLICIT)
	public void WriteOctetText(string str)
	{
		this.WriteTlv(4, StringUtil.yp(str));
	}

	public void WriteUtf8String(string str)
	{
		// append 'UTF8String' string - 12
		this.WriteTlv(12, StringUtil.yy(str));
	}

	public void WriteIa5String(string str)
	{
		// append 'IA5String' string - 22
		this.WriteTlv(22, StringUtil.yp(str));
	}

	public void WriteT61String(string str)
	{
		// append 'TeletexString' string - 20
		this.WriteTlv(20, StringUtil.yp(str));
		
	}

	public void WriteBmpString(string str)
	{
		// append 'BMPString' string - 30
		
		// 16 bit per char, big-endian
		byte[] data = new byte[str.Length * 2];
		for (int i = 0; i < str.Length; i++)
		{
			int n = str[i] & 0xffff;
			data[i * 2] = (byte)((n >> 8) & 0xff);
			data[i * 2 + 1] = (byte)(n & 0xff);
		}
		
		// append BMP string
		this.WriteTlv(30, data);
	}

	public void WritePrintableString(string str)
	{
		// append 'PrintableString' string - 19
		// check the charset i'm using
		if (!IsPrintable(str)) throw new SshException(445, "CAsnBuilder: invalid printable string '" + str + "'");
		
		// append printable string
		this.WriteTlv(19, StringUtil.yp(str));
	}

	public void WriteTime(string str)
	{
		if (str.Length == 13) this.WriteUtcTime(str);
		else this.WriteGeneralizedTime(str);
	}

	public void WriteUtcTime(string str)
	{
		// append 'UTCTime' string - 23
		this.WriteTlv(23, StringUtil.yp(str));
	}

	public void WriteGeneralizedTime(string str)
	{
		// append 'GeneralizedTime' string - 24
		this.WriteTlv(24, StringUtil.yp(str));
	}

	public void WriteOid(string oid)
	{
		// append 'OBJECT IDENTIFIER' - 6
		this.WriteTaggedOid(6, oid);
	}
	
	public void WriteTaggedOid(int ro, string oid)
	{
		// split the string into array of longs
		// assume the 1st element of OID is <3, and 2nd element <40
		string[] oid_split = StringUtil.V(oid, ".", true);
		
		long[] a = new long[oid_split.Length];
		
		for (int i = 0; i < oid_split.Length; i++)
		{
			try
			{
				a[i] = StringUtil.pQ(oid_split[i]);
			}
			catch (Exception)
			{
				throw new SshException(445, "CAsnBuilder: invalid OID string \"" + oid + "\"");
			}
		}
		
		// buffer for octets
		BufferComparer os = new BufferComparer();
		os.N((byte)(a[0] * 40 + a[1]));
		
		// take 'base 128' to compress the encode
		for (int i = 2; i < a.Length; i++)
		{
			long value = a[i];

			// find the highest power of 128 not above the value
			long m = 1;
			while (m * 128 <= value)
			{
				m *= 128;
			}

			// emit every 7 bit group with the continuation bit, zero groups included
			while (m > 1)
			{
				byte b = (byte)((value / m) | 0x80);
				os.N(b);
				
				value %= m;
				m /= 128;
			}
			
			// append remained (last) part
			os.N((byte)(value & 0xff));
		}

		byte[] octets = os.V();
		this.WriteTlv(ro, octets);
	}

	public byte[] GetBytes() {
		return this.buffer.V();
		
	}

	//// member method to check charset

	// check whether a char is in 'printable string'
	public static bool IsPrintable(string str)
	{
		for (int i = 0; i < str.Length; i++) {
			char c = str[i];
			
			// a-z, A-Z, 0-9, ', (), +, -, ., /, :, =, ?
			// case the char is valid - continue next check
			if (IsPrintableChar(c) || c=='*' || c=='&') continue;

			// case the char is special char - ok!
			if (c=='@') continue;

			// otherwise, invalid char
			return false;
		}
		return true;
	}

	private static bool IsPrintableChar(char c)
	{
		// a-z, A-Z, 0-9, ' ', ', (), +, -, ., /, :, =, ?
		if ('a' <= c && c <= 'z' || 'A' <= c && c <= 'Z' || '0' <= c && c <= '9' || c==' ' || c=='\'' || c=='(' || c==')' || c=='+' || c=='-' || c==',' || c=='.' || c=='/' || c==':' || c=='=' || c=='?') return true;

		return false;
	}

	// encode an integer value to integer block. see X.209 ASN.1 8.2
	private static byte[] EncodeInteger(long value)
	{
		byte[] lenBuf = new byte[16];

		// store the encoded value in 8 bytes first
		if (value < 0)
		{
			int i;
			// convert the value to 8 byte
			for (i = 0; i < 8; i++)
				lenBuf[i] = (byte)((value >> ((8 - i - 1) * 8)) & 0xff);

			// count how many leading 0xff bytes can be removed
			int j = 0;
			for (i = 0; i < 7; i++)
			{
				// check if the byte is all '1s' and the next bit is '1'
				if (lenBuf[i] == 0xff && (lenBuf[i + 1] & 0x80) == 0x80)
				{
					// remove the first byte if it contains all ones
					j++;
				}
				else
				{
					// no more byte can be removed, exit
					break;
				}
			}

			// copy out buf[j..] to return
			return StringUtil.S(lenBuf, j, 8 - j);

		}
		else
		{
			// check for small value
			if (value < 128)
			{
				// 1 byte is enough
				return new byte[] {(byte)(value & 0xff)};
			}
			else
			{
				// reverse-order the block
				int j = 8;
				while (value > 0)
				{
					lenBuf[j] = (byte)(value & 0xff);
					value >>= 8;
					j--;
				}
				
				// check if we have padded '00' in front of the buffer (due to positive value)
				if ((lenBuf[j + 1] & 0x80) != 0)
				{
					// move 'lenBuf' down to take 2 bytes ('00' in front)
					lenBuf[j] = 0x00;
					j--;
				}
				
				// take lenBuf[j..] to return
				return StringUtil.S(lenBuf, j + 1, 8 - j);
			}
		}
	}
}

internal sealed class AsnFrame
{
	public int Tag; // tag
	public long DeclaredLength; // -1 for NULL (no data), otherwise size of data area
	public long ContentLength; // length of the data written so far
	public int StartPosition; // offset to the data start position
	
	public bool IsIndefinite()
	{
		return (this.DeclaredLength == -1);
	}
	
	// for link list
	public AsnFrame Parent = null; // pre-element
	public AsnFrame Child = null; // next-element
}

internal sealed class AsnTime
{
	private DateTime value;

	// UTCTime get/set funcs
	public static AsnTime ParseTime(string str, bool yfl)
	{
		string o_str = str;
		AsnTime date = new AsnTime();
		
		//*** parse astricts time string ***
		//	UTCTime YYMMDDHHmmssZ (Z means GMT)
		//	UTCTime YYMMDDHHmmss[+|-]FFFF (FFFF = time zone offset)
		//	TIME YYYYMMDDHHmmss ('Z' means GMT) [GeneralizedTime]
		//	TIME YYYYMMDDHHmmss[+|-]FFFF (FFFF = time zone offset) [GeneralizedTime]
		//	TIME YYYYMMDDHHmmss.ffffZ [GeneralizedTime]
		//	TIME YYYYMMDDHHmmss.ffffFFFF [GeneralizedTime]

		if (yfl)
		{
			// 2-digit year YY above 50 = 19YY, otherwise 20YY
			int n = int.Parse(StringUtil.P(str, 0, 2));
			
			// modify the str
			if (n > 50)
				str = "19" + str;
			else
				str = "20" + str;
			
			int size = str.Length;
			
			// check timezone string first (Z, +0000, etc.)
			if (str.EndsWith("Z", StringComparison.Ordinal))
			{
				// check len
				if (size == 13) // (Z)
				{
					return date.SetFromString("yyyyMMddHHmmZ", str);
				}
				else if (size == 15) // (ss Z)
				{
					return date.SetFromString("yyyyMMddHHmmssZ", str);
				}
				else
				{
					throw new SshException(202, "Invalid UTCTime '" + o_str + "'");
				}
			}
			else if (str.Contains("-") || str.Contains("+"))
			{
				// check len
				if (size == 17) // (+0000)
				{
					return date.SetFromString("yyyyMMddHHmmzzz", str);
				}
				else if (size == 19) // (ss +0000)
				{
					return date.SetFromString("yyyyMMddHHmmsszzz", str);
				}
				else
				{
					throw new SshException(202, "Invalid UTCTime '" + o_str + "'");
				}
			}
			else
			{
				throw new SshException(202, "Invalid UTCTime '" + o_str + "'");
			}
		}
		// GeneralizedTime
		else
		{
			int size = str.Length;

			// if the string has no timezone indicator
			if (!str.Contains("-") && !str.Contains("+"))
			{
				string zStr = "";
				
				// find Z, if so, remove it.
				if (str.EndsWith("Z", StringComparison.Ordinal))
				{
					zStr = "Z";
					str = StringUtil.P(str, 0, str.Length - 1);
					size--;
				}
				
				// check length
				if (size == 10) // YYYYMMDDHH
				{
					return date.SetFromString("yyyyMMddHH" + zStr, str);
				}
				else if (size == 12) // YYYYMMDDHHmm
				{
					return date.SetFromString("yyyyMMddHHmm" + zStr, str);
				}
				else if (size == 14) // YYYYMMDDHHmmss
				{
					return date.SetFromString("yyyyMMddHHmmss" + zStr, str);
				}
				else if (size == 16) // YYYYMMDDHHmmss.f
				{
					return date.SetFromString("yyyyMMddHHmmss.f" + zStr, str);
				}
				else if (size == 17) // YYYYMMDDHHmmss.ff
				{
					return date.SetFromString("yyyyMMddHHmmss.ff" + zStr, str);
				}
				else if (size == 18) // YYYYMMDDHHmmss.fff
				{
					return date.SetFromString("yyyyMMddHHmmss.fff" + zStr, str);
				}
				else
				{
					throw new SshException(202, "Invalid UTCTime '" + o_str + "'");
				}
			}
			else
			{
				// check length
				if (size == 15)
				{
					return date.SetFromString("yyyyMMddHHzzz", str);
				}
				else if (size == 17)
				{
					return date.SetFromString("yyyyMMddHHmmzzz", str);
				}
				else if (size == 19)
				{
					return date.SetFromString("yyyyMMddHHmmsszzz", str);
				}
				else if (size == 21)
				{
					return date.SetFromString("yyyyMMddHHmmss.fzzz", str);
				}
				else if (size == 22)
				{
					return date.SetFromString("yyyyMMddHHmmss.ffzzz", str);
				}
				else if (size == 23)
				{
					return date.SetFromString("yyyyMMddHHmmss.fffzzz", str);
				}
				else
				{
					throw new SshException(202, "Invalid UTCTime '" + o_str + "'");
				}
			}
		}
	}

	public static string FormatNow(string fmt)
	{
		return new AsnTime().FormatAs(fmt);
	}

	internal static DateTime ParseDateTime(string dateStr)
	{
		return AsnTime.ParseDateTimeAdjusted(dateStr, true);
	}
	
	internal static DateTime ParseDateTimeAdjusted(string dateStr, bool adjustTimezone)
	{
		return AsnTime.ParseWithZoneFallback(dateStr, SupportedFormats, adjustTimezone);
	}
	
	internal static DateTime ParseWithZoneFallback(string dateStr, string[] formats, bool adjustTimezone)
	{
		DateTime t;
		try {
			try {
				t = DateTime.ParseExact(dateStr, formats, formatInfo, DateTimeStyles.AllowWhiteSpaces);
			} catch (Exception x1) {
				// see if we can handle timezone abbreviation, not handled by .NET, but often equals
				// a standard time zone offset
				// see: http://www.timeanddate.com/library/abbreviations/timezones/
				string[] abbtz = new string[] {
					"ACDT", "+10:30",
					"ACST", "+09:30",
					"ADT", "-03:00",
					"AEDT", "+11:00",
					"AEST", "+10:00",
					"AHDT", "-09:00",
					"AHST", "-10:00",
					"AST", "-04:00",
					"AT", "-02:00",
					"AWDT", "+09:00",
					"AWST", "+08:00",
					"BAT", "+03:00",
					"BDST", "+02:00",
					"BET", "-11:00",
					"BST", "-03:00",
					"BT", "+03:00",
					"BZT2", "-03:00",
					"CADT", "+10:30",
					"CAST", "+09:30",
					"CAT", "-10:00",
					"CCT", "+08:00",
					"CDT", "-05:00",
					"CED", "+02:00",
					"CET", "+01:00",
					"CEST", "+02:00",
					"CST", "-06:00",
					"EAST", "+10:00",
					"EDT", "-04:00",
					"EED", "+03:00",
					"EET", "+02:00",
					"EEST", "+03:00",
					"EST", "-05:00",
					"FST", "+02:00",
					"FWT", "+01:00",
					"GMT", "+00:00",
					"GST", "+10:00",
					"HDT", "-09:00",
					"HST", "-10:00",
					"IDLE", "+12:00",
					"IDLW", "-12:00",
					"IST", "+05:30",
					"IT", "+03:30",
					"JST", "+09:00",
					"JT", "+07:00",
					"MDT", "-06:00",
					"MED", "+02:00",
					"MET", "+01:00",
					"MEST", "+02:00",
					"MEWT", "+01:00",
					"MST", "-07:00",
					"MT", "+08:00",
					"NDT", "-02:30",
					"NFT", "-03:30",
					"NT", "-11:00",
					"NST", "+06:30",
					"NZ", "+11:00",
					"NZST", "+12:00",
					"NZDT", "+13:00",
					"NZT", "+12:00",
					"PDT", "-07:00",
					"PST", "-08:00",
					"ROK", "+09:00",
					"SAD", "+10:00",
					"SAST", "+09:00",
					"SAT", "+09:00",
					"SDT", "+10:00",
					"SST", "+02:00",
					"SWT", "+01:00",
					"USZ3", "+04:00",
					"USZ4", "+05:00",
					"USZ5", "+06:00",
					"USZ6", "+07:00",
					"UT", "-00:00",
					"UTC", "-00:00",
					"UZ10", "+11:00",
					"WAT", "-01:00",
					"WET", "-00:00",
					"WST", "+08:00",
					"YDT", "-08:00",
					"YST", "-09:00",
					"ZP4", "+04:00",
					"ZP5", "+05:00",
					"ZP6", "+06:00",
					"Z", "+00:00"
				};
				
				// see if the dateStr ends with any of these strings
				bool handled = false;
				int i = 0;
				for (i = 0; i < abbtz.Length; i += 2) {
					if (dateStr.ToUpper().EndsWith(abbtz[i], StringComparison.Ordinal)) {
						handled = true;
						break;
					}
				}
				
				if (handled) {
					dateStr = dateStr.Substring(0, dateStr.Length - abbtz[i].Length) + abbtz[i + 1];
					t = DateTime.ParseExact(dateStr, formats, formatInfo, DateTimeStyles.AllowWhiteSpaces);
				} else {
					throw x1;
				}
			}
			
			if (adjustTimezone) {
				if (SessionBase.IsWindows()) {
					try {
						if (!Ei.e()) {
							// adjust for daylight-savings time
							TimeZone ctz = TimeZone.CurrentTimeZone;
							if (ctz.IsDaylightSavingTime(t) && !ctz.IsDaylightSavingTime(DateTime.Now)) {
								t = t.AddHours(-1);
							} else if (!ctz.IsDaylightSavingTime(t) && ctz.IsDaylightSavingTime(DateTime.Now)) {
								t = t.AddHours(1);
							}
						}
					} catch {}
				}
			}
			
			return t;
		} catch (Exception) {
			throw new SshException(202, "Date string is in an unknown format.");
		}
	}

	internal static string FormatDateTime(DateTime dt, string fmt)
	{
		try
		{
			// Use invariant to avoid time zone adjustments.
			string ret = dt.ToString(fmt, formatInfo);
			return AttributeRegex.e(ret, "([+-]\\d\\d):(\\d\\d)", "$1$2");
		}
		catch (Exception e)
		{
			throw new SshException(202, "Could not parse date format string. (" + e.Message + ")");
		}
	}

	public static AsnTime Create()
	{
		return new AsnTime();
	}

	// for preserving timezone during conversion to/from UTC and local time
	private TimeZoneInfo timeZone = null;

	private TimeZoneInfo GetTimeZone()
	{
		if (timeZone == null) {
			if (value.Kind == DateTimeKind.Utc) {
				return TimeZoneInfo.Utc;
			} else {
				return TimeZoneInfo.Local;
			}
		} else {
			return timeZone;
		}
	}

	//// member methods for date object (current/setting)
	
	// object contructor
	public AsnTime() : this(DateTime.Now)
	{
	}

	public AsnTime(DateTime t)
	{
		SetValue(t);
	}

	private void SetValue(DateTime t)
	{
		value = t;
		timeZone = null; // set time zone to local time zone
	}

	// re-construct/set the time (i.e. constructor)
	private AsnTime SetFromString(string fmt, string str)
	{
		string o_str = str;
		if (fmt.EndsWith("zzz", StringComparison.Ordinal))
			fmt = StringUtil.P(fmt, 0, fmt.Length - 3) + "-XXxx";
		
		string offset = "";
		bool gmt = false;
		if (fmt.EndsWith("-XXxx", StringComparison.Ordinal))
		{
			fmt = fmt.Substring(0, fmt.Length - 5);
			offset = str.Substring(str.Length - 5);
			str = str.Substring(0, str.Length - 5);
		}
		else if (fmt.EndsWith("Z", StringComparison.Ordinal))
		{
			if (str.EndsWith("Z", StringComparison.Ordinal))
				str = str.Substring(0, str.Length - 1);
			
			fmt = fmt.Substring(0, fmt.Length - 1);
			gmt = true;
		}
		
		try
		{
			this.SetValue(DateTime.ParseExact(str, fmt, formatInfo, DateTimeStyles.AllowWhiteSpaces));
		}
		catch (Exception)
		{
			throw new SshException(202, "Failed to parse date string '" + o_str + "'");
		}
	
		if (gmt)
		{
			timeZone = TimeZoneInfo.Utc;
		}
		else if (offset.Length > 0)
		{
			try {
				int hours = int.Parse(offset.Substring(1, 2));
				int minutes = int.Parse(offset.Substring(3, 2));
				bool sub = (offset[0] == '-');
				
				minutes = hours * 60 + minutes;
				if (sub) minutes = -minutes;
				
				timeZone = TimeZoneInfo.CreateCustomTimeZone(offset, TimeSpan.FromMinutes(minutes), offset, offset);
			} catch (Exception) {
			}
		}
		
		return this;
	}

	// get time string with the given format/pattern as local time zone; a trailing zone pattern
	// prints the time in its own zone with that zone's offset on that date
	private string FormatLocal(string fmt)
	{
		if (fmt.EndsWith("zzz", StringComparison.Ordinal))
			fmt = StringUtil.P(fmt, 0, fmt.Length - 3) + "-XXxx";
		
		try
		{
			DateTime temp = ToDateTime();
			
			string offset = "";
			if (fmt.EndsWith("-XXxx", StringComparison.Ordinal))
			{
				fmt = StringUtil.P(fmt, 0, fmt.Length - 5);
				temp = value;
				
				int os = (int)GetTimeZone().GetUtcOffset(temp).TotalMilliseconds;
				
				if (os >= 0)
				{
					int hours = os / (60 * 60 * 1000);
					int minutes = (os % (60 * 60 * 1000)) / (60 * 1000);
					
					string h = "+";
					string m;
					string s;
					if (hours >= 10)
						m = hours.ToString() ?? "";
					else
						m = "0" + hours.ToString();
					if (minutes >= 10)
						s = minutes.ToString() ?? "";
					else
						s = "0" + minutes.ToString();
					
					offset = h + m + s;
				}
				else
				{
					os = -os;
					int hours = os / (60 * 60 * 1000);
					int minutes = (os % (60 * 60 * 1000)) / (60 * 1000);
					
					string h = "-";
					string m;
					string s;
					if (hours >= 10)
						m = hours.ToString() ?? "";
					else
						m = "0" + hours.ToString();
					if (minutes >= 10)
						s = minutes.ToString() ?? "";
					else
						s = "0" + minutes.ToString();

					offset = h + m + s;
					
				}
			}
			else if (fmt.EndsWith("Z", StringComparison.Ordinal))
			{
				temp = this.ToUtc().ToDateTime();
			}
			
			return temp.ToString(fmt, formatInfo) + offset;

		}
		catch (Exception)
		{
			throw new SshException(202, "Could not parse date format string.");
		}
	}
	
	// for outside access, re-construct the time using UTC/GMT string
	public AsnTime(string str) : this(ParseDateTime(str))
	{
	}
	
	// set the time using calendar number
	public AsnTime(long c)
	{
		System.DateTime cal = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		cal = cal.AddMilliseconds(c);
		
		this.value = cal.ToLocalTime();
	}

	// override object String() method to convert CDate object to human readable string
	public override string ToString()
	{
		return FormatAs("MM/dd/yyyy HH:mm:ss");
	}

	public string FormatAs(string fmt)
	{
		return FormatDateTime(ToDateTime(), fmt);
	}

	public string FormatWithZone(string fmt)
	{
		return FormatLocal(fmt);
	}

	public DateTime ToDateTime()
	{
		if (timeZone != null) {
			// convert the date/time to local (if we we're requested for local date/time)
			if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes) {
				if (value.Kind == DateTimeKind.Local) {
					return value;
				} else {
					return new DateTime(value.Ticks, DateTimeKind.Local);
				}
			} else if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Utc.BaseUtcOffset.TotalMinutes) {
				if (value.Kind == DateTimeKind.Utc) {
					return value;
				} else {
					return new DateTime(value.Ticks, DateTimeKind.Utc);
				}
			} else {
				// convert to UTC
				return new DateTime(value.AddMinutes(-timeZone.BaseUtcOffset.TotalMinutes).Ticks, DateTimeKind.Utc);
			}
		} else {
			return value;
		}
	}

	// return UTC calendar number for the stored date/time
	public long ToUnixMilliseconds()
	{
		// construct the time use UTC
		System.DateTime mark = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return (long)(this.ToUtc().ToDateTime() - mark).TotalMilliseconds;
	}

	// return time as UTC string, using the given format
	public string FormatUtc(string str)
	{
		return FormatDateTime(this.ToUtc().ToDateTime(), str);
	}

	public AsnTime ToUtc()
	{
		AsnTime a = new AsnTime();
		if (this.timeZone == null) {
			a.value = this.value.ToUniversalTime();
		} else {
			a.timeZone = TimeZoneInfo.Utc;
			a.value = this.value.AddMinutes(-timeZone.BaseUtcOffset.TotalMinutes);
		}
		return a;
	}
	
	public int GetYear()
	{
		return value.Year;
	}
	
	// add seconds to the stored time
	public AsnTime AddSeconds(int seconds)
	{
		value = value.AddSeconds(seconds);
		return this;
	}

	// compare with another CDate object
	public int CompareTo2(AsnTime RHS)
	{
		return this.ToUtc().ToDateTime().CompareTo(RHS.ToUtc().ToDateTime());
	}

	public static string[] SupportedFormats = { "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz", "MM/dd/yyyy HH:mm:ss", "ddd, d MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss z", "ddd, d MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss 'GMT'", "dddd, MMMM dd, yyyy h:mm:ss tt", "dddd, MMMM dd yyyy h:mm tt", "R", "s", "U", "u", "G", "g", "F", "f", "yyMMddHHmmssZ", "yyyyMMddHHmmssZ", "yyMMddHHmmsszzzz", "yyyyMMddHHmmsszzzz", "yyyyMMddHHmmssffff", "dd-MMM-yyyy HH:mm:ss", "yyyy'-'MM'-'dd HH':'mm':'ss", "MMM dd yyyy HH:mm:ss" };

	private static DateTimeFormatInfo formatInfo = new CultureInfo("en-US").DateTimeFormat;
}

internal sealed class AsnValue : SftpVersionInfo
{
	public AsnValue()
	{
	}

	public AsnValue(string name, byte[] v, bool c)
	{
		this.label = name;
		rawBytes = v;
		marked = c;
	}
	
	public string GetLabel()
	{
		return this.label;
	}
	
	public byte[] GetRawBytes()
	{
		return rawBytes;
	}
	
	public bool IsMarked()
	{
		return marked;
	}
	
	public void SetRawBytes(byte[] v)
	{
		rawBytes = StringUtil.D(v);
	}
	
	public void SetMarked(bool c)
	{
		marked = c;
	}
	
	
	public void SetLabel(string name)
	{
		this.label = name;
	}

	public override object Clone()
	{
		return MemberwiseClone();
	}

	private string label = "";
	private byte[] rawBytes = new byte[0];
	private bool marked = false;
}
}
