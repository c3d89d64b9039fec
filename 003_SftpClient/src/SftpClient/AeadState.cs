// AES-GCM (NIST SP 800-38D) of AuthenticatedCipher: the running state of one message, taken in
// chunks of any length, and the base class of that SymmetricAlgorithm.
using System;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class AeadState {
    private ICryptoTransform aes;
    private byte[] hashKey;
    private byte[] preCounter;
    private byte[] counter;
    private byte[] keyStream = new byte[16];
    private int keyStreamUsed = 16;
    private byte[] ghash = new byte[16];
    private byte[] pending = new byte[16];
    private int pendingLength;
    private long aadLength, textLength;
    private bool aadClosed;
    private bool encrypting;
    private bool skipTagCheck;
    private int tagLength = 16;
    private byte[] expectedTag;
    private byte[] tag = new byte[0];

    /// <summary>Starts a message: key, nonce (IV), additional data, the tag to check (decrypt), tag length in bytes, the first counter value added to the standard one.</summary>
    public void W(byte[] key, byte[] nonce, byte[] authData, byte[] expected, int tagLength, long counterOffset, bool encrypt) {
      SymmetricAlgorithm cipher = new RijndaelManaged();
      cipher.Mode = CipherMode.ECB;
      cipher.Padding = PaddingMode.None;
      aes = cipher.CreateEncryptor(key, null);
      hashKey = Block(new byte[16]);
      if (nonce.Length == 12) {
        preCounter = new byte[16];
        Array.Copy(nonce, preCounter, 12);
        preCounter[15] = 1;
      } else {
        preCounter = new byte[16];
        GhashInto(preCounter, nonce, nonce.Length);
        byte[] lengths = new byte[16];
        WriteLength(lengths, 8, (long)nonce.Length * 8);
        GhashInto(preCounter, lengths, 16);
      }
      counter = (byte[])preCounter.Clone();
      for (long index = 0; index <= counterOffset; index++) Increment(counter);
      this.tagLength = tagLength;
      expectedTag = expected;
      encrypting = encrypt;
      if (authData != null && authData.Length > 0) h(authData, null, null, authData.Length);
    }

    /// <summary>Legacy mode: the tag is not checked on decryption.</summary>
    public void U(bool legacy) { skipTagCheck = legacy; }

    /// <summary>More additional data (before any text); a tag given here is the one to check.</summary>
    public void h(byte[] data, byte[] output, byte[] expected, int count) {
      if (aadClosed) throw new CryptographicException("Additional data must come before the text.");
      if (expected != null) expectedTag = expected;
      Absorb(data, 0, count);
      aadLength += count;
    }

    public void h(byte[] expected) { expectedTag = expected; }

    /// <summary>The tag of the finished message.</summary>
    public byte[] o() { return tag; }

    public byte[] N(byte[] plain) { return Crypt(plain, 0, plain.Length, true); }

    public byte[] a(byte[] cipherText) { return Crypt(cipherText, 0, cipherText.Length, false); }

    /// <summary>The last chunk: its output; computes the tag (and checks it when decrypting).</summary>
    public byte[] P(byte[] input, int offset, int count) {
      byte[] output = Crypt(input, offset, count, encrypting);
      FlushPending();
      byte[] lengths = new byte[16];
      WriteLength(lengths, 0, aadLength * 8);
      WriteLength(lengths, 8, textLength * 8);
      GhashInto(ghash, lengths, 16);
      byte[] mask = Block(preCounter);
      tag = new byte[tagLength];
      for (int index = 0; index < tagLength; index++) tag[index] = (byte)(ghash[index] ^ mask[index]);
      if (!encrypting && !skipTagCheck) {
        int diff = expectedTag == null || expectedTag.Length < tagLength ? 1 : 0;
        for (int index = 0; diff == 0 && index < tagLength; index++) diff |= tag[index] ^ expectedTag[index];
        if (diff != 0) throw new CryptographicException("The authentication tag does not match.");
      }
      return output;
    }

    private byte[] Crypt(byte[] input, int offset, int count, bool encrypt) {
      if (!aadClosed) { FlushPending(); aadClosed = true; }
      byte[] output = new byte[count];
      for (int index = 0; index < count; index++) {
        if (keyStreamUsed == 16) {
          keyStream = Block(counter);
          Increment(counter);
          keyStreamUsed = 0;
        }
        output[index] = (byte)(input[offset + index] ^ keyStream[keyStreamUsed++]);
      }
      Absorb(encrypt ? output : input, encrypt ? 0 : offset, count);
      textLength += count;
      return output;
    }

    // GHASH over a stream: whole blocks go in as they fill, a partial block waits (zero-padded at the end of a part).
    private void Absorb(byte[] data, int offset, int count) {
      for (int index = 0; index < count; index++) {
        pending[pendingLength++] = data[offset + index];
        if (pendingLength == 16) FlushPending();
      }
    }

    private void FlushPending() {
      if (pendingLength == 0) return;
      for (int index = pendingLength; index < 16; index++) pending[index] = 0;
      GhashInto(ghash, pending, 16);
      pendingLength = 0;
    }

    private void GhashInto(byte[] state, byte[] data, int length) {
      for (int start = 0; start < length; start += 16) {
        for (int index = 0; index < 16 && start + index < length; index++) state[index] ^= data[start + index];
        Multiply(state);
      }
    }

    // state = state * H in GF(2^128), GCM bit order.
    private void Multiply(byte[] state) {
      byte[] z = new byte[16];
      byte[] v = (byte[])hashKey.Clone();
      for (int bit = 0; bit < 128; bit++) {
        if ((state[bit >> 3] & (0x80 >> (bit & 7))) != 0) for (int index = 0; index < 16; index++) z[index] ^= v[index];
        bool low = (v[15] & 1) != 0;
        for (int index = 15; index > 0; index--) v[index] = (byte)((v[index] >> 1) | (v[index - 1] << 7));
        v[0] >>= 1;
        if (low) v[0] ^= 0xe1;
      }
      Array.Copy(z, state, 16);
    }

    private byte[] Block(byte[] input) {
      byte[] output = new byte[16];
      aes.TransformBlock(input, 0, 16, output, 0);
      return output;
    }

    private static void Increment(byte[] block) {
      for (int index = 15; index >= 12 && ++block[index] == 0; index--) { }
    }

    private static void WriteLength(byte[] block, int offset, long bits) {
      for (int index = 0; index < 8; index++) block[offset + 7 - index] = (byte)(bits >> (8 * index));
    }
  }

  /// <summary>A SymmetricAlgorithm with an authentication tag: legal tag sizes (j), the tag size in bits (L) and the AEAD transforms.</summary>
  internal abstract class AeadCipherBase : SymmetricAlgorithm {
    protected KeySizes[] j = new KeySizes[0];
    private int tagSizeValue = 128;

    protected abstract bool IsValidTagLength(int bits);
    public abstract ICryptoKeyHolder CreateAeadEncryptor(byte[] key, byte[] nonce, byte[] authData);
    public abstract ICryptoKeyHolder CreateAeadDecryptor(byte[] key, byte[] nonce, byte[] authData, byte[] tag);

    /// <summary>Sets the tag size in bits: one of the legal sizes or one the subclass accepts.</summary>
    public void L(int bits) {
      bool legal = IsValidTagLength(bits);
      foreach (KeySizes sizes in j) {
        for (int size = sizes.MinSize; !legal && size <= sizes.MaxSize; size += Math.Max(sizes.SkipSize, 1)) legal = size == bits;
      }
      if (!legal) throw new CryptographicException("Invalid tag size: " + bits + " bits.");
      tagSizeValue = bits;
    }

    /// <summary>The tag size in bytes.</summary>
    public int S() { return tagSizeValue / 8; }

    public void Bm(byte[] key) { Key = key; }
    public void WriteIV(byte[] iv) { IVValue = (byte[])iv.Clone(); }

    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) { return CreateAeadEncryptor(key, iv, null); }
    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) { return CreateAeadDecryptor(key, iv, null, null); }
  }
}
