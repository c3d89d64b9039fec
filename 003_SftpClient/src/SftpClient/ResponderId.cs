/*
 * Reads a whole response data sequence, not only the responder. It takes an optional version under
 * tag 160, the responder as a name (tag 161) or a key hash (tag 162), a time, the list of
 * SingleResponse entries and optional extensions under tag 161. A responder with any other tag
 * raises SshException 446.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class ResponderId {
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		int tag = reader.PeekTag();
		if (tag == 160) {
			reader.BeginTag(tag);
			Version = reader.ReadInteger();
			reader.EndTag();
			// After the version, the next tag is peeked again so that the responder choice sees
			// the element that follows.
			tag = reader.PeekTag();
		} else {
			Version = 0;
		}
		if (tag == 161) {
			reader.BeginTag(tag);
			ByName = new IssuerName();
			ByName.ReadFrom(reader);
			reader.EndTag();
		} else if (tag == 162) {
			reader.BeginTag(tag);
			ByKeyHash = reader.ReadBytes();
			reader.EndTag();
		} else {
			throw new SshException(446, "Unsupported ResponderID type: " + tag.ToString());
		}
		ResponseTime = reader.ReadGeneralizedTime();
		reader.BeginSequence();
		while (reader.HasMore()) {
			SingleResponse response = new SingleResponse();
			response.ReadFrom(reader);
			Responses.Add(response);
		}
		reader.EndSequence();
		if (reader.HasMore()) {
			tag = reader.PeekTag();
			if (tag == 161) {
				Extensions = new List<X509Extension>();
				reader.BeginTag(tag);
				X509Extension.ReadSequenceInto(reader, Extensions);
				reader.EndTag();
			}
		}
		reader.EndSequence();
	}
	public int Version = 0;
	public IssuerName ByName = null;
	public byte[] ByKeyHash = null;
	public string ResponseTime = "";
	public List<SingleResponse> Responses = new List<SingleResponse>();
	public List<X509Extension> Extensions = null;
}
}
