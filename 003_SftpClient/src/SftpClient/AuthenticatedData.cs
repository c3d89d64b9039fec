/*
 * Extends EnvelopedData's version, recipient infos and encrypted content with three more fields:
 * optional authenticated attributes under tag 161, a required MAC octet string, and optional
 * unauthenticated attributes under tag 162. Decoding walks the fields in that order and returns
 * the current position whenever a part is incomplete. Two flags record that each optional field's
 * presence was already decided by peeking its tag. Encoding writes the same order and skips absent
 * optional fields.
 */
namespace SftpClient {
  using System;

  internal sealed class AuthenticatedData : EnvelopedData {
    internal AttributeSet AuthAttributes = new AttributeSet();

    internal DerOctetString MacValue = new DerOctetString();

    internal TaggedValue UnauthAttributes = new TaggedValue();

    /// <summary>
    /// Set once ReadAuthAttributes has peeked the tag, so later calls keep the first presence
    /// decision instead of peeking again.
    /// </summary>
    private bool authAttributesChecked = false;

    private bool unauthAttributesChecked = false;

    public AuthenticatedData() {
      this.AuthAttributes.SetPresent(false);
      ((DerValue)this.AuthAttributes).Tag = 161;
      UnauthAttributes.SetPresent(false);
      UnauthAttributes.Tag = 162;
    }

    public AuthenticatedData(IAsyncReader b) : base(b) {
      this.AuthAttributes.SetPresent(false);
      ((DerValue)this.AuthAttributes).Tag = 161;
      UnauthAttributes.SetPresent(false);
      UnauthAttributes.Tag = 162;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      base.Version.Encode(c);
      RecipientInfos.Encode(c);
      base.EncryptedContentInfo.Encode(c);
      if (this.AuthAttributes.IsPresent()) {
        this.AuthAttributes.SetTag(161);
        this.AuthAttributes.Encode(c);
      }

      this.MacValue.Encode(c);
      if (UnauthAttributes.IsPresent()) {
        UnauthAttributes.SetTag(162);
        UnauthAttributes.Encode(c);
      }

      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      c = base.Version.Decode(b, c);
      if (!base.Version.IsComplete) {
        return c;
      }
      else {
        c = RecipientInfos.Decode(b, c);
        if (!RecipientInfos.IsComplete) {
          return c;
        }
        else {
          c = base.EncryptedContentInfo.Decode(b, c);
          if (!base.EncryptedContentInfo.IsComplete) {
            return c;
          }
          else {
            // Presence can only be judged with a byte to peek, so with no input left at c the call
            // returns and waits for more.
            if (authAttributesChecked == false) {
              if (!(c < b.Length)) {
                return c;
              }

              ReadAuthAttributes(b, c);
            }

            if (this.AuthAttributes.IsPresent()) {
              c = this.AuthAttributes.Decode(b, c);
              if (!this.AuthAttributes.IsComplete) {
                return c;
              }
            }

            c = this.MacValue.Decode(b, c);
            if (!this.MacValue.IsComplete) {
              return c;
            }
            else {
              // Unlike the check above, this one does not wait for input: if the MAC ends exactly
              // at the end of the buffer, decoding finishes with no unauthenticated attributes.
              if (c < b.Length) {
                if (unauthAttributesChecked == false) {
                  ReadUnauthAttributes(b, c);
                }

                if (UnauthAttributes.IsPresent()) {
                  c = UnauthAttributes.Decode(b, c);
                  if (!UnauthAttributes.IsComplete) {
                    return c;
                  }
                }
              }

              c = base.FinishDecode(b, c);
              return c;
            }
          }
        }
      }
    }

    /// <summary>
    /// Marks AuthAttributes present only when the tag at c is 161 and absent for any other tag;
    /// ReadUnauthAttributes applies the same rule with 162.
    /// </summary>
    protected internal void ReadAuthAttributes(byte[] b, int c) {
      if (PeekTag(b, c) == 161) {
        this.AuthAttributes.SetPresent(true);
      }
      else {
        this.AuthAttributes.SetPresent(false);
      }

      authAttributesChecked = true;
    }

    protected internal void ReadUnauthAttributes(byte[] b, int c) {
      if (PeekTag(b, c) == 162) {
        UnauthAttributes.SetPresent(true);
      }
      else {
        UnauthAttributes.SetPresent(false);
      }

      unauthAttributesChecked = true;
    }
  }
}
