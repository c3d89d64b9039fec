/*
 * Holds one name attribute: its type OID, its value as display text and the raw encoded value.
 * ReadFrom records the string tag it found, decodes the text and escapes it. WriteTo unescapes the
 * text, maps a type name to its OID and writes the value under the recorded tag, or picks a tag
 * when none was recorded.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class AttributeTypeAndValue {
	/// <summary>
	/// 0 means no tag was read, as for attributes built by DistinguishedName.ParseString. WriteTo
	/// then chooses a tag.
	/// </summary>
	private int tag = 0;
	public string TypeOid = "";
	public string Value = "";
	public byte[] RawValue = null;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		TypeOid = reader.ReadOid();
		// RawValue comes from GetMarkedBytes after this Mark. FormatName prints it as hex for
		// types that have no known name.
		reader.Mark();
		this.tag = reader.PeekTag();
		switch (this.tag) {
		case 19:
			this.Value = reader.ReadString();
			break;
		case 4:
			this.Value = reader.ReadString();
			break;
		case 12:
			this.Value = reader.ReadUtf8String();
			break;
		case 22:
			this.Value = reader.ReadIa5String();
			break;
		case 20:
			this.Value = reader.ReadT61String();
			break;
		case 30:
			this.Value = reader.ReadBmpString();
			break;
		// Tags not listed are read with ReadString but are still kept, so WriteTo later throws
		// SshException 445 for them.
		default:
			this.Value = reader.ReadString();
			break;
		}
		RawValue = reader.GetMarkedBytes();
		this.Value = EscapeValue(this.Value);
		reader.EndSequence();
	}
	public void WriteTo(AsnBuilder writer) {
		if (this.tag == 0) {
			this.tag = SelectStringTag(LookupOidName(TypeOid), this.Value);
		}
		string value = UnescapeValue(this.Value);
		writer.BeginSequence();
		writer.WriteOid(LookupOidName(TypeOid));
		if (this.tag == 12) {
			writer.WriteUtf8String(value);
		} else if (this.tag == 19) {
			writer.WritePrintableString(value);
		} else if (this.tag == 4) {
			writer.WriteOctetText(value);
		} else if (this.tag == 22) {
			writer.WriteIa5String(value);
		} else if (this.tag == 20) {
			writer.WriteT61String(value);
		} else if (this.tag == 30) {
			writer.WriteBmpString(value);
		}
		else {
			throw new SshException(445, "CAsnAttributeTypeAndValue: unsupported tag value '" + this.tag + "'");
		}
		writer.EndSequence();
	}
	public override bool Equals(object obj) {
		if (!(obj is AttributeTypeAndValue)) return false;
		if ((object)this == obj) return true;
		AttributeTypeAndValue other = (AttributeTypeAndValue)obj;
		// Raw bytes are not compared, but tags are, so the same text read under tag 12 and under
		// tag 19 counts as unequal.
		if (this.tag != other.tag || !TypeOid.Equals(other.TypeOid)) return false;
		if (this.Value.Equals(other.Value)) return true;
		return false;
	}
	public static int SelectStringTag(string oid, string value) {
		if (oid.Equals("1.2.840.113549.1.9.1") || oid.Equals("0.9.2342.19200300.100.1.25") || oid.Equals("0.9.2342.19200300.100.1.3") || oid.Equals("1.2.840.113549.1.9.2")) {
			return 22;
		} else if (AsnBuilder.IsPrintable(value)) return 19; else return 12;
	}
	public static string EscapeValue(string value) {
		// Wraps the value in double quotes when it holds any of , + = # < > or a quote, or starts
		// or ends with a space. Inner quotes are escaped with a backslash. For example, a,b
		// becomes "a,b".
		if (value.Contains(",") || value.Contains("+") || value.Contains("=") || value.Contains("#") || value.Contains("<") || value.Contains(">") || value.Contains("\"") || value.StartsWith(" ", StringComparison.Ordinal) || value.EndsWith(" ", StringComparison.Ordinal)) {
			if (value.Contains("\"")) value = value.Replace("\"", "\\\"");
			return "\"" + value + "\"";
		} else return value;
	}
	public static string UnescapeValue(string value) {
		if (value.StartsWith("\"", StringComparison.Ordinal) && value.EndsWith("\"", StringComparison.Ordinal)) {
			value = StringUtil.Substring(value, 1, value.Length - 1);
			if (value.Contains("\\\"")) value = value.Replace("\\\"", "\"");
		}
		return value;
	}
	/// <summary>
	/// Returns the OID whose name in DerValue.OidNames matches the input case-insensitively. Input
	/// that matches no name, such as a dotted OID, comes back unchanged.
	/// </summary>
	public static string LookupOidName(string name) {
		System.Collections.IEnumerator keys = Utilities.GetSnapshotEnumerator(DerValue.OidNames);
		while (keys.MoveNext()) {
			String oid = (String)keys.Current;
			String knownName = (String)Utilities.SyncGet(DerValue.OidNames, oid);
			if (StringUtil.EqualsIgnoreCase(name, knownName)) {
				return oid;
			}
		}
		return name;
	}
}
}
