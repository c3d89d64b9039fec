// The security parameters of one TLS handshake of TlsConnection: versions, randoms, secrets, the two
// record states, the key exchange, and the PRF, transcript hash and signature work that rest on them.
using System;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class TlsSessionState {
    public bool Y = true;                 // client side
    public short jtj;                     // negotiated version
    public short jtk;                     // highest version offered
    public int jtp = 0;                   // transcript hash: 0 MD5SHA1, 1 SHA256, 2 SHA384
    public byte[] jtl = null;             // session id
    public byte[] jtm;                    // master secret
    public byte[] jtn;                    // client random
    public byte[] i;                      // server random
    public NativeCertificate jto = null;  // peer certificate
    public NativeCertificate jtq;         // local certificate
    public RecordProtocol jtu = new RecordProtocol();  // reading side
    public RecordProtocol jtv = new RecordProtocol();  // writing side
    public KeyExchangeState2 jtt;
    public bool jti;                      // a certificate was requested
    public bool juc;                      // HelloRetryRequest sent or received
    public int S;                         // group the HelloRetryRequest asks for
    public byte[] r;                      // HelloRetryRequest cookie
    public byte[] j;                      // certificate_request_context
    public int jua;                       // peer's signature scheme (TLS 1.3)
    public int jub;                       // own signature scheme (TLS 1.3)
    public byte[] K;                      // PSK
    public byte[] jtw;                    // resumption master secret
    public byte[] jtx;                    // exporter master secret
    public byte[] g, jty, jtz, x;         // client key, client IV, server key, server IV (TLS 1.3)
    private bool hasRsaParameters = false;
    private RSAParameters rsaParameters;

    private static readonly object exportKeyLock = new object();
    private static bool exportKeyCreated = false;
    private static RSAParameters exportRsaParameters;

    public bool h() { return jtj == 768; }
    public bool e() { return jtj >= 769; }
    public bool k() { return jtj >= 770; }
    public bool P() { return jtj == 771; }
    public bool I() { return Q(jtj); }
    public static bool Q(int version) { return version == 772; }
    public bool V() { return jtu.IsReset(); }
    public bool D() { return jtv.IsReset(); }

    /// <summary>The suite of the writing side when sending, else of the reading side.</summary>
    public CipherSuiteNames a(bool sending) { return sending ? jtv.Cipher : jtu.Cipher; }

    public void V(RSAParameters parameters) {
      rsaParameters = parameters;
      hasRsaParameters = true;
    }

    /// <summary>Strength of the key exchange in bits.</summary>
    public int N() {
      if (jtt != null) return jtt.Bits();
      if (b()) return 512;
      try {
        RSAParameters parameters = RsaParameters(Y ? jto : jtq, Y);
        return parameters.Modulus.Length * 8;
      } catch (Exception) {
        return 0;
      }
    }

    // Keys, IVs and MAC keys arrive as (client, server); each goes to the side that uses it.
    public void h(byte[] key, byte[] iv) { (Y ? jtv : jtu).AddDataWithNonce(key, iv); }
    public void e(byte[] key, byte[] iv) { (Y ? jtu : jtv).AddDataWithNonce(key, iv); }
    public void U(byte[] clientMacKey, byte[] serverMacKey) {
      (Y ? jtv : jtu).AddData(clientMacKey);
      (Y ? jtu : jtv).AddData(serverMacKey);
    }
    public void k(byte[] clientIv, byte[] serverIv) {
      (Y ? jtv : jtu).SetKeyMaterial(clientIv);
      (Y ? jtu : jtv).SetKeyMaterial(serverIv);
    }

    /// <summary>Picks the transcript hash and PRF from the version and the suite's hash.</summary>
    public void M() {
      if (jtj >= 771) jtp = jtu.Cipher != null && jtu.Cipher.Af() == "SHA384" ? 2 : 1;
      else jtp = 0;
    }

    public byte[] k(byte[] data) {
      switch (jtp) {
        case 2: return CryptoFactory.CreateHash("SHA384").ComputeHash(data);
        case 1: return CryptoFactory.CreateHash("SHA256").ComputeHash(data);
        default: return CryptoFactory.CreateHash("MD5SHA1").ComputeHash(data);
      }
    }

    /// <summary>The content a TLS 1.3 CertificateVerify signs (RFC 8446 4.4.3), hashed unless the scheme is EdDSA.</summary>
    public byte[] P(byte[] messages, bool local) {
      ByteReader content = new ByteReader();
      for (int index = 0; index < 64; index++) content.Va(32);
      bool server = Y ? !local : local;
      content.e(server ? TlsUtilities.ServerCertificateVerifyContext : TlsUtilities.ClientCertificateVerifyContext);
      content.Va(0);
      content.e(k(messages));
      int scheme = local ? jub : jua;
      if (scheme == 0x807 || scheme == 0x808) return content.I();
      return CryptoFactory.CreateHash(TlsUtilities.GetHashAlgorithmName(scheme)).ComputeHash(content.I());
    }

    /// <summary>The Finished label (SSL 3.0: sender) of this side (local) or the peer.</summary>
    public byte[] J(bool local) {
      bool client = Y == local;
      if (h()) return client ? TlsUtilities.ClientSenderTag : TlsUtilities.ServerSenderTag;
      return client ? TlsUtilities.ClientFinishedLabel : TlsUtilities.ServerFinishedLabel;
    }

    /// <summary>Takes the other state's session values; the record states stay.</summary>
    public void f(TlsSessionState other) {
      jtn = other.jtn;
      i = other.i;
      jtm = other.jtm;
      jtl = other.jtl;
      jtj = other.jtj;
      jtp = other.jtp;
      jto = other.jto;
      jtq = other.jtq;
      rsaParameters = other.rsaParameters;
      hasRsaParameters = other.hasRsaParameters;
    }

    /// <summary>An export suite with a local RSA key over 512 bits: the key exchange uses a temporary 512-bit key.</summary>
    public bool b() {
      if (jtu.Cipher == null || !jtu.Cipher.AB()) return false;
      if (jtq == null) return true;
      try {
        return RsaParameters(jtq, false).Modulus.Length * 8 > 512;
      } catch (CryptographicException) {
        return true;
      }
    }

    public static RSAParameters a() {
      lock (exportKeyLock) {
        if (!exportKeyCreated) {
          using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(512)) exportRsaParameters = rsa.ExportParameters(true);
          exportKeyCreated = true;
        }
      }
      return exportRsaParameters;
    }

    public byte[] h(byte[] secret, byte[] label, byte[] seed, int length) {
      return e(secret, label.Length != 0 ? TlsUtilities.Concat(label, seed) : seed, length);
    }

    public byte[] e(byte[] secret, byte[] seed, int length) {
      if (h()) return KeyDerivation2.DeriveKeyPkcs12(secret, seed, length);
      if (jtp == 1) return KeyDerivation2.DeriveKeySha256(secret, seed, length);
      if (jtp == 2) return KeyDerivation2.DeriveKeySha384(secret, seed, length);
      return KeyDerivation2.DeriveKeyTls(secret, seed, length);
    }

    /// <summary>RSA key exchange: encrypts the pre-master secret to the peer's key.</summary>
    public void I(byte[] secret, ByteReader output) {
      if (jto.GetKeyAlgorithmId() != 1) throw new EngineException(278, "Public Key Encryption only supported with RSA certificates");
      byte[] encrypted;
      using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
        rsa.ImportParameters(RsaParameters(jto, true));
        encrypted = rsa.Encrypt(secret, false);
      }
      if (e()) output.VB(encrypted.Length);
      output.e(encrypted);
    }

    public byte[] L(byte[] encrypted) {
      if (jtq.GetKeyAlgorithmId() != 1) throw new EngineException(278, "Public Key Encryption only supported with RSA certificates");
      using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
        rsa.ImportParameters(b() ? a() : RsaParameters(jtq, false));
        return N(rsa.Decrypt(encrypted, false));
      }
    }

    private static bool IsPss(int scheme) { return (scheme >= 0x804 && scheme <= 0x806) || (scheme >= 0x809 && scheme <= 0x80b); }

    // Below TLS 1.3 the signature schemes picked from the hello extension stay PKCS#1 v1.5.
    public bool k(byte[] hash, byte[] signature, string hashName) { return e(hash, signature, hashName, I() && IsPss(jua)); }

    /// <summary>Checks the peer's signature over a hash (EdDSA: over the content).</summary>
    public bool e(byte[] hash, byte[] signature, string hashName, bool pss) {
      object key = SshTransportBase.GetKeyParameters(jto, true);
      if (key is RSAParameters) {
        CryptoDispatcher rsa = new CryptoDispatcher();
        rsa.CreateRsaFromParameters((RSAParameters)key);
        string digest = hashName == "MD5SHA1" ? "" : hashName;
        return rsa.VerifyRsaHashWithPadding(hash, signature, digest, pss, digest, -1, true);
      }
      if (key is DSAParameters) {
        using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider()) {
          dsa.ImportParameters((DSAParameters)key);
          return dsa.VerifySignature(hash, FromDer(signature, 20));
        }
      }
      CipherKey curveKey = (CipherKey)key;
      CurveKeyProvider provider = new CurveKeyProvider();
      provider.ImportKey(curveKey);
      if (curveKey.IsEdwardsCurve()) return provider.Verify(hash, signature);
      return provider.Verify(hash, FromDer(signature, (curveKey.iux.Length)));
    }

    /// <summary>Signs a handshake hash with the local key, in the version's hash (TLS 1.3: the scheme's).</summary>
    public byte[] W(byte[] hash) {
      string hashName = jtp == 1 ? "SHA256" : jtp == 2 ? "SHA384" : "MD5SHA1";
      if (I()) hashName = TlsUtilities.GetHashAlgorithmName(jub);
      object key = SshTransportBase.GetKeyParameters(jtq, false);
      if (key == null) throw new CryptographicException("Unable to sign data (No private keys)");
      if (key is RSAParameters) {
        CryptoDispatcher rsa = new CryptoDispatcher();
        rsa.CreateRsaFromParameters(hasRsaParameters && b() ? rsaParameters : (RSAParameters)key);
        // MD5SHA1 (TLS 1.0/1.1) is signed without a DigestInfo.
        string digest = hashName == "MD5SHA1" ? "" : hashName;
        return rsa.SignRsaHash(hash, digest, I() && IsPss(jub), digest, -1);
      }
      if (key is DSAParameters) {
        using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider()) {
          dsa.ImportParameters((DSAParameters)key);
          return ToDer(dsa.CreateSignature(hash));
        }
      }
      CipherKey curveKey = (CipherKey)key;
      CurveKeyProvider provider = new CurveKeyProvider();
      provider.ImportKey(curveKey);
      byte[] signature = provider.Sign(hash);
      return curveKey.IsEdwardsCurve() ? signature : ToDer(signature);
    }

    public static byte[] N(byte[] value) {
      if (value.Length > 0 && value[0] == 0) {
        byte[] result = new byte[value.Length - 1];
        Array.Copy(value, 1, result, 0, result.Length);
        return result;
      }
      return value;
    }

    private static RSAParameters RsaParameters(NativeCertificate certificate, bool publicOnly) {
      if (certificate == null) throw new CryptographicException("Have no Certificate to get keys from");
      object key = SshTransportBase.GetKeyParameters(certificate, publicOnly);
      if (!(key is RSAParameters)) throw new CryptographicException("The certificate has no RSA key.");
      return (RSAParameters)key;
    }

    // DSA/ECDSA signatures: r || s (each half fixed size) <-> DER SEQUENCE { INTEGER r, INTEGER s }.
    private static byte[] ToDer(byte[] signature) {
      int half = signature.Length / 2;
      byte[] r = DerInteger(signature, 0, half), s = DerInteger(signature, half, half);
      ByteReader der = new ByteReader();
      der.Va(0x30);
      DerLength(der, r.Length + s.Length);
      der.e(r);
      der.e(s);
      return der.I();
    }

    private static byte[] DerInteger(byte[] data, int offset, int length) {
      while (length > 1 && data[offset] == 0) { offset++; length--; }
      bool pad = (data[offset] & 0x80) != 0;
      ByteReader item = new ByteReader();
      item.Va(2);
      DerLength(item, length + (pad ? 1 : 0));
      if (pad) item.Va(0);
      item.e(data, offset, length);
      return item.I();
    }

    private static void DerLength(ByteReader output, int length) {
      if (length >= 128) output.Va(0x81);
      output.Va(length);
    }

    private static byte[] FromDer(byte[] der, int half) {
      if (der.Length < 2 || der[0] != 0x30) return der;
      int position = der[1] == 0x81 ? 3 : 2;
      byte[] result = new byte[half * 2];
      for (int part = 0; part < 2; part++) {
        int length = der[position + 1];
        position += 2;
        while (length > half) { position++; length--; }
        Array.Copy(der, position, result, part * half + half - length, length);
        position += length;
      }
      return result;
    }
  }
}
