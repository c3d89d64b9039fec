/*
 * Implements the per-mode encryption routines around a subclass's EncryptBlock and adds padding in
 * TransformFinalBlock before the last data is encrypted. Chaining modes keep their running value
 * in workingBlock during a call and store it back into iv at the end, so a later call continues
 * the same stream. Counter mode also keeps part-used keystream in workingBlock between calls,
 * tracked by keystreamOffset, so nothing else may overwrite workingBlock between counter-mode
 * calls.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient
{
	internal abstract class EncryptionTransformBase : CipherTransformBase
	{
		/// <summary>
		/// Must transform workingBlock; the callers read the result from that field.
		/// </summary>
		protected abstract void EncryptBlock();

		protected EncryptionTransformBase(byte[] ivBytes, int inputSize, int outputSize, CipherMode cipherMode, PaddingMode paddingMode, int feedbackBits)
			: base(ivBytes, inputSize, outputSize, cipherMode, paddingMode, feedbackBits)
		{
		}

		protected override void ProcessEcb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			while (inputCount > 0)
			{
				Array.Copy(inputBuffer, inputOffset, workingBlock, 0, inputBlockSize);
				inputOffset += inputBlockSize;
				EncryptBlock();
				Array.Copy(workingBlock, 0, outputBuffer, outputOffset, inputBlockSize);
				outputOffset += inputBlockSize;
				inputCount -= inputBlockSize;
			}
		}

		protected override void ProcessCbc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// workingBlock carries the previous ciphertext block. Each plaintext block is XORed
			// into it and encrypted, so it becomes the next chaining value.
			Array.Copy(iv, 0, workingBlock, 0, inputBlockSize);
			while (inputCount > 0)
			{
				for (int i = 0; i < inputBlockSize; i++)
				{
					workingBlock[i] ^= inputBuffer[inputOffset++];
				}
				EncryptBlock();
				Array.Copy(workingBlock, 0, outputBuffer, outputOffset, inputBlockSize);
				outputOffset += inputBlockSize;
				inputCount -= inputBlockSize;
			}
			// Saving the last ciphertext block lets the next call continue the chain.
			Array.Copy(workingBlock, 0, iv, 0, inputBlockSize);
		}

		protected override void ProcessOfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// The keystream doesn't depend on the data, and a short last block uses only its first
			// bytes, so the output has the input's length.
			Array.Copy(iv, 0, workingBlock, 0, inputBlockSize);
			while (inputCount > 0)
			{
				EncryptBlock();
				int num = Math.Min(inputCount, inputBlockSize);
				for (int i = 0; i < num; i++, inputCount--)
				{
					outputBuffer[outputOffset++] = (byte)(workingBlock[i] ^ inputBuffer[inputOffset++]);
				}
			}
			Array.Copy(workingBlock, 0, iv, 0, inputBlockSize);
		}

		protected override void ProcessOfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Array.Copy(iv, 0, workingBlock, 0, inputBlockSize);
			byte[] array = new byte[inputBlockSize];
			while (inputCount > 0)
			{
				// The register is copied before the block call so it can be shifted left one byte,
				// with the keystream byte appended at the end.
				Array.Copy(workingBlock, 0, array, 0, inputBlockSize);
				EncryptBlock();
				outputBuffer[outputOffset++] = (byte)(workingBlock[0] ^ inputBuffer[inputOffset++]);
				inputCount--;
				workingBlock[inputBlockSize - 1] = workingBlock[0];
				Array.Copy(array, 1, workingBlock, 0, inputBlockSize - 1);
			}
			Array.Copy(workingBlock, 0, iv, 0, inputBlockSize);
		}

		protected override void ProcessCfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Array.Copy(iv, 0, workingBlock, 0, inputBlockSize);
			byte[] array = new byte[inputBlockSize];
			while (inputCount > 0)
			{
				Array.Copy(workingBlock, 0, array, 0, inputBlockSize);
				EncryptBlock();
				byte b2 = (byte)(workingBlock[0] ^ inputBuffer[inputOffset++]);
				// CFB8 appends the output ciphertext byte to the shifted register.
				workingBlock[inputBlockSize - 1] = b2;
				outputBuffer[outputOffset++] = b2;
				inputCount--;
				Array.Copy(array, 1, workingBlock, 0, inputBlockSize - 1);
			}
			Array.Copy(workingBlock, 0, iv, 0, inputBlockSize);
		}

		protected override void ProcessCfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Array.Copy(iv, 0, workingBlock, 0, inputBlockSize);
			while (inputCount > 0)
			{
				EncryptBlock();
				int num = Math.Min(inputCount, inputBlockSize);
				for (int i = 0; i < num; i++, inputCount--)
				{
					byte b2 = (byte)(workingBlock[i] ^ inputBuffer[inputOffset++]);
					// The ciphertext byte replaces the keystream byte, so the register ends as the
					// ciphertext that seeds the next round.
					workingBlock[i] = b2;
					outputBuffer[outputOffset++] = b2;
				}
			}
			Array.Copy(workingBlock, 0, iv, 0, inputBlockSize);
		}

		protected override void ProcessSingleBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Resized so the block function works on exactly inputCount bytes.
			if (workingBlock == null || workingBlock.Length != inputCount)
			{
				workingBlock = new byte[inputCount];
			}
			Array.Copy(inputBuffer, inputOffset, workingBlock, 0, inputCount);
			EncryptBlock();
			Array.Copy(workingBlock, 0, outputBuffer, outputOffset, inputCount);
		}

		protected override byte[] ProcessCts(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] array = new byte[inputCount + pendingLength];
			int num = BufferCts(inputBuffer, inputOffset, inputCount, array, 0);
			// Needs more than one block held: one full block plus a partial last one.
			if (pendingLength <= inputBlockSize)
			{
				throw new Exception("CTS require the plaintext to be longer than one block.");
			}
			byte[] array2 = new byte[inputBlockSize];
			// Trace for 16-byte blocks and 20 held bytes: the first held block is CBC-encrypted
			// into array2, which also moves iv to array2.
			ProcessCbc(ctsBuffer, 0, inputBlockSize, array2, 0);
			// The 4-byte tail is zero-padded to a full block and encrypted, chained on array2,
			// into array3.
			for (int index = pendingLength; index < ctsBuffer.Length; index++)
			{
				ctsBuffer[index] = 0;
			}
			byte[] array3 = new byte[inputBlockSize];
			ProcessCbc(ctsBuffer, inputBlockSize, inputBlockSize, array3, 0);
			// Output swaps the last two blocks: all of array3, then only the first 4 bytes of
			// array2, so 20 held bytes give 20 output bytes.
			byte[] array4 = new byte[num + pendingLength];
			Array.Copy(array, 0, array4, 0, num);
			Array.Copy(array3, 0, array4, num, array3.Length);
			Array.Copy(array2, 0, array4, num + array3.Length, pendingLength - inputBlockSize);
			return array4;
		}

		protected override void ProcessCtr(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			while (inputCount > 0)
			{
				// A new keystream block is made only at a block start; otherwise the rest of the
				// previous block, still in workingBlock, is used.
				if (keystreamOffset == 0)
				{
					Array.Copy(iv, 0, workingBlock, 0, inputBlockSize);
					EncryptBlock();
				}
				int num = keystreamOffset;
				int num2 = inputBlockSize - num;
				// Example with 16-byte blocks: a 10-byte call uses bytes 0 to 9 and leaves the
				// offset at 10. A following 10-byte call uses bytes 10 to 15, increments iv,
				// resets the offset, then makes a new block for its last 4 bytes, leaving the
				// offset at 4.
				if (num2 > inputCount)
				{
					num2 = inputCount;
					keystreamOffset += num2;
				}
				else
				{
					IncrementCounter(iv);
					keystreamOffset = 0;
				}
				int num3 = num + num2;
				for (int i = num; i < num3; i++)
				{
					outputBuffer[outputOffset++] = (byte)(workingBlock[i] ^ inputBuffer[inputOffset++]);
				}
				inputCount -= num2;
			}
		}

		/// <summary>
		/// No-op here; the authenticated encryptor overrides it.
		/// </summary>
		public virtual void UpdateAad(byte[] data, byte[] output, int count)
		{
		}

		public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			if (inputOffset + inputCount > inputBuffer.Length)
			{
				throw new Exception("Offset and length combination goes beyond bounds of array.");
			}
			if (singleBlockMode)
			{
				byte[] array = new byte[inputCount];
				ProcessSingleBlock(inputBuffer, inputOffset, inputCount, array, 0);
				return array;
			}
			if (mode == CipherMode.CTS)
			{
				return ProcessCts(inputBuffer, inputOffset, inputCount);
			}
			// Bytes in the last partial block, for example 13 for 45 input bytes and 16-byte
			// blocks.
			int num = inputCount % inputBlockSize;
			if (mode != CipherMode.OFB)
			{
				// ECB and CBC without padding need whole blocks; CFB and counter mode can end
				// mid-block.
				if (num > 0 && padding == PaddingMode.None && mode != CipherMode.CFB && mode != CounterMode)
				{
					throw new Exception("Length is not a multiple of InputBlockSize and Padding is set to None.");
				}
				if (padding != PaddingMode.None)
				{
					// Full padding is added even when the input is block-aligned, except with Zeros
					// padding, which adds nothing. Example: 16-byte blocks and 32 bytes add 16 bytes
					// of value 16 under PKCS7.
					int num2 = (padding == PaddingMode.Zeros && num == 0) ? 0 : inputBlockSize - num;
					if (num2 > 0)
					{
						byte[] array2 = new byte[inputCount + num2];
						Array.Copy(inputBuffer, inputOffset, array2, 0, inputCount);
						byte b2 = 0;
						switch (padding)
						{
						case PaddingMode.PKCS7:
						case PaddingMode.ISO10126:
						case PaddingMode.ANSIX923:
							// These three modes put the pad length in the last byte. For 13 bytes
							// in 16-byte blocks there are 3 pad bytes: 03 03 03 under PKCS7 and 00
							// 00 03 under ANSIX923.
							b2 = (byte)num2;
							break;
						case PaddingMode.Zeros:
							b2 = 0;
							break;
						}
						byte[] array3 = null;
						if (padding == PaddingMode.ISO10126)
						{
							// ISO10126 is refused with error 702 unless
							// ByteConstants.AllowWeakAlgorithms is set; its filler bytes come from
							// CryptoFactory.b.
							if (!ByteConstants.AllowWeakAlgorithms)
							{
								throw new SftpException(702, "ISO10126 is deprecated.");
							}
							array3 = CryptoFactory.b(inputBlockSize);
						}
						for (int i = inputCount; i < inputCount + num2; i++)
						{
							byte b3 = b2;
							// Every pad byte except the last is replaced: with zero for ANSIX923
							// and with filler for ISO10126.
							if (i < inputCount + num2 - 1)
							{
								if (padding == PaddingMode.ANSIX923)
								{
									b3 = 0;
								}
								if (padding == PaddingMode.ISO10126)
								{
									b3 = array3[i % inputBlockSize];
								}
							}
							array2[i] = b3;
						}
						// The padded copy replaces the input, so the caller's buffer is left
						// untouched.
						inputBuffer = array2;
						inputOffset = 0;
						inputCount += num2;
					}
				}
			}
			byte[] array4 = new byte[inputCount];
			TransformCore(inputBuffer, inputOffset, inputCount, array4, 0);
			return array4;
		}
	}
}
