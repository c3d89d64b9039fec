/*
 * Reads one certificate of several kinds, chosen by the next tag. Tags 160, 161, 162 and 163
 * select the extended, attribute, version-2 attribute and other formats; any other tag is read as
 * an X509Certificate. Only the field for the chosen kind is set.
 */
using System;
namespace SftpClient {
internal sealed class CertificateChoice {
	public X509Certificate Certificate = null;
	public ExtendedCertificate ExtendedCertificate = null;
	public AttributeCertificate AttributeCertificate = null;
	public AttributeCertificateV2 V2AttributeCertificate = null;
	public OtherCertificate OtherFormat = null;
	public void ReadFrom(Asn1Reader reader) {
		int tag = reader.PeekTag();
		if (tag == 160) {
			ExtendedCertificate = new ExtendedCertificate();
			ExtendedCertificate.ReadFrom(reader, tag);
		} else if (tag == 161) {
			// The element is taken with ReadElement and parsed in a separate Asn1Reader.
			// Exceptions from that parse are caught, and AttributeCertificate keeps whatever it
			// had read by then.
			byte[] data = reader.ReadElement();
			try {
				Asn1Reader inner = new Asn1Reader(data);
				this.AttributeCertificate = new AttributeCertificate();
				this.AttributeCertificate.ReadFrom(inner, tag);
			} catch (Exception) {
				
			}
		} else if (tag == 162) {
			V2AttributeCertificate = new AttributeCertificateV2();
			V2AttributeCertificate.ReadFrom(reader, tag);
		} else if (tag == 163) {
			OtherFormat = new OtherCertificate();
			OtherFormat.ReadFrom(reader, tag);
		} else {
			this.Certificate = new X509Certificate();
			this.Certificate.ReadFrom(reader);
		}
	}
}
}
