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

    public void g(byte[] data, bool isFile, string password) {
      byte[] content = isFile ? System.IO.File.ReadAllBytes(StringHelper.AI(data)) : data;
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
      key = new KeyParameterStore();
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
