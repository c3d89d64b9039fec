using System;
using System.Collections.Generic;

namespace SftpClient
{
	/// <summary>
	/// Decoded form of a [1] recipient structure: version, [0] originator, optional [1] content, algorithm,
	/// then a SEQUENCE of recipients.
	/// </summary>
	internal sealed class RecipientInfoSet
	{
		internal int Version = 3;
		internal OriginatorInfo2 Originator = new OriginatorInfo2();
		internal byte[] Content = null;
		internal AlgorithmIdentifier4 UnprotectedAttrs = new AlgorithmIdentifier4();
		internal List<RecipientInfoEntry> Recipients = new List<RecipientInfoEntry>();
		internal RecipientInfoSet()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader, int tag)
		{
			reader.Q(tag);
			Version = reader.GG();
			// The originator is wrapped in an explicit [0], so the wrapper is opened and closed
			// around the CHOICE.
			reader.Q(160);
			Originator.Decode(reader);
			reader.de();
			// The content, when present, is likewise under an explicit [1] wrapper.
			if (reader.dl() == 161)
			{
				reader.Q(161);
				Content = reader.dz();
				reader.de();
			}
			UnprotectedAttrs.Read(reader);
			reader.dk();
			// Reads recipients until the inner sequence runs out; an empty sequence leaves the
			// list empty.
			while (reader.dR())
			{
				RecipientInfoEntry entry = new RecipientInfoEntry();
				entry.Decode(reader);
				Recipients.Add(entry);
			}
			reader.dm();
			reader.de();
		}
	}
}
