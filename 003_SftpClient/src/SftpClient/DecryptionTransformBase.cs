/*
 * Implements the per-mode decryption routines on top of a subclass's DecryptBlock, reading each
 * result back from workingBlock. Every chaining routine starts from iv and writes the updated
 * value back to it, so consecutive TransformBlock calls continue one stream. TransformFinalBlock
 * checks lengths, finishes CTS, and strips padding after decryption.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient
{
	internal abstract class DecryptionTransformBase : CipherTransformBase
	{
		/// <summary>
		/// Must transform workingBlock; every routine below reads the result from that field.
		/// </summary>
		protected abstract void DecryptBlock();

		protected DecryptionTransformBase(byte[] ivBytes, int inputSize, int outputSize, CipherMode cipherMode, PaddingMode paddingMode, int feedbackBits)
			: base(ivBytes, inputSize, outputSize, cipherMode, paddingMode, feedbackBits)
		{
		}

		protected override void ProcessEcb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			while (inputCount > 0)
			{
				// ECB has no chaining, so iv is neither read nor changed.
				Array.Copy(inputBuffer, inputOffset, workingBlock, 0, inputBlockSize);
				inputOffset += inputBlockSize;
				DecryptBlock();
				Array.Copy(workingBlock, 0, outputBuffer, outputOffset, inputBlockSize);
				outputOffset += inputBlockSize;
				inputCount -= inputBlockSize;
			}
		}

		protected override void ProcessCbc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			while (inputCount > 0)
			{
				Array.Copy(inputBuffer, inputOffset, workingBlock, 0, inputBlockSize);
				DecryptBlock();
				for (int i = 0; i < inputBlockSize; i++)
				{
					// Each ciphertext byte is saved into iv before output is written, so
					// decrypting in place, with one array as both input and output, still chains
					// on the original ciphertext.
					workingBlock[i] ^= iv[i];
					iv[i] = inputBuffer[inputOffset++];
				}
				Array.Copy(workingBlock, 0, outputBuffer, outputOffset, inputBlockSize);
				outputOffset += inputBlockSize;
				inputCount -= inputBlockSize;
			}
		}

		protected override void ProcessOfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// The keystream is DecryptBlock applied again and again to the working block seeded
			// from iv. A short last block uses only its first bytes, and the final register is
			// written back to iv.
			Array.Copy(iv, 0, workingBlock, 0, inputBlockSize);
			while (inputCount > 0)
			{
				DecryptBlock();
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
				DecryptBlock();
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
				DecryptBlock();
				byte b2 = (byte)(workingBlock[0] ^ inputBuffer[inputOffset]);
				// CFB8 feeds the incoming ciphertext byte, not the output byte, into the end of
				// the shifted register.
				workingBlock[inputBlockSize - 1] = inputBuffer[inputOffset++];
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
				DecryptBlock();
				int num = Math.Min(inputCount, inputBlockSize);
				for (int i = 0; i < num; i++, inputCount--)
				{
					byte b2 = (byte)(workingBlock[i] ^ inputBuffer[inputOffset]);
					// The ciphertext byte replaces the keystream byte so the register holds
					// ciphertext for the next round. b2 is computed first because the same index
					// is overwritten.
					workingBlock[i] = inputBuffer[inputOffset++];
					outputBuffer[outputOffset++] = b2;
				}
			}
			Array.Copy(workingBlock, 0, iv, 0, inputBlockSize);
		}

		protected override void ProcessSingleBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// The working block is resized to the input length, so the block function sees exactly
			// the bytes given, at any length.
			if (workingBlock == null || workingBlock.Length != inputCount)
			{
				workingBlock = new byte[inputCount];
			}
			Array.Copy(inputBuffer, inputOffset, workingBlock, 0, inputCount);
			DecryptBlock();
			Array.Copy(workingBlock, 0, outputBuffer, outputOffset, inputCount);
		}

		protected override byte[] ProcessCts(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] array = new byte[inputCount + pendingLength];
			int num = BufferCts(inputBuffer, inputOffset, inputCount, array, 0);
			// After BufferCts, ctsBuffer must hold more than one block: a full next-to-last block
			// plus a last part of 1 to 16 bytes for 16-byte blocks.
			if (pendingLength <= inputBlockSize)
			{
				throw new Exception("CTS require the cipher text to be longer than one block.");
			}
			byte[] array2 = new byte[inputBlockSize];
			// Trace for 16-byte blocks and 20 held bytes: iv is replaced by the 4-byte last part
			// padded with zeros, the first held block is decrypted with it into array3, and the
			// original iv is then restored.
			Array.Copy(iv, 0, array2, 0, inputBlockSize);
			Array.Copy(ctsBuffer, inputBlockSize, iv, 0, pendingLength - inputBlockSize);
			for (int index = pendingLength - inputBlockSize; index < inputBlockSize; index++)
			{
				iv[index] = 0;
			}
			byte[] array3 = new byte[inputBlockSize];
			ProcessCbc(ctsBuffer, 0, inputBlockSize, array3, 0);
			Array.Copy(array2, 0, iv, 0, inputBlockSize);
			byte[] array4 = new byte[inputBlockSize];
			// The 4-byte last part plus array3's final 12 bytes form a full block, which decrypts
			// with the original iv into the next-to-last plaintext block.
			Array.Copy(ctsBuffer, inputBlockSize, array4, 0, pendingLength - inputBlockSize);
			Array.Copy(array3, pendingLength - inputBlockSize, array4, pendingLength - inputBlockSize, 2 * inputBlockSize - pendingLength);
			byte[] array5 = new byte[inputBlockSize];
			ProcessCbc(array4, 0, inputBlockSize, array5, 0);
			// Output order: the blocks BufferCts released, then that block, then the first 4 bytes
			// of array3 as the last plaintext.
			byte[] array6 = new byte[num + pendingLength];
			Array.Copy(array, 0, array6, 0, num);
			Array.Copy(array5, 0, array6, num, array5.Length);
			Array.Copy(array3, 0, array6, num + array5.Length, pendingLength - inputBlockSize);
			return array6;
		}

		protected override void ProcessCtr(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Each round builds its keystream from iv and then increments iv, even for a short
			// last block; no part-used keystream carries over to the next call.
			while (inputCount > 0)
			{
				Array.Copy(iv, 0, workingBlock, 0, inputBlockSize);
				DecryptBlock();
				int num = inputBlockSize;
				if (inputCount < inputBlockSize)
				{
					num = inputCount;
				}
				for (int i = 0; i < num; i++)
				{
					outputBuffer[outputOffset++] = (byte)(workingBlock[i] ^ inputBuffer[inputOffset++]);
				}
				inputCount -= num;
				IncrementCounter(iv);
			}
		}

		/// <summary>
		/// No-op here; the authenticated decryptor overrides it.
		/// </summary>
		public virtual void UpdateAad(byte[] data, byte[] output, byte[] tag, int count)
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
			// Whole blocks are required except for OFB, and for CFB or counter mode with no
			// padding.
			bool flag = true;
			if (mode == CipherMode.OFB)
			{
				flag = false;
			}
			else if (mode == CipherMode.CFB && padding == PaddingMode.None)
			{
				flag = false;
			}
			else if (mode == CounterMode && padding == PaddingMode.None)
			{
				flag = false;
			}
			if (flag && inputCount % inputBlockSize != 0)
			{
				throw new Exception("Length must be a multiple of InputBlockSize.");
			}
			byte[] array2 = new byte[inputCount];
			TransformCore(inputBuffer, inputOffset, inputCount, array2, 0);
			// Padding is stripped after decryption; OFB output is returned as it is.
			if (mode != CipherMode.OFB)
			{
				int num = 0;
				switch (padding)
				{
				case PaddingMode.ANSIX923:
				case PaddingMode.ISO10126:
				case PaddingMode.PKCS7:
					// The count comes from the last byte alone: 32 bytes ending in 0x05 give 27
					// bytes, and a last byte of 0 removes nothing.
					num = array2[array2.Length - 1];
					break;
				case PaddingMode.Zeros:
					// Zeros padding strips every trailing zero byte, including any that belonged
					// to the data, so output ending 41 00 00 loses two bytes.
					while (array2.Length > num && array2[array2.Length - (1 + num)] == 0)
					{
						num++;
					}
					break;
				}
				// A count above the length, such as a last byte of 40 in 32 bytes, throws instead
				// of returning.
				if (num < 0 || num > array2.Length)
				{
					throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
				}
				if (num > 0)
				{
					byte[] array3 = new byte[array2.Length - num];
					Array.Copy(array2, 0, array3, 0, array3.Length);
					array2 = array3;
				}
			}
			return array2;
		}
	}
}
