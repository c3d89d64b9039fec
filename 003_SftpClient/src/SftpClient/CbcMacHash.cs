/*
 * Computes a digest in the CBC-MAC style by running input through a block cipher's CBC encryptor
 * and returning what the final call produces. Input is gathered into a one-block buffer, and a
 * full buffer is encrypted only when more data arrives, so the last block always reaches
 * HashFinal, which finishes it with TransformFinalBlock under the chosen padding. The chaining
 * value lives inside the encryptor, and Initialize clears the buffer after each digest.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient
{
	internal sealed class CbcMacHash : HashAlgorithm
	{
		private BlockCipherBase cipher;

		private ICryptoTransform encryptor;

		private byte[] key;

		private byte[] iv;

		private byte[] buffer;

		private int bufferLength;

		private CbcMacHash()
		{
		}

		/// <summary>
		/// Default form: a 16-byte zero IV, the hash size from blockCipher.h(), and Zeros padding.
		/// </summary>
		public CbcMacHash(BlockCipherBase blockCipher, byte[] keyBytes)
			: this(blockCipher, keyBytes, new byte[16], blockCipher.h(), PaddingMode.Zeros)
		{
		}

		public CbcMacHash(BlockCipherBase blockCipher, byte[] keyBytes, byte[] ivBytes, int hashSize, PaddingMode paddingMode)
		{
			HashSizeValue = hashSize;
			cipher = blockCipher;
			// This changes the caller's cipher object, whose Mode and Padding stay set after
			// construction.
			cipher.Mode = CipherMode.CBC;
			cipher.Padding = paddingMode;
			key = keyBytes;
			iv = ivBytes;
			buffer = new byte[blockCipher.h() / 8];
			Initialize();
		}

		public override void Initialize()
		{
			bufferLength = 0;
			for (int index = 0; index < buffer.Length; index++)
			{
				buffer[index] = 0;
			}
			// A transform that reports CanReuseTransform is kept across digests instead of being
			// rebuilt.
			if (encryptor == null || !encryptor.CanReuseTransform)
			{
				encryptor = cipher.CreateEncryptor(key, iv);
			}
		}

		public void AddByte(byte value)
		{
			// Flushing before adding, not after, keeps an exactly full buffer pending so HashFinal
			// still sees it.
			if (bufferLength == buffer.Length)
			{
				try
				{
					encryptor.TransformBlock(buffer, 0, buffer.Length, buffer, 0);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(ex.ToString());
				}
				bufferLength = 0;
			}
			buffer[bufferLength++] = value;
		}

		protected override void HashCore(byte[] data, int offset, int count)
		{
			int num = buffer.Length;
			int num2 = num - bufferLength;
			// Example with a 16-byte buffer holding 10 bytes and 40 new bytes: 6 bytes fill the
			// buffer and it is encrypted, the loop encrypts two blocks straight from data (34 then
			// 18 left), and the last 2 bytes are buffered.
			if (count > num2)
			{
				Array.Copy(data, offset, buffer, bufferLength, num2);
				try
				{
					encryptor.TransformBlock(buffer, 0, num, buffer, 0);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(ex.ToString());
				}
				bufferLength = 0;
				count -= num2;
				offset += num2;
				// The strict comparison leaves a final full block in the buffer instead of
				// encrypting it here.
				while (count > num)
				{
					try
					{
						encryptor.TransformBlock(data, offset, num, buffer, 0);
					}
					catch (Exception ex2)
					{
						throw new CryptographicException(ex2.ToString());
					}
					count -= num;
					offset += num;
				}
			}
			Array.Copy(data, offset, buffer, bufferLength, count);
			bufferLength += count;
		}

		protected override byte[] HashFinal()
		{
			byte[] array;
			try
			{
				array = encryptor.TransformFinalBlock(buffer, 0, bufferLength);
			}
			catch (Exception ex)
			{
				throw new CryptographicException(ex.ToString());
			}
			// When the buffer held a full block, the result is cut to cipher.h()/8 bytes, which
			// drops anything padding added beyond that.
			if (bufferLength == cipher.h() / 8)
			{
				byte[] array2 = new byte[cipher.h() / 8];
				Array.Copy(array, 0, array2, 0, array2.Length);
				array = array2;
			}
			// Resets the buffer so the instance can compute another digest.
			Initialize();
			return array;
		}
	}
}
