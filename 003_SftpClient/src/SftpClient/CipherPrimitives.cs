 /*
  * Provides 64- and 128-bit block cipher algorithms, their encrypt and decrypt transforms,
  * key-derivation routines and a window-based candidate stream. Each algorithm class records its
  * legal sizes and defaults. It hands key, IV, mode, padding and feedback size to a transform
  * whose constructor builds the key schedule once, after which EncryptBlock or DecryptBlock works
  * on workBlock in place. KeyDerivation expands a secret and a seed into any number of bytes
  * through keyed or plain hashes. PrimeKeyStream keeps a window of marked offsets and rebuilds it
  * whenever NextKey walks past the window's end.
  */
 using System;
 using System.Security.Cryptography;
 
 namespace SftpClient {
 	/// <summary>
 	/// Steps through values built from current and step, skipping window offsets that MarkMultiples
 	/// hit with a stride of some table prime. The constructor fills the table and builds the first
 	/// window, so NextKey can be called at once.
 	/// </summary>
 	internal sealed class PrimeKeyStream {
 		private BigNum current;
 
 		private BigNum limit;
 
 		private BigNum step;
 
 		/// <summary>
 		/// Index of the next unexamined window entry; NextKey leaves it one past the entry it
 		/// returns.
 		/// </summary>
 		private int position;
 
 		/// <summary>
 		/// Entry 0 is 1, followed by odd values that pass trial division up to 32719; BuildSieve
 		/// walks all 3511 entries.
 		/// </summary>
 		private int[] primes;
 
 		/// <summary>
 		/// One flag per offset from current; true means that offset is skipped. Its length is at
 		/// most 32768.
 		/// </summary>
 		private bool[] sieve;
 
 		public PrimeKeyStream(BigNum start, BigNum end, BigNum increment)
 		{
 			primes = new int[3511];
 			current = start;
 			limit = end;
 			step = increment;
 			position = 0;
 			InitPrimes();
 			BuildSieve();
 		}
 
 		private void InitPrimes()
 		{
 			// Trial division only uses primes[1] through primes[divisorCount - 1], capped at 54
 			// divisors; primes[0] is 1 and is never a divisor because index starts at 1.
 			int divisorCount = 1;
 			int count = 0;
 			int index = 0;
 			primes[count++] = 1;
 			int candidate = 3;
 			while (candidate <= 32719)
 			{
 				index = 1;
 				while (index < divisorCount && candidate % primes[index] != 0)
 				{
 					index++;
 				}
 				if (index == divisorCount)
 				{
 					primes[count] = candidate;
 					// Set from count before count increments, so the newest entry becomes a
 					// divisor only after the next one is found: after 3 is stored, divisorCount is
 					// 1, so 5 passes with no division, then divisorCount becomes 2 and 7 is tested
 					// against 3.
 					divisorCount = ((54 >= count) ? count : 54);
 					count++;
 				}
 				candidate += 2;
 			}
 		}
 
 		public BigNum NextKey()
 		{
 			int index = position;
 			// Skips marked entries from the saved position; the break leaves index on the first
 			// unmarked entry, otherwise index reaches sieve.Length.
 			while (index < sieve.Length)
 			{
 				if (sieve[index])
 				{
 					index++;
 					continue;
 				}
 				position = index;
 				break;
 			}
 			position = index;
 			// When the window is used up, current moves on by step scaled by the window length.
 			// Null is returned once w reports it past limit; otherwise a fresh window is built and
 			// the search restarts at offset 0.
 			if (position == sieve.Length)
 			{
 				current = current.k(step.T(BigNum.e(sieve.Length)));
 				if (current.w(limit) > 0)
 				{
 					return null;
 				}
 				position = 0;
 				BuildSieve();
 				return NextKey();
 			}
 			// Advancing before returning makes the next call start past this entry; the returned
 			// value is built from current and step at offset position - 1.
 			position++;
 			return current.k(step.T(BigNum.e(position - 1)));
 		}
 
 		private void BuildSieve()
 		{
 			// A step equal to BigNum.afb is rejected before it is used to size or fill the window.
 			if (step.Equals(BigNum.afb))
 			{
 				throw new CryptographicException("m_Step should not be ZERO.");
 			}
 			BigNum count = limit.B(current).s(step).k(BigNum.afc);
 			// The window size comes from limit, current and step and is capped at 32768, so a wide
 			// range is covered by several successive windows.
 			int size = (count.w(BigNum.e(32768)) < 0) ? count.l() : 32768;
 			sieve = new bool[size];
 			BigNum residue = null;
 			int index = 0;
 			// Every table entry is passed in, including primes[0] = 1; MarkMultiples ignores any
 			// entry whose step residue is not positive.
 			while (index < 3511)
 			{
 				residue = step.x(BigNum.e(primes[index]));
 				MarkMultiples(sieve, primes[index], current, step, residue.l());
 				index++;
 			}
 		}
 
 		private void MarkMultiples(bool[] marks, int prime, BigNum start, BigNum increment, int stepResidue)
 		{
 			// A zero residue leaves the window untouched.
 			if (stepResidue > 0)
 			{
 				BigNum startResidue = start.L(BigNum.e(prime));
 				// First offset to mark, reduced modulo prime: for example prime 3, start residue 1
 				// and step residue 2 give (3 - 1) * 2 % 3 = 1.
 				int offset = (prime - startResidue.l()) * stepResidue % prime;
 				// When start is small by the r() measure and the value at that offset equals prime
 				// itself, marking begins one prime later so that entry stays unmarked.
 				if ((start.r() + 31) / 32 <= 1 && start.k(increment.T(BigNum.e(offset))).l() == prime)
 				{
 					offset += prime;
 				}
 				while (offset < sieve.Length)
 				{
 					marks[offset] = true;
 					offset += prime;
 				}
 			}
 		}
 	}
 	/// <summary>
 	/// Algorithm wrapper for the cipher in TeaCore2: a 128-bit key only, a 64-bit block, CBC with
 	/// no padding by default, and a round count that starts at 64 and is passed to every transform
 	/// it creates.
 	/// </summary>
 	internal class Block64CipherAlgorithm : SymmetricCipherBase {
 		private int rounds;
 
 		public Block64CipherAlgorithm()
 		{
 			LegalKeySizesValue = (KeySizes[])new KeySizes[1]
 			{
 				new KeySizes(128, 128, 0)
 			}.Clone();
 			LegalBlockSizesValue = (KeySizes[])new KeySizes[1]
 			{
 				new KeySizes(64, 64, 0)
 			}.Clone();
 			rounds = 64;
 			BlockSizeValue = 64;
 			FeedbackSizeValue = 64;
 			KeySizeValue = 128;
 			ModeValue = CipherMode.CBC;
 			PaddingValue = PaddingMode.None;
 		}
 
 		public override void GenerateKey()
 		{
 			// Requests KeySizeValue / 8 bytes, 16 here, from CryptoHelper.Q and applies them as
 			// the key.
 			ApplyKey(CryptoHelper.Q(KeySizeValue / 8));
 		}
 
 		public override void GenerateIV()
 		{
 			OA(CryptoHelper.Q(BlockSizeValue / 8));
 		}
 
 		/// <summary>
 		/// Despite its name this sets the round count, and it only affects transforms created
 		/// afterwards.
 		/// </summary>
 		public void SetBlockBits(int value)
 		{
 			rounds = value;
 		}
 
 		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
 		{
 			return new TeaDecryptor3(rgbKey, rgbIV, ModeValue, PaddingValue, rounds, FeedbackSizeValue);
 		}
 
 		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
 		{
 			return new TeaEncryptor3(rgbKey, rgbIV, ModeValue, PaddingValue, rounds, FeedbackSizeValue);
 		}
 	}
 	internal sealed class TeaEncryptor3 : EncryptTransform {
 		private uint[] keyWords;
 
 		private int rounds;
 
 		internal TeaEncryptor3(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int roundCount, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize)
 		{
 			keyWords = new uint[4];
 			// rounds is set to 32 and then replaced by roundCount, so the caller's count always
 			// wins; LoadKey reads 16 key bytes.
 			rounds = 32;
 			TeaCore2.LoadKey(key, keyWords);
 			rounds = roundCount;
 			isReusable = (isMultiBlock = true);
 		}
 
 		protected override void EncryptBlock()
 		{
 			TeaCore2.EncryptBlock(workBlock, keyWords, rounds);
 		}
 	}
 	internal sealed class TeaDecryptor3 : DecryptTransform {
 		private uint[] keyWords;
 
 		private int rounds;
 
 		internal TeaDecryptor3(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int roundCount, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize)
 		{
 			keyWords = new uint[4];
 			rounds = 32;
 			TeaCore2.LoadKey(key, keyWords);
 			rounds = roundCount;
 			isReusable = (isMultiBlock = true);
 		}
 
 		protected override void DecryptBlock()
 		{
 			// CFB and OFB decrypt by running the forward cipher to regenerate keystream, so only
 			// other modes call DecryptBlock.
 			if (cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB)
 			{
 				TeaCore2.EncryptBlock(workBlock, keyWords, rounds);
 			}
 			else
 			{
 				TeaCore2.DecryptBlock(workBlock, keyWords, rounds);
 			}
 		}
 	}
 	internal sealed class TeaCore2 : Block64CipherAlgorithm {
 		/// <summary>
 		/// Big-endian read: the byte at offset becomes the high byte.
 		/// </summary>
 		private static uint ReadUInt32(byte[] buffer, int offset)
 		{
 			return (uint)(buffer[offset] << 24 & -16777216 | buffer[offset + 1] << 16 & 16711680 | buffer[offset + 2] << 8 & 65280 | buffer[offset + 3] & 0xFF);
 		}
 
 		private static void WriteUInt32(uint value, byte[] buffer, int offset)
 		{
 			buffer[offset] = (byte)(value >> 24);
 			buffer[offset + 1] = (byte)(value >> 16);
 			buffer[offset + 2] = (byte)(value >> 8);
 			buffer[offset + 3] = (byte)value;
 		}
 
 		internal static void LoadKey(byte[] key, uint[] keyWords)
 		{
 			for (int i = 0; i < 4; i++)
 			{
 				keyWords[i] = ReadUInt32(key, i * 4);
 			}
 		}
 
 		internal static void EncryptBlock(byte[] block, uint[] keyWords, int rounds)
 		{
 			// Per-round constant added to sum before each round; sum wraps modulo 2^32.
 			uint delta = 2654435769u;
 			uint sum = 0u;
 			uint left = ReadUInt32(block, 0);
 			uint right = ReadUInt32(block, 4);
 			for (int i = 0; i < rounds; i++)
 			{
 				sum += delta;
 				// Each half is updated from the other half, sum and two key words: left uses
 				// keyWords 0 and 1, right uses keyWords 2 and 3.
 				left += ((right << 4) + keyWords[0] ^ (right + sum ^ (right >> 5) + keyWords[1]));
 				right += ((left << 4) + keyWords[2] ^ (left + sum ^ (left >> 5) + keyWords[3]));
 			}
 			WriteUInt32(left, block, 0);
 			WriteUInt32(right, block, 4);
 		}
 
 		internal static void DecryptBlock(byte[] block, uint[] keyWords, int rounds)
 		{
 			uint delta = 2654435769u;
 			// sum starts at its final encryption value, delta times rounds modulo 2^32; for 32
 			// rounds this is the precomputed 3337565984, which is 2654435769 * 32 wrapped to 32
 			// bits.
 			uint sum = ((rounds != 32) ? (delta * (uint)rounds) : 3337565984u);
 			uint left = ReadUInt32(block, 0);
 			uint right = ReadUInt32(block, 4);
 			for (int i = 0; i < rounds; i++)
 			{
 				// Undoes the encryption steps in reverse order: right first, then left, then sum
 				// steps back by delta, so both sides must use the same round count.
 				right -= ((left << 4) + keyWords[2] ^ (left + sum ^ (left >> 5) + keyWords[3]));
 				left -= ((right << 4) + keyWords[0] ^ (right + sum ^ (right >> 5) + keyWords[1]));
 				sum -= delta;
 			}
 			WriteUInt32(left, block, 0);
 			WriteUInt32(right, block, 4);
 		}
 	}
 	internal sealed class KeyDerivation {
 		public KeyDerivation()
 		{
 		}
 
 		/// <summary>
 		/// Gets a keyed hash by name from CryptoHelper.a, keys it with secret through
 		/// CryptoHelper.U, and expands seed to length bytes.
 		/// </summary>
 		public static byte[] DeriveHmacSha256(byte[] secret, byte[] seed, int length)
 		{
 			KeyedHashAlgorithm keyedHashAlgorithm = CryptoHelper.a("hmacsha256");
 			CryptoHelper.U(keyedHashAlgorithm, secret);
 			return Expand(keyedHashAlgorithm, seed, length);
 		}
 
 		public static byte[] DeriveHmacSha384(byte[] secret, byte[] seed, int length)
 		{
 			KeyedHashAlgorithm keyedHashAlgorithm = CryptoHelper.a("hmacsha384");
 			CryptoHelper.U(keyedHashAlgorithm, secret);
 			return Expand(keyedHashAlgorithm, seed, length);
 		}
 
 		public static byte[] DeriveSplitHashKey(byte[] secret, byte[] seed, int length)
 		{
 			// Refused when SessionBase.useFipsMode is set; this path uses an MD5-based HMAC.
 			if (SessionBase.useFipsMode)
 			{
 				throw new CryptographicException("Not supported in FIPS compliance mode.");
 			}
 			int secretLength = secret.Length;
 			// Each half is the rounded-up half of the secret, so odd lengths share the middle
 			// byte: a 47-byte secret gives two 24-byte halves copied from offsets 0 and 23, both
 			// holding byte 23.
 			int halfLength = (int)Math.Ceiling((double)secretLength / 2.0);
 			byte[] firstHalf = new byte[halfLength];
 			byte[] secondHalf = new byte[halfLength];
 			Array.Copy(secret, 0, firstHalf, 0, halfLength);
 			Array.Copy(secret, secretLength - halfLength, secondHalf, 0, halfLength);
 			HmacBase md5Hmac = new Md5Hmac(firstHalf);
 			HmacBase otherHmac = new HmacVariant(secondHalf);
 			byte[] first = Expand(md5Hmac, seed, length);
 			byte[] second = Expand(otherHmac, seed, length);
 			byte[] result = new byte[first.Length];
 			// Both expansions are length bytes long, so XORing them index by index gives the
 			// result.
 			for (int i = 0; i < result.Length; i++)
 			{
 				result[i] = (byte)(first[i] ^ second[i]);
 			}
 			return result;
 		}
 
 		/// <summary>
 		/// Builds length bytes in 16-byte rounds. Round n hashes n copies of a label byte (65, then
 		/// 66 and so on), the secret and the seed with SHA-1. It then hashes the secret and that
 		/// digest with MD5 and appends the MD5 digest. For example, length 40 takes three rounds,
 		/// and the last round copies 8 bytes.
 		/// </summary>
 		public static byte[] DerivePkcs12Key(byte[] secret, byte[] seed, int length)
 		{
 			HashAlgorithm md5 = CryptoHelper.f("MD5");
 			HashAlgorithm sha1 = CryptoHelper.f("SHA1");
 			byte label = 65;
 			byte[] result = new byte[length];
 			// The prefix buffer is reused each round and fits at most 100 label bytes.
 			byte[] prefix = new byte[100];
 			int prefixLength = 1;
 			int remaining = result.Length;
 			int offset = 0;
 			while (remaining > 0)
 			{
 				for (int i = 0; i < prefixLength; i++)
 				{
 					prefix[i] = label;
 				}
 				// Initialize resets each hash so one round's state does not carry into the next.
 				sha1.Initialize();
 				sha1.TransformBlock(prefix, 0, prefixLength, prefix, 0);
 				sha1.TransformBlock(secret, 0, secret.Length, secret, 0);
 				sha1.TransformFinalBlock(seed, 0, seed.Length);
 				byte[] hashValue = CryptoHelper.h(sha1);
 				md5.Initialize();
 				md5.TransformBlock(secret, 0, secret.Length, secret, 0);
 				md5.TransformFinalBlock(hashValue, 0, hashValue.Length);
 				byte[] digest = CryptoHelper.h(md5);
 				Array.Copy(digest, 0, result, offset, Math.Min(digest.Length, remaining));
 				// remaining can go negative on the last round, which ends the loop, while Math.Min
 				// above keeps the copy inside result.
 				remaining -= digest.Length;
 				offset += digest.Length;
 				prefixLength++;
 				label = (byte)(label + 1);
 			}
 			return result;
 		}
 
 		/// <summary>
 		/// value starts as the HMAC of seed, and each later value is the HMAC of the one before it.
 		/// Each output block is the HMAC of value followed by seed, and blocks are appended until
 		/// length bytes are written. With HMAC-SHA256 and length 48, two rounds copy 32 and then 16
 		/// bytes.
 		/// </summary>
 		private static byte[] Expand(KeyedHashAlgorithm hmac, byte[] seed, int length)
 		{
 			byte[] result = new byte[length];
 			byte[] previous = seed;
 			int hashLength = hmac.HashSize / 8;
 			// The first hashLength bytes hold the current chain value; seed stays after them for
 			// every round.
 			byte[] input = new byte[hashLength + seed.Length];
 			Array.Copy(seed, 0, input, hashLength, seed.Length);
 			int remaining = length;
 			int offset = 0;
 			while (remaining > 0)
 			{
 				// Clone gives value its own array, which is kept as the next chain input.
 				byte[] value = (byte[])hmac.ComputeHash(previous).Clone();
 				Array.Copy(value, 0, input, 0, value.Length);
 				byte[] output = (byte[])hmac.ComputeHash(input).Clone();
 				int count = Math.Min(output.Length, remaining);
 				Array.Copy(output, 0, result, offset, count);
 				offset += count;
 				remaining -= count;
 				previous = value;
 			}
 			return result;
 		}
 	}
 	/// <summary>
 	/// HMAC over MD5 whose inner hash instance comes from CryptoHelper.f by name.
 	/// </summary>
 	internal sealed class Md5Hmac : HmacBase {
 		public Md5Hmac(byte[] key) : base("MD5", key)
 		{
 		}
 
 		protected override HashAlgorithm CreateHashAlgorithm(string name)
 		{
 			return CryptoHelper.f(name);
 		}
 	}
 	/// <summary>
 	/// Three-key cipher with a 64-bit block accepting 16- or 24-byte keys; with 16 bytes, the
 	/// transforms reuse the first 8 bytes as the third key.
 	/// </summary>
 	internal class TripleKeyCipher : TripleKeyCipherBase {
 		public TripleKeyCipher()
 		{
 			LegalKeySizesValue = (KeySizes[])new KeySizes[1]
 			{
 				new KeySizes(128, 192, 64)
 			}.Clone();
 			KeySizeValue = 128;
 			BlockSizeValue = 64;
 			FeedbackSizeValue = 64;
 		}
 
 		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
 		{
 			return new TripleKeyDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
 		}
 
 		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
 		{
 			return new TripleKeyEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
 		}
 
 		public override void ApplyKey(byte[] key)
 		{
 			base.ApplyKey(key);
 			// Passes each 8-byte key part to a, the third part only when the key is 24 bytes.
 			a(KeyValue, 0);
 			a(KeyValue, 8);
 			if (KeyValue.Length == 24)
 			{
 				a(KeyValue, 16);
 			}
 		}
 	}
 	internal sealed class TripleKeyEncryptor : EncryptTransform {
 		private uint[] key1;
 
 		private uint[] key2;
 
 		private uint[] key3;
 
 		internal TripleKeyEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize)
 		{
 			key1 = new uint[32];
 			key2 = new uint[32];
 			key3 = new uint[32];
 			// Each 8-byte key part is scheduled into its own 32-word table by
 			// TripleKeyScheduler.a.
 			TripleKeyScheduler.a(key, 0, key1);
 			TripleKeyScheduler.a(key, 8, key2);
 			// With a 16-byte key, key3 shares key1's table, giving the order key1, key2, key1.
 			if (key.Length == 24)
 			{
 				key3 = new uint[32];
 				TripleKeyScheduler.a(key, 16, key3);
 			}
 			else
 			{
 				key3 = key1;
 			}
 			isReusable = (isMultiBlock = true);
 		}
 
 		protected override void EncryptBlock()
 		{
 			TripleKeyCore.EncryptTriple(workBlock, key1, key2, key3);
 		}
 	}
 	internal sealed class TripleKeyDecryptor : DecryptTransform {
 		private uint[] key1;
 
 		private uint[] key2;
 
 		private uint[] key3;
 
 		internal TripleKeyDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize)
 		{
 			key1 = new uint[32];
 			key2 = new uint[32];
 			key3 = new uint[32];
 			TripleKeyScheduler.a(key, 0, key1);
 			TripleKeyScheduler.a(key, 8, key2);
 			if (key.Length == 24)
 			{
 				key3 = new uint[32];
 				TripleKeyScheduler.a(key, 16, key3);
 			}
 			else
 			{
 				key3 = key1;
 			}
 			isReusable = (isMultiBlock = true);
 		}
 
 		protected override void DecryptBlock()
 		{
 			// As in the other decryptors, CFB and OFB use the forward direction.
 			if (cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB)
 			{
 				TripleKeyCore.EncryptTriple(workBlock, key1, key2, key3);
 			}
 			else
 			{
 				TripleKeyCore.DecryptTriple(workBlock, key1, key2, key3);
 			}
 		}
 	}
 	internal sealed class TripleKeyCore : TripleKeyCipher {
 		internal static void EncryptTriple(byte[] block, uint[] key1, uint[] key2, uint[] key3)
 		{
 			// Reads the 8-byte block as two little-endian words, runs h with key1, o with key2 and
 			// h with key3, then writes the words back little-endian in place.
 			uint[] words = new uint[2];
 			int i;
 			int pos;
 			for (i = (pos = 0); i < 2; i++)
 			{
 				words[i] = (uint)((block[pos++] & 0xFF) | (block[pos++] << 8 & 65280) | (block[pos++] << 16 & 16711680)) | (uint)(block[pos++] << 24 & -16777216);
 			}
 			TripleKeyScheduler.h(words, key1);
 			TripleKeyScheduler.o(words, key2);
 			TripleKeyScheduler.h(words, key3);
 			i = (pos = 0);
 			while (i < 2)
 			{
 				block[pos++] = (byte)words[i];
 				block[pos++] = (byte)(words[i] >> 8);
 				block[pos++] = (byte)(words[i] >> 16);
 				block[pos++] = (byte)(words[i] >> 24);
 				i++;
 			}
 		}
 
 		internal static void DecryptTriple(byte[] block, uint[] key1, uint[] key2, uint[] key3)
 		{
 			uint[] words = new uint[2];
 			int i;
 			int pos;
 			for (i = (pos = 0); i < 2; i++)
 			{
 				words[i] = (uint)((block[pos++] & 0xFF) | (block[pos++] << 8 & 65280) | (block[pos++] << 16 & 16711680)) | (uint)(block[pos++] << 24 & -16777216);
 			}
 			// Reverses EncryptTriple: the keys are taken in the opposite order and h and o swap
 			// places.
 			TripleKeyScheduler.o(words, key3);
 			TripleKeyScheduler.h(words, key2);
 			TripleKeyScheduler.o(words, key1);
 			i = (pos = 0);
 			while (i < 2)
 			{
 				block[pos++] = (byte)words[i];
 				block[pos++] = (byte)(words[i] >> 8);
 				block[pos++] = (byte)(words[i] >> 16);
 				block[pos++] = (byte)(words[i] >> 24);
 				i++;
 			}
 		}
 	}
 	/// <summary>
 	/// Algorithm with a 128-bit block taking keys of 16 to 32 bytes in 1-byte steps, defaulting to
 	/// 32 bytes, CBC and no padding.
 	/// </summary>
 	internal class Cipher128Algorithm : SymmetricCipherBase {
 		public Cipher128Algorithm()
 		{
 			LegalKeySizesValue = (KeySizes[])new KeySizes[1]
 			{
 				new KeySizes(128, 256, 8)
 			}.Clone();
 			LegalBlockSizesValue = (KeySizes[])new KeySizes[1]
 			{
 				new KeySizes(128, 128, 0)
 			}.Clone();
 			BlockSizeValue = 128;
 			FeedbackSizeValue = 128;
 			KeySizeValue = 256;
 			ModeValue = CipherMode.CBC;
 			PaddingValue = PaddingMode.None;
 		}
 
 		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
 		{
 			return new WideBlockDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
 		}
 
 		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
 		{
 			return new WideBlockEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
 		}
 
 		public override void GenerateKey()
 		{
 			ApplyKey(CryptoHelper.Q(KeySizeValue / 8));
 		}
 
 		public override void GenerateIV()
 		{
 			OA(CryptoHelper.Q(BlockSizeValue / 8));
 		}
 
 		/// <summary>
 		/// Only defers to the base class; no extra step happens per key here.
 		/// </summary>
 		public override void ApplyKey(byte[] key)
 		{
 			base.ApplyKey(key);
 		}
 	}
 	internal sealed class WideBlockEncryptor : EncryptTransform {
 		private uint[] subKeys;
 
 		private uint[] sBoxes;
 
 		internal WideBlockEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 16, 16, mode, padding, feedbackSize)
 		{
 			// WideBlockCore.k fills 40 subkey words and 1024 table words from the key once, and
 			// every block handled by this transform reuses them.
 			subKeys = new uint[40];
 			sBoxes = new uint[1024];
 			WideBlockCore.k(key, subKeys, sBoxes);
 			isReusable = (isMultiBlock = true);
 		}
 
 		protected override void EncryptBlock()
 		{
 			WideBlockCore.s(workBlock, subKeys, sBoxes);
 		}
 	}
 	internal sealed class WideBlockDecryptor : DecryptTransform {
 		private uint[] subKeys;
 
 		private uint[] sBoxes;
 
 		internal WideBlockDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 16, 16, mode, padding, feedbackSize)
 		{
 			subKeys = new uint[40];
 			sBoxes = new uint[1024];
 			WideBlockCore.k(key, subKeys, sBoxes);
 			isReusable = (isMultiBlock = true);
 		}
 
 		protected override void DecryptBlock()
 		{
 			// CFB and OFB again use the forward direction, u only the other modes.
 			if (cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB)
 			{
 				WideBlockCore.s(workBlock, subKeys, sBoxes);
 			}
 			else
 			{
 				WideBlockCore.u(workBlock, subKeys, sBoxes);
 			}
 		}
 	}
 }
