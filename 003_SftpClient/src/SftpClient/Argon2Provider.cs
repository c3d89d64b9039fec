// Argon2d, Argon2i and Argon2id (RFC 9106, version 0x13) behind CryptoDispatcher.DeriveArgon2Key,
// with its BLAKE2b (RFC 7693). The dispatcher calls the setters by their short names.
using System;

namespace SftpClient {
  internal sealed class Argon2Provider {
    private int type = 2;
    private int iterations = 3;
    private int memoryKiB = 65536;
    private int parallelism = 1;
    private int outputLength = 32;
    private byte[] salt = new byte[0];
    private byte[] secret = new byte[0];
    private byte[] associatedData = new byte[0];

    /// <summary>0 Argon2d, 1 Argon2i, 2 Argon2id.</summary>
    public void S(int value) { type = value; }
    public void J(int value) { iterations = value; }
    /// <summary>Memory in KiB (1 KiB blocks).</summary>
    public void M(int value) { memoryKiB = value; }
    public void X(int value) { parallelism = value; }
    public void b(int value) { outputLength = value; }
    public void Q(byte[] value) { salt = value ?? new byte[0]; }
    public void U(byte[] value) { secret = value ?? new byte[0]; }
    public void V(byte[] value) { associatedData = value ?? new byte[0]; }

    public byte[] y(byte[] password, int offset, int length) {
      // RFC 9106 requires at least 8 KiB per lane, so each of the four segments in a lane holds at
      // least two blocks.
      if (parallelism < 1 || iterations < 1 || outputLength < 4 || memoryKiB < 8 * parallelism) throw new System.Security.Cryptography.CryptographicException("Invalid Argon2 parameters.");
      byte[] pwd = new byte[length];
      Array.Copy(password, offset, pwd, 0, length);
      Blake2b h0 = new Blake2b(64);
      // H0 input order is fixed: p, tag length, m, t, version 0x13, type, each as 32-bit
      // little-endian.
      foreach (int v in new[] { parallelism, outputLength, memoryKiB, iterations, 0x13, type }) h0.Update(Le32(v));
      // Each variable-length field is prefixed by its byte length, so an empty field still adds
      // four zero bytes.
      foreach (byte[] field in new[] { pwd, salt, secret, associatedData }) { h0.Update(Le32(field.Length)); h0.Update(field); }
      byte[] seed = h0.Final();

      int lanes = parallelism;
      // Rounds down to a multiple of 4 blocks per lane. For example, 65536 KiB with 1 lane gives
      // segment 16384 and laneLength 65536.
      int segment = memoryKiB / (4 * lanes);
      int laneLength = 4 * segment;
      ulong[][] memory = new ulong[lanes * laneLength][];
      for (int l = 0; l < lanes; l++) {
        for (int j = 0; j < 2; j++) {
          // The first two blocks of each lane are H'(H0 || LE32(j) || LE32(lane)), which is why
          // filling later starts at index 2.
          byte[] block = HashLong(StringHelper.Concat(seed, StringHelper.Concat(Le32(j), Le32(l))), 1024);
          memory[l * laneLength + j] = ToWords(block);
        }
      }
      for (int pass = 0; pass < iterations; pass++) {
        for (int slice = 0; slice < 4; slice++) {
          for (int l = 0; l < lanes; l++) FillSegment(memory, pass, slice, l, lanes, laneLength, segment);
        }
      }
      // The result is the XOR of the last block of every lane.
      ulong[] final = (ulong[])memory[laneLength - 1].Clone();
      for (int l = 1; l < lanes; l++) {
        ulong[] last = memory[l * laneLength + laneLength - 1];
        for (int i = 0; i < 128; i++) final[i] ^= last[i];
      }
      return HashLong(ToBytes(final), outputLength);
    }

