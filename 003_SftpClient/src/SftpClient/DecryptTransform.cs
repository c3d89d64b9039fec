/*
 * Provides the decrypt side of every mode on top of a subclass's DecryptBlock, which transforms
 * workBlock in place. ECB and CBC run DecryptBlock on the ciphertext. OFB, CFB and counter mode
 * run it on the chain or counter and XOR the result into the input, so in those modes it serves as
 * the keystream source. TransformFinalBlock processes the last bytes and then strips padding
 * according to paddingMode.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace SftpClient {
  internal abstract class DecryptTransform : CipherTransformBase2 {
    protected abstract void DecryptBlock();

    protected DecryptTransform(byte[] iv, int blockSize, int outputSize, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, blockSize, outputSize, mode, padding, feedbackSize) {
    }

    /// <summary>
    /// Expects count to be a whole number of blocks, which TransformBlock and the final-call length
    /// check provide.
    /// </summary>
    protected override void ProcessEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      while (count > 0) {
        Array.Copy(input, inputOffset, workBlock, 0, blockBytes);
        inputOffset += blockBytes;
        DecryptBlock();
        Array.Copy(workBlock, 0, output, outputOffset, blockBytes);
        outputOffset += blockBytes;
        count -= blockBytes;
      }
    }

    /// <summary>
    /// Each plaintext block is the decrypted block XOR the previous ciphertext. chainBlock takes
    /// each ciphertext byte right after it is used, so it ends holding the last ciphertext block
    /// for the next call. Output is copied only after the loop, so input and output can be the same
    /// array at the same offset.
    /// </summary>
    protected override void ProcessCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      while (count > 0) {
        Array.Copy(input, inputOffset, workBlock, 0, blockBytes);
        DecryptBlock();
        for (int i = 0; i < blockBytes; i++) {
          workBlock[i] ^= chainBlock[i];
          chainBlock[i] = input[inputOffset++];
        }
        Array.Copy(workBlock, 0, output, outputOffset, blockBytes);
        outputOffset += blockBytes;
        count -= blockBytes;
      }
    }

    /// <summary>
    /// The decryptor's OFB body is the same as the encryptor's because XOR is symmetric. A partial
    /// last chunk still saves the whole workBlock to chainBlock, so the next call starts on a fresh
    /// block rather than mid-block.
    /// </summary>
    protected override void ProcessOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
      while (count > 0) {
        DecryptBlock();
        int chunk = Math.Min(count, blockBytes);
        for (int i = 0; i < chunk; i++, count--) {
          output[outputOffset++] = (byte)(workBlock[i] ^ input[inputOffset++]);
        }
      }
      Array.Copy(workBlock, 0, chainBlock, 0, blockBytes);
    }

    /// <summary>
    /// Shift register: after each byte, workBlock becomes bytes 1 onward of the register before the
    /// step, followed by the new first output byte. With 16-byte blocks that is 15 old bytes
    /// shifted left plus 1 new byte.
    /// </summary>
    protected override void ProcessOfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
      byte[] previous = new byte[blockBytes];
      while (count > 0) {
        Array.Copy(workBlock, 0, previous, 0, blockBytes);
        DecryptBlock();
        output[outputOffset++] = (byte)(workBlock[0] ^ input[inputOffset++]);
        count--;
        workBlock[blockBytes - 1] = workBlock[0];
        Array.Copy(previous, 1, workBlock, 0, blockBytes - 1);
      }
      Array.Copy(workBlock, 0, chainBlock, 0, blockBytes);
    }

    /// <summary>
    /// The ciphertext byte, not the plaintext, is shifted into the register, so it is read from
    /// input before inputOffset moves on.
    /// </summary>
    protected override void ProcessCfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
      byte[] previous = new byte[blockBytes];
      while (count > 0) {
        Array.Copy(workBlock, 0, previous, 0, blockBytes);
        DecryptBlock();
        byte outByte = (byte)(workBlock[0] ^ input[inputOffset]);
        workBlock[blockBytes - 1] = input[inputOffset++];
        output[outputOffset++] = outByte;
        count--;
        Array.Copy(previous, 1, workBlock, 0, blockBytes - 1);
      }
      Array.Copy(workBlock, 0, chainBlock, 0, blockBytes);
    }

    /// <summary>
    /// outByte is computed before workBlock[i] is overwritten with ciphertext, so the next
    /// DecryptBlock runs on the ciphertext.
    /// </summary>
    protected override void ProcessCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
      while (count > 0) {
        DecryptBlock();
        int chunk = Math.Min(count, blockBytes);
        for (int i = 0; i < chunk; i++, count--) {
          byte outByte = (byte)(workBlock[i] ^ input[inputOffset]);
          workBlock[i] = input[inputOffset++];
          output[outputOffset++] = outByte;
        }
      }
      Array.Copy(workBlock, 0, chainBlock, 0, blockBytes);
    }

    /// <summary>
    /// Reallocates workBlock whenever count changes, so a 5-byte call leaves a 5-byte workBlock and
    /// the primitive sees arbitrary lengths.
    /// </summary>
    protected override void ProcessSingleBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      if (workBlock == null || workBlock.Length != count) {
        workBlock = new byte[count];
      }
      Array.Copy(input, inputOffset, workBlock, 0, count);
      DecryptBlock();
      Array.Copy(workBlock, 0, output, outputOffset, count);
    }

    /// <summary>
    /// Undoes ciphertext stealing. With 16-byte blocks and 24 held bytes, r = 8: the full held
    /// block is CBC-decrypted with the 8-byte partial block, zero-padded, as its chain, which gives
    /// the last 8 plaintext bytes plus the 8 stolen bytes. Those stolen bytes complete the partial
    /// block, which is then decrypted with the saved chain. Output is processed bytes, then that
    /// block, then the r bytes. tailLength in the first statement is still the value from before
    /// BufferCtsBlocks.
    /// </summary>
    protected override byte[] FinalCts(byte[] input, int inputOffset, int count) {
      byte[] output = new byte[count + tailLength];
      int processed = BufferCtsBlocks(input, inputOffset, count, output, 0);
      // The total across all calls must exceed one block; exactly 16 bytes with 16-byte blocks
      // throws.
      if (tailLength <= blockBytes) {
        throw new Exception("CTS require the cipher text to be longer than one block.");
      }
      byte[] savedChain = new byte[blockBytes];
      Array.Copy(chainBlock, 0, savedChain, 0, blockBytes);
      Array.Copy(tailBuffer, blockBytes, chainBlock, 0, tailLength - blockBytes);
      for (int i = tailLength - blockBytes; i < blockBytes; i++) {
        chainBlock[i] = 0;
      }
      byte[] decryptedFirst = new byte[blockBytes];
      ProcessCbc(tailBuffer, 0, blockBytes, decryptedFirst, 0);
      // Restores the real chain, because the previous ProcessCbc call overwrote chainBlock with
      // the held ciphertext block.
      Array.Copy(savedChain, 0, chainBlock, 0, blockBytes);
      byte[] rebuilt = new byte[blockBytes];
      Array.Copy(tailBuffer, blockBytes, rebuilt, 0, tailLength - blockBytes);
      Array.Copy(decryptedFirst, tailLength - blockBytes, rebuilt, tailLength - blockBytes, 2 * blockBytes - tailLength);
      byte[] decryptedLast = new byte[blockBytes];
      ProcessCbc(rebuilt, 0, blockBytes, decryptedLast, 0);
      byte[] result = new byte[processed + tailLength];
      Array.Copy(output, 0, result, 0, processed);
      Array.Copy(decryptedLast, 0, result, processed, decryptedLast.Length);
      Array.Copy(decryptedFirst, 0, result, processed + decryptedLast.Length, tailLength - blockBytes);
      return result;
    }

    /// <summary>
    /// Unlike the encrypt side, keeps no counterOffset: each call starts on a new counter block,
    /// and a partial last chunk still advances the counter.
    /// </summary>
    protected override void ProcessCounter(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      while (count > 0) {
        Array.Copy(chainBlock, 0, workBlock, 0, blockBytes);
        DecryptBlock();
        int length = blockBytes;
        if (count < blockBytes) {
          length = count;
        }

        for (int i = 0; i < length; i++) {
          output[outputOffset++] = (byte)(workBlock[i] ^ input[inputOffset++]);
        }

        count -= length;
        IncrementCounter(chainBlock);
      }
    }

    /// <summary>
    /// Does nothing here; the nested decrypt transform in AesGcmAlgorithm overrides it.
    /// </summary>
    public virtual void ProcessAad(byte[] data, byte[] buffer, byte[] output, int length) {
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
      // OFB, and CFB or counter mode without padding, accept any length; every other mode needs
      // whole blocks.
      bool checkLength = true;
      if (cipherMode == CipherMode.OFB) {
        checkLength = false;
      } else if (cipherMode == CipherMode.CFB && paddingMode == PaddingMode.None) {
        checkLength = false;
      } else if (cipherMode == CounterMode && paddingMode == PaddingMode.None) {
        checkLength = false;
      }
      if (checkLength && inputCount % blockBytes != 0) {
        throw new Exception("Length must be a multiple of InputBlockSize.");
      }
      byte[] result = new byte[inputCount];
      ProcessBlocks(inputBuffer, inputOffset, inputCount, result, 0);
      // OFB never strips padding. PKCS7, ANSIX923 and ISO10126 read the pad length from the last
      // byte, so a last byte of 4 on 32 bytes returns 28. Zeros strips every trailing zero,
      // including zeros that belong to the data. None leaves padLength at 0.
      if (cipherMode != CipherMode.OFB) {
        int padLength = 0;
        switch (paddingMode) {
          case PaddingMode.PKCS7:
          case PaddingMode.ANSIX923:
          case PaddingMode.ISO10126:
            padLength = result[result.Length - 1];
            break;
          case PaddingMode.Zeros:
            while (result.Length > padLength && result[result.Length - (1 + padLength)] == 0) {
              padLength++;
            }
            break;
        }
        // A byte is never negative, so this check rejects only a pad length longer than the data,
        // such as a last byte of 40 on 32 bytes.
        if (padLength < 0 || padLength > result.Length) {
          throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
        }
        if (padLength > 0) {
          byte[] trimmed = new byte[result.Length - padLength];
          Array.Copy(result, 0, trimmed, 0, trimmed.Length);
          result = trimmed;
        }
      }
      return result;
    }
  }
}
