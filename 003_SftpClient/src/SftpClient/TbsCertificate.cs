/*
 * Reads and writes the signed part of a certificate in a fixed field order. The fields are
 * version, serial, signature algorithm, issuer, validity, subject and key info, then optional
 * issuer and subject unique IDs and extensions. ReadFrom and WriteTo must keep the same order, and
 * X509Certificate calls them for its first field.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class TbsCertificate {
	public int Version = 0;
	public byte[] SerialNumber = SessionBase.emptyBytes;
	public AlgorithmIdentifier3 Signature = new AlgorithmIdentifier3();
	public IssuerName Issuer = new IssuerName();
	public Validity ValidityRange = new Validity();
	public IssuerName Subject = new IssuerName();
	public SubjectPublicKeyInfo SubjectKeyInfo = new SubjectPublicKeyInfo();
	public byte[] IssuerUniqueId = null;
	public byte[] SubjectUniqueId = null;
	public List<X509Extension> Extensions = null;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		int tag = reader.PeekTag();
		// The version sits in an explicit tag 160 wrapper. When the wrapper is absent, Version is
		// 0, and WriteTo leaves the wrapper out whenever Version is 0.
		if (tag == 160) {
			reader.BeginTag(160);
			this.Version = reader.ReadInteger();
			reader.EndTag();
		} else {
			this.Version = 0;
		}
		this.SerialNumber = reader.ReadIntegerBytes();
		this.Signature.ReadFrom(reader);
		Issuer.ReadFrom(reader);
		this.ValidityRange.ReadFrom(reader);
		Subject.ReadFrom(reader);
		SubjectKeyInfo.ReadFrom(reader);
		// Trailing fields may come in any order and may repeat. Tags 129, 130 and 163 are
		// accepted, and any other tag raises SshException 446.
		while (reader.HasMore()) {
			tag = reader.PeekTag();
			if (tag == 129) {
				IssuerUniqueId = reader.ReadBitString();
			} else if (tag == 130) {
				SubjectUniqueId = reader.ReadBitString();
			} else if (tag == 163) {
				reader.BeginTag(tag);
				Extensions = new List<X509Extension>();
				X509Extension.ReadSequenceInto(reader, Extensions);
				reader.EndTag();
			} else {
				throw new SshException(446, "Unsupported TBSCertificate tag " + tag.ToString());
			}
		}
		reader.EndSequence();
	}
	public void WriteTo(AsnBuilder writer) {
		writer.BeginSequence();
		if (this.Version != 0) {
			writer.BeginTag(160);
			writer.WriteInteger(this.Version);
			writer.EndConstructed();
		}
		writer.WriteIntegerBytes(this.SerialNumber);
		this.Signature.WriteTo(writer);
		Issuer.WriteTo(writer);
		this.ValidityRange.WriteTo(writer);
		Subject.WriteTo(writer);
		SubjectKeyInfo.WriteTo(writer);
		if (IssuerUniqueId != null) {
			writer.WriteTaggedBits(129, IssuerUniqueId);
		}
		if (SubjectUniqueId != null) {
			writer.WriteTaggedBits(130, SubjectUniqueId);
		}
		if (Extensions != null) {
			writer.BeginTag(163);
			X509Extension.WriteSequence(Extensions, writer);
			writer.EndConstructed();
		}
		writer.EndSequence();
	}
}
}
