/*
 * SHAKE256 settings: 136-byte rate, 512-bit default output, changeable through SetOutputSize.
 */
namespace SftpClient
{
	internal sealed class Shake256Hash : ShakeHash
	{
		public Shake256Hash()
		{
			base.HashSizeValue = 512;
			blockSize = 136;
			securityLevel = 256;
		}
	}
}
