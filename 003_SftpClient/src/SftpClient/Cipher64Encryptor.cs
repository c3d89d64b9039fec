/*
 * Encrypts with a 64-byte block through DW set up with key, IV and counter; because
 * useDirectBlocks is set, mode and padding are ignored and each call hands its whole input to
 * EncryptBlock.
 */
using System.Security;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class Cipher64Encryptor : EncryptTransform {
    private DW cipher = new DW();

    internal Cipher64Encryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding, 64) {
      cipher.w(key, iv, counter);
      useDirectBlocks = true;
      isReusable = true;
      isMultiBlock = true;
    }

    protected override void EncryptBlock() {
      cipher.S(workBlock);
    }
  }
}
