/*
 * SHA-512/256 on the SHA-512 engine: Initialize resets through the base, then loads its own
 * starting words; HashSizeValue 256 truncates the digest to 32 bytes, state[0] to state[3].
 */
namespace SftpClient
{
	internal sealed class Sha512256Hash : Sha512Hash
	{
		public Sha512256Hash()
		{
			base.HashSizeValue = 256;
			Initialize();
		}

		public override object Clone()
		{
			Sha512256Hash copy = new Sha512256Hash();
			CopyStateTo(copy);
			return copy;
		}

		public override void Initialize()
		{
			base.Initialize();
			state[0] = 2463787394917988140uL;
			state[1] = 11481187982095705282uL;
			state[2] = 2563595384472711505uL;
			state[3] = 10824532655140301501uL;
			state[4] = 10819967247969091555uL;
			state[5] = 13717434660681038226uL;
			state[6] = 3098927326965381290uL;
			state[7] = 1060366662362279074uL;
		}
	}
}
