/*
 * SHA-224 on the SHA-256 engine: Initialize resets through the base, then loads different starting
 * words, and HashSizeValue 224 makes HashFinal output only 28 bytes.
 */
namespace SftpClient
{
	internal sealed class Sha224Hash : Sha256Hash
	{
		public Sha224Hash()
		{
			base.HashSizeValue = 224;
			Initialize();
		}

		public override object Clone()
		{
			Sha224Hash copy = new Sha224Hash();
			CopyStateTo(copy);
			return copy;
		}

		public override void Initialize()
		{
			base.Initialize();
			state[0] = 3238371032u;
			state[1] = 914150663u;
			state[2] = 812702999u;
			state[3] = 4144912697u;
			state[4] = 4290775857u;
			state[5] = 1750603025u;
			state[6] = 1694076839u;
			state[7] = 3204075428u;
		}
	}
}
