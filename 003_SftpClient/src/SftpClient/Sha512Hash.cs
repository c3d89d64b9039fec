/*
 * Computes SHA-512 over 128-byte blocks and is the engine for Sha384Hash, Sha512224Hash and
 * Sha512256Hash, which change the starting words through the virtual Initialize and the output
 * length through HashSizeValue. HashCore copies input one byte at a time, counts the message
 * length in bits across two 64-bit halves and calls ProcessBlock whenever the buffer fills.
 * HashFinal pads once, guarded by finalized, then writes the first HashSizeValue/8 bytes of state
 * big-endian.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient
{
	internal class Sha512Hash : HashAlgorithm
	{
		/// <summary>
		/// Eight 64-bit chaining words; protected so subclasses can load their own starting values.
		/// </summary>
		protected ulong[] state = new ulong[8];

		private int bufferLength = 0;

		private byte[] buffer = new byte[128];

		/// <summary>
		/// bitCountHigh and bitCountLow together form the 128-bit bit count that fills the
		/// padding's 16-byte length field.
		/// </summary>
		private ulong bitCountHigh = 0uL;

		private ulong bitCountLow = 0uL;

		private bool finalized = false;

		/// <summary>
		/// Set only when both count halves wrap; HashCore then drops further input until
		/// Initialize.
		/// </summary>
		private bool overflowed = false;

		public Sha512Hash()
		{
			base.HashSizeValue = 512;
			Initialize();
		}

		/// <summary>
		/// Fills target's existing arrays rather than sharing them, so the two hashes continue
		/// independently; subclass Clone overrides call it after creating their own type.
		/// </summary>
		protected void CopyStateTo(Sha512Hash target)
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
			target.finalized = finalized;
			target.overflowed = overflowed;
		}

		public virtual object Clone()
		{
			Sha512Hash copy = new Sha512Hash();
			CopyStateTo(copy);
			return copy;
		}

		public override void Initialize()
		{
			// Buffered bytes are left in place; bufferLength 0 makes them unused.
			bitCountLow = 0uL;
			bitCountHigh = 0uL;
			bufferLength = 0;
			state[0] = 7640891576956012808uL;
			state[1] = 13503953896175478587uL;
			state[2] = 4354685564936845355uL;
			state[3] = 11912009170470909681uL;
			state[4] = 5840696475078001361uL;
			state[5] = 11170449401992604703uL;
			state[6] = 2270897969802886507uL;
			state[7] = 6620516959819538809uL;
			finalized = false;
			overflowed = false;
		}

		/// <summary>
		/// Defined for bits 1 to 63; the calls here pass 1 to 61.
		/// </summary>
		private ulong RotateRight(ulong value, int bits)
		{
			return (value >> bits) | (value << 64 - bits);
		}

		protected override byte[] HashFinal()
		{
			// finalized stops a repeat call from padding twice, so it returns the same digest.
			if (!finalized)
			{
				PadMessage();
				for (int i = 0; i < this.buffer.Length; i++)
				{
					this.buffer[i] = 0;
				}
				bitCountLow = 0uL;
				bitCountHigh = 0uL;
				finalized = true;
			}
			base.HashValue = new byte[HashSizeValue / 8];
			for (int j = 0; j < base.HashValue.Length; j++)
			{
				// The shift is ((7 - j) & 7) * 8 because - binds before &; byte 9 is bits 48 to 55
				// of state[1].
				base.HashValue[j] = (byte)(state[j >> 3] >> ((7 - j & 7) << 3));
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
				// Each byte adds 8 to bitCountLow; a wrap to 0 carries into bitCountHigh.
				bitCountLow += 8uL;
				if (bitCountLow == 0)
				{
					bitCountHigh++;
					if (bitCountHigh == 0)
					{
						overflowed = true;
					}
				}
				if (bufferLength == 128)
				{
					ProcessBlock();
				}
			}
		}

		private void ProcessBlock()
		{
			// Allocated per block; the first 16 words are big-endian 8-byte reads of buffer.
			ulong[] schedule = new ulong[80];
			for (int i = 0; i < 16; i++)
			{
				schedule[i] = (((ulong)this.buffer[i * 8]) << 56) & 0xFF00000000000000uL;
				schedule[i] |= (((ulong)this.buffer[i * 8 + 1]) << 48) & 0x00FF000000000000uL;
				schedule[i] |= (((ulong)this.buffer[i * 8 + 2]) << 40) & 0x0000FF0000000000uL;
				schedule[i] |= (((ulong)this.buffer[i * 8 + 3]) << 32) & 0x000000FF00000000uL;
				// This shift is done in int, so a byte of 0x80 or more yields a negative value
				// that sign-extends when widened; the 0xFF000000 mask clears those high bits.
				schedule[i] |= ((ulong)(this.buffer[i * 8 + 4] << 24)) & 0xFF000000uL;
				schedule[i] |= (ulong)((this.buffer[i * 8 + 5] << 16) & 0xFF0000);
				schedule[i] |= (ulong)((this.buffer[i * 8 + 6] << 8) & 0xFF00);
				schedule[i] |= (ulong)(this.buffer[i * 8 + 7] & 0xFF);
			}
			// Expands to 80 words from words i-16 and i-7 and the sigma functions of words i-15
			// and i-2.
			for (int i = 16; i < 80; i++)
			{
				ulong sigma0 = RotateRight(schedule[i - 15], 1) ^ RotateRight(schedule[i - 15], 8) ^ (schedule[i - 15] >> 7);
				ulong sigma1 = RotateRight(schedule[i - 2], 19) ^ RotateRight(schedule[i - 2], 61) ^ (schedule[i - 2] >> 6);
				schedule[i] = schedule[i - 16] + sigma0 + schedule[i - 7] + sigma1;
			}
			ulong va = state[0];
			ulong vb = state[1];
			ulong vc = state[2];
			ulong vd = state[3];
			ulong ve = state[4];
			ulong vf = state[5];
			ulong vg = state[6];
			ulong vh = state[7];
			// 80 rounds; each builds temp1 from e, f, g, h and temp2 from a, b, c, then shifts the
			// working words down.
			for (int i = 0; i < 80; i++)
			{
				ulong bigSigma0 = RotateRight(va, 28) ^ RotateRight(va, 34) ^ RotateRight(va, 39);
				ulong majority = (va & vb) ^ (va & vc) ^ (vb & vc);
				ulong temp2 = bigSigma0 + majority;
				ulong bigSigma1 = RotateRight(ve, 14) ^ RotateRight(ve, 18) ^ RotateRight(ve, 41);
				ulong choice = (ve & vf) ^ (~ve & vg);
				ulong temp1 = vh + bigSigma1 + choice + Sha512RoundConstants[i] + schedule[i];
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
			// Resetting bufferLength lets PadMessage and the next HashCore call reuse the buffer
			// from offset 0.
			bufferLength = 0;
		}

		private void PadMessage()
		{
			// More than 111 bytes leaves no room for 0x80 plus the 16-byte length, so the current
			// block is closed and processed and a fresh block zeroed to 112 carries the length;
			// e.g. 120 bytes puts 0x80 at 120.
			if (bufferLength > 111)
			{
				this.buffer[bufferLength++] = 128;
				while (bufferLength < 128)
				{
					this.buffer[bufferLength++] = 0;
				}
				ProcessBlock();
				while (bufferLength < 112)
				{
					this.buffer[bufferLength++] = 0;
				}
			}
			else
			{
				this.buffer[bufferLength++] = 128;
				while (bufferLength < 112)
				{
					this.buffer[bufferLength++] = 0;
				}
			}
			// The 128-bit bit count is written big-endian, high half in bytes 112 to 119 and low
			// half in 120 to 127.
			this.buffer[112] = (byte)(bitCountHigh >> 56);
			this.buffer[113] = (byte)(bitCountHigh >> 48);
			this.buffer[114] = (byte)(bitCountHigh >> 40);
			this.buffer[115] = (byte)(bitCountHigh >> 32);
			this.buffer[116] = (byte)(bitCountHigh >> 24);
			this.buffer[117] = (byte)(bitCountHigh >> 16);
			this.buffer[118] = (byte)(bitCountHigh >> 8);
			this.buffer[119] = (byte)bitCountHigh;
			this.buffer[120] = (byte)(bitCountLow >> 56);
			this.buffer[121] = (byte)(bitCountLow >> 48);
			this.buffer[122] = (byte)(bitCountLow >> 40);
			this.buffer[123] = (byte)(bitCountLow >> 32);
			this.buffer[124] = (byte)(bitCountLow >> 24);
			this.buffer[125] = (byte)(bitCountLow >> 16);
			this.buffer[126] = (byte)(bitCountLow >> 8);
			this.buffer[127] = (byte)bitCountLow;
			ProcessBlock();
		}

		/// <summary>
		/// One constant per round, indexed by round number in ProcessBlock.
		/// </summary>
		public static ulong[] Sha512RoundConstants = new ulong[80]
		{
			4794697086780616226uL,
			8158064640168781261uL,
			13096744586834688815uL,
			16840607885511220156uL,
			4131703408338449720uL,
			6480981068601479193uL,
			10538285296894168987uL,
			12329834152419229976uL,
			15566598209576043074uL,
			1334009975649890238uL,
			2608012711638119052uL,
			6128411473006802146uL,
			8268148722764581231uL,
			9286055187155687089uL,
			11230858885718282805uL,
			13951009754708518548uL,
			16472876342353939154uL,
			17275323862435702243uL,
			1135362057144423861uL,
			2597628984639134821uL,
			3308224258029322869uL,
			5365058923640841347uL,
			6679025012923562964uL,
			8573033837759648693uL,
			10970295158949994411uL,
			12119686244451234320uL,
			12683024718118986047uL,
			13788192230050041572uL,
			14330467153632333762uL,
			15395433587784984357uL,
			489312712824947311uL,
			1452737877330783856uL,
			2861767655752347644uL,
			3322285676063803686uL,
			5560940570517711597uL,
			5996557281743188959uL,
			7280758554555802590uL,
			8532644243296465576uL,
			9350256976987008742uL,
			10552545826968843579uL,
			11727347734174303076uL,
			12113106623233404929uL,
			14000437183269869457uL,
			14369950271660146224uL,
			15101387698204529176uL,
			15463397548674623760uL,
			17586052441742319658uL,
			1182934255886127544uL,
			1847814050463011016uL,
			2177327727835720531uL,
			2830643537854262169uL,
			3796741975233480872uL,
			4115178125766777443uL,
			5681478168544905931uL,
			6601373596472566643uL,
			7507060721942968483uL,
			8399075790359081724uL,
			8693463985226723168uL,
			9568029438360202098uL,
			10144078919501101548uL,
			10430055236837252648uL,
			11840083180663258601uL,
			13761210420658862357uL,
			14299343276471374635uL,
			14566680578165727644uL,
			15097957966210449927uL,
			16922976911328602910uL,
			17689382322260857208uL,
			500013540394364858uL,
			748580250866718886uL,
			1242879168328830382uL,
			1977374033974150939uL,
			2944078676154940804uL,
			3659926193048069267uL,
			4368137639120453308uL,
			4836135668995329356uL,
			5532061633213252278uL,
			6448918945643986474uL,
			6902733635092675308uL,
			7801388544844847127uL
		};
	}
}
