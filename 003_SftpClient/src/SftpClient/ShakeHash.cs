/*
 * Turns the Keccak sponge into a variable-length output: HashFinal pads with the 0x1F domain byte
 * and squeezes one rate-sized block per pass until HashSizeValue bits are produced.
 */
namespace SftpClient
{
	internal class ShakeHash : KeccakHash
	{
		protected int securityLevel = 256;

		public ShakeHash()
		{
			base.HashSizeValue = 512;
			blockSize = 136;
		}

		/// <summary>
		/// Takes bits; HashFinal emits bits/8 bytes, so set it before the hash is finalized.
		/// </summary>
		public void SetOutputSize(int bits)
		{
			base.HashSizeValue = bits;
		}

		protected override byte[] HashFinal()
		{
			byte[] block = PadShakeMessage(buffer, bufferCount);
			base.HashValue = new byte[HashSizeValue / 8];
			int num = 0;
			while (num < HashSizeValue / 8)
			{
				AbsorbBlocks(block, blockSize);
				for (int i = 0; i < 5; i++)
				{
					for (int j = 0; j < 5; j++)
					{
						if (j + 5 * i < blockSize / 8)
						{
							ulong lane = lanes[j][i];
							for (int k = 0; k < 8 && num < HashSizeValue / 8; k++)
							{
								base.HashValue[num] = (byte)lane;
								num++;
								lane >>= 8;
							}
						}
					}
				}
				// Later passes absorb an all-zero block, which only permutes the state; e.g. 250
				// bytes at a 168-byte rate takes two passes.
				block = new byte[blockSize];
			}
			return base.HashValue;
		}

		private byte[] PadShakeMessage(byte[] data, int count)
		{
			int num = count + blockSize - count % blockSize;
			byte[] padded = new byte[num];
			System.Array.Copy(data, 0, padded, 0, count);
			padded[count] = 31;
			// XOR rather than assignment, so when count is blockSize - 1 the last byte becomes
			// 0x9F.
			padded[blockSize - 1] ^= 128;
			return padded;
		}
	}
}
