using System;
using System.Security.Cryptography;

namespace SftpClient {
  /// <summary>
  /// The base of the engine's own SymmetricAlgorithm ciphers (those .NET does not have): setting
  /// the key goes through SetKey, which subclasses extend to build their key schedule.
  /// </summary>
  internal abstract class BlockCipherBase : SymmetricAlgorithm {
    public override byte[] Key {
      get { return base.Key; }
      set { SetKey(value); }
    }

    public virtual void SetKey(byte[] key) {
      if (key == null) throw new ArgumentNullException("key");
      if (!ValidKeySize(key.Length * 8)) throw new CryptographicException("Specified key is not a valid size for this algorithm.");
      KeyValue = (byte[])key.Clone();
      KeySizeValue = key.Length * 8;
    }

    public void Bm(byte[] key) { SetKey(key); }
    public int h() { return BlockSizeValue; }

    public virtual void WriteIV(byte[] iv) { base.IV = iv; }
    public void SetIV(byte[] iv) { WriteIV(iv); }
    public virtual byte[] ReadIV() { return base.IV; }
  }

  /// <summary>The same base under the names the other cipher pieces call (ApplyKey, SetIVValue).</summary>
  internal abstract class SymmetricCipherBase : SymmetricAlgorithm {
    public override byte[] Key {
      get { return base.Key; }
      set { ApplyKey(value); }
    }

    public virtual void ApplyKey(byte[] key) {
      if (key == null) throw new ArgumentNullException("key");
      if (!ValidKeySize(key.Length * 8)) throw new CryptographicException("Specified key is not a valid size for this algorithm.");
      KeyValue = (byte[])key.Clone();
      KeySizeValue = key.Length * 8;
    }

    public void E(byte[] key) { ApplyKey(key); }
    public int J() { return BlockSizeValue; }
    public void OA(byte[] iv) { SetIVValue(iv); }

    public virtual void SetIVValue(byte[] iv) { base.IV = iv; }
    public virtual byte[] GetIVValue() { return base.IV; }
  }
}