    private void FillSegment(ulong[][] memory, int pass, int slice, int lane, int lanes, int laneLength, int segment) {
      // Argon2id uses data-independent addressing only for the first two slices of pass 0.
      bool independent = type == 1 || (type == 2 && pass == 0 && slice < 2);
      ulong[] input = null, address = null;
      if (independent) {
        input = new ulong[128];
        input[0] = (ulong)pass; input[1] = (ulong)lane; input[2] = (ulong)slice;
        input[3] = (ulong)(lanes * laneLength); input[4] = (ulong)iterations; input[5] = (ulong)type;
      }
      int start = (pass == 0 && slice == 0) ? 2 : 0;
      // The c % 128 check below never fires when filling starts at 2, so the first address block
      // is made here.
      if (independent && start != 0) address = NextAddresses(input);
      for (int c = start; c < segment; c++) {
        int index = slice * segment + c;
        // Index 0 of a later pass chains from the lane's last block.
        int previous = index == 0 ? laneLength - 1 : index - 1;
        ulong random;
        if (independent) {
          if (c % 128 == 0) address = NextAddresses(input);
          random = address[c % 128];
        } else {
          random = memory[lane * laneLength + previous][0];
        }
        ulong j1 = random & 0xffffffffUL, j2 = random >> 32;
        // In the first slice of pass 0, other lanes have nothing filled yet, so only the own lane
        // is referenced.
        int refLane = (pass == 0 && slice == 0) ? lane : (int)(j2 % (ulong)lanes);
        bool sameLane = refLane == lane;
        long area;
        // When c is 0, the block just before this segment is still being written in other lanes,
        // so it is excluded.
        if (pass == 0) area = sameLane ? index - 1 : slice * segment - (c == 0 ? 1 : 0);
        else area = sameLane ? laneLength - segment + c - 1 : laneLength - segment - (c == 0 ? 1 : 0);
        // Squaring J1 biases the reference toward recently written blocks.
        ulong x = (j1 * j1) >> 32;
        ulong yv = ((ulong)area * x) >> 32;
        long relative = area - 1 - (long)yv;
        // In later passes the window starts just after the current segment and wraps modulo
        // laneLength.
        long startPosition = (pass == 0 || slice == 3) ? 0 : (slice + 1) * segment;
        int refIndex = (int)((startPosition + relative) % laneLength);
        ulong[] next = Compress(memory[lane * laneLength + previous], memory[refLane * laneLength + refIndex]);
        ulong[] current = memory[lane * laneLength + index];
        // From pass 1 on, version 0x13 XORs the new block into the old one instead of overwriting
        // it.
        if (pass > 0 && current != null) for (int i = 0; i < 128; i++) next[i] ^= current[i];
        memory[lane * laneLength + index] = next;
      }
    }

    private static ulong[] NextAddresses(ulong[] input) {
      // The counter in word 6 starts at 1 on the first call; each call yields 128 reference
      // values.
      input[6]++;
      return Compress(new ulong[128], Compress(new ulong[128], input));
    }

    /// <summary>G(X, Y): R = X xor Y, P on each row then each column, result xor R.</summary>
    private static ulong[] Compress(ulong[] x, ulong[] y) {
      ulong[] r = new ulong[128];
      for (int i = 0; i < 128; i++) r[i] = x[i] ^ y[i];
      ulong[] z = (ulong[])r.Clone();
      int[] idx = new int[16];
      for (int row = 0; row < 8; row++) {
        for (int k = 0; k < 16; k++) idx[k] = 16 * row + k;
        Permute(z, idx);
      }
      for (int col = 0; col < 8; col++) {
        for (int k = 0; k < 8; k++) { idx[2 * k] = 2 * col + 16 * k; idx[2 * k + 1] = 2 * col + 16 * k + 1; }
        Permute(z, idx);
      }
      for (int i = 0; i < 128; i++) z[i] ^= r[i];
      return z;
    }

    private static void Permute(ulong[] v, int[] i) {
      GB(v, i[0], i[4], i[8], i[12]); GB(v, i[1], i[5], i[9], i[13]); GB(v, i[2], i[6], i[10], i[14]); GB(v, i[3], i[7], i[11], i[15]);
      GB(v, i[0], i[5], i[10], i[15]); GB(v, i[1], i[6], i[11], i[12]); GB(v, i[2], i[7], i[8], i[13]); GB(v, i[3], i[4], i[9], i[14]);
    }

