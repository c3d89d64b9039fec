using System;
using System.Security.Cryptography;

namespace SftpClient
{
	/**
	 * This is a simple form of the sieve of Eratosthenes.
	 */
    internal sealed class PrimeSieveSearch
    {
        /// <summary>
        /// The lowest integer of the current chunk. NextCandidate moves it forward by step *
        /// sieved.Length each time a chunk is used up.
        /// </summary>
        private BigNumber2 start;

        /// <summary>
        /// The highest integer that may still be returned. A chunk is never started past it.
        /// </summary>
        private BigNumber2 limit;

        /// <summary>
        /// The distance between candidates. Entry i of sieved stands for start + step * i.
        /// </summary>
        private BigNumber2 step;

        /// <summary>
        /// The search hint into sieved. Entries before it have already been returned or flagged.
        /// </summary>
        private int nextIndex;
        /// <summary>
        /// Entry 0 holds 1 and the rest hold odd primes, so the array is 3511 entries long in all.
        /// </summary>
        private int[] smallPrimes;
        /// <summary>
        /// True means some small prime divides the entry's integer, so it is not a candidate.
        /// </summary>
        private bool[] sieved;
        
		/**
		 * Create object and initialize so that NextCandidate() can be called. 
		 * @param start_p Lowest integer to consider for being prime.
		 * @param limit_p Highest integer to consider for being prime.
		 * @param step_p If only every 4th integer needs to be consider for being prime set step_p = 4. 
		 */
        public PrimeSieveSearch(BigNumber2 start_p, BigNumber2 limit_p, BigNumber2 step_p)
        {
            // The size must match the loop bound in SieveChunk. Every slot must be filled by
            // ComputeSmallPrimes, or the sieve would use zero as a prime.
            this.smallPrimes = new int[3511];
            this.start = start_p;
            this.limit = limit_p;
            this.step = step_p;

            this.nextIndex = 0;
            // The small primes must exist before the first chunk is sieved.
            this.ComputeSmallPrimes();
            this.SieveChunk();
        }
        
        /// <summary>
        /// This fills smallPrimes with 1 followed by odd primes up to 32719, found by trial
        /// division.
        /// </summary>
        private void ComputeSmallPrimes()
        {
            // Divisors are taken from smallPrimes[1] up to smallPrimes[index - 1], so 1 is never
            // used as a divisor.
            int index = 1;  // The number of primes used for trial division.
            int counter = 0;

            // Calculate primes with trial division.
            this.smallPrimes[counter++] = 1;
            // If the inner loop runs all the way through without a break, this ends equal to
            // index, which marks the number as prime.
            int returnedInt = 0;
            // The long cast keeps the comparison free of int overflow; the bound itself fits in an
            // int.
            for (int i = 3; (long) i <= 32719; i += 2)  // Calculate odd primes from 3 to 32719.
            {
                // Try dividing i by the primes found so far.
                returnedInt = 1;
                
                for (; returnedInt < index; returnedInt++)
                {
                    if (i % this.smallPrimes[returnedInt] == 0)
                    {
                        // Factor found. i is not prime!
                        break;  // Failed to prove that i is prime.  Try another i.
                    }
                }
                // Finishing the inner loop without a break means none of the tried divisors divide
                // i.
                if (returnedInt == index)
                {
                    // No factor found for "candidate" i.  Prime found.
                    this.smallPrimes[counter] = i;

                    // Trial division uses at most the first 54 entries. Their squares exceed
                    // 32719, so more divisors would not change which numbers are prime.
                    index = (54 < counter) ? 54 : counter;
                    
                    counter++;  // counter == The new number of primes found.
                }
            }
        }
        
