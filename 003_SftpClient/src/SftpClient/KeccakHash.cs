/*
 * Implements the Keccak sponge over a 5 by 5 grid of 64-bit lanes, with blockSize as the rate in
 * bytes (72 by default, for a 512-bit digest). HashCore keeps a partial block in buffer and passes
 * each full block to AbsorbBlocks, which XORs it into the rate lanes and runs the 24-round
 * Permute. HashFinal pads the leftover bytes, absorbs them and reads the digest from the rate
 * lanes in a single squeeze. Subclasses set HashSizeValue and blockSize, then call Initialize.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient
{
	internal class KeccakHash : HashAlgorithm
	{
		/// <summary>
		/// Rate in bytes; it must be a multiple of 8 and at most 168, the size of buffer.
		/// </summary>
		protected int blockSize;

		protected bool usesSha3Padding;

		/// <summary>
		/// lanes[x][y] is column x, row y; AbsorbBlocks and HashFinal both map rate byte offset
		/// 8*(x + 5*y) to it.
		/// </summary>
		protected ulong[][] lanes = null;

		protected byte[] buffer = null;

		protected int bufferCount = 0;

		public KeccakHash()
		{
			base.HashSizeValue = 512;
			blockSize = 72;
			usesSha3Padding = false;
			Initialize();
		}

		public void SetSha3Padding(bool value)
		{
			usesSha3Padding = value;
		}

		/// <summary>
		/// Writes into target's existing arrays, so target must already be initialized; subclass
		/// Clone overrides call this after creating their own type.
		/// </summary>
		protected void CopyStateTo(KeccakHash target)
		{
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					target.lanes[i][j] = lanes[i][j];
				}
			}
			Array.Copy(buffer, 0, target.buffer, 0, buffer.Length);
			target.bufferCount = bufferCount;
			target.blockSize = blockSize;
			target.HashSizeValue = HashSizeValue;
			target.usesSha3Padding = usesSha3Padding;
		}

		public virtual object Clone()
		{
			KeccakHash copy = new KeccakHash();
			CopyStateTo(copy);
			return copy;
		}

		protected override byte[] HashFinal()
		{
			// bufferCount is always below blockSize here, so padding yields exactly one block.
			byte[] padded = PadMessage(buffer, bufferCount);
			AbsorbBlocks(padded, blockSize);
			base.HashValue = new byte[HashSizeValue / 8];
			int num = 0;
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					// Only the first blockSize/8 lanes are read, row by row with x varying
					// fastest, each giving its bytes low byte first.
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
			return base.HashValue;
		}

		protected override void HashCore(byte[] data, int ibStart, int cbSize)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			// Input that cannot complete the pending block is only appended.
			if (cbSize < blockSize - bufferCount)
			{
				Array.Copy(data, ibStart, buffer, bufferCount, cbSize);
				bufferCount += cbSize;
				return;
			}
			int consumed = 0;
			// Tops up a partial buffer first so block order is kept; e.g. blockSize 136,
			// bufferCount 100, cbSize 300 gives consumed 36.
			if (bufferCount > 0)
			{
				consumed = blockSize - bufferCount;
				Array.Copy(data, ibStart, buffer, bufferCount, consumed);
				AbsorbBlocks(buffer, blockSize);
			}
			if (cbSize - consumed >= blockSize)
			{
				// Absorbs every remaining whole block at once: in the example 264 bytes are left,
				// so one 136-byte block.
				byte[] blocks = new byte[cbSize - consumed - (cbSize - consumed) % blockSize];
				Array.Copy(data, ibStart + consumed, blocks, 0, blocks.Length);
				AbsorbBlocks(blocks, blocks.Length);
			}
			// The tail, 128 bytes in the example, moves to the start of buffer.
			bufferCount = (cbSize - consumed) % blockSize;
			if (bufferCount > 0)
			{
				Array.Copy(data, ibStart + cbSize - bufferCount, buffer, 0, bufferCount);
			}
		}

		public override void Initialize()
		{
			// Zeros all 25 lanes and replaces buffer, discarding absorbed input; blockSize and the
			// padding choice are kept.
			bufferCount = 0;
			lanes = new ulong[5][];
			for (int i = 0; i < lanes.Length; i++)
			{
				lanes[i] = new ulong[5]
				{
					0uL,
					0uL,
					0uL,
					0uL,
					0uL
				};
			}
			buffer = new byte[168];
		}

		private byte[] PadMessage(byte[] data, int count)
		{
			// Rounds count up to the next block boundary; with count below blockSize this is
			// exactly blockSize bytes.
			int num = count + blockSize - count % blockSize;
			byte[] padded = new byte[num];
			Array.Copy(data, 0, padded, 0, count);
			// True only when count is blockSize - 1: the domain byte and the closing 0x80 bit then
			// share the last byte, giving 0x81 or 0x86.
			if (count % blockSize > blockSize - 2)
			{
				padded[count] = (byte)(usesSha3Padding ? 129 : 134);
			}
			else
			{
				// usesSha3Padding true writes 0x01, the bare Keccak pad; false, the default,
				// writes 0x06, the SHA-3 domain byte.
				if (usesSha3Padding)
				{
					padded[count] = 1;
				}
				else
				{
					padded[count] = 6;
				}
				padded[num - 1] = 128;
			}
			return padded;
		}

		protected void AbsorbBlocks(byte[] data, int length)
		{
			// Throws SshException unless length is a whole number of blocks.
			if (length % blockSize != 0)
			{
				throw new SshException("The message size must be an integral multiple of the block size.");
			}
			int num = blockSize / 8;
			for (int i = 0; i < length / blockSize; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					for (int k = 0; k < 5; k++)
					{
						if (k + 5 * j < num)
						{
							// For block i, rate lane x + 5*y is read little-endian at byte offset
							// (x + 5*y + i*blockSize/8)*8.
							lanes[k][j] ^= ReadLaneLittleEndian(data, (k + i * num + 5 * j) * 8);
						}
					}
				}
				Permute(lanes);
			}
		}

		private static ulong ReadLaneLittleEndian(byte[] data, int offset)
		{
			return ((ulong)(uint)(data[offset + 7] & 0xFF)) << 56 | ((ulong)(uint)(data[offset + 6] & 0xFF)) << 48 | ((ulong)(uint)(data[offset + 5] & 0xFF)) << 40 | ((ulong)(uint)(data[offset + 4] & 0xFF)) << 32 | ((ulong)(uint)(data[offset + 3] & 0xFF)) << 24 | ((ulong)(uint)(data[offset + 2] & 0xFF)) << 16 | ((ulong)(uint)(data[offset + 1] & 0xFF)) << 8 | (uint)(data[offset] & 0xFF);
		}

		private static void Permute(ulong[][] state)
		{
			for (int i = 0; i < 24; i++)
			{
				// Keccak-f[1600]: 24 rounds, each with its entry of KeccakRoundConstants.
				Round(state, KeccakRoundConstants[i]);
			}
		}

		private static void Round(ulong[][] state, ulong roundConstant)
		{
			ulong[] columnParity = new ulong[5];
			ulong[] theta = new ulong[5];
			ulong[][] rotated = new ulong[5][];
			for (int i = 0; i < 5; i++)
			{
				rotated[i] = new ulong[5];
			}
			for (int j = 0; j < 5; j++)
			{
				// Theta: each lane is XORed with the parity of column x-1 and the parity of column
				// x+1 rotated left by one.
				columnParity[j] = state[j][0] ^ state[j][1] ^ state[j][2] ^ state[j][3] ^ state[j][4];
			}
			for (int k = 0; k < 5; k++)
			{
				theta[k] = columnParity[(k + 4) % 5] ^ ((columnParity[(k + 1) % 5] << 1) | (columnParity[(k + 1) % 5] >> 63));
			}
			for (int l = 0; l < 5; l++)
			{
				for (int m = 0; m < 5; m++)
				{
					state[l][m] = state[l][m] ^ theta[l];
				}
			}
			for (int x = 0; x < 5; x++)
			{
				for (int y = 0; y < 5; y++)
				{
					// Rho and pi: each lane is rotated by RotationOffsets[x][y] and moved to (y,
					// 2x + 3y mod 5); for offset 0 the right shift is 64, which C# masks to 0, so
					// the lane passes unchanged.
					rotated[y][Mod(2 * x + 3 * y, 5)] = (state[x][y] << (int)RotationOffsets[x][y]) | (state[x][y] >> (int)(64 - RotationOffsets[x][y]));
				}
			}
			for (int x = 0; x < 5; x++)
			{
				for (int y = 0; y < 5; y++)
				{
					// Chi reads only from rotated, so the writes to state in this loop cannot
					// affect later lanes.
					state[x][y] = rotated[x][y] ^ (~rotated[Mod(x + 1, 5)][y] & rotated[Mod(x + 2, 5)][y]);
				}
			}
			// Iota: only lane (0,0) takes the round constant.
			state[0][0] = state[0][0] ^ roundConstant;
		}

		/// <summary>
		/// Result is always in 0 to modulus - 1; e.g. Mod(-1, 5) is 4, where C#'s % alone gives -1.
		/// </summary>
		private static int Mod(int value, int modulus)
		{
			if (modulus < 0)
			{
				return Mod(-value, -modulus);
			}
			int num = value % modulus;
			if (num < 0)
			{
				return num + modulus;
			}
			return num;
		}

		public static ulong[] KeccakRoundConstants = new ulong[24]
		{
			1uL,
			32898uL,
			9223372036854808714uL,
			9223372039002292224uL,
			32907uL,
			2147483649uL,
			9223372039002292353uL,
			9223372036854808585uL,
			138uL,
			136uL,
			2147516425uL,
			2147483658uL,
			2147516555uL,
			9223372036854775947uL,
			9223372036854808713uL,
			9223372036854808579uL,
			9223372036854808578uL,
			9223372036854775936uL,
			32778uL,
			9223372039002259466uL,
			9223372039002292353uL,
			9223372036854808704uL,
			2147483649uL,
			9223372039002292232uL
		};

		/// <summary>
		/// Indexed [x][y], matching the lanes layout used in Round.
		/// </summary>
		public static ulong[][] RotationOffsets = new ulong[5][]
		{
			new ulong[5] { 0uL, 36uL, 3uL, 41uL, 18uL },
			new ulong[5] { 1uL, 44uL, 10uL, 45uL, 2uL },
			new ulong[5] { 62uL, 6uL, 43uL, 15uL, 61uL },
			new ulong[5] { 28uL, 55uL, 25uL, 21uL, 56uL },
			new ulong[5] { 27uL, 20uL, 39uL, 8uL, 14uL }
		};
	}
}
