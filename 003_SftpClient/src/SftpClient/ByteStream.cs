using System;
using System.IO;
using System.Threading.Tasks;

namespace SftpClient {
  /// <summary>
  /// The async engine's stream base: a System.IO.Stream that reads and writes in sequence, with
  /// the byte-at-a-time and whole-array forms its subclasses override.
  /// </summary>
  internal abstract class ByteStream : Stream {
    public override bool CanRead { get { return true; } }
    public override bool CanWrite { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
    public override void Flush() {}
    public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

    public virtual void WriteByte(int value) { Write(new byte[] { (byte)value }, 0, 1); }
    public virtual void Write(byte[] buffer) { Write(buffer, 0, buffer.Length); }

    /// <summary>Bytes that can be read without waiting.</summary>
    public virtual int Available() { return 0; }

    public virtual long GetLength() { return Length; }

    /// <summary>Reads and drops up to count bytes; returns how many were dropped.</summary>
    public virtual long Skip(long count) {
      byte[] buffer = new byte[4096];
      long done = 0;
      while (done < count) {
        int n = Read(buffer, 0, (int)Math.Min(buffer.Length, count - done));
        if (n <= 0) break;
        done += n;
      }
      return done;
    }

    public void pv() { Close(); }
    public Task<int> e(byte[] buffer, int offset, int count) { return ReadAsync(buffer, offset, count); }
    public Task L(byte[] buffer, int offset, int count) { return WriteAsync(buffer, offset, count); }
  }
}
