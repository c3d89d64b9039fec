/*
 * Reads the body of a revocation list: an optional version, signature algorithm, issuer and
 * this-update time. After these come an optional next-update time, revoked entries and extensions,
 * each looked for only while content remains.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class TbsCertList {
	public int Version = -1;
	public AlgorithmIdentifier3 Signature = new AlgorithmIdentifier3();
	public IssuerName Issuer = new IssuerName();
	public AsnTime ThisUpdate = new AsnTime();
	public AsnTime NextUpdate = null;
	public List<RevokedCertificate> RevokedCertificates = null;
	public List<X509Extension> Extensions = null;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		int tag = reader.PeekTag();
		// Version stays -1 when absent, so a missing version can be told apart from a version of
		// 0.
		if (tag == 2) {
			this.Version = reader.ReadInteger();
		}
		Signature.ReadFrom(reader);
		this.Issuer.ReadFrom(reader);
		ThisUpdate = reader.ReadTime();
		if (reader.HasMore()) {
			tag = reader.PeekTag();
			// Only tags 23 and 24 are taken as the next-update time. Any other element moves on to
			// the revoked-entry check.
			if (tag == 23 || tag == 24) {
				NextUpdate = reader.ReadTime();
			}
			if (reader.HasMore()) {
				tag = reader.PeekTag();
				if (tag == 48) {
					RevokedCertificates = new List<RevokedCertificate>();
					reader.BeginSequence();
					while (reader.HasMore()) {
						RevokedCertificate entry = new RevokedCertificate();
						entry.ReadFrom(reader);
						RevokedCertificates.Add(entry);
					}
					reader.EndSequence();
				}
				if (reader.HasMore()) {
					tag = reader.PeekTag();
					if (tag == 160) {
						reader.BeginTag(tag);
						Extensions = new List<X509Extension>();
						X509Extension.ReadSequenceInto(reader, Extensions);
						reader.EndTag();
					}
				}
			}
		}
		reader.EndSequence();
	}
}
}
