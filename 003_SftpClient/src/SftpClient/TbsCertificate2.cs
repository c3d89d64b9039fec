/*
 * Decodes and encodes the to-be-signed part of a certificate. It holds an optional explicit [0]
 * version wrapping a DerInteger, then the serial number, signature algorithm, issuer, validity,
 * subject and public key info. After those come an optional issuer unique ID (161), subject unique
 * ID (162) and extensions (163). The three trailing fields start absent and are switched on only
 * when decoding finds their tag, with one flag per field so that each tag is peeked only once
 * across calls. Encode writes the version only when Version.Present is set and leaves out absent
 * trailing fields.
 */
namespace SftpClient {
  using System;

  internal sealed class TbsCertificate2 : DerValue {
    internal ExplicitTagged Version = new ExplicitTagged(160);

    internal DerLongInteger SerialNumber = new DerLongInteger();

    internal AlgorithmIdentifierBase SignatureAlgorithm = new AlgorithmIdentifierBase();

    internal X500Name Issuer = new X500Name();

    internal Validity2 ValidityPeriod = new Validity2();

    internal X500Name Subject = new X500Name();

    internal SubjectPublicKeyInfo2 PublicKeyInfo = new SubjectPublicKeyInfo2();

    internal TaggedValue IssuerUniqueId = new TaggedValue();

    internal TaggedValue SubjectUniqueId = new TaggedValue();

    internal TaggedValue Extensions = new TaggedValue();

    private bool issuerUniqueIdChecked = false;

    private bool subjectUniqueIdChecked = false;

    private bool extensionsChecked = false;

    public TbsCertificate2() {
      base.Tag = 48;
      IssuerUniqueId.SetTag(161);
      SubjectUniqueId.SetTag(162);
      Extensions.SetTag(163);
      IssuerUniqueId.SetPresent(false);
      SubjectUniqueId.SetPresent(false);
      Extensions.SetPresent(false);
      // The version's inner value is fixed here, so decoding the [0] wrapper yields a DerInteger
      // rather than a plain DerValue.
      this.Version.Inner = new DerInteger();
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      if (this.Version.Present) {
        this.Version.Encode(c);
      }

      SerialNumber.Encode(c);
      SignatureAlgorithm.Encode(c);
      Issuer.Encode(c);
      ValidityPeriod.Encode(c);
      Subject.Encode(c);
      PublicKeyInfo.Encode(c);
      if (IssuerUniqueId.IsPresent()) {
        IssuerUniqueId.SetTag(161);
        IssuerUniqueId.Encode(c);
      }

      if (SubjectUniqueId.IsPresent()) {
        SubjectUniqueId.SetTag(162);
        SubjectUniqueId.Encode(c);
      }

      if (Extensions.IsPresent()) {
        Extensions.SetTag(163);
        Extensions.Encode(c);
      }

      // The sequence is wrapped after the optional fields, so they stay inside it.
      c.WrapInTag(base.Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      // With no input the version tag cannot be peeked, so the call returns at once.
      if (!(c < b.Length)) {
        return c;
      }

      // Any other tag marks the version absent, unless an earlier call already decoded it.
      if (PeekTag(b, c) == 160) {
        c = this.Version.Decode(b, c);
      }
      else if (!this.Version.IsComplete) {
        this.Version.SetPresent(false);
      }

      // The mandatory fields are decoded in order, and the first incomplete one returns its
      // position.
      c = SerialNumber.Decode(b, c);
      if (!SerialNumber.IsComplete) {
        return c;
      }
      else {
        c = SignatureAlgorithm.Decode(b, c);
        if (!SignatureAlgorithm.IsComplete) {
          return c;
        }
        else {
          c = Issuer.Decode(b, c);
          if (!Issuer.IsComplete) {
            return c;
          }
          else {
            c = ValidityPeriod.Decode(b, c);
            if (!ValidityPeriod.IsComplete) {
              return c;
            }
            else {
              c = Subject.Decode(b, c);
              if (!Subject.IsComplete) {
                return c;
              }
              else {
                c = PublicKeyInfo.Decode(b, c);
                if (!PublicKeyInfo.IsComplete) {
                  return c;
                }
                else {
                  // Each optional field waits for a byte to peek; if the public key info ends the
                  // buffer, the call returns and the check runs on a later call.
                  if (issuerUniqueIdChecked == false) {
                    if (!(c < b.Length)) {
                      return c;
                    }

                    CheckIssuerUniqueId(b, c);
                  }

                  if (IssuerUniqueId.IsPresent()) {
                    c = IssuerUniqueId.Decode(b, c);
                  }

                  if (subjectUniqueIdChecked == false) {
                    if (!(c < b.Length)) {
                      return c;
                    }

                    CheckSubjectUniqueId(b, c);
                  }

                  if (SubjectUniqueId.IsPresent()) {
                    c = SubjectUniqueId.Decode(b, c);
                  }

                  if (extensionsChecked == false) {
                    if (!(c < b.Length)) {
                      return c;
                    }

                    CheckExtensions(b, c);
                  }

                  if (Extensions.IsPresent()) {
                    c = Extensions.Decode(b, c);
                  }

                  c = FinishDecode(b, c);
                  return c;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only sets the field present; a non-matching tag leaves the constructor's absent state in
    /// place, and the other two checks follow the same rule with 162 and 163.
    /// </summary>
    private void CheckIssuerUniqueId(byte[] b, int c) {
      if (PeekTag(b, c) == 161) {
        IssuerUniqueId.SetPresent(true);
      }

      issuerUniqueIdChecked = true;
    }

    private void CheckSubjectUniqueId(byte[] b, int c) {
      if (PeekTag(b, c) == 162) {
        SubjectUniqueId.SetPresent(true);
      }

      subjectUniqueIdChecked = true;
    }

    private void CheckExtensions(byte[] b, int c) {
      if (PeekTag(b, c) == 163) {
        Extensions.SetPresent(true);
      }

      extensionsChecked = true;
    }
  }
}
