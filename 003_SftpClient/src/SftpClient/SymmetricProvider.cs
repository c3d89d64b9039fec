// The symmetric engine behind CryptoDispatcher. The dispatcher picks a CNG, a platform, a
// platform-AES or a managed provider; all four run this code. Block ciphers come from .NET (AES,
// 3DES, DES, RC2), the project's own TEA, XTEA and Twofish, and BouncyCastle (Blowfish, CAST5,
// IDEA); CipherMode 6 is counter mode. Stream ciphers: RC4, ChaCha20 (WideBlockState) and Salsa20
// (BouncyCastle). AEAD: AES-GCM (NIST SP 800-38D, on AeadState) and the OpenSSH form of ChaCha20-Poly1305
// (PROTOCOL.chacha20poly1305). XXTEA is not available here.
global using ManagedSymmetricProvider = SftpClient.SymmetricProvider;
global using PlatformSymmetricProvider = SftpClient.SymmetricProvider;
global using PlatformAesProvider = SftpClient.SymmetricProvider;
global using CngSymmetricProvider = SftpClient.SymmetricProvider;
using System;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace SftpClient {
  internal sealed class SymmetricProvider : ICipherOps {
    /// <summary>
    /// CipherMode defines no member with value 6, so this cast only works as a private marker for
    /// counter mode. It is tested here and in CreateBouncyCastleTransform.
    /// </summary>
    private const CipherMode CounterMode = (CipherMode)6;
    private string name;
    private byte[] key;
    private bool decrypting;
    private CipherMode mode;
    private bool skipTagCheck;
    // Block ciphers
    private ICryptoTransform transform;
    private byte[] counter;
    private byte[] keyStream;
    /// <summary>
    /// This is the index of the next unused key-stream byte. When it equals the buffer length, a
    /// new block must be produced before any byte is used.
    /// </summary>
    private int keyStreamUsed;
    // RC4
    private byte[] rc4State;
    private int rc4I, rc4J;
    // ChaCha20
    private WideBlockState chacha;
    // AEAD
    private byte[] nonce;
    private byte[] aad = new byte[0];
    private int tagLength = 16;

    /// <summary>Whether the platform AES class serves this algorithm and mode.</summary>
    public static bool y(string algorithm, CipherMode mode) {
      // Lower-casing is culture-invariant, so the name tests do not change with the current
      // culture.
      string n = algorithm.ToLower(CultureInfo.InvariantCulture);
      // CTS is the one mode excluded for AES and Rijndael.
      return (n == "aes" || n == "rijndael") && mode != CipherMode.CTS;
    }

    private static SymmetricAlgorithm CreateBlockCipher(string algorithm) {
      switch (algorithm) {
        case "aes": case "aes-ccm": case "aes-ocb": return new RijndaelManaged();
        case "rijndael": return new RijndaelManaged();
        case "3des": case "tripledes": return new TripleDESCryptoServiceProvider();
        case "des": return new DESCryptoServiceProvider();
        case "rc2": return new RC2CryptoServiceProvider();
        // The project's own ciphers. XteaManaged runs the TEA round and TeaAlgorithm the XTEA one
        // (TEA and XTEA test vectors), so each name goes to the class that computes it.
        case "tea": return new XteaManaged();
        case "xtea": case "blocktea": return new TeaAlgorithm();
        case "twofish": return new TwofishManaged();
      }
      return null;
    }

    public void Initialize(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options) {
      // The flag is true on the receiving side: it selects decryption.
      name = algorithm.ToLower(CultureInfo.InvariantCulture);
      this.key = key;
      this.mode = mode;
      decrypting = encrypt;
      // This is a plain substring test on the whole option string, so the text may appear anywhere
      // in it.
      skipTagCheck = options != null && options.Contains("AESGCMSkipVerifyAuthTag=true");
      if (name == "rc4" || name == "arcfour") {
        rc4State = new byte[256];
        for (int i = 0; i < 256; i++) rc4State[i] = (byte)i;
        for (int i = 0, j = 0; i < 256; i++) {
          // The key repeats cyclically over the 256 state bytes. A zero-length key makes the
          // modulo throw DivideByZeroException.
          j = (j + rc4State[i] + key[i % key.Length]) & 0xff;
          byte t = rc4State[i]; rc4State[i] = rc4State[j]; rc4State[j] = t;
        }
        rc4I = rc4J = 0;
        return;
      }
      if (name == "chacha20") {
        chacha = new WideBlockState();
        chacha.e(key, Nonce8(iv), 0);
        keyStream = new byte[64];
        // The buffer starts out marked as fully used, so the first byte processed pulls a fresh
        // 64-byte block.
        keyStreamUsed = 64;
        return;
      }
      if (name == "aes-gcm" || name == "chacha20-poly1305") {
        nonce = iv;
        if (name == "aes-gcm") {
          SymmetricAlgorithm aes = new RijndaelManaged();
          aes.Mode = CipherMode.ECB;
          aes.Padding = PaddingMode.None;
          transform = aes.CreateEncryptor(key, null);
        }
        return;
      }
      // BouncyCastle names are tried first and the built-in block ciphers second. Its encrypt flag
      // is the inverse of decrypting.
      transform = CreateBouncyCastleTransform(name, key, iv, !decrypting, mode, padding, options);
      if (transform != null) return;
      SymmetricAlgorithm cipher = CreateBlockCipher(name);
      if (cipher == null) throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" is not supported by this implementation.");
      // With this option, CFB and OFB run with an 8-bit feedback size instead of the default.
      if (options != null && options.Contains("FeedbackSize=8")) cipher.FeedbackSize = 8;
      cipher.Padding = padding;
      if (mode == CounterMode) {
        // Counter mode: the key stream is the cipher's ECB encryption of a big-endian counter.
        cipher.Mode = CipherMode.ECB;
        // Counter mode XORs a key stream, so output length equals input length and no padding
        // applies, whatever was asked for.
        cipher.Padding = PaddingMode.None;
        transform = cipher.CreateEncryptor(key, null);
        // The counter is cloned because NextKeyStream increments it in place, which leaves the
        // caller's IV unchanged.
        counter = (byte[])iv.Clone();
        keyStream = new byte[counter.Length];
        // As with ChaCha20, a full used count makes the first byte generate the first counter
        // block.
        keyStreamUsed = counter.Length;
        return;
      }
      cipher.Mode = mode;
      // ECB takes no IV, so none is passed.
      byte[] v = mode == CipherMode.ECB ? null : iv;
      transform = decrypting ? cipher.CreateDecryptor(key, v) : cipher.CreateEncryptor(key, v);
    }

    /// <summary>Blowfish, CAST5, IDEA (in the mode and padding asked for) and Salsa20 on BouncyCastle; null for other names.</summary>
    private static ICryptoTransform CreateBouncyCastleTransform(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options) {
      string cipher = algorithm == "blowfish" ? "Blowfish" : algorithm == "cast5" || algorithm == "cast128" ? "CAST5" : algorithm == "idea" ? "IDEA" : algorithm == "salsa20" ? "SALSA20" : null;
      if (cipher == null) return null;
      if (cipher != "SALSA20") {
        string feedback = options != null && options.Contains("FeedbackSize=8") && (mode == CipherMode.CFB || mode == CipherMode.OFB) ? "8" : "";
        // For example, blowfish in CBC with PKCS7 gives "Blowfish/CBC/PKCS7Padding". CFB with
        // FeedbackSize=8 gives "CFB8". Counter mode always gives "CTR/NoPadding". Zeros maps to
        // ZeroBytePadding and ANSIX923 to X923Padding.
        cipher += "/" + (mode == CounterMode ? "CTR" : mode + feedback) + "/" + (padding == PaddingMode.None || mode == CounterMode ? "No" : padding == PaddingMode.Zeros ? "ZeroByte" : padding == PaddingMode.ANSIX923 ? "X923" : padding.ToString()) + "Padding";
      }
      IBufferedCipher engine = CipherUtilities.GetCipher(cipher);
      ICipherParameters parameters = new KeyParameter(key);
      // ECB gets the bare key. Every other mode, and Salsa20 always, gets the key with the IV.
      if (mode != CipherMode.ECB || cipher == "SALSA20") parameters = new ParametersWithIV(parameters, iv);
      engine.Init(encrypt, parameters);
      return new BouncyCastleTransform(engine);
    }

    private sealed class BouncyCastleTransform : ICryptoTransform {
      private readonly IBufferedCipher engine;
      public BouncyCastleTransform(IBufferedCipher engine) { this.engine = engine; }
      /// <summary>
      /// Stream ciphers report a block size of 0. At least 1 is reported so that ICryptoTransform
      /// callers see a usable block size.
      /// </summary>
      public int InputBlockSize { get { return Math.Max(1, engine.GetBlockSize()); } }
      public int OutputBlockSize { get { return InputBlockSize; } }
      public bool CanTransformMultipleBlocks { get { return true; } }
      public bool CanReuseTransform { get { return false; } }
      public int TransformBlock(byte[] input, int offset, int count, byte[] output, int outputOffset) { return engine.ProcessBytes(input, offset, count, output, outputOffset); }
      public byte[] TransformFinalBlock(byte[] input, int offset, int count) { return engine.DoFinal(input, offset, count); }
      public void Dispose() {}
    }

    private static byte[] Nonce8(byte[] iv) {
      if (iv == null || iv.Length == 0) return new byte[8];
      // An 8- or 12-byte IV is passed on as the same array, not a copy.
      if (iv.Length == 8 || iv.Length == 12) return iv;
      byte[] n = new byte[8];
      // Other lengths keep their first 8 bytes, right-aligned in an 8-byte buffer. For example, a
      // 4-byte IV becomes 00 00 00 00 followed by its 4 bytes, and a 16-byte IV keeps bytes 0 to
      // 7.
      Array.Copy(iv, 0, n, 8 - Math.Min(8, iv.Length), Math.Min(8, iv.Length));
      return n;
    }

    private byte[] Process(byte[] data, int offset, int count, bool final) {
      byte[] output = new byte[count];
      if (rc4State != null) {
        for (int k = 0; k < count; k++) {
          rc4I = (rc4I + 1) & 0xff;
          rc4J = (rc4J + rc4State[rc4I]) & 0xff;
          byte t = rc4State[rc4I]; rc4State[rc4I] = rc4State[rc4J]; rc4State[rc4J] = t;
          // The key-stream byte is taken after the swap, as the RC4 generator requires.
          output[k] = (byte)(data[offset + k] ^ rc4State[(rc4State[rc4I] + rc4State[rc4J]) & 0xff]);
        }
        return output;
      }
      if (chacha != null || counter != null) {
        for (int k = 0; k < count; k++) {
          // Key-stream state persists across calls, so a message may be split at any byte boundary
          // and still gives the same output.
          if (keyStreamUsed == keyStream.Length) NextKeyStream();
          output[k] = (byte)(data[offset + k] ^ keyStream[keyStreamUsed++]);
        }
        return output;
      }
      // Only chacha20-poly1305 reaches here without a transform. Its data must go through
      // EncryptFinal and DecryptFinal.
      if (transform == null) throw new CryptographicException("The AEAD ciphers take their data through the final calls.");
      if (final) return transform.TransformFinalBlock(data, offset, count);
      int written = transform.TransformBlock(data, offset, count, output, 0);
      // A decryptor may hold back its last block for padding removal, so fewer bytes than count
      // can come back. The result is trimmed to the bytes written.
      if (written == count) return output;
      byte[] r = new byte[written];
      Array.Copy(output, r, written);
      return r;
    }

    private void NextKeyStream() {
      if (chacha != null) {
        Array.Clear(keyStream, 0, 64);
        chacha.N(keyStream);
      } else {
        transform.TransformBlock(counter, 0, counter.Length, keyStream, 0);
        // The counter is incremented as one big-endian number with carry, for example ...00 FF to
        // ...01 00. An all-FF counter wraps to all zeros.
        for (int i = counter.Length - 1; i >= 0 && ++counter[i] == 0; i--) { }
      }
      keyStreamUsed = 0;
    }

    /// <summary>
    /// Direction was fixed at Initialize, so encryption and decryption share one path. For RC4 and
    /// the key-stream modes both are the same XOR.
    /// </summary>
    public byte[] EncryptBlock(byte[] data, int offset, int count, bool final) { return Process(data, offset, count, final); }

    public byte[] DecryptBlock(byte[] data, int offset, int count, bool final) { return Process(data, offset, count, final); }

    /// <summary>AEAD: the nonce for the next message, the tag length and the additional data.</summary>
    public void ProcessInPlace(byte[] iv, int tagLength, byte[] additionalData, bool final) {
      // The nonce is cloned and a null aad becomes empty, so later changes to the caller's arrays
      // do not affect the next message.
      nonce = (byte[])iv.Clone();
      this.tagLength = tagLength;
      aad = additionalData ?? new byte[0];
    }

    public byte[] EncryptFinal(byte[] data, int offset, int count, bool final) {
      // A null nonce means the algorithm is not AEAD, so the call falls through to the ordinary
      // path with its final flag.
      if (nonce == null) return Process(data, offset, count, final);
      byte[] ciphertext;
      byte[] tag;
      if (name == "aes-gcm") {
        AeadState gcm = Gcm(true);
        ciphertext = gcm.P(data, offset, count);
        tag = gcm.o();
      } else {
        ciphertext = ChaChaPayload(data, offset, count);
        // The MAC runs over the ciphertext, so encryption must happen before the tag is computed.
        tag = Poly1305(ChaChaPolyKey(), StringHelper.Concat(aad, ciphertext));
      }
      // The output layout is ciphertext followed by the first tagLength bytes of the tag.
      byte[] result = new byte[count + tagLength];
      Array.Copy(ciphertext, result, count);
      Array.Copy(tag, 0, result, count, tagLength);
      return result;
    }

    public byte[] DecryptFinal(byte[] data, int offset, int count, bool final) {
      if (nonce == null) return Process(data, offset, count, final);
      // The last tagLength bytes of the input are the received tag. Everything before them is
      // ciphertext.
      int length = count - tagLength;
      if (length < 0) throw new CryptographicException("The message is shorter than its tag.");
      byte[] tag;
      byte[] plain;
      if (name == "aes-gcm") {
        AeadState gcm = Gcm(false);
        plain = gcm.P(data, offset, length);
        tag = gcm.o();
      } else {
        byte[] ciphertext = new byte[length];
        Array.Copy(data, offset, ciphertext, 0, length);
        // The tag is computed over the received ciphertext before anything is decrypted.
        tag = Poly1305(ChaChaPolyKey(), StringHelper.Concat(aad, ciphertext));
        plain = ChaChaPayload(data, offset, length);
      }
      if (!skipTagCheck) {
        int diff = 0;
        // Every tag byte is compared without an early exit, so the time taken does not depend on
        // where the first mismatch lies.
        for (int i = 0; i < tagLength; i++) diff |= tag[i] ^ data[offset + length + i];
        if (diff != 0) throw new CryptographicException("Authentication tag mismatch.");
      }
      return plain;
    }

    // AES-GCM runs on AeadState; the tag is checked here, so AeadState leaves it alone.
    private AeadState Gcm(bool encrypt) {
      AeadState gcm = new AeadState();
      gcm.W(key, nonce, aad, null, tagLength, 0, encrypt);
      gcm.U(true);
      return gcm;
    }

    // ChaCha20-Poly1305 as OpenSSH uses it: the Poly1305 key is the first 32 bytes of the block
    // with counter 0, the payload is encrypted from counter 1, the tag covers aad || ciphertext.

    private byte[] ChaChaPolyKey() {
      WideBlockState state = new WideBlockState();
      // Block counter 0 yields the Poly1305 key. The payload stream therefore starts at counter 1
      // in ChaChaPayload.
      state.e(key, Nonce8(nonce), 0);
      byte[] block = new byte[64];
      state.N(block);
      byte[] polyKey = new byte[32];
      Array.Copy(block, polyKey, 32);
      return polyKey;
    }

    private byte[] ChaChaPayload(byte[] data, int offset, int count) {
      WideBlockState state = new WideBlockState();
      state.e(key, Nonce8(nonce), 1);
      byte[] output = new byte[count];
      byte[] block = new byte[64];
      for (int i = 0; i < count; i += 64) {
        Array.Clear(block, 0, 64);
        state.N(block);
        // In a final partial block only the remaining bytes are XORed. The rest of that key-stream
        // block is discarded.
        for (int k = 0; k < 64 && i + k < count; k++) output[i + k] = (byte)(data[offset + i + k] ^ block[k]);
      }
      return output;
    }

    private static BigInteger LittleEndian(byte[] b, int offset, int count, bool extraByte) {
      // There are two spare bytes. Index count takes the optional 0x01 that marks the block end
      // (2^(8·count)), and the last stays zero so BigInteger reads the value as non-negative.
      byte[] le = new byte[count + 2];
      Array.Copy(b, offset, le, 0, count);
      if (extraByte) le[count] = 1;
      return new BigInteger(le);
    }

    /// <summary>Poly1305 (RFC 8439, 2.5).</summary>
    private static byte[] Poly1305(byte[] polyKey, byte[] message) {
      byte[] rBytes = new byte[16];
      Array.Copy(polyKey, rBytes, 16);
      // These masks clamp r as Poly1305 requires.
      rBytes[3] &= 15; rBytes[7] &= 15; rBytes[11] &= 15; rBytes[15] &= 15;
      rBytes[4] &= 252; rBytes[8] &= 252; rBytes[12] &= 252;
      BigInteger r = LittleEndian(rBytes, 0, 16, false);
      BigInteger s = LittleEndian(polyKey, 16, 16, false);
      BigInteger p = (BigInteger.One << 130) - 5;
      BigInteger acc = BigInteger.Zero;
      for (int i = 0; i < message.Length; i += 16) {
        int n = Math.Min(16, message.Length - i);
        // A short final block gets its 0x01 right after its last byte. For example, a 5-byte block
        // adds 2^40.
        acc = ((acc + LittleEndian(message, i, n, true)) * r) % p;
      }
      // The sum with s is reduced modulo 2^128.
      acc = (acc + s) & ((BigInteger.One << 128) - 1);
      byte[] le = acc.ToByteArray();
      byte[] tag = new byte[16];
      // ToByteArray drops high zero bytes and may add a sign byte. Copying at most 16 bytes into a
      // zeroed array keeps the low 16 bytes little-endian.
      Array.Copy(le, tag, Math.Min(16, le.Length));
      return tag;
    }
  }
}
