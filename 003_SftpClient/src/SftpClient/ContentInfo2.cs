/*
 * Decodes a content-type OID and, when content follows, an explicitly tagged [0] wrapper whose
 * inner value class is chosen from that OID. The IAsyncReader given to the constructor is passed
 * on to the content classes that accept one, so content such as ChunkedOctetString can pass its
 * bytes to it. Encode writes only the OID and the wrapper; decoded content is written through the
 * wrapper, whose Inner becomes Content in DecodeWith.
 */
namespace SftpClient {
  using System;

  internal sealed class ContentInfo2 : DerValue {
    private IAsyncReader transform;

    internal DerObjectIdentifier ContentType = new DerObjectIdentifier();

    internal ExplicitTagged ContentWrapper = new ExplicitTagged(160);

    internal DerValue Content = null;

    public ContentInfo2() {
      Tag = 48;
    }

    public ContentInfo2(IAsyncReader b) {
      transform = b;
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      ContentType.Encode(c);
      if (this.ContentWrapper.IsPresent()) this.ContentWrapper.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      if (!ContentType.IsComplete) {
        c = ContentType.Decode(b, c);
        if (!ContentType.IsComplete) {
          return c;
        }
      }

      // Bytes taken by the OID, compared with the definite body length to tell whether any content
      // follows it.
      int i = ContentType.HeaderLength + ContentType.Length;
      if (IsIndefinite) {
        // Two bytes are needed to look for the 0x00 0x00 end-of-contents pair; finding it before
        // any content marks the wrapper absent.
        if (!(c + 1 < b.Length)) {
          return c;
        }

        if (Content == null && PeekTag(b, c) == 0 && PeekTag(b, c + 1) == 0) {
          this.ContentWrapper.SetPresent(false);
        }
      }
      else if (!(i < Length)) {
        this.ContentWrapper.SetPresent(false);
      }

      if (this.ContentWrapper.IsPresent()) {
        if (Content == null) {
          // Unknown OIDs throw SshException 224; EncryptedData, SignedDataContainer and
          // OpaqueContent are built without the reader.
          if (ContentType.Value == "1.2.840.113549.1.7.3") {
            Content = new EnvelopedData(transform);
          }
          else if (ContentType.Value == "1.2.840.113549.1.7.2") {
            Content = new SignedData(transform);
          }
          else if (ContentType.Value == "1.2.840.113549.1.7.1") {
            Content = new ChunkedOctetString(transform);
          }
          else if (ContentType.Value == "1.2.840.113549.1.9.16.1.9") {
            Content = new CompressedData(transform);
          }
          else if (ContentType.Value == "1.2.840.113549.1.9.16.0.11") {
            Content = new CompressedReader(transform);
          }
          else if (ContentType.Value == "1.2.840.113549.1.7.6") {
            Content = new EncryptedData();
          }
          else if (ContentType.Value == "1.2.840.113549.1.9.16.1.4") {
            Content = new SignedDataContainer();
          }
          else if (ContentType.Value == "1.3.6.1.5.5.7.12.3") {
            Content = new OpaqueContent();
          }
          else if (ContentType.Value == "1.2.840.113549.1.9.16.1.23") {
            Content = new AuthenticatedData(transform);
          }
          else {
            throw new SshException(224, "Unrecognized Content-Type object identifier " + ContentType.Value);
          }
        }

        // Content is created once and reused, so a resumed call keeps decoding the same object.
        if (!this.ContentWrapper.IsComplete) {
          c = this.ContentWrapper.DecodeWith(b, c, Content);
          if (!this.ContentWrapper.IsComplete) {
            return c;
          }
        }
      }

      if (this.ContentWrapper.IsPresent() && !this.ContentWrapper.IsComplete) {
        return c;
      }
      else {
        c = FinishDecode(b, c);
        return c;
      }
    }
  }
}
