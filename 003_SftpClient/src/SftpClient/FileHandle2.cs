using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SftpClient
{
    /// <summary>
    /// A parsed X.509 certificate as NativeCertificate and the certificate stores hand it round:
    /// subject and issuer (a: default form, P/D: format 1, reversed), dates in the form CheckValidity
    /// parses, serial, thumbprint, key and signature data in hex, the extensions as NamedBlobs.
    /// r() is the name the store finds it under again (its thumbprint). An empty handle has no certificate.
    /// </summary>
    internal sealed class FileHandle2
    {
        private readonly X509Certificate2 cert;
        private readonly bool hasPrivateKey;

        /// <summary>
        /// With no certificate, every getter returns "", 0, false or an empty list.
        /// </summary>
        public FileHandle2() {}

        /// <summary>
        /// A handle built from DER bytes alone records no private key.
        /// </summary>
        public FileHandle2(byte[] der) : this(new X509Certificate2(der), false) {}

        public FileHandle2(X509Certificate2 cert, bool hasPrivateKey)
        {
            this.cert = cert;
            this.hasPrivateKey = hasPrivateKey;
        }

        internal X509Certificate2 GetCertificate() { return cert; }

        public string a() { return cert == null ? "" : cert.SubjectName.Name; }
        public string P() { return cert == null ? "" : cert.SubjectName.Decode(X500DistinguishedNameFlags.Reversed); }
        public string U() { return cert == null ? "" : cert.IssuerName.Name; }
        public string D() { return cert == null ? "" : cert.IssuerName.Decode(X500DistinguishedNameFlags.Reversed); }
        /// <summary>
        /// An empty handle returns OsVersionInfo.x here, not null.
        /// </summary>
        public byte[] L() { return cert == null ? OsVersionInfo.x : cert.RawData; }
        public string M() { return cert == null ? "" : FormatDate(cert.NotBefore); }
        public string g() { return cert == null ? "" : FormatDate(cert.NotAfter); }
        public string PY() { return cert == null ? "" : cert.SerialNumber; }
        public string PP() { return cert == null ? "" : cert.Thumbprint; }
        public string r() { return PP(); }
        public bool PD() { return hasPrivateKey; }
        public string Gk() { return cert == null ? "" : cert.FriendlyName; }
        // The public key's algorithm (the names NativeCertificate.GetKeyAlgorithmId reads) and size
        // in bits; the key itself in hex.
        public string e()
        {
            if (cert == null) return "";
            switch (cert.PublicKey.Oid.Value) {
                case "1.2.840.113549.1.1.1": return "RSA_RSA";
                case "1.2.840.10040.4.1": return "X957_DSA";
                case "1.2.840.10045.2.1": return "IdEcPublicKey";
                // Ed25519 and Ed448 both report as EdDSA.
                case "1.3.101.112": case "1.3.101.113": return "EdDSA";
                default: return cert.PublicKey.Oid.Value;
            }
        }
        public int V() { return cert == null ? 0 : KeySize(); }
        public string t() { return cert == null ? "" : StringHelper.ToHex(cert.PublicKey.EncodedKeyValue.RawData); }
        public string C() { return cert == null ? "" : cert.SignatureAlgorithm.Value; }

        // The signature: the BIT STRING that ends the certificate's outer SEQUENCE.
        public string W()
        {
            if (cert == null) return "";
            Asn1Codec outer = new Asn1Codec(cert.RawData);
            outer.DecodeRecursive();
            // A certificate is SEQUENCE { tbsCertificate, signatureAlgorithm, signatureValue }, so
            // the last child is the signature.
            Asn1Codec bits = outer.GetChild(outer.GetChildCount() - 1);
            byte[] value = bits.ReadBytesAt(0);
            // A BIT STRING's first content byte counts the unused bits; it is dropped, leaving
            // only the signature bytes.
            return StringHelper.ToHex(value.Length > 0 ? StringHelper.CopyRange(value, 1, value.Length - 1) : value);
        }

        public string Q()
        {
            if (cert == null) return "";
            X509SubjectKeyIdentifierExtension ski = cert.Extensions["2.5.29.14"] as X509SubjectKeyIdentifierExtension;
            return ski == null ? "" : ski.SubjectKeyIdentifier;
        }

        // The keyIdentifier [0] of the AuthorityKeyIdentifier extension.
        public string N()
        {
            if (cert == null) return "";
            System.Security.Cryptography.X509Certificates.X509Extension aki = cert.Extensions["2.5.29.35"];
            if (aki == null) return "";
            Asn1Codec seq = new Asn1Codec(aki.RawData);
            seq.DecodeRecursive();
            for (int i = 0; i < seq.GetChildCount(); i++) {
                Asn1Codec child = seq.GetChild(i);
                // Tag 0x80 is the primitive context tag [0], the keyIdentifier; the issuer [1] and
                // serial [2] fields are passed over.
                if (child.GetLastTag() == 0x80) return StringHelper.ToHex(child.ReadBytesAt(0)).ToUpperInvariant();
            }
            return "";
        }

        public CertificateList f()
        {
            CertificateList list = new CertificateList();
            if (cert == null) return list;
            foreach (System.Security.Cryptography.X509Certificates.X509Extension ext in cert.Extensions)
                list.Add(new NamedBlob(ext.Oid.Value, ext.RawData, ext.Critical));
            return list;
        }

        private int KeySize()
        {
            switch (cert.PublicKey.Oid.Value) {
                case "1.2.840.113549.1.1.1": return cert.PublicKey.Key.KeySize;
                case "1.2.840.10040.4.1": return cert.PublicKey.Key.KeySize;
                // Edwards keys have fixed sizes: 256 bits for Ed25519 and 456 for Ed448.
                case "1.3.101.112": return 256;
                case "1.3.101.113": return 456;
                // Other keys are sized from an encoded point: drop the format byte, halve for one
                // coordinate, times 8. A 65-byte point gives (65-1)/2*8 = 256.
                default: return (cert.PublicKey.EncodedKeyValue.RawData.Length - 1) / 2 * 8;
            }
        }

        private static string FormatDate(DateTime local)
        {
            // NotBefore and NotAfter arrive in local time; they are written back in UTC with
            // invariant English month abbreviations.
            return local.ToUniversalTime().ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
