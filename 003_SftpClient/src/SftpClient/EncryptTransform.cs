/*
 * Provides the encrypt side of every mode on top of a subclass's EncryptBlock, which transforms
 * workBlock in place. The mode routines keep chainBlock and counterOffset current, so consecutive
 * TransformBlock calls continue a single stream. TransformFinalBlock adds padding when paddingMode
 * asks for it, or handles CTS, and then runs the matching mode routine once more over the
 * completed input.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace SftpClient {
  internal abstract class EncryptTransform : CipherTransformBase2 {
    protected abstract void EncryptBlock();

    protected EncryptTransform(byte[] iv, int blockSize, int outputSize, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, blockSize, outputSize, mode, padding, feedbackSize) {
    }

    protected override void ProcessEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      while (count > 0) {
        Array.Copy(input, inputOffset, workBlock, 0, blockBytes);
        inputOffset += blockBytes;
        EncryptBlock();
        Array.Copy(workBlock, 0, output, outputOffset, blockBytes);
        outputOffset += blockBytes;
        count -= blockBytes;
      }
    }

    /// <summary>
    /// workBlock starts as the chain and keeps each ciphertext block between passes, so XORing the
    /// next plaintext into it links the blocks; the last ciphertext is saved as the next call's
    /// chain.
    /// </summary>
    protected override void ProcessCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
      while (count > 0) {
        for (int i = 0; i < blockBytes; i++) {
          workBlock[i] ^= input[inputOffset++];
        }
        EncryptBlock();
        Array.Copy(workBlock, 0, output, outputOffset, blockBytes);
        outputOffset += blockBytes;
        count -= blockBytes;
      }
      Array.Copy(workBlock, 0, chainBlock, 0, blockBytes);
    }

    protected override void ProcessOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
      while (count > 0) {
        EncryptBlock();
        int chunk = Math.Min(count, blockBytes);
        for (int i = 0; i < chunk; i++, count--) {
          output[outputOffset++] = (byte)(workBlock[i] ^ input[inputOffset++]);
        }
      }
      Array.Copy(workBlock, 0, chainBlock, 0, blockBytes);
    }

    /// <summary>
    /// Shift register: after each byte, workBlock becomes bytes 1 onward of the register before the
    /// step, followed by the transformed first byte.
    /// </summary>
    protected override void ProcessOfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
      byte[] previous = new byte[blockBytes];
      while (count > 0) {
        Array.Copy(workBlock, 0, previous, 0, blockBytes);
        EncryptBlock();
        output[outputOffset++] = (byte)(workBlock[0] ^ input[inputOffset++]);
        count--;
        workBlock[blockBytes - 1] = workBlock[0];
        Array.Copy(previous, 1, workBlock, 0, blockBytes - 1);
      }
      Array.Copy(workBlock, 0, chainBlock, 0, blockBytes);
    }

    /// <summary>
    /// The ciphertext byte just produced is what shifts into the register, matching the decrypt
    /// side, which shifts in its input byte.
    /// </summary>
    protected override void ProcessCfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
      byte[] previous = new byte[blockBytes];
      while (count > 0) {
        Array.Copy(workBlock, 0, previous, 0, blockBytes);
        EncryptBlock();
        byte outByte = (byte)(workBlock[0] ^ input[inputOffset++]);
        workBlock[blockBytes - 1] = outByte;
        output[outputOffset++] = outByte;
        count--;
        Array.Copy(previous, 1, workBlock, 0, blockBytes - 1);
      }
      Array.Copy(workBlock, 0, chainBlock, 0, blockBytes);
    }

    /// <summary>
    /// Each ciphertext byte replaces the keystream byte in workBlock, so the next EncryptBlock runs
    /// on the ciphertext.
    /// </summary>
    protected override void ProcessCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
      while (count > 0) {
        EncryptBlock();
        int chunk = Math.Min(count, blockBytes);
        for (int i = 0; i < chunk; i++, count--) {
          byte outByte = (byte)(workBlock[i] ^ input[inputOffset++]);
          workBlock[i] = outByte;
          output[outputOffset++] = outByte;
        }
      }
      Array.Copy(workBlock, 0, chainBlock, 0, blockBytes);
    }

    protected override void ProcessSingleBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      if (workBlock == null || workBlock.Length != count) {
        workBlock = new byte[count];
      }
      Array.Copy(input, inputOffset, workBlock, 0, count);
      EncryptBlock();
      Array.Copy(workBlock, 0, output, outputOffset, count);
    }

    /// <summary>
    /// Ciphertext stealing: the first held block is CBC-encrypted, the rest of tailBuffer is zeroed
    /// to pad the partial block, and that block is encrypted with the first result as its chain.
    /// Output is the processed bytes, then the last full block, then the first r bytes of the
    /// earlier one. Example with 16-byte blocks and 40 bytes: 16 normal, 24 held, r = 8, giving 16
    /// + 16 + 8 = 40 bytes.
    /// </summary>
    protected override byte[] FinalCts(byte[] input, int inputOffset, int count) {
      byte[] output = new byte[count + tailLength];
      int processed = BufferCtsBlocks(input, inputOffset, count, output, 0);
      if (tailLength <= blockBytes) {
        throw new Exception("CTS require the plaintext to be longer than one block.");
      }
      byte[] firstTail = new byte[blockBytes];
      ProcessCbc(tailBuffer, 0, blockBytes, firstTail, 0);
      Array.Clear(tailBuffer, tailLength, tailBuffer.Length - tailLength);
      byte[] lastTail = new byte[blockBytes];
      ProcessCbc(tailBuffer, blockBytes, blockBytes, lastTail, 0);
      byte[] result = new byte[processed + tailLength];
      Array.Copy(output, 0, result, 0, processed);
      Array.Copy(lastTail, 0, result, processed, lastTail.Length);
      Array.Copy(firstTail, 0, result, processed + lastTail.Length, tailLength - blockBytes);
      return result;
    }

    /// <summary>
    /// A keystream block is generated only when counterOffset is 0, and the counter advances only
    /// once a block is used up. Example with 16-byte blocks: a 10-byte call uses bytes 0 to 9 and
    /// leaves counterOffset at 10. The next 10-byte call uses bytes 10 to 15, increments the
    /// counter, generates a new block and leaves counterOffset at 4.
    /// </summary>
    protected override void ProcessCounter(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      while (count > 0) {
        if (counterOffset == 0) {
          Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
          EncryptBlock();
        }
        int start = counterOffset;
        int length = blockBytes - start;
        if (length > count) {
          length = count;
          counterOffset += length;
        } else {
          IncrementCounter(chainBlock);
          counterOffset = 0;
        }
        int end = start + length;
        for (int i = start; i < end; i++) {
          output[outputOffset++] = (byte)(workBlock[i] ^ input[inputOffset++]);
        }
        count -= length;
      }
    }

    /// <summary>
    /// Does nothing here; the nested encrypt transform in AesGcmAlgorithm overrides it.
    /// </summary>
    public virtual void ProcessAad(byte[] data, byte[] buffer, int length) {
    }

    public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
      if (inputOffset + inputCount > inputBuffer.Length) {
        throw new Exception("Offset and length combination goes beyond bounds of array.");
      }
      if (useDirectBlocks) {
        byte[] direct = new byte[inputCount];
        ProcessSingleBlock(inputBuffer, inputOffset, inputCount, direct, 0);
        return direct;
      }
      if (cipherMode == CipherMode.CTS) {
        return FinalCts(inputBuffer, inputOffset, inputCount);
      }
      int remainder = inputCount % blockBytes;
      if (cipherMode != CipherMode.OFB) {
        // With no padding, a partial last block is rejected except in CFB and counter mode, which
        // XOR only as many bytes as they get.
        if (remainder > 0 && paddingMode == PaddingMode.None && cipherMode != CipherMode.CFB && cipherMode != CounterMode) {
          throw new Exception("Length is not a multiple of InputBlockSize and Padding is set to None.");
        }
        if (paddingMode != PaddingMode.None) {
          int padLength = (paddingMode == PaddingMode.Zeros && remainder == 0) ? 0 : blockBytes - remainder;
          // A multiple of the block size gets a whole padding block, since padLength is then the
          // block size, except with Zeros padding, which adds nothing.
          if (padLength > 0) {
            byte[] padded = new byte[inputCount + padLength];
            Array.Copy(inputBuffer, inputOffset, padded, 0, inputCount);
            // PKCS7 fills every pad byte with padLength. ANSIX923 uses zeros and makes the last
            // byte padLength. ISO10126 takes bytes from CryptoHelper.Q(blockBytes) by position mod
            // blockBytes and also ends with padLength. Example: 20 bytes with 16-byte blocks gives
            // padLength 12, so PKCS7 adds twelve 0x0C bytes for 32 in total.
            byte padByte = 0;
            switch (paddingMode) {
              case PaddingMode.PKCS7:
              case PaddingMode.ANSIX923:
              case PaddingMode.ISO10126: {
                  padByte = (byte)padLength;
                  break;
                }
              case PaddingMode.Zeros:
              default: {
                  padByte = 0;
                  break;
                }
            }
            byte[] randomBytes = null;
            if (paddingMode == PaddingMode.ISO10126) {
              // ISO10126 throws SshException 702 unless SessionBase.allowWeakAlgorithms is set.
              if (!SessionBase.allowWeakAlgorithms) {
                throw new SshException(702, "ISO10126 is deprecated.");
              }
              randomBytes = CryptoHelper.Q(blockBytes);
            }
            for (int i = inputCount; i < inputCount + padLength; i++) {
              byte value = padByte;
              if (i < inputCount + padLength - 1) {
                if (paddingMode == PaddingMode.ANSIX923) {
                  value = 0;
                }
                if (paddingMode == PaddingMode.ISO10126) {
                  value = randomBytes[i % blockBytes];
                }
              }
              padded[i] = value;
            }
            // Later steps read from the padded copy, so the caller's array is never changed.
            inputBuffer = padded;
            inputOffset = 0;
            inputCount += padLength;
          }
        }
      }
      byte[] result = new byte[inputCount];
      ProcessBlocks(inputBuffer, inputOffset, inputCount, result, 0);
      return result;
    }
  }
}
