/*
 * Provides the ICryptoTransform core shared by the encrypt and decrypt transforms. It stores the
 * block size, mode, padding, chaining block and a tail buffer, checks bounds, and routes
 * TransformBlock to a per-mode routine that the subclasses supply. For block-aligned modes it
 * trims lengths to whole blocks, and for CTS it buffers input so that the last two blocks wait for
 * the final call. The IV is copied at construction and chainBlock then carries state from call to
 * call, so each instance must process one stream in order.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace SftpClient {
  internal abstract class CipherTransformBase2 : ICryptoTransform {
    /// <summary>
    /// The value 6 isn't one of CipherMode's named members; this class treats it as counter mode.
    /// </summary>
    protected const CipherMode CounterMode = (CipherMode)6;

    protected bool isReusable = false;
    protected bool isMultiBlock = false;
    /// <summary>
    /// Measured in bytes: workBlock is allocated with this length, so the 64 passed by the Cipher64
    /// transforms means 512-bit blocks.
    /// </summary>
    protected int blockBytes = 0;
    protected int outputBlock = 0;
    /// <summary>
    /// Only ever compared with 8, which picks the one-byte OFB and CFB variants.
    /// </summary>
    protected int feedbackBits = 0;
    protected byte[] workBlock = null;
    protected byte[] chainBlock = null;
    protected CipherMode cipherMode = CipherMode.ECB;
    protected PaddingMode paddingMode = PaddingMode.None;
    /// <summary>
    /// When set, TransformBlock and TransformFinalBlock skip all mode and padding logic and
    /// transform exactly the bytes given.
    /// </summary>
    protected bool useDirectBlocks = false;
    protected byte[] tailBuffer = null;
    protected int tailLength = 0;
    /// <summary>
    /// Position inside the current keystream block; it lets the encrypt-side counter mode resume
    /// partway through a block on the next call.
    /// </summary>
    protected int counterOffset = 0;
    private bool disposed = false;

    protected CipherTransformBase2(byte[] iv, int blockSize, int outputSize, CipherMode mode, PaddingMode padding, int feedbackSize) {
      blockBytes = blockSize;
      outputBlock = outputSize;
      feedbackBits = feedbackSize;
      cipherMode = mode;
      paddingMode = padding;
      chainBlock = iv == null ? null : (byte[])iv.Clone();
      workBlock = new byte[blockBytes];
      // Two blocks, because CTS holds back between one and two blocks until the final call.
      tailBuffer = new byte[blockBytes * 2];
      tailLength = 0;
      counterOffset = 0;
    }

    public virtual bool IsReusable() {
      return isReusable;
    }

    public virtual bool IsMultiBlock() {
      return isMultiBlock;
    }

    public virtual int GetInputBlockSize() {
      return blockBytes;
    }

    public virtual int GetOutputBlockSize() {
      return outputBlock;
    }

    public virtual bool CanReuseTransform {
      get {
        return IsReusable();
      }
    }

    public virtual bool CanTransformMultipleBlocks {
      get {
        return IsMultiBlock();
      }
    }

    public virtual int InputBlockSize {
      get {
        return GetInputBlockSize();
      }
    }

    public virtual int OutputBlockSize {
      get {
        return GetOutputBlockSize();
      }
    }

    protected virtual void DisposeCore(bool disposing) {
      // A second call returns at once.
      if (disposed) {
        return;
      }
      disposed = true;
    }

    ~CipherTransformBase2() {
      DisposeCore(false);
    }

    public void Dispose() {
      DisposeCore(true);
    }

    public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
      if (inputOffset + inputCount > inputBuffer.Length) {
        throw new Exception("Input offset and length combination goes beyond bounds of array.");
      }
      if (outputOffset + inputCount > outputBuffer.Length) {
        throw new Exception("Output offset and length combination goes beyond bounds of array.");
      }
      // Returns inputCount whatever its length, since the subclass transforms all of it in one
      // call.
      if (useDirectBlocks) {
        ProcessSingleBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        return inputCount;
      }
      // Block-aligned modes round down to whole blocks; for example, 40 bytes with 16-byte blocks
      // becomes 32, and the return value reports only 32 as used. CFB, OFB and unpadded counter
      // mode keep partial counts.
      if (cipherMode != CipherMode.CFB && cipherMode != CipherMode.OFB && (cipherMode != CounterMode || paddingMode != PaddingMode.None)) {
        inputCount = inputCount / blockBytes * blockBytes;
      }
      return ProcessBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
    }

    public int ProcessBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      if (cipherMode == CipherMode.ECB) {
        ProcessEcb(input, inputOffset, count, output, outputOffset);
      } else if (cipherMode == CipherMode.CBC) {
        ProcessCbc(input, inputOffset, count, output, outputOffset);
      } else if (cipherMode == CipherMode.OFB) {
        if (feedbackBits == 8) {
          ProcessOfb8(input, inputOffset, count, output, outputOffset);
        } else {
          ProcessOfb(input, inputOffset, count, output, outputOffset);
        }
      } else if (cipherMode == CipherMode.CFB) {
        if (feedbackBits == 8) {
          ProcessCfb8(input, inputOffset, count, output, outputOffset);
        } else {
          ProcessCfb(input, inputOffset, count, output, outputOffset);
        }
      } else {
        if (cipherMode == CipherMode.CTS) {
          // Can return less than count, because CTS keeps the last bytes back.
          return BufferCtsBlocks(input, inputOffset, count, output, outputOffset);
        }
        if (cipherMode == CounterMode) {
          ProcessCounter(input, inputOffset, count, output, outputOffset);
        }
      }
      return count;
    }

    /// <summary>
    /// CBC-processes all tail-plus-input bytes except the final one to two blocks, which stay in
    /// tailBuffer. Example with 16-byte blocks, an empty tail and count 40: 40 exceeds 32, so
    /// processed becomes 16; 24 doesn't, so the loop stops. That gives 16 bytes of output and
    /// tailLength 24. The else branch runs only when everything fits in two blocks, so tailBuffer
    /// can't overflow.
    /// </summary>
    protected int BufferCtsBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
      int processed = 0;
      while (tailLength + count - processed > 2 * blockBytes) {
        processed += blockBytes;
      }
      if (processed > 0) {
        byte[] combined = new byte[tailLength + count];
        Array.Copy(tailBuffer, 0, combined, 0, tailLength);
        Array.Copy(input, inputOffset, combined, tailLength, count);
        ProcessCbc(combined, 0, processed, output, outputOffset);
        tailLength = combined.Length - processed;
        Array.Copy(combined, processed, tailBuffer, 0, tailLength);
      } else {
        Array.Copy(input, inputOffset, tailBuffer, tailLength, count);
        tailLength += count;
      }
      return processed;
    }

    /// <summary>
    /// Treats the array as a big-endian number and carries from the last byte, so { 0x00, 0xFF }
    /// becomes { 0x01, 0x00 }; when every byte is 0xFF it wraps to all zeros.
    /// </summary>
    protected void IncrementCounter(byte[] counter) {
      for (int i = counter.Length - 1; i >= 0; i--) {
        counter[i] = (byte)(counter[i] + 1 & 255);
        if (counter[i] != 0) {
          break;
        }
      }
    }

    protected abstract void ProcessEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    protected abstract void ProcessCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    protected abstract void ProcessOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    protected abstract void ProcessOfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    protected abstract void ProcessCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    protected abstract void ProcessCfb8(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    /// <summary>
    /// Used whenever useDirectBlocks is set; it transforms exactly count bytes with one primitive
    /// call.
    /// </summary>
    protected abstract void ProcessSingleBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    /// <summary>
    /// Finishes CTS by combining the buffered tail with the last input.
    /// </summary>
    protected abstract byte[] FinalCts(byte[] input, int inputOffset, int count);

    protected abstract void ProcessCounter(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

    public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
  }
}
