/*
 * Reads and writes an algorithm identifier: an OID followed by optional parameters. On read, the
 * parameters are kept as raw bytes and, for three groups of OIDs, are also decoded into
 * RsaPssParameters, Pbes2Parameters or SaltAndIterations, which are stored in DecodedParameters.
 * On write, RsaPssParameters are encoded again first, so changes made to DecodedParameters reach
 * the output.
 */
using System;
using System.Text;
namespace SftpClient {
internal sealed class AlgorithmIdentifier3 {
	public string Algorithm = "";
	public byte[] Parameters = null;
	public object DecodedParameters = null;
	public void ReadFrom(Asn1Reader reader) {
		ReadFromTagged(reader, 48);
	}
	/// <summary>
	/// Parameters has three states that WriteTagged reproduces: null when nothing follows the OID,
	/// empty when a NULL element (tag 5) follows, and the raw element bytes otherwise.
	/// </summary>
	public void ReadFromTagged(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		Algorithm = reader.ReadOid();
		if (reader.HasMore()) {
			if (reader.PeekTag() == 5) {
				reader.ReadNull();
				this.Parameters = SessionBase.emptyBytes;
			}
			else {
				this.Parameters = reader.ReadElement();
				if (Algorithm.Equals("1.2.840.113549.1.1.10")) {
					RsaPssParameters pss = new RsaPssParameters();
					pss.Decode(new Asn1Reader(this.Parameters));
					DecodedParameters = pss;
				}
				else if (Algorithm.Equals("1.2.840.113549.1.5.13")) {
					Pbes2Parameters pbes2 = new Pbes2Parameters();
					pbes2.Decode(new Asn1Reader(this.Parameters));
					DecodedParameters = pbes2;
				}
				else if (Algorithm.Equals("1.2.840.113549.1.12.1.1") || Algorithm.Equals("1.2.840.113549.1.12.1.2") || Algorithm.Equals("1.2.840.113549.1.12.1.3") || Algorithm.Equals("1.2.840.113549.1.12.1.4") || Algorithm.Equals("1.2.840.113549.1.12.1.5") || Algorithm.Equals("1.2.840.113549.1.12.1.6")) {
					SaltAndIterations pbe = new SaltAndIterations();
					pbe.Decode(new Asn1Reader(this.Parameters));
					DecodedParameters = pbe;
				}
			}
		} else {
			this.Parameters = null;
		}
		reader.EndTag();
	}
	public void WriteTo(AsnBuilder writer) {
		WriteTagged(writer, 48);
	}
	/// <summary>
	/// A null Parameters writes no parameter element and an empty one writes NULL. For the OID
	/// paired with RsaPssParameters, the bytes are first rebuilt from DecodedParameters.
	/// </summary>
	public void WriteTagged(AsnBuilder writer, int tag) {
		writer.BeginTag(tag);
		writer.WriteOid(Algorithm);
		if (DecodedParameters != null) {
			AsnBuilder encoder = new AsnBuilder();
			if (Algorithm.Equals("1.2.840.113549.1.1.10")) {
				if (DecodedParameters is RsaPssParameters) ((RsaPssParameters)DecodedParameters).Encode(encoder);
				this.Parameters = encoder.GetBytes();
			}
		}
		if (this.Parameters != null) {
			if (this.Parameters.Length == 0) {
				writer.WriteNull();
			} else {
				writer.WriteRaw(this.Parameters);
			}
		}
		writer.EndConstructed();
	}
}
}
