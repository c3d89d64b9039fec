/*
 * SHAKE128 settings: 168-byte rate, 256-bit default output, changeable through SetOutputSize.
 */
namespace SftpClient
{
	internal sealed class Shake128Hash : ShakeHash
	{
		public Shake128Hash()
		{
			base.HashSizeValue = 256;
			blockSize = 168;
			securityLevel = 128;
		}
	}
}
