using System;

namespace SftpClient {
  /// <summary>
  /// The zlib@openssh.com / zlib compressor of SshTransportBase: LZ77 over a 32 KB history that
  /// lasts the whole connection, dynamic Huffman blocks from DeflateEncoder, and a flush to a
  /// byte boundary at the end of each packet (the caller writes the two-byte zlib header itself).
  /// </summary>
  internal sealed class ZlibCompressor : InflateStreamBase {
    private const int WindowSize = 32768;
    private const int MinMatch = 3;
    private const int MaxMatch = 258;
    private const int MaxChain = 32;
    private readonly DeflateEncoder encoder = new DeflateEncoder();
    private readonly byte[] history = new byte[2 * WindowSize];
    private int historyLength;
    private readonly int[] head = new int[1 << 15];
    private readonly int[] previous = new int[2 * WindowSize];

    public ZlibCompressor() {
      output = new BitBuffer();
      for (int i = 0; i < head.Length; i++) head[i] = -1;
    }

    public override int ReadBytes(byte[] b, int off, int len) { return ReadFromOutput(b, off, len); }

    public override System.Threading.Tasks.Task<int> ReadBytesAsync(byte[] b, int off, int len) {
      return System.Threading.Tasks.Task.FromResult(ReadBytes(b, off, len));
    }

    /// <summary>Starts the output of a new packet; the history and any unflushed bits stay.</summary>
    public void ResetOutput() {
      if (output.bitCount == 0 && output.readPos == output.writePos) output.Reset();
    }

    /// <summary>Compresses all the input given to SetInput into blocks (not final ones).</summary>
    public void SyncFlush() {
      while (inputOffset < inputEnd) {
        int n = Math.Min(inputEnd - inputOffset, WindowSize);
        AppendHistory(inputBuffer, inputOffset, n);
        inputOffset += n;
        CompressFrom(historyLength - n);
      }
      if (encoder.BufferCount > 0) FlushBlock();
    }

    /// <summary>Moves compressed bytes to the caller's buffer.</summary>
    public int Deflate(byte[] b, int off, int len) { return ReadFromOutput(b, off, len); }

    public bool IsInputConsumed() { return inputOffset >= inputEnd && output.IsEmpty(); }

    /// <summary>Ends the packet on a byte boundary (an empty stored block when bits are pending) and reads the rest.</summary>
    public int FlushRemaining(byte[] b, int off, int len) { return FlushAndRead(b, off, len); }

    private void FlushBlock() {
      encoder.FlushBlock(output, false);
      encoder.Reset();
    }

    private void AppendHistory(byte[] data, int offset, int count) {
      if (historyLength + count > history.Length) {
        // Keep the last WindowSize bytes and shift the positions in the hash chains with them.
        int shift = historyLength - WindowSize;
        Array.Copy(history, shift, history, 0, WindowSize);
        historyLength = WindowSize;
        for (int i = 0; i < head.Length; i++) head[i] = head[i] >= shift ? head[i] - shift : -1;
        for (int i = 0; i < WindowSize; i++) {
          int p = previous[i + shift];
          previous[i] = p >= shift ? p - shift : -1;
        }
      }
      Array.Copy(data, offset, history, historyLength, count);
      historyLength += count;
    }

    private int Hash(int position) {
      return ((history[position] << 10) ^ (history[position + 1] << 5) ^ history[position + 2]) & (head.Length - 1);
    }

    private void Insert(int position) {
      if (position + MinMatch > historyLength) return;
      int h = Hash(position);
      previous[position] = head[h];
      head[h] = position;
    }

    private void CompressFrom(int start) {
      int position = start;
      while (position < historyLength) {
        int bestLength = 0, bestDistance = 0;
        if (position + MinMatch <= historyLength) {
          int candidate = head[Hash(position)];
          int limit = Math.Min(MaxMatch, historyLength - position);
          for (int chain = 0; candidate >= 0 && chain < MaxChain; chain++) {
            int distance = position - candidate;
            if (distance > WindowSize || distance <= 0) break;
            int length = 0;
            while (length < limit && history[candidate + length] == history[position + length]) length++;
            if (length > bestLength) {
              bestLength = length;
              bestDistance = distance;
              if (length == limit) break;
            }
            candidate = previous[candidate];
          }
        }
        bool full;
        if (bestLength >= MinMatch) {
          full = encoder.AddMatch(bestLength, bestDistance);
          for (int i = 0; i < bestLength; i++) Insert(position + i);
          position += bestLength;
        } else {
          full = encoder.AddLiteral(history[position]);
          Insert(position);
          position++;
        }
        if (full) FlushBlock();
      }
    }
  }
}
