/*
 * Defines ASN.1 structures for signed-data messages, certificates, extensions, general names and
 * RSA and EC private keys, plus a small expiring cache of byte-keyed entries. To write, each
 * structure encodes its children in field order into a fresh Asn1Codec, wraps that block with its
 * own tag and hands it to the caller's codec. To decode, DecodeContent reads the children in the
 * same order, returns the current offset as soon as a child reports isComplete false, and calls
 * MarkEnd once every child is read. Optional fields are found by peeking at the next tag byte. A
 * SetTopLevel flag on the child then decides whether that child is decoded and written.
 * CertificateCache2 keeps CacheEntry objects under a string id derived from their key bytes and
 * prunes them when it grows past its limit.
 */
namespace SftpClient
{

/// <summary>
/// A single signer record, encoded as a SEQUENCE. Version decides which identifier field is used:
/// version 1 uses Sid and version 3 uses IssuerAndSerial. The signed and unsigned attribute blocks
/// are optional and are detected by their tag byte.
/// </summary>
internal sealed class SignerInfoEntry : Asn1Object
{
	internal VersionNumber2 Version = new VersionNumber2();
	internal Asn1ByteValue Sid = new Asn1ByteValue();
	internal ImplicitContextValue IssuerAndSerial = new ImplicitContextValue();
	internal DigestAlgorithmIdentifier2 DigestAlgorithm = new DigestAlgorithmIdentifier2();
	/// <summary>
	/// SignedAttrs starts disabled. Decoding enables it only when the byte after the digest
	/// algorithm is exactly 160.
	/// </summary>
	internal Asn1OptionalExplicitValue SignedAttrs = new Asn1OptionalExplicitValue();
	internal AlgorithmIdentifier8 SignatureAlgorithm = new DigestAlgorithmIdentifier2();
	internal EndOfContents Signature = new EndOfContents();
	internal Asn1Wrapper UnsignedAttrs = new Asn1Wrapper();
	/// <summary>
	/// Parsed form of the signed attributes. DecodeContent fills it once from SignedAttrs. WriteTo
	/// writes its bytes only when SignedAttrs is disabled.
	/// </summary>
	public AttributeSet2 SignedAttributesBlock = null;
	public AttributeSet2 UnsignedAttributesBlock = null;
	/// <summary>
	/// Records that the optional-tag peek has already run, so a resumed decode does not peek again
	/// at a later offset and reach a different decision.
	/// </summary>
	private bool signedAttrsChecked = false;
	private bool unsignedAttrsChecked = false;
	public SignerInfoEntry() : base()
	{
		// 48 is the universal constructed SEQUENCE tag. 160 and 161 are the context-specific
		// constructed tags [0] and [1].
		this.tag = 48;
		this.SignedAttrs.SetTopLevel(false);
		this.UnsignedAttrs.SetTopLevel(false);
		this.SignedAttrs.tag = 160;
		this.UnsignedAttrs.tag = 161;
	}

	public override void WriteTo(Asn1Codec output)
	{
		// The children go into a private codec first, so the whole content can be wrapped with
		// this object's tag and length in one block.
		Asn1Codec encoder = new Asn1Codec();
		this.Version.WriteTo(encoder);
		// Only versions 1 and 3 write an identifier. Any other value writes the version followed
		// directly by the digest algorithm.
		if (this.Version.value == 1)
		{
			this.Sid.WriteTo(encoder);
		}
		else if (this.Version.value == 3)
		{
			// 128 is the context-specific primitive tag [0]. It is reapplied on every write.
			this.IssuerAndSerial.tag = 128;
			this.IssuerAndSerial.WriteTo(encoder);
		}
		this.DigestAlgorithm.WriteTo(encoder);
		// An enabled SignedAttrs field takes priority. The parsed block is written raw only when
		// the tagged field is disabled and a block exists. With neither present, nothing is
		// written between the digest algorithm and the signature algorithm.
		if (this.SignedAttrs.IsTopLevel())
		{
			this.SignedAttrs.SetTag(160);
			this.SignedAttrs.WriteTo(encoder);
		}
		else if (this.SignedAttributesBlock != null)
		{
			encoder.WriteRaw(this.SignedAttributesBlock.ToBytes());
		}
		this.SignatureAlgorithm.WriteTo(encoder);
		this.Signature.WriteTo(encoder);
		if (this.UnsignedAttrs.IsTopLevel())
		{
			this.UnsignedAttrs.SetTag(161);
			this.UnsignedAttrs.WriteTo(encoder);
		}
		else if (this.UnsignedAttributesBlock != null)
		{
			encoder.WriteRaw(this.UnsignedAttributesBlock.ToBytes());
		}
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	/// <summary>
	/// Decoding can be resumed. A child that is already complete is skipped. A child left
	/// incomplete makes the method return the offset reached, so a later call with more bytes
	/// carries on from that child. The earlier fields keep their decoded values in the meantime.
	/// </summary>
	protected internal override int DecodeContent(byte[] data, int offset)
	{
		if (!this.Version.isComplete)
		{
			offset = this.Version.DecodeFrom(data, offset);
			if (!this.Version.isComplete)
			{
				return offset;
			}

		}

		if (this.Version.value == 1)
		{
			if (!this.Sid.isComplete)
			{
				offset = this.Sid.DecodeFrom(data, offset);
				if (!this.Sid.isComplete)
				{
					return offset;
				}

			}

		}
		else if (this.Version.value == 3)
		{
			if (!this.IssuerAndSerial.isComplete)
			{
				offset = this.IssuerAndSerial.DecodeFrom(data, offset);
				if (!this.IssuerAndSerial.isComplete)
				{
					return offset;
				}

			}

		}
		else
		{
			// Decoding rejects every version other than 1 and 3 with error 446, even though
			// WriteTo accepts any value.
			throw new EngineException(446, "not supported version number");
		}

		if (!this.DigestAlgorithm.isComplete)
		{
			offset = this.DigestAlgorithm.DecodeFrom(data, offset);

			if (!this.DigestAlgorithm.isComplete)
			{
				return offset;
			}

		}

		// The peek needs one byte at offset. Without it, the method returns and leaves
		// signedAttrsChecked false, instead of deciding that the field is absent.
		if (!this.signedAttrsChecked)
		{
			if (!(offset < data.Length))
			{
				return offset;
			}

			this.ReadSignedFlag(data, offset);
		}

		if (this.SignedAttrs.IsTopLevel())
		{
			if (!this.SignedAttrs.isComplete)
			{
				offset = this.SignedAttrs.DecodeFrom(data, offset);
				if (!this.SignedAttrs.isComplete)
				{
					return offset;
				}

			}

		}

		if (!this.SignatureAlgorithm.isComplete)
		{
			offset = this.SignatureAlgorithm.DecodeFrom(data, offset);

			if (!this.SignatureAlgorithm.isComplete)
			{
				return offset;
			}

		}

		if (!this.Signature.isComplete)
		{
			offset = this.Signature.DecodeFrom(data, offset);

			if (!this.Signature.isComplete)
			{
				return offset;
			}

		}

		// Unsigned attributes come last. If the data ends right after the signature, they are
		// skipped and the entry completes without them.
		if (offset < data.Length)
		{
			if (!this.unsignedAttrsChecked)
			{
				this.ReadUnsignedFlag(data, offset);
			}

			if (this.UnsignedAttrs.IsTopLevel())
			{
				if (!this.UnsignedAttrs.isComplete)
				{
					offset = this.UnsignedAttrs.DecodeFrom(data, offset);
					if (!this.UnsignedAttrs.isComplete)
					{
						return offset;
					}

				}

			}

		}

		// The attribute blocks are built after MarkEnd, from the encoded bytes of the completed
		// tagged fields. The null check keeps a repeated call from rebuilding them.
		offset = this.MarkEnd(data, offset);
		if (this.SignedAttrs.IsTopLevel() && this.SignedAttrs.isComplete && this.SignedAttributesBlock == null)
		{
			this.SignedAttributesBlock = new AttributeSet2(160);
			this.SignedAttributesBlock.Read(new BerStreamReader(this.SignedAttrs.GetEncoded()));
		}

		if (this.UnsignedAttrs.IsTopLevel() && this.UnsignedAttrs.isComplete && this.UnsignedAttributesBlock == null)
		{
			this.UnsignedAttributesBlock = new AttributeSet2(161);
			this.UnsignedAttributesBlock.Read(new BerStreamReader(this.UnsignedAttrs.GetEncoded()));
		}

		return offset;
	}

	protected internal void ReadSignedFlag(byte[] data, int offset)
	{
		// Only an exact 160 enables SignedAttrs. Any other byte is taken as the start of the
		// signature algorithm.
		if (this.ReadByte(data, offset) == 160)
		{
			this.SignedAttrs.SetTopLevel(true);
		}
		else
		{
			this.SignedAttrs.SetTopLevel(false);
		}

		this.signedAttrsChecked = true;
	}

	protected internal void ReadUnsignedFlag(byte[] data, int offset)
	{
		// This check masks with 160 rather than comparing exactly. For example, 0xA1 & 0xA0 gives
		// 0xA0, so the field is enabled, while 0x30 & 0xA0 gives 0x20, so it stays disabled.
		if ((this.ReadByte(data, offset) & 160) == 160)
		{
			this.UnsignedAttrs.SetTopLevel(true);
		}
		else
		{
			this.UnsignedAttrs.SetTopLevel(false);
		}

		this.unsignedAttrsChecked = true;
	}

}

/// <summary>
/// A SET, tag 49, of signer records. CreateElement supplies a new SignerInfoEntry for each element
/// decoded by the base collection.
/// </summary>
internal sealed class SignerInfoSet2 : Asn1Collection
{
	public SignerInfoSet2() : base()
	{
		this.tag = 49;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		for (int index = 0; index < this.elements.Count; index++)
		{
			// Writing throws error 222 at the first element that is not a SignerInfoEntry.
			// Elements before it sit only in the private codec, so nothing reaches output.
			if (!(this.elements[index] is SignerInfoEntry))
				throw new EngineException(222, "Type validation error in SignerInfos.");
			((SignerInfoEntry)this.elements[index]).WriteTo(encoder);
		}
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override Asn1Object CreateElement()
	{
		return new SignerInfoEntry();
	}
}

/// <summary>
/// A SEQUENCE of version, digest algorithms, content info, optional certificates [0], optional CRLs
/// [1] and signer infos. It decodes resumably in the same way as SignerInfoEntry.
/// </summary>
internal sealed class SignedDataStructure : Asn1Object
{
	internal VersionNumber2 Version = new VersionNumber2();
	internal DigestAlgorithmIdentifiers DigestAlgorithms = new DigestAlgorithmIdentifiers();
	internal ContentInfo4 ContentInfo = new ContentInfo4();
	internal ExtendedCertificatesAndCertificates CertificatesTagged = new ExtendedCertificatesAndCertificates();
	internal Asn1Wrapper CrlsTagged = new Asn1Wrapper();
	internal SignerInfoSet2 SignerInfos = new SignerInfoSet2();
	private bool certificatesChecked = false;
	private bool crlsChecked = false;
	public SignedDataStructure() : base()
	{
		this.tag = 48;
		this.CertificatesTagged.tag = 160;
		this.CrlsTagged.SetTopLevel(false);
	}

