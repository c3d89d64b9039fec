/*
 * Decodes a segmented octet string by reading each inner octet string with Asn1Reader and blocking
 * on Transform.Process for its bytes, while counting data bytes in TotalLength. Encoding is not
 * supported and throws SshException 702.
 */
namespace SftpClient {
  using System;

  internal sealed class CompressedReader : DerOctetString {
    internal IAsyncReader Transform = null;

    internal int TotalLength = 0;

    /// <summary>
    /// -2 means the outer header has not been read yet; the stored length survives across calls, so
    /// a resumed call starts its reader directly at the next segment.
    /// </summary>
    private long expectedLength = -2;

    private long consumed = 0;

    public CompressedReader() {
      Tag = 4;
    }

    public CompressedReader(IAsyncReader b) {
      Tag = 4;
      Transform = b;
      TotalLength = 0;
    }

    public override int Decode(byte[] b, int c) {
      if (IsComplete) {
        return c;
      }
      else {
        Asn1Reader i = new Asn1Reader(b, c);
        if (this.expectedLength == -2) {
          try {
            i.ReadHeader();
            this.expectedLength = i.GetLength();
          }
          catch (System.Exception) {
            return c;
          }
        }

        if (this.expectedLength == -1) {
          while (!i.IsAtEnd()) {
            byte[] be;
            try {
              // Recording the segment start before reading means a failed read returns that start,
              // so a retry re-reads the whole segment.
              c = i.GetPosition();
              be = i.ReadOctetString();
              TotalLength += be.Length;
            }
            catch (System.Exception) {
              return c;
            }
            TaskHelper.Wait(Transform.Process(be, 0, be.Length));
          }

          IsComplete = true;
          return i.GetPosition() + 2;
        }
        else {
          while (consumed < this.expectedLength) {
            byte[] bn;
            try {
              c = i.GetPosition();
              bn = i.ReadOctetString();
              // Counts header and data bytes together: a 2-byte header with 10 data bytes adds 12
              // here and 10 to TotalLength.
              consumed += i.GetPosition() - c;
              TotalLength += bn.Length;
            }
            catch (System.Exception) {
              return c;
            }
            TaskHelper.Wait(Transform.Process(bn, 0, bn.Length));
          }

          IsComplete = true;
          return i.GetPosition();
        }
      }
    }

    public override void Encode(DerEncoder b) {
      throw new SshException(702, "CompressedDataContent.append() is not supported.");
    }
  }
}
