// Hash_DRBG with SHA-256 (NIST SP 800-90A, 10.1.1): the random source CryptoDispatcher uses when
// the "hash_drbg" source is selected. It is seeded, and reseeded every 10000 requests, from the
// system's generator.
using System;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class HashDrbg : RandomNumberGenerator {
    /// <summary>
    /// 440 bits is the seed length SP 800-90A gives for SHA-256.
    /// </summary>
    private const int SeedLength = 55; // 440 bits
    private const int ReseedInterval = 10000;
    private readonly RandomNumberGenerator entropy = RandomNumberGenerator.Create();
    private readonly SHA256 sha = SHA256.Create();
    private byte[] v;
    private byte[] c;
    private long reseedCounter;

    public HashDrbg() {
      Seed(new byte[0]);
    }

    private byte[] Entropy(int count) {
      byte[] b = new byte[count];
      entropy.GetBytes(b);
      return b;
    }

    private void Seed(byte[] prefix) {
      // The material is 32 bytes of entropy and a 16-byte nonce. The prefix is empty at first and
      // 0x01 || V on reseed.
      byte[] material = StringHelper.Concat(prefix, StringHelper.Concat(Entropy(32), Entropy(16)));
      v = HashDf(material, SeedLength);
      // C = Hash_df(0x00 || V, 440 bits).
      c = HashDf(StringHelper.Concat(new byte[] { 0 }, v), SeedLength);
      reseedCounter = 1;
    }

    private byte[] HashDf(byte[] input, int length) {
      byte[] result = new byte[length];
      int bits = length * 8;
      int done = 0;
      for (byte counter = 1; done < length; counter++) {
        // Each block hashes counter || bit count (32-bit big-endian) || input; 55 bytes take two
        // SHA-256 blocks, 32 + 23.
        byte[] block = sha.ComputeHash(StringHelper.Concat(new byte[] { counter, (byte)(bits >> 24), (byte)(bits >> 16), (byte)(bits >> 8), (byte)bits }, input));
        int n = Math.Min(block.Length, length - done);
        Array.Copy(block, 0, result, done, n);
        done += n;
      }
      return result;
    }

    /// <summary>target = (target + addend) mod 2^(8 * target.Length), big-endian.</summary>
    private static void Add(byte[] target, byte[] addend) {
      int carry = 0;
      for (int i = 1; i <= target.Length; i++) {
        // A shorter addend is zero-extended on the left, and the carry out of the top byte is
        // dropped.
        int sum = target[target.Length - i] + (i <= addend.Length ? addend[addend.Length - i] : 0) + carry;
        target[target.Length - i] = (byte)sum;
        carry = sum >> 8;
      }
    }

    public override void GetBytes(byte[] data) {
      // The lock stops concurrent requests from interleaving updates to V and the counter.
      lock (this) {
        // Reseed once more than 10000 requests have been served since the last seed.
        if (reseedCounter > ReseedInterval) Seed(StringHelper.Concat(new byte[] { 1 }, v));
        byte[] d = (byte[])v.Clone();
        int done = 0;
        while (done < data.Length) {
          byte[] block = sha.ComputeHash(d);
          int n = Math.Min(block.Length, data.Length - done);
          Array.Copy(block, 0, data, done, n);
          done += n;
          // The working copy counts up from V so that blocks differ; V itself changes only below.
          Add(d, new byte[] { 1 });
        }
        // Update step: V = V + Hash(0x03 || V) + C + reseed counter.
        byte[] h = sha.ComputeHash(StringHelper.Concat(new byte[] { 3 }, v));
        Add(v, h);
        Add(v, c);
        Add(v, new byte[] { (byte)(reseedCounter >> 24), (byte)(reseedCounter >> 16), (byte)(reseedCounter >> 8), (byte)reseedCounter });
        reseedCounter++;
      }
    }

    public override void GetNonZeroBytes(byte[] data) {
      byte[] one = new byte[1];
      for (int i = 0; i < data.Length; i++) {
        // Zero bytes are redrawn one at a time, each draw a full request that advances the state.
        do { GetBytes(one); } while (one[0] == 0);
        data[i] = one[0];
      }
    }
  }
}
