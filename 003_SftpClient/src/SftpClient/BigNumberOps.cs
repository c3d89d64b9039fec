using System;

namespace SftpClient {
  /// <summary>How ComputeDhHash mixes the shared secret into the hash.</summary>
  internal enum DhHashMode {
    /// <summary>hash(prepend || K || append), K big-endian and as long as the prime.</summary>
    Standard
  }

  /// <summary>
  /// Diffie-Hellman arithmetic for the platform path of CryptoDispatcher and SshTransportBase: the
  /// shared secret K stays inside these calls, the way a platform key-agreement API keeps it.
  /// </summary>
  internal static class BigNumberOps {
    private static readonly System.Security.Cryptography.RandomNumberGenerator Random = System.Security.Cryptography.RandomNumberGenerator.Create();

    /// <summary>A private value of bits random bits and generator^value mod modulus.</summary>
    public static ValueItem[] e(ValueItem generator, ValueItem modulus, int bits) {
      ValueItem[] pair = new ValueItem[2];
      byte[] value = new byte[(bits + 7) / 8];
      lock (Random) Random.GetBytes(value);
      pair[0] = new ValueItem(1, value);
      pair[1] = generator.ModPow(pair[0], modulus);
      return pair;
    }

    /// <summary>value^exponent mod modulus as big-endian bytes.</summary>
    public static byte[] U(ValueItem value, ValueItem exponent, ValueItem modulus, ValueItem generator) {
      return value.ModPow(exponent, modulus).W();
    }

    /// <summary>
    /// K = peerPublic^privateValue mod prime, then the hash named hashName over
    /// prepend || K || append. K is padded to the prime's length; prepend carries its mpint header.
    /// </summary>
    public static byte[] ComputeDhHash(ValueItem peerPublic, ValueItem ownPublic, ValueItem privateValue, ValueItem prime, ValueItem generator, DhHashMode mode, string hashName, byte[] prepend, byte[] append) {
      int length = (prime.BitLength() + 7) / 8;
      byte[] k = CipherKey.S(peerPublic.ModPow(privateValue, prime).W(), length);
      byte[] fixedK = new byte[Math.Max(length, k.Length)];
      Array.Copy(k, 0, fixedK, fixedK.Length - k.Length, k.Length);
      HashProvider hash = new HashProvider();
      hash.Initialize(hashName);
      if (prepend != null) hash.Update(prepend, 0, prepend.Length, false);
      hash.Update(fixedK, 0, fixedK.Length, append == null);
      if (append != null) hash.Update(append, 0, append.Length, true);
      return hash.GetHash();
    }
  }
}
