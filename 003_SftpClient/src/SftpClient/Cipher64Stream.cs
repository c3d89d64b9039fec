/*
 * Decrypting transform: the constructor keys a private DM from the key, IV and round settings, and
 * DecryptBlock hands the inherited awo buffer to that instance's U.
 */
using System.Security.Cryptography;

namespace SftpClient
{
	internal sealed class Cipher64Stream : DecryptTransform
	{
		private DM cipher = new DM();

		internal Cipher64Stream(byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding, ulong maxRounds, int cycleFrequency, int cycleShift)
			: base(rgbIV, 64, 64, mode, padding, 64)
		{
			cipher.e(rgbKey, rgbIV, maxRounds, cycleFrequency, cycleShift);
			aws = true;
			u = true;
			awl = true;
		}

		protected override void DecryptBlock()
		{
			cipher.U(awo);
		}
	}
}
