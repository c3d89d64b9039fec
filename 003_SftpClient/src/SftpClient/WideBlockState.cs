// The ChaCha20 stream cipher core (chacha20-poly1305@openssh.com); .NET Framework has none. Some
// pieces name it DW, with the short names kept at the end of this file.
global using DW = SftpClient.WideBlockState;
using System;

namespace SftpClient {
  internal sealed class WideBlockState {
    private readonly uint[] state = new uint[16];
    private readonly uint[] work = new uint[16];
    private bool ietf;

    /// <summary>
    /// key: 32 bytes (16 uses the "expand 16-byte k" form); iv: 8 bytes with a 64-bit block
    /// counter (the original form SSH uses) or 12 bytes with a 32-bit counter.
    /// </summary>
    public void e(byte[] key, byte[] iv, long counter) {
      if (key == null || (key.Length != 32 && key.Length != 16)) throw new EngineException(1000, "ChaCha20 needs a 16 or 32 byte key.");
      if (iv == null || (iv.Length != 8 && iv.Length != 12)) throw new EngineException(1000, "ChaCha20 needs an 8 or 12 byte nonce.");
      string sigma = key.Length == 32 ? "expand 32-byte k" : "expand 16-byte k";
      for (int i = 0; i < 4; i++) state[i] = (uint)(sigma[4 * i] | sigma[4 * i + 1] << 8 | sigma[4 * i + 2] << 16 | sigma[4 * i + 3] << 24);
      for (int i = 0; i < 8; i++) state[4 + i] = LittleEndian(key, (4 * i) % key.Length);
      ietf = iv.Length == 12;
      if (ietf) {
        state[12] = (uint)counter;
        for (int i = 0; i < 3; i++) state[13 + i] = LittleEndian(iv, 4 * i);
      } else {
        state[12] = (uint)counter;
        state[13] = (uint)(counter >> 32);
        state[14] = LittleEndian(iv, 0);
        state[15] = LittleEndian(iv, 4);
      }
    }

    /// <summary>XORs the next 64 bytes of key stream into block (up to 64 bytes) and moves the counter on.</summary>
    public void N(byte[] block) {
      Array.Copy(state, work, 16);
      for (int i = 0; i < 10; i++) {
        Quarter(0, 4, 8, 12); Quarter(1, 5, 9, 13); Quarter(2, 6, 10, 14); Quarter(3, 7, 11, 15);
        Quarter(0, 5, 10, 15); Quarter(1, 6, 11, 12); Quarter(2, 7, 8, 13); Quarter(3, 4, 9, 14);
      }
      for (int i = 0; i < 16 && 4 * i < block.Length; i++) {
        uint k = work[i] + state[i];
        for (int b = 0; b < 4 && 4 * i + b < block.Length; b++) block[4 * i + b] ^= (byte)(k >> (8 * b));
      }
      if (++state[12] == 0 && !ietf) state[13]++;
    }

    private void Quarter(int a, int b, int c, int d) {
      work[a] += work[b]; work[d] = Rotate(work[d] ^ work[a], 16);
      work[c] += work[d]; work[b] = Rotate(work[b] ^ work[c], 12);
      work[a] += work[b]; work[d] = Rotate(work[d] ^ work[a], 8);
      work[c] += work[d]; work[b] = Rotate(work[b] ^ work[c], 7);
    }

    private static uint Rotate(uint v, int n) { return (v << n) | (v >> (32 - n)); }

    private static uint LittleEndian(byte[] b, int i) { return (uint)(b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24); }

    // The names the DW pieces call.
    public void w(byte[] key, byte[] iv, long counter) { e(key, iv, counter); }
    public void S(byte[] block) { N(block); }
    // Decrypting is the same XOR.
    public void Q(byte[] block) { N(block); }
    public void J(byte[] block) { N(block); }
  }
}
