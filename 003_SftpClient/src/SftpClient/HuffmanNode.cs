namespace SftpClient {
  /// <summary>
  /// A node of the Huffman tree HuffmanEncoder builds: a leaf holds a symbol and its frequency,
  /// an inner node the sum of its two children. The encoder calls the short names.
  /// </summary>
  internal sealed class HuffmanNode {
    /// <summary>Frequency (the heap's sort key).</summary>
    internal int j;
    /// <summary>Symbol of a leaf, -1 for an inner node.</summary>
    internal int F;
    private readonly HuffmanNode left;
    private readonly HuffmanNode right;

    public HuffmanNode(int frequency, int symbol) {
      j = frequency;
      F = symbol;
    }

    public HuffmanNode(HuffmanNode first, HuffmanNode second) {
      j = first.j + second.j;
      F = -1;
      left = first;
      right = second;
    }

    /// <summary>Writes each leaf's depth into lengths[symbol]; the root is at depth 0.</summary>
    public void U(byte[] lengths, int depth) {
      if (left == null) {
        lengths[F] = (byte)depth;
        return;
      }
      left.U(lengths, depth + 1);
      right.U(lengths, depth + 1);
    }
  }
}
