/*
 * Decodes an octet string sent either as one primitive value or as constructed segments, with a
 * definite length or an indefinite one. Each segment's bytes go to Transform when it is set and
 * are otherwise appended to Data. A call that runs out of input returns its position so a later
 * call can continue.
 */
namespace SftpClient {
  using System;

  internal sealed class ChunkedOctetString : DerOctetString {
    internal IAsyncReader Transform = null;

    internal int ConsumedLength = 0;

    public ChunkedOctetString() {
      Tag = 4;
    }

    public ChunkedOctetString(IAsyncReader b) {
      Tag = 4;
      this.Transform = b;
      ConsumedLength = 0;
    }

    public override void Encode(DerEncoder b) {
      // An empty value is encoded through an indefinite-length encoder wrapped in tag 4 | 32 = 36,
      // the constructed form, with no segments.
      if (Data.Length == 0) {
        DerEncoder i = new DerEncoder();
        i.SetIndefiniteLength(true);
        i.WrapInTag(Tag | 32);
        b.WriteEncoded(i.ToArray());
      }
      else {
        base.Encode(b);
      }
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      if (IsIndefinite) {
        while (!IsComplete) {
          HeaderRead = false;
          // After ReadHeader the code uses Length as the segment's length; IsIndefinite is set
          // back so the outer value still counts as indefinite.
          int n = ReadHeader(b, c);
          IsIndefinite = true;
          if (IsComplete) {
            break;
          }

          if (HeaderRead == false) {
            HeaderRead = true;
            return c;
          }

          if (this.HeaderTag > 0 && n + Length < b.Length) {
            if (this.Transform != null) {
              TaskHelper.Wait(this.Transform.Process(b, n, Length));
            }
            else {
              byte[] bd = StringUtil.CopyOf(Data);
              Data = new byte[bd.Length + Length];
              Array.Copy(bd, 0, Data, 0, bd.Length);
              Array.Copy(b, n, Data, bd.Length, Length);
            }

            c = n + Length;
          }
          else {
            return c;
          }
        }
      }
      else if (HeaderRead == true && !(c + Length > b.Length)) {
        if ((this.HeaderTag & 32) == 32) {
          int bn = c + Length;
          while (!IsComplete && c < bn) {
            HeaderRead = false;
            int bo = ReadHeader(b, c);
            if (IsComplete || bo > bn) {
              break;
            }

            if (HeaderRead == false) {
              HeaderRead = true;
              break;
            }

            if (this.HeaderTag > 0 && !(bo + Length > b.Length)) {
              if (this.Transform != null) {
                TaskHelper.Wait(this.Transform.Process(b, bo, Length));
              }
              else {
                byte[] cc = StringUtil.CopyOf(Data);
                Data = new byte[cc.Length + Length];
                Array.Copy(cc, 0, Data, 0, cc.Length);
                Array.Copy(b, bo, Data, cc.Length, Length);
              }

              c = bo + Length;
            }
            else {
              break;
            }
          }

          // A constructed body with a definite length is marked complete and the call returns its
          // end bn, skipping FinishDecode.
          IsComplete = true;
          return bn;
        }
        else {
          if (this.Transform != null) {
            TaskHelper.Wait(this.Transform.Process(b, c, Length));
          }
          else {
            Data = StringUtil.SubArray(b, c, Length);
          }

          c += Length;
        }
      }
      else if (HeaderRead == true && this.Transform != null) {
        // Streams whatever part of the body is available: with Length 1000, 300 bytes consumed and
        // 200 bytes left in the buffer, 200 go to Transform and the call returns with 500
        // consumed.
        int ch = Math.Min(Length - ConsumedLength, b.Length - c);
        TaskHelper.Wait(this.Transform.Process(b, c, ch));
        c += ch;
        ConsumedLength += ch;
        if (ConsumedLength < Length) {
          return c;
        }
      }
      else {
        return c;
      }

      c = FinishDecode(b, c);
      return c;
    }
  }
}