	/// <summary>
	/// Uses the same tags as the default constructor, but ContentInfo is built around the given
	/// writer.
	/// </summary>
	public SignedDataStructure(IBufferWriter writer)
	{
		this.ContentInfo = new ContentInfo4(writer);
		this.tag = 48;
		this.CertificatesTagged.tag = 160;
		this.CrlsTagged.SetTopLevel(false);
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		// Version is forced to 1 on every write, replacing any decoded value.
		this.Version.value = 1;
		this.Version.WriteTo(encoder);
		this.DigestAlgorithms.WriteTo(encoder);
		this.ContentInfo.WriteTo(encoder);
		if (this.CertificatesTagged.IsTopLevel())
		{
			this.CertificatesTagged.SetTag(160);
			this.CertificatesTagged.WriteTo(encoder);
		}

		// CrlsTagged starts disabled in both constructors, so CRLs are written only after decoding
		// found them or a caller enabled the flag.
		if (this.CrlsTagged.IsTopLevel())
		{
			this.CrlsTagged.SetTag(161);
			this.CrlsTagged.WriteTo(encoder);
		}

		this.SignerInfos.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		if (!this.Version.isComplete)
		{
			offset = this.Version.DecodeFrom(data, offset);
			if (!this.Version.isComplete)
			{
				return offset;
			}

		}

		if (!this.DigestAlgorithms.isComplete)
		{
			offset = this.DigestAlgorithms.DecodeFrom(data, offset);
			if (!this.DigestAlgorithms.isComplete)
			{
				return offset;
			}

		}

		if (!this.ContentInfo.isComplete)
		{
			offset = this.ContentInfo.DecodeFrom(data, offset);

			if (!this.ContentInfo.isComplete)
			{
				return offset;
			}

		}

		// Each optional-field peek needs one byte. Returning without it keeps the checked flag
		// false, so the next call peeks again.
		if (!this.certificatesChecked)
		{
			if (!(offset < data.Length))
			{
				return offset;
			}

			this.ReadCertificatesFlag(data, offset);
		}

		if (this.CertificatesTagged.IsTopLevel())
		{
			if (!this.CertificatesTagged.isComplete)
			{
				offset = this.CertificatesTagged.DecodeFrom(data, offset);
				if (!this.CertificatesTagged.isComplete)
				{
					return offset;
				}

			}

		}

		if (!this.crlsChecked)
		{
			if (!(offset < data.Length))
			{
				return offset;
			}

			this.ReadCrlsFlag(data, offset);
		}

		if (this.CrlsTagged.IsTopLevel())
		{
			if (!this.CrlsTagged.isComplete)
			{
				offset = this.CrlsTagged.DecodeFrom(data, offset);
				if (!this.CrlsTagged.isComplete)
				{
					return offset;
				}

			}

		}

		// SignerInfos is reached only after both optional fields have been decided. This keeps
		// their tag bytes from being read as the signer set.
		if (!this.SignerInfos.isComplete)
		{
			offset = this.SignerInfos.DecodeFrom(data, offset);

			if (!this.SignerInfos.isComplete)
			{
				return offset;
			}

		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

	private void ReadCertificatesFlag(byte[] data, int offset)
	{
		// A 160 byte at this position means certificates follow. Anything else leaves them
		// disabled, so decoding moves on to the CRL check at the same offset.
		if (base.ReadByte(data, offset) == 160)
		{
			this.CertificatesTagged.SetTopLevel(true);
		}
		else
		{
			this.CertificatesTagged.SetTopLevel(false);
		}

		this.certificatesChecked = true;
	}

	private void ReadCrlsFlag(byte[] data, int offset)
	{
		// 161 marks CRLs. Otherwise the byte is left for SignerInfos, whose SET tag is 49.
		if (base.ReadByte(data, offset) == 161)
		{
			this.CrlsTagged.SetTopLevel(true);
		}
		else
		{
			this.CrlsTagged.SetTopLevel(false);
		}

		this.crlsChecked = true;
	}

}

/// <summary>
/// Adds nothing to Asn1OctetString apart from a separate type name.
/// </summary>
internal sealed class EmptyPrimitive2 : Asn1OctetString
{
	public EmptyPrimitive2() : base()
	{
	}
}

/// <summary>
/// A SEQUENCE of an identifier followed by a parameter octet string, both required, written and
/// read in that order.
/// </summary>
internal sealed class AlgorithmIdentifier7 : Asn1Object
{
	internal DigestAlgorithmIdentifier2 Identifier = new DigestAlgorithmIdentifier2();
	internal EmptyPrimitive2 Parameters = new EmptyPrimitive2();
	public AlgorithmIdentifier7() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.Identifier.WriteTo(encoder);
		this.Parameters.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	/// <summary>
	/// Each child must complete in turn. The first incomplete child returns its offset, and MarkEnd
	/// is not reached.
	/// </summary>
	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.Identifier.DecodeFrom(data, offset);
		if (!this.Identifier.isComplete)
		{
			return offset;
		}

		offset = this.Parameters.DecodeFrom(data, offset);
		if (!this.Parameters.isComplete)
		{
			return offset;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// Adds nothing to AlgorithmIdentifier8 apart from a separate type name.
/// </summary>
internal sealed class OctetMarker : AlgorithmIdentifier8
{
	public OctetMarker() : base()
	{
	}
}

/// <summary>
/// A SEQUENCE of Version, ContentMarker and Extras, all required.
/// </summary>
internal sealed class VersionedPayload : Asn1Object
{
	internal VersionNumber2 Version = new VersionNumber2();
	internal OctetMarker ContentMarker = new OctetMarker();
	internal ContentInfo4 Extras = new ContentInfo4();
	public VersionedPayload() : base()
	{
		this.tag = 48;
	}

	/// <summary>
	/// Same tag as the default constructor, with Extras built around the given writer.
	/// </summary>
	public VersionedPayload(IBufferWriter writer) : base()
	{
		this.tag = 48;
		this.Extras = new ContentInfo4(writer);
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.Version.WriteTo(encoder);
		this.ContentMarker.WriteTo(encoder);
		this.Extras.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.Version.DecodeFrom(data, offset);
		if (!this.Version.isComplete)
		{
			return offset;
		}

		offset = this.ContentMarker.DecodeFrom(data, offset);
		if (!this.ContentMarker.isComplete)
		{
			return offset;
		}

		offset = this.Extras.DecodeFrom(data, offset);
		if (!this.Extras.isComplete)
		{
			return offset;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// An OCTET STRING, tag 4, whose content is skipped rather than parsed. There is no WriteTo
/// override.
/// </summary>
internal sealed class SkippedBlock : Asn1Object
{
	public SkippedBlock() : base()
	{
		this.tag = 4;
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		// The object marks itself complete and moves past this.length bytes. For example, offset
		// 10 with length 32 returns 42.
		this.isComplete = true;
		return offset + this.length;
	}

}

/// <summary>
/// A SEQUENCE of Version and an encrypted-content body, both required.
/// </summary>
internal sealed class VersionedBody : Asn1Object
{
	internal VersionNumber2 Version = new VersionNumber2();
	internal EncryptedContentInfo3 Body = new EncryptedContentInfo3();
	public VersionedBody() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.Version.WriteTo(encoder);
		this.Body.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.Version.DecodeFrom(data, offset);
		if (!this.Version.isComplete)
		{
			return offset;
		}

		offset = this.Body.DecodeFrom(data, offset);
		if (!this.Body.isComplete)
		{
			return offset;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// A SEQUENCE of a header and an octet-string content. The class is not sealed, so subclasses can
/// reuse this layout.
/// </summary>
internal class ContentPair : Asn1Object
{
	internal NullMarker Header = new NullMarker();
	internal Asn1OctetString Content = new Asn1OctetString();
	public ContentPair() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.Header.WriteTo(encoder);
		this.Content.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.Header.DecodeFrom(data, offset);
		if (!this.Header.isComplete)
		{
			return offset;
		}

		offset = this.Content.DecodeFrom(data, offset);
		if (!this.Content.isComplete)
		{
			return offset;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

internal sealed class NullMarker : AlgorithmIdentifier8
{
	public NullMarker() : base()
	{
	}
}

/// <summary>
/// A SEQUENCE of an identifier, an optional BOOLEAN critical flag and an octet-string value.
/// </summary>
internal sealed class Extension : Asn1Object
{
	internal Asn1ObjectIdentifier ExtensionId = new Asn1ObjectIdentifier();
	internal Asn1Object CriticalFlag = new Asn1Object();
	internal Asn1OctetString ExtensionValue = new Asn1OctetString();
	private bool criticalChecked = false;
	public Extension() : base()
	{
		this.tag = 48;
		// CriticalFlag takes the universal BOOLEAN tag 1, so the peek test and the written tag
		// both use that byte.
		this.CriticalFlag.SetTag(1);
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.ExtensionId.WriteTo(encoder);
		// The flag is written only when it is enabled. A new Extension therefore writes just the
		// identifier and the value.
		if (this.CriticalFlag.IsTopLevel())
		{
			this.CriticalFlag.WriteTo(encoder);
		}

		this.ExtensionValue.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.ExtensionId.DecodeFrom(data, offset);
		if (!this.ExtensionId.isComplete)
		{
			return offset;
		}

		// Like the other optional peeks, this runs once and needs one byte to be available.
		if (!this.criticalChecked)
		{
			if (!(offset < data.Length))
			{
				return offset;
			}

			this.ReadCriticalFlag(data, offset);
		}

		if (this.CriticalFlag.IsTopLevel())
		{
			offset = this.CriticalFlag.DecodeFrom(data, offset);
		}

		offset = this.ExtensionValue.DecodeFrom(data, offset);
		if (!this.ExtensionValue.isComplete)
		{
			return offset;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

	private void ReadCriticalFlag(byte[] data, int offset)
	{
		// A byte of 1 means a BOOLEAN follows. Otherwise the next element is taken to be the
		// extension value.
		if (this.ReadByte(data, offset) == 1)
		{
			this.CriticalFlag.SetTopLevel(true);
		}
		else
		{
			this.CriticalFlag.SetTopLevel(false);
		}

		this.criticalChecked = true;
	}

}

/// <summary>
/// A SEQUENCE of Extension elements. WriteTo throws error 222 on any other element type.
/// </summary>
internal sealed class ExtensionSet : Asn1Collection
{
	public ExtensionSet() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		for (int index = 0; index < this.elements.Count; index++)
		{
			if (!(this.elements[index] is Extension))
				throw new EngineException(222, "Type validation error in Extensions.");
			((Extension)this.elements[index]).WriteTo(encoder);
		}
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override Asn1Object CreateElement()
	{
		return new Extension();
	}
}

/// <summary>
/// A SEQUENCE of GeneralNameEntry elements. Writing rejects other element types with error 222.
/// </summary>
internal sealed class SubjectAltNameSet : Asn1Collection
{
	public SubjectAltNameSet() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		for (int index = 0; index < this.elements.Count; index++)
		{
			if (!(this.elements[index] is GeneralNameEntry))
				throw new EngineException(222, "Type validation error in Extensions.");
			((GeneralNameEntry)this.elements[index]).WriteTo(encoder);
		}
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override Asn1Object CreateElement()
	{
		return new GeneralNameEntry();
	}
}

/// <summary>
/// One alternative name. Its kind is the low four bits of its tag, and Value holds it as text.
/// </summary>
internal sealed class GeneralNameEntry : Asn1Object
{
	internal string Value = "";
	internal int NameType = 0;
	public GeneralNameEntry() : base()
	{
		// 160 is the context-specific constructed tag [0]. A decode replaces this tag with one
		// built from the byte it reads.
		this.tag = 160;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		// The tag is set on the codec before any content. Its low four bits choose the encoding,
		// and NameType is refreshed to match.
		encoder.SetExplicitTag(this.tag);
		this.NameType = this.tag & 15;
		switch (this.tag & 15)
		{
			case 1:
			case 2:
			case 6:
				encoder.WriteRaw(StringHelper.AP(this.Value));
				break;
			case 7:
				string[] parts = StringHelper.hh(this.Value, ".");
				if (!(parts.Length == 4))
				{
					throw new EngineException(this.Value + " not supported");
				}

				byte[] address = new byte[4];
				address[0] = (byte)(int.Parse(parts[0]) & 255);
				address[1] = (byte)(int.Parse(parts[1]) & 255);
				address[2] = (byte)(int.Parse(parts[2]) & 255);
				address[3] = (byte)(int.Parse(parts[3]) & 255);
				encoder.WriteRaw(address);
				break;
			// Kinds 0 and 8, and every kind not listed, throw on write, even though decoding
			// accepts kind 0.
			case 0:
			case 8:
			default:
				throw new EngineException("SubjectAltName:" + this.tag.ToString() + " not supported.");
		}

		output.WriteEncoded(encoder.EncodeBlock());
	}

	/// <summary>
	/// Overrides the whole decode. It reads the tag byte itself and passes the header and content
	/// to a child decoder chosen by kind.
	/// </summary>
	public override int DecodeFrom(byte[] data, int offset)
	{
		// With no bytes left, it returns the same offset and changes nothing.
		if (!(offset < data.Length))
		{
			return offset;
		}

		int start = offset;
		Asn1Object entry = null;
		int nameType = this.ReadByte(data, offset) & 15;
		this.NameType = nameType;
		switch (nameType)
		{
			case 0:
			{
				entry = new ContentAttribute();
				break;
			}

			case 1:
			{
				entry = new Asn1Ia5String();
				break;
			}

			case 2:
			{
				entry = new Asn1Ia5String();
				break;
			}

			case 6:
			{
				entry = new Asn1Ia5String();
				break;
			}

			case 7:
			{
				entry = new Asn1OctetString();
				break;
			}

			default:
			{
				entry = new Asn1Object();
				break;
			}
		}

		// The kind is kept with the context-specific bit 128 set, but the constructed bit is
		// dropped. For example, a first byte of 0xA0 gives tag 128, and 0x82 gives 130.
		this.tag = nameType | 128;
		// The child is told to expect the exact byte read, so its tag check matches whatever kind
		// was found.
		entry.SetTag(this.ReadByte(data, offset));
		offset = entry.DecodeFrom(data, offset);
		// An incomplete child makes the method return start, not the offset reached, so the next
		// call decodes the whole name again from its first byte.
		if (!entry.isComplete)
		{
			return start;
		}

		// For this one other-name identifier, Value takes the content bytes only up to the first
		// zero byte. For example, 'a', 'b', 0, 'c' gives nameLength 2, and only the first two
		// bytes are passed to StringHelper.pF.
		if (nameType == 0 && ((ContentAttribute)entry).ContentTypeId.oid.Equals("1.3.6.1.4.1.311.20.2.3"))
		{
			byte[] otherNameBytes = ((ContentAttribute)entry).ContentValue.Content.content;
			int nameLength = 0;
			for (nameLength = 0; nameLength < otherNameBytes.Length && otherNameBytes[nameLength] != 0; nameLength++)
			{
			}

			this.Value = StringHelper.pF(otherNameBytes, 0, nameLength);
		}
		else if (nameType == 7)
		{
			if (!(entry.content.Length == 4))
			{
				throw new EngineException(446, "Error decoding.");
			}

			this.Value = ((int)(entry.content[0] & 255)).ToString() + "." + ((int)(entry.content[1] & 255)).ToString() + "." + ((int)(entry.content[2] & 255)).ToString() + "." + ((int)(entry.content[3] & 255)).ToString();
		}
		else
		{
			this.Value = StringHelper.AV(entry.content);
		}

		// The header and content lengths are copied from the child, so MarkEnd measures this entry
		// by the child's extent.
		this.headerLength = entry.headerLength;
		this.length = entry.length;
		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// A SEQUENCE of an object identifier and a [0] tagged value.
/// </summary>
internal sealed class ContentAttribute : Asn1Object
{
	internal Asn1ObjectIdentifier ContentTypeId = new Asn1ObjectIdentifier();
	internal TaggedContent ContentValue = new TaggedContent(160);
	public ContentAttribute() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.ContentTypeId.WriteTo(encoder);
		this.ContentValue.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.ContentTypeId.DecodeFrom(data, offset);
		if (!this.ContentTypeId.isComplete)
		{
			return offset;
		}

		// The value is decoded only for two identifiers, one as a UTF8 string and one as an octet
		// string. For any other identifier, ContentValue stays undecoded and MarkEnd runs straight
		// after the identifier.
		if (this.ContentTypeId.oid.Equals("1.3.6.1.4.1.311.20.2.3"))
		{
			offset = this.ContentValue.DecodeWith(data, offset, new Asn1Utf8String());
			if (!this.ContentValue.isComplete)
			{
				return offset;
			}

		}
		else if (this.ContentTypeId.oid.Equals("1.3.6.1.4.1.311.25.1"))
		{
			offset = this.ContentValue.DecodeWith(data, offset, new Asn1OctetString());
			if (!this.ContentValue.isComplete)
			{
				return offset;
			}

		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// A SEQUENCE of object identifiers. WriteTo throws error 222 for any other element type.
/// </summary>
internal sealed class KeyPurposeSet : Asn1Collection
{
	public KeyPurposeSet() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		for (int index = 0; index < this.elements.Count; index++)
		{
			if (!(this.elements[index] is Asn1ObjectIdentifier))
				throw new EngineException(222, "Type validation error in ExtKeyUsage.");
			((Asn1ObjectIdentifier)this.elements[index]).WriteTo(encoder);
		}
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override Asn1Object CreateElement()
	{
		return new Asn1ObjectIdentifier();
	}
}

/// <summary>
/// An OCTET STRING, tag 4, whose content is decoded as a single TbsCertificate5.
/// </summary>
internal sealed class CertificateHolder2 : Asn1Object
{
	internal TbsCertificate5 Certificate = new TbsCertificate5();
	private byte[] decodedBytes = null;
	public CertificateHolder2() : base()
	{
		this.tag = 4;
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.Certificate.DecodeFrom(data, offset);
		offset = this.MarkEnd(data, offset);
		// The result of Certificate.GetDecodedBytes over the input buffer is kept after MarkEnd
		// has run.
		this.decodedBytes = this.Certificate.GetDecodedBytes(data);
		return offset;
	}

}

/// <summary>
/// Five fixed fields followed by optional fields recognised by their tag byte. There is no WriteTo
/// override. Header, SerialNumber, ZeroTagged and OneTagged stay null unless their tag appears.
/// </summary>
internal sealed class TbsCertificate5 : Asn1Object
{
	internal TaggedOptionals Header;
	internal Asn1BigInteger SerialNumber;
	internal ZeroTaggedValue ZeroTagged;
	internal OneTaggedValue OneTagged;

	internal Asn1Integer Issuer = new Asn1Integer();
	internal Asn1ObjectIdentifier Signature = new Asn1ObjectIdentifier();
	internal ValidityRange Validity = new ValidityRange();
	internal Asn1BigInteger Extensions = new Asn1BigInteger();
	internal Asn1Time UniqueIds = new Asn1Time();
	internal bool IsPresent = false;
	public TbsCertificate5() : base()
	{
		this.tag = 48;
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		// The fixed fields are read in order, each returned offset feeding the next call, with no
		// completeness checks between them.
		offset = this.Issuer.DecodeFrom(data, offset);
		offset = this.Signature.DecodeFrom(data, offset);
		offset = this.Validity.DecodeFrom(data, offset);
		offset = this.Extensions.DecodeFrom(data, offset);
		offset = this.UniqueIds.DecodeFrom(data, offset);

		// The optional checks run in a fixed order, so each field is found only if it follows the
		// ones checked before it. For example, a 160 element followed by a 2 element leaves
		// SerialNumber null.
		if (HasMoreData(data, offset) && ReadByte(data, offset) == 48)
		{
			this.Header = new TaggedOptionals();
			offset = this.Header.DecodeFrom(data, offset);
		}
		if (HasMoreData(data, offset) && ReadByte(data, offset) == 1)
		{
			// This skips the BOOLEAN tag and a single length byte, then reads the value byte. For
			// example, 01 01 FF sets IsPresent true and advances three bytes, while 01 01 00 sets
			// it false.
			offset += 2;
			IsPresent = data[offset] == 0xFF;
			offset++;
		}

		if (HasMoreData(data, offset) && ReadByte(data, offset) == 2)
		{
			this.SerialNumber = new Asn1BigInteger();
			offset = this.SerialNumber.DecodeFrom(data, offset);
		}

		if (HasMoreData(data, offset) && ReadByte(data, offset) == 160)
		{
			this.ZeroTagged = new ZeroTaggedValue();
			offset = this.ZeroTagged.DecodeFrom(data, offset);
		}

		if (HasMoreData(data, offset) && ReadByte(data, offset) == 161)
		{
			this.OneTagged = new OneTaggedValue();
			offset = this.OneTagged.DecodeFrom(data, offset);
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// A SEQUENCE of NotBefore and NotAfter, read in order without completeness checks.
/// </summary>
internal sealed class ValidityRange : Asn1Object
{
	internal AlgorithmIdentifier8 NotBefore = new AlgorithmIdentifier8();
	internal Asn1OctetString NotAfter = new Asn1OctetString();
	public ValidityRange() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.NotBefore.WriteTo(encoder);
		this.NotAfter.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.NotBefore.DecodeFrom(data, offset);
		offset = this.NotAfter.DecodeFrom(data, offset);
		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// A SEQUENCE of an integer Version and two optional integers with context-specific primitive tags
/// 128 and 129.
/// </summary>
internal sealed class TaggedOptionals : Asn1Object
{
	internal Asn1Integer Tag128;
	internal Asn1Integer Tag129;
	internal static char[] SeparatorChars;
	internal Asn1Integer Version = new Asn1Integer();
	public TaggedOptionals() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.Version.WriteTo(encoder);
		// Tag128 and Tag129 are written only when non-null, and their tags are set again before
		// each write.
		if (this.Tag128 != null)
		{
			this.Tag128.SetTag(128);
			this.Tag128.WriteTo(encoder);
		}

		if (this.Tag129 != null)
		{
			this.Tag129.SetTag(129);
			this.Tag129.WriteTo(encoder);
		}

		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		// When decoding, Version is taken only when the next byte is the INTEGER tag 2. WriteTo,
		// however, always writes it.
		if (HasMoreData(data, offset) && ReadByte(data, offset) == 2)
		{
			offset = this.Version.DecodeFrom(data, offset);
		}
		
		if (HasMoreData(data, offset) && ReadByte(data, offset) == 128)
		{
			// A fresh integer is created and given the matching tag before decoding, so it accepts
			// the 128 byte instead of the universal INTEGER tag.
			this.Tag128 = new Asn1Integer();
			this.Tag128.SetTag(128);
			offset = this.Tag128.DecodeFrom(data, offset);
		}

		if (HasMoreData(data, offset) && ReadByte(data, offset) == 129)
		{
			this.Tag129 = new Asn1Integer();
			this.Tag129.SetTag(129);
			offset = this.Tag129.DecodeFrom(data, offset);
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}
}

/// <summary>
/// A bare object with tag 160. Its content is handled entirely by the base class.
/// </summary>
internal sealed class ZeroTaggedValue : Asn1Object
{
	public ZeroTaggedValue() : base()
	{
		this.tag = 160;
	}
}

/// <summary>
/// A bare object with tag 161, decoded by the base class.
/// </summary>
internal sealed class OneTaggedValue : Asn1Object
{
	public OneTaggedValue() : base()
	{
		this.tag = 161;
	}
}

/// <summary>
/// A SEQUENCE of Version, Signature and KeyData, an optional [0] field, and any trailing bytes kept
/// raw.
/// </summary>
internal class CertificateBody : Asn1Object
{
	internal VersionNumber2 Version = new VersionNumber2();
	internal EmptyOctets Signature = new EmptyOctets();
	internal EmptyBlock KeyData = new EmptyBlock();
	internal Asn1OptionalExplicitValue OptionalFlag = new Asn1OptionalExplicitValue();
	/// <summary>
	/// Content bytes left after the known fields. WriteTo appends them unchanged after the optional
	/// field, so trailing data survives a decode and re-encode.
	/// </summary>
	internal byte[] RawPayload = null;
	private bool optionalChecked = false;
	public CertificateBody() : base()
	{
		this.tag = 48;
		this.OptionalFlag.SetTopLevel(false);
		this.OptionalFlag.tag = 160;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.Version.WriteTo(encoder);
		this.Signature.WriteTo(encoder);
		this.KeyData.WriteTo(encoder);
		if (this.OptionalFlag.IsTopLevel())
		{
			this.OptionalFlag.SetTag(160);
			this.OptionalFlag.WriteTo(encoder);
		}

		if (this.RawPayload != null)
			encoder.WriteRaw(this.RawPayload);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		// end is fixed from this.length before the children move offset, so it marks where this
		// sequence's content stops.
		int end = offset + this.length;
		offset = this.Version.DecodeFrom(data, offset);
		if (!this.Version.isComplete)
		{
			return offset;
		}

		offset = this.Signature.DecodeFrom(data, offset);
		if (!this.Signature.isComplete)
		{
			return offset;
		}

		offset = this.KeyData.DecodeFrom(data, offset);
		if (!this.KeyData.isComplete)
		{
			return offset;
		}

		// If the three required fields fill the sequence exactly, the method finishes without
		// peeking for the optional field.
		if (offset == end)
		{
			offset = this.MarkEnd(data, offset);
			return offset;
		}

		if (!this.optionalChecked)
		{
			if (!(offset < data.Length))
			{
				return offset;
			}

			this.ReadOptionalFlag(data, offset);
		}

		if (this.OptionalFlag.IsTopLevel())
		{
			offset = this.OptionalFlag.DecodeFrom(data, offset);
		}

		// Trailing bytes are copied only when the whole sequence lies inside data. For example,
		// with end 200 and offset 180, 20 bytes are stored and offset jumps to 200.
		if (offset < end && !(end > data.Length))
		{
			this.RawPayload = StringHelper.TR(data, offset, end - offset);
			offset = end;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

	private void ReadOptionalFlag(byte[] data, int offset)
	{
		// This only ever enables the field. With any other byte, the disabled state set in the
		// constructor stands.
		if (this.ReadByte(data, offset) == 160)
		{
			this.OptionalFlag.SetTopLevel(true);
		}

		this.optionalChecked = true;
	}

}

internal sealed class EmptyBlock : Asn1OctetString
{
	public EmptyBlock() : base()
	{
	}
}

internal sealed class EmptyOctets : AlgorithmIdentifier8
{
	public EmptyOctets() : base()
	{
	}
}

/// <summary>
/// A SEQUENCE of a version and eight big integers, followed by an optional OtherPrimes sequence
/// detected by tag 48.
/// </summary>
internal sealed class RsaPrivateKey2 : Asn1Object
{
	internal VersionNumber2 Version = new VersionNumber2();
	internal Asn1BigInteger Modulus = new Asn1BigInteger();
	internal Asn1BigInteger PublicExponent = new Asn1BigInteger();
	internal Asn1BigInteger PrivateExponent = new Asn1BigInteger();
	internal Asn1BigInteger Prime1 = new Asn1BigInteger();
	internal Asn1BigInteger Prime2 = new Asn1BigInteger();
	internal Asn1BigInteger Exponent1 = new Asn1BigInteger();
	internal Asn1BigInteger Exponent2 = new Asn1BigInteger();
	internal Asn1BigInteger Coefficient = new Asn1BigInteger();
	internal PrimeInfoSet OtherPrimes = new PrimeInfoSet();
	private bool otherPrimesChecked = false;
	public RsaPrivateKey2() : base()
	{
		this.tag = 48;
		this.OtherPrimes.SetTopLevel(false);
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.Version.WriteTo(encoder);
		this.Modulus.WriteTo(encoder);
		this.PublicExponent.WriteTo(encoder);
		this.PrivateExponent.WriteTo(encoder);
		this.Prime1.WriteTo(encoder);
		this.Prime2.WriteTo(encoder);
		this.Exponent1.WriteTo(encoder);
		this.Exponent2.WriteTo(encoder);
		this.Coefficient.WriteTo(encoder);
		// OtherPrimes is written only when enabled, and it is given tag 48 again before writing.
		if (this.OtherPrimes.IsTopLevel())
		{
			this.OtherPrimes.SetTag(48);
			this.OtherPrimes.WriteTo(encoder);
		}

		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.Version.DecodeFrom(data, offset);
		if (!this.Version.isComplete)
		{
			return offset;
		}

		offset = this.Modulus.DecodeFrom(data, offset);
		if (!this.Modulus.isComplete)
		{
			return offset;
		}

		offset = this.PublicExponent.DecodeFrom(data, offset);
		if (!this.PublicExponent.isComplete)
		{
			return offset;
		}

		offset = this.PrivateExponent.DecodeFrom(data, offset);
		if (!this.PrivateExponent.isComplete)
		{
			return offset;
		}

		offset = this.Prime1.DecodeFrom(data, offset);
		if (!this.Prime1.isComplete)
		{
			return offset;
		}

		offset = this.Prime2.DecodeFrom(data, offset);
		if (!this.Prime2.isComplete)
		{
			return offset;
		}

		offset = this.Exponent1.DecodeFrom(data, offset);
		if (!this.Exponent1.isComplete)
		{
			return offset;
		}

		offset = this.Exponent2.DecodeFrom(data, offset);
		if (!this.Exponent2.isComplete)
		{
			return offset;
		}

		offset = this.Coefficient.DecodeFrom(data, offset);
		if (!this.Coefficient.isComplete)
		{
			return offset;
		}

		// If the data ends right after Coefficient, OtherPrimes is treated as absent and the key
		// completes. This differs from other optional peeks in this code, which wait for more
		// bytes.
		if (!this.otherPrimesChecked)
		{
			if (!(offset < data.Length))
			{
				return this.MarkEnd(data, offset);
			}

			this.ReadOtherPrimesFlag(data, offset);
		}

		if (this.OtherPrimes.IsTopLevel())
		{
			offset = this.OtherPrimes.DecodeFrom(data, offset);
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

	private void ReadOtherPrimesFlag(byte[] data, int offset)
	{
		// Only a 48 byte enables OtherPrimes. Otherwise it keeps the disabled state from the
		// constructor.
		if (this.ReadByte(data, offset) == 48)
		{
			this.OtherPrimes.SetTopLevel(true);
		}

		this.otherPrimesChecked = true;
	}

}

/// <summary>
/// A SEQUENCE of PrimeInfo elements. WriteTo throws error 222 for any other element type.
/// </summary>
internal sealed class PrimeInfoSet : Asn1Collection
{
	public PrimeInfoSet() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		for (int index = 0; index < this.elements.Count; index++)
		{
			if (!(this.elements[index] is PrimeInfo))
				throw new EngineException(222, "Type validation error in OtherPrimeInfos.");
			((PrimeInfo)this.elements[index]).WriteTo(encoder);
		}
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override Asn1Object CreateElement()
	{
		return new PrimeInfo();
	}
}

/// <summary>
/// A SEQUENCE of three integers, read and written in fixed order, each required.
/// </summary>
internal sealed class PrimeInfo : Asn1Object
{
	internal Asn1Integer PrimeValue = new Asn1Integer();
	internal Asn1Integer Exponent = new Asn1Integer();
	internal Asn1Integer Coefficient = new Asn1Integer();
	public PrimeInfo() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.PrimeValue.WriteTo(encoder);
		this.Exponent.WriteTo(encoder);
		this.Coefficient.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.PrimeValue.DecodeFrom(data, offset);
		if (!this.PrimeValue.isComplete)
		{
			return offset;
		}

		offset = this.Exponent.DecodeFrom(data, offset);
		if (!this.Exponent.isComplete)
		{
			return offset;
		}

		offset = this.Coefficient.DecodeFrom(data, offset);
		if (!this.Coefficient.isComplete)
		{
			return offset;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// Adds nothing to Asn1BigInteger apart from a separate type name.
/// </summary>
internal sealed class EmptyNumeric : Asn1BigInteger
{
	public EmptyNumeric() : base()
	{
	}
}

/// <summary>
/// A SEQUENCE of three required big integers.
/// </summary>
internal sealed class NumericTriple : Asn1Object
{
	internal Asn1BigInteger FirstNumeric = new Asn1BigInteger();
	internal Asn1BigInteger SecondNumeric = new Asn1BigInteger();
	internal Asn1BigInteger ThirdNumeric = new Asn1BigInteger();
	public NumericTriple() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.FirstNumeric.WriteTo(encoder);
		this.SecondNumeric.WriteTo(encoder);
		this.ThirdNumeric.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.FirstNumeric.DecodeFrom(data, offset);
		if (!this.FirstNumeric.isComplete)
		{
			return offset;
		}

		offset = this.SecondNumeric.DecodeFrom(data, offset);
		if (!this.SecondNumeric.isComplete)
		{
			return offset;
		}

		offset = this.ThirdNumeric.DecodeFrom(data, offset);
		if (!this.ThirdNumeric.isComplete)
		{
			return offset;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// Write-only. WriteTo builds a three-level encoding from Parameters, which must be set before
/// writing.
/// </summary>
internal sealed class EcSubjectKey : Asn1Object
{
	internal CipherKey Parameters;
	public EcSubjectKey() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec algorithm = new Asn1Codec();
		// The algorithm sequence holds a fixed identifier followed by the identifier returned by
		// Parameters.dd().
		algorithm.SetSequenceTag();
		algorithm.WriteObjectId("1.2.840.10045.2.1");
		algorithm.WriteObjectId(this.Parameters.dd());
		Asn1Codec privateKey = new Asn1Codec();
		// The inner sequence starts with integer 1, followed by Parameters.x passed to Decode with
		// tag 4.
		privateKey.SetSequenceTag();
		privateKey.WriteIntValue(1);
		privateKey.Decode(this.Parameters.x, 4);
		// The public part is added only when iux and iuy are both non-null and non-empty. It goes
		// inside a constructed [1] element, tag 161, as a bit string built from
		// Parameters.dB(false).
		if (this.Parameters.iux != null && this.Parameters.iuy != null && this.Parameters.iux.Length != 0 && this.Parameters.iuy.Length != 0)
		{
			byte[] publicKey = this.Parameters.dB(false);
			Asn1Codec publicKeyEncoder = new Asn1Codec();
			publicKeyEncoder.WriteIndefiniteStart(161);
			publicKeyEncoder.WriteBitString(publicKey, 3);
			publicKeyEncoder.EndDefiniteLength();
			privateKey.AppendStream(publicKeyEncoder);
		}

		// The outer sequence holds integer 0, then the algorithm block, then the encoded inner
		// sequence passed to Decode with tag 4.
		Asn1Codec encoder = new Asn1Codec();
		encoder.SetSequenceTag();
		encoder.WriteIntValue(0);
		encoder.WriteEncoded(algorithm.EncodeBlock());
		encoder.Decode(privateKey.EncodeToBytes(), 4);
		output.WriteEncoded(encoder.EncodeBlock());
	}
}

/// <summary>
/// Write-only. It encodes an identifier, key bytes and optional parameters.
/// </summary>
internal sealed class EcKeyDetails : Asn1Object
{
	internal string Oid;
	internal byte[] KeyBytes;
	internal byte[] Parameters;
	public EcKeyDetails() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		bool hasParameters = this.Parameters != null && this.Parameters.Length != 0;
		// The version reflects whether parameters exist: 1 when Parameters is non-empty, and 0
		// when it is null or empty.
		int version = hasParameters ? 1 : 0;
		Asn1Codec encoder = new Asn1Codec();
		encoder.BeginSequence();
		encoder.WriteIntValue(version);
		encoder.BeginSequence();
		encoder.WriteObjectId(this.Oid);
		encoder.EndSequence();
		encoder.WriteIndefiniteStart(4);
		encoder.Decode(this.KeyBytes, 4);
		encoder.EndDefiniteLength();
		if (hasParameters)
		{
			// The parameters are passed with tag 129, the context-specific primitive [1], after
			// the tag-4 key block.
			encoder.Decode(this.Parameters, 129);
		}

		encoder.EndSequence();
		output.WriteEncoded(encoder.EncodeBlock());
	}

}

/// <summary>
/// A SEQUENCE of a KeyInfoWrapper, an AlgorithmIdentifier8 and a bit string, all required and in
/// that order.
/// </summary>
internal sealed class PublicKeyInfo : Asn1Object
{
	internal KeyInfoWrapper Header = new KeyInfoWrapper();
	internal AlgorithmIdentifier8 Version = new AlgorithmIdentifier8();
	internal Asn1BitString Extra = new Asn1BitString();
	public PublicKeyInfo() : base()
	{
		this.tag = 48;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.Header.WriteTo(encoder);
		this.Version.WriteTo(encoder);
		this.Extra.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.Header.DecodeFrom(data, offset);
		if (!this.Header.isComplete)
		{
			return offset;
		}

		offset = this.Version.DecodeFrom(data, offset);
		if (!this.Version.isComplete)
		{
			return offset;
		}

		offset = this.Extra.DecodeFrom(data, offset);
		if (!this.Extra.isComplete)
		{
			return offset;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// A SEQUENCE of Version, Name, Algorithms and Optional. Optional carries tag 160 but is written
/// and decoded every time, not peeked for.
/// </summary>
internal sealed class KeyInfoWrapper : Asn1Object
{
	internal VersionNumber2 Version = new VersionNumber2();
	internal Asn1Name Name = new Asn1Name();
	internal SubjectPublicKeyInfo4 Algorithms = new SubjectPublicKeyInfo4();
	internal Asn1OptionalExplicitValue Optional = new Asn1OptionalExplicitValue();
	public KeyInfoWrapper() : base()
	{
		this.tag = 48;
		this.Optional.tag = 160;
	}

	public override void WriteTo(Asn1Codec output)
	{
		Asn1Codec encoder = new Asn1Codec();
		this.Version.WriteTo(encoder);
		this.Name.WriteTo(encoder);
		this.Algorithms.WriteTo(encoder);
		this.Optional.WriteTo(encoder);
		encoder.SetExplicitTag(this.tag);
		output.WriteEncoded(encoder.EncodeBlock());
	}

	protected internal override int DecodeContent(byte[] data, int offset)
	{
		offset = this.Version.DecodeFrom(data, offset);
		if (!this.Version.isComplete)
		{
			return offset;
		}

		offset = this.Name.DecodeFrom(data, offset);
		if (!this.Name.isComplete)
		{
			return offset;
		}

		offset = this.Algorithms.DecodeFrom(data, offset);
		if (!this.Algorithms.isComplete)
		{
			return offset;
		}

		offset = this.Optional.DecodeFrom(data, offset);
		if (!(this.Optional.isComplete))
		{
			return offset;
		}

		offset = this.MarkEnd(data, offset);
		return offset;
	}

}

/// <summary>
/// A lock-guarded table of CacheEntry objects keyed by key id. Add and Find share syncRoot, and
/// Compact is called only from Add while the lock is held.
/// </summary>
internal sealed class CertificateCache2
{
	public void Add(CacheEntry entry)
	{
		lock (this.syncRoot)
		{
			ThreadHelper.e(this.entries, entry.GetKeyId(), entry);
			// Compact runs when ThreadHelper.S on the table exceeds maxEntries, which is 200,
			// still under the same lock.
			if (ThreadHelper.S(this.entries) > maxEntries)
			{
				Compact();
			}
		}
	}

	public CacheEntry Find(byte[] key)
	{
		lock (this.syncRoot)
		{
			// Find goes through ComputeKeyId, the same path Add uses through GetKeyId, so an entry
			// is found with the key bytes it was created with.
			string keyId = CacheEntry.ComputeKeyId(key);
			CacheEntry entry = (CacheEntry)ThreadHelper.f(this.entries, keyId);
			if (entry != null)
			{
				// An entry that fails IsValid is not returned. Null is passed to the table under
				// its id.
				if (!entry.IsValid())
				{
					ThreadHelper.e(this.entries, keyId, null);
					entry = null;
				}
			}

			return entry;
		}
	}

	/// <summary>
	/// Scans every id and collects the ids of invalid entries. It also tracks the entry for which
	/// IsNewerThan beats the current pick, which is the one with the smallest createdAt. For
	/// example, createdAt values 500, 300 and 400 select 300.
	/// </summary>
	private void Compact()
	{
		CacheEntry oldest = null;
		System.Collections.IEnumerator keys = ThreadHelper.P(this.entries);
		CertificateList expired = new CertificateList();
		while (keys.MoveNext())
		{
			string keyId = (string)keys.Current;
			CacheEntry entry = (CacheEntry)ThreadHelper.f(this.entries, keyId);
			if (entry != null)
			{
				if (!entry.IsValid())
				{
					expired.Add(keyId);
				}

				if (entry.IsNewerThan(oldest))
					oldest = entry;
			}
		}

		// Null is passed for the selected entry and for every invalid id, and only after the scan
		// has finished.
		if (oldest != null)
		{
			ThreadHelper.e(this.entries, oldest.GetKeyId(), null);
		}

		for (int index = 0; index < expired.Count; index++)
		{
			ThreadHelper.e(this.entries, (string)expired[index], null);
		}
	}

	private System.Collections.Hashtable entries = new System.Collections.Hashtable();
	private object syncRoot = new object();
	private int maxEntries = 200;
}

/// <summary>
/// Key and value bytes plus timing data. createdAt is in milliseconds, and lifetimeSeconds and
/// extraAge feed IsValid and GetAge.
/// </summary>
internal sealed class CacheEntry
{
	private byte[] key;
	private byte[] value;
	private long createdAt;
	private string name;
	private long lifetimeSeconds = 0;
	private long extraAge = 0;
	private byte[] extraData = ICharsetProvider.izg;
	private byte[] aux = ICharsetProvider.izg;
	private int flags = 0;
	public CacheEntry(byte[] key, byte[] value)
	{
		this.key = key;
		this.value = value;
		this.createdAt = StreamUtil.CurrentUnixMilliseconds();
	}

	public void Assign(byte[] key, byte[] value, byte[] aux, long lifetimeSeconds, string name)
	{
		// Same as Update with extraAge 0, extraData set to ICharsetProvider.izg and flags 0.
		this.Update(key, value, aux, lifetimeSeconds, 0, ICharsetProvider.izg, name, 0);
	}

	public void Update(byte[] key, byte[] value, byte[] aux, long lifetimeSeconds, long extraAge, byte[] extraData, string name, int flags)
	{
		this.key = key;
		this.value = value;
		// Update restarts createdAt, so lifetime and age count from the last update, not from
		// construction.
		this.createdAt = StreamUtil.CurrentUnixMilliseconds();
		this.name = name;
		this.lifetimeSeconds = lifetimeSeconds;
		this.extraAge = extraAge;
		this.extraData = extraData;
		this.aux = aux;
		this.flags = flags;
	}

	public byte[] GetKey()
	{
		return this.key;
	}

	public byte[] GetValue()
	{
		return this.value;
	}

	public bool HasExtra()
	{
		// True when extraAge is positive or extraData has any bytes.
		return this.extraAge > 0 || this.extraData.Length != 0;
	}

	public byte[] GetAux()
	{
		return this.aux;
	}

	public byte[] GetExtraData()
	{
		return this.extraData;
	}

	public long GetAge()
	{
		// Milliseconds since createdAt plus extraAge. For example, an entry created 2000 ms ago
		// with extraAge 500 reports 2500.
		return StreamUtil.CurrentUnixMilliseconds() - this.createdAt + this.extraAge;
	}

	public int GetFlags()
	{
		return this.flags;
	}

	public void SetName(string name)
	{
		this.name = name;
	}

	public bool MatchesName(string name)
	{
		// A null name returns false rather than throwing.
		if (name != null)
			return name.Equals(this.name);
		 else
			return false;
	}

	public string GetKeyId()
	{
		return ComputeKeyId(this.key);
	}

	public bool IsValid()
	{
		// When aux is non-empty, validity lasts lifetimeSeconds * 1000 ms. For example, 300
		// seconds gives 300000 ms, while 0 makes the entry invalid at once. Otherwise a non-empty
		// key is required, and validity lasts 36,000,000 ms, which is ten hours.
		if (this.aux.Length != 0)
		{
			return StreamUtil.CurrentUnixMilliseconds() < (this.createdAt + (this.lifetimeSeconds * 1000));
		}
		else
		{
			if (this.key == null || this.key.Length == 0)
				return false;
			else
				return StreamUtil.CurrentUnixMilliseconds() < (this.createdAt + 36000000);
		}
	}

	/// <summary>
	/// True when other is null or when this entry was created strictly earlier. Equal timestamps
	/// give false.
	/// </summary>
	public bool IsNewerThan(CacheEntry other)
	{
		if (other == null)
			return true;
		 else
			return this.createdAt < other.createdAt;
	}

	public static string ComputeKeyId(byte[] key)
	{
		return StringHelper.AI(StringHelper.h(key, true));
	}

	public bool MatchesKey(byte[] candidate)
	{
		// Lengths are compared first, then bytes in order, stopping at the first difference.
		if (!(candidate.Length == this.key.Length)) return false;

		for (int index = 0; index < candidate.Length; index++)
		{
			if (!(candidate[index] == this.key[index])) return false;
		}

		return true;
	}
}

}
