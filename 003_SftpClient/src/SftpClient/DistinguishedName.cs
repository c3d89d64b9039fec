/*
 * Models a distinguished name as an ordered list of RelativeDistinguishedName components and
 * converts it between encoded bytes, display text and a simple key=value string. Reading and
 * writing walk the components in order. FormatName renders the components for display, and
 * ParseString builds one single-attribute component for each comma-separated pair. EncodeString
 * and DecodeToString chain these steps on a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace SftpClient {
internal class DistinguishedName {
	public List<RelativeDistinguishedName> Components = new List<RelativeDistinguishedName>();
	public void ReadFrom(Asn1Reader reader) {
		this.ReadSequence(reader, 48);
	}
	public void ReadSequence(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		while (reader.HasMore()) {
			RelativeDistinguishedName rdn = new RelativeDistinguishedName();
			rdn.ReadFrom(reader);
			Components.Add(rdn);
		}
		reader.EndTag();
	}
	public void WriteTo(AsnBuilder writer) {
		WriteSequence(writer, 48);
	}
	public void WriteSequence(AsnBuilder writer, int tag) {
		writer.BeginTag(tag);
		for (int i = 0; i < Components.Count; i++) {
			RelativeDistinguishedName rdn = Components[i];
			rdn.WriteTo(writer);
		}
		writer.EndConstructed();
	}
	/// <summary>
	/// Comparison ignores component order. The counts must be equal, and each component here must
	/// equal some component of the other under RelativeDistinguishedName.Equals.
	/// </summary>
	public override bool Equals(object obj) {
		if (!(obj is DistinguishedName)) return false;
		DistinguishedName other = (DistinguishedName)obj;
		int count = Components.Count;
		if (!(other.Components.Count == count)) return false;
		for (int i = 0; i < count; i++) {
			RelativeDistinguishedName rdn = Components[i];
			bool found = false;
			for (int j = 0; j < count; j++) {
				RelativeDistinguishedName otherRdn = other.Components[j];
				if (rdn.Equals(otherRdn)) {
					found = true;
					break;
				}
			}
			if (!found) {
				return false;
			}
		}
		return true;
	}
	public override string ToString() {
		return FormatName(false, false);
	}
	/// <summary>
	/// Attributes within a component are joined with a space, and components are joined with ", ".
	/// With reverse set, the last component comes first. With hexUnknown set, a type that
	/// DerValue.GetOidName cannot name is shown as "#" plus the hex of RawValue instead of the
	/// text. For components p1 and p2 the result is "p1, p2", or "p2, p1" when reversed.
	/// </summary>
	public string FormatName(bool hexUnknown, bool reverse) {
		List<RelativeDistinguishedName> rdns = Components;
		string result = "";
		for (int i = 0; i < rdns.Count; i++) {
			RelativeDistinguishedName rdn = rdns[i];
			List<AttributeTypeAndValue> attributes = rdn.Attributes;
			string part = "";
			for (int j = 0; j < attributes.Count; j++) {
				AttributeTypeAndValue attribute = attributes[j];
				string type = attribute.TypeOid;
				string value = "";
				bool known = false;
				if (DerValue.GetOidName(type) != null) {
					type = DerValue.GetOidName(type);
					known = true;
				}
				if (!known & hexUnknown) {
					value = "#" + StringUtil.ToHex(attribute.RawValue);
				} else {
					value = attribute.Value;
				}
				part = part + (part.Length > 0 ? " " : "") + type + "=" + value;
			}
			if (reverse)
				result = part + (result.Length > 0 ? ", " : "") + result;
			else
				result = result + (result.Length > 0 ? ", " : "") + part;
		}
		return result;
	}
	/// <summary>
	/// Works as a small state machine. Key characters are collected until '=', with spaces skipped.
	/// Value characters, including double quotes, are collected until an unquoted comma or the last
	/// character. For "a=1, b=2" it yields two components, a=1 and b=2, because the space after the
	/// comma is dropped while the next key is read. Text that ends right after '=' adds no final
	/// pair.
	/// </summary>
	public void ParseString(string text) {
		DescriptionBuilder key = new DescriptionBuilder();
		DescriptionBuilder value = new DescriptionBuilder();
		bool inKey = true;
		bool inQuotes = false;
		bool complete = false;
		for (int i = 0; i < text.Length; i++) {
			char ch = text[i];
			if (inKey) {
				if (ch == '=') {
					inKey = false;
				} else if (!(ch == ' ')) {
					key.Append(ch);
				}
			} else {
				if (inQuotes) {
					if (ch == '"') {
						inQuotes = false;
						value.Append(ch);
					} else {
						value.Append(ch);
					}
				} else {
					if (ch == '"') {
						inQuotes = true;
						value.Append(ch);
					} else if (ch == ',') {
						inKey = true;
						complete = true;
					} else {
						value.Append(ch);
					}
				}
				if (i == text.Length - 1) {
					complete = true;
				}
				if (complete) {
					RelativeDistinguishedName rdn = new RelativeDistinguishedName();
					AttributeTypeAndValue attribute = new AttributeTypeAndValue();
					attribute.TypeOid = key.GetText();
					attribute.Value = value.GetText();
					rdn.Attributes.Add(attribute);
					Components.Add(rdn);
					complete = false;
					key = new DescriptionBuilder();
					value = new DescriptionBuilder();
				}
			}
		}
	}
	public static byte[] EncodeString(string text) {
		DistinguishedName name = new DistinguishedName();
		name.ParseString(text);
		AsnBuilder writer = new AsnBuilder();
		name.WriteSequence(writer, 48);
		return writer.GetBytes();
	}
	public static string DecodeToString(byte[] data, bool hexUnknown, bool reverse) {
		DistinguishedName name = new DistinguishedName();
		name.ReadFrom(new Asn1Reader(data));
		return name.FormatName(hexUnknown, reverse);
	}
}
}
