/*
 * Decodes a sequence of ContentInfo3 values into Items in order until reader.dR() returns false;
 * no elements leave Items empty.
 */
using System.Collections.Generic;

namespace SftpClient
{
	internal sealed class ContentInfoSequence
	{
		internal List<ContentInfo3> Items = new List<ContentInfo3>();
		internal ContentInfoSequence()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			while (reader.dR())
			{
				ContentInfo3 item = new ContentInfo3();
				item.Decode(reader);
				Items.Add(item);
			}
			reader.dm();
		}
	}
}
