  /*
   * Computes UMAC-style message tags of 4, 8, 12 or 16 bytes, and provides a TEA-family 64-bit
   * block cipher for the symmetric-algorithm framework. Word64 carries the 64-bit arithmetic.
   * Initialize derives every subkey by block-encrypting counter blocks under the first 16 key
   * bytes. Message bytes then pass through an NH stage over 1024-byte blocks, staged 64 bytes at a
   * time in NhState. For messages longer than 1024 bytes, a polynomial hash modulo 2^64 − 59 also
   * runs over each block's NH output. SetNonce closes the message with an inner-product hash
   * modulo 2^36 − 5, XORs in key and nonce pads and resets the state, so calls go Initialize,
   * Update any number of times, SetNonce, then GetTag.
   */
  using System;
  using SftpClient;
  using System.Security.Cryptography;

  namespace SftpClient {
  /// <summary>
  /// Holds one ulong for the hash arithmetic. Each arithmetic method returns a new instance and
  /// lets the value wrap modulo 2^64; PolyStep depends on that wrap to detect carries. Only Load
  /// and Reset change an instance in place.
  /// </summary>
  internal sealed class Word64
  {
      private ulong value;
      public Word64()
      {
          value = 0;
      }
      public Word64(ulong n)
      {
          this.value = n;
      }
      public Word64(byte[] input, int offset) : this(input, offset, 8)
      {
      }
      public Word64(byte[] input, int offset, int length)
      {
          // The length argument allows 2- and 4-byte slices, which IpHash and the pad-key XOR use.
          value = (ulong)StringUtil.RS(input, offset, length);
      }
      public void Load(byte[] input, int offset)
      {
          Load(input, offset, 8);
      }
      public void Load(byte[] input, int offset, int length)
      {
          value = (ulong)StringUtil.RS(input, offset, length);
      }
      public byte[] ToBytes()
      {
          // Writes the value big-endian: bytes[0] gets the top 8 bits and bytes[7] the lowest, so
          // the last 4 bytes are always the low 32 bits, which the finalize methods copy into the
          // tag.
          byte[] bytes = new byte[8];

          bytes[7] = (byte)((value & 0x00000000000000ff));
          bytes[6] = (byte)((value & 0x000000000000ff00) >> 8);
          bytes[5] = (byte)((value & 0x0000000000ff0000) >> 16);
          bytes[4] = (byte)((value & 0x00000000ff000000) >> 24);
          bytes[3] = (byte)((value & 0x000000ff00000000) >> 32);
          bytes[2] = (byte)((value & 0x0000ff0000000000) >> 40);
          bytes[1] = (byte)((value & 0x00ff000000000000) >> 48);
          bytes[0] = (byte)((value & 0xff00000000000000) >> 56);

          return bytes;
      }
      public ulong GetValue()
      {
          return value;
      }
      public void Reset()
      {
          value = 0;
      }
      public Word64 Add(Word64 a)
      {
          Word64 result = new Word64();
          result.value = this.value + a.value;
          return result;
      }
      public Word64 Add(uint a)
      {
          Word64 result = new Word64();
          result.value = this.value + a;
          return result;
      }
      public Word64 Subtract(Word64 a)
      {
          Word64 result = new Word64();
          result.value = this.value - a.value;
          return result;
      }
      public Word64 Subtract(int a)
      {
          Word64 result = new Word64();
          // A negative argument is cast to ulong first, so it becomes a very large value and the
          // subtraction wraps; Multiply(int) casts the same way.
          result.value = this.value - (ulong)a;
          return result;
      }
      public Word64 Multiply(Word64 a)
      {
          Word64 result = new Word64();
          result.value = this.value * a.value;
          return result;
      }
      public Word64 Multiply(int a)
      {
          Word64 result = new Word64();
          result.value = this.value * (ulong)a;
          return result;
      }
      /// <summary>
      /// Both operands are widened before multiplying, so nothing is lost: 0xFFFFFFFF × 0xFFFFFFFF
      /// gives 0xFFFFFFFE00000001 exactly.
      /// </summary>
      public static Word64 FullProduct(uint a, uint b)
      {
          Word64 result = new Word64();

          result.value = (ulong)a * (ulong)b;

          return result;
      }
      public Word64 Modulo(Word64 a)
      {
          Word64 result = new Word64();
          // Throws DivideByZeroException when a holds zero.
          result.value = this.value % a.value;
          return result;
      }
      public Word64 ShiftRight(int a)
      {
          Word64 result = new Word64();
          // C# uses only the low 6 bits of a ulong shift count, so ShiftRight(64) returns the
          // value unchanged.
          result.value = this.value >> a;
          return result;
      }
      public Word64 And(Word64 a)
      {
          Word64 result = new Word64();
          result.value = this.value & a.value;
          return result;
      }
      public Word64 Xor(Word64 a)
      {
          Word64 result = new Word64();
          result.value = this.value ^ a.value;

          return result;
      }
      public int Compare(Word64 n)
      {
          // Unsigned ordering: negative when this value is smaller, zero when equal, positive when
          // larger.
          return this.value.CompareTo(n.value);
      }
      public override String ToString()
      {
          return StringUtil.pC(ToBytes());
      }
  }
  /// <summary>
  /// Running NH state for the block in progress. Buffer holds bytes not yet processed, of which
  /// BufferLength are valid. ByteCount counts bytes already fed to NH and is also the key offset
  /// for the next pass. Accumulators holds one 64-bit sum per stream, and Key stays null until
  /// Initialize sets it.
  /// </summary>
  internal sealed class NhState
  {
      public byte[] Key;
      public byte[] Buffer;
      public int BufferLength;
      public int ByteCount;
      public Word64[] Accumulators;

      public NhState(int length)
      {
          Key = null;
          // 64 bytes suffice: NhUpdate passes full 64-byte chunks through the buffer, and NhFinal
          // pads a remainder up to 64 at most.
          Buffer = new byte[64];
          this.BufferLength = 0;
          this.ByteCount = 0;
          Accumulators = new Word64[length];
          for (int i = 0; i < length; i++)
          {
              Accumulators[i] = new Word64();
          }
      }
  }
  /// <summary>
  /// Per-stream hashing state: one poly key and accumulator per stream, four IpHash keys per stream
  /// in NhKeys, 4 pad-key bytes per stream, and MessageLength, the bytes seen in the current
  /// message.
  /// </summary>
  internal sealed class UmacContext
  {
      public NhState NhState;
      public Word64[] PolyKeys;
      public Word64[] PolyAccumulators;
      public Word64[] NhKeys;
      public byte[] PadKey;
      public int MessageLength;

      public UmacContext(int length)
      {
          NhState = new NhState(length);
          this.PolyKeys = new Word64[length];
          this.PolyAccumulators = new Word64[length];

          for (int i = 0; i < length; i++)
          {
              this.PolyKeys[i] = new Word64();
              this.PolyAccumulators[i] = new Word64();
          }

          NhKeys = new Word64[length * 4];
          for (int i = 0; i < length * 4; i++)
          {
              NhKeys[i] = new Word64();
          }

          // Initialize replaces this array with DeriveKey output of the same size.
          PadKey = new byte[length * 4];
          MessageLength = 0;
      }
  }
  /// <summary>
  /// Keeps one tag buffer and one set of hashing state, so one instance handles one message at a
  /// time. GetTag returns the same array every time, so its contents change at the next SetNonce.
  /// </summary>
  internal sealed class UmacAlgorithm
  {
      private ICryptoTransform kdfEncryptor;
      private ICryptoTransform padEncryptor;
      /// <summary>
      /// padBlock is the encryption of nonceBlock, kept so that nonces differing only in their
      /// selector bits need no new block encryption.
      /// </summary>
      private byte[] padBlock;
      /// <summary>
      /// Only the first 8 bytes ever change; bytes 8..15 stay zero.
      /// </summary>
      private byte[] nonceBlock;
      private int tagLength;
      private int streamCount;
      private UmacContext context;
      private byte[] tag;

      public UmacAlgorithm() { }
      public byte[] GetTag()
      {
          return this.tag;
      }
      /// <summary>
      /// c is the tag size in bits. b must hold at least 16 bytes, and only the first 16 are used.
      /// For example, c = 64 gives tagLength 8 and streamCount 2.
      /// </summary>
      public void Initialize(byte[] b, int c)
      {
          if (c != 32 && c != 64 && c != 96 && c != 128)
          {
              throw new CryptographicException("Unsupported UMAC Size");
          }
          this.tagLength = c / 8;
          this.streamCount = this.tagLength / 4;
          this.tag = new byte[this.tagLength];
          byte[] bPrime = new byte[16];
          Array.Copy(b, 0, bPrime, 0, 16);
          SymmetricAlgorithm kdfCipher = CryptoHelper.P("AES");
          CryptoHelper.G(kdfCipher, CipherMode.ECB);
          CryptoHelper.Y(kdfCipher, 128);
          // DeriveKey encrypts its counter blocks with this transform, one 16-byte block per
          // TransformBlock call.
          this.kdfEncryptor = kdfCipher.CreateEncryptor(bPrime, new byte[16]);
          this.nonceBlock = new byte[16];
          this.padBlock = new byte[16];
          // Block B to be encrypted each time the nonce changes
          byte[] tempKey = DeriveKey(0, 16);
          // padBlock is computed at once for the zero nonceBlock, so the first comparison in
          // ApplyPad starts from a matching pair.
          this.padEncryptor = kdfCipher.CreateEncryptor(tempKey, new byte[16]);
          try
          {
              padEncryptor.TransformBlock(nonceBlock, 0, nonceBlock.Length, padBlock, 0);
          }
          catch (Exception ex)
          {
              // Any failure from the transform is rethrown as CryptographicException, keeping only
              // the message.
              throw new CryptographicException(ex.Message);
          }

          // Initialize UHash state
          this.context = new UmacContext(this.streamCount);
          // Stream j reads the NH key shifted by 16·j bytes, so the key needs 1024 bytes plus 16
          // per extra stream. With four streams that is 1072 bytes, the highest offset Nh128 reads
          // for a full block.
          this.context.NhState.Key = DeriveKey(1, 1024 + (this.streamCount - 1) * 16);
          NhReset();

          byte[] tempBytes = DeriveKey(2, (this.streamCount * 8 + 4) * 8);
          for (int i = 0; i < this.streamCount; i++)
          {
              this.context.PolyKeys[i] = new Word64(tempBytes, i * 24, 8);
              // Poly keys come from 8-byte slices at offsets 0, 24, 48 and 72. KeyMask keeps 25
              // bits of each 32-bit half, which holds PolyStep's cross products below 2^57 so
              // their sum cannot wrap.
              this.context.PolyKeys[i] = this.context.PolyKeys[i].And(KeyMask);
              // Each accumulator starts at 1, the same value ResetState restores.
              this.context.PolyAccumulators[i] = new Word64(1);
          }

          tempBytes = DeriveKey(3, this.streamCount * 64);
          for (int i = 0; i < this.streamCount; i++)
          {
              // Stream i takes its four keys from bytes (8i+4)·8 onward, for example 32..63 for
              // stream 0 and 96..127 for stream 1. This stays inside the streamCount·64 bytes
              // derived.
              this.context.NhKeys[i * 4].Load(tempBytes, (8 * i + 4) * 8);
              this.context.NhKeys[i * 4 + 1].Load(tempBytes, (8 * i + 4) * 8 + 8);
              this.context.NhKeys[i * 4 + 2].Load(tempBytes, (8 * i + 4) * 8 + 16);
              this.context.NhKeys[i * 4 + 3].Load(tempBytes, (8 * i + 4) * 8 + 24);
          }
          for (int i = 0; i < streamCount * 4; i++)
          {
              // Reducing below PolyPrime bounds every IpHash key under 2^36, which keeps IpHash's
              // sum from wrapping.
              this.context.NhKeys[i] = this.context.NhKeys[i].Modulo(PolyPrime);
          }

          byte[] nhkey = DeriveKey(4, this.streamCount * 4);
          // 4 bytes per stream, XORed into each stream's tag word before the nonce pad is applied.
          this.context.PadKey = nhkey;
      }
      /// <summary>
      /// Appends e bytes of b starting at offset c. While the total is at most 1024, the data stays
      /// in NH state unhashed, because FinishMessage takes the short path without a polynomial
      /// stage for such messages. Once more arrives, that first block is closed and poly-hashed,
      /// and each later full 1024-byte block goes straight through NhBlock.
      /// </summary>
      public void Update(byte[] b, int c, int e)
      {
          if (this.context.MessageLength + e <= 1024)
          {
              this.NhUpdate(b, c, e);
              this.context.MessageLength += e;
              return;
          }
          // num is how much of the current 1024-byte block is filled.
          int num = this.context.MessageLength % 1024;
          // A MessageLength of exactly 1024 means a full first block is still pending in NH state,
          // so num becomes 1024 instead of 0. The branch below then closes it with a zero-length
          // NhUpdate and NhFinal.
          if (this.context.MessageLength == 1024)
          {
              num = 1024;
          }
          if (num + e >= 1024)
          {
              if (num != 0)
              {
                  // Example: MessageLength 1500 and e = 600 give num = 476, and num2 = 548
                  // completes the second block. The remaining 52 bytes go to the tail NhUpdate.
                  int num2 = 1024 - num;
                  this.NhUpdate(b, c, num2);
                  byte[] v = this.NhFinal();
                  this.context.MessageLength += num2;
                  this.PolyHashBlock(v);
                  e -= num2;
                  c += num2;
              }
              // NH state is empty here, since NhFinal just reset it or nothing was buffered since
              // a block boundary. NhBlock therefore reads a key offset of 0.
              while (e >= 1024)
              {
                  byte[] v2 = this.NhBlock(b, c);
                  this.context.MessageLength += 1024;
                  e -= 1024;
                  c += 1024;
                  this.PolyHashBlock(v2);
              }
          }
          // Whatever is left is under 1024 bytes and is staged for the next call or FinishMessage.
          if (e > 0)
          {
              this.NhUpdate(b, c, e);
              this.context.MessageLength += e;
          }
      }
      /// <summary>
      /// Finishes the current message into tag, then XORs in the pad for nonce b. Because this also
      /// resets the hashing state, each tag needs its own Update sequence followed by exactly one
      /// SetNonce.
      /// </summary>
      public void SetNonce(byte[] b)
      {
          if (b.Length != 8)
          {
              throw new CryptographicException("Unsupported nonce Size");
          }
          FinishMessage();
          ApplyPad(b);
      }
      /// <summary>
      /// Messages of at most 1024 bytes, including empty ones and exactly 1024, skip the polynomial
      /// stage and go to FinalizeShort. Longer messages first close a pending partial block when
      /// MessageLength is not a multiple of 1024. At 2048 bytes, for example, both blocks were
      /// already poly-hashed in Update.
      /// </summary>
      private void FinishMessage()
      {
          byte[] y = null;
          if (this.context.MessageLength > 1024)
          {
              if (this.context.MessageLength % 1024 != 0)
              {
                  y = this.NhFinal();
                  this.PolyHashBlock(y);
              }
              this.FinalizeLong();
          }
          else
          {
              y = this.NhFinal();
              this.FinalizeShort(y);
          }
          this.ResetState();
      }
      /// <summary>
      /// Restores what Initialize leaves: empty NH state, zero length and every existing poly
      /// accumulator at 1. The tagLength checks touch exactly streamCount accumulators.
      /// </summary>
      private void ResetState()
      {
          this.NhReset();
          this.context.MessageLength = 0;
          this.context.PolyAccumulators[0] = new Word64(1uL);
          if (this.tagLength >= 8)
          {
              this.context.PolyAccumulators[1] = new Word64(1uL);
          }
          if (this.tagLength >= 12)
          {
              this.context.PolyAccumulators[2] = new Word64(1uL);
          }
          if (this.tagLength == 16)
          {
              this.context.PolyAccumulators[3] = new Word64(1uL);
          }
      }
      /// <summary>
      /// Low bits of the nonce's last byte choose which part of the 16-byte pad block is used: 2
      /// bits for 4-byte tags, 1 bit for 8-byte tags and none for longer tags. Those bits are
      /// cleared before the nonce is compared with nonceBlock.
      /// </summary>
      private void ApplyPad(byte[] b)
      {
          int num = 0;
          if (this.tagLength == 4)
          {
              num = 3;
          }
          else
          {
              if (this.tagLength == 8)
              {
                  num = 1;
              }
              else
              {
                  if (this.tagLength > 8)
                  {
                      num = 0;
                  }
              }
          }
          int num2 = 0;
          if (num != 0)
          {
              // Example, 4-byte tag, nonce ending in 0x06: num2 = 6 & 3 = 2, tempBytes[3] becomes
              // 0x04, and pad bytes 8..11 are used. A next nonce ending in 0x07 masks to the same
              // 0x04, so no new encryption happens and bytes 12..15 are used.
              num2 = (int)((long)b[7] & ( long)num);
          }
          byte[] tempBytes = new byte[4];
          Array.Copy(b, 4, tempBytes, 0, 4);
          tempBytes[3] &= (byte)~num;
          // Only the first 8 bytes of nonceBlock are compared and rewritten.
          if ((tempBytes[0] != this.nonceBlock[4]) || (tempBytes[1] != this.nonceBlock[5]) || (tempBytes[2] != this.nonceBlock[6]) || (tempBytes[3] != this.nonceBlock[7]) || (b[0] != this.nonceBlock[0]) || (b[1] != this.nonceBlock[1]) || (b[2] != this.nonceBlock[2]) || b[3] != this.nonceBlock[3])
          {
              Array.Copy(b, 0, this.nonceBlock, 0, 4);
              Array.Copy(tempBytes, 0, this.nonceBlock, 4, 4);
              try
              {
                  this.padEncryptor.TransformBlock(this.nonceBlock, 0, this.nonceBlock.Length, this.padBlock, 0);
              }
              catch (Exception ex)
              {
                  throw new CryptographicException(ex.Message);
              }
          }
          if (this.tagLength == 4)
          {
              this.tag[0] ^= this.padBlock[num2 * 4];
              this.tag[1] ^= this.padBlock[num2 * 4 + 1];
              this.tag[2] ^= this.padBlock[num2 * 4 + 2];
              this.tag[3] ^= this.padBlock[num2 * 4 + 3];
          }
          else
          {
              if (this.tagLength == 8)
              {
                  this.tag[0] ^= this.padBlock[num2 * 8];
                  this.tag[1] ^= this.padBlock[num2 * 8 + 1];
                  this.tag[2] ^= this.padBlock[num2 * 8 + 2];
                  this.tag[3] ^= this.padBlock[num2 * 8 + 3];
                  this.tag[4] ^= this.padBlock[num2 * 8 + 4];
                  this.tag[5] ^= this.padBlock[num2 * 8 + 5];
                  this.tag[6] ^= this.padBlock[num2 * 8 + 6];
                  this.tag[7] ^= this.padBlock[num2 * 8 + 7];
              }
              else
              {
                  // For 12- and 16-byte tags the leading bytes of padBlock are used with no
                  // selection.
                  if (this.tagLength == 12 || this.tagLength == 16)
                  {
                      this.tag[0] ^= this.padBlock[0];
                      this.tag[1] ^= this.padBlock[1];
                      this.tag[2] ^= this.padBlock[2];
                      this.tag[3] ^= this.padBlock[3];
                      this.tag[4] ^= this.padBlock[4];
                      this.tag[5] ^= this.padBlock[5];
                      this.tag[6] ^= this.padBlock[6];
                      this.tag[7] ^= this.padBlock[7];
                      this.tag[8] ^= this.padBlock[8];
                      this.tag[9] ^= this.padBlock[9];
                      this.tag[10] ^= this.padBlock[10];
                      this.tag[11] ^= this.padBlock[11];
                      if (this.tagLength == 16)
                      {
                          this.tag[12] ^= this.padBlock[12];
                          this.tag[13] ^= this.padBlock[13];
                          this.tag[14] ^= this.padBlock[14];
                          this.tag[15] ^= this.padBlock[15];
                      }
                  }
              }
          }
      }
      /// <summary>
      /// b is one NH output with 8 bytes per stream at offset 8·i. Each stream's accumulator
      /// absorbs its word through PolyStep as acc·key + word modulo Prime64.
      /// </summary>
      private void PolyHashBlock(byte[] b)
      {
          Word64 bigElem = new Word64(4294967295uL);
          for (int i = 0; i < this.streamCount; i++)
          {
              Word64 elem = new Word64(b, i * 8);
              // Words whose high half equals 2^32 - 1 (4294967295) are taken as out of range for
              // the 64-bit prime. Such a word is fed as two steps, the marker value prime minus 1
              // and then the word minus 59, so the mapping stays injective.
              if (elem.ShiftRight(32).Compare(bigElem) == 0)
              {
                  this.context.PolyAccumulators[i] = this.PolyStep(this.context.PolyAccumulators[i], this.context.PolyKeys[i], Prime64.Subtract(1));
                  this.context.PolyAccumulators[i] = this.PolyStep(this.context.PolyAccumulators[i], this.context.PolyKeys[i], elem.Subtract(59));
              }
              else
              {
                  this.context.PolyAccumulators[i] = this.PolyStep(this.context.PolyAccumulators[i], this.context.PolyKeys[i], elem);
              }
          }
      }
      /// <summary>
      /// Computes a·key + elem modulo Prime64 = 2^64 − 59 without a 128-bit type. Splitting both
      /// into 32-bit halves gives kh·ah·2^64 + (kh·al + ah·kl)·2^32 + al·kl. Since 2^64 ≡ 59, the
      /// 2^64 parts, kh·ah and the high half of the middle sum, are multiplied by 59. The result is
      /// congruent but may still be at least Prime64; FinalizeLong does the last subtraction.
      /// </summary>
      private Word64 PolyStep(Word64 a, Word64 key, Word64 elem)
      {
          uint key_high = (uint)(key.GetValue() >> 32);
          uint key_low = (uint)(key.GetValue());
          uint a_high = (uint)(a.GetValue() >> 32);
          uint a_low = (uint)(a.GetValue());
          uint t_low, t_high;

          // Both cross products stay below 2^57 because KeyMask limits kh and kl to 25 bits, so
          // this sum cannot wrap.
          Word64 sum = Word64.FullProduct(key_high, a_low).Add(Word64.FullProduct(a_high, key_low));
          t_low = (uint)(sum.GetValue());
          t_high = (uint)(sum.GetValue() >> 32);

          Word64 a2;

          Word64 value = Word64.FullProduct(key_high, a_high).Add(t_high).Multiply(59).Add(Word64.FullProduct(a_low, key_low));
          a2 = new Word64((ulong)t_low << 32);
          value = value.Add(a2);
          // A wrapped addition leaves a result smaller than the addend. The lost 2^64 is worth 59
          // modulo Prime64, so 59 is added back; the same check follows the addition of elem.
          if (value.Compare(a2) < 0)
              value = value.Add(59);

          value = value.Add(elem);
          if (value.Compare(elem) < 0)
              value = value.Add(59);

          return value;
      }
      /// <summary>
      /// Per stream: PolyStep keeps the accumulator below 2^64, which is less than 2·Prime64, so
      /// one conditional subtraction reduces it fully. IpHash then runs with the stream's four
      /// keys, followed by reduction modulo PolyPrime and the XOR with 4 pad-key bytes. The low 32
      /// bits become tag bytes 4i..4i+3.
      /// </summary>
      private void FinalizeLong()
      {
          for (int i = 0; i < this.streamCount; i++)
          {
              if (this.context.PolyAccumulators[i].Compare(Prime64) >= 0)
                  this.context.PolyAccumulators[i] = this.context.PolyAccumulators[i].Subtract(Prime64);
              Word64 y = this.IpHash(this.context.NhKeys, i * 4, this.context.PolyAccumulators[i]);
              byte[] b = this.ReducePrime36(y).Xor(new Word64(this.context.PadKey, 4 * i, 4)).ToBytes();
              Array.Copy(b, b.Length - 4, this.tag, 4 * i, 4);
          }
      }
      /// <summary>
      /// Short-message path: each stream's 8-byte NH output at offset 8·i goes to IpHash directly.
      /// temp is reloaded for each stream, and the four blocks cover stream counts 1 to 4.
      /// </summary>
      private void FinalizeShort(byte[] b)
      {
          Word64 temp = new Word64();
          Word64 ux;
          temp.Load(b, 0);
          ux = this.IpHash(this.context.NhKeys, 0, temp);
          byte[] sb = this.ReducePrime36(ux).Xor(new Word64(this.context.PadKey, 0, 4)).ToBytes();
          Array.Copy(sb, sb.Length - 4, this.tag, 0, 4);

          if (this.tagLength >= 8)
          {
              temp.Load(b, 8);
              ux = this.IpHash(this.context.NhKeys, 4, temp);
              sb = this.ReducePrime36(ux).Xor(new Word64(this.context.PadKey, 4, 4)).ToBytes();
              Array.Copy(sb, sb.Length - 4, this.tag, 4, 4);
          }
          if (this.tagLength >= 12)
          {
              temp.Load(b, 16);
              ux = this.IpHash(this.context.NhKeys, 8, temp);
              sb = this.ReducePrime36(ux).Xor(new Word64(this.context.PadKey, 8, 4)).ToBytes();
              Array.Copy(sb, sb.Length - 4, this.tag, 8, 4);
          }
          if (this.tagLength >= 16)
          {
              temp.Load(b, 24);
              ux = this.IpHash(this.context.NhKeys, 12, temp);
              sb = this.ReducePrime36(ux).Xor(new Word64(this.context.PadKey, 12, 4)).ToBytes();
              Array.Copy(sb, sb.Length - 4, this.tag, 12, 4);
          }
      }
      /// <summary>
      /// Inner product of k[length..length+3] with the four 16-bit pieces of value's big-endian
      /// bytes; length is the first key index, not a size. Keys are below 2^36 and pieces below
      /// 2^16, so each product is under 2^52 and the sum under 2^54, with no wrap.
      /// </summary>
      private Word64 IpHash(Word64[] k, int length, Word64 value)
      {
          Word64 result = new Word64(0);
          byte[] bytes = value.ToBytes();
          result = result.Add(k[length].Multiply(new Word64(bytes, 0, 2)));
          result = result.Add(k[length + 1].Multiply(new Word64(bytes, 2, 2)));
          result = result.Add(k[length + 2].Multiply(new Word64(bytes, 4, 2)));
          result = result.Add(k[length + 3].Multiply(new Word64(bytes, 6, 2)));
          return result;
      }
      private Word64 ReducePrime36(Word64 x)
      {
          // Uses 2^36 ≡ 5 modulo PolyPrime = 2^36 − 5, folding the bits above 36 back in times 5.
          // For IpHash's range below 2^54 the fold is under 2^36 + 2^21, so one conditional
          // subtraction brings it below PolyPrime.
          Word64 t = x.ShiftRight(36).Multiply(5).Add(x.And(Mask36));
          if (t.Compare(PolyPrime) >= 0)
          {
              t = t.Subtract(PolyPrime);
          }
          // Only the low 32 bits are kept, which is the part the tag receives.
          return t.And(new Word64(4294967295uL));
      }
      /// <summary>
      /// Runs NH over exactly 1024 bytes straight from the caller's buffer, bypassing the 64-byte
      /// staging. It returns 8 big-endian bytes per stream in the same layout as NhFinal. It reads
      /// NhState.ByteCount as the key offset but never changes NhState.
      /// </summary>
      private byte[] NhBlock(byte[] input, int offset)
      {
          Word64[] y = new Word64[this.streamCount];
          int cacheSize = 0x2000;
          byte[] yPtr = StringUtil.ys(cacheSize);

          // Each stream's sum starts from the Word64 read from the start of
          // StringUtil.ys(cacheSize), not from zero. For comparison, NhFinal adds ByteCount << 3,
          // which for 1024 bytes is 0x2000.
          y[0] = new Word64(yPtr, 0);
          if (this.tagLength >= 8) y[1] = new Word64(yPtr, 0);
          if (this.tagLength >= 12) y[2] = new Word64(yPtr, 0);
          if (this.tagLength >= 16) y[3] = new Word64(yPtr, 0);

          byte[] result = new byte[this.streamCount * 8];

          // Initialize accepts only these four tag lengths, so exactly one case runs.
          switch (this.tagLength)
          {
              case 4:
                  Nh32(this.context.NhState.Key, this.context.NhState.ByteCount, input, offset, y, 1024);
                  break;
              case 8:
                  Nh64(this.context.NhState.Key, this.context.NhState.ByteCount, input, offset, y, 1024);
                  break;
              case 12:
                  Nh96(this.context.NhState.Key, this.context.NhState.ByteCount, input, offset, y, 1024);
                  break;
              case 16:
                  Nh128(this.context.NhState.Key, this.context.NhState.ByteCount, input, offset, y, 1024);
                  break;
          }

          Array.Copy(y[0].ToBytes(), 0, result, 0, 8);
          if (this.tagLength >= 8)
              Array.Copy(y[1].ToBytes(), 0, result, 8, 8);
          if (this.tagLength >= 12)
              Array.Copy(y[2].ToBytes(), 0, result, 16, 8);
          if (this.tagLength >= 16)
              Array.Copy(y[3].ToBytes(), 0, result, 24, 8);

          return result;
      }
      /// <summary>
      /// Stages input through the 64-byte buffer so NhProcess always receives a multiple of 64
      /// bytes. ByteCount advances only after each NhProcess call because it is the key offset that
      /// call uses.
      /// </summary>
      private void NhUpdate(byte[] b, int c, int e)
      {
          int num;
          int i = this.context.NhState.BufferLength;
          if (i + e >= 64)
          {
              if (i > 0)
              {
                  // Example: 40 bytes buffered and e = 100. 24 bytes complete the buffer, 64 of
                  // the remaining 76 go straight to NhProcess, and 12 are buffered.
                  num = 64 - i;
                  Array.Copy(b, c, this.context.NhState.Buffer, i, num);
                  this.NhProcess(this.context.NhState.Buffer, 0, 64);
                  e -= num;
                  c += num;
                  this.context.NhState.ByteCount += 64;
              }
              // The test is strictly greater, so an exact 64-byte remainder is buffered and
              // BufferLength becomes 64. The next call, with num = 0, or NhFinal then processes
              // it.
              if (e > 64)
              {
                  num = (e & -64);
                  this.NhProcess(b, c, num);
                  e -= num;
                  c += num;
                  this.context.NhState.ByteCount += num;
              }
              i = 0;
          }
          Array.Copy(b, c, this.context.NhState.Buffer, i, e);
          this.context.NhState.BufferLength = i + e;
      }

      /// <summary>
      /// Closes the current NH block. The buffered remainder is zero-padded to a multiple of 32 and
      /// processed, the block's length in bits is added to every stream's sum, and each sum is
      /// copied big-endian into 8 bytes. NH state is reset afterwards.
      /// </summary>
      private byte[] NhFinal()
      {
          int num2, num;
          byte[] result = new byte[this.streamCount * 8];

          if (this.context.NhState.BufferLength != 0)
          {
              // + binds tighter than &, so this is (BufferLength + 31) & -32: 45 rounds to 64, 10
              // to 32, and 64 stays 64.
              num2 = this.context.NhState.BufferLength + 31 & -32;
              for (int i = this.context.NhState.BufferLength; i < num2; i++)
              {
                  this.context.NhState.Buffer[i] = 0;
              }

              NhProcess(this.context.NhState.Buffer, 0, num2);
              // ByteCount grows by the unpadded length, so the zero padding enters the sums but
              // not the length term.
              this.context.NhState.ByteCount += this.context.NhState.BufferLength;
          }
          else
          {
              // With nothing processed and nothing buffered, as for an empty message, one 32-byte
              // zero block still passes through NH. ByteCount stays 0, so the length term is 0.
              if (this.context.NhState.ByteCount == 0)
              {
                  num2 = 32;
                  for (int j = 0; j < num2; j++)
                  {
                      this.context.NhState.Buffer[j] = 0;
                  }

                  NhProcess(this.context.NhState.Buffer, 0, num2);
              }
          }
          // Length in bits, for example 100 bytes give 800. ByteCount is at most 1024 here, so the
          // uint cast keeps the whole value.
          num = this.context.NhState.ByteCount << 3;

          Array.Copy(context.NhState.Accumulators[0].Add((uint)num).ToBytes(), 0, result, 0, 8);

          if (this.tagLength >= 8)
              Array.Copy(context.NhState.Accumulators[1].Add((uint)num).ToBytes(), 0, result, 8, 8);

          if (this.tagLength >= 12)
              Array.Copy(context.NhState.Accumulators[2].Add((uint)num).ToBytes(), 0, result, 16, 8);

          if (this.tagLength >= 16)
              Array.Copy(context.NhState.Accumulators[3].Add((uint)num).ToBytes(), 0, result, 24, 8);

          NhReset();

          return result;
      }

      /// <summary>
      /// Resets the existing accumulator objects in place, only for streams that exist. Key is left
      /// as it is.
      /// </summary>
      private void NhReset()
      {
          this.context.NhState.ByteCount = 0;
          this.context.NhState.BufferLength = 0;
          this.context.NhState.Accumulators[0].Reset();
          if (this.tagLength >= 8)
              this.context.NhState.Accumulators[1].Reset();
          if (this.tagLength >= 12)
              this.context.NhState.Accumulators[2].Reset();
          if (this.tagLength >= 16)
              this.context.NhState.Accumulators[3].Reset();
      }
      /// <summary>
      /// Passes ByteCount as the key offset, so message byte p of the block always meets key byte
      /// p.
      /// </summary>
      private void NhProcess(byte[] b, int c, int e)
      {
          switch (this.tagLength)
          {
              case 4:
                  this.Nh32(this.context.NhState.Key, this.context.NhState.ByteCount, b, c, this.context.NhState.Accumulators, e);
                  return;
              case 8:
                  this.Nh64(this.context.NhState.Key, this.context.NhState.ByteCount, b, c, this.context.NhState.Accumulators, e);
                  return;
              case 12:
                  this.Nh96(this.context.NhState.Key, this.context.NhState.ByteCount, b, c, this.context.NhState.Accumulators, e);
                  return;
              case 16:
                  this.Nh128(this.context.NhState.Key, this.context.NhState.ByteCount, b, c, this.context.NhState.Accumulators, e);
                  return;
              default:
                  return;
          }
      }
      /// <summary>
      /// Adds to s[0] the NH sum over len bytes of m. Per 32-byte chunk, message words read
      /// little-endian are added to key words read big-endian with 32-bit wrap, and words 0..3 are
      /// multiplied by words 4..7 into 64-bit products. len must be a positive multiple of 32
      /// because the do-while runs its body before testing the count.
      /// </summary>
      private void Nh32(byte[] k, int a, byte[] m, int b, Word64[] s, int len)
      {
          Word64 res0 = s[0];
          int count = len / 32;
          do
          {
              uint k0 = ReadLittleEndian(m, b), k1 = ReadLittleEndian(m, b + 4),
                  k2 = ReadLittleEndian(m, b + 8), k3 = ReadLittleEndian(m, b + 12),
                  k4 = ReadLittleEndian(m, b + 16), k5 = ReadLittleEndian(m, b + 20),
                  k6 = ReadLittleEndian(m, b + 24), k7 = ReadLittleEndian(m, b + 28);
              uint a0 = ReadBigEndian(k, a), a1 = ReadBigEndian(k, a + 4),
                  a2 = ReadBigEndian(k, a + 8), a3 = ReadBigEndian(k, a + 12),
                  a4 = ReadBigEndian(k, a + 16), a5 = ReadBigEndian(k, a + 20),
                  a6 = ReadBigEndian(k, a + 24), a7 = ReadBigEndian(k, a + 28);
              res0 = res0.Add(Word64.FullProduct(a0 + k0, a4 + k4));
              res0 = res0.Add(Word64.FullProduct(a1 + k1, a5 + k5));
              res0 = res0.Add(Word64.FullProduct(a2 + k2, a6 + k6));
              res0 = res0.Add(Word64.FullProduct(a3 + k3, a7 + k7));
              b += 32;
              a += 32;
          }
          while (--count != 0);

          s[0] = res0;
      }
      /// <summary>
      /// Two streams, with parameter roles differing from Nh32: s is the key, k its offset, and l
      /// holds the sums. Stream 1 uses the same message words against the key shifted by 16 bytes.
      /// </summary>
      private void Nh64(byte[] s, int k, byte[] m, int b, Word64[] l, int len)
      {
          Word64 res0 = l[0], res1 = l[1];
          int count = len / 32;
          uint k0, k1, k2, k3,
              k4, k5, k6, k7;

          uint a0 = ReadBigEndian(s, k), a1 = ReadBigEndian(s, k + 4),
              a2 = ReadBigEndian(s, k + 8), a3 = ReadBigEndian(s, k + 12);
          // Each chunk reads key words at offsets 16..47. a8..a11 become the next chunk's a0..a3
          // because the key offset moves by 32.
          do
          {
              k0 = ReadLittleEndian(m, b);      k1 = ReadLittleEndian(m, b + 4);
              k2 = ReadLittleEndian(m, b + 8);  k3 = ReadLittleEndian(m, b + 12);
              k4 = ReadLittleEndian(m, b + 16); k5 = ReadLittleEndian(m, b + 20);
              k6 = ReadLittleEndian(m, b + 24); k7 = ReadLittleEndian(m, b + 28);

              uint a4 = ReadBigEndian(s, k + 16), a5 = ReadBigEndian(s, k + 20),
                  a6 = ReadBigEndian(s, k + 24), a7 = ReadBigEndian(s, k + 28),
                  a8 = ReadBigEndian(s, k + 32), a9 = ReadBigEndian(s, k + 36),
                  a10 = ReadBigEndian(s, k + 40), a11 = ReadBigEndian(s, k + 44);
              res0 = res0.Add(Word64.FullProduct(a0 + k0, a4 + k4));
              res1 = res1.Add(Word64.FullProduct(a4 + k0, a8 + k4));
              res0 = res0.Add(Word64.FullProduct(a1 + k1, a5 + k5));
              res1 = res1.Add(Word64.FullProduct(a5 + k1, a9 + k5));
              res0 = res0.Add(Word64.FullProduct(a2 + k2, a6 + k6));
              res1 = res1.Add(Word64.FullProduct(a6 + k2, a10 + k6));
              res0 = res0.Add(Word64.FullProduct(a3 + k3, a7 + k7));
              res1 = res1.Add(Word64.FullProduct(a7 + k3, a11 + k7));

              a0 = a8;
              a1 = a9;
              a2 = a10;
              a3 = a11;
              b += 32;
              k += 32;
          }
          while (--count != 0);
          l[0] = res0;
          l[1] = res1;
      }
      /// <summary>
      /// Three streams, using the key at offsets 0, 16 and 32 bytes. Each chunk reads key words up
      /// to offset 63, and a8..a15 are carried over as the next chunk's a0..a7.
      /// </summary>
      private void Nh96(byte[] k, int a, byte[] m, int b, Word64[] s, int len)
      {
          Word64 res0 = s[0], res1 = s[1], res2 = s[2];
          int count = len / 32;

          uint k0, k1, k2, k3,
              k4, k5, k6, k7;

          uint a0 = ReadBigEndian(k, a), a1 = ReadBigEndian(k, a + 4),
              a2 = ReadBigEndian(k, a + 8), a3 = ReadBigEndian(k, a + 12),
              a4 = ReadBigEndian(k, a + 16), a5 = ReadBigEndian(k, a + 20),
              a6 = ReadBigEndian(k, a + 24), a7 = ReadBigEndian(k, a + 28);
          do
          {
              k0 = ReadLittleEndian(m, b);    
              k1 = ReadLittleEndian(m, b + 4);
              k2 = ReadLittleEndian(m, b + 8); 
              k3 = ReadLittleEndian(m, b + 12);
              k4 = ReadLittleEndian(m, b + 16);
              k5 = ReadLittleEndian(m, b + 20);
              k6 = ReadLittleEndian(m, b + 24);
              k7 = ReadLittleEndian(m, b + 28);

              uint a8  = ReadBigEndian(k, a + 32), a9  = ReadBigEndian(k, a + 36),
                  a10 = ReadBigEndian(k, a + 40), a11 = ReadBigEndian(k, a + 44),
                  a12 = ReadBigEndian(k, a + 48), a13 = ReadBigEndian(k, a + 52),
                  a14 = ReadBigEndian(k, a + 56), a15 = ReadBigEndian(k, a + 60);
              res0 = res0.Add(Word64.FullProduct(a0 + k0, a4 + k4));  
              res1 = res1.Add(Word64.FullProduct(a4 + k0, a8 + k4));
              res2 = res2.Add(Word64.FullProduct(a8 + k0, a12 + k4));
              res0 = res0.Add(Word64.FullProduct(a1 + k1, a5 + k5));
              res1 = res1.Add(Word64.FullProduct(a5 + k1, a9 + k5));
              res2 = res2.Add(Word64.FullProduct(a9 + k1, a13 + k5));
              res0 = res0.Add(Word64.FullProduct(a2 + k2, a6 + k6));
              res1 = res1.Add(Word64.FullProduct(a6 + k2, a10 + k6));
              res2 = res2.Add(Word64.FullProduct(a10 + k2, a14 + k6));
              res0 = res0.Add(Word64.FullProduct(a3 + k3, a7 + k7));
              res1 = res1.Add(Word64.FullProduct(a7 + k3, a11 + k7));
              res2 = res2.Add(Word64.FullProduct(a11 + k3, a15 + k7));

              a0 = a8;
              a1 = a9;
              a2 = a10;
              a3 = a11;
              a4 = a12;
              a5 = a13;
              a6 = a14;
              a7 = a15;
              b += 32;
              a += 32;
          }
          while (--count != 0);
          s[0] = res0;
          s[1] = res1;
          s[2] = res2;
      }
      /// <summary>
      /// Four streams, using the key at offsets 0, 16, 32 and 48 bytes. Each chunk reads key words
      /// up to offset 79, so a full 1024-byte block from key offset 0 reaches byte 1072, the key
      /// length Initialize derives for four streams.
      /// </summary>
      private void Nh128(byte[] k, int a, byte[] m, int b, Word64[] s, int len)
      {
          Word64 res0 = s[0], res1 = s[1], res2 = s[2], res3 = s[3];
          int count = len / 32;

          uint k0, k1, k2, k3,
              k4, k5, k6, k7;

          uint a0 = ReadBigEndian(k, a), a1 = ReadBigEndian(k, a + 4),
              a2 = ReadBigEndian(k, a + 8), a3 = ReadBigEndian(k, a + 12),
              a4 = ReadBigEndian(k, a + 16), a5 = ReadBigEndian(k, a + 20),
              a6 = ReadBigEndian(k, a + 24), a7 = ReadBigEndian(k, a + 28);
          do
          {
              k0 = ReadLittleEndian(m, b);
              k1 = ReadLittleEndian(m, b + 4);
              k2 = ReadLittleEndian(m, b + 8);
              k3 = ReadLittleEndian(m, b + 12);
              k4 = ReadLittleEndian(m, b + 16);
              k5 = ReadLittleEndian(m, b + 20);
              k6 = ReadLittleEndian(m, b + 24);
              k7 = ReadLittleEndian(m, b + 28);

              uint a8 = ReadBigEndian(k, a + 32), a9 = ReadBigEndian(k, a + 36),
                  a10 = ReadBigEndian(k, a + 40), a11 = ReadBigEndian(k, a + 44),
                  a12 = ReadBigEndian(k, a + 48), a13 = ReadBigEndian(k, a + 52),
                  a14 = ReadBigEndian(k, a + 56), a15 = ReadBigEndian(k, a + 60),
                  a16 = ReadBigEndian(k, a + 64), a17 = ReadBigEndian(k, a + 68),
                  a18 = ReadBigEndian(k, a + 72), a19 = ReadBigEndian(k, a + 76);
              res0 = res0.Add(Word64.FullProduct(a0 + k0, a4 + k4));
              res1 = res1.Add(Word64.FullProduct(a4 + k0, a8 + k4));
              res2 = res2.Add(Word64.FullProduct(a8 + k0, a12 + k4));
              res3 = res3.Add(Word64.FullProduct(a12 + k0, a16 + k4));
              res0 = res0.Add(Word64.FullProduct(a1 + k1, a5 + k5));
              res1 = res1.Add(Word64.FullProduct(a5 + k1, a9 + k5));
              res2 = res2.Add(Word64.FullProduct(a9 + k1, a13 + k5));
              res3 = res3.Add(Word64.FullProduct(a13 + k1, a17 + k5));
              res0 = res0.Add(Word64.FullProduct(a2 + k2, a6 + k6));
              res1 = res1.Add(Word64.FullProduct(a6 + k2, a10 + k6));
              res2 = res2.Add(Word64.FullProduct(a10 + k2, a14 + k6));
              res3 = res3.Add(Word64.FullProduct(a14 + k2, a18 + k6));
              res0 = res0.Add(Word64.FullProduct(a3 + k3, a7 + k7));
              res1 = res1.Add(Word64.FullProduct(a7 + k3, a11 + k7));
              res2 = res2.Add(Word64.FullProduct(a11 + k3, a15 + k7));
              res3 = res3.Add(Word64.FullProduct(a15 + k3, a19 + k7));

              a0 = a8;
              a1 = a9;
              a2 = a10;
              a3 = a11;
              a4 = a12;
              a5 = a13;
              a6 = a14;
              a7 = a15;
              b += 32;
              a += 32;
          }
          while (--count != 0);

          s[0] = res0;
          s[1] = res1;
          s[2] = res2;
          s[3] = res3;
      }
      /// <summary>
      /// Key words are read big-endian; the &amp; 0xff masks do not change a byte's value.
      /// </summary>
      private static uint ReadBigEndian(byte[] x, int off)
      {
          return
          (((uint)(x[off]) & 0xff) << 24) |
          (((uint)(x[off + 1]) & 0xff) << 16) |
          (((uint)(x[off + 2]) & 0xff) << 8) |
          (((uint)(x[off + 3])) & 0xff);
      }
      /// <summary>
      /// Message words are read little-endian.
      /// </summary>
      private static uint ReadLittleEndian(byte[] x, int off)
      {
          return
          (((uint)(x[off + 3]) & 0xff) << 24) |
          (((uint)(x[off + 2]) & 0xff) << 16) |
          (((uint)(x[off + 1]) & 0xff) << 8) |
          (((uint)(x[off])) & 0xff);
      }


      /// <summary>
      /// Derivation of key material.
      /// </summary>
      /// <param name="number">Usage indicator.</param>
      /// <param name="length">Number of output bytes.</param>
      /// <returns>Byte array of derived key material</returns>
      private byte[] DeriveKey(int number, int length)
      {
          // Each 16-byte input block holds number in byte 7 and a counter starting at 1 in byte
          // 15, with the other bytes zero. It is encrypted with kdfEncryptor, and the result, or
          // its first length bytes for the tail, is handed to engine.Q; engine.V() supplies the
          // return value. Example: length 40 uses counters 1 and 2 in full and 8 bytes from
          // counter 3.
          BufferComparer engine = new BufferComparer();
          int i = 1;
          byte[] keyBytes = new byte[16];
          byte[] temp = new byte[16];

          keyBytes[7] = (byte)number;
          keyBytes[15] = (byte)i;

          while (length >= 16)
          {
              try
              {
                  this.kdfEncryptor.TransformBlock(keyBytes, 0, 16, temp, 0);
              }
              catch (Exception ex)
              {
                  throw new CryptographicException(ex.Message);
              }
              engine.Q(temp, 0, 16);
              // The counter is cast to byte, so it would wrap after 255 blocks. The longest
              // request here is 1072 bytes, which is 67 blocks.
              keyBytes[15] = (byte)(++i);
              length -= 16;
          }

          if (length > 0)
          {
              try
              {
                  this.kdfEncryptor.TransformBlock(keyBytes, 0, 16, temp, 0);
              }
              catch (Exception ex)
              {
                  throw new CryptographicException(ex.Message);
              }
              engine.Q(temp, 0, length);
          }

          return engine.V();
      }

      /// <summary>
      /// 2^36 − 5. The IpHash keys are reduced by it, and ReducePrime36 works modulo it.
      /// </summary>
      public static Word64 PolyPrime = new Word64(0X00FFFFFFFBuL);
      /// <summary>
      /// 2^64 − 59, the modulus of PolyStep; a carry of 2^64 is worth 59 modulo this value.
      /// </summary>
      public static Word64 Prime64 = new Word64(0XFFFFFFFFFFFFFFC5uL);
      /// <summary>
      /// 2^36 − 1, selecting the low 36 bits.
      /// </summary>
      public static Word64 Mask36 = new Word64(0x0FFFFFFFFFuL);
      /// <summary>
      /// Keeps the low 25 bits of each 32-bit half of a poly key. These four instances are shared,
      /// so calling Load or Reset on them would change them for every caller.
      /// </summary>
      public static Word64 KeyMask = new Word64(0x01FFFFFF01FFFFFFuL);
  }
  /// <summary>
  /// Symmetric-algorithm wrapper for a 64-bit block, 128-bit key TEA-family cipher. It defaults to
  /// CBC, no padding and 64 rounds, and copies the round count and variant set through SetRounds
  /// and SetVariant into each transform it creates.
  /// </summary>
  internal class TeaAlgorithm : SymmetricCipherBase
  {
      private int rounds = 0;
      private int variant = 0;

      public TeaAlgorithm()
      {
          this.LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
          this.LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
          // Each transform's own default of 32 is always overwritten by this value through its
          // constructor.
          this.rounds = 64;
          this.BlockSizeValue = 64;
          this.FeedbackSizeValue = 64;
          this.KeySizeValue = 128;
          this.ModeValue = CipherMode.CBC;
          this.PaddingValue = PaddingMode.None;
      }

      public override void GenerateKey()
      {
          this.E(CryptoHelper.Q(base.KeySizeValue / 8));
      }

      public override void GenerateIV()
      {
          base.OA(CryptoHelper.Q(base.BlockSizeValue / 8));
      }

      /// <summary>
      /// Affects only transforms created afterwards, since the value is copied into each new
      /// encryptor or decryptor.
      /// </summary>
      public void SetRounds(int b)
      {
          this.rounds = b;
      }
      /// <summary>
      /// 0 selects one grouping of the round formula in TeaCipher; any other value selects the
      /// other.
      /// </summary>
      public void SetVariant(int b)
      {
          this.variant = b;
      }

      public override ICryptoTransform CreateDecryptor(byte[] b, byte[] c)
      {
          return new TeaDecryptor(b, c, base.ModeValue, base.PaddingValue, this.rounds, this.variant, base.FeedbackSizeValue);
      }

      public override ICryptoTransform CreateEncryptor(byte[] b, byte[] c)
      {
          return new TeaEncryptor(b, c, base.ModeValue, base.PaddingValue, this.rounds, this.variant, base.FeedbackSizeValue);
      }
  }
  internal sealed class TeaEncryptor : EncryptTransform
  {
      private uint[] key = new uint[4];
      private int rounds = 32;
      private int variant = 0;
      
      internal TeaEncryptor(byte[] b, byte[] f, CipherMode g, PaddingMode m, int o, int p, int r) : base(f, 8, 8, g, m, r)
      {
          // The key comes from the first 16 bytes of b as four big-endian words.
          TeaCipher.LoadKey(b, this.key);
          this.rounds = o;
          this.variant = p;
          this.isReusable = true;
          base.isMultiBlock = true;
      }
      protected override void EncryptBlock()
      {
          TeaCipher.EncryptBlock(base.workBlock, this.key, this.rounds, this.variant);
      }
  }
  internal sealed class TeaDecryptor : DecryptTransform
  {
      private uint[] key = new uint[4];
      private int rounds = 32;
      private int variant = 0;
      
      internal TeaDecryptor(byte[] b, byte[] d, CipherMode f, PaddingMode g, int m, int o, int q) : base(d, 8, 8, f, g, q)
      {
          TeaCipher.LoadKey(b, this.key);
          this.rounds = m;
          this.variant = o;
          this.isReusable = true;
          base.isMultiBlock = true;
      }
      protected override void DecryptBlock()
      {
          // In CFB and OFB the keystream comes from the forward cipher in both directions, so
          // decryption also encrypts workBlock.
          if (this.cipherMode == CipherMode.CFB || this.cipherMode == CipherMode.OFB)
          {
              TeaCipher.EncryptBlock(this.workBlock, this.key, this.rounds, this.variant);
              return;
          }
          TeaCipher.DecryptBlock(this.workBlock, this.key, this.rounds, this.variant);
      }
  }
  /// <summary>
  /// Static block routines on 8-byte blocks, handled as two big-endian 32-bit halves.
  /// </summary>
  internal sealed class TeaCipher : TeaAlgorithm
  {
      private static uint ReadUInt32(byte[] b, int c)
      {
          return (uint)b[c] << 24 & 4278190080u | (uint)b[c + 1] << 16 & 16711680u | (uint)b[c + 2] << 8 & 65280u | (b[c + 3] & 255u);
      }
      private static void WriteUInt32(uint b, byte[] c, int d)
      {
          c[d] = (byte)(b >> 24);
          c[d + 1] = (byte)(b >> 16);
          c[d + 2] = (byte)(b >> 8);
          c[d + 3] = (byte)b;
      }
      internal static void LoadKey(byte[] b, uint[] c)
      {
          // b must hold at least 16 bytes; c receives four big-endian words.
          for (int d = 0; d < 4; d++)
          {
              c[d] = TeaCipher.ReadUInt32(b, d * 4);
          }
      }
      /// <summary>
      /// Runs d rounds, each updating both halves. The running sum grows by num each round, the
      /// first half's key word is picked by sum &amp; 3, and the second's by (sum &gt;&gt; 11)
      /// &amp; 3.
      /// </summary>
      internal static void EncryptBlock(byte[] b, uint[] c, int d, int g)
      {
          uint num = 2654435769u;
          uint num2 = 0u;
          uint num3 = TeaCipher.ReadUInt32(b, 0);
          uint num4 = TeaCipher.ReadUInt32(b, 4);
          if (g == 0)
          {
              for (int i = 0; i < d; i++)
              {
                  // + binds tighter than << and ^, so variant 0 computes (v << 4) ^ ((v >> 5) + v)
                  // ^ (sum + key). The other variant computes ((v << 4 ^ v >> 5) + v) ^ (sum +
                  // key).
                  num3 += (num4 << 4 ^ (num4 >> 5) + num4 ^ num2 + c[(int)num2 & 3]);
                  num2 += num;
                  num4 += (num3 << 4 ^ (num3 >> 5) + num3 ^ num2 + c[num2 >> 11 & 3]);
              }
          }
          else
          {
              for (int j = 0; j < d; j++)
              {
                  num3 += ((num4 << 4 ^ num4 >> 5) + num4 ^ num2 + c[(int)num2 & 3]);
                  num2 += num;
                  num4 += ((num3 << 4 ^ num3 >> 5) + num3 ^ num2 + c[num2 >> 11 & 3]);
              }
          }
          TeaCipher.WriteUInt32(num3, b, 0);
          TeaCipher.WriteUInt32(num4, b, 4);
      }
      internal static void DecryptBlock(byte[] b, uint[] c, int d, int g)
      {
          uint num = 2654435769u;
          // The sum starts at num·d modulo 2^32, the value encryption ends with. The constant for
          // d = 32 is that same product, 2654435769 × 32 wrapped to 32 bits and read as an int.
          uint num2 = (uint)((d == 32) ? -957401312 : ((int)(num * (uint)d)));
          uint num3 = TeaCipher.ReadUInt32(b, 0);
          uint num4 = TeaCipher.ReadUInt32(b, 4);
          if (g == 0)
          {
              for (int i = 0; i < d; i++)
              {
                  // Undoes an encryption round in reverse order: the second half first with the
                  // current sum, then the sum steps back, then the first half.
                  num4 -= (num3 << 4 ^ (num3 >> 5) + num3 ^ num2 + c[num2 >> 11 & 3]);
                  num2 -= num;
                  num3 -= (num4 << 4 ^ (num4 >> 5) + num4 ^ num2 + c[(int)num2 & 3]);
              }
          }
          else
          {
              for (int j = 0; j < d; j++)
              {
                  num4 -= ((num3 << 4 ^ num3 >> 5) + num3 ^ num2 + c[num2 >> 11 & 3]);
                  num2 -= num;
                  num3 -= ((num4 << 4 ^ num4 >> 5) + num4 ^ num2 + c[(int)num2 & 3]);
              }
          }
          TeaCipher.WriteUInt32(num3, b, 0);
          TeaCipher.WriteUInt32(num4, b, 4);
      }
  }
}
