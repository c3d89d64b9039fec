// CertEncoder's checks of a TLS peer certificate: the chain and its revocation (X509Chain), the TLS 1.2
// signature algorithms and the host name.
using System;
using System.Security.Cryptography.X509Certificates;

namespace SftpClient {
  internal static partial class CertEncoder {
    private const uint CertNameMismatch = 0x800B010Fu;
    private const uint CertSignatureRejected = 0x80096004u;

    /// <summary>
    /// Checks certificate with the chain the peer sent (PEM) and the roots of trustedPath (with the
    /// system's): 0 when trusted (or its SHA-256 fingerprint is expectedHash, or verifyChain is off),
    /// else the status (expired, untrusted root, or the chain's first error), its text in message[0].
    /// revocationChecks other than 0 turn on the online revocation check.
    /// </summary>
    public static uint a(NativeCertificate certificate, string pemChain, string trustedPath, string expectedHash, string ocspUrl, int flags, string[] warning, string[] message, int revocationChecks, bool verifyChain, string time) {
      if (!StringHelper.AN(expectedHash)) {
        string hash = BitConverter.ToString(CryptoFactory.CreateHash("SHA256").ComputeHash(certificate.GetRawData())).Replace("-", "");
        if (string.Equals(hash, expectedHash.Replace(":", "").Replace(" ", ""), StringComparison.OrdinalIgnoreCase)) return CertPolicyResult.F;
      }
      if (!verifyChain) return CertPolicyResult.F;
      X509Chain chain = new X509Chain();
      chain.ChainPolicy.RevocationMode = revocationChecks != 0 ? X509RevocationMode.Online : X509RevocationMode.NoCheck;
      foreach (NativeCertificate item in PemCertificates(pemChain)) chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(item.GetRawData()));
      System.Collections.Generic.List<NativeCertificate> trusted = StringHelper.AN(trustedPath) ? new System.Collections.Generic.List<NativeCertificate>() : Do(trustedPath);
      foreach (NativeCertificate root in trusted) chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(root.GetRawData()));
      bool ok;
      try {
        ok = chain.Build(new X509Certificate2(certificate.GetRawData()));
      } catch (Exception ex) {
        // As CertificateChainValidator.VerifyCertificate: a chain engine failure is status 275.
        if (message != null) message[0] = "Error verifying certificate chain: " + EngineException.e(ex);
        return 275;
      }
      uint status = CertPolicyResult.F;
      string text = "";
      foreach (X509ChainStatus item in chain.ChainStatus) {
        if (item.Status == X509ChainStatusFlags.UntrustedRoot && chain.ChainElements.Count > 0) {
          X509Certificate2 top = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
          if (trusted.Exists(c => LB(c.GetRawData(), top.RawData))) continue;
        }
        if (item.Status == X509ChainStatusFlags.NoError) continue;
        if (status == CertPolicyResult.F) {
          status = item.Status == X509ChainStatusFlags.NotTimeValid ? CertPolicyResult.R
            : item.Status == X509ChainStatusFlags.UntrustedRoot || item.Status == X509ChainStatusFlags.PartialChain ? CertPolicyResult.jvr : (uint)item.Status | 0x800B0000u;
        }
        text += (text.Length > 0 ? "; " : "") + item.StatusInformation.Trim();
      }
      if (!ok && status == CertPolicyResult.F && chain.ChainStatus.Length == 0) status = CertPolicyResult.jvr;
      if (message != null) message[0] = text;
      return status;
    }

    /// <summary>0 when the certificate's signature algorithm is one of the TLS 1.2 list ("sha256-rsa,..."), else an error.</summary>
    public static uint U(string signatureAlgorithms, NativeCertificate certificate, string[] message) {
      string used = Plain(certificate.GetSignatureAlgorithm()).Replace("withrsaencryption", "rsa").Replace("withecdsa", "ecdsa");
      foreach (string name in StringHelper.f(signatureAlgorithms, ",", true, false)) {
        if (Plain(name) == used) return CertPolicyResult.F;
      }
      if (message != null) message[0] = "The certificate's signature algorithm (" + certificate.GetSignatureAlgorithm() + ") is not among the enabled signature algorithms.";
      return CertSignatureRejected;
    }

    private static string Plain(string name) {
      string result = "";
      foreach (char c in name.ToLowerInvariant()) if (char.IsLetterOrDigit(c)) result += c;
      return result;
    }

    /// <summary>0 when host matches the certificate's DNS names (subjectAltName, else its common name), else CERT_E_CN_NO_MATCH.</summary>
    public static uint z(string host, NativeCertificate certificate, string[] message) {
      if (StringHelper.AN(host)) return CertPolicyResult.F;
      string names = certificate.GetSubjectAltNames();
      string[] list = names.Length > 0 ? names.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries)
        : new string[] { new X509Certificate2(certificate.GetRawData()).GetNameInfo(X509NameType.SimpleName, false) };
      foreach (string name in list) {
        string pattern = name.Trim().ToLowerInvariant(), target = host.Trim().ToLowerInvariant();
        if (pattern == target) return CertPolicyResult.F;
        if (pattern.StartsWith("*.", StringComparison.Ordinal) && target.IndexOf('.') > 0 && target.Substring(target.IndexOf('.')) == pattern.Substring(1)) return CertPolicyResult.F;
      }
      if (message != null) message[0] = "The certificate's name does not match the host name " + host + ".";
      return CertNameMismatch;
    }

    /// <summary>
    /// The revocation check (OCSP/CRL, online) of certificate with the chain of pemChain: 0 when no
    /// certificate of the chain is revoked or of unknown status, else the status, its text in message[0].
    /// </summary>
    public static uint o(NativeCertificate certificate, string ocspUrl, string pemChain, string time, int flags, string[] warning, string[] message, int revocationChecks) {
      X509Chain chain = new X509Chain();
      chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
      chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
      foreach (NativeCertificate item in PemCertificates(pemChain)) chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(item.GetRawData()));
      chain.Build(new X509Certificate2(certificate.GetRawData()));
      foreach (X509ChainStatus item in chain.ChainStatus) {
        if (item.Status == X509ChainStatusFlags.Revoked || item.Status == X509ChainStatusFlags.RevocationStatusUnknown || item.Status == X509ChainStatusFlags.OfflineRevocation) {
          if (message != null) message[0] = item.StatusInformation.Trim();
          return item.Status == X509ChainStatusFlags.Revoked ? 0x800B010Cu : 0x80092012u;
        }
      }
      return CertPolicyResult.F;
    }

    private static System.Collections.Generic.List<NativeCertificate> PemCertificates(string pem) {
      System.Collections.Generic.List<NativeCertificate> list = new System.Collections.Generic.List<NativeCertificate>();
      foreach (string block in (pem ?? "").Split(new string[] { "-----END CERTIFICATE-----" }, StringSplitOptions.RemoveEmptyEntries)) {
        int start = block.IndexOf("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal);
        if (start >= 0) list.Add(new NativeCertificate(Convert.FromBase64String(block.Substring(start + 27).Replace("\r", "").Replace("\n", "").Trim())));
      }
      return list;
    }
  }
}
