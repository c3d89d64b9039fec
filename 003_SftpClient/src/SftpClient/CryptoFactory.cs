// Creates the engine's hashes, HMACs, ciphers and random bytes on System.Security.Cryptography.
// Some pieces name it CryptoHelper, with short names; both sets are here.
global using CryptoHelper = SftpClient.CryptoFactory;
using System;
using System.Security.Cryptography;

namespace SftpClient {
  internal static class CryptoFactory {
    private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

    private static string Normalize(string name) { return name.Replace("-", "").Replace("_", "").ToUpperInvariant(); }

    public static HashAlgorithm CreateHash(string name) {
      // Separators and case are dropped first, so "sha-256" and "SHA_256" both reach
      // HashAlgorithm.Create as "SHA256". MD5SHA1 is built here because that factory has no such
      // name; any name it cannot map comes back null and becomes error 1000.
      HashAlgorithm h = Normalize(name) == "MD5SHA1" ? new Md5Sha1Hash() : HashAlgorithm.Create(Normalize(name));
      if (h == null) throw new EngineException(1000, "Unsupported hash algorithm \"" + name + "\".");
      return h;
    }
    public static HashAlgorithm D(string name) { return CreateHash(name); }
    public static HashAlgorithm V(string name) { return CreateHash(name); }
    public static HashAlgorithm f(string name) { return CreateHash(name); }
    public static HashAlgorithm r(string name) { return CreateHash(name); }

    public static KeyedHashAlgorithm CreateKeyedHash(string name) {
      KeyedHashAlgorithm h = KeyedHashAlgorithm.Create(Normalize(name));
      if (h == null) throw new EngineException(1000, "Unsupported MAC algorithm \"" + name + "\".");
      return h;
    }
    public static KeyedHashAlgorithm a(string name) { return CreateKeyedHash(name); }

    public static byte[] GetHashValue(HashAlgorithm hash) { return hash.Hash; }
    public static byte[] U(HashAlgorithm hash) { return hash.Hash; }
    public static byte[] h(HashAlgorithm hash) { return hash.Hash; }

    public static void SetHmacKey(KeyedHashAlgorithm mac, byte[] key) { mac.Key = key; }
    public static void U(KeyedHashAlgorithm mac, byte[] key) { mac.Key = key; }

    public static byte[] RandomBytes(int count) {
      byte[] r = new byte[count];
      random.GetBytes(r);
      return r;
    }
    public static byte[] b(int count) { return RandomBytes(count); }
    public static byte[] Q(int count) { return RandomBytes(count); }

    public static SymmetricAlgorithm P(string name) {
      // Cipher names are not normalized as hash names are. AES goes through Aes.Create; any other
      // name must already be one SymmetricAlgorithm.Create knows.
      SymmetricAlgorithm s = string.Equals(name, "AES", StringComparison.OrdinalIgnoreCase) ? Aes.Create() : SymmetricAlgorithm.Create(name);
      if (s == null) throw new EngineException(1000, "Unsupported cipher \"" + name + "\".");
      return s;
    }
    public static void G(SymmetricAlgorithm cipher, CipherMode mode) { cipher.Mode = mode; }
    public static void Y(SymmetricAlgorithm cipher, int keySize) { cipher.KeySize = keySize; }

    public static AsymmetricAlgorithm I(string name) {
      AsymmetricAlgorithm a = AsymmetricAlgorithm.Create(name);
      if (a == null) throw new EngineException(1000, "Unsupported public key algorithm \"" + name + "\".");
      return a;
    }
    /// <summary>
    /// Only an RSA instance passes the cast; any other key type throws InvalidCastException.
    /// </summary>
    public static RSAParameters Q(AsymmetricAlgorithm rsa, bool includePrivate) { return ((RSA)rsa).ExportParameters(includePrivate); }

    /// <summary>An unsigned big-endian number as an SSH mpint body: no leading zeros, a zero byte ahead of a set top bit.</summary>
    public static byte[] ToUnsignedMpint(byte[] value) {
      // Example: {00,00,80,01} trims to {80,01}, then gains a zero byte, giving {00,80,01}. A zero
      // value stays the single byte {00}.
      byte[] v = TrimLeadingZeros(value);
      if (v.Length > 0 && (v[0] & 0x80) != 0) {
        byte[] r = new byte[v.Length + 1];
        Buffer.BlockCopy(v, 0, r, 1, v.Length);
        return r;
      }
      return v;
    }
    public static byte[] JQ(byte[] value) { return ToUnsignedMpint(value); }

    /// <summary>The number right-aligned in length bytes (leading zeros added or dropped).</summary>
    public static byte[] K(int length, byte[] value) {
      // Example: K(4, {00,01,02}) gives {00,00,01,02}. Only the trimmed length counts against the
      // limit, so {00,00,01,02,03} still fits 4.
      byte[] v = TrimLeadingZeros(value);
      if (v.Length > length) throw new EngineException(1000, "Value is longer than " + length + " bytes.");
      byte[] r = new byte[length];
      Buffer.BlockCopy(v, 0, r, length - v.Length, v.Length);
      return r;
    }

    private static byte[] TrimLeadingZeros(byte[] value) {
      if (value == null) return null;
      // The scan stops before the last byte, so an all-zero value keeps one zero and an empty
      // array stays empty.
      int i = 0;
      while (i < value.Length - 1 && value[i] == 0) i++;
      // With nothing to trim, the caller's own array comes back, not a copy.
      if (i == 0) return value;
      byte[] r = new byte[value.Length - i];
      Buffer.BlockCopy(value, i, r, 0, r.Length);
      return r;
    }

    /// <summary>Drops leading zero bytes from every number of the key.</summary>
    public static void JG(ref RSAParameters p) {
      p.Modulus = TrimLeadingZeros(p.Modulus); p.Exponent = TrimLeadingZeros(p.Exponent);
      p.D = TrimLeadingZeros(p.D); p.P = TrimLeadingZeros(p.P); p.Q = TrimLeadingZeros(p.Q);
      p.DP = TrimLeadingZeros(p.DP); p.DQ = TrimLeadingZeros(p.DQ); p.InverseQ = TrimLeadingZeros(p.InverseQ);
    }

    /// <summary>Drops leading zero bytes from every number of the key.</summary>
    public static void cT(ref DSAParameters p) {
      // Numbers a key lacks, such as X of a public key, stay null.
      p.P = TrimLeadingZeros(p.P); p.Q = TrimLeadingZeros(p.Q); p.G = TrimLeadingZeros(p.G);
      p.Y = TrimLeadingZeros(p.Y); p.X = TrimLeadingZeros(p.X); p.J = TrimLeadingZeros(p.J);
    }
  }
}
