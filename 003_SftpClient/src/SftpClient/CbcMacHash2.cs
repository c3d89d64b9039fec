/*
 * Computes a MAC by running data through a CBC encryptor and returning the output of the final
 * transform call. Input is staged in buffer one block at a time, and a full block is encrypted
 * only when more data arrives, so the last block, full or partial, always goes to
 * TransformFinalBlock in HashFinal. Intermediate ciphertext is written back into buffer and then
 * overwritten by new input, since the chaining itself is held by the transform. HashFinal ends
 * with Initialize, so the same object can hash another message.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class CbcMacHash2 : HashAlgorithm {
    private SymmetricCipherBase cipher;
    private ICryptoTransform transform;
    private byte[] key;
    private byte[] iv;
    private byte[] buffer;
    private int bufferLength;

    private CbcMacHash2() {
    }

    /// <summary>
    /// Defaults to a 16-byte zero IV, a hash size of one block, J(), and zero padding.
    /// </summary>
    public CbcMacHash2(SymmetricCipherBase algorithm, byte[] key) : this(algorithm, key, new byte[16], algorithm.J(), PaddingMode.Zeros) {
    }

    public CbcMacHash2(SymmetricCipherBase algorithm, byte[] key, byte[] iv, int hashSize, PaddingMode padding) {
      HashSizeValue = hashSize;
      cipher = algorithm;
      // Sets Mode and Padding on the cipher object passed in, so anyone else using that object
      // sees the change.
      cipher.Mode = CipherMode.CBC;
      cipher.Padding = padding;
      this.key = key;
      this.iv = iv;
      // The buffer holds J() / 8 bytes; with J() returning 128 that is 16.
      buffer = new byte[algorithm.J() / 8];
      Initialize();
    }

    public override void Initialize() {
      bufferLength = 0;
      for (int i = 0; i < buffer.Length; i++) {
        buffer[i] = 0;
      }
      // On the first call transform is null, so an encryptor is created; later calls keep it only
      // if it reports CanReuseTransform.
      if (transform == null || !transform.CanReuseTransform) {
        transform = cipher.CreateEncryptor(key, iv);
      }
    }

    public void AddByte(byte value) {
      // Same staging rule as HashCore: a full buffer is encrypted only once another byte arrives,
      // which keeps the last block back for HashFinal.
      if (bufferLength == buffer.Length) {
        try {
          transform.TransformBlock(buffer, 0, buffer.Length, buffer, 0);
        } catch (Exception ex) {
          // Any exception from the transform is rethrown as a CryptographicException that carries
          // the original's text.
          throw new CryptographicException(ex.ToString());
        }
        bufferLength = 0;
      }
      buffer[bufferLength++] = value;
    }

    protected override void HashCore(byte[] data, int offset, int count) {
      int blockSize = buffer.Length;
      int remaining = blockSize - bufferLength;
      // Uses a strict comparison, so input that exactly fills the buffer is kept unencrypted.
      // Example with 16-byte blocks, bufferLength 10 and count 22: 6 bytes fill and encrypt the
      // buffer, 16 remain, the loop doesn't run, and those 16 fill the buffer again.
      if (count > remaining) {
        Array.Copy(data, offset, buffer, bufferLength, remaining);
        try {
          transform.TransformBlock(buffer, 0, blockSize, buffer, 0);
        } catch (Exception ex) {
          throw new CryptographicException(ex.ToString());
        }
        bufferLength = 0;
        count -= remaining;
        offset += remaining;

        // Whole blocks are encrypted straight from data, and the output goes into buffer only to
        // feed the chain; the loop stops with 1 to blockSize bytes left over.
        while (count > blockSize) {
          try {
            transform.TransformBlock(data, offset, blockSize, buffer, 0);
          } catch (Exception ex2) {
            throw new CryptographicException(ex2.ToString());
          }

          count -= blockSize;
          offset += blockSize;
        }
      }

      Array.Copy(data, offset, buffer, bufferLength, count);
      bufferLength += count;
    }

    protected override byte[] HashFinal() {
      byte[] result;
      try {
        result = transform.TransformFinalBlock(buffer, 0, bufferLength);
      } catch (Exception ex) {
        throw new CryptographicException(ex.ToString());
      }

      // When the final input was a full block, only the first block of output is kept, which drops
      // the extra block that a padding mode may add.
      if (bufferLength == cipher.J() / 8) {
        byte[] truncated = new byte[cipher.J() / 8];
        Array.Copy(result, 0, truncated, 0, truncated.Length);
        result = truncated;
      }

      Initialize();
      return result;
    }
  }
}