		/**
		 * Get the next prime candidate.
		 */
        public BigNumber2 NextCandidate()
        {
            // Try to find a number that cannot be factored by any of the small primes.
            int hint = nextIndex;
            nextIndex = sieved.Length;  // Stays at the end unless a free entry is found.
            for (int i = hint /* Give hint where to start looking for a free entry */; i < sieved.Length; i++)
            {
                if (!sieved[i])
                {
                    nextIndex = i;  // Set start hint.
                    break;
                }
            }
            
            // When every remaining entry is flagged, the loop leaves nextIndex at the end of the
            // array, so this check catches it.
            if (nextIndex == sieved.Length)
            {
                // Did not find any free slot. So we are done with this bit of
                // memory.  Move on to the next chunk of integers.
                start = start.Add(step.Multiply(BigNumber2.FromInt64(sieved.Length)));
                // Null tells the caller that the range is exhausted. It is returned once start has
                // passed limit.
                if (start.CompareTo(limit) > 0)
                {
                    // We are past limit.  Don't do anymore calculations.
                    return null;
                }
                
                nextIndex = 0;  // To enable the FOR loop above to find a free
                                 // slot, reset the start hint.
                
                SieveChunk();  // Flag certain entries in the bool array.
                // This recurses once per fully flagged chunk until a free entry is found or the
                // limit is passed.
                return NextCandidate();  // Try again.
            }
            else
            {
                // The hint moves past the returned entry so the same integer is not returned
                // twice.
                nextIndex = nextIndex + 1;
                // The result is start + step * i, where i is the free entry that was just found.
                return start.Add(step.Multiply(BigNumber2.FromInt64(nextIndex - 1)));
            }
        }
		
		/**
		 * Set up the array of sieved entries for the current chunk.  Entries that can be
		 * factored by one of the small primes are flagged.
		 */		
        private void SieveChunk()
        {   
            // A step of zero would divide by zero when the chunk size is computed below.
            if (step.Equals(BigNumber2.Zero))
            {
                throw new System.Security.Cryptography.CryptographicException("m_Step should not be ZERO.");
            }
            
            // Calculate array size
            BigNumber2 count = limit.Subtract(start).Divide(step).Add(BigNumber2.One);
            // A chunk holds at most 32768 integers. For example, start 1, limit 100001 and step 2
            // give 50001, which is capped to 32768.
            int Length = (count.CompareTo(BigNumber2.FromInt64(32768)) < 0 /* Limit the chunk size. */) ? count.ToInt32() : 32768;
          
            sieved = new bool[Length];
            
            // Flag unwanted entries in the sieved array.
            BigNumber2 stepMultiplierForTestPrime;
            int i = 0;
            
            // The bound must equal the length of smallPrimes.
            for (; i < 3511; i++)
            {
                // This computes the inverse of step modulo the prime. CrossOffMultiples uses it to
                // find the first index whose integer the prime divides.
                stepMultiplierForTestPrime = step.ModInverse(BigNumber2.FromInt64(this.smallPrimes[i]));
                
                // Flag entries in grained array for which this prime is a factor.
                CrossOffMultiples(sieved, this.smallPrimes[i], start, step, stepMultiplierForTestPrime.ToInt32());
            }
        }
        
		/**
		 * Flag unwanted entries in the provided array (alreadySievedArray).
		 * @param alreadySievedArray Array with integers to sieve out.  On return entries that can
		 *         be factored by primeTestFactorInt are set to TRUE.
		 * @param primeTestFactorInt "Small" prime to use to flag entries.  
		 * @param beginOfChunkLongInteger
		 * @param stepSize
		 * @param sieveStepInternal
		 */		
        private void CrossOffMultiples(bool[] alreadySievedArray, int primeTestFactorInt, BigNumber2 beginOfChunkLongInteger, 
            BigNumber2 stepSize, int sieveStepInternal)
        {
            // A non-positive inverse skips this prime, and no entries are flagged for it.
            if (sieveStepInternal > 0) 
            {
                // Calculate the offset to the begin of the Range being sieved
                BigNumber2 beginOfChunkWrtCurrentPrimeFactorLongInt = beginOfChunkLongInteger.Mod(BigNumber2.FromInt64(primeTestFactorInt));
                
                // Calculate the distance from the beginning of the sieve Range that is the first multiple of "primeTestFactorInt"
                int firstIndexInt = (primeTestFactorInt - beginOfChunkWrtCurrentPrimeFactorLongInt.ToInt32()) * sieveStepInternal % primeTestFactorInt;
                
                // If start fits in 32 bits and the first hit is the prime itself, skip ahead by
                // one period so the small prime stays a candidate.
                if ((beginOfChunkLongInteger.BitCount() + 31) / 32 <= 1 && (beginOfChunkLongInteger.Add(stepSize.Multiply(BigNumber2.FromInt64(firstIndexInt)))).ToInt32() == primeTestFactorInt)
                {
                    firstIndexInt += primeTestFactorInt;
                }
                
                // Crossing off multiples of "primeTestFactorInt" to be not prime...
                for (; firstIndexInt < this.sieved.Length; firstIndexInt += primeTestFactorInt)
                {
                    // Indices advance by the prime because step * p is a multiple of p. For
                    // example, start 10, step 2 and p 3 give first index 1 (the integer 12), then
                    // 4 (the integer 18).
                    alreadySievedArray[firstIndexInt] = true;  // This one has been sieved!
                }
            }
        }
    }
    
