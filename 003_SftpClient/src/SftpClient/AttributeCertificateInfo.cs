/*
 * Parses a version-1 attribute certificate body in field order. The fields are an optional
 * version, then a subject that is either a base certificate reference or a list of names, then
 * issuer names, signature algorithm, serial, validity and attributes. After these, any mix of
 * issuer unique ID and extensions may follow until the sequence ends. An unexpected subject tag or
 * trailing tag raises SshException 446.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class AttributeCertificateInfo {
	public int Version = 0;
	public IssuerSerial2 BaseCertificate = null;
	public List<GeneralName2> EntityNames = null;
	public List<GeneralName2> IssuerNames = new List<GeneralName2>();
	public AlgorithmIdentifier3 Signature = new AlgorithmIdentifier3();
	public byte[] SerialNumber = SessionBase.emptyBytes;
	public ValidityPeriod ValidityPeriod = new ValidityPeriod();
	public UnprotectedAttributes Attributes = new UnprotectedAttributes(48);
	public byte[] IssuerUniqueId = null;
	public List<X509Extension> Extensions = null;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		// Version is read only when the next tag is 2. Otherwise it stays 0 and the peeked element
		// is treated as the subject.
		int tag = reader.PeekTag();
		if (tag == 2) {
			this.Version = reader.ReadInteger();
		} else {
			this.Version = 0;
		}
		tag = reader.PeekTag();
		// The subject wrapper is entered before the choice is made. Inside tag 160, IssuerSerial2
		// opens its own inner tag 48; tag 161 holds the names directly.
		reader.BeginTag(tag);
		if (tag == 160) {
			BaseCertificate = new IssuerSerial2();
			BaseCertificate.ReadFrom(reader);
		}
		else if (tag == 161) {
			EntityNames = new List<GeneralName2>();
			GeneralName2.ReadSequenceOf(reader, EntityNames);
		}
		else {
			throw new SshException(446, "Unsupported subject CHOICE tag " + tag.ToString());
		}
		reader.EndTag();
		GeneralName2.ReadSequenceOf(reader, this.IssuerNames);
		this.Signature.ReadFrom(reader);
		this.SerialNumber = reader.ReadBytes();
		this.ValidityPeriod.ReadFrom(reader);
		this.Attributes.Decode(reader);
		while (reader.HasMore()) {
			tag = reader.PeekTag();
			if (tag == 3) {
				this.IssuerUniqueId = reader.ReadBitString();
			} else if (tag == 48) {
				this.Extensions = new List<X509Extension>();
				X509Extension.ReadSequenceInto(reader, Extensions);
			} else {
				throw new SshException(446, "Unsupported AttributeCertificateInfoV1 tag " + tag.ToString());
			}
		}
		reader.EndSequence();
	}
}
}
