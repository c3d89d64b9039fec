/*
 * Sets up a tag-producing cipher with a 256-bit key, a 128-bit block and a 12-byte IV, and builds
 * encrypt and decrypt transforms that each wrap their own DQ instance. The counter and flag are
 * read only when a transform is created, so SetCounter and SetFlag must run before CreateEncryptor
 * or CreateDecryptor to take effect. Both nested transforms set useDirectBlocks, so every block
 * and final-block call skips the base class's mode handling and goes straight to DQ, as do the tag
 * and additional-data calls.
 */
using System.Security;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class AesGcmAlgorithm : us {
    /// <summary>
    /// Copied into each transform at construction; changing it later doesn't affect transforms that
    /// already exist.
    /// </summary>
    private long counter = 0L;
    private bool optionFlag = false;

    public AesGcmAlgorithm() {
      LegalBlockSizesValue = new KeySizes[] {
        new KeySizes(128, 128, 0)
      };
      LegalKeySizesValue = new KeySizes[] {
        new KeySizes(256, 256, 0)
      };
      awc = new KeySizes[] {
        new KeySizes(128, 128, 64)
      };
      KeySizeValue = 256;
      BlockSizeValue = 128;
      FeedbackSizeValue = 128;
      optionFlag = false;
      S(128);
    }

    /// <summary>
    /// Accepts exactly 64 or 96; any other value returns false.
    /// </summary>
    protected override bool IsValidTagSize(int size) {
      return size == 64 || size == 96;
    }

    public override void GenerateKey() {
      // KeySizeValue is in bits, so 256 / 8 passes 32 bytes to E.
      E(CryptoHelper.Q(KeySizeValue / 8));
    }

    public override void GenerateIV() {
      // A fixed 12 bytes, unlike BlockSizeValue, which is 16 bytes.
      SetIVValue(CryptoHelper.Q(12));
    }

    public void SetCounter(long value) {
      counter = value;
    }

    public void SetFlag(bool value) {
      optionFlag = value;
    }

    public override ICryptoTransformWrapper CreateEncryptor(byte[] key, byte[] iv, byte[] data) {
      // The tag size here comes from S(), whereas the decryptor always passes 16 in the same
      // position.
      return new GcmEncryptTransform(key, iv, data, S(), counter, optionFlag);
    }

    public override ICryptoTransformWrapper CreateDecryptor(byte[] key, byte[] iv, byte[] data, byte[] tag) {
      return new GcmDecryptTransform(key, iv, data, tag, counter, optionFlag);
    }

    internal sealed class GcmEncryptTransform : EncryptTransform, ICryptoTransformWrapper {
      private DQ gcm = new DQ();

      /// <summary>
      /// The base arguments describe 16-byte CBC with no padding, but useDirectBlocks makes
      /// TransformBlock send each call to ProcessSingleBlock and hence EncryptBlock, so CBC
      /// chaining is never applied.
      /// </summary>
      internal GcmEncryptTransform(byte[] key, byte[] iv, byte[] data, int tagSize, long counter, bool flag) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, 16) {
        isReusable = true;
        isMultiBlock = true;
        useDirectBlocks = true;
        // No tag is passed here and the final argument is true; the decryptor passes its tag and
        // false.
        gcm.w(key, iv, data, null, tagSize, counter, true);
        gcm.e(flag);
      }

      public override void ProcessAad(byte[] data, byte[] buffer, int length) {
        gcm.w(data, buffer, null, length);
      }

      protected override void EncryptBlock() {
        workBlock = gcm.U(workBlock);
      }

      public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
        return gcm.w(inputBuffer, inputOffset, inputCount);
      }

      public byte[] GetTag() {
        return gcm.L();
      }

      public void SetTag(byte[] tag) {
        // Always throws; only the decrypt transform accepts a tag.
        throw new SshException("Encrypt cannot set tag.");
      }
    }

    internal sealed class GcmDecryptTransform : DecryptTransform, ICryptoTransformWrapper {
      private DQ gcm = new DQ();

      internal GcmDecryptTransform(byte[] key, byte[] iv, byte[] data, byte[] tag, long counter, bool flag) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, 16) {
        isReusable = true;
        isMultiBlock = true;
        useDirectBlocks = true;
        // The received tag goes in at construction, and SetTag can hand over another one later.
        gcm.w(key, iv, data, tag, 16, counter, false);
        gcm.e(flag);
      }

      public override void ProcessAad(byte[] data, byte[] buffer, byte[] output, int length) {
        gcm.w(data, buffer, output, length);
      }

      protected override void DecryptBlock() {
        workBlock = gcm.k(workBlock);
      }

      public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
        return gcm.w(inputBuffer, inputOffset, inputCount);
      }

      public byte[] GetTag() {
        return gcm.L();
      }

      public void SetTag(byte[] tag) {
        gcm.h(tag);
      }
    }
  }
}
