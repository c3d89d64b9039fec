/*
 * Describes a cipher with 512-bit blocks and a 256-bit key whose transforms run in single-block
 * mode on 64-byte working blocks. The start counter set here is copied into each transform when it
 * is created, so SetStartCounter affects only later CreateEncryptor or CreateDecryptor calls.
 */
using System.Security.Cryptography;

namespace SftpClient
{
	internal sealed class WideBlockCipher : BlockCipherBase
	{
		private long startCounter;

		public WideBlockCipher()
		{
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(256, 256, 0)
			};
			LegalBlockSizesValue = new KeySizes[1]
			{
				new KeySizes(512, 512, 0)
			};
			BlockSizeValue = 512;
			FeedbackSizeValue = 512;
			KeySizeValue = 256;
			PaddingValue = PaddingMode.None;
		}

		public void SetStartCounter(long value)
		{
			startCounter = value;
		}

		public override byte[] IV
		{
			get
			{
				return ReadIV();
			}
			set
			{
				WriteIV(value);
			}
		}

		public override void WriteIV(byte[] value)
		{
			// Stored as a copy, but ReadIV returns the stored array itself.
			IVValue = (byte[])value.Clone();
		}

		public override byte[] ReadIV()
		{
			return IVValue;
		}

		public override void GenerateKey()
		{
			Bm(CryptoFactory.b(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// 64 bytes, one block.
			WriteIV(CryptoFactory.b(BlockSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			// Mode and padding are passed on, but single-block mode makes the transforms'
			// TransformBlock and TransformFinalBlock bypass both.
			return new WideBlockDecryptor2(rgbKey, rgbIV, ModeValue, PaddingValue, startCounter);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new WideBlockEncryptor2(rgbKey, rgbIV, ModeValue, PaddingValue, startCounter);
		}
	}
}
