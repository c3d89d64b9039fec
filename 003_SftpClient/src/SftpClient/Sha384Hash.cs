/*
 * SHA-384 on the SHA-512 engine: Initialize runs the base reset of counters and flags, then loads
 * different starting words, and HashSizeValue 384 makes HashFinal emit only the first 48 bytes.
 */
namespace SftpClient
{
	internal sealed class Sha384Hash : Sha512Hash
	{
		public Sha384Hash()
		{
			base.HashSizeValue = 384;
			Initialize();
		}

		public override object Clone()
		{
			Sha384Hash copy = new Sha384Hash();
			CopyStateTo(copy);
			return copy;
		}

		public override void Initialize()
		{
			base.Initialize();
			state[0] = 14680500436340154072uL;
			state[1] = 7105036623409894663uL;
			state[2] = 10473403895298186519uL;
			state[3] = 1526699215303891257uL;
			state[4] = 7436329637833083697uL;
			state[5] = 10282925794625328401uL;
			state[6] = 15784041429090275239uL;
			state[7] = 5167115440072839076uL;
		}
	}
}
