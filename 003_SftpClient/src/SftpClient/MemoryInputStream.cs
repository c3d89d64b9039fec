using System.IO;

namespace SftpClient {
  /// <summary>Bytes in memory read as a TransferStream.</summary>
  internal sealed class MemoryInputStream : TransferStream {
    public MemoryInputStream(byte[] data) : base(new MemoryStream(data ?? new byte[0], false)) {
    }
  }
}
