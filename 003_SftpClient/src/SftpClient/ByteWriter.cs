using System;
using System.Text;

namespace SftpClient {
  /// <summary>
  /// The encoder FirewallSettings2 runs over the proxy credentials: S(format) picks the format
  /// (1 is Base64), f the longest output line, L the data; WL(2) encodes it and S() gives the
  /// result.
  /// </summary>
  internal sealed class ByteWriter {
    private int format = 1;
    private int lineLength = 76;
    private byte[] data = new byte[0];
    private byte[] encoded = new byte[0];

    public ByteWriter(object owner, object context) { }

    public void S(int value) { format = value; }
    public void f(int value) { lineLength = value; }
    public void L(byte[] value) { data = value ?? new byte[0]; }
    public byte[] S() { return encoded; }

    // Action 2 encodes the data.
    public void WL(int action) {
      if (action != 2) throw new EngineException(201, "Unsupported encoder action: " + action);
      if (format != 1) throw new EngineException(201, "Unsupported encoding format: " + format);
      string text = Convert.ToBase64String(data);
      StringBuilder lines = new StringBuilder();
      for (int i = 0; i < text.Length; i += lineLength) {
        if (i > 0) lines.Append("\r\n");
        lines.Append(text, i, Math.Min(lineLength, text.Length - i));
      }
      encoded = Encoding.ASCII.GetBytes(lines.ToString());
    }
  }
}
