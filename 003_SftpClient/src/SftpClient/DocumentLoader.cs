/*
 * Rebuilds an XML node tree from a binary file. After a two-byte header check, each node is read
 * recursively as length-prefixed strings (qualified name, namespace URI, text), a counted
 * attribute list and a count of child nodes. Every distinct prefix and URI pair seen in element or
 * attribute names is added once to one namespaces list, which every node built by this instance
 * shares and which is never cleared. The parser is reset and then given the finished root.
 */
namespace SftpClient
{
	using System;
	using System.Threading.Tasks;
	
	internal sealed class DocumentLoader
	{
		/// <summary>
		/// Holds NamespaceDeclaration entries, checked for duplicates by RegisterNamespace.
		/// </summary>
		private ItemList namespaces = new ItemList();

		/// <summary>
		/// Reused by every ReadInt32Async call, so one instance must not run two loads at once.
		/// </summary>
		private byte[] intBuffer = new byte[4];

		public async Task LoadFileAsync(XmlStreamParser parser, string path)
		{
			AttributeSet source = null;
			try
			{
				// Any failure here is rethrown as SshException before a read starts; the source is
				// handed on with disposeSource true, so this method owns it.
				source = (AttributeSet)ErrorNotifier.e(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			}
			catch (Exception ex)
			{
				throw new SshException(ex);
			}
			await ProcessDocumentAsync(parser, source, true);
		}

		public async Task ProcessDocumentAsync(XmlStreamParser parser, AttributeSet source, bool disposeSource)
		{
			try
			{
				// The header is checked before the parser is reset, so a file with a wrong header
				// leaves the parser as it was.
				await VerifySignatureAsync(source);
				parser.ResetParser();
				parser.SetTrackElements(true);
				XmlStreamParser target = parser;
				XmlNode root = await ReadNodeAsync(source, parser, null);
				target.SetRootNode(root);
			}
			catch (Exception ex)
			{
				// Every failure, including SshExceptions from the helpers, is wrapped once more in
				// a new SshException.
				throw new SshException(ex);
			}
			finally
			{
				if (disposeSource)
				{
					if (source != null)
					{
						try
						{
							// Runs even when loading fails; an IOException here is swallowed so it
							// cannot replace the error being thrown.
							source.pv();
						}
						catch (System.IO.IOException)
						{
						}
					}
				}
			}
		}

		private async Task VerifySignatureAsync(AttributeSet stream)
		{
			byte[] signature = new byte[2];
			if ((await stream.e(signature, 0, signature.Length)) != signature.Length || signature[0] != 7 || signature[1] != 2)
			{
				throw new SshException(204, "Invalid signature found in file");
			}
		}

		private async Task<XmlNode> ReadNodeAsync(AttributeSet stream, XmlStreamParser parser, XmlNode parent)
		{
			string qualifiedName = await ReadStringAsync(stream);
			string namespaceUri = await ReadStringAsync(stream);
			ElementInfo name = ResolveName(parser, qualifiedName, namespaceUri);
			string text = await ReadStringAsync(stream);
			ItemList attributes = await ReadAttributesAsync(stream, parser);
			XmlNode node = new XmlNode(parent, name, attributes, this.namespaces, 0, 0);
			node.AppendText(text);
			// Children are read depth-first straight after their parent's attributes, so the file
			// must list them in the same order.
			int count = await ReadInt32Async(stream);
			for (int i = 0; i < count; i++)
			{
				XmlNode child = await ReadNodeAsync(stream, parser, node);
				node.AppendChild(child);
			}
			return node;
		}

		private async Task<ItemList> ReadAttributesAsync(AttributeSet stream, XmlStreamParser parser)
		{
			int count = await ReadInt32Async(stream);
			// A negative count is rejected here; zero gives an empty list.
			if (count < 0)
			{
				throw new SshException(204, "Invalid attribute count found in file");
			}
			ItemList list = new ItemList();
			for (int i = 0; i < count; i++)
			{
				XmlAttribute attribute = await ReadAttributeAsync(stream, parser);
				list.Add(attribute);
			}
			return list;
		}

		private async Task<XmlAttribute> ReadAttributeAsync(AttributeSet stream, XmlStreamParser parser)
		{
			string qualifiedName = await ReadStringAsync(stream);
			string namespaceUri = await ReadStringAsync(stream);
			ElementInfo name = ResolveName(parser, qualifiedName, namespaceUri);
			string value = await ReadStringAsync(stream);
			return new XmlAttribute(name.e, name.k, name.c, value);
		}

		private async Task<string> ReadStringAsync(AttributeSet stream)
		{
			int count = await ReadInt32Async(stream);
			// A zero length returns an empty string without reading any further bytes.
			if (count == 0)
			{
				return "";
			}
			if (count < 0)
			{
				throw new SshException(204, "Invalid string length found in file");
			}
			using (System.IO.MemoryStream data = new System.IO.MemoryStream())
			{
				// Reads in chunks of at most 8192 bytes; for a length of 20000 the loop asks for
				// 8192, 8192 and then 3616.
				byte[] chunk = new byte[Math.Min(count, 8192)];
				int remaining = count;
				while (remaining > 0)
				{
					int wanted = Math.Min(remaining, chunk.Length);
					int read = await ReadBlockAsync(stream, chunk, 0, wanted);
					if (read > 0)
					{
						data.Write(chunk, 0, read);
						remaining -= read;
					}
					// A short read means the stream has ended, so the bytes gathered so far are
					// decoded.
					if (read < wanted)
					{
						break;
					}
				}
				byte[] buffer = data.ToArray();
				return StringUtil.z(buffer, 0, buffer.Length);
			}
		}

		private async Task<int> ReadBlockAsync(AttributeSet stream, byte[] buffer, int offset, int count)
		{
			int total = 0;
			// Keeps asking until count bytes arrive or a call returns zero or less, and returns
			// the total it got.
			while (total < count)
			{
				int read = await stream.e(buffer, offset + total, count - total);
				if (read <= 0)
				{
					break;
				}
				total += read;
			}
			return total;
		}

		private ElementInfo ResolveName(XmlStreamParser parser, string qualifiedName, string namespaceUri)
		{
			string localName = qualifiedName;
			int index = qualifiedName.IndexOf(':');
			string prefix = "";
			// Splits only when the colon comes after at least one character; a name without a
			// colon, or starting with one, keeps an empty prefix.
			if (index > 0)
			{
				prefix = StringUtil.P(qualifiedName, 0, index);
				localName = StringUtil.Au(qualifiedName, index + 1);
			}
			RegisterNamespace(prefix, namespaceUri);
			ElementInfo result = new ElementInfo(prefix, localName, namespaceUri, qualifiedName);
			return result;
		}

		private void RegisterNamespace(string prefix, string uri)
		{
			// A linear scan: a pair already present is skipped, and the same prefix with another
			// URI is added as a new entry.
			for (int i = 0; i < namespaces.Count; i++)
			{
				NamespaceDeclaration declaration = (NamespaceDeclaration)namespaces[i];
				if (prefix.Equals(declaration.GetPrefix()) && uri.Equals(declaration.GetUri()))
				{
					return;
				}
			}
			namespaces.Add(new NamespaceDeclaration(uri, prefix));
		}

		private async Task<int> ReadInt32Async(AttributeSet stream)
		{
			// Fewer than four bytes means the file is truncated.
			if ((await ReadBlockAsync(stream, intBuffer, 0, intBuffer.Length)) != intBuffer.Length)
			{
				throw new SshException(204, "Unexpected end of file");
			}
			return StringUtil.b(intBuffer, 0, intBuffer.Length);
		}
	}
}
