using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SftpClient {
  /// <summary>
  /// The members of CertEncoder that CertificateChainValidator calls: certificate files and system
  /// roots, chain completion and trust, the platform chain checks (X509Chain) and the CRL/OCSP
  /// helpers.
  /// </summary>
  internal static partial class CertEncoder {
    // The certificates of a PEM, DER or PKCS#7 file.
    public static List<NativeCertificate> Do(string path) {
      X509Certificate2Collection certs = new X509Certificate2Collection();
      certs.Import(path);
      return ToList(certs);
    }

    // The trusted roots of the system when useSystem is set, else none.
    public static List<NativeCertificate> qk(bool useSystem) {
      List<NativeCertificate> list = new List<NativeCertificate>();
      if (!useSystem) return list;
      foreach (StoreLocation location in new StoreLocation[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine }) {
        X509Store store = new X509Store(StoreName.Root, location);
        try { store.Open(OpenFlags.ReadOnly); list.AddRange(ToList(store.Certificates)); }
        catch (CryptographicException) { }
        finally { store.Close(); }
      }
      return list;
    }

    // The certificates of a file (when named) and the system roots.
    public static List<NativeCertificate> LR(string path, bool useSystem) {
      List<NativeCertificate> list = StringHelper.AN(path) ? new List<NativeCertificate>() : Do(path);
      list.AddRange(qk(useSystem));
      return list;
    }

    private static List<NativeCertificate> ToList(X509Certificate2Collection certs) {
      List<NativeCertificate> list = new List<NativeCertificate>();
      foreach (X509Certificate2 cert in certs) list.Add(new NativeCertificate(cert.RawData));
      return list;
    }

    // Extends the chain with the issuers found in certificates; whether one was added.
    public static bool Lt(List<NativeCertificate> chain, List<NativeCertificate> certificates) {
      bool added = false;
      if (certificates == null || chain.Count == 0) return false;
      while (!chain[chain.Count - 1].IsSelfSigned()) {
        NativeCertificate last = chain[chain.Count - 1];
        NativeCertificate next = certificates.Find(c => !chain.Exists(x => LB(x.GetEncoded(), c.GetEncoded())) && last.IsIssuedBy(c));
        if (next == null) break;
        chain.Add(next);
        added = true;
      }
      return added;
    }

    // Whether certificate is the trusted one or is issued by it.
    public static bool LI(NativeCertificate certificate, NativeCertificate trusted) {
      return LB(certificate.GetEncoded(), trusted.GetEncoded()) || certificate.IsIssuedBy(trusted);
    }

    // The Windows chain engine's status of a certificate context (0 when it is trusted).
    public static void o(IntPtr context, ref int status, ref int info) {
      X509Chain chain = new X509Chain();
      chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
      chain.Build(new X509Certificate2(context));
      status = 0;
      foreach (X509ChainStatus s in chain.ChainStatus) status |= (int)s.Status;
      info = chain.ChainElements.Count;
    }

    // Whether the platform chain check (qP) is available.
    public static bool k() { return true; }

    // The platform's check of a chain (leaf first): 1 when it is trusted, else the 0x20
    // (untrusted) flag with 0x1 when a certificate is out of its validity period.
    public static int qP(byte[][] chainData) {
      X509Chain chain = new X509Chain();
      chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
      for (int i = 1; i < chainData.Length; i++) chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(chainData[i]));
      if (chain.Build(new X509Certificate2(chainData[0]))) return 1;
      int code = 0x20;
      foreach (X509ChainStatus s in chain.ChainStatus)
        if ((s.Status & (X509ChainStatusFlags.NotTimeValid | X509ChainStatusFlags.NotTimeNested)) != 0) code |= 0x1;
      return code;
    }

    // A distinguished name in the form names are compared in.
    public static string xF(string name) {
      return NormalizeName(name).ToUpperInvariant();
    }

    // Reads certificate data (PEM, DER or PKCS#7) into store.
    public static void qH(CertStore store, byte[] data, string password) {
      store.g(data, false, password);
    }

    // Whether issuer's key verifies signature over data with the algorithm oid.
    public static bool U(NativeCertificate issuer, byte[] data, string oid, byte[] signature) {
      X509Certificate2 signer = new X509Certificate2(issuer.GetEncoded());
      HashAlgorithmName hash;
      switch (oid) {
        case "1.2.840.113549.1.1.5": case "1.2.840.10045.4.1": hash = HashAlgorithmName.SHA1; break;
        case "1.2.840.113549.1.1.11": case "1.2.840.10045.4.3.2": hash = HashAlgorithmName.SHA256; break;
        case "1.2.840.113549.1.1.12": case "1.2.840.10045.4.3.3": hash = HashAlgorithmName.SHA384; break;
        case "1.2.840.113549.1.1.13": case "1.2.840.10045.4.3.4": hash = HashAlgorithmName.SHA512; break;
        default: return false;
      }
      RSA rsa = signer.GetRSAPublicKey();
      if (rsa != null) return rsa.VerifyData(data, signature, hash, RSASignaturePadding.Pkcs1);
      ECDsa ec = signer.GetECDsaPublicKey();
      if (ec == null) return false;
      // ECDSA signatures are DER SEQUENCE { r, s }; .NET takes r || s.
      Asn1Reader reader = new Asn1Reader(signature);
      reader.BeginSequence();
      byte[] r = reader.ReadIntegerBytes(), s = reader.ReadIntegerBytes();
      int size = (ec.KeySize + 7) / 8;
      byte[] raw = new byte[2 * size];
      CopyUnsigned(r, raw, 0, size);
      CopyUnsigned(s, raw, size, size);
      return ec.VerifyData(data, raw, hash);
    }

    private static void CopyUnsigned(byte[] value, byte[] target, int offset, int size) {
      int start = 0;
      while (start < value.Length - 1 && value[start] == 0) start++;
      int count = Math.Min(value.Length - start, size);
      Buffer.BlockCopy(value, value.Length - count, target, offset + size - count, count);
    }

    // Whether two serial numbers are the same integer (leading zero bytes aside).
    public static bool LB(byte[] first, byte[] second) {
      int i = 0, j = 0;
      while (i < first.Length - 1 && first[i] == 0) i++;
      while (j < second.Length - 1 && second[j] == 0) j++;
      if (first.Length - i != second.Length - j) return false;
      for (; i < first.Length; i++, j++) if (first[i] != second[j]) return false;
      return true;
    }

    // A UTCTime or GeneralizedTime as yyyyMMddHHmmss.
    internal static string TimeText(string time) {
      // UTCTime is YYMMDDHHMMSSZ; GeneralizedTime starts with the four-digit year.
      if (time.Length == 13) return (int.Parse(time.Substring(0, 2)) < 50 ? "20" : "19") + time.Substring(0, 12);
      return time.Substring(0, 14);
    }
  }

  /// <summary>
  /// An OCSP request for one certificate (y the issuer, e the certificate, M a nonce) and its
  /// answer: Q writes the request, f reads the response, a gives its single responses.
  /// </summary>
  internal sealed class OcspMessage {
    private byte[] issuer = null;
    private byte[] certificate = null;
    private string nonce = "";
    private OcspResponse2 response = null;

    public void y(byte[] issuerData) { issuer = issuerData; }
    public void e(byte[] certificateData) { certificate = certificateData; }
    public void M(string value) { nonce = value; }

    public byte[] Q() {
      // The issuer's name as it stands in the certificate, and its public key bits.
      Asn1Reader reader = new Asn1Reader(certificate);
      reader.BeginSequence();
      reader.BeginSequence();
      if (reader.PeekTag() == 0xa0) reader.ReadElement();
      byte[] serial = reader.ReadIntegerBytes();
      reader.ReadElement();
      byte[] issuerName = reader.ReadElement();
      Asn1Reader spki = new Asn1Reader(CertEncoder.GetSubjectPublicKeyInfo(issuer));
      spki.BeginSequence();
      spki.ReadElement();
      byte[] issuerKey = spki.ReadBitString();
      OcspCertId id = new OcspCertId();
      id.hashAlgorithm.algorithm = "1.3.14.3.2.26";
      id.hashAlgorithm.parameters = ICharsetProvider.izg;
      using (SHA1 sha1 = SHA1.Create()) {
        id.issuerNameHash = sha1.ComputeHash(issuerName);
        id.issuerKeyHash = sha1.ComputeHash(issuerKey);
      }
      id.serialNumber = serial;
      DerStreamWriter writer = new DerStreamWriter();
      writer.M();
      writer.M();
      writer.M();
      writer.M();
      id.Write(writer);
      writer.g();
      writer.g();
      if (nonce.Length > 0) {
        writer.o(0xa2);
        writer.M();
        writer.M();
        writer.Kw("1.3.6.1.5.5.7.48.1.2");
        DerStreamWriter value = new DerStreamWriter();
        value.N(nonce);
        writer.J(value.e());
        writer.g();
        writer.g();
        writer.L();
      }
      writer.g();
      writer.g();
      return writer.e();
    }

    public void f(byte[] data) {
      response = new OcspResponse2();
      response.Read(new BerStreamReader(data));
      if (response.status != 0) throw new EngineException(280, "OCSP request failed: " + response.GetStatusMessage());
    }

    public List<OcspSingleResponse> a() {
      if (response == null || response.responseBytes == null) return new List<OcspSingleResponse>();
      return response.responseBytes.response.responseData.responses;
    }
  }

  /// <summary>
  /// A CRL read by P: p its signed part, G the signature algorithm, F the signature, jfc the
  /// revoked serial numbers and jfd their revocation dates (yyyyMMddHHmmss).
  /// </summary>
  internal sealed class CertificateRevocationList {
    public byte[] p = ICharsetProvider.izg;
    public string G = "";
    public byte[] F = ICharsetProvider.izg;
    public ArrayList jfc = new ArrayList();
    public ArrayList jfd = new ArrayList();

    public void P(byte[] data) {
      Asn1Reader reader = new Asn1Reader(data);
      reader.BeginSequence();
      p = reader.ReadElement();
      Asn1Reader algorithm = new Asn1Reader(reader.ReadElement());
      algorithm.BeginSequence();
      G = algorithm.ReadOid();
      F = reader.ReadBitString();
      Asn1Reader tbs = new Asn1Reader(p);
      tbs.BeginSequence();
      if (tbs.PeekTag() == 0x02) tbs.ReadIntegerBytes();
      tbs.ReadElement();
      tbs.ReadElement();
      tbs.ReadTimeString();
      if (tbs.HasMore() && (tbs.PeekTag() == 0x17 || tbs.PeekTag() == 0x18)) tbs.ReadTimeString();
      if (tbs.HasMore() && tbs.PeekTag() == 0x30) {
        tbs.BeginSequence();
        while (tbs.HasMore()) {
          tbs.BeginSequence();
          jfc.Add(tbs.ReadIntegerBytes());
          jfd.Add(CertEncoder.TimeText(tbs.ReadTimeString()));
          while (tbs.HasMore()) tbs.ReadElement();
          tbs.EndSequence();
        }
        tbs.EndSequence();
      }
    }
  }
}
