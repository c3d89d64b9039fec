/*
 * Reads and writes an algorithm identifier: an object identifier string followed by optional
 * parameters, framed by a tag that defaults to 48 (a SEQUENCE). On read, the raw parameter bytes
 * are kept in parameters and, for three recognised OID cases, are also parsed into a typed object
 * in parsedParameters. On write, only a CertificateOptions held for 1.2.840.113549.1.1.10 is
 * re-encoded into parameters before output, so the two fields can differ until WriteWithTag runs.
 */
namespace SftpClient
{
	using System;
	using nsoftware.RaldaRix;
	internal sealed class AlgorithmIdentifier4
	{
		public void Read(BerStreamReader reader)
		{
			this.ReadWithTag(reader, 48);
		}
		public void ReadWithTag(BerStreamReader reader, int tag)
		{
			reader.Q(tag);
			this.algorithm = reader.GY();
			// When reader.dR() returns false, parameters becomes null, and WriteWithTag then
			// writes nothing after the OID.
			if (reader.dR())
			{
				// Tag 5 is the ASN.1 NULL type; it is consumed with Gv and recorded as
				// ICharsetProvider.izg instead of null.
				if (reader.dl() == 5)
				{
					reader.Gv();
					this.parameters = ICharsetProvider.izg;
				}
				else
				{
					// Raw bytes are kept for every other tag; for OIDs outside the three cases
					// below, parsedParameters stays null.
					this.parameters = reader.dw();
					if (this.algorithm.Equals("1.2.840.113549.1.1.10"))
					{
						CertificateOptions options = new CertificateOptions();
						options.Decode(new BerStreamReader(this.parameters));
						this.parsedParameters = options;
					}
					else if (this.algorithm.Equals("1.2.840.113549.1.5.13"))
					{
						Pbes2Parameters2 pbes2 = new Pbes2Parameters2();
						pbes2.Read(new BerStreamReader(this.parameters));
						this.parsedParameters = pbes2;
					}
					else if (this.algorithm.Equals("1.2.840.113549.1.12.1.1") || this.algorithm.Equals("1.2.840.113549.1.12.1.2") || this.algorithm.Equals("1.2.840.113549.1.12.1.3") || this.algorithm.Equals("1.2.840.113549.1.12.1.4") || this.algorithm.Equals("1.2.840.113549.1.12.1.5") || this.algorithm.Equals("1.2.840.113549.1.12.1.6"))
					{
						Pkcs12PbeParameters pkcs12 = new Pkcs12PbeParameters();
						pkcs12.Read(new BerStreamReader(this.parameters));
						this.parsedParameters = pkcs12;
					}
				}
			}
			else
			{
				this.parameters = null;
			}
			reader.de();
		}
		public void Write(DerStreamWriter writer)
		{
			this.WriteWithTag(writer, 48);
		}
		public void WriteWithTag(DerStreamWriter writer, int tag)
		{
			writer.o(tag);
			writer.Kw(this.algorithm);
			// Parsed PBES2 or PKCS#12 objects are not re-encoded; their parameters keep the bytes
			// that were read.
			if (this.parsedParameters != null)
			{
				DerStreamWriter parameterWriter = new DerStreamWriter();
				if (this.algorithm.Equals("1.2.840.113549.1.1.10"))
				{
					if (this.parsedParameters is CertificateOptions)
					{
						((CertificateOptions)this.parsedParameters).Encode(parameterWriter);
					}
					this.parameters = parameterWriter.e();
				}
			}
			// A null array adds nothing, a zero-length array takes the writer.r() path, and any
			// other array goes through writer.a.
			if (this.parameters != null)
			{
				if (this.parameters.Length == 0)
				{
					writer.r();
				}
				else
				{
					writer.a(this.parameters);
				}
			}
			writer.L();
		}
		public string algorithm = "";
		public byte[] parameters = null;
		public object parsedParameters = null;
	}
}
