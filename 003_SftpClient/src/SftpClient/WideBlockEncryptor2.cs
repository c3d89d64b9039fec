/*
 * Encrypts by setting up a WideBlockState from the key, IV and start counter, then handing each
 * whole chunk from TransformBlock or TransformFinalBlock to state.N.
 */
using System.Security.Cryptography;

namespace SftpClient
{
	internal sealed class WideBlockEncryptor2 : EncryptionTransformBase
	{
		private WideBlockState state = new WideBlockState();

		internal WideBlockEncryptor2(byte[] key, byte[] ivBytes, CipherMode cipherMode, PaddingMode paddingMode, long counter)
			: base(ivBytes, 64, 64, cipherMode, paddingMode, 64)
		{
			state.e(key, ivBytes, counter);
			singleBlockMode = true;
			canReuse = true;
			canTransformMultiple = true;
		}

		protected override void EncryptBlock()
		{
			// Any return value is ignored; the output is whatever workingBlock holds afterwards.
			state.N(workingBlock);
		}
	}
}
