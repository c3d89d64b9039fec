/*
 * SHA3-256 setup of the Keccak sponge: 256-bit digest, 136-byte rate, default 0x06 padding; Clone
 * keeps this type.
 */
namespace SftpClient
{
	internal sealed class Sha3256Hash : KeccakHash
	{
		public Sha3256Hash()
		{
			base.HashSizeValue = 256;
			base.blockSize = 136;
			Initialize();
		}

		public override object Clone()
		{
			Sha3256Hash copy = new Sha3256Hash();
			CopyStateTo(copy);
			return copy;
		}
	}
}
