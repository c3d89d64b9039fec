using System.IO;

namespace SftpClient {
  /// <summary>Bytes written into memory (the DER codec's output).</summary>
  internal sealed class ByteSink : TransferStream {
    private readonly MemoryStream memory;

    public ByteSink() : this(new MemoryStream()) {}

    private ByteSink(MemoryStream memory) : base(memory) { this.memory = memory; }

    public void Hc(long value) { WriteByte((int)value); }
    /// <summary>How many bytes were written.</summary>
    public long EF() { return memory.Length; }
    public byte[] EO() { return memory.ToArray(); }
    /// <summary>Empties the sink.</summary>
    public void ET() { memory.SetLength(0); }
  }
}
