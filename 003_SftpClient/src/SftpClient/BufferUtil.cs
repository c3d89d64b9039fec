// Some pieces name it ByteBuffer2 or ByteBuffer.
global using ByteBuffer2 = SftpClient.BufferUtil;
global using ByteBuffer = SftpClient.BufferUtil;
using System;
using System.Collections.Generic;

namespace SftpClient {
  /// <summary>
  /// A growable byte buffer (channel input, line assembly, packet building) and the byte-array
  /// comparisons the engine shares. Ranges are given as from (inclusive) and to (exclusive).
  /// </summary>
  internal sealed class BufferUtil {
    private readonly List<byte> data;
    private bool blocking;

    public BufferUtil() { data = new List<byte>(); }
    public BufferUtil(int capacity) { data = new List<byte>(capacity); }

    // --- comparisons ---
    public static bool AreEqual(byte[] a, byte[] b) { return StringHelper.BytesEqual(a, b); }
    public static bool ArraysEqual(byte[] a, byte[] b) { return StringHelper.BytesEqual(a, b); }
    public static bool N(byte[] a, byte[] b) { return StringHelper.BytesEqual(a, b); }
    public static bool RangeEquals(byte[] a, int aOffset, byte[] b, int bOffset, int count) {
      // A range past the end of either array compares unequal instead of throwing.
      if (aOffset + count > a.Length || bOffset + count > b.Length) return false;
      for (int i = 0; i < count; i++) if (a[aOffset + i] != b[bOffset + i]) return false;
      return true;
    }
    /// <summary>True when data starts with prefix.</summary>
    public static bool f(byte[] data, byte[] prefix) { return RangeEquals(data, 0, prefix, 0, prefix.Length); }
    /// <summary>Where pattern first occurs in data, or -1.</summary>
    public static int W(byte[] data, byte[] pattern) { return IndexOf(data, data.Length, pattern); }
    /// <summary>
    /// The search covers only the first length items, which lets StartsWith test a prefix alone. An
    /// empty pattern returns 0, even on empty data.
    /// </summary>
    internal static int IndexOf(IList<byte> data, int length, byte[] pattern) {
      for (int i = 0; i + pattern.Length <= length; i++) {
        int j = 0;
        while (j < pattern.Length && data[i + j] == pattern[j]) j++;
        if (j == pattern.Length) return i;
      }
      return -1;
    }

    // --- adding ---
    public void Append(byte b) { data.Add(b); }
    public void AppendByte(byte b) { data.Add(b); }
    public void V(byte b) { data.Add(b); }
    public void Append(byte[] bytes) { data.AddRange(bytes); }
    public void Q(byte[] bytes) { data.AddRange(bytes); }
    /// <summary>
    /// Adds from inclusive up to to exclusive. When to &lt;= from, nothing is added.
    /// </summary>
    public void Append(byte[] bytes, int from, int to) { for (int i = from; i < to; i++) data.Add(bytes[i]); }
    public void AppendRange(byte[] bytes, int from, int to) { Append(bytes, from, to); }
    public void Q(byte[] bytes, int from, int to) { Append(bytes, from, to); }
    public void AppendString(string text) { Append(StringHelper.GetBytes(text)); }
    public void t(string text) { AppendString(text); }

    // --- reading ---
    public int GetLength() { return data.Count; }
    public int Length() { return data.Count; }
    public int g() { return data.Count; }
    public int Count() { return data.Count; }
    public byte ByteAt(int index) { return data[index]; }
    public byte GetByte(int index) { return data[index]; }
    public byte XR(int index) { return data[index]; }
    public int IndexOf(byte[] pattern) { return IndexOf(data, data.Count, pattern); }
    public int XX(byte[] pattern) { return IndexOf(pattern); }
    public bool StartsWith(byte[] prefix) { return prefix.Length <= data.Count && IndexOf(data, prefix.Length, prefix) == 0; }
    /// <summary>
    /// Takes to - from bytes starting at from. A to below from throws.
    /// </summary>
    public byte[] GetRange(int from, int to) { return data.GetRange(from, to - from).ToArray(); }
    public byte[] L(int from, int to) { return GetRange(from, to); }
    public byte[] ToArray() { return data.ToArray(); }
    public byte[] f() { return data.ToArray(); }
    public byte[] V() { return data.ToArray(); }
    public string GetText() { return StringHelper.GetString(data.ToArray()); }

    // --- removing ---
    public void Clear() { data.Clear(); }
    /// <summary>Replaces the contents with bytes.</summary>
    public void Assign(byte[] bytes) { data.Clear(); data.AddRange(bytes); }
    public string ToHexString() { return StringHelper.ToHex(data.ToArray()); }
    public void Q() { data.Clear(); }
    /// <summary>
    /// Removes [from, to): Remove(2, 5) drops three bytes.
    /// </summary>
    public void Remove(int from, int to) { data.RemoveRange(from, to - from); }
    /// <summary>
    /// Returns the same buffer so calls can chain.
    /// </summary>
    public BufferUtil y(int from, int to) { Remove(from, to); return this; }

    /// <summary>Marks the buffer as read by a thread that waits for data (the channel's setting).</summary>
    public void o(bool value) { blocking = value; }
  }
}
