// The RSA engine behind CryptoDispatcher: PKCS #1 v1.5 and PSS signatures, PKCS #1 v1.5 and
// OAEP encryption (RFC 8017) on System.Numerics.BigInteger, so PSS and OAEP labels work on every
// platform. The dispatcher picks a platform, a FIPS or a managed provider; all three run this code.
global using PlatformRsaProvider = SftpClient.RsaProvider;
global using FipsRsaProvider = SftpClient.RsaProvider;
global using ManagedRsaProvider = SftpClient.RsaProvider;
using System;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;

namespace SftpClient {
  /// <summary>
  /// The key is held as the RSAParameters given to ImportParameters. Reset leaves it in place.
  /// </summary>
  internal sealed class RsaProvider : IRsaKeyOps {
    private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();
    private RSAParameters key;

    private static byte[] RandomBytes(int count) {
      byte[] b = new byte[count];
      // The generator is static and shared by every instance, so each use takes its lock.
      lock (Random) Random.GetBytes(b);
      return b;
    }

    /// <summary>A key held by a Windows key handle (CryptoAPI/CNG); this build has no such store.</summary>
    public void h(IntPtr handle, string name) {
      // This always throws, whatever handle or name is passed.
      throw new CryptographicException("RSA error: keys held by a native key handle need the Windows key store.");
    }

    public void ImportParameters(RSAParameters parameters) { key = parameters; }

    public RSAParameters ExportParameters() { return key; }

    public void Reset() { }

