/*
 * Describes a cipher with a 256-bit key, a 512-bit block and no padding by default. Its encryptors
 * and decryptors are the Cipher64 transforms, which ignore mode and padding. The start counter is
 * read only inside CreateEncryptor and CreateDecryptor, so SetStartCounter has to come first. The
 * IV setter stores a clone, so later changes to the caller's array don't reach the stored IV.
 */
using System.Security;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class WideBlockCipher2 : SymmetricCipherBase {
    private long startCounter = 0L;

    public WideBlockCipher2() {
      LegalKeySizesValue = new KeySizes[] {
        new KeySizes(256, 256, 0)
      };
      LegalBlockSizesValue = new KeySizes[] {
        new KeySizes(512, 512, 0)
      };
      BlockSizeValue = 512;
      FeedbackSizeValue = 512;
      KeySizeValue = 256;
      PaddingValue = PaddingMode.None;
    }

    public void SetStartCounter(long value) {
      startCounter = value;
    }

    public override byte[] IV {
      get {
        return GetIVValue();
      }

      set {
        SetIVValue(value);
      }
    }

    public override void SetIVValue(byte[] value) {
      IVValue = (byte[])value.Clone();
    }

    public override byte[] GetIVValue() {
      return IVValue;
    }

    public override void GenerateKey() {
      E(CryptoHelper.Q(KeySizeValue / 8));
    }

    public override void GenerateIV() {
      // BlockSizeValue is in bits, so 512 / 8 gives a 64-byte IV.
      SetIVValue(CryptoHelper.Q(BlockSizeValue / 8));
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
      // ModeValue and PaddingValue are passed on, but the transform's direct-block path means they
      // don't change how data is processed.
      return new Cipher64Decryptor(rgbKey, rgbIV, ModeValue, PaddingValue, startCounter);
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
      return new Cipher64Encryptor(rgbKey, rgbIV, ModeValue, PaddingValue, startCounter);
    }
  }
}
