/*
 * Computes SHA-256 over 64-byte blocks and serves as the engine for Sha224Hash through the
 * protected state, CopyStateTo and the virtual Initialize and Clone. HashCore appends one byte at
 * a time, counting bits across two 32-bit halves, and runs ProcessBlock whenever the buffer fills.
 * HashFinal pads once, guarded by finalized, and writes the first HashSizeValue/8 bytes of state
 * big-endian.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient
{
	internal class Sha256Hash : HashAlgorithm
	{
		protected uint[] state = new uint[8];

		private int bufferLength = 0;

		private byte[] buffer = new byte[64];

		private uint bitCountHigh = 0u;

		private uint bitCountLow = 0u;

		private bool finalized = false;

		/// <summary>
		/// Set when both bit-count halves wrap; HashCore then ignores further input until
		/// Initialize.
		/// </summary>
		private bool overflowed = false;

		public Sha256Hash()
		{
			base.HashSizeValue = 256;
			Initialize();
		}

		/// <summary>
		/// Fills target's existing arrays; subclass Clone overrides use it so the copy keeps the
		/// subclass type and with it HashSizeValue.
		/// </summary>
		protected void CopyStateTo(Sha256Hash target)
		{
			for (int i = 0; i < state.Length; i++)
			{
				target.state[i] = state[i];
			}
			target.bufferLength = bufferLength;
			for (int j = 0; j < this.buffer.Length; j++)
			{
				target.buffer[j] = this.buffer[j];
			}
			target.bitCountHigh = bitCountHigh;
			target.bitCountLow = bitCountLow;
			target.finalized = this.finalized;
			target.overflowed = this.overflowed;
		}

		public virtual object Clone()
		{
			Sha256Hash copy = new Sha256Hash();
			CopyStateTo(copy);
			return copy;
		}

		public override void Initialize()
		{
			bitCountLow = 0u;
			bitCountHigh = 0u;
			bufferLength = 0;
			state[0] = 1779033703u;
			state[1] = 3144134277u;
			state[2] = 1013904242u;
			state[3] = 2773480762u;
			state[4] = 1359893119u;
			state[5] = 2600822924u;
			state[6] = 528734635u;
			state[7] = 1541459225u;
			finalized = false;
			overflowed = false;
		}

		/// <summary>
		/// Valid for bits 1 to 31; the calls here pass 2 to 25.
		/// </summary>
		private uint RotateRight(uint value, int bits)
		{
			return (value >> bits) | (value << 32 - bits);
		}

		protected override byte[] HashFinal()
		{
			// finalized keeps a repeat call from padding again, so it returns the same digest.
			if (!finalized)
			{
				PadMessage();
				for (int i = 0; i < this.buffer.Length; i++)
				{
					this.buffer[i] = 0;
				}
				bitCountLow = 0u;
				bitCountHigh = 0u;
				finalized = true;
			}
			base.HashValue = new byte[HashSizeValue / 8];
			for (int j = 0; j < base.HashValue.Length; j++)
			{
				// C# binds - before &, so the shift is ((3 - j) & 3) * 8: byte 6 is bits 8 to 15
				// of state[1]. With HashSizeValue 224 only state[0] to state[6] are read.
				base.HashValue[j] = (byte)(state[j >> 2] >> ((3 - j & 3) << 3));
			}
			return base.HashValue;
		}

		protected override void HashCore(byte[] data, int ibStart, int cbSize)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			while (cbSize > 0 && !overflowed)
			{
				cbSize--;
				this.buffer[bufferLength++] = data[ibStart++];
				// bitCountLow wraps after 2^32 bits and carries into bitCountHigh; only a wrap of
				// both sets overflowed.
				bitCountLow += 8u;
				if (bitCountLow == 0)
				{
					bitCountHigh++;
					if (bitCountHigh == 0)
					{
						overflowed = true;
					}
				}
				if (bufferLength == 64)
				{
					ProcessBlock();
				}
			}
		}

		private void ProcessBlock()
		{
			// Allocated per block; the first 16 words are big-endian reads of buffer.
			uint[] schedule = new uint[64];
			for (int i = 0; i < 16; i++)
			{
				schedule[i] = (uint)((this.buffer[i * 4] << 24) & -16777216);
				schedule[i] |= (uint)((this.buffer[i * 4 + 1] << 16) & 0xFF0000);
				schedule[i] |= (uint)((this.buffer[i * 4 + 2] << 8) & 0xFF00);
				schedule[i] |= (uint)(this.buffer[i * 4 + 3] & 0xFF);
			}
			// Expands to 64 words from words i-16 and i-7 and the sigma functions of words i-15
			// and i-2.
			for (int i = 16; i < 64; i++)
			{
				uint sigma0 = RotateRight(schedule[i - 15], 7) ^ RotateRight(schedule[i - 15], 18) ^ (schedule[i - 15] >> 3);
				uint sigma1 = RotateRight(schedule[i - 2], 17) ^ RotateRight(schedule[i - 2], 19) ^ (schedule[i - 2] >> 10);
				schedule[i] = schedule[i - 16] + sigma0 + schedule[i - 7] + sigma1;
			}
			uint va = state[0];
			uint vb = state[1];
			uint vc = state[2];
			uint vd = state[3];
			uint ve = state[4];
			uint vf = state[5];
			uint vg = state[6];
			uint vh = state[7];
			// 64 rounds; only e and a take new sums, the other working words shift down by one.
			for (int i = 0; i < 64; i++)
			{
				uint bigSigma0 = RotateRight(va, 2) ^ RotateRight(va, 13) ^ RotateRight(va, 22);
				uint majority = (va & vb) ^ (va & vc) ^ (vb & vc);
				uint temp2 = bigSigma0 + majority;
				uint bigSigma1 = RotateRight(ve, 6) ^ RotateRight(ve, 11) ^ RotateRight(ve, 25);
				uint choice = (ve & vf) ^ (~ve & vg);
				uint temp1 = vh + bigSigma1 + choice + Sha256RoundConstants[i] + schedule[i];
				vh = vg;
				vg = vf;
				vf = ve;
				ve = vd + temp1;
				vd = vc;
				vc = vb;
				vb = va;
				va = temp1 + temp2;
			}
			state[0] += va;
			state[1] += vb;
			state[2] += vc;
			state[3] += vd;
			state[4] += ve;
			state[5] += vf;
			state[6] += vg;
			state[7] += vh;
			// Resetting bufferLength lets PadMessage's second block and later input start at
			// offset 0.
			bufferLength = 0;
		}

		private void PadMessage()
		{
			// More than 55 bytes leaves no room for 0x80 plus the 8-byte length, so the current
			// block is closed with zeros and a second block carries the length; e.g. 56 bytes puts
			// 0x80 at 56.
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
			// Bit length, big-endian, in bytes 56 to 63.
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

		public static uint[] Sha256RoundConstants = new uint[64]
		{
			1116352408u,
			1899447441u,
			3049323471u,
			3921009573u,
			961987163u,
			1508970993u,
			2453635748u,
			2870763221u,
			3624381080u,
			310598401u,
			607225278u,
			1426881987u,
			1925078388u,
			2162078206u,
			2614888103u,
			3248222580u,
			3835390401u,
			4022224774u,
			264347078u,
			604807628u,
			770255983u,
			1249150122u,
			1555081692u,
			1996064986u,
			2554220882u,
			2821834349u,
			2952996808u,
			3210313671u,
			3336571891u,
			3584528711u,
			113926993u,
			338241895u,
			666307205u,
			773529912u,
			1294757372u,
			1396182291u,
			1695183700u,
			1986661051u,
			2177026350u,
			2456956037u,
			2730485921u,
			2820302411u,
			3259730800u,
			3345764771u,
			3516065817u,
			3600352804u,
			4094571909u,
			275423344u,
			430227734u,
			506948616u,
			659060556u,
			883997877u,
			958139571u,
			1322822218u,
			1537002063u,
			1747873779u,
			1955562222u,
			2024104815u,
			2227730452u,
			2361852424u,
			2428436474u,
			2756734187u,
			3204031479u,
			3329325298u
		};
	}
}
