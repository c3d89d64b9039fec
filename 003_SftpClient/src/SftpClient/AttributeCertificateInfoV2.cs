/*
 * Parses a version-2 attribute certificate body. It reads a required version, holder, issuer,
 * signature algorithm, serial, validity and attributes, followed by an optional issuer unique ID
 * and optional extensions.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class AttributeCertificateInfoV2 {
	public int Version = 1;
	public V2Holder Holder = new V2Holder();
	public V2Issuer Issuer = new V2Issuer();
	public AlgorithmIdentifier3 Signature = new AlgorithmIdentifier3();
	public byte[] SerialNumber = SessionBase.emptyBytes;
	public ValidityPeriod ValidityPeriod = new ValidityPeriod();
	public UnprotectedAttributes Attributes = new UnprotectedAttributes(48);
	public byte[] IssuerUniqueId = null;
	public List<X509Extension> Extensions = null;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		this.Version = reader.ReadInteger();
		this.Holder.ReadFrom(reader);
		this.Issuer.ReadFrom(reader);
		this.Signature.ReadFrom(reader);
		this.SerialNumber = reader.ReadBytes();
		this.ValidityPeriod.ReadFrom(reader);
		this.Attributes.Decode(reader);
		// Each optional trailer is taken only when it comes next with its expected tag, 3 and then
		// 48. Any other element is not consumed here.
		if (reader.HasMore() && reader.PeekTag() == 3) {
			this.IssuerUniqueId = reader.ReadBitString();
		}
		if (reader.HasMore() && reader.PeekTag() == 48) {
			this.Extensions = new List<X509Extension>();
			X509Extension.ReadSequenceInto(reader, Extensions);
		}
		reader.EndSequence();
	}
}
}
