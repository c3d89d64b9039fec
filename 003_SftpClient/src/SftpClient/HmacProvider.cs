// The HMAC engine behind CryptoDispatcher's keyed-hash calls (RFC 2104 over the hashes of
// HashProvider). The dispatcher picks a native or a managed provider; both run this code.
global using NativeHmacProvider = SftpClient.HmacProvider;
global using ManagedHmacProvider = SftpClient.HmacProvider;
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class HmacProvider : IHashOps {
    private string hashName;
    private byte[] key;
    private HashAlgorithm inner;
    private byte[] mac;

    /// <summary>Whether the platform's own classes compute this HMAC (MD5, SHA-1 and SHA-2).</summary>
    public static bool N(string algorithm) {
      string hash = HashNameOf(algorithm);
      return hash != null && HashProvider.M(hash);
    }

    /// <summary>"HMAC-SHA-256", "hmacsha256" and the like name their hash after the prefix.</summary>
    private static string HashNameOf(string algorithm) {
      string name = algorithm.ToLower(CultureInfo.InvariantCulture).Replace("-", "");
      return name.StartsWith("hmac") ? name.Substring(4) : null;
    }

    private static int BlockSizeOf(string hash) {
      return (hash == "sha384" || hash == "sha512") ? 128 : 64;
    }

    public void Initialize(string algorithm, byte[] key) {
      hashName = HashNameOf(algorithm);
      if (hashName == null) throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
      int blockSize = BlockSizeOf(hashName);
      byte[] k = key ?? new byte[0];
      // A key longer than the block is hashed first.
      if (k.Length > blockSize) k = HashProvider.Create(hashName).ComputeHash(k);
      this.key = new byte[blockSize];
      Array.Copy(k, this.key, k.Length);
      Reset();
    }

    public void Reset() {
      mac = null;
      inner = HashProvider.Create(hashName);
      byte[] pad = new byte[key.Length];
      for (int i = 0; i < pad.Length; i++) pad[i] = (byte)(key[i] ^ 0x36);
      inner.TransformBlock(pad, 0, pad.Length, null, 0);
    }

    public void Update(byte[] data, int offset, int count, bool final) {
      inner.TransformBlock(data, offset, count, null, 0);
      if (final) Finish();
    }

    private void Finish() {
      inner.TransformFinalBlock(new byte[0], 0, 0);
      HashAlgorithm outer = HashProvider.Create(hashName);
      byte[] pad = new byte[key.Length];
      for (int i = 0; i < pad.Length; i++) pad[i] = (byte)(key[i] ^ 0x5c);
      outer.TransformBlock(pad, 0, pad.Length, null, 0);
      outer.TransformFinalBlock(inner.Hash, 0, inner.Hash.Length);
      mac = outer.Hash;
    }

    public byte[] GetHash() {
      if (mac == null) Finish();
      return mac;
    }
  }
}
