/*
 * Reads and writes an attribute as an OID plus a set of values kept as raw encoded elements.
 * WriteTo emits them in stored order with WriteRaw, without encoding them again, and ToString
 * gives only the OID.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class AttributeValues {
	public string Oid = "";
	public List<byte[]> Values = new List<byte[]>();
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		this.Oid = reader.ReadOid();
		reader.BeginSet();
		while (reader.HasMore()) {
			byte[] value = reader.ReadElement();
			Values.Add(value);
		}
		reader.EndSet();
		reader.EndSequence();
	}
	public void WriteTo(AsnBuilder writer) {
		writer.BeginSequence();
		writer.WriteOid(this.Oid);
		writer.BeginSet();
		for (int i = 0; i < Values.Count; i++) {
			byte[] value = Values[i];
			writer.WriteRaw(value);
		}
		writer.EndSet();
		writer.EndSequence();
	}
	public override string ToString() {
		return Oid;
	}
}
}
