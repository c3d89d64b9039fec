/*
 * SHA3-224 setup of the Keccak sponge: 224-bit digest, 144-byte rate, default 0x06 padding; Clone
 * keeps this type.
 */
namespace SftpClient
{
	internal sealed class Sha3224Hash : KeccakHash
	{
		public Sha3224Hash()
		{
			base.HashSizeValue = 224;
			base.blockSize = 144;
			Initialize();
		}

		public override object Clone()
		{
			Sha3224Hash copy = new Sha3224Hash();
			CopyStateTo(copy);
			return copy;
		}
	}
}
