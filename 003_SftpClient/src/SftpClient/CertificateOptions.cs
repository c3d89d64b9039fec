/*
 * Decodes and encodes a structure of up to four optional fields tagged [0] to [3] (tag bytes 160
 * to 163, context-specific constructed). Decode loops while reader.dR() is true and dispatches on
 * the value of reader.dl(); Encode writes only the fields that are set, in tag order, each between
 * writer.o(tag) and writer.L().
 */
namespace SftpClient
{
	internal sealed class CertificateOptions
	{
		internal AlgorithmIdentifier4 FirstSet = null;
		internal AlgorithmIdentifier4 SecondSet = null;
		/// <summary>
		/// 20 acts as the default: Encode skips [2] when Serial is 20, and Decode keeps 20 when [2]
		/// is absent, so a round trip yields 20 either way.
		/// </summary>
		internal int Serial = 20;
		internal byte[] Signature = null;
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			while (reader.dR())
			{
				int tag = reader.dl();
				reader.Q(tag);
				switch (tag)
				{
				case 160:
				{
					FirstSet = new AlgorithmIdentifier4();
					FirstSet.Read(reader);
					break;
				}
				case 161:
				{
					SecondSet = new AlgorithmIdentifier4();
					SecondSet.Read(reader);
					break;
				}
				case 162:
				{
					this.Serial = reader.GG();
					break;
				}
				case 163:
				{
					this.Signature = reader.dz();
					break;
				}
				}
				reader.de();
			}
			reader.dm();
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Encode(DerStreamWriter writer)
		{
			writer.M();
			if (FirstSet != null)
			{
				writer.o(160);
				FirstSet.Write(writer);
				writer.L();
			}
			if (SecondSet != null)
			{
				writer.o(161);
				SecondSet.Write(writer);
				writer.L();
			}
			if (!(this.Serial == 20))
			{
				writer.o(162);
				writer.I(this.Serial);
				writer.L();
			}
			if (this.Signature != null)
			{
				writer.o(163);
				writer.b(2, this.Signature);
				writer.L();
			}
			writer.g();
		}
	}
}
