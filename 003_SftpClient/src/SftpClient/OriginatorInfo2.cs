/*
 * Decodes a three-way choice by the next tag: 128 ([0] primitive) fills Identifier, 161 ([1]
 * constructed) fills Origin through OriginatorPublicKey2, and any other tag fills Fallback. One
 * field ends non-null.
 */
namespace SftpClient
{
	internal sealed class OriginatorInfo2
	{
		internal IssuerAndSerialNumber2 Fallback = null;
		internal byte[] Identifier = null;
		internal OriginatorPublicKey2 Origin = null;
		internal OriginatorInfo2()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			int tag = reader.dl();
			if (tag == 128)
			{
				Identifier = reader.dz();
			}
			else if (tag == 161)
			{
				Origin = new OriginatorPublicKey2();
				Origin.Decode(reader, tag);
			}
			else
			{
				this.Fallback = new IssuerAndSerialNumber2();
				this.Fallback.Read(reader);
			}
		}
	}
}
