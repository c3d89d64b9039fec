using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SftpClient
{
  /// <summary>
  /// The certificate members of CertEncoder that NativeCertificate calls: store types, text forms of
  /// the subjectAltName, extendedKeyUsage and keyUsage extensions, XML export, issuer checks and
  /// chain order.
  /// </summary>
  internal static partial class CertEncoder {
    // Export format of NativeCertificate's GetExportData/GetPrivateKey/GetPublicKey: 1 is XML, else PEM.
    public static int jep = 0;

    // Whether a store type (CertStoreTypes) names a file rather than holding the data.
    public static bool k(int storeType) {
      switch (storeType) {
        case 2: case 4: case 6: case 8: case 11: case 13: case 14: case 16: case 18: case 21: return true;
        default: return false;
      }
    }

    /// <summary>The DER SubjectPublicKeyInfo of a DER certificate.</summary>
    public static byte[] GetSubjectPublicKeyInfo(byte[] der) {
      Asn1Reader reader = new Asn1Reader(der);
      reader.BeginSequence();
      reader.BeginSequence();
      if (reader.PeekTag() == 0xa0) reader.ReadElement();
      for (int i = 0; i < 5; i++) reader.ReadElement();
      return reader.ReadElement();
    }

    private static readonly string[] NameTypes = { "otherName", "email", "DNS", "x400", "dirName", "ediParty", "URI", "IP", "RID" };

    // subjectAltName as text: "DNS:name, IP:1.2.3.4, ...".
    public static string xE(byte[] extension) {
      SubjectAltNameSet names = new SubjectAltNameSet();
      names.Decode(extension);
      StringBuilder text = new StringBuilder();
      for (int i = 0; i < names.GetCount(); i++) {
        GeneralNameEntry entry = (GeneralNameEntry)names.GetElement(i);
        if (text.Length > 0) text.Append(", ");
        text.Append(NameTypes[entry.NameType]).Append(':').Append(entry.Value);
      }
      return text.ToString();
    }

    // The reverse of xE; a name with no type is a DNS name.
    public static SubjectAltNameSet xm(string names) {
      SubjectAltNameSet set = new SubjectAltNameSet();
      foreach (string item in names.Split(',')) {
        string name = item.Trim();
        if (name.Length == 0) continue;
        int type = 2;
        int colon = name.IndexOf(':');
        if (colon > 0) {
          int found = Array.FindIndex(NameTypes, t => string.Equals(t, name.Substring(0, colon).Trim(), StringComparison.OrdinalIgnoreCase));
          if (found >= 0) { type = found; name = name.Substring(colon + 1).Trim(); }
        }
        GeneralNameEntry entry = new GeneralNameEntry();
        entry.tag = 0x80 | type;
        entry.Value = name;
        set.Add(entry);
      }
      return set;
    }

    // extendedKeyUsage as a comma-separated list of OIDs, and back.
    public static string ox(byte[] extension) {
      if (extension == null || extension.Length == 0) return "";
      X509EnhancedKeyUsageExtension eku = new X509EnhancedKeyUsageExtension(new AsnEncodedData(extension), false);
      List<string> oids = new List<string>();
      foreach (Oid oid in eku.EnhancedKeyUsages) oids.Add(oid.Value);
      return string.Join(", ", oids.ToArray());
    }

    public static byte[] oo(string usage) {
      OidCollection oids = new OidCollection();
      foreach (string item in usage.Split(',')) if (item.Trim().Length > 0) oids.Add(new Oid(item.Trim()));
      return new X509EnhancedKeyUsageExtension(oids, false).RawData;
    }

    // keyUsage bits as NativeCertificate.KeyUsageNames, comma-separated, and back.
    public static int oD(byte[] extension) {
      if (extension == null || extension.Length == 0) return 0;
      Asn1BitString bits = new Asn1BitString();
      bits.Decode(extension);
      return StringHelper.Tm(bits.content, 0, bits.content.Length) & 0xFF;
    }

    // The name of a store type (CertStoreTypes without its prefix).
    private static readonly string[] StoreTypeNames = { "User", "Machine", "PFXFile", "PFXBlob", "JKSFile", "JKSBlob",
      "PEMKeyFile", "PEMKeyBlob", "PublicKeyFile", "PublicKeyBlob", "SSHPublicKeyBlob", "P7BFile", "P7BBlob",
      "SSHPublicKeyFile", "PPKFile", "PPKBlob", "XMLFile", "XMLBlob", "JWKFile", "JWKBlob", "SecurityKey",
      "BCFKSFile", "BCFKSBlob", "PKCS11" };
    public static string Dx(int storeType) {
      if (storeType == 99) return "Auto";
      return storeType >= 0 && storeType < StoreTypeNames.Length ? StoreTypeNames[storeType] : storeType.ToString();
    }

    // A key as unencrypted PKCS#8 PEM ("PRIVATE KEY"), its public part as SubjectPublicKeyInfo PEM
    // ("PUBLIC KEY"); RSA and DSA keys.
    public static string Wp(KeyParameterStore key, string password) {
      byte[] algorithm, privateKey;
      if (key.IsRsa()) {
        RSAParameters p = key.ExportRsaPrivateParameters();
        algorithm = Der(0x30, Der(0x06, RsaOidBytes), new byte[] { 5, 0 });
        privateKey = Integers(new byte[] { 0 }, p.Modulus, p.Exponent, p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ);
      } else if (key.IsDsa()) {
        DSAParameters p = key.ExportDsaPrivateParameters();
        algorithm = Der(0x30, Der(0x06, DsaOidBytes), Integers(p.P, p.Q, p.G));
        privateKey = FileCertStore.DerInteger(p.X);
      } else throw new EngineException(288, "Unsupported key type.");
      byte[] info = Der(0x30, FileCertStore.DerInteger(new byte[] { 0 }), algorithm, Der(0x04, privateKey));
      return StringHelper.AI(StringHelper.D(info, "PRIVATE KEY"));
    }

    public static string ov(KeyParameterStore key) {
      return StringHelper.AI(StringHelper.D(Spki(key), "PUBLIC KEY"));
    }

    private static byte[] Spki(KeyParameterStore key) {
      byte[] algorithm, publicKey;
      if (key.IsRsa()) {
        RSAParameters p = key.ExportRsaPublicParameters();
        algorithm = Der(0x30, Der(0x06, RsaOidBytes), new byte[] { 5, 0 });
        publicKey = Integers(p.Modulus, p.Exponent);
      } else if (key.IsDsa()) {
        DSAParameters p = key.ExportDsaPublicParameters();
        algorithm = Der(0x30, Der(0x06, DsaOidBytes), Integers(p.P, p.Q, p.G));
        publicKey = FileCertStore.DerInteger(p.Y);
      } else throw new EngineException(288, "Unsupported key type.");
      return Der(0x30, algorithm, Der(0x03, StringHelper.hl(new byte[] { 0 }, publicKey)));
    }

    private static readonly byte[] RsaOidBytes = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };
    private static readonly byte[] DsaOidBytes = { 0x2A, 0x86, 0x48, 0xCE, 0x38, 0x04, 0x01 };

    private static byte[] Der(int tag, params byte[][] parts) {
      System.IO.MemoryStream body = new System.IO.MemoryStream();
      foreach (byte[] part in parts) body.Write(part, 0, part.Length);
      return FileCertStore.DerTag(tag, body.ToArray());
    }

    private static byte[] Integers(params byte[][] values) {
      byte[][] items = new byte[values.Length][];
      for (int i = 0; i < values.Length; i++) items[i] = FileCertStore.DerInteger(values[i]);
      return Der(0x30, items);
    }

    // A new RSA or DSA key of the given size.
    public static KeyParameterStore LG(string algorithm, int keyLength) {
      KeyParameterStore key = new KeyParameterStore();
      if (StringHelper.hF("DSA", algorithm)) {
        using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider(keyLength)) { key.KeyType = 2; key.DsaParameters = dsa.ExportParameters(true); }
      } else if (StringHelper.hF("RSA", algorithm) || algorithm == "1.2.840.113549.1.1.1") {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keyLength)) { rsa.PersistKeyInCsp = false; key.KeyType = 1; key.RsaParameters = rsa.ExportParameters(true); }
      } else throw new EngineException(288, "Unsupported key algorithm: " + algorithm);
      return key;
    }

    // The NCrypt blob type of a key type, and the key in that blob (BCRYPT_RSAPRIVATE_BLOB for RSA).
    public static string on(int keyType) {
      switch (keyType) {
        case 1: return "RSAPRIVATEBLOB";
        case 2: return "CAPIDSAPRIVATEBLOB";
        default: return "ECCPRIVATEBLOB";
      }
    }

    public static byte[] ot(KeyParameterStore key) {
      if (!key.IsRsa()) throw new EngineException(288, "Unsupported key type.");
      RSAParameters p = key.ExportRsaPrivateParameters();
      System.IO.MemoryStream blob = new System.IO.MemoryStream();
      int[] header = { 0x32415352, p.Modulus.Length * 8, p.Exponent.Length, p.Modulus.Length, p.P.Length, p.Q.Length };
      foreach (int value in header) blob.Write(BitConverter.GetBytes(value), 0, 4);
      foreach (byte[] part in new byte[][] { p.Exponent, p.Modulus, p.P, p.Q }) blob.Write(part, 0, part.Length);
      return blob.ToArray();
    }

    // A PKCS#10 request for subject, signed with the key (RSA or DSA; signatureAlgorithm names the
    // hash, e.g. "SHA256"), carrying the CsrRequest attributes in extensions.
    public static PublicKeyInfo h(KeyParameterStore key, string subject, string signatureAlgorithm, CertificateList extensions) {
      byte[] spki = Spki(key);
      System.IO.MemoryStream attributes = new System.IO.MemoryStream();
      for (int i = 0; i < extensions.W(); i++) {
        CsrRequest attribute = (CsrRequest)extensions[i];
        System.IO.MemoryStream values = new System.IO.MemoryStream();
        foreach (Asn1Object value in attribute.a) { byte[] encoded = value.GetEncoded(); values.Write(encoded, 0, encoded.Length); }
        byte[] item = Der(0x30, Der(0x06, OidContent(attribute.w.F)), FileCertStore.DerTag(0x31, values.ToArray()));
        attributes.Write(item, 0, item.Length);
      }
      byte[] info = Der(0x30, FileCertStore.DerInteger(new byte[] { 0 }), new X500DistinguishedName(subject).RawData, spki,
        FileCertStore.DerTag(0xA0, attributes.ToArray()));
      byte[] algorithm;
      byte[] signature = Sign(key, signatureAlgorithm, info, out algorithm);
      PublicKeyInfo request = new PublicKeyInfo();
      request.Decode(Der(0x30, info, algorithm, Der(0x03, StringHelper.hl(new byte[] { 0 }, signature))));
      return request;
    }

    // Signs data with an RSA or DSA key; algorithm gets the signature's AlgorithmIdentifier.
    private static byte[] Sign(KeyParameterStore key, string signatureAlgorithm, byte[] info, out byte[] algorithm) {
      byte[] signature;
      string hash = StringHelper.AN(signatureAlgorithm) ? "SHA256" : signatureAlgorithm.ToUpperInvariant().Replace("-", "");
      algorithm = AlgorithmOf(key, hash);
      if (key.IsRsa()) {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
          rsa.PersistKeyInCsp = false;
          rsa.ImportParameters(key.ExportRsaPrivateParameters());
          signature = rsa.SignData(info, hash);
        }
      } else if (key.IsDsa()) {
        using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider()) {
          dsa.PersistKeyInCsp = false;
          dsa.ImportParameters(key.ExportDsaPrivateParameters());
          byte[] rs = dsa.SignData(info);
          int half = rs.Length / 2;
          byte[] r = new byte[half], sv = new byte[half];
          Array.Copy(rs, 0, r, 0, half); Array.Copy(rs, half, sv, 0, half);
          signature = Integers(r, sv);
        }
      } else throw new EngineException(288, "Unsupported key type.");
      return signature;
    }

    private static byte[] AlgorithmOf(KeyParameterStore key, string hash) {
      if (key.IsDsa()) return Der(0x30, Der(0x06, OidContent("1.2.840.10040.4.3")));
      string oid = hash == "SHA1" ? "1.2.840.113549.1.1.5" : hash == "SHA384" ? "1.2.840.113549.1.1.12" : hash == "SHA512" ? "1.2.840.113549.1.1.13" : "1.2.840.113549.1.1.11";
      return Der(0x30, Der(0x06, OidContent(oid)), new byte[] { 5, 0 });
    }

    // A certificate (PFX protected by password) for subject, valid from validityOffset days on for
    // validityTime days: signed by issuer with key, or self-signed (with key when given, else a new
    // keyLength-bit key of publicKeyAlgorithm). Issued certificates get a new key.
    public static byte[] q(string subject, int serialNumber, string password, int validityOffset, int validityTime, NativeCertificate issuer,
        KeyParameterStore key, CertificateList extensions, int keyLength, string signatureAlgorithm, string publicKeyAlgorithm, string keyPbes, string certPbes) {
      KeyParameterStore subjectKey = (issuer == null && key != null && key.KeyType != 0) ? key
        : LG(StringHelper.AN(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm, keyLength);
      KeyParameterStore signer = issuer == null ? subjectKey : key;
      byte[] der = Certificate(new X500DistinguishedName(subject).RawData, Spki(subjectKey), serialNumber, validityOffset, validityTime, issuer, signer, extensions, signatureAlgorithm);
      CertStore store = new CertStore();
      store.g(der, false, "");
      store.D(subjectKey);
      return h(store, "PFX", true, password, null, keyPbes, certPbes);
    }

    // A DER X.509 v3 certificate of subjectName and spki, signed by signer for issuer (null: self).
    private static byte[] Certificate(byte[] subjectName, byte[] spki, int serialNumber, int validityOffset, int validityTime, NativeCertificate issuer,
        KeyParameterStore signer, CertificateList extensions, string signatureAlgorithm) {
      byte[] issuerName = issuer == null ? subjectName : new X509Certificate2(issuer.GetRawData()).SubjectName.RawData;
      DateTime from = DateTime.UtcNow.Date.AddDays(validityOffset);
      System.IO.MemoryStream items = new System.IO.MemoryStream();
      for (int i = 0; extensions != null && i < extensions.W(); i++) {
        NamedBlob extension = (NamedBlob)extensions[i];
        byte[] item = Der(0x30, Der(0x06, OidContent(extension.GetName())), Der(0x04, extension.GetData()));
        items.Write(item, 0, item.Length);
      }
      string hash = StringHelper.AN(signatureAlgorithm) ? "SHA256" : signatureAlgorithm.ToUpperInvariant().Replace("-", "");
      byte[] tbs = Der(0x30, Der(0xA0, FileCertStore.DerInteger(new byte[] { 2 })), FileCertStore.DerInteger(BigEndian(serialNumber)),
        AlgorithmOf(signer, hash), issuerName, Der(0x30, Time(from), Time(from.AddDays(validityTime))), subjectName, spki,
        items.Length > 0 ? Der(0xA3, Der(0x30, items.ToArray())) : new byte[0]);
      byte[] algorithm;
      byte[] signature = Sign(signer, signatureAlgorithm, tbs, out algorithm);
      return Der(0x30, tbs, algorithm, Der(0x03, StringHelper.hl(new byte[] { 0 }, signature)));
    }

    // A PKCS#10 request (PEM or DER), read up to its subject: the subject and the public key info come next.
    private static Asn1Reader RequestInfo(byte[] request) {
      string text = StringHelper.AI(request);
      byte[] der = text.IndexOf("-----BEGIN", StringComparison.Ordinal) >= 0
        ? Convert.FromBase64String(System.Text.RegularExpressions.Regex.Replace(text, "-----[^-]+-----|\\s", "")) : request;
      Asn1Reader reader = new Asn1Reader(der);
      reader.BeginSequence();
      reader.BeginSequence();
      reader.ReadElement();
      return reader;
    }

    // Signs a PKCS#10 request (PEM or DER) with the issuer's key: the issued certificate as PEM.
    public static string K(byte[] request, int serialNumber, int validityOffset, int validityTime, NativeCertificate issuer, string signatureAlgorithm) {
      Asn1Reader reader = RequestInfo(request);
      byte[] subjectName = reader.ReadElement();
      byte[] spki = reader.ReadElement();
      byte[] certificate = Certificate(subjectName, spki, serialNumber, validityOffset, validityTime, issuer, issuer.e(), null, signatureAlgorithm);
      return StringHelper.AI(StringHelper.D(certificate, "CERTIFICATE"));
    }

    private static byte[] Time(DateTime time) {
      return time.Year < 2050 ? FileCertStore.DerTag(0x17, Encoding.ASCII.GetBytes(time.ToString("yyMMddHHmmss") + "Z"))
        : FileCertStore.DerTag(0x18, Encoding.ASCII.GetBytes(time.ToString("yyyyMMddHHmmss") + "Z"));
    }

    // A non-negative number as the minimal big-endian bytes of a DER INTEGER.
    private static byte[] BigEndian(int value) {
      byte[] bytes = new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
      int start = 0;
      while (start < 3 && bytes[start] == 0) start++;
      byte[] result = new byte[4 - start];
      Array.Copy(bytes, start, result, 0, result.Length);
      return result;
    }

    // The content octets of an OID (CryptoConfig.EncodeOID gives them with tag and length).
    private static byte[] OidContent(string oid) {
      byte[] encodedOid = CryptoConfig.EncodeOID(oid);
      byte[] content = new byte[encodedOid.Length - 2];
      Array.Copy(encodedOid, 2, content, 0, content.Length);
      return content;
    }

    // Exports the store's certificate and key: X509 (PEM certificate, with the key when asked),
    // PKCS1 / PKCS8 (PEM key), PFX / PKCS12 (password-protected); other formats are error 292.
    public static byte[] h(CertStore store, string format, bool includeKey, string password, System.Collections.Hashtable parameters, string keyPbes, string certPbes) {
      KeyParameterStore key = store.Ab();
      if (StringHelper.hF("PKCS8", format)) return StringHelper.Ay(Wp(key, password));
      if (StringHelper.hF("PKCS1", format)) {
        if (key.IsRsa()) {
          RSAParameters p = key.ExportRsaPrivateParameters();
          return StringHelper.D(Integers(new byte[] { 0 }, p.Modulus, p.Exponent, p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ), "RSA PRIVATE KEY");
        }
        if (key.IsDsa()) {
          DSAParameters p = key.ExportDsaPrivateParameters();
          return StringHelper.D(Integers(new byte[] { 0 }, p.P, p.Q, p.G, p.Y, p.X), "DSA PRIVATE KEY");
        }
        throw new EngineException(292, "Unsupported key type for PKCS1.");
      }
      if (StringHelper.hF("X509", format) || StringHelper.hF("PEM", format)) {
        string text = StringHelper.AI(StringHelper.D(store.t(), "CERTIFICATE"));
        if (includeKey && key.KeyType != 0) text += Wp(key, password);
        return StringHelper.Ay(text);
      }
      if (StringHelper.hF("PFX", format) || StringHelper.hF("PKCS12", format)) {
        // Written by BouncyCastle: Mono's X509Certificate2.Export refuses PKCS#12 with a private key.
        Org.BouncyCastle.Pkcs.Pkcs12Store pfx = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
        Org.BouncyCastle.Pkcs.X509CertificateEntry[] chain = { new Org.BouncyCastle.Pkcs.X509CertificateEntry(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(store.t())) };
        if (includeKey && key.IsRsa()) pfx.SetKeyEntry("key", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(key.ExportRsaPrivateParameters()).Private), chain);
        else pfx.SetCertificateEntry("cert", chain[0]);
        System.IO.MemoryStream output = new System.IO.MemoryStream();
        pfx.Save(output, (password ?? "").ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
        return output.ToArray();
      }
      throw new EngineException(292, "Unsupported export format: " + format);
    }

    // Reads an unencrypted PKCS#8 RSA private key (the NCrypt PKCS8_PRIVATEKEY blob) into key.
    public static void M(KeyParameterStore key, byte[] blob, bool isFile, bool publicOnly, string password) {
      RSAParameters p;
      if (!PfxCertStore.ReadPemKey(StringHelper.AI(StringHelper.D(blob, "PRIVATE KEY")), out p))
        throw new EngineException(202, "Invalid key.");
      key.KeyType = 1;
      key.RsaParameters = p;
    }

    // Reads a PKCS#10 request (a file, or PEM / DER data): subject[0] gets its subject, and the
    // result holds its RSA public key as an SSH public key blob (store type 10).
    public static NativeCertificate WE(string path, string[] subject) {
      byte[] request = System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : StringHelper.Ay(path);
      Asn1Reader reader = RequestInfo(request);
      subject[0] = new X500DistinguishedName(reader.ReadElement()).Name;
      KeyParameterStore key = new KeyParameterStore();
      ReadSubjectPublicKeyInfo(key, reader.ReadElement());
      if (!key.IsRsa()) throw new EngineException(202, "Unsupported public key in the request.");
      RSAParameters p = key.ExportRsaPublicParameters();
      ByteReader blob = new ByteReader();
      blob.Vc("ssh-rsa");
      blob.VQ((p.Exponent[0] & 0x80) != 0 ? StringHelper.hl(new byte[] { 0 }, p.Exponent) : p.Exponent);
      blob.VQ((p.Modulus[0] & 0x80) != 0 ? StringHelper.hl(new byte[] { 0 }, p.Modulus) : p.Modulus);
      return new NativeCertificate(10, blob.I(), "", "*");
    }

    // PEM SubjectPublicKeyInfo of an RSA public key (xt) and of an EC public point (WA).
    public static string xt(RSAParameters parameters) {
      KeyParameterStore key = new KeyParameterStore();
      key.KeyType = 1;
      key.RsaParameters = parameters;
      return ov(key);
    }

    public static string WA(CipherKey key, bool publicOnly) {
      string curve = key.CurveId == 0 ? "1.2.840.10045.3.1.7" : key.CurveId == 1 ? "1.3.132.0.34" : "1.3.132.0.35";
      byte[] algorithm = Der(0x30, Der(0x06, OidContent("1.2.840.10045.2.1")), Der(0x06, OidContent(curve)));
      byte[] info = Der(0x30, algorithm, Der(0x03, StringHelper.hl(new byte[] { 0 }, key.dB(false))));
      return StringHelper.AI(StringHelper.D(info, "PUBLIC KEY"));
    }

    // Explicit prime-field EC parameters (RFC 3279 SpecifiedECDomain), given as the SEQUENCE or
    // its content.
    public static EcDomainParameters oU(byte[] parameters) {
      if (parameters.Length == 0 || parameters[0] != 0x30) parameters = FileCertStore.DerTag(0x30, parameters);
      Asn1Reader reader = new Asn1Reader(parameters);
      reader.BeginSequence();
      reader.ReadIntegerBytes();
      reader.BeginSequence();
      reader.ReadOid();
      byte[] prime = reader.ReadIntegerBytes();
      reader.EndSequence();
      reader.BeginSequence();
      byte[] a = reader.ReadOctetString();
      byte[] b = reader.ReadOctetString();
      reader.EndSequence();
      byte[] point = reader.ReadOctetString();
      byte[] order = reader.ReadIntegerBytes();
      int cofactor = reader.HasMore() ? reader.ReadInteger() : 1;
      int size = (point.Length - 1) / 2;
      byte[] x = new byte[size], y = new byte[size];
      Array.Copy(point, 1, x, 0, size);
      Array.Copy(point, 1 + size, y, 0, size);
      EllipticCurve curve = new EllipticCurve(new PrimeField(new ValueItem(1, prime)), new ValueItem(1, a), new ValueItem(1, b), null);
      return new EcDomainParameters(curve, new AffinePoint(new ValueItem(1, x), new ValueItem(1, y)), new ValueItem(1, order), cofactor);
    }

    public static byte[] oF(string path) { return System.IO.File.ReadAllBytes(path); }

    // Builds the chain of chain[0] over the other members and the CA files (';'-separated) and
    // adds its CryptoAPI trust error bits (X509ChainStatusFlags) to status[0]; errorInfo[0] is 0.
    public static void j(NativeCertificate[] chain, bool useNativeApi, bool searchMachineStore, string caFiles, int[] status, int[] errorInfo) {
      X509Chain builder = new X509Chain();
      builder.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
      for (int i = 1; i < chain.Length; i++) builder.ChainPolicy.ExtraStore.Add(new X509Certificate2(chain[i].GetRawData()));
      foreach (string file in (caFiles ?? "").Split(';')) {
        if (file.Length == 0 || !System.IO.File.Exists(file)) continue;
        try { builder.ChainPolicy.ExtraStore.Import(file); } catch (CryptographicException) { }
      }
      builder.Build(new X509Certificate2(chain[0].GetRawData()));
      foreach (X509ChainStatus item in builder.ChainStatus) status[0] |= (int)item.Status;
      errorInfo[0] = 0;
    }

    public static string oP(int usage) {
      List<string> names = new List<string>();
      for (int i = 0; i < NativeCertificate.KeyUsageMasks.Length; i++)
        if ((usage & NativeCertificate.KeyUsageMasks[i]) != 0) names.Add(NativeCertificate.KeyUsageNames[i]);
      return string.Join(", ", names.ToArray());
    }

    public static int oG(string usage) {
      int bits = 0;
      foreach (string item in usage.Split(',')) {
        int i = Array.FindIndex(NativeCertificate.KeyUsageNames, n => string.Equals(n, item.Trim(), StringComparison.OrdinalIgnoreCase));
        if (i >= 0 && i < NativeCertificate.KeyUsageMasks.Length) bits |= NativeCertificate.KeyUsageMasks[i];
      }
      return bits;
    }

    // The certificate as XML (X509Data), with the RSA key (RSAKeyValue) when asked and held.
    public static string Wq(NativeCertificate certificate, bool includePrivateKey) {
      X509Certificate2 cert = certificate.GetCertHandle() == null ? null : certificate.GetCertHandle().GetCertificate();
      if (cert == null) return "";
      string xml = "<X509Data><X509Certificate>" + Convert.ToBase64String(cert.RawData) + "</X509Certificate></X509Data>";
      if (includePrivateKey && cert.HasPrivateKey && cert.PrivateKey is RSA) xml = ((RSA)cert.PrivateKey).ToXmlString(true) + xml;
      return xml;
    }

    // Whether two distinguished names are the same, ignoring case and the spaces around separators.
    public static bool Wj(string first, string second) {
      return string.Equals(NormalizeName(first), NormalizeName(second), StringComparison.OrdinalIgnoreCase);
    }

    private static string NormalizeName(string name) {
      StringBuilder text = new StringBuilder();
      foreach (string part in name.Split(',')) { if (text.Length > 0) text.Append(','); text.Append(part.Trim()); }
      return text.ToString().Replace(" = ", "=");
    }

    // Whether issuer's RSA key verifies the certificate's signature.
    public static bool WU(byte[] certificate, byte[] issuer) {
      Asn1Reader reader = new Asn1Reader(certificate);
      reader.BeginSequence();
      byte[] tbs = reader.ReadElement();
      Asn1Reader algorithm = new Asn1Reader(reader.ReadElement());
      algorithm.BeginSequence();
      string oid = algorithm.ReadOid();
      byte[] signature = reader.ReadBitString();
      X509Certificate2 signer = new X509Certificate2(issuer);
      RSA key = signer.PublicKey.Key as RSA;
      if (key == null) return false;
      HashAlgorithmName hash;
      switch (oid) {
        case "1.2.840.113549.1.1.5": hash = HashAlgorithmName.SHA1; break;
        case "1.2.840.113549.1.1.11": hash = HashAlgorithmName.SHA256; break;
        case "1.2.840.113549.1.1.12": hash = HashAlgorithmName.SHA384; break;
        case "1.2.840.113549.1.1.13": hash = HashAlgorithmName.SHA512; break;
        default: return false;
      }
      return key.VerifyData(tbs, signature, hash, RSASignaturePadding.Pkcs1);
    }

    // Puts the chain of start in order (start, its issuer, ...) from the certificates given.
    public static void qc(NativeCertificate start, List<NativeCertificate> certificates, CertificateList sorted) {
      NativeCertificate current = start;
      sorted.Add(current);
      while (!current.IsSelfSigned()) {
        NativeCertificate next = certificates.Find(c => !sorted.Contains(c) && current.IsIssuedBy(c));
        if (next == null) break;
        sorted.Add(next);
        current = next;
      }
    }
  }

  /// <summary>
  /// A PFX (or PEM/DER) certificate and key store read into memory: X gives the type it was read
  /// as, y whether it holds a certificate with its private key, Ab the key, At the certificates,
  /// h the key's container (Windows CSP) when it has one.
  /// </summary>
  internal sealed class CertStore {
    private X509Certificate2Collection certs = new X509Certificate2Collection();
    private X509Certificate2 selected = null;
    private KeyParameterStore key = new KeyParameterStore();
    private int type = 99;
    private byte[] content = OsVersionInfo.x;
    private List<KeyParameterStore> keys = new List<KeyParameterStore>();

    public void g(byte[] data, bool isFile, string password) {
      byte[] content = isFile ? System.IO.File.ReadAllBytes(StringHelper.AI(data)) : data;
      this.content = content;
      certs = new X509Certificate2Collection();
      string text = StringHelper.AI(content);
      RSAParameters pemKey;
      if (PfxCertStore.ReadPemKey(text, out pemKey)) {
        // A PEM key, with or without its certificate.
        int at = text.IndexOf("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal);
        if (at >= 0) certs.Add(new X509Certificate2(CertEncoder.LA(text.Substring(at), "CERTIFICATE")));
        type = isFile ? 6 : 7;
        L("*");
        key = new KeyParameterStore();
        key.KeyType = 1;
        key.RsaParameters = pemKey;
        return;
      }
      if (text.IndexOf("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal) >= 0) {
        certs.Add(new X509Certificate2(CertEncoder.LA(text, "CERTIFICATE")));
        type = isFile ? 6 : 7;
      } else {
        try {
          certs.Import(content, password, X509KeyStorageFlags.Exportable);
          type = isFile ? 2 : 3;
        } catch (CryptographicException) {
          // Data with no certificate in it, such as an SSH public key: the store stays empty.
        }
      }
      L("*");
    }

    public int X() { return type; }
    public bool y() { return (type == 2 || type == 3) && selected != null && selected.HasPrivateKey; }
    public KeyParameterStore Ab() { return key; }

    // Selects the certificate whose subject holds subject ("*" or "": the first with a key).
    public void L(string subject) {
      selected = null;
      foreach (X509Certificate2 cert in certs) {
        bool any = StringHelper.AN(subject) || subject == "*";
        if (!any && cert.Subject.IndexOf(subject, StringComparison.OrdinalIgnoreCase) < 0) continue;
        if (selected == null || (!selected.HasPrivateKey && cert.HasPrivateKey)) selected = cert;
      }
      // A PEM key (types 6 and 7) stays whatever certificate is selected.
      if (type != 6 && type != 7) key = new KeyParameterStore();
      if (selected != null && selected.HasPrivateKey) ReadKey(selected);
    }

    // Takes the first private key in the store, whichever certificate it belongs to.
    public void AF() {
      if (key.KeyType != 0) return;
      foreach (X509Certificate2 cert in certs) if (cert.HasPrivateKey) { ReadKey(cert); return; }
    }

    private void ReadKey(X509Certificate2 cert) {
      if (cert.PrivateKey is RSA) { key.KeyType = 1; key.RsaParameters = ((RSA)cert.PrivateKey).ExportParameters(true); }
      else if (cert.PrivateKey is DSA) { key.KeyType = 2; key.DsaParameters = ((DSA)cert.PrivateKey).ExportParameters(true); }
    }

    public CertificateList At() {
      CertificateList list = new CertificateList();
      foreach (X509Certificate2 cert in certs) list.Add(new CertificateHolder(cert.RawData));
      return list;
    }

    // L(): a certificate is selected; D(): a key stands alone, with no certificate.
    public bool L() { return selected != null; }
    public bool D() { return selected == null && key.KeyType != 0; }

    // b and I: the data as read (PFX or certificate), which the system stores parse with the
    // password; t: the selected certificate (DER), or the PKCS#8 key when there is none.
    public byte[] b() { return content; }
    public byte[] I() { return content; }
    public byte[] t() {
      if (selected != null) return selected.RawData;
      if (key.KeyType == 0) throw new EngineException(271, "The store holds no certificate or key.");
      return CertEncoder.LA(CertEncoder.Wp(key, ""), "PRIVATE KEY");
    }

    public string AI() {
      return "Store Type: " + CertEncoder.Dx(type) + ", Certificates: " + certs.Count +
        ", Selected: " + (selected == null ? "(none)" : selected.Subject) + ", Private Key: " + (key.KeyType != 0);
    }

    // The keys kept by name (CertificateManager's key store): V finds, Q removes, D adds (and makes
    // current, as Ab gives it), P tells whether any is kept, AG clears them.
    public KeyParameterStore V(string name) {
      foreach (KeyParameterStore item in keys) if (item.GetKeyName() == name) return item;
      return null;
    }
    public void Q(string name) { keys.RemoveAll(item => item.GetKeyName() == name); }
    public void D(KeyParameterStore item) { keys.Add(item); key = item; }
    public bool P() { return keys.Count > 0; }
    public void AG() { keys.Clear(); key = new KeyParameterStore(); }

    public CspKeyContainerInfo h() {
      if (selected == null || !selected.HasPrivateKey) return null;
      ICspAsymmetricAlgorithm csp = selected.PrivateKey as ICspAsymmetricAlgorithm;
      return csp == null ? null : csp.CspKeyContainerInfo;
    }
  }
}

namespace SftpClient
{
  internal static partial class CertEncoder {
    // The EC / EdDSA key of a certificate as a CipherKey (private part when the store has it).
    public static object ToEcKey(NativeCertificate certificate) { return KeyOf(certificate); }
    public static object ToEdKey(NativeCertificate certificate) { return KeyOf(certificate); }

    private static object KeyOf(NativeCertificate certificate) {
      object key = SshTransportBase.GetKeyParameters(certificate, false);
      return key ?? SshTransportBase.GetKeyParameters(certificate, true);
    }

    public static object CreateEcKey(IStorageReader privateKey, IBlockSetSource publicKey) {
      CipherKey key = new CipherKey();
      EcPrivateKey2 full = privateKey as EcPrivateKey2;
      EcPublicKey pub = publicKey as EcPublicKey;
      // The curve from the size of the public point: nistp256, nistp384 or nistp521.
      ValueItem px = full != null ? full.PublicX : pub.GetPublicPoint().GetX();
      ValueItem py = full != null ? full.PublicY : pub.GetPublicPoint().GetY();
      int bits = System.Math.Max(px.BitLength(), py.BitLength());
      key.iva = bits <= 256 ? 0 : bits <= 384 ? 1 : 2;
      key.dH(EcKeyObject.GetCurveName(key.iva));
      if (full != null) {
        key.x = full.GetPrivateScalar().ToByteArray();
        key.iux = full.PublicX.ToByteArray();
        key.iuy = full.PublicY.ToByteArray();
      }
      if (pub != null) {
        key.iux = pub.GetPublicPoint().GetX().ToByteArray();
        key.iuy = pub.GetPublicPoint().GetY().ToByteArray();
      }
      return key;
    }

    public static object CreateEdKey(EdDsaPrivateKey privateKey, EdDsaPublicKey publicKey) {
      CipherKey key = new CipherKey();
      key.iva = privateKey != null ? privateKey.GetAlgorithm().GetAlgorithm() : publicKey.GetAlgorithm().GetAlgorithm();
      if (privateKey != null) key.P = privateKey.GetKeyData();
      if (publicKey != null) key.G = publicKey.GetKeyData();
      return key;
    }

    // Checks the server's certificate chain (no revocation lookup); 0 when it is trusted, else
    // the chain's status flags, with their text in errors[0].
    public static uint N(NativeCertificate certificate, string host, string usage, string policy, int flags, string[] status, string[] errors) {
      X509Chain chain = new X509Chain();
      chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
      bool trusted = chain.Build(new X509Certificate2(certificate.GetRawData()));
      uint result = 0;
      StringBuilder text = new StringBuilder();
      foreach (X509ChainStatus item in chain.ChainStatus) {
        result |= (uint)item.Status;
        if (text.Length > 0) text.Append("; ");
        text.Append(item.StatusInformation.Trim());
      }
      if (!trusted && result == 0) result = 1;
      status[0] = trusted ? "OK" : text.ToString();
      errors[0] = trusted ? "" : text.ToString();
      return result;
    }
  }
}
