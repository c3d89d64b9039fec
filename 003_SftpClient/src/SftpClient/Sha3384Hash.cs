/*
 * SHA3-384 setup of the Keccak sponge: 384-bit digest, 104-byte rate, default 0x06 padding; Clone
 * keeps this type.
 */
namespace SftpClient
{
	internal sealed class Sha3384Hash : KeccakHash
	{
		public Sha3384Hash()
		{
			base.HashSizeValue = 384;
			base.blockSize = 104;
			Initialize();
		}

		public override object Clone()
		{
			Sha3384Hash copy = new Sha3384Hash();
			CopyStateTo(copy);
			return copy;
		}
	}
}
