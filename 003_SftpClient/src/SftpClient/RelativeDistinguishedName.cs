/*
 * Holds the attributes of one name component, read from and written to a set in list order.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class RelativeDistinguishedName {
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSet();
		while (reader.HasMore()) {
			AttributeTypeAndValue attribute = new AttributeTypeAndValue();
			attribute.ReadFrom(reader);
			Attributes.Add(attribute);
		}
		reader.EndSet();
	}
	public List<AttributeTypeAndValue> Attributes = new List<AttributeTypeAndValue>();
	public void WriteTo(AsnBuilder writer) {
		writer.BeginSet();
		for (int i = 0; i < Attributes.Count; i++) {
			AttributeTypeAndValue attribute = Attributes[i];
			attribute.WriteTo(writer);
		}
		writer.EndSet();
	}
	/// <summary>
	/// Comparison ignores attribute order. The counts must be equal, and each attribute here must
	/// equal some attribute of the other under AttributeTypeAndValue.Equals, which also compares
	/// the recorded string tags. Every pair may be checked, so the cost grows with the square of
	/// the count.
	/// </summary>
	public override bool Equals(object obj) {
		if (!(obj is RelativeDistinguishedName)) return false;
		if ((object)this == obj) return true;
		RelativeDistinguishedName other = (RelativeDistinguishedName)obj;
		int count = Attributes.Count;
		if (!(count == other.Attributes.Count)) {
			return false;
		} else {
			for (int i = 0; i < count; i++) {
				AttributeTypeAndValue attribute = Attributes[i];
				bool found = false;
				for (int j = 0; j < count; j++) {
					if (attribute.Equals(other.Attributes[j])) {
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
	}
}
}
