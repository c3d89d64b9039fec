// The base of the project's own DES-family ciphers (TripleDesManaged): 64-bit blocks, random key and IV, DES key parity.
using System.Security.Cryptography;

namespace SftpClient {
  internal abstract class DesAlgorithmBase : BlockCipherBase {
    protected DesAlgorithmBase() {
      LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
      BlockSizeValue = 64;
    }

    public override void GenerateKey() { SetKey(CryptoFactory.RandomBytes(KeySizeValue / 8)); }

    public override void GenerateIV() { SetIV(CryptoFactory.RandomBytes(BlockSizeValue / 8)); }

    /// <summary>Sets the low bit of each of the 8 key bytes at offset so that every byte has odd parity.</summary>
    public static void FixParity(byte[] key, int offset) {
      for (int i = offset; i < offset + 8; i++) {
        int bits = 0;
        for (int b = 1; b < 8; b++) bits += (key[i] >> b) & 1;
        key[i] = (byte)((key[i] & 0xfe) | (bits % 2 == 0 ? 1 : 0));
      }
    }
  }
}