	/**
	 * XTEA implemented in C#.
	 */
    internal class XteaManaged : BlockCipherBase
    {
        /// <summary>
        /// This is passed to every transform this instance creates, so SetRounds affects only
        /// transforms created afterwards.
        /// </summary>
        private int rounds = 0;
        public XteaManaged()
        {
            this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1] 
            {
                new System.Security.Cryptography.KeySizes(128, 128, 0)
            };

            this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[1]
            {
                new System.Security.Cryptography.KeySizes(64, 64, 0)
            };

            // The default of 64 differs from the 32 that the transforms start with.
            // XteaCore.DecryptBlock has a fixed shortcut only for 32.
            this.rounds = 64;
            this.BlockSizeValue = 64;
            this.FeedbackSizeValue = 64;
            this.KeySizeValue = 128;
            
            this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
            // No padding is added, so callers must supply whole 8-byte blocks.
            this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }

        public override void GenerateKey()
        {
            this.SetKey(CryptoFactory.RandomBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            this.SetIV(CryptoFactory.RandomBytes(BlockSizeValue / 8));
        }


		/**
		 * Set the number of rounds. Default is 64.
		 * @param r New number of rounds.
		 */
        public void SetRounds(int r)
        {
            // No range check is made. The same value must be used for encryption and decryption.
            rounds = r;
        }
		
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new XteaDecryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, rounds, this.FeedbackSizeValue);
        }

        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new XteaEncryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, rounds, this.FeedbackSizeValue);
        }
    }

	/**
	 * XTEA encryption class.
	 */
    internal sealed class XteaEncryptor: EncryptionTransformBase
    {
        private uint[] keyState = new uint[4];
        private int rounds = 32;
        internal XteaEncryptor(
            byte[] rgbKey, byte[] rgbIV,
            System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int rounds,
            int feedbackInBits):
                base(rgbIV, 8, 8, mode, padding, feedbackInBits)
        {
            XteaCore.LoadKey(rgbKey, keyState);
            this.rounds = rounds;
            // In CFB and OFB, XteaDecryptor runs the forward cipher, so both directions share one
            // key schedule.
            this.NeedToInvertChange = true;
            this.UseCFB8 = true;
        }

        protected override void EncryptBlock()
        {
            XteaCore.EncryptBlock(this.BufferAsBytes, this.keyState, this.rounds);
        }
    }

	/**
	 * XTEA decryption class.
	 */
    internal sealed class XteaDecryptor : DecryptionTransformBase
    {
        private uint[] keyState = new uint[4];
        private int rounds = 32;
        internal XteaDecryptor(
        byte[] rgbKey, byte[] rgbIV,
        System.Security.Cryptography.CipherMode inMode, System.Security.Cryptography.PaddingMode padding, int rounds,
        int feedbackInBits):
            base(rgbIV, 8, 8, inMode, padding, feedbackInBits)
        {
            XteaCore.LoadKey(rgbKey, keyState);
            this.rounds = rounds;
            this.NeedToInvertChange = true;
            this.UseCFB8 = true;
        }
        
        protected override void DecryptBlock()
        {
            if (this.ActualMode == System.Security.Cryptography.CipherMode.CFB || this.ActualMode == System.Security.Cryptography.CipherMode.OFB)
            {
                    // CFB and OFB decrypt by encrypting the feedback register, so the forward
                    // cipher is correct here.
                    XteaCore.EncryptBlock(this.BufferAsBytes, keyState, this.rounds);
            } else {
                    XteaCore.DecryptBlock(this.BufferAsBytes, keyState, this.rounds);
            }
        }
    }
    

    /**
     * Class that does the XTEA block operations.
     */
    internal sealed class XteaCore: XteaManaged
    {
        // Conversion of part of the key or block to an int (big endian).
        // Used for both encryption and decryption.
        private static uint ReadUInt32(byte[] data, int start)
        {
            // Bytes are read in big-endian order: data[start] becomes the high byte.
            return ((uint)data[start] << 24 & 0xff000000)
                  + ((uint)data[start + 1] << 16 & 0xff0000)
                  + ((uint)data[start + 2] << 8 & 0xff00)
                  + ((uint)data[start + 3] & 0xff);
        }

        // Convert int to part of block.  Used for both encryption and decryption.
        private static void WriteUInt32(uint value, byte[] data, int start)
        {
            data[start] = (byte)(value >> 24);
            data[start + 1] = (byte)(value >> 16);
            data[start + 2] = (byte)(value >> 8);
            data[start + 3] = (byte)value;
        }

        //
        // Conversion of key into state information.
        // Used for both encryption and decryption.
        //
        internal static void LoadKey(byte[] rgbKey, uint[] state)
        {
            // The key must be at least 16 bytes. Only the first 16 are read, as four big-endian
            // words.
            for (int k = 0; k < 4; k++)
            {
                state[k] = ReadUInt32(rgbKey, k * 4);
            }
        }

        //
        // Perform encryption.
        //
        internal static void EncryptBlock(byte[] block, uint[] state, int rounds)
        {
            // All arithmetic wraps modulo 2^32, which the C# default unchecked context relies on.
            uint deltaIncrement = 0x9e3779b9;
            uint delta = 0;
            uint y = ReadUInt32(block, 0);
            uint z = ReadUInt32(block,4);
            
            // do rounds
            for(int k = 0; k < rounds; k++)
            {
                // Delta = i * 0x9e3779b9
                delta = delta + deltaIncrement;

                // y and z are updated in order, so each half-round uses the other half's newest
                // value.
                y += ((z << 4) + state[0]) ^ (z + delta) ^ ((z >> 5) + state[1]);
                z += ((y << 4) + state[2]) ^ (y + delta) ^ ((y >> 5) + state[3]);
            }
            WriteUInt32(y, block, 0);
            WriteUInt32(z, block, 4);
        }

        //
        // Perform decryption.
        //
        internal static void DecryptBlock(byte[] block, uint[] state, int rounds)
        {
            uint deltaIncrement = 0x9e3779b9;
            // Decryption starts from delta * rounds, wrapped modulo 2^32. For 32 rounds, this
            // gives 0x9e3779b9 * 32 = 0xc6ef3720.
            uint delta = (uint)(rounds == 32 ? 0xc6ef3720 : (uint)deltaIncrement * rounds);
            uint y = ReadUInt32(block, 0);
            uint z = ReadUInt32(block, 4);

            // do rounds
            for(int k = 0; k < rounds; k++)
            {
                // This undoes the encryption steps in reverse: z before y, with delta lowered only
                // after each round.
                z = z - (((y << 4) + state[2]) ^ (y + delta) ^ ((y >> 5) + state[3]));
                y = y - (((z << 4) + state[0]) ^ (z + delta) ^ ((z >> 5) + state[1]));
                delta = delta - deltaIncrement;
            }
            WriteUInt32(y, block, 0);
            WriteUInt32(z, block, 4);
        }
    }

	/**
	 * Class that derives key material with HMAC SHA-256, HMAC SHA-384 and MD5/SHA-1 based functions.
	 */
    internal sealed class KeyDerivation2
    {
		/**
		 * Calculate HMAC hash of the secret and the seed.
		 * @param secret Secret parameter to Hash function.
		 * @param seed Seed parameter to Hash function.
		 * @param length Desired length of the generated bytes.
		 * @return The generated byte array.
		 */
        public static byte[] DeriveKeySha256(byte[] secret, byte[] seed, int length)
        {
            System.Security.Cryptography.KeyedHashAlgorithm hmacSha256Hash = CryptoFactory.CreateKeyedHash("hmacsha256");
            CryptoFactory.SetHmacKey(hmacSha256Hash, secret);
            return ExpandHash(hmacSha256Hash, seed, length); 
        }

        /**
         * Calculate HMAC hash of the secret and the seed.
         * @param secret Secret parameter to Hash function.
         * @param seed Seed parameter to Hash function.
         * @param length Desired length of the generated bytes.
         * @return The generated byte array.
         */
        public static byte[] DeriveKeySha384(byte[] secret, byte[] seed, int length)
        {
            System.Security.Cryptography.KeyedHashAlgorithm hmacSha384Hash = CryptoFactory.CreateKeyedHash("hmacsha384");
            CryptoFactory.SetHmacKey(hmacSha384Hash, secret);
            return ExpandHash(hmacSha384Hash, seed, length);
        }

        /**
         * HMACSHA1 and HMACMD5 XOR combined function.
         * 
         * When FIPS 140 compliance mode is enforced MD5 is not available. This method will fail in this case.
         *
         * @param secret Secret parameter to Hash function.
         * @param seed Seed parameter to Hash function.
         * @param length Desired length of the generated bytes.
         * @return The generated byte array.
         */
        public static byte[] DeriveKeyTls(byte[] secret, byte[] seed, int length)
        {
            if (ByteConstants.FipsModeEnabled) throw new System.Security.Cryptography.CryptographicException("Not supported in FIPS compliance mode.");
            int secretLength = secret.Length;
            // For an odd length the halves overlap by one byte. A 5-byte secret gives bytes 0–2
            // and bytes 2–4.
            int halfSecretLength = (int)System.Math.Ceiling((double)secretLength / (double)2);
            byte[] secretFirstHalf = new byte[halfSecretLength];
            byte[] secretSecondHalf = new byte[halfSecretLength];
            System.Array.Copy(secret, 0, secretFirstHalf, 0, halfSecretLength);
            System.Array.Copy(secret, secretLength - halfSecretLength, secretSecondHalf, 0, halfSecretLength);

            HmacBase md5hmac = new HmacMd5Hash(secretFirstHalf);
            HmacBase sha1hmac = new HmacSha1Hash(secretSecondHalf);

            byte[] hashMD5 = ExpandHash(md5hmac, seed, length);
            byte[] hashSHA1 = ExpandHash(sha1hmac, seed, length);

            // XOR
            byte[] hashBlock = new byte[hashMD5.Length];
            for (int i = 0; i < hashBlock.Length; i++)
            {
                // Both expansions have the requested length, so the XOR covers every byte.
                hashBlock[i] = (byte)(hashMD5[i] ^ hashSHA1[i]);
            }
            return hashBlock;
        }

        //
        // MD5 and SHA1 combined key derivation.
        //
        public static byte[] DeriveKeyPkcs12(byte[] secret, byte[] seed, int length)
        {
            System.Security.Cryptography.HashAlgorithm md5hash = CryptoFactory.CreateHash("MD5");
            System.Security.Cryptography.HashAlgorithm sha1Hash = CryptoFactory.CreateHash("SHA1");
            // Round n hashes n copies of one letter: "A", then "BB", then "CCC", and so on.
            byte letter = 0x41;
            byte[] returnValue = new byte[length];
            // The letter prefix must fit in these 100 bytes. With 16-byte MD5 blocks, that allows
            // at most 1600 output bytes.
            byte[] sha1in = new byte[100];
            int numberOfCharacters = 1;
            int numberOfBytesToReturn = returnValue.Length;
            int firstByteToReturn = 0;

            while (numberOfBytesToReturn > 0)
            {
                for (int i = 0; i < numberOfCharacters; i++)
                    sha1in[i] = letter;

                sha1Hash.Initialize();
                sha1Hash.TransformBlock(sha1in, 0, numberOfCharacters, sha1in, 0);
                // SHA-1 input is the letter prefix, then the secret, then the seed.
                sha1Hash.TransformBlock(secret, 0, secret.Length, secret, 0);
                sha1Hash.TransformFinalBlock(seed, 0, seed.Length);
                byte[] hashKey = CryptoFactory.GetHashValue(sha1Hash);

                md5hash.Initialize();
                md5hash.TransformBlock(secret, 0, secret.Length, secret, 0);
                // MD5 input is the secret followed by the SHA-1 digest of this round.
                md5hash.TransformFinalBlock(hashKey, 0, hashKey.Length);
                byte[] hash = CryptoFactory.GetHashValue(md5hash);
                // The last round copies only the bytes still needed. A length of 0 returns an
                // empty array.
                int hashBytesToCopy = System.Math.Min(hash.Length, numberOfBytesToReturn);
                System.Array.Copy(hash, 0, returnValue, firstByteToReturn, hashBytesToCopy);
                numberOfBytesToReturn -= hashBytesToCopy;
                firstByteToReturn += hashBytesToCopy;

                numberOfCharacters++;
                letter++;
            }
            return returnValue;
        }
        
        //
        // Code for HMACSHAyyy.
        //
        private static byte[] ExpandHash(System.Security.Cryptography.KeyedHashAlgorithm keyedHash, byte[] seed, int length)
        {
            byte[] returnValue = new byte[length];
            // This is A(0), the seed. Each round replaces it with A(i) = HMAC(A(i-1)).
            byte[] sha384in = seed;

            // Initialize input for first hash
            int hashBlockLength = keyedHash.HashSize / 8;
            // The layout is A(i) followed by the seed. The seed is written once, and only the
            // front is overwritten each round.
            byte[] hashBlockIn = new byte[hashBlockLength + seed.Length];
            System.Array.Copy(seed, 0, hashBlockIn, hashBlockLength, seed.Length);

            int numberOfBytesToReturn = length;
            int firstByteToReturn = 0;

            while (numberOfBytesToReturn > 0)
            {
                // The digest is cloned so that chainHash holds its own copy for the next round.
                byte[] chainHash = (byte[])keyedHash.ComputeHash(sha384in).Clone();
                System.Array.Copy(chainHash, 0, hashBlockIn, 0, chainHash.Length);
                // Each output block is HMAC(A(i) || seed).
                byte[] hash = (byte[])keyedHash.ComputeHash(hashBlockIn).Clone();

                // Calculate how many bytes of hash are to be copies to returnValue
                int hashBytesToCopy = System.Math.Min(hash.Length, numberOfBytesToReturn);

                System.Array.Copy(hash, 0, returnValue, firstByteToReturn, hashBytesToCopy);
                firstByteToReturn += hashBytesToCopy;
                numberOfBytesToReturn -= hashBytesToCopy;
                sha384in = chainHash;
            }
            return returnValue;
        }
    }

	/**
	 * MD5 HMAC calculation class.
	 */
    internal sealed class HmacMd5Hash : HmacBase
    {
        public HmacMd5Hash(byte[] key):base("MD5", key) {}
        protected override System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(string t)
        {
            return CryptoFactory.CreateHash(t);
        }
    }
    
	/**
	 * 3DES encryption and decryption class.
	 */
    internal class TripleDesManaged: DesAlgorithmBase
    {
        public TripleDesManaged()
        {
            this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1]
            {
                new System.Security.Cryptography.KeySizes(128, 192, 64)
            };

            // A 128-bit key is two-key 3DES, where the third key reuses the first. A 192-bit key
            // uses three independent keys.
            this.KeySizeValue = 128;
            this.BlockSizeValue = 64;
            this.FeedbackSizeValue = 64;
        }

        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
	        return new TripleDesDecryptor(key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);	
        }

        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
	        return new TripleDesEncryptor(key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);	
        }

        public override void SetKey(byte[] rgbKey)
        {
	        base.SetKey(rgbKey);
            // The parity bit of each 8-byte DES key is adjusted. The third key is adjusted only
            // when 24 bytes are present.
            DesAlgorithmBase.FixParity(KeyValue, 0);
            DesAlgorithmBase.FixParity(KeyValue, 8);
            if (KeyValue.Length == 24)
            {
                DesAlgorithmBase.FixParity(KeyValue, 16);
            }
        }
    }

	/**
	 * 3DES encryption class. Uses two or three 64 bit DES keys.
	 */
	internal sealed class TripleDesEncryptor: EncryptionTransformBase
	{
	    private uint[] key1State = new uint[32];
	    private uint[] key2State = new uint[32];
	    private uint[] key3State = new uint[32];

	    internal TripleDesEncryptor(byte[] rgbKey, byte[] rgbIV,
		    System.Security.Cryptography.CipherMode mode,System.Security.Cryptography.PaddingMode padding,
		    int feedbackInBits):
	    	    base(rgbIV, 8, 8, mode, padding, feedbackInBits)
	    {
		    DesCore.ExpandKey(rgbKey, 0, this.key1State); 
		    DesCore.ExpandKey(rgbKey, 8, this.key2State);
		    if (rgbKey.Length == 24)
		    {
			    this.key3State = new uint[32];
			    DesCore.ExpandKey(rgbKey, 16, this.key3State);
		    }
		    else
		    {
		        // With a 16-byte key, the first schedule is shared as the third, which gives
		        // K1-K2-K1.
		        this.key3State = this.key1State;
		    }
		    this.NeedToInvertChange = true;
		    this.UseCFB8 = true;
	    }

	    protected override void EncryptBlock()
	    {
	        TripleDesCore.EncryptTriple(this.BufferAsBytes, this.key1State, this.key2State, this.key3State);
	    }
    }

	/**
	 * 3DES decryption class. Uses two or three 64 bit DES keys.
	 */
	internal sealed class TripleDesDecryptor: DecryptionTransformBase
	{
	    private uint[] key1State = new uint[32];
	    private uint[] key2State = new uint[32];
	    private uint[] key3State = new uint[32];

	    internal TripleDesDecryptor(byte[] rgbKey, byte[] rgbIV,
		    System.Security.Cryptography.CipherMode inMode, System.Security.Cryptography.PaddingMode padding,
		    int feedbackInBits):
		        base(rgbIV, 8, 8, inMode, padding, feedbackInBits)
	    {
            DesCore.ExpandKey(rgbKey, 0, this.key1State); 
            DesCore.ExpandKey(rgbKey, 8, this.key2State);
		    if (rgbKey.Length == 24) 
		    {
			    this.key3State = new uint[32];
			    DesCore.ExpandKey(rgbKey, 16, this.key3State);
		    }
		    else
		    {
                // This must match the encryptor's choice, or two-key decryption would fail.
                this.key3State = this.key1State;
		    }
            this.NeedToInvertChange = true;
            this.UseCFB8 = true;
	    }

	    protected override void DecryptBlock()
	    {
		    if (this.ActualMode == System.Security.Cryptography.CipherMode.CFB || this.ActualMode == System.Security.Cryptography.CipherMode.OFB)
		    {
	            // CFB and OFB use the forward EDE operation for decryption as well.
	            TripleDesCore.EncryptTriple(this.BufferAsBytes, this.key1State, this.key2State, this.key3State);
        	} else {
				TripleDesCore.DecryptTriple(this.BufferAsBytes, this.key1State, this.key2State, this.key3State);
		    }
	    }
    }

	/**
	 *  Class that does the 3DES block operations.
	 */
    internal sealed class TripleDesCore: TripleDesManaged
    {
        internal static void EncryptTriple(byte[] block, 
            uint[] state0, uint[] state1, uint[] state2
            )
        {
            uint[] work = new uint[2];

            // Read block as 2 x UInt32 Little Endian
            int i, w;
            i = w = 0;
            for (; i < 2; i++)
            {
                // Unlike XTEA, words are read little-endian here.
                work[i] = ((uint)(block[w++] & 0xff)
                        | (uint)((block[w++] << 8) & 0xff00)
                        | (uint)((block[w++] << 16) & 0xff0000)
                        | (((uint)block[w++] << 24) & 0xff000000));
            }

            // Encrypt block using 3DES: First, Second, First again
            DesCore.Encrypt(work, state0);
            // The middle step decrypts, giving the EDE order. Equal keys would collapse this to
            // single DES.
            DesCore.Decrypt(work, state1);
            DesCore.Encrypt(work, state2);

            // Write block back 2 x UInt32 Little Endian
            i = w = 0;
            for (; i < 2; i++)
            {
                block[w++] = (byte)work[i];
                block[w++] = (byte)(work[i] >> 8);
                block[w++] = (byte)(work[i] >> 16);
                block[w++] = (byte)(work[i] >> 24);
            }
        }

        internal static void DecryptTriple(byte[] block,
            uint[] state0, uint[] state1, uint[] state2)
        {
            uint[] work = new uint[2];

            // Read block as 2 x UInt32 Little Endian
            int i, w;
            i = w = 0;
            for (; i < 2; i++)
            {
                work[i] = ((uint)(block[w++] & 0xff)
                    | (uint)((block[w++] << 8) & 0xff00)
                    | (uint)((block[w++] << 16) & 0xff0000)
                    | (((uint)block[w++] << 24) & 0xff000000));
            }

            // Decrypt block using 3DES: Third, Second, First
            DesCore.Decrypt(work, state2);
            DesCore.Encrypt(work, state1);
            DesCore.Decrypt(work, state0);

            // Write block back 2 x UInt32 Little Endian
            i = w = 0;
            for (; i < 2; i++)
            {
                block[w++] = (byte)work[i];
                block[w++] = (byte)(work[i] >> 8);
                block[w++] = (byte)(work[i] >> 16);
                block[w++] = (byte)(work[i] >> 24);
            }
        }
    }

	/**
	 * Twofish encryption and decryption class.
	 */
	internal class TwofishManaged: BlockCipherBase
	{
	    public TwofishManaged()
	    {
		    this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1] 
		    {
			    new System.Security.Cryptography.KeySizes(128, 256, 8)
        	};

		    this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[1] 
		    {
			    new System.Security.Cryptography.KeySizes(128, 128, 0)
		    };
		
		    this.BlockSizeValue = 128;
		    this.FeedbackSizeValue = 128;
		    this.KeySizeValue = 256;
		
		    this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
		    // No padding is added, so input must be whole 16-byte blocks.
		    this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
	    }

        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
	        return new TwofishDecryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);	
        }

        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
	        return new TwofishEncryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);	
        }

        public override void GenerateKey()
        {
	        this.SetKey(CryptoFactory.RandomBytes(this.KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
		    this.SetIV(CryptoFactory.RandomBytes(this.BlockSizeValue / 8));
	    }

        public override void SetKey(byte[] rgbKey)
        {
	        base.SetKey(rgbKey);
        }
    }

	/**
	 * Twofish encryption class.
	 */
    internal sealed class TwofishEncryptor : EncryptionTransformBase
    {
        /// <summary>
        /// Forty round subkeys: whitening keys plus two per round for 16 rounds.
        /// </summary>
        private uint[] subKeys = new uint[40];
        /// <summary>
        /// Four key-dependent S-boxes of 256 words each.
        /// </summary>
        private uint[] sBoxes = new uint[1024];

        internal TwofishEncryptor(
        byte[] rgbKey, byte[] rgbIV,
        System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding,
        int feedbackInBits):
            base(rgbIV, 16, 16, mode, padding, feedbackInBits)
        {
            TwofishCore.ExpandKey(rgbKey, this.subKeys, this.sBoxes);
            this.NeedToInvertChange = true;
            this.UseCFB8 = true;
        }

        protected override void EncryptBlock()
        {
            TwofishCore.Encrypt(this.BufferAsBytes, this.subKeys, this.sBoxes);
        }
    }

	/**
	 * Twofish decryption class.
	 */
    internal sealed class TwofishDecryptor : DecryptionTransformBase
    {
        private uint[] subKeys = new uint[40];
        private uint[] sBoxes = new uint[1024];

        internal TwofishDecryptor(
        byte[] rgbKey, byte[] rgbIV,
        System.Security.Cryptography.CipherMode inMode, System.Security.Cryptography.PaddingMode padding,
        int feedbackInBits) :
                    base(rgbIV, 16, 16, inMode, padding, feedbackInBits)
        {
            TwofishCore.ExpandKey(rgbKey, subKeys, sBoxes);
            this.NeedToInvertChange = true;
            this.UseCFB8 = true;
        }

        protected override void DecryptBlock()
        {
                if (this.ActualMode == System.Security.Cryptography.CipherMode.CFB || this.ActualMode == System.Security.Cryptography.CipherMode.OFB)
                {
                        // CFB and OFB decrypt with the forward cipher.
                        TwofishCore.Encrypt(this.BufferAsBytes, subKeys, sBoxes);
                } else {
                        TwofishCore.Decrypt(this.BufferAsBytes, subKeys, sBoxes);
                }
        }
    }
}
