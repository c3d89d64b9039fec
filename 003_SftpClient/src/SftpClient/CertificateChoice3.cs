/*
 * Decodes one element that may be any of three alternatives, chosen by peeking its first tag: 160
 * builds an ExtendedCertificate3, 48 a Certificate2 and 161 a TaggedValue. After the choice, each
 * Decode call forwards to the chosen alternative and copies its header length, length and
 * completion state, so callers see this wrapper as that value. Input consumed across calls is also
 * collected in RawBuffer.
 */
namespace SftpClient {
  using System;

  internal sealed class CertificateChoice3 : DerChoice {
    internal Certificate2 CertificateBody = null;

    internal ExtendedCertificate3 ExtendedPart = null;

    internal TaggedValue AttributeCertificate = null;

    internal ByteBuffer2 RawBuffer = new ByteBuffer2(0);

    /// <summary>
    /// Keeps the alternative picked on the first call that had input, so a resumed decode does not
    /// peek the tag again.
    /// </summary>
    private bool choiceSelected = false;

    public CertificateChoice3() {
    }

    /// <summary>
    /// Only the two certificate alternatives can be encoded; with neither set, SshException 226 is
    /// thrown.
    /// </summary>
    public override void Encode(DerEncoder b) {
      if (this.CertificateBody == null && ExtendedPart == null) {
        throw new SshException(226, "None of the choices were specified in ExtendedCertificateOrCertificate.");
      }

      if (this.CertificateBody != null) {
        this.CertificateBody.Encode(b);
      }
      else if (ExtendedPart != null) {
        ExtendedPart.Encode(b);
      }
    }

    public override int Decode(byte[] b, int c) {
      if (IsComplete) {
        return c;
      }
      else {
        int i = c;
        if (this.CertificateBody != null && this.CertificateBody.IsComplete) this.CertificateBody = null;
        if (ExtendedPart != null && ExtendedPart.IsComplete) ExtendedPart = null;
        if (choiceSelected == false) {
          // With no byte to peek, the call returns unchanged; the start and end positions passed
          // to Append are equal here.
          if (!(c < b.Length)) {
            RawBuffer.Append(b, i, c);
            return c;
          }

          if (PeekTag(b, c) == 160) {
            ExtendedPart = new ExtendedCertificate3();
            choiceSelected = true;
          }
          else if (PeekTag(b, c) == 48) {
            this.CertificateBody = new Certificate2();
            choiceSelected = true;
          }
          else if (PeekTag(b, c) == 161) {
            AttributeCertificate = new TaggedValue();
            choiceSelected = true;
          }
          else {
            throw new SshException(222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
          }
        }

        if (ExtendedPart != null) {
          c = ExtendedPart.Decode(b, c);
          HeaderLength = ExtendedPart.HeaderLength;
          Length = ExtendedPart.Length;
          IsComplete = ExtendedPart.IsComplete;
        }
        else if (this.CertificateBody != null) {
          c = this.CertificateBody.Decode(b, c);
          HeaderLength = this.CertificateBody.HeaderLength;
          Length = this.CertificateBody.Length;
          IsComplete = this.CertificateBody.IsComplete;
        }
        else if (AttributeCertificate != null) {
          c = AttributeCertificate.Decode(b, c);
          HeaderLength = AttributeCertificate.HeaderLength;
          Length = AttributeCertificate.Length;
          IsComplete = AttributeCertificate.IsComplete;
        }

        RawBuffer.Append(b, i, c);
        return c;
      }
    }

    /// <summary>
    /// Returns the collected input bytes once decoding has completed with some recorded, and
    /// otherwise falls back to the base encoding.
    /// </summary>
    public byte[] GetEncodedBytes() {
      if (IsComplete && RawBuffer.Count() > 0) return RawBuffer.ToArray();
      else return base.GetEncoded();
    }
  }
}
