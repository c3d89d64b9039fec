/*
 * Supplies the shared ICryptoTransform core for the block-cipher transforms. It holds the IV,
 * working block, mode and padding, checks bounds, and routes TransformBlock to one per-mode
 * routine that the encryption and decryption subclasses build around their own block function.
 * Single-block mode skips that routing and passes a whole chunk through at once. CTS input is held
 * back in ctsBuffer so TransformFinalBlock can handle the last two blocks, and IncrementCounter
 * advances the counter block for counter mode.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient
{
	internal abstract class CipherTransformBase : ICryptoTransform, IDisposable
	{
		/// <summary>
		/// CipherMode defines no value 6 (CTS is the last, at 5), so this cast marks counter mode
		/// without clashing with a real mode.
		/// </summary>
		protected const CipherMode CounterMode = (CipherMode)6;

		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

		protected abstract void ProcessEcb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessCbc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessOfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessOfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessCfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessCfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract void ProcessSingleBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected abstract byte[] ProcessCts(byte[] inputBuffer, int inputOffset, int inputCount);

		protected abstract void ProcessCtr(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

		protected bool canReuse;

		protected bool canTransformMultiple;

		protected int inputBlockSize;

		protected int outputBlockSize;

		protected int feedbackSize;

		protected byte[] workingBlock;

		protected byte[] iv;

		protected CipherMode mode;

		protected PaddingMode padding;

		/// <summary>
		/// When true, TransformBlock and TransformFinalBlock hand the whole input to
		/// ProcessSingleBlock with no mode dispatch or rounding to block size.
		/// </summary>
		protected bool singleBlockMode;

		/// <summary>
		/// Holds up to two blocks of CTS input that have not been output yet; pendingLength counts
		/// them.
		/// </summary>
		protected byte[] ctsBuffer;

		protected int pendingLength;

		/// <summary>
		/// Bytes of the current counter-mode keystream block that encryption has already used; 0
		/// means a new block must be made.
		/// </summary>
		protected int keystreamOffset;

		private bool disposed;

		// The names the PrimeSieveSearch ciphers use: the block being worked on, the mode, and the
		// two flags that let a transform be reused and take many blocks per call.
		protected byte[] BufferAsBytes { get { return workingBlock; } }

		protected CipherMode ActualMode { get { return mode; } }

		protected bool NeedToInvertChange { get { return canReuse; } set { canReuse = value; } }

		protected bool UseCFB8 { get { return canTransformMultiple; } set { canTransformMultiple = value; } }

		protected CipherTransformBase(byte[] ivBytes, int inputSize, int outputSize, CipherMode cipherMode, PaddingMode paddingMode, int feedbackBits)
		{
			canReuse = false;
			canTransformMultiple = false;
			inputBlockSize = 0;
			outputBlockSize = 0;
			feedbackSize = 0;
			workingBlock = null;
			iv = null;
			mode = CipherMode.ECB;
			padding = PaddingMode.None;
			singleBlockMode = false;
			ctsBuffer = null;
			pendingLength = 0;
			keystreamOffset = 0;
			disposed = false;
			inputBlockSize = inputSize;
			outputBlockSize = outputSize;
			feedbackSize = feedbackBits;
			mode = cipherMode;
			padding = paddingMode;
			// The IV is cloned, so chaining updates written to iv never change the caller's array.
			iv = ((ivBytes != null) ? ((byte[])ivBytes.Clone()) : null);
			workingBlock = new byte[inputBlockSize];
			// Two blocks, the most BufferCts ever holds back.
			ctsBuffer = new byte[inputBlockSize * 2];
			pendingLength = 0;
			keystreamOffset = 0;
		}

		public virtual bool IsReusable()
		{
			return canReuse;
		}

		public virtual bool SupportsMultipleBlocks()
		{
			return canTransformMultiple;
		}

		public virtual int GetInputBlockSize()
		{
			return inputBlockSize;
		}

		public virtual int GetOutputBlockSize()
		{
			return outputBlockSize;
		}

		/// <summary>
		/// These interface properties go through the virtual methods above, so overriding a method
		/// changes what the property reports.
		/// </summary>
		public virtual bool CanReuseTransform
		{
			get
			{
				return IsReusable();
			}
		}

		public virtual bool CanTransformMultipleBlocks
		{
			get
			{
				return SupportsMultipleBlocks();
			}
		}

		public virtual int InputBlockSize
		{
			get
			{
				return GetInputBlockSize();
			}
		}

		public virtual int OutputBlockSize
		{
			get
			{
				return GetOutputBlockSize();
			}
		}

		/// <summary>
		/// Only marks the object disposed; no buffers are cleared.
		/// </summary>
		protected virtual void ReleaseResources(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
			}
		}

		~CipherTransformBase()
		{
			ReleaseResources(disposing: false);
		}

		public void Dispose()
		{
			ReleaseResources(disposing: true);
		}

		public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			if (inputOffset + inputCount > inputBuffer.Length)
			{
				throw new Exception("Input offset and length combination goes beyond bounds of array.");
			}
			if (outputOffset + inputCount > outputBuffer.Length)
			{
				throw new Exception("Output offset and length combination goes beyond bounds of array.");
			}
			// Returns inputCount because the whole input is processed without rounding.
			if (singleBlockMode)
			{
				ProcessSingleBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				return inputCount;
			}
			// Block modes process only whole blocks and report that count: with 16-byte blocks, 40
			// bytes become 32 and the last 8 are left to the caller. CFB, OFB and counter mode
			// with no padding keep the full count.
			if (mode != CipherMode.CFB && mode != CipherMode.OFB && (mode != CounterMode || padding != PaddingMode.None))
			{
				inputCount = inputCount / inputBlockSize * inputBlockSize;
			}
			return TransformCore(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}

		public int TransformCore(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			if (mode == CipherMode.ECB)
			{
				ProcessEcb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (mode == CipherMode.CBC)
			{
				ProcessCbc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else if (mode == CipherMode.OFB)
			{
				if (feedbackSize == 8)
				{
					ProcessOfb8(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
				else
				{
					ProcessOfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			}
			else if (mode == CipherMode.CFB)
			{
				if (feedbackSize == 8)
				{
					ProcessCfb8(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
				else
				{
					ProcessCfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			}
			else
			{
				if (mode == CipherMode.CTS)
				{
					// CTS returns how many bytes were actually written, which can be fewer than
					// were given.
					return BufferCts(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
				if (mode == CounterMode)
				{
					ProcessCtr(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
			}
			return inputCount;
		}

		protected int BufferCts(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int num = 0;
			// Advance in whole blocks while more than two blocks would remain, so between one and
			// two blocks stay held. Example with 16-byte blocks, nothing pending and 40 bytes in:
			// num becomes 16, those 16 are CBC-processed, and 24 are held.
			while (pendingLength + inputCount - num > 2 * inputBlockSize)
			{
				num += inputBlockSize;
			}
			if (num > 0)
			{
				// Pending bytes go first, so the output follows the input order.
				byte[] array = new byte[pendingLength + inputCount];
				Array.Copy(ctsBuffer, 0, array, 0, pendingLength);
				Array.Copy(inputBuffer, inputOffset, array, pendingLength, inputCount);
				ProcessCbc(array, 0, num, outputBuffer, outputOffset);
				pendingLength = array.Length - num;
				Array.Copy(array, num, ctsBuffer, 0, pendingLength);
			}
			else
			{
				// Nothing is released yet, and the total still fits the two-block buffer.
				Array.Copy(inputBuffer, inputOffset, ctsBuffer, pendingLength, inputCount);
				pendingLength += inputCount;
			}
			return num;
		}

		protected void IncrementCounter(byte[] counter)
		{
			// Increments big-endian with carry: {0x00,0xFF} becomes {0x01,0x00}, and all 0xFF
			// wraps to zeros.
			for (int num = counter.Length - 1; num >= 0; num--)
			{
				counter[num] = (byte)((counter[num] + 1) & 0xFF);
				if (counter[num] != 0)
				{
					break;
				}
			}
		}
	}
}
