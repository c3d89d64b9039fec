// The Twofish block function (128-bit block, 128 to 256-bit key) under the Twofish transforms.
using System;

namespace SftpClient {
  internal static class TwofishCore {
    /// <summary>
    /// Eight 4-bit tables: tables 0 to 3 build q0 and tables 4 to 7 build q1, two tables per round
    /// of Permutation.
    /// </summary>
    private static readonly byte[][] QTables = {
      new byte[] { 0x8, 0x1, 0x7, 0xD, 0x6, 0xF, 0x3, 0x2, 0x0, 0xB, 0x5, 0x9, 0xE, 0xC, 0xA, 0x4 },
      new byte[] { 0xE, 0xC, 0xB, 0x8, 0x1, 0x2, 0x3, 0x5, 0xF, 0x4, 0xA, 0x6, 0x7, 0x0, 0x9, 0xD },
      new byte[] { 0xB, 0xA, 0x5, 0xE, 0x6, 0xD, 0x9, 0x0, 0xC, 0x8, 0xF, 0x3, 0x2, 0x4, 0x7, 0x1 },
      new byte[] { 0xD, 0x7, 0xF, 0x4, 0x1, 0x2, 0x6, 0xE, 0x9, 0xB, 0x3, 0x0, 0x8, 0x5, 0xC, 0xA },
      new byte[] { 0x2, 0x8, 0xB, 0xD, 0xF, 0x7, 0x6, 0xE, 0x3, 0x1, 0x9, 0x4, 0x0, 0xA, 0xC, 0x5 },
      new byte[] { 0x1, 0xE, 0x2, 0xB, 0x4, 0xC, 0x3, 0x7, 0x6, 0xD, 0xA, 0x5, 0xF, 0x9, 0x0, 0x8 },
      new byte[] { 0x4, 0xC, 0x7, 0x5, 0x1, 0x6, 0x9, 0xA, 0x0, 0xE, 0xD, 0x8, 0x2, 0xB, 0x3, 0xF },
      new byte[] { 0xB, 0x9, 0x5, 0x1, 0xC, 0x3, 0xD, 0xE, 0x6, 0x4, 0x7, 0xF, 0x2, 0x0, 0x8, 0xA } };
    private static readonly byte[,] Mds = { { 0x01, 0xEF, 0x5B, 0x5B }, { 0x5B, 0xEF, 0xEF, 0x01 }, { 0xEF, 0x5B, 0x01, 0xEF }, { 0xEF, 0x01, 0xEF, 0x5B } };
    private static readonly byte[,] Rs = {
      { 0x01, 0xA4, 0x55, 0x87, 0x5A, 0x58, 0xDB, 0x9E }, { 0xA4, 0x56, 0x82, 0xF3, 0x1E, 0xC6, 0x68, 0xE5 },
      { 0x02, 0xA1, 0xFC, 0xC1, 0x47, 0xAE, 0x3D, 0x19 }, { 0xA4, 0x55, 0x87, 0x5A, 0x58, 0xDB, 0x9E, 0x03 } };
    private static readonly byte[] Q0 = new byte[256], Q1 = new byte[256];

    /// <summary>
    /// q0 and q1 are computed once for all 256 inputs, and every lookup below reads them.
    /// </summary>
    static TwofishCore() {
      for (int x = 0; x < 256; x++) {
        Q0[x] = Permutation(x, 0);
        Q1[x] = Permutation(x, 4);
      }
    }

    private static byte Permutation(int x, int t) {
      int a = x >> 4, b = x & 15;
      for (int step = 0; step < 2; step++) {
        // Once masked to 4 bits, (b >> 1) | (b << 3) rotates the nibble right by one; 8 * a keeps
        // only a's low bit, at bit 3.
        int a1 = a ^ b, b1 = (a ^ ((b >> 1) | (b << 3)) ^ (8 * a)) & 15;
        a = QTables[t + 2 * step][a1];
        b = QTables[t + 2 * step + 1][b1];
      }
      // b becomes the high nibble and a the low one.
      return (byte)(16 * b + a);
    }

    /// <summary>
    /// Multiplies in GF(2^8), reducing by polynomial: 0x169 for the MDS matrix and 0x14D for the RS
    /// matrix.
    /// </summary>
    private static int GfMultiply(int a, int b, int polynomial) {
      int r = 0;
      for (; b != 0; b >>= 1) {
        if ((b & 1) != 0) r ^= a;
        a <<= 1;
        if ((a & 0x100) != 0) a ^= polynomial;
      }
      return r;
    }

    /// <summary>Byte j of h(): the q-box chain of x keyed by the k words of list.</summary>
    private static int KeyedByte(int j, int x, uint[] list, int k) {
      // k is the key length in 64-bit words. With 4 every layer runs, 3 skips the first, and 2
      // starts at list[1].
      if (k == 4) x = (j == 0 || j == 3 ? Q1[x] : Q0[x]) ^ (byte)(list[3] >> (8 * j));
      if (k >= 3) x = (j < 2 ? Q1[x] : Q0[x]) ^ (byte)(list[2] >> (8 * j));
      x = (j == 1 || j == 3 ? Q1[x] : Q0[x]) ^ (byte)(list[1] >> (8 * j));
      x = (j == 2 || j == 3 ? Q1[x] : Q0[x]) ^ (byte)(list[0] >> (8 * j));
      return j == 0 || j == 2 ? Q1[x] : Q0[x];
    }

