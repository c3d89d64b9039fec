/*
 * Computes SHA-1 only when SessionBase.allowWeakAlgorithms is set; otherwise HashCore and
 * HashFinal both throw SshException 702. HashCore fills a 64-byte buffer and runs ProcessBlock on
 * each full block, tracking the message length in bits across two 32-bit halves. HashFinal pads
 * once, guarded by finalized, then writes the five chaining words big-endian.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient
{
	internal sealed class Sha1Hash : HashAlgorithm
	{
		private uint[] state = new uint[20];

		private int bufferLength = 0;

		private byte[] buffer = new byte[64];

		private uint bitCountHigh = 0u;

		private uint bitCountLow = 0u;

		private bool finalized = false;

		/// <summary>
		/// Message schedule, overwritten by every ProcessBlock.
		/// </summary>
		private uint[] words = new uint[80];

		public Sha1Hash()
		{
			base.HashSizeValue = 160;
			Initialize();
		}

		/// <summary>
		/// Copies every field element by element into a new instance, so the copy continues from
		/// the same point with its own arrays.
		/// </summary>
		public object Clone()
		{
			Sha1Hash copy = new Sha1Hash();
			for (int i = 0; i < 20; i++)
			{
				copy.state[i] = state[i];
			}
			copy.bufferLength = bufferLength;
			for (int j = 0; j < this.buffer.Length; j++)
			{
				copy.buffer[j] = this.buffer[j];
			}
			copy.bitCountHigh = bitCountHigh;
			copy.bitCountLow = bitCountLow;
			copy.finalized = this.finalized;
			for (int k = 0; k < this.words.Length; k++)
			{
				copy.words[k] = this.words[k];
			}
			return copy;
		}

		public override void Initialize()
		{
			bitCountLow = 0u;
			bitCountHigh = 0u;
			bufferLength = 0;
			state[0] = 1732584193u;
			state[1] = 4023233417u;
			state[2] = 2562383102u;
			state[3] = 271733878u;
			state[4] = 3285377520u;
			finalized = false;
		}

		protected override byte[] HashFinal()
		{
			if (!SessionBase.allowWeakAlgorithms)
			{
				throw new SshException(702, "SHA1 is deprecated.");
			}
			// finalized keeps a repeat call from padding twice, so it returns the same digest.
			if (!finalized)
			{
				PadMessage();
				// Clears buffered message bytes and counts once the digest is fixed.
				for (int i = 0; i < 64; i++)
				{
					this.buffer[i] = 0;
				}
				bitCountLow = 0u;
				bitCountHigh = 0u;
				finalized = true;
			}
			base.HashValue = new byte[20];
			for (int j = 0; j < 20; j++)
			{
				// Big-endian: byte j is bits 8*(3 - j%4) of word j/4, e.g. byte 5 is bits 16 to 23
				// of state[1].
				base.HashValue[j] = (byte)(state[j >> 2] >> 8 * (3 - (j & 3)));
			}
			return base.HashValue;
		}

		protected override void HashCore(byte[] data, int ibStart, int cbSize)
		{
			if (!SessionBase.allowWeakAlgorithms)
			{
				throw new SshException(702, "SHA1 is deprecated.");
			}
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			while (cbSize > 0)
			{
				// Copies as much as fits in the free part of the block.
				int count = Math.Min(cbSize, 64 - bufferLength);
				Utilities.CopyBytes(data, ibStart, this.buffer, bufferLength, count);
				ibStart += count;
				cbSize -= count;
				bufferLength += count;
				// Adds the bits with carry into bitCountHigh; if that also wraps, the loop stops
				// and the rest of this call's input is not absorbed.
				uint newCount = bitCountLow + (uint)(count * 8);
				if (newCount < bitCountLow)
				{
					bitCountHigh++;
					if (bitCountHigh == 0)
					{
						break;
					}
				}
				bitCountLow = newCount;
				if (bufferLength == 64)
				{
					ProcessBlock();
				}
			}
		}

		private void ProcessBlock()
		{
			// Reads sixteen big-endian words; -16777216 is the int form of mask 0xFF000000.
			for (int i = 0; i < 16; i++)
			{
				words[i] = (uint)((this.buffer[i * 4] << 24) & -16777216);
				words[i] |= (uint)((this.buffer[i * 4 + 1] << 16) & 0xFF0000);
				words[i] |= (uint)((this.buffer[i * 4 + 2] << 8) & 0xFF00);
				words[i] |= (uint)(this.buffer[i * 4 + 3] & 0xFF);
			}
			// Extends to 80 words, each the XOR of four earlier ones rotated left by one bit.
			for (int i = 16; i < 80; i++)
			{
				uint temp = words[i - 3] ^ words[i - 8] ^ words[i - 14] ^ words[i - 16];
				words[i] = (temp << 1) | (temp >> 31);
			}
			uint va = state[0];
			uint vb = state[1];
			uint vc = state[2];
			uint vd = state[3];
			uint ve = state[4];
			// Four stages of 20 rounds, each with its own mixing function and entry of
			// RoundConstants.
			for (int i = 0; i < 20; i++)
			{
				uint temp = ((va << 5) | (va >> 27)) + ((vb & vc) | (~vb & vd)) + ve + words[i] + RoundConstants[0];
				ve = vd;
				vd = vc;
				vc = (vb << 30) | (vb >> 2);
				vb = va;
				va = temp;
			}
			for (int i = 20; i < 40; i++)
			{
				uint temp = ((va << 5) | (va >> 27)) + (vb ^ vc ^ vd) + ve + words[i] + RoundConstants[1];
				ve = vd;
				vd = vc;
				vc = (vb << 30) | (vb >> 2);
				vb = va;
				va = temp;
			}
			for (int i = 40; i < 60; i++)
			{
				uint temp = ((va << 5) | (va >> 27)) + ((vb & vc) | (vb & vd) | (vc & vd)) + ve + words[i] + RoundConstants[2];
				ve = vd;
				vd = vc;
				vc = (vb << 30) | (vb >> 2);
				vb = va;
				va = temp;
			}
			for (int i = 60; i < 80; i++)
			{
				uint temp = ((va << 5) | (va >> 27)) + (vb ^ vc ^ vd) + ve + words[i] + RoundConstants[3];
				ve = vd;
				vd = vc;
				vc = (vb << 30) | (vb >> 2);
				vb = va;
				va = temp;
			}
			state[0] += va;
			state[1] += vb;
			state[2] += vc;
			state[3] += vd;
			state[4] += ve;
			// Resetting bufferLength lets HashCore and PadMessage start the next block at offset
			// 0.
			bufferLength = 0;
		}

		private void PadMessage()
		{
			// More than 55 bytes leaves no room for 0x80 and the 8-byte length, so a second block
			// is used; e.g. 60 bytes puts 0x80 at 60, zero-fills, processes, then zeros a fresh
			// block up to 56.
			if (bufferLength > 55)
			{
				this.buffer[bufferLength++] = 128;
				while (bufferLength < 64)
				{
					this.buffer[bufferLength++] = 0;
				}
				ProcessBlock();
				while (bufferLength < 56)
				{
					this.buffer[bufferLength++] = 0;
				}
			}
			else
			{
				this.buffer[bufferLength++] = 128;
				while (bufferLength < 56)
				{
					this.buffer[bufferLength++] = 0;
				}
			}
			// The 64-bit bit length is written big-endian in bytes 56 to 63.
			this.buffer[56] = (byte)(bitCountHigh >> 24);
			this.buffer[57] = (byte)(bitCountHigh >> 16);
			this.buffer[58] = (byte)(bitCountHigh >> 8);
			this.buffer[59] = (byte)bitCountHigh;
			this.buffer[60] = (byte)(bitCountLow >> 24);
			this.buffer[61] = (byte)(bitCountLow >> 16);
			this.buffer[62] = (byte)(bitCountLow >> 8);
			this.buffer[63] = (byte)bitCountLow;
			ProcessBlock();
		}

		private static uint[] RoundConstants = new uint[4]
		{
			1518500249u,
			1859775393u,
			2400959708u,
			3395469782u
		};
	}
}
