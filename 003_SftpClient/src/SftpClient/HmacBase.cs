// HMAC (RFC 2104) over a hash that the subclass creates by name; the TLS 1.0 PRF of KeyDerivation2 runs it on MD5 and SHA-1.
using System.Security.Cryptography;

namespace SftpClient {
  internal abstract class HmacBase : KeyedHashAlgorithm {
    private readonly HashAlgorithm inner;
    private readonly HashAlgorithm outer;
    private readonly byte[] innerPad;
    private readonly byte[] outerPad;
    private bool started;

    protected HmacBase(string hashName, byte[] key) {
      inner = CreateHashAlgorithm(hashName);
      outer = CreateHashAlgorithm(hashName);
      HashSizeValue = inner.HashSize;
      // SHA-384 and SHA-512 work on 128-byte blocks, the others on 64.
      int blockSize = HashSizeValue > 256 ? 128 : 64;
      KeyValue = key.Length > blockSize ? inner.ComputeHash(key) : (byte[])key.Clone();
      innerPad = new byte[blockSize];
      outerPad = new byte[blockSize];
      for (int i = 0; i < blockSize; i++) {
        byte k = i < KeyValue.Length ? KeyValue[i] : (byte)0;
        innerPad[i] = (byte)(k ^ 0x36);
        outerPad[i] = (byte)(k ^ 0x5c);
      }
      Initialize();
    }

    protected abstract HashAlgorithm CreateHashAlgorithm(string name);

    public override void Initialize() {
      inner.Initialize();
      outer.Initialize();
      started = false;
    }

    protected override void HashCore(byte[] data, int offset, int count) {
      if (!started) {
        inner.TransformBlock(innerPad, 0, innerPad.Length, null, 0);
        started = true;
      }
      inner.TransformBlock(data, offset, count, null, 0);
    }

    protected override byte[] HashFinal() {
      HashCore(new byte[0], 0, 0);
      inner.TransformFinalBlock(new byte[0], 0, 0);
      outer.TransformBlock(outerPad, 0, outerPad.Length, null, 0);
      outer.TransformFinalBlock(inner.Hash, 0, inner.Hash.Length);
      byte[] result = outer.Hash;
      // Ready for the next message, however the hash was finished.
      Initialize();
      return result;
    }
  }

  internal sealed class HmacSha1Hash : HmacBase {
    public HmacSha1Hash(byte[] key) : base("SHA1", key) {}

    protected override HashAlgorithm CreateHashAlgorithm(string name) { return CryptoFactory.CreateHash(name); }
  }
}