    /// <summary>Column j of the MDS matrix times y.</summary>
    private static uint MdsColumn(int j, int y) {
      uint r = 0;
      for (int i = 0; i < 4; i++) r |= (uint)GfMultiply(Mds[i, j], y, 0x169) << (8 * i);
      return r;
    }

    private static uint H(uint x, uint[] list, int k) {
      uint r = 0;
      for (int j = 0; j < 4; j++) r ^= MdsColumn(j, KeyedByte(j, (int)(x >> (8 * j)) & 0xff, list, k));
      return r;
    }

    private static uint Rol(uint v, int n) { return (v << n) | (v >> (32 - n)); }

    private static uint Word(byte[] b, int i) { return (uint)(b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24); }

    /// <summary>The 40 round keys, and the four key-dependent S-boxes already multiplied by their MDS column.</summary>
    internal static void ExpandKey(byte[] key, uint[] subKeys, uint[] sBoxes) {
      // Shorter keys are padded with zeros to the next of 128, 192 and 256 bits.
      int length = key.Length <= 16 ? 16 : (key.Length <= 24 ? 24 : 32);
      byte[] padded = new byte[length];
      Array.Copy(key, padded, Math.Min(key.Length, length));
      // k is 2, 3 or 4 for 128, 192 and 256-bit keys.
      int k = length / 8;
      uint[] even = new uint[k], odd = new uint[k], sKey = new uint[k];
      for (int i = 0; i < k; i++) {
        even[i] = Word(padded, 8 * i);
        odd[i] = Word(padded, 8 * i + 4);
        uint s = 0;
        for (int row = 0; row < 4; row++) {
          int v = 0;
          for (int col = 0; col < 8; col++) v ^= GfMultiply(Rs[row, col], padded[8 * i + col], 0x14D);
          s |= (uint)v << (8 * row);
        }
        // The S-box key words are stored in reverse order of the key words they come from.
        sKey[k - 1 - i] = s;
      }
      for (int i = 0; i < 20; i++) {
        // Multiplying by 0x01010101 copies the byte into all four lanes: i = 1 gives 0x02020202
        // here and 0x03030303 below.
        uint a = H((uint)(2 * i) * 0x01010101u, even, k);
        uint b = Rol(H((uint)(2 * i + 1) * 0x01010101u, odd, k), 8);
        subKeys[2 * i] = a + b;
        subKeys[2 * i + 1] = Rol(a + 2 * b, 9);
      }
      for (int j = 0; j < 4; j++)
        for (int x = 0; x < 256; x++) sBoxes[256 * j + x] = MdsColumn(j, KeyedByte(j, x, sKey, k));
    }

    private static uint G(uint x, uint[] sBoxes) {
      return sBoxes[x & 0xff] ^ sBoxes[256 + ((x >> 8) & 0xff)] ^ sBoxes[512 + ((x >> 16) & 0xff)] ^ sBoxes[768 + (x >> 24)];
    }

    internal static void Encrypt(byte[] block, uint[] subKeys, uint[] sBoxes) {
      uint[] r = new uint[4];
      // Keys 0 to 3 whiten the input, 4 to 7 whiten the output, and 8 to 39 feed the 16 rounds.
      for (int i = 0; i < 4; i++) r[i] = Word(block, 4 * i) ^ subKeys[i];
      for (int round = 0; round < 16; round++) {
        uint t0 = G(r[0], sBoxes), t1 = G(Rol(r[1], 8), sBoxes);
        uint f0 = t0 + t1 + subKeys[2 * round + 8], f1 = t0 + 2 * t1 + subKeys[2 * round + 9];
        uint n2 = Rol(r[2] ^ f0, 31), n3 = Rol(r[3], 1) ^ f1;
        r[2] = r[0]; r[3] = r[1]; r[0] = n2; r[1] = n3;
      }
      // The halves are swapped on output to undo the last round's swap.
      for (int i = 0; i < 4; i++) Put(r[(i + 2) % 4] ^ subKeys[i + 4], block, 4 * i);
    }

    internal static void Decrypt(byte[] block, uint[] subKeys, uint[] sBoxes) {
      uint[] r = new uint[4];
      // Decryption loads into the swapped positions and strips the output whitening first,
      // inverting Encrypt's last step.
      for (int i = 0; i < 4; i++) r[(i + 2) % 4] = Word(block, 4 * i) ^ subKeys[i + 4];
      for (int round = 15; round >= 0; round--) {
        uint n2 = r[0], n3 = r[1];
        r[0] = r[2]; r[1] = r[3];
        uint t0 = G(r[0], sBoxes), t1 = G(Rol(r[1], 8), sBoxes);
        uint f0 = t0 + t1 + subKeys[2 * round + 8], f1 = t0 + 2 * t1 + subKeys[2 * round + 9];
        r[2] = Rol(n2, 1) ^ f0;
        r[3] = Rol(n3 ^ f1, 31);
      }
      for (int i = 0; i < 4; i++) Put(r[i] ^ subKeys[i], block, 4 * i);
    }

    private static void Put(uint v, byte[] b, int i) {
      b[i] = (byte)v; b[i + 1] = (byte)(v >> 8); b[i + 2] = (byte)(v >> 16); b[i + 3] = (byte)(v >> 24);
    }
  }
}
