/*
 * SHA-512/224 on the SHA-512 engine: Initialize resets through the base, then loads its own
 * starting words; HashSizeValue 224 truncates the digest to 28 bytes, ending midway through
 * state[3].
 */
namespace SftpClient
{
	internal sealed class Sha512224Hash : Sha512Hash
	{
		public Sha512224Hash()
		{
			base.HashSizeValue = 224;
			Initialize();
		}

		public override object Clone()
		{
			Sha512224Hash copy = new Sha512224Hash();
			CopyStateTo(copy);
			return copy;
		}

		public override void Initialize()
		{
			base.Initialize();
			state[0] = 10105294471447203234uL;
			state[1] = 8350123849800275158uL;
			state[2] = 2160240930085379202uL;
			state[3] = 7466358040605728719uL;
			state[4] = 1111592415079452072uL;
			state[5] = 8638871050018654530uL;
			state[6] = 4583966954114332360uL;
			state[7] = 1230299281376055969uL;
		}
	}
}
