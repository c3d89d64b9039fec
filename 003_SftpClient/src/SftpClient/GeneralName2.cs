/*
 * Reads one name of a tagged choice into the matching field, leaving the other fields null, and
 * also reads whole lists of such names. Tags 129, 130 and 134 give IA5 text, 135 gives a string
 * and 136 an OID. Tags 160, 163 and 165 are handed to OtherName, EdiPartyName and X400Address. Any
 * other tag raises SshException 446.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class GeneralName2 {
	public OtherName OtherName = null;
	public string Rfc822Name = null;
	public string DnsName = null;
	public EdiPartyName EdiName = null;
	public IssuerName DirectoryName = null;
	public X400Address X400Name = null;
	public string UniformResourceId = null;
	public string IpAddress = null;
	public string RegisteredId = null;
	public void ReadFrom(Asn1Reader reader) {
		int tag = reader.PeekTag();
		switch (tag) {
		case 160:
			this.OtherName = new OtherName();
			this.OtherName.ReadFrom(reader, tag);
			break;
		case 129:
			this.Rfc822Name = reader.ReadIa5String();
			break;
		case 130:
			this.DnsName = reader.ReadIa5String();
			break;
		case 163:
			this.EdiName = new EdiPartyName();
			this.EdiName.ReadFrom(reader, tag);
			break;
		case 164:
			// Tag 164 is an explicit wrapper: it is entered here, and the IssuerName inside reads
			// its own sequence.
			reader.BeginTag(tag);
			this.DirectoryName = new IssuerName();
			this.DirectoryName.ReadFrom(reader);
			reader.EndTag();
			break;
		case 165:
			this.X400Name = new X400Address();
			this.X400Name.ReadFrom(reader, tag);
			break;
		case 134:
			this.UniformResourceId = reader.ReadIa5String();
			break;
		case 135:
			this.IpAddress = reader.ReadString();
			break;
		case 136:
			this.RegisteredId = reader.ReadOid();
			break;
		default:
			throw new SshException(446, "Unsupported GeneralName tag " + tag.ToString());
		}
	}
	public static void ReadSequenceOf(Asn1Reader reader, List<GeneralName2> names) {
		ReadTaggedOf(reader, 48, names);
	}
	/// <summary>
	/// Appends names to the caller's list until the container under tag is exhausted.
	/// ReadSequenceOf uses tag 48.
	/// </summary>
	public static void ReadTaggedOf(Asn1Reader reader, int tag, List<GeneralName2> names) {
		reader.BeginTag(tag);
		while (reader.HasMore()) {
			GeneralName2 name = new GeneralName2();
			name.ReadFrom(reader);
			names.Add(name);
		}
		reader.EndTag();
	}
}
}
