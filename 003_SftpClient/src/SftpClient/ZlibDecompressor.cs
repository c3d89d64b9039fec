namespace SftpClient {
  /// <summary>
  /// The zlib@openssh.com / zlib decompressor of SshTransportBase: one Inflater over the whole
  /// connection (the caller reads the two-byte zlib header itself), fed a packet at a time.
  /// </summary>
  internal sealed class ZlibDecompressor {
    private readonly Inflater inflater = new Inflater();

    public void SetInput(byte[] data, int offset, int count) { inflater.AddInput(data, offset, count); }

    public int Inflate(byte[] output, int offset, int count) { return inflater.Inflate(output, offset, count); }

    /// <summary>Input bytes not yet decoded, plus decoded bytes not yet read: the caller loops while this is above 0.</summary>
    public int GetAvailableInput() { return inflater.bits.AvailableBytes() + inflater.GetAvailable(); }
  }
}