    private static ulong Rotr(ulong w, int n) { return (w >> n) | (w << (64 - n)); }

    /// <summary>
    /// BlaMka term: 2 times the product of the low 32 bits of each word, wrapping mod 2^64.
    /// </summary>
    private static ulong Mul(ulong a, ulong b) { return 2 * (a & 0xffffffffUL) * (b & 0xffffffffUL); }

    private static void GB(ulong[] v, int a, int b, int c, int d) {
      v[a] = v[a] + v[b] + Mul(v[a], v[b]); v[d] = Rotr(v[d] ^ v[a], 32);
      v[c] = v[c] + v[d] + Mul(v[c], v[d]); v[b] = Rotr(v[b] ^ v[c], 24);
      v[a] = v[a] + v[b] + Mul(v[a], v[b]); v[d] = Rotr(v[d] ^ v[a], 16);
      v[c] = v[c] + v[d] + Mul(v[c], v[d]); v[b] = Rotr(v[b] ^ v[c], 63);
    }

    /// <summary>H' (RFC 9106, 3.3): BLAKE2b stretched to any length.</summary>
    private static byte[] HashLong(byte[] input, int length) {
      byte[] prefixed = StringHelper.Concat(Le32(length), input);
      // Tags up to 64 bytes take a single BLAKE2b over LE32(length) || input.
      if (length <= 64) return Blake2b.Hash(prefixed, length);
      byte[] output = new byte[length];
      byte[] v = Blake2b.Hash(prefixed, 64);
      int done = 0;
      // Each full hash contributes only its first 32 bytes, and the final hash supplies the last
      // 33 to 64 bytes. For 1024 bytes, 30 chunks of 32 plus one 64-byte hash give 1024.
      while (length - done > 64) {
        Array.Copy(v, 0, output, done, 32);
        done += 32;
        if (length - done > 64) v = Blake2b.Hash(v, 64);
      }
      byte[] last = Blake2b.Hash(v, length - done);
      Array.Copy(last, 0, output, done, last.Length);
      return output;
    }

    private static byte[] Le32(int v) { return new byte[] { (byte)v, (byte)(v >> 8), (byte)(v >> 16), (byte)(v >> 24) }; }

    private static ulong[] ToWords(byte[] block) {
      ulong[] w = new ulong[128];
      for (int i = 0; i < 128; i++) w[i] = BitConverter.ToUInt64(block, 8 * i);
      return w;
    }

    private static byte[] ToBytes(ulong[] words) {
      byte[] b = new byte[8 * words.Length];
      for (int i = 0; i < words.Length; i++) for (int k = 0; k < 8; k++) b[8 * i + k] = (byte)(words[i] >> (8 * k));
      return b;
    }

    /// <summary>BLAKE2b without a key (RFC 7693).</summary>
    internal sealed class Blake2b {
      private static readonly ulong[] IV = {
        0x6a09e667f3bcc908UL, 0xbb67ae8584caa73bUL, 0x3c6ef372fe94f82bUL, 0xa54ff53a5f1d36f1UL,
        0x510e527fade682d1UL, 0x9b05688c2b3e6c1fUL, 0x1f83d9abfb41bd6bUL, 0x5be0cd19137e2179UL };
      private static readonly byte[,] Sigma = {
        { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 }, { 14, 10, 4, 8, 9, 15, 13, 6, 1, 12, 0, 2, 11, 7, 5, 3 },
        { 11, 8, 12, 0, 5, 2, 15, 13, 10, 14, 3, 6, 7, 1, 9, 4 }, { 7, 9, 3, 1, 13, 12, 11, 14, 2, 6, 5, 10, 4, 0, 15, 8 },
        { 9, 0, 5, 7, 2, 4, 10, 15, 14, 1, 11, 12, 6, 8, 3, 13 }, { 2, 12, 6, 10, 0, 11, 8, 3, 4, 13, 7, 5, 15, 14, 1, 9 },
        { 12, 5, 1, 15, 14, 13, 4, 10, 0, 7, 6, 3, 9, 2, 8, 11 }, { 13, 11, 7, 14, 12, 1, 3, 9, 5, 0, 15, 4, 8, 6, 2, 10 },
        { 6, 15, 14, 9, 11, 3, 0, 8, 12, 2, 13, 7, 1, 4, 10, 5 }, { 10, 2, 8, 4, 7, 6, 1, 5, 15, 11, 9, 14, 3, 12, 13, 0 } };
      private readonly ulong[] h = new ulong[8];
      private readonly byte[] buffer = new byte[128];
      private int bufferLength;
      private ulong counter;
      private readonly int outLength;