    public RSAParameters GenerateKeyParameters(int keySize) {
      using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize)) {
        // The key is exported and not left in a key container.
        rsa.PersistKeyInCsp = false;
        return rsa.ExportParameters(true);
      }
    }

    /// <summary>
    /// Leading zero bytes are skipped, keeping at least one. A 257-byte modulus starting with 00
    /// gives 256.
    /// </summary>
    private int ModulusLength() {
      int start = 0;
      while (start < key.Modulus.Length - 1 && key.Modulus[start] == 0) start++;
      return key.Modulus.Length - start;
    }

    private int ModulusBits() {
      // The 1e-9 makes an exact power of two count its top bit. A 2048-bit modulus gives 2048.
      return (int)Math.Ceiling(BigInteger.Log(BigNum.FromMagnitude(1, key.Modulus), 2) + 1e-9);
    }

    private byte[] PublicOperation(byte[] input) {
      BigInteger m = BigNum.FromMagnitude(1, input);
      BigInteger n = BigNum.FromMagnitude(1, key.Modulus);
      // An input not below the modulus could not be recovered after ModPow, so it is rejected.
      if (m >= n) throw new CryptographicException("RSA error: input is too large for the key.");
      return CipherKey.S(BigNum.Unsigned(BigInteger.ModPow(m, BigNum.FromMagnitude(1, key.Exponent), n)), ModulusLength());
    }

    private byte[] PrivateOperation(byte[] input) {
      if (key.D == null && key.P == null) throw new CryptographicException("RSA error: the key has no private part.");
      BigInteger c = BigNum.FromMagnitude(1, input);
      BigInteger n = BigNum.FromMagnitude(1, key.Modulus);
      if (c >= n) throw new CryptographicException("RSA error: input is too large for the key.");
      BigInteger m;
      // The CRT path runs only when all five CRT values are present. Otherwise D is used with the
      // full modulus.
      if (key.P != null && key.Q != null && key.DP != null && key.DQ != null && key.InverseQ != null) {
        BigInteger p = BigNum.FromMagnitude(1, key.P), q = BigNum.FromMagnitude(1, key.Q);
        BigInteger m1 = BigInteger.ModPow(c, BigNum.FromMagnitude(1, key.DP), p);
        BigInteger m2 = BigInteger.ModPow(c, BigNum.FromMagnitude(1, key.DQ), q);
        // C# % keeps the sign of the dividend, so a negative hq is moved into 0..p-1.
        BigInteger hq = ((m1 - m2) * BigNum.FromMagnitude(1, key.InverseQ)) % p;
        if (hq < 0) hq += p;
        m = m2 + hq * q;
      } else {
        m = BigInteger.ModPow(c, BigNum.FromMagnitude(1, key.D), n);
      }
      return CipherKey.S(BigNum.Unsigned(m), ModulusLength());
    }

    private static byte[] Hash(string algorithm, byte[] data) {
      return HashProvider.Create(algorithm).ComputeHash(data);
    }

    private static byte[] DigestInfoPrefix(string hashAlgorithm) {
      // Names are compared upper-case without hyphens, so "sha-256" matches SHA256. RAW or empty
      // gives no prefix, and the hash is signed as given.
      switch (hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Replace("-", "")) {
        case "MD5": return new byte[] { 0x30, 0x20, 0x30, 0x0c, 0x06, 0x08, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x02, 0x05, 0x05, 0x00, 0x04, 0x10 };
        case "SHA1": return new byte[] { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2b, 0x0e, 0x03, 0x02, 0x1a, 0x05, 0x00, 0x04, 0x14 };
        case "SHA224": return new byte[] { 0x30, 0x2d, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x04, 0x05, 0x00, 0x04, 0x1c };
        case "SHA256": return new byte[] { 0x30, 0x31, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20 };
        case "SHA384": return new byte[] { 0x30, 0x41, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x02, 0x05, 0x00, 0x04, 0x30 };
        case "SHA512": return new byte[] { 0x30, 0x51, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x03, 0x05, 0x00, 0x04, 0x40 };
        case "RAW": case "": return new byte[0];
      }
      throw new CryptographicException("RSA error: unsupported hash algorithm " + hashAlgorithm + ".");
    }

    /// <summary>EMSA-PKCS1-v1_5: 00 01 FF .. FF 00 DigestInfo.</summary>
    private byte[] Pkcs1Block(byte[] payload) {
      int k = ModulusLength();
      // Eleven bytes go to 00 01, at least eight FF bytes and the 00 separator. A 256-byte key
      // takes up to 245 bytes.
      if (payload.Length > k - 11) throw new CryptographicException("RSA error: the data is too long for the key.");
      // Byte 0 and the separator before the payload stay zero from array creation.
      byte[] em = new byte[k];
      em[1] = 1;
      for (int i = 2; i < k - payload.Length - 1; i++) em[i] = 0xff;
      Array.Copy(payload, 0, em, k - payload.Length, payload.Length);
      return em;
    }

    private static byte[] Mgf1(string hashAlgorithm, byte[] seed, int length) {
      byte[] mask = new byte[length];
      int done = 0;
      // Each block hashes the seed with a 4-byte big-endian counter. A 223-byte mask over SHA-256
      // takes seven blocks, and the last one is cut to 31 bytes.
      for (uint counter = 0; done < length; counter++) {
        byte[] c = { (byte)(counter >> 24), (byte)(counter >> 16), (byte)(counter >> 8), (byte)counter };
        byte[] block = Hash(hashAlgorithm, StringHelper.Concat(seed, c));
        int n = Math.Min(block.Length, length - done);
        Array.Copy(block, 0, mask, done, n);
        done += n;
      }
      return mask;
    }

    private static string OrDefault(string name, string fallback) { return string.IsNullOrEmpty(name) ? fallback : name; }

    public byte[] SignHash(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength) {
      if (!usePss) return PrivateOperation(Pkcs1Block(StringHelper.Concat(DigestInfoPrefix(hashAlgorithm ?? ""), hash)));
      string mgf = OrDefault(mgfHashAlgorithm, hashAlgorithm);
      // A negative salt length means a salt as long as the hash.
      int sLen = saltLength < 0 ? hash.Length : saltLength;
      // emBits is one less than the modulus bits, so the encoded value stays below the modulus.
      // For 2048 bits, emLen is 256.
      int emBits = ModulusBits() - 1;
      int emLen = (emBits + 7) / 8;
      if (emLen < hash.Length + sLen + 2) throw new CryptographicException("RSA error: the key is too short for this PSS signature.");
      byte[] salt = RandomBytes(sLen);
      // The hashed message is eight zero bytes, the hash, then the salt.
      byte[] h = Hash(hashAlgorithm, StringHelper.Concat(StringHelper.Concat(new byte[8], hash), salt));
      // DB is zero padding, 01, then the salt. With emLen 256 and SHA-256 it is 223 bytes, and the
      // 01 sits at index 190 for a 32-byte salt.
      byte[] db = new byte[emLen - h.Length - 1];
      db[db.Length - sLen - 1] = 1;
      Array.Copy(salt, 0, db, db.Length - sLen, sLen);
      byte[] mask = Mgf1(mgf, h, db.Length);
      for (int i = 0; i < db.Length; i++) db[i] ^= mask[i];
      // The top 8*emLen - emBits bits are cleared, which is one bit for a 2048-bit key.
      db[0] &= (byte)(0xff >> (8 * emLen - emBits));
      byte[] em = StringHelper.Concat(StringHelper.Concat(db, h), new byte[] { 0xbc });
      // With a 2049-bit modulus, emLen is 256 but the modulus takes 257 bytes, so one leading zero
      // is added.
      return PrivateOperation(Pad(em, ModulusLength()));
    }

    private static byte[] Pad(byte[] value, int length) {
      if (value.Length >= length) return value;
      byte[] r = new byte[length];
      Array.Copy(value, 0, r, length - value.Length, value.Length);
      return r;
    }

    public bool VerifyHash(byte[] hash, byte[] signature, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool strict) {
      // Malformed signatures return false instead of throwing.
      if (signature == null || signature.Length > ModulusLength()) return false;
      byte[] em;
      try { em = PublicOperation(signature); } catch (CryptographicException) { return false; }
      if (!usePss) {
        byte[] expected = Pkcs1Block(StringHelper.Concat(DigestInfoPrefix(hashAlgorithm ?? ""), hash));
        if (Equal(em, expected)) return true;
        if (strict) return false;
        // Some signers leave out the NULL parameters of the digest algorithm.
        byte[] prefix = DigestInfoPrefix(hashAlgorithm ?? "");
        // RAW or an empty name gives an empty prefix, which has no loose form.
        if (prefix.Length < 4) return false;
        // The prefix ends with 05 00 04 len: drop the 05 00 and shorten both SEQUENCE lengths.
        int nullAt = prefix.Length - 4;
        byte[] loose = new byte[prefix.Length - 2];
        Array.Copy(prefix, 0, loose, 0, nullAt);
        Array.Copy(prefix, nullAt + 2, loose, nullAt, 2);
        loose[1] -= 2; loose[3] -= 2;
        return Equal(em, Pkcs1Block(StringHelper.Concat(loose, hash)));
      }
      string mgf = OrDefault(mgfHashAlgorithm, hashAlgorithm);
      int emBits = ModulusBits() - 1;
      int emLen = (emBits + 7) / 8;
      // With a 2049-bit modulus em has one more byte than emLen. That byte must be zero.
      if (em.Length > emLen) {
        for (int i = 0; i < em.Length - emLen; i++) if (em[i] != 0) return false;
        byte[] t = new byte[emLen];
        Array.Copy(em, em.Length - emLen, t, 0, emLen);
        em = t;
      }
      int hLen = hash.Length;
      if (em[emLen - 1] != 0xbc || emLen < hLen + 2) return false;
      byte[] db = new byte[emLen - hLen - 1];
      byte[] h = new byte[hLen];
      Array.Copy(em, 0, db, 0, db.Length);
      Array.Copy(em, db.Length, h, 0, hLen);
      // Bits above emBits must already be zero before unmasking.
      if ((db[0] & ~(0xff >> (8 * emLen - emBits))) != 0) return false;
      byte[] mask = Mgf1(mgf, h, db.Length);
      for (int i = 0; i < db.Length; i++) db[i] ^= mask[i];
      db[0] &= (byte)(0xff >> (8 * emLen - emBits));
      int one = 0;
      while (one < db.Length && db[one] == 0) one++;
      if (one == db.Length || db[one] != 1) return false;
      int sLen = db.Length - one - 1;
      // The salt length is enforced only when strict and a non-negative length is given. Otherwise
      // any recovered salt is accepted.
      if (saltLength >= 0 && strict && sLen != saltLength) return false;
      byte[] salt = new byte[sLen];
      Array.Copy(db, one + 1, salt, 0, sLen);
      return Equal(h, Hash(hashAlgorithm, StringHelper.Concat(StringHelper.Concat(new byte[8], hash), salt)));
    }

    public byte[] Encrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm) {
      int k = ModulusLength();
      if (!useOaep) {
        if (data.Length > k - 11) throw new CryptographicException("RSA error: the data is too long for the key.");
        byte[] em = new byte[k];
        em[1] = 2;
        // The check above keeps the padding at least eight bytes. Non-zero bytes make the first
        // zero after index 2 mark the message.
        byte[] ps = new byte[k - data.Length - 3];
        lock (Random) Random.GetNonZeroBytes(ps);
        Array.Copy(ps, 0, em, 2, ps.Length);
        Array.Copy(data, 0, em, k - data.Length, data.Length);
        return PublicOperation(em);
      }
      // OAEP defaults to SHA1, the mask hash defaults to the label hash, and a null label is
      // hashed as empty.
      string hashName = OrDefault(hashAlgorithm, "SHA1");
      string mgf = OrDefault(mgfHashAlgorithm, hashName);
      byte[] lHash = Hash(hashName, label ?? new byte[0]);
      int hLen = lHash.Length;
      // With SHA-1 and a 256-byte key, at most 214 bytes fit.
      if (data.Length > k - 2 * hLen - 2) throw new CryptographicException("RSA error: the data is too long for the key.");
      byte[] db = new byte[k - hLen - 1];
      Array.Copy(lHash, db, hLen);
      db[db.Length - data.Length - 1] = 1;
      Array.Copy(data, 0, db, db.Length - data.Length, data.Length);
      byte[] seed = RandomBytes(hLen);
      byte[] dbMask = Mgf1(mgf, seed, db.Length);
      for (int i = 0; i < db.Length; i++) db[i] ^= dbMask[i];
      byte[] seedMask = Mgf1(mgf, db, hLen);
      for (int i = 0; i < hLen; i++) seed[i] ^= seedMask[i];
      // The block is a zero byte, the masked seed and the masked DB, k bytes in all.
      return PublicOperation(StringHelper.Concat(StringHelper.Concat(new byte[1], seed), db));
    }

    public byte[] Decrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm) {
      byte[] em = PrivateOperation(data);
      if (!useOaep) {
        if (em[0] != 0 || em[1] != 2) throw new CryptographicException("RSA error: decryption failed.");
        int zero = Array.IndexOf(em, (byte)0, 2);
        // A zero before index 10 means fewer than eight padding bytes.
        if (zero < 10) throw new CryptographicException("RSA error: decryption failed.");
        // A zero in the last byte gives an empty message.
        byte[] m = new byte[em.Length - zero - 1];
        Array.Copy(em, zero + 1, m, 0, m.Length);
        return m;
      }
      string hashName = OrDefault(hashAlgorithm, "SHA1");
      string mgf = OrDefault(mgfHashAlgorithm, hashName);
      byte[] lHash = Hash(hashName, label ?? new byte[0]);
      int hLen = lHash.Length;
      if (em[0] != 0) throw new CryptographicException("RSA error: decryption failed.");
      byte[] seed = new byte[hLen];
      byte[] db = new byte[em.Length - hLen - 1];
      Array.Copy(em, 1, seed, 0, hLen);
      Array.Copy(em, 1 + hLen, db, 0, db.Length);
      byte[] seedMask = Mgf1(mgf, db, hLen);
      for (int i = 0; i < hLen; i++) seed[i] ^= seedMask[i];
      byte[] dbMask = Mgf1(mgf, seed, db.Length);
      for (int i = 0; i < db.Length; i++) db[i] ^= dbMask[i];
      for (int i = 0; i < hLen; i++) if (db[i] != lHash[i]) throw new CryptographicException("RSA error: decryption failed.");
      // The search for the 01 marker starts after the label hash.
      int one = hLen;
      while (one < db.Length && db[one] == 0) one++;
      if (one == db.Length || db[one] != 1) throw new CryptographicException("RSA error: decryption failed.");
      byte[] result = new byte[db.Length - one - 1];
      Array.Copy(db, one + 1, result, 0, result.Length);
      return result;
    }

    /// <summary>
    /// Every byte is compared; there is no early exit on the first difference.
    /// </summary>
    private static bool Equal(byte[] a, byte[] b) {
      if (a.Length != b.Length) return false;
      int diff = 0;
      for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
      return diff == 0;
    }
  }
}
