using System.Collections.Generic;

namespace SftpClient {
  /// <summary>
  /// The byte buffer the DER writer builds in, with inserts at a position for the lengths it
  /// learns late, and the static comparisons its callers share.
  /// </summary>
  internal sealed class BufferComparer {
    private readonly List<byte> data = new List<byte>();

    public static bool a(byte[] a, int aOffset, byte[] b, int bOffset, int count) { return BufferUtil.RangeEquals(a, aOffset, b, bOffset, count); }
    public static bool e(byte[] a, byte[] b) { return StringHelper.BytesEqual(a, b); }
    /// <summary>Where pattern first occurs in data, or -1.</summary>
    public static int W(byte[] data, byte[] pattern) { return BufferUtil.W(data, pattern); }

    public void L(byte[] bytes) { data.AddRange(bytes); }
    public void N(byte b) { data.Add(b); }
    public void W(int b) { data.Add((byte)b); }
    public void Q(byte[] bytes, int from, int to) { for (int i = from; i < to; i++) data.Add(bytes[i]); }
    /// <summary>Inserts bytes at a position.</summary>
    public void Q(byte[] bytes, int position) { data.InsertRange(position, bytes); }
    public int Q() { return data.Count; }
    public bool o(byte[] prefix) { return prefix.Length <= data.Count && BufferUtil.IndexOf(data, prefix.Length, prefix) == 0; }
    public byte[] V() { return data.ToArray(); }
    public string f() { return StringHelper.GetString(data.ToArray()); }
    public void a() { data.Clear(); }
  }
}
