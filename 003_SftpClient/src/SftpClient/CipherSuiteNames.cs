// The TLS cipher-suite engine of TlsConnection and the RecordProtocol: the suite table
// (SSL 3.0 to TLS 1.3), suite choice, one direction's record cipher and MAC, and the TLS 1.3 HKDF.
using System;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class CipherSuiteNames {
    // Key exchange ids (C()): 0 TLS 1.3, 1 RSA, 2 RSA_EXPORT, 3 DH_DSS, 4 DH_RSA, 5 DHE_DSS, 6 DHE_RSA,
    // 7 DH_anon, 8 DHE_DSS_EXPORT, 9 DHE_RSA_EXPORT, 10 DH_anon_EXPORT, 11 ECDHE_ECDSA,
    // 12 ECDHE_RSA, 13 ECDH_ECDSA, 14 ECDH_RSA, 15 ECDH_anon.
    private static readonly string[] KeyExchangeNames = { "", "RSA", "RSA_EXPORT", "DH_DSS", "DH_RSA", "DHE_DSS", "DHE_RSA", "DH_anon", "DHE_DSS_EXPORT", "DHE_RSA_EXPORT", "DH_anon_EXPORT", "ECDHE_ECDSA", "ECDHE_RSA", "ECDH_ECDSA", "ECDH_RSA", "ECDH_anon" };

    private sealed class Suite {
      /// <summary>
      /// Version uses the wire encoding: 772 is TLS 1.3, 771 TLS 1.2, 770 TLS 1.1. KeyLength below
      /// FinalKeyLength marks an export suite: RC4_40 takes 5 key bytes and ends with 16.
      /// </summary>
      public int Id, KeyExchange, KeyLength, FinalKeyLength, IvLength, Version;
      public string Name, Cipher, Hash;
      public bool Aead;
      public Suite(int id, string name, int keyExchange, string cipher, int keyLength, int finalKeyLength, int ivLength, string hash, bool aead, int version) {
        Id = id; Name = name; KeyExchange = keyExchange; Cipher = cipher; KeyLength = keyLength; FinalKeyLength = finalKeyLength;
        IvLength = ivLength; Hash = hash; Aead = aead; Version = version;
      }
    }

    // In order of preference. Version is the highest protocol version the suite runs on.
    private static readonly Suite[] Suites = {
      new Suite(0x1302, "TLS_AES_256_GCM_SHA384", 0, "AES", 32, 32, 12, "SHA384", true, 772),
      new Suite(0x1301, "TLS_AES_128_GCM_SHA256", 0, "AES", 16, 16, 12, "SHA256", true, 772),
      new Suite(0xC02C, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384", 11, "AES", 32, 32, 12, "SHA384", true, 771),
      new Suite(0xC02B, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256", 11, "AES", 16, 16, 12, "SHA256", true, 771),
      new Suite(0xC030, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", 12, "AES", 32, 32, 12, "SHA384", true, 771),
      new Suite(0xC02F, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", 12, "AES", 16, 16, 12, "SHA256", true, 771),
      new Suite(0xC024, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384", 11, "AES", 32, 32, 16, "SHA384", false, 771),
      new Suite(0xC023, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256", 11, "AES", 16, 16, 16, "SHA256", false, 771),
      new Suite(0xC028, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384", 12, "AES", 32, 32, 16, "SHA384", false, 771),
      new Suite(0xC027, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256", 12, "AES", 16, 16, 16, "SHA256", false, 771),
      new Suite(0xC00A, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA", 11, "AES", 32, 32, 16, "SHA1", false, 771),
      new Suite(0xC009, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA", 11, "AES", 16, 16, 16, "SHA1", false, 771),
      new Suite(0xC014, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA", 12, "AES", 32, 32, 16, "SHA1", false, 771),
      new Suite(0xC013, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA", 12, "AES", 16, 16, 16, "SHA1", false, 771),
      new Suite(0xC012, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA", 12, "3DES", 24, 24, 8, "SHA1", false, 771),
      new Suite(0x009F, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 6, "AES", 32, 32, 12, "SHA384", true, 771),
      new Suite(0x009E, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 6, "AES", 16, 16, 12, "SHA256", true, 771),
      new Suite(0x006B, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 6, "AES", 32, 32, 16, "SHA256", false, 771),
      new Suite(0x0067, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 6, "AES", 16, 16, 16, "SHA256", false, 771),
      new Suite(0x0039, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 6, "AES", 32, 32, 16, "SHA1", false, 771),
      new Suite(0x0033, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 6, "AES", 16, 16, 16, "SHA1", false, 771),
      new Suite(0x0038, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 5, "AES", 32, 32, 16, "SHA1", false, 771),
      new Suite(0x0032, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 5, "AES", 16, 16, 16, "SHA1", false, 771),
      new Suite(0x0016, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 6, "3DES", 24, 24, 8, "SHA1", false, 771),
      new Suite(0x0013, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 5, "3DES", 24, 24, 8, "SHA1", false, 771),
      new Suite(0xC005, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA", 13, "AES", 32, 32, 16, "SHA1", false, 771),
      new Suite(0xC004, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA", 13, "AES", 16, 16, 16, "SHA1", false, 771),
      new Suite(0xC00F, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA", 14, "AES", 32, 32, 16, "SHA1", false, 771),
      new Suite(0xC00E, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA", 14, "AES", 16, 16, 16, "SHA1", false, 771),
      new Suite(0x009D, "TLS_RSA_WITH_AES_256_GCM_SHA384", 1, "AES", 32, 32, 12, "SHA384", true, 771),
      new Suite(0x009C, "TLS_RSA_WITH_AES_128_GCM_SHA256", 1, "AES", 16, 16, 12, "SHA256", true, 771),
      new Suite(0x003D, "TLS_RSA_WITH_AES_256_CBC_SHA256", 1, "AES", 32, 32, 16, "SHA256", false, 771),
      new Suite(0x003C, "TLS_RSA_WITH_AES_128_CBC_SHA256", 1, "AES", 16, 16, 16, "SHA256", false, 771),
      new Suite(0x0035, "TLS_RSA_WITH_AES_256_CBC_SHA", 1, "AES", 32, 32, 16, "SHA1", false, 771),
      new Suite(0x002F, "TLS_RSA_WITH_AES_128_CBC_SHA", 1, "AES", 16, 16, 16, "SHA1", false, 771),
      new Suite(0x000A, "TLS_RSA_WITH_3DES_EDE_CBC_SHA", 1, "3DES", 24, 24, 8, "SHA1", false, 771),
      new Suite(0x0005, "TLS_RSA_WITH_RC4_128_SHA", 1, "RC4", 16, 16, 0, "SHA1", false, 771),
      new Suite(0x0004, "TLS_RSA_WITH_RC4_128_MD5", 1, "RC4", 16, 16, 0, "MD5", false, 771),
      new Suite(0x0003, "TLS_RSA_EXPORT_WITH_RC4_40_MD5", 2, "RC4", 5, 16, 0, "MD5", false, 770),
      new Suite(0xC018, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA", 15, "AES", 16, 16, 16, "SHA1", false, 771),
      new Suite(0x0034, "TLS_DH_anon_WITH_AES_128_CBC_SHA", 7, "AES", 16, 16, 16, "SHA1", false, 771),
    };

    // SSL 3.0 MAC and Finished pads: pad_1 (0x36) and pad_2 (0x5c), 48 bytes for MD5, 40 for SHA-1.
    public static readonly byte[] B = Pad(0x36, 48);
    public static readonly byte[] s = Pad(0x5c, 48);
    public static readonly byte[] juq = Pad(0x36, 40);
    public static readonly byte[] p = Pad(0x5c, 40);

    private readonly Suite suite;
    private readonly bool encrypt;
    private byte[] macKey = new byte[0];
    private byte[] key = new byte[0];
    private byte[] fixedIv = new byte[0];
    /// <summary>
    /// Cached for the non-AEAD suites and reused for every record; only h(value, iv) drops it.
    /// </summary>
    private CryptoDispatcher cipher;
    private byte[] aeadNonce, aeadData, aeadTag;

    private CipherSuiteNames(Suite suite, bool encrypt) {
      this.suite = suite;
      this.encrypt = encrypt;
    }

    private static byte[] Pad(byte value, int length) {
      byte[] pad = new byte[length];
      for (int index = 0; index < length; index++) pad[index] = value;
      return pad;
    }

    private static Suite Find(int id) {
      foreach (Suite entry in Suites) if (entry.Id == id) return entry;
      return null;
    }

    /// <summary>The suite with this id; encrypt false keeps the records in plain text (MAC only).</summary>
    public static CipherSuiteNames U(int id, bool encrypt) {
      // An unknown id throws 278, such as "Unsupported cipher suite: 0x00FF"; e names that
      // renegotiation id, but it has no table entry.
      Suite entry = Find(id);
      if (entry == null) throw new EngineException(278, "Unsupported cipher suite: 0x" + id.ToString("X4"));
      return new CipherSuiteNames(entry, encrypt);
    }

    /// <summary>A fresh engine of the same suite (no keys).</summary>
    public CipherSuiteNames y(bool encrypt) {
      return new CipherSuiteNames(suite, encrypt);
    }

    public static string e(int id) {
      if (id == 0x00FF) return "TLS_EMPTY_RENEGOTIATION_INFO_SCSV";
      Suite entry = Find(id);
      return entry != null ? entry.Name : "Unknown cipher suite (0x" + id.ToString("X4") + ")";
    }

    public override string ToString() { return suite.Name; }
    public int Ay() { return suite.Id; }
    public string AP() { return suite.Name; }
    public string V() { return suite.Cipher; }
    public int C() { return suite.KeyExchange; }
    /// <summary>
    /// TLS 1.3 suites (key exchange 0) give "".
    /// </summary>
    public string k() { return suite.KeyExchange == 0 ? "" : KeyExchangeNames[suite.KeyExchange]; }
    public int AI() { return suite.Version; }
    /// <summary>Key material length taken from the key block.</summary>
    public int P() { return suite.KeyLength; }
    /// <summary>Final key length of an export suite.</summary>
    public int y() { return suite.FinalKeyLength; }
    /// <summary>IV length: the block size of a CBC cipher, 0 for RC4, the nonce length of an AEAD suite.</summary>
    public int t() { return suite.IvLength; }
    /// <summary>MAC (and handshake hash) length.</summary>
    public int I() { return CryptoFactory.CreateHash(suite.Hash).HashSize / 8; }
    /// <summary>
    /// GCM tag length in bytes, used by the AEAD cipher and by the placeholder tag in I.
    /// </summary>
    public int z() { return 16; }
    /// <summary>
    /// AEAD nonce length in bytes, the same as IvLength of the GCM suites.
    /// </summary>
    public int Ah() { return 12; }
    public string AV() { return suite.Hash; }
    public string Af() { return suite.Hash; }
    public bool AR() { return suite.Aead; }
    public bool AA() { return suite.IvLength == 0; }
    /// <summary>
    /// True only for export suites, which take less key material than the final key: 5 against 16
    /// for RC4_40.
    /// </summary>
    public bool AB() { return suite.KeyLength < suite.FinalKeyLength; }
    /// <summary>
    /// The key exchanges for which R requires an RSA certificate (key type 1).
    /// </summary>
    public bool AC() { int x = suite.KeyExchange; return x == 1 || x == 2 || x == 4 || x == 6 || x == 9 || x == 12 || x == 14; }
    /// <summary>
    /// Anonymous key exchanges, which R refuses when a client certificate is required.
    /// </summary>
    public bool At() { int x = suite.KeyExchange; return x == 7 || x == 10 || x == 15; }
    /// <summary>
    /// Relies on the elliptic-curve key exchanges having the ids 11 to 15.
    /// </summary>
    public bool Aq() { return suite.KeyExchange >= 11; }
    public bool Am() { return suite.KeyExchange == 13 || suite.KeyExchange == 14; }
    public byte[] AW() { return macKey; }
    /// <summary>
    /// SSL 3.0 MAC pads: the 48-byte ones for MD5, the 40-byte ones for every other hash.
    /// </summary>
    public byte[] Ao() { return suite.Hash == "MD5" ? B : juq; }
    public byte[] AS() { return suite.Hash == "MD5" ? s : p; }
    public byte[] h() { return key; }
    public byte[] N() { return fixedIv; }

    public static bool b(int id) {
      Suite entry = Find(id);
      return entry != null && entry.KeyExchange >= 11;
    }

    public static bool X(int[] ids) {
      foreach (int id in ids) if (b(id)) return true;
      return false;
    }

    /// <summary>The HMAC name for a hash name.</summary>
    public static string o(string hash) { return "hmac" + hash.ToLowerInvariant(); }

    /// <summary>Sets the MAC key.</summary>
    public void h(byte[] value) { macKey = value; }

    /// <summary>Sets the implicit (fixed) part of the AEAD nonce.</summary>
    public void P(byte[] value) { fixedIv = value; }

    /// <summary>Keys the cipher; the direction is fixed by the first I or L call.</summary>
    public void h(byte[] value, byte[] iv) {
      key = value;
      // An AEAD suite ignores iv and keeps the fixed part set by P(byte[]); the cached cipher is
      // dropped, so the next record builds one with the new key.
      fixedIv = suite.Aead ? fixedIv : iv;
      cipher = null;
    }

    /// <summary>The MAC of data under the MAC key.</summary>
    public byte[] C(byte[] data) {
      return CryptoDispatcher.ComputeHmac(o(suite.Hash), macKey, data);
    }

    /// <summary>Nonce, additional data and (to decrypt) tag of the next AEAD record.</summary>
    public void W(byte[] nonce, byte[] additionalData, byte[] tag) {
      aeadNonce = nonce;
      aeadData = additionalData;
      aeadTag = tag;
    }

    private CryptoDispatcher Cipher(bool decrypt) {
      if (suite.Aead) {
        CryptoDispatcher aead = new CryptoDispatcher();
        aead.CreateSymmetricProvider("aes-gcm", key, aeadNonce, decrypt, CipherMode.ECB, PaddingMode.None);
        aead.SetInitializationVector(aeadNonce, z(), aeadData);
        return aead;
      }
      if (cipher == null) {
        cipher = new CryptoDispatcher();
        CipherMode mode = suite.Cipher == "RC4" ? CipherMode.ECB : CipherMode.CBC;
        cipher.CreateSymmetricProvider(suite.Cipher.ToLowerInvariant(), key, fixedIv ?? new byte[0], decrypt, mode, PaddingMode.None);
      }
      return cipher;
    }

    /// <summary>Encrypts one record's payload (AEAD: returns ciphertext and tag).</summary>
    public byte[] I(byte[] data) {
      // Without encryption an AEAD record still gets 16 zero bytes where the tag goes, so its
      // length matches an encrypted one.
      if (!encrypt) return suite.Aead ? StringHelper.Concat(data, new byte[z()]) : data;
      if (suite.Aead) return Cipher(false).EncryptFinalBlock(data, 0, data.Length, true);
      return Cipher(false).EncryptBlocks(data, 0, data.Length, false);
    }

    /// <summary>Decrypts one record's payload (AEAD: checks the tag given to W).</summary>
    public byte[] L(byte[] data) {
      if (!encrypt) return data;
      if (suite.Aead) {
        // The tag goes after the ciphertext, the order DecryptFinalBlock takes them in; a null tag
        // leaves the data alone.
        byte[] sealedData = StringHelper.Concat(data, aeadTag ?? new byte[0]);
        return Cipher(true).DecryptFinalBlock(sealedData, 0, sealedData.Length, true);
      }
      return Cipher(true).DecryptBlocks(data, 0, data.Length, false);
    }

    // TLS 1.3 key schedule (RFC 8446 7.1, RFC 5869).
    /// <summary>HKDF-Extract(salt, input key material).</summary>
    public static byte[] L(string hash, byte[] salt, byte[] inputKey) {
      // A missing salt becomes hash-length zero bytes: 32 for SHA256, 48 for SHA384.
      if (salt == null || salt.Length == 0) salt = new byte[CryptoFactory.CreateHash(hash).HashSize / 8];
      return CryptoDispatcher.ComputeHmac(o(hash), salt, inputKey ?? new byte[0]);
    }

    /// <summary>HKDF-Expand-Label(secret, label, context, length); prefix replaces "tls13 " when not empty.</summary>
    public static byte[] y(string hash, byte[] secret, byte[] label, byte[] context, int length, byte[] prefix) {
      byte[] fullLabel = StringHelper.Concat(prefix != null && prefix.Length > 0 ? prefix : StringHelper.Ay("tls13 "), label);
      ByteReader info = new ByteReader();
      // info holds the output length, then the length and bytes of the label and of the context;
      // context must not be null.
      info.VB(length);
      info.Va(fullLabel.Length);
      info.e(fullLabel);
      info.Va(context.Length);
      info.e(context);
      byte[] infoBytes = info.I();
      byte[] output = new byte[length];
      byte[] block = new byte[0];
      // Each block is HMAC(secret, previous block || info || counter), counting from 1. The
      // counter is one byte, so length must stay within 255 blocks (8160 bytes for SHA256). For
      // SHA256 and length 12, a single block is computed and cut to 12 bytes.
      for (int done = 0, counter = 1; done < length; counter++) {
        byte[] input = StringHelper.Concat(StringHelper.Concat(block, infoBytes), new byte[] { (byte)counter });
        block = CryptoDispatcher.ComputeHmac(o(hash), secret, input);
        int count = Math.Min(block.Length, length - done);
        Array.Copy(block, 0, output, done, count);
        done += count;
      }
      return output;
    }

    /// <summary>Derive-Secret(secret, label, transcript hash).</summary>
    public static byte[] TA(string hash, byte[] secret, byte[] label, byte[] transcriptHash, byte[] prefix) {
      // The output is one hash length long.
      return y(hash, secret, label, transcriptHash, CryptoFactory.CreateHash(hash).HashSize / 8, prefix);
    }

    private static bool Allowed(Suite entry, string spec, int maxVersion, int protocolFlags, bool fips) {
      bool tls13 = entry.Version == 772;
      // TLS 1.3 suites need maxVersion 772 and a flag in 12288 (0x3000); the rest need a flag in
      // 4080 (0xFF0).
      if (tls13 && (maxVersion < 772 || (protocolFlags & 12288) == 0)) return false;
      if (!tls13 && (protocolFlags & 4080) == 0) return false;
      // GCM and SHA-256/384 suites run on TLS 1.2 only, so a lower maximum drops them.
      if (!tls13 && maxVersion < 771 && (entry.Aead || entry.Hash == "SHA256" || entry.Hash == "SHA384")) return false;
      // FIPS mode drops the RC4 and MD5 suites; 3DES stays.
      if (fips && (entry.Cipher == "RC4" || entry.Hash == "MD5")) return false;
      return Enabled(entry, spec);
    }

    /// <summary>"*" or "" enables every suite but the anonymous and export ones; else a list of suite names or ciphers (CALG_AES_256, 3DES ...).</summary>
    private static bool Enabled(Suite entry, string spec) {
      string trimmed = spec == null ? "" : spec.Trim();
      if (trimmed.Length == 0 || trimmed == "*") {
        // The default leaves out the RSA_EXPORT and anonymous suites.
        return entry.KeyExchange != 2 && entry.KeyExchange != 7 && entry.KeyExchange != 10 && entry.KeyExchange != 15;
      }
      // Any one item enables the suite. Items are compared after upper-casing the spec.
      foreach (string part in trimmed.ToUpperInvariant().Split(',')) {
        string item = part.Trim();
        if (item.Length == 0) continue;
        if (item == entry.Name) return true;
        // "CALG_AES_256" becomes "AES_256" and matches the AES suites with 32-byte keys; "AES"
        // matches every AES suite.
        if (item.StartsWith("CALG_", StringComparison.Ordinal)) item = item.Substring(5);
        string cipherName = entry.Cipher == "AES" ? "AES_" + (entry.KeyLength * 8) : entry.Cipher;
        if (item == cipherName || (item == "AES" && entry.Cipher == "AES") || (item == "DH_EPHEM" && (entry.KeyExchange == 5 || entry.KeyExchange == 6))
            || (item == "ECDH_EPHEM" && (entry.KeyExchange == 11 || entry.KeyExchange == 12)) || (item == "SHA1" && entry.Hash == "SHA1")
            || (item == "SHA_256" && entry.Hash == "SHA256") || (item == "SHA_384" && entry.Hash == "SHA384") || (item == "MD5" && entry.Hash == "MD5")
            || (item == "RSA_KEYX" && entry.KeyExchange == 1)) return true;
      }
      return false;
    }

    /// <summary>The suites a client offers, in order of preference.</summary>
    public static int[] TY(string spec, int maxVersion, bool allowSmallDhKey, int protocolFlags, bool fips) {
      // The result keeps the table order, not the order of spec.
      CertificateList ids = new CertificateList();
      foreach (Suite entry in Suites) {
        if (Allowed(entry, spec, maxVersion, protocolFlags, fips)) ids.Add(entry.Id);
      }
      int[] result = new int[ids.Count];
      for (int index = 0; index < result.Length; index++) result[index] = (int)ids[index];
      return result;
    }

    /// <summary>The server's choice among the client's suites, or null: the first the certificate, groups, spec and version allow.</summary>
    public static CipherSuiteNames R(int[] offered, NativeCertificate certificate, CertificateList groups, string spec, bool requireClientCert, bool allowSmallDhKey, bool tls13, int version) {
      int keyType = certificate != null ? certificate.GetKeyAlgorithmId() : 0;
      // The client's order decides; the first offered suite that passes is taken.
      foreach (int id in offered) {
        Suite entry = Find(id);
        // A TLS 1.3 handshake picks only TLS 1.3 suites, an older one only the others; unknown ids
        // are skipped.
        if (entry == null || (entry.Version == 772) != tls13) continue;
        if (!Enabled(entry, spec)) continue;
        if (!tls13 && version < 771 && (entry.Aead || entry.Hash == "SHA256" || entry.Hash == "SHA384")) continue;
        int x = entry.KeyExchange;
        if ((x == 7 || x == 10 || x == 15) && requireClientCert) continue;
        // RSA key exchanges need key type 1, DSS ones 2, ECDSA ones 3; no certificate counts as 0
        // and passes none of these.
        if ((x == 1 || x == 2 || x == 4 || x == 6 || x == 9 || x == 12 || x == 14) && keyType != 1) continue;
        if ((x == 3 || x == 5 || x == 8) && keyType != 2) continue;
        if ((x == 11 || x == 13) && keyType != 3) continue;
        // TLS 1.3 suites carry no key exchange id but still need a certificate.
        if (tls13 && certificate == null) continue;
        // Ephemeral elliptic-curve, anonymous ECDH and TLS 1.3 key exchanges need at least one
        // group from the client.
        if ((tls13 || x == 11 || x == 12 || x == 15) && (groups == null || groups.Count == 0)) continue;
        // The chosen engine always encrypts.
        return new CipherSuiteNames(entry, true);
      }
      return null;
    }
  }
}
