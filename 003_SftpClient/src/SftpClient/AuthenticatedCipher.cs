/*
 * Provides an authenticated cipher with a 256-bit key and 128-bit blocks whose encrypt and decrypt
 * transforms pass all data to their own AeadState. Both transforms turn on single-block mode, so
 * the base TransformBlock hands each whole chunk to EncryptBlock or DecryptBlock without splitting
 * it by mode, and TransformFinalBlock goes straight to the state. The counter and legacy flag live
 * on the cipher and are copied into each transform when it is created, so SetCounter and
 * SetLegacyMode affect only transforms created after the call.
 */
using System.Security.Cryptography;

namespace SftpClient
{
	internal sealed class AuthenticatedCipher : AeadCipherBase
	{
		internal sealed class AeadEncryptTransform : EncryptionTransformBase, ICryptoKeyHolder, ICryptoTransform, System.IDisposable
		{
			private AeadState state = new AeadState();

			/// <summary>
			/// The nonce becomes the base IV. The CBC mode and no-padding values given to the base
			/// are never consulted: singleBlockMode makes TransformBlock skip mode dispatch, and
			/// TransformFinalBlock is overridden below.
			/// </summary>
			internal AeadEncryptTransform(byte[] key, byte[] nonce, byte[] authData, int tagLength, long counter, bool legacyMode)
				: base(nonce, 16, 16, CipherMode.CBC, PaddingMode.None, 16)
			{
				canReuse = true;
				canTransformMultiple = true;
				singleBlockMode = true;
				state.W(key, nonce, authData, null, tagLength, counter, true);
				state.U(legacyMode);
			}

			public override void UpdateAad(byte[] data, byte[] output, int count)
			{
				state.h(data, output, null, count);
			}

			protected override void EncryptBlock()
			{
				// The returned array replaces workingBlock, and ProcessSingleBlock then copies
				// inputCount bytes out of it, so it must be at least as long as the input.
				workingBlock = state.N(workingBlock);
			}

			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				return state.P(inputBuffer, inputOffset, inputCount);
			}

			public byte[] GetKeyBytes()
			{
				return state.o();
			}

			public void SetTag(byte[] tag)
			{
				// The encryptor accepts no tag from outside, so this always throws.
				throw new SftpException("Encrypt cannot set tag.");
			}
		}

		internal sealed class AeadDecryptTransform : DecryptionTransformBase, ICryptoKeyHolder, ICryptoTransform, System.IDisposable
		{
			private AeadState state = new AeadState();

			internal AeadDecryptTransform(byte[] key, byte[] nonce, byte[] authData, byte[] tag, long counter, bool legacyMode)
				: base(nonce, 16, 16, CipherMode.CBC, PaddingMode.None, 16)
			{
				canReuse = true;
				canTransformMultiple = true;
				singleBlockMode = true;
				// Unlike the encryptor, the tag length given to the state is fixed at 16, and the
				// tag passed in is handed over at construction.
				state.W(key, nonce, authData, tag, 16, counter, false);
				state.U(legacyMode);
			}

			public override void UpdateAad(byte[] data, byte[] output, byte[] tag, int count)
			{
				state.h(data, output, tag, count);
			}

			protected override void DecryptBlock()
			{
				workingBlock = state.a(workingBlock);
			}

			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				return state.P(inputBuffer, inputOffset, inputCount);
			}

			public byte[] GetKeyBytes()
			{
				return state.o();
			}

			public void SetTag(byte[] tag)
			{
				// Passes the tag to the one-argument overload of state.h.
				state.h(tag);
			}
		}

		private long counter;

		private bool legacyMode;

		public AuthenticatedCipher()
		{
			LegalBlockSizesValue = new KeySizes[1]
			{
				new KeySizes(128, 128, 0)
			};
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(256, 256, 0)
			};
			this.j = new KeySizes[1]
			{
				new KeySizes(128, 128, 64)
			};
			KeySizeValue = 256;
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			legacyMode = false;
			L(128);
		}

		/// <summary>
		/// Accepts exactly 64 or 96 bits, so 128, for example, returns false.
		/// </summary>
		protected override bool IsValidTagLength(int bits)
		{
			if (bits != 64)
			{
				return bits == 96;
			}
			return true;
		}

		public override void GenerateKey()
		{
			Bm(CryptoFactory.b(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// The nonce is 12 bytes, taken from CryptoFactory.b.
			WriteIV(CryptoFactory.b(12));
		}

		public void SetCounter(long value)
		{
			counter = value;
		}

		public void SetLegacyMode(bool value)
		{
			legacyMode = value;
		}

		public override ICryptoKeyHolder CreateAeadEncryptor(byte[] key, byte[] nonce, byte[] authData)
		{
			// S() supplies the tag length. The counter and legacyMode values are captured now, so
			// later setter calls don't reach this transform.
			return new AeadEncryptTransform(key, nonce, authData, S(), counter, legacyMode);
		}

		public override ICryptoKeyHolder CreateAeadDecryptor(byte[] key, byte[] nonce, byte[] authData, byte[] tag)
		{
			return new AeadDecryptTransform(key, nonce, authData, tag, counter, legacyMode);
		}
	}
}
