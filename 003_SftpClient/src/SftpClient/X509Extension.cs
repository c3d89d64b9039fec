/*
 * Reads and writes certificate extensions, singly and as lists under a chosen tag.
 * ReadSequenceInto and WriteSequence use tag 48.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class X509Extension {
	public string ExtensionId = "";
	public bool Critical = false;
	public byte[] Value = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		this.ExtensionId = reader.ReadOid();
		// The critical flag is optional: it is read only when the next tag is 1 and otherwise
		// defaults to false. WriteTo writes it only when it is true, so a stored false is left
		// out.
		int tag = reader.PeekTag();
		if (tag == 1) {
			Critical = reader.ReadBoolean();
		} else {
			Critical = false;
		}
		Value = reader.ReadBytes();
		reader.EndSequence();
	}
	public void WriteTo(AsnBuilder writer) {
		writer.BeginSequence();
		writer.WriteOid(this.ExtensionId);
		if (Critical) {
			writer.WriteBoolean(true);
		}
		writer.WriteOctetString(Value);
		writer.EndSequence();
	}
	public static void ReadSequenceInto(Asn1Reader reader, List<X509Extension> extensions) {
		ReadTaggedInto(reader, 48, extensions);
	}
	/// <summary>
	/// Appends entries to the caller's list rather than replacing it, reading until the tagged
	/// container is exhausted. Every caller here creates a new list first.
	/// </summary>
	public static void ReadTaggedInto(Asn1Reader reader, int tag, List<X509Extension> extensions) {
		reader.BeginTag(tag);
		while (reader.HasMore()) {
			X509Extension extension = new X509Extension();
			extension.ReadFrom(reader);
			extensions.Add(extension);
		}
		reader.EndTag();
	}
	public static void WriteSequence(List<X509Extension> extensions, AsnBuilder writer) {
		WriteTagged(extensions, 48, writer);
	}
	public static void WriteTagged(List<X509Extension> extensions, int tag, AsnBuilder writer) {
		writer.BeginTag(tag);
		for (int i = 0; i < extensions.Count; i++) {
			X509Extension extension = extensions[i];
			extension.WriteTo(writer);
		}
		writer.EndConstructed();
	}
}
}
