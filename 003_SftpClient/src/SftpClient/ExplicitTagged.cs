/*
 * Wraps one inner value in an explicit tag, 160 unless the constructor is given another. Its own
 * DecodeBody consumes nothing, so after base.Decode the body is left to Inner. Decode uses a plain
 * DerValue for Inner, and DecodeWith uses the value it is passed when no Inner is set yet.
 */
namespace SftpClient {
  internal sealed class ExplicitTagged : DerValue {
    internal DerValue Inner = null;

    public ExplicitTagged() {
      Tag = 160;
    }

    public ExplicitTagged(int b) {
      Tag = b;
    }

    /// <summary>
    /// Inner must be set before Encode is called.
    /// </summary>
    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      this.Inner.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    public override int Decode(byte[] b, int c) {
      if (IsComplete) {
        return c;
      }
      else {
        c = base.Decode(b, c);
        if (this.Inner == null) {
          this.Inner = new DerValue();
        }

        c = this.Inner.Decode(b, c);
        if (!this.Inner.IsComplete) {
          return c;
        }
        else {
          c = FinishDecode(b, c);
          return c;
        }
      }
    }

    public int DecodeWith(byte[] b, int c, DerValue i) {
      c = base.Decode(b, c);
      if (this.Inner == null) {
        this.Inner = i;
      }

      if (!this.Inner.IsComplete) {
        c = this.Inner.Decode(b, c);
        if (!this.Inner.IsComplete) {
          return c;
        }
      }

      c = FinishDecode(b, c);
      return c;
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      return c;
    }
  }
}
