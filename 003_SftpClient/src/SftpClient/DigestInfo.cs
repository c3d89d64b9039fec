/*
 * Decodes a tagged element holding Version, an optional [0] (tag 160) AlgorithmIdentifier4 in
 * Attributes, then Signature and Nonce bytes. Signature exists from construction, so Decode fills
 * it in place.
 */
using System;

namespace SftpClient
{
	internal sealed class DigestInfo
	{
		internal int Version = 0;
		internal AlgorithmIdentifier4 Attributes = null;
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader, int tag)
		{
			reader.Q(tag);
			this.Version = reader.GG();
			if (reader.dl() == 160)
			{
				this.Attributes = new AlgorithmIdentifier4();
				this.Attributes.ReadWithTag(reader, 160);
			}
			Signature.Read(reader);
			this.Nonce = reader.Gl();
			reader.de();
		}

		internal DigestInfo()
		{
		}
		internal AlgorithmIdentifier4 Signature = new AlgorithmIdentifier4();
		internal byte[] Nonce = ICharsetProvider.izg;
	}
}