      public Blake2b(int outLength) {
        this.outLength = outLength;
        Array.Copy(IV, h, 8);
        // Parameter block word 0: digest length, key length 0, fanout 1, depth 1.
        h[0] ^= 0x01010000UL ^ (ulong)outLength;
      }

      public static byte[] Hash(byte[] data, int outLength) {
        Blake2b b = new Blake2b(outLength);
        b.Update(data);
        return b.Final();
      }

      public void Update(byte[] data) {
        foreach (byte x in data) {
          // A full buffer is compressed only when more data arrives, so the final block always
          // gets the last-block flag. Empty input still compresses one zero block.
          if (bufferLength == 128) {
            counter += 128;
            Compress(false);
            bufferLength = 0;
          }
          buffer[bufferLength++] = x;
        }
      }

      public byte[] Final() {
        counter += (ulong)bufferLength;
        for (int i = bufferLength; i < 128; i++) buffer[i] = 0;
        Compress(true);
        byte[] result = new byte[outLength];
        for (int i = 0; i < outLength; i++) result[i] = (byte)(h[i / 8] >> (8 * (i % 8)));
        return result;
      }

      private void Compress(bool last) {
        ulong[] m = new ulong[16];
        for (int i = 0; i < 16; i++) m[i] = BitConverter.ToUInt64(buffer, 8 * i);
        ulong[] v = new ulong[16];
        Array.Copy(h, v, 8);
        Array.Copy(IV, 0, v, 8, 8);
        v[12] ^= counter;
        if (last) v[14] = ~v[14];
        for (int r = 0; r < 12; r++) {
          // BLAKE2b runs 12 rounds; rounds 10 and 11 reuse Sigma rows 0 and 1.
          int s = r % 10;
          G(v, 0, 4, 8, 12, m[Sigma[s, 0]], m[Sigma[s, 1]]); G(v, 1, 5, 9, 13, m[Sigma[s, 2]], m[Sigma[s, 3]]);
          G(v, 2, 6, 10, 14, m[Sigma[s, 4]], m[Sigma[s, 5]]); G(v, 3, 7, 11, 15, m[Sigma[s, 6]], m[Sigma[s, 7]]);
          G(v, 0, 5, 10, 15, m[Sigma[s, 8]], m[Sigma[s, 9]]); G(v, 1, 6, 11, 12, m[Sigma[s, 10]], m[Sigma[s, 11]]);
          G(v, 2, 7, 8, 13, m[Sigma[s, 12]], m[Sigma[s, 13]]); G(v, 3, 4, 9, 14, m[Sigma[s, 14]], m[Sigma[s, 15]]);
        }
        for (int i = 0; i < 8; i++) h[i] ^= v[i] ^ v[i + 8];
      }

      private static void G(ulong[] v, int a, int b, int c, int d, ulong x, ulong y) {
        v[a] = v[a] + v[b] + x; v[d] = Rotr(v[d] ^ v[a], 32);
        v[c] = v[c] + v[d]; v[b] = Rotr(v[b] ^ v[c], 24);
        v[a] = v[a] + v[b] + y; v[d] = Rotr(v[d] ^ v[a], 16);
        v[c] = v[c] + v[d]; v[b] = Rotr(v[b] ^ v[c], 63);
      }
    }
  }
}
