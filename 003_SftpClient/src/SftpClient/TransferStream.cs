// Some pieces name it DataStream.
global using DataStream = SftpClient.TransferStream;
using System;
using System.IO;
using System.Text;

namespace SftpClient {
  /// <summary>
  /// The sync engine's byte stream, read and written in the stream style its callers use: reads
  /// return -1 at the end. The base reads and writes a .NET stream; subclasses override what they
  /// do themselves.
  /// </summary>
  internal class TransferStream {
    private readonly Stream inner;

    protected TransferStream() {}

    protected TransferStream(Stream inner) { this.inner = inner; }

    private Stream Inner {
      get {
        if (inner == null) throw new NotSupportedException("The stream does not support this operation.");
        return inner;
      }
    }

    /// <summary>A .NET stream read and written as a TransferStream.</summary>
    public static explicit operator TransferStream(Stream stream) { return new TransferStream(stream); }

    /// <summary>A TransferStream read and written as a .NET stream.</summary>
    public static explicit operator Stream(TransferStream stream) { return stream.inner ?? new StreamView(stream); }

    // --- reading ---
    public virtual int ReadByte() { return Inner.ReadByte(); }
    public virtual int Read(byte[] buffer) { return Read(buffer, 0, buffer.Length); }
    public virtual int Read(byte[] buffer, int offset, int length) {
      if (length == 0) return 0;
      int n = Inner.Read(buffer, offset, length);
      return n == 0 ? -1 : n;
    }
    public virtual int Available() { return inner != null && inner.CanSeek ? (int)Math.Min(int.MaxValue, inner.Length - inner.Position) : 0; }
    public virtual bool CanRead() { return inner != null && inner.CanRead; }
    public virtual long Seek(long position) { return Inner.Seek(position, SeekOrigin.Begin); }
    public virtual long GetLength() { return Inner.Length; }
    /// <summary>Passes over count bytes.</summary>
    public virtual void Skip(long count) {
      if (inner != null && inner.CanSeek) { inner.Seek(count, SeekOrigin.Current); return; }
      byte[] buffer = new byte[4096];
      while (count > 0) {
        int n = Read(buffer, 0, (int)Math.Min(buffer.Length, count));
        if (n <= 0) break;
        count -= n;
      }
    }

    // --- writing ---
    public virtual void WriteByte(int value) { Inner.WriteByte((byte)value); }
    public virtual void Write(byte[] buffer) { Write(buffer, 0, buffer.Length); }
    public virtual void Write(byte[] buffer, int offset, int length) { Inner.Write(buffer, offset, length); }
    public virtual void Write(string text) { Write(StringHelper.DefaultEncoding().GetBytes(text)); }
    public virtual void Write(long value) { WriteByte((int)value); }
    public virtual void Write(char value) { WriteByte(value); }
    public virtual void Flush() { Inner.Flush(); }
    public virtual void Close() { if (inner != null) inner.Close(); }

    // --- the short names ---
    public int HY() { return ReadByte(); }
    public void HY(long count) { Skip(count); }
    public long HA() { return Available(); }
    public int Tx(byte[] buffer, int offset, int length) { return Read(buffer, offset, length); }
    public void Tu(byte[] buffer, int offset, int length) { Write(buffer, offset, length); }
    public void Hc(byte[] buffer) { Write(buffer); }
    public void Hc() { Flush(); }
    public void Hn() { Close(); }

    /// <summary>A TransferStream seen through System.IO.Stream (read and write in sequence).</summary>
    private sealed class StreamView : Stream {
      private readonly TransferStream owner;
      public StreamView(TransferStream owner) { this.owner = owner; }
      public override bool CanRead { get { return true; } }
      public override bool CanSeek { get { return false; } }
      public override bool CanWrite { get { return true; } }
      public override long Length { get { return owner.GetLength(); } }
      public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
      public override void Flush() { owner.Flush(); }
      public override int Read(byte[] buffer, int offset, int count) { int n = owner.Read(buffer, offset, count); return n < 0 ? 0 : n; }
      public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
      public override void SetLength(long value) { throw new NotSupportedException(); }
      public override void Write(byte[] buffer, int offset, int count) { owner.Write(buffer, offset, count); }
      public override void Close() { owner.Close(); base.Close(); }
    }
  }

  /// <summary>A file written from the start or appended to.</summary>
  internal sealed class CertFile : TransferStream {
    public CertFile(string path) : this(path, false) {}
    public CertFile(string path, bool append) : this(path, append, FileShare.Read) {}
    public CertFile(string path, bool append, FileShare share)
      : base(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share)) {}
  }

  /// <summary>A file read from the start.</summary>
  internal sealed class LocalFileReader : TransferStream {
    public LocalFileReader(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {}
  }

  /// <summary>Reads another TransferStream through a buffer.</summary>
  internal sealed class BufferedInput : TransferStream {
    public BufferedInput(TransferStream source) : base(new BufferedStream((Stream)source)) {}
  }

  /// <summary>Writes another TransferStream through a buffer.</summary>
  internal sealed class BufferedOutput : TransferStream {
    public BufferedOutput(TransferStream target) : base(new BufferedStream((Stream)target)) {}
  }
}
