/*
 * Decodes and encodes a signer entry made of these parts in order: version, a signer identifier
 * whose form follows the version, digest algorithm, optional signed attributes under 160,
 * signature algorithm, signature value, and optional unsigned attributes under 161. Each field is
 * guarded by IsComplete, so an early return resumes at the first unfinished field. After decoding,
 * the attribute sets that were found are also parsed into UnprotectedAttributes objects. Encode
 * falls back on those objects when the matching set is marked absent.
 */
namespace SftpClient {
  using System;

  internal sealed class SignerInfo : DerValue {
    internal DerInteger Version = new DerInteger();

    internal IssuerAndSerialNumber IssuerAndSerial = new IssuerAndSerialNumber();

    internal DerKeyIdentifier SubjectKeyIdentifier = new DerKeyIdentifier();

    internal DigestAlgorithmIdentifier DigestAlgorithm = new DigestAlgorithmIdentifier();

    internal AttributeSet SignedAttributes = new AttributeSet();

    /// <summary>
    /// Declared with the base type but created as a DigestAlgorithmIdentifier.
    /// </summary>
    internal AlgorithmIdentifierBase SignatureAlgorithm = new DigestAlgorithmIdentifier();

    internal PlainPrimitive SignatureValue = new PlainPrimitive();

    internal TaggedValue UnsignedAttributes = new TaggedValue();

    /// <summary>
    /// Filled from SignedAttributes after a decode, or set directly; Encode writes its
    /// EncodeToBytes output only while SignedAttributes is absent.
    /// </summary>
    public UnprotectedAttributes SignedAttributesBytes = null;

    public UnprotectedAttributes UnsignedAttributesBytes = null;

    private bool signedAttributesChecked = false;

    private bool unsignedAttributesChecked = false;

    public SignerInfo() {
      Tag = 48;
      this.SignedAttributes.SetPresent(false);
      UnsignedAttributes.SetPresent(false);
      ((DerValue)this.SignedAttributes).Tag = 160;
      UnsignedAttributes.Tag = 161;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      Version.Encode(c);
      // Version 1 writes IssuerAndSerial and version 3 writes SubjectKeyIdentifier retagged 128;
      // for any other version neither is written, while decoding such a version throws
      // SshException 446.
      if (Version.Value == 1) {
        IssuerAndSerial.Encode(c);
      }
      else if (Version.Value == 3) {
        SubjectKeyIdentifier.Tag = 128;
        SubjectKeyIdentifier.Encode(c);
      }

      DigestAlgorithm.Encode(c);
      // The live set wins over stored bytes: after a decode both exist, and edits to
      // SignedAttributesBytes have no effect while SignedAttributes stays present.
      if (this.SignedAttributes.IsPresent()) {
        this.SignedAttributes.SetTag(160);
        this.SignedAttributes.Encode(c);
      }
      else if (SignedAttributesBytes != null) {
        c.WriteRaw(SignedAttributesBytes.EncodeToBytes());
      }

      SignatureAlgorithm.Encode(c);
      SignatureValue.Encode(c);
      if (UnsignedAttributes.IsPresent()) {
        UnsignedAttributes.SetTag(161);
        UnsignedAttributes.Encode(c);
      }
      else if (UnsignedAttributesBytes != null) {
        c.WriteRaw(UnsignedAttributesBytes.EncodeToBytes());
      }

      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      if (!Version.IsComplete) {
        c = Version.Decode(b, c);
        if (!Version.IsComplete) {
          return c;
        }
      }

      if (Version.Value == 1) {
        if (!IssuerAndSerial.IsComplete) {
          c = IssuerAndSerial.Decode(b, c);
          if (!IssuerAndSerial.IsComplete) {
            return c;
          }
        }
      }
      else if (Version.Value == 3) {
        if (!SubjectKeyIdentifier.IsComplete) {
          c = SubjectKeyIdentifier.Decode(b, c);
          if (!SubjectKeyIdentifier.IsComplete) {
            return c;
          }
        }
      }
      else {
        throw new SshException(446, "not supported version number");
      }

      if (!DigestAlgorithm.IsComplete) {
        c = DigestAlgorithm.Decode(b, c);
        if (!DigestAlgorithm.IsComplete) {
          return c;
        }
      }

      // Presence is judged from the tag at c, so with no byte left the call returns and waits; the
      // flag keeps the decision for later calls.
      if (signedAttributesChecked == false) {
        if (!(c < b.Length)) {
          return c;
        }

        ReadSignedAttributes(b, c);
      }

      if (this.SignedAttributes.IsPresent()) {
        if (!this.SignedAttributes.IsComplete) {
          c = this.SignedAttributes.Decode(b, c);
          if (!this.SignedAttributes.IsComplete) {
            return c;
          }
        }
      }

      if (!SignatureAlgorithm.IsComplete) {
        c = SignatureAlgorithm.Decode(b, c);
        if (!SignatureAlgorithm.IsComplete) {
          return c;
        }
      }

      if (!SignatureValue.IsComplete) {
        c = SignatureValue.Decode(b, c);
        if (!SignatureValue.IsComplete) {
          return c;
        }
      }

      // Unsigned attributes are looked for only when input remains; if the signature value ends
      // the buffer, decoding finishes without them.
      if (c < b.Length) {
        if (unsignedAttributesChecked == false) {
          ReadUnsignedAttributes(b, c);
        }

        if (UnsignedAttributes.IsPresent()) {
          if (!UnsignedAttributes.IsComplete) {
            c = UnsignedAttributes.Decode(b, c);
            if (!UnsignedAttributes.IsComplete) {
              return c;
            }
          }
        }
      }

      c = base.FinishDecode(b, c);
      // Built once, after FinishDecode, by re-reading the set's own encoding with Asn1Reader; the
      // 160 and 161 passed to the constructors match the tags of the two sets.
      if (this.SignedAttributes.IsPresent() && this.SignedAttributes.IsComplete && SignedAttributesBytes == null) {
        SignedAttributesBytes = new UnprotectedAttributes(160);
        SignedAttributesBytes.Decode(new Asn1Reader(this.SignedAttributes.GetEncoded()));
      }

      if (UnsignedAttributes.IsPresent() && UnsignedAttributes.IsComplete && UnsignedAttributesBytes == null) {
        UnsignedAttributesBytes = new UnprotectedAttributes(161);
        UnsignedAttributesBytes.Decode(new Asn1Reader(UnsignedAttributes.GetEncoded()));
      }

      return c;
    }

    protected internal void ReadSignedAttributes(byte[] b, int c) {
      if (base.PeekTag(b, c) == 160) {
        this.SignedAttributes.SetPresent(true);
      }
      else {
        this.SignedAttributes.SetPresent(false);
      }

      signedAttributesChecked = true;
    }

    protected internal void ReadUnsignedAttributes(byte[] b, int c) {
      // The mask test accepts any tag with bits 128 and 32 set, for example 161 but also 160 or
      // 163.
      if ((base.PeekTag(b, c) & 160) == 160) {
        UnsignedAttributes.SetPresent(true);
      }
      else {
        UnsignedAttributes.SetPresent(false);
      }

      unsignedAttributesChecked = true;
    }
  }
}
