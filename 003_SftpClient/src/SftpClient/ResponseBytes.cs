/*
 * Reads a response type OID and accepts only the one listed here, parsing the content under tag 4
 * as a BasicOcspResponse. Any other type raises SshException 446.
 */
using System;
namespace SftpClient {
internal sealed class ResponseBytes {
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		ResponseType = reader.ReadOid();
		if (ResponseType.Equals("1.3.6.1.5.5.7.48.1.1")) {
			reader.BeginTag(4);
			BasicResponse.ReadFrom(reader);
			reader.EndTag();
		} else {
			throw new SshException(446, "Unsupported OCSP response type: " + ResponseType);
		}
		reader.EndSequence();
	}
	public string ResponseType = "";
	public BasicOcspResponse BasicResponse = new BasicOcspResponse();
}
}
