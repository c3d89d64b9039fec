/*
 * Reads one certificate status entry: the CertId, a status choice mapped to StatusCode,
 * ThisUpdate, and an optional NextUpdate and extensions.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class SingleResponse {
	public CertId CertificateId = new CertId();
	public int StatusCode;
	public string ThisUpdate = "";
	public string NextUpdate = null;
	public List<X509Extension> Extensions = null;
	public RevokedInfo RevocationInfo = null;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		CertificateId.ReadFrom(reader);
		// StatusCode becomes 0 for tag 128, 1 for tag 161 together with RevocationInfo, and 2 for
		// tag 130. The two empty forms are just entered and left. Any other tag raises
		// SshException 446.
		int tag = reader.PeekTag();
		if (tag == 128) {
			reader.BeginTag(tag);
			reader.EndTag();
			this.StatusCode = 0;
		} else if (tag == 161) {
			this.StatusCode = 1;
			RevocationInfo = new RevokedInfo();
			RevocationInfo.ReadFrom(reader, tag);
		} else if (tag == 130) {
			reader.BeginTag(tag);
			reader.EndTag();
			this.StatusCode = 2;
		} else {
			throw new SshException(446, "Unsupported CertStatus type " + tag.ToString());
		}
		this.ThisUpdate = reader.ReadGeneralizedTime();
		if (reader.HasMore()) {
			tag = reader.PeekTag();
			if (tag == 160) {
				reader.BeginTag(tag);
				NextUpdate = reader.ReadGeneralizedTime();
				reader.EndTag();
			}
			// The tag is peeked again only if more content remains, so extensions under tag 161
			// are read whether or not NextUpdate was present.
			if (reader.HasMore()) {
				tag = reader.PeekTag();
			}
			if (tag == 161) {
				reader.BeginTag(tag);
				Extensions = new List<X509Extension>();
				X509Extension.ReadSequenceInto(reader, Extensions);
				reader.EndTag();
			}
		}
		reader.EndSequence();
	}
}
}
