// The pieces Inflater decodes with (RFC 1951): the bit reader over the compressed input, the
// canonical Huffman decoder, and the 32 KB output window. Inflater calls them by the short names
// kept at the end of each class.
using System;

namespace SftpClient {
  /// <summary>Reads bits least-significant first from the input range it is given.</summary>
  internal sealed class BitReader {
    private byte[] input = new byte[0];
    private int position;
    private int end;
    private uint buffer;
    private int bitCount;

    public void SetInput(byte[] data, int offset, int count) {
      input = data;
      position = offset;
      end = offset + count;
    }

    /// <summary>The next count bits (up to 16) without using them, or -1 when the input has too few.</summary>
    public int Peek(int count) {
      while (bitCount < count) {
        if (position == end) return -1;
        buffer |= (uint)input[position++] << bitCount;
        bitCount += 8;
      }
      return (int)(buffer & ((1u << count) - 1));
    }

    public void Drop(int count) {
      buffer >>= count;
      bitCount -= count;
    }

    public int Read(int count) {
      int value = Peek(count);
      if (value >= 0) Drop(count);
      return value;
    }

    /// <summary>Skips to the next byte boundary.</summary>
    public void AlignToByte() { Drop(bitCount & 7); }

    /// <summary>Input bytes not yet loaded into the bit buffer.</summary>
    public int AvailableBytes() { return end - position; }

    public bool NeedsInput() { return position == end && bitCount < 8; }

    /// <summary>Copies up to count whole bytes (after AlignToByte) into destination.</summary>
    public int CopyBytes(byte[] destination, int offset, int count) {
      int copied = 0;
      while (bitCount >= 8 && copied < count) {
        destination[offset + copied++] = (byte)buffer;
        Drop(8);
      }
      int n = Math.Min(count - copied, end - position);
      Array.Copy(input, position, destination, offset + copied, n);
      position += n;
      return copied + n;
    }

    // The names Inflater calls.
    public int o(int count) { return Read(count); }
    public int S(int count) { return Read(count); }
    public int W(int count) { return Peek(count); }
    public void L(int count) { Drop(count); }
    public void Q() { AlignToByte(); }
    public bool k() { return NeedsInput(); }
    public void V(byte[] data, int offset, int count) { SetInput(data, offset, count); }
  }

  /// <summary>Canonical Huffman decoder built from code lengths (RFC 1951, 3.2.2).</summary>
  internal sealed class HuffmanTree {
    private const int MaxBits = 15;
    private readonly short[] counts = new short[MaxBits + 1];
    private readonly short[] symbols;

    public HuffmanTree(byte[] lengths) {
      symbols = new short[lengths.Length];
      foreach (byte l in lengths) counts[l]++;
      counts[0] = 0;
      short[] offsets = new short[MaxBits + 2];
      for (int len = 1; len <= MaxBits; len++) offsets[len + 1] = (short)(offsets[len] + counts[len]);
      for (int s = 0; s < lengths.Length; s++) if (lengths[s] != 0) symbols[offsets[lengths[s]]++] = (short)s;
    }

    /// <summary>Decodes one symbol, or returns -1 without using any bits when the input has too few.</summary>
    public int Decode(BitReader reader) {
      int code = 0, first = 0, index = 0;
      for (int len = 1; len <= MaxBits; len++) {
        int bits = reader.Peek(len);
        if (bits < 0) return -1;
        code |= (bits >> (len - 1)) & 1;
        int count = counts[len];
        if (code - count < first) {
          reader.Drop(len);
          return symbols[index + (code - first)];
        }
        index += count;
        first += count;
        first <<= 1;
        code <<= 1;
      }
      throw new SshException(101, "Invalid Huffman code.");
    }

    /// <summary>The fixed literal/length code of block type 1.</summary>
    public static HuffmanTree FixedLiterals() {
      byte[] lengths = new byte[288];
      for (int i = 0; i < 288; i++) lengths[i] = (byte)(i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8);
      return new HuffmanTree(lengths);
    }

    /// <summary>The fixed distance code of block type 1.</summary>
    public static HuffmanTree FixedDistances() {
      byte[] lengths = new byte[30];
      for (int i = 0; i < 30; i++) lengths[i] = 5;
      return new HuffmanTree(lengths);
    }

    // The names Inflater calls.
    public int y(BitReader reader) { return Decode(reader); }
    public static HuffmanTree a() { return FixedLiterals(); }
    public static HuffmanTree J() { return FixedDistances(); }
  }

  /// <summary>The sliding window: decoded bytes wait here until read, and stay for back-references.</summary>
  internal sealed class OutputWindow {
    private readonly byte[] window;
    private int writePosition;
    private int pending;

    public OutputWindow(int size) { window = new byte[size]; }

    public void Write(int value) {
      window[writePosition] = (byte)value;
      writePosition = (writePosition + 1) % window.Length;
      pending++;
    }

    public void Repeat(int length, int distance) {
      if (distance > window.Length) throw new SshException(101, "Illegal distance.");
      int from = (writePosition - distance + window.Length) % window.Length;
      for (int i = 0; i < length; i++) {
        Write(window[from]);
        from = (from + 1) % window.Length;
      }
    }

    /// <summary>Copies up to length stored bytes from the input; returns how many.</summary>
    public int CopyStored(BitReader reader, int length) {
      int total = 0;
      length = Math.Min(length, FreeSpace());
      while (length > 0) {
        int n = Math.Min(length, window.Length - writePosition);
        int copied = reader.CopyBytes(window, writePosition, n);
        writePosition = (writePosition + copied) % window.Length;
        pending += copied;
        total += copied;
        length -= copied;
        if (copied < n) break;
      }
      return total;
    }

    /// <summary>Moves up to length decoded bytes to output; returns how many.</summary>
    public int CopyOutput(byte[] output, int offset, int length) {
      int n = Math.Min(length, pending);
      int start = (writePosition - pending + window.Length) % window.Length;
      for (int i = 0; i < n; i++) output[offset + i] = window[(start + i) % window.Length];
      pending -= n;
      return n;
    }

    public int FreeSpace() { return window.Length - pending; }
    public int Available() { return pending; }

    // The names Inflater calls.
    public void Q(int value) { Write(value); }
    public void S(int length, int distance) { Repeat(length, distance); }
    public int J(BitReader reader, int length) { return CopyStored(reader, length); }
    public int L(byte[] output, int offset, int length) { return CopyOutput(output, offset, length); }
    public int e() { return FreeSpace(); }
    public int k() { return Available(); }
  }
}
