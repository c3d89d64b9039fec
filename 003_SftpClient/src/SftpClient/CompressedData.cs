/*
 * A DER sequence of a version, an EmptyAlgorithmParams compression algorithm and an encapsulated
 * ContentInfo2, decoded and encoded in that order. The IAsyncReader constructor hands the reader
 * to the inner ContentInfo2, so the content it creates can pass its bytes to that reader.
 */
namespace SftpClient {
  using System;

  internal sealed class CompressedData : DerValue {
    internal DerInteger Version = new DerInteger();

    internal EmptyAlgorithmParams CompressionAlgorithm = new EmptyAlgorithmParams();

    internal ContentInfo2 EncapContentInfo = new ContentInfo2();

    public CompressedData() {
      Tag = 48;
    }

    public CompressedData(IAsyncReader b) {
      Tag = 48;
      EncapContentInfo = new ContentInfo2(b);
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      this.Version.Encode(c);
      CompressionAlgorithm.Encode(c);
      EncapContentInfo.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    /// <summary>
    /// A missing part returns the current position before FinishDecode is reached.
    /// </summary>
    protected internal override int DecodeBody(byte[] b, int c) {
      c = this.Version.Decode(b, c);
      if (!this.Version.IsComplete) {
        return c;
      }
      else {
        c = CompressionAlgorithm.Decode(b, c);
        if (!CompressionAlgorithm.IsComplete) {
          return c;
        }
        else {
          c = EncapContentInfo.Decode(b, c);
          if (!EncapContentInfo.IsComplete) {
            return c;
          }
          else {
            c = FinishDecode(b, c);
            return c;
          }
        }
      }
    }
  }
}
