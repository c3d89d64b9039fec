using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SftpClient
{
    /// <summary>
    /// The certificate stores behind NativeCertificate (IFileSession), on .NET's X509 classes.
    /// FileCertStore reads a PFX file or blob (type 2/3, 99) or PEM/DER certificates; PfxCertStore,
    /// Pkcs7CertStore (P7B, 11/12) and SystemCertStore (the user/machine store, 0/1, via X509Store)
    /// build on it; WindowsCertStore is the system store the Windows path opens.
    /// Certificates are found again by their thumbprint (FileHandle2.r()).
    /// </summary>
    internal class FileCertStore : IFileSession
    {
        protected X509Certificate2Collection certs = new X509Certificate2Collection();
        protected readonly bool loadAnyKey;
        private IntPtr handle = IntPtr.Zero;

        public FileCertStore() {}
        public FileCertStore(bool loadAnyKey) { this.loadAnyKey = loadAnyKey; }

        // Type 2, 4, 6, ... name a file; 3, 5, 7, ... hold the data itself (CertStoreTypes).
        protected static byte[] ReadData(int storeType, byte[] data)
        {
            return CertEncoder.k(storeType) ? File.ReadAllBytes(StringHelper.AI(data)) : data;
        }

        public void Tj(int storeType, byte[] data, string password) { Load(storeType, data, password); }

        public virtual void Load(int storeType, byte[] data, string password)
        {
            certs = new X509Certificate2Collection();
            byte[] content = ReadData(storeType, data);
            string text = StringHelper.AI(content);
            if (text.IndexOf("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal) >= 0) {
                int at = 0;
                while ((at = text.IndexOf("-----BEGIN CERTIFICATE-----", at, StringComparison.Ordinal)) >= 0) {
                    int end = text.IndexOf("-----END CERTIFICATE-----", at, StringComparison.Ordinal) + 25;
                    certs.Add(new X509Certificate2(CertEncoder.LA(text.Substring(at, end - at), "CERTIFICATE")));
                    at = end;
                }
            } else {
                certs.Import(content, password, X509KeyStorageFlags.Exportable);
            }
        }

        protected FileHandle2 Handle(X509Certificate2 cert) { return cert == null ? new FileHandle2() : new FileHandle2(cert, cert.HasPrivateKey); }

        protected X509Certificate2 Find(string thumbprint)
        {
            foreach (X509Certificate2 cert in certs)
                if (string.Equals(cert.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)) return cert;
            return null;
        }

        public FileHandle2 SelectByThumbprint(string thumbprint) { return Handle(Find(thumbprint.Replace(" ", ""))); }

        // The first certificate whose subject holds subject ("*" or "": the first one, with a
        // private key if there is one); encoded data given picks the certificate with that encoding.
        public FileHandle2 SelectCertificate(string subject, byte[] data)
        {
            if (data != null && data.Length > 0) {
                byte[] der = StringHelper.AI(data).IndexOf("-----BEGIN", StringComparison.Ordinal) >= 0 ? CertEncoder.LA(StringHelper.AI(data), "CERTIFICATE") : data;
                foreach (X509Certificate2 cert in certs) if (StringHelper.M(cert.RawData, der)) return Handle(cert);
            }
            X509Certificate2 found = null;
            foreach (X509Certificate2 cert in certs) {
                bool any = StringHelper.AN(subject) || subject == "*";
                if (!any && cert.Subject.IndexOf(subject, StringComparison.OrdinalIgnoreCase) < 0 && cert.SubjectName.Decode(X500DistinguishedNameFlags.Reversed).IndexOf(subject, StringComparison.OrdinalIgnoreCase) < 0) continue;
                if (found == null || (!found.HasPrivateKey && cert.HasPrivateKey)) found = cert;
            }
            return Handle(found);
        }

        public FileHandle2 SelectByIssuer(string storeName, string issuer)
        {
            foreach (X509Certificate2 cert in certs)
                if (cert.Issuer.IndexOf(issuer, StringComparison.OrdinalIgnoreCase) >= 0) return Handle(cert);
            return new FileHandle2();
        }

        public NativeCertificate[] GetCertificateChain(string storeName)
        {
            X509Certificate2 cert = Find(storeName);
            if (cert == null) return new NativeCertificate[0];
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.ExtraStore.AddRange(certs);
            chain.Build(cert);
            NativeCertificate[] result = new NativeCertificate[chain.ChainElements.Count];
            for (int i = 0; i < result.Length; i++) result[i] = new NativeCertificate(Handle(chain.ChainElements[i].Certificate));
            return result;
        }

        public virtual bool HasPrivateKey(string storeName)
        {
            X509Certificate2 cert = Find(storeName);
            return cert != null && cert.HasPrivateKey;
        }

        public string GetKeyPassword(string storeName) { return ""; }
        public byte[] ExportRaw(string storeName) { X509Certificate2 cert = Find(storeName); return cert == null ? OsVersionInfo.x : cert.RawData; }

        // The private key as a PEM RSA key (the other key types: "").
        public string ExportPrivateKeyPem(string storeName)
        {
            X509Certificate2 cert = Find(storeName);
            if (cert == null || !cert.HasPrivateKey || !(cert.PrivateKey is RSA)) return "";
            RSAParameters p = ((RSA)cert.PrivateKey).ExportParameters(true);
            Asn1Codec seq = new Asn1Codec();
            byte[][] parts = { new byte[] { 0 }, p.Modulus, p.Exponent, p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ };
            MemoryStream body = new MemoryStream();
            foreach (byte[] part in parts) { byte[] item = DerInteger(part); body.Write(item, 0, item.Length); }
            return StringHelper.AI(StringHelper.D(DerTag(0x30, body.ToArray()), "RSA PRIVATE KEY"));
        }

        internal static byte[] DerInteger(byte[] value)
        {
            if ((value[0] & 0x80) != 0) value = StringHelper.hl(new byte[] { 0 }, value);
            return DerTag(0x02, value);
        }

        internal static byte[] DerTag(int tag, byte[] content)
        {
            MemoryStream output = new MemoryStream();
            output.WriteByte((byte)tag);
            int length = content.Length;
            if (length < 0x80) output.WriteByte((byte)length);
            else { int n = length > 0xFFFF ? 3 : length > 0xFF ? 2 : 1; output.WriteByte((byte)(0x80 | n)); for (int i = n - 1; i >= 0; i--) output.WriteByte((byte)(length >> (8 * i))); }
            output.Write(content, 0, content.Length);
            return output.ToArray();
        }

        // The key objects of the selected certificate (RSA and DSA keys; others: null).
        public virtual IValueReaderBase GetPrivateKey(string storeName)
        {
            X509Certificate2 cert = Find(storeName);
            if (cert == null || !cert.HasPrivateKey) return null;
            if (cert.PrivateKey is RSA) {
                RSAParameters p = ((RSA)cert.PrivateKey).ExportParameters(true);
                return AsymmetricKeyFactory.e("RSA").GeneratePublic(new RsaPrivateCrtParameters(Value(p.Modulus), Value(p.Exponent), Value(p.D), Value(p.P), Value(p.Q), Value(p.DP), Value(p.DQ), Value(p.InverseQ)));
            }
            if (cert.PrivateKey is DSA) {
                DSAParameters p = ((DSA)cert.PrivateKey).ExportParameters(true);
                return (IValueReaderBase)AsymmetricKeyFactory.e("DSA").GeneratePublic(new DsaPrivateKeyParameters2(Value(p.X), Value(p.P), Value(p.Q), Value(p.G)));
            }
            return null;
        }

        public virtual IValueWriterBase GetPublicKey(string storeName, byte[] data)
        {
            FileHandle2 selected = StringHelper.AN(storeName) || storeName == "*" ? SelectCertificate("*", data) : SelectCertificate(storeName, data);
            X509Certificate2 cert = selected.GetCertificate();
            if (cert == null) return null;
            AsymmetricAlgorithm key = cert.PublicKey.Key;
            if (key is RSA) {
                RSAParameters p = ((RSA)key).ExportParameters(false);
                return AsymmetricKeyFactory.e("RSA").GeneratePrivate(new RsaPublicKeyParameters(Value(p.Modulus), Value(p.Exponent)));
            }
            if (key is DSA) {
                DSAParameters p = ((DSA)key).ExportParameters(false);
                return (IValueWriterBase)AsymmetricKeyFactory.e("DSA").GeneratePrivate(new DsaPublicKeyParameters(Value(p.Y), Value(p.P), Value(p.Q), Value(p.G)));
            }
            return null;
        }

        private static ValueItem Value(byte[] magnitude) { return new ValueItem(1, magnitude); }
        public string GetPublicKeyPem(string storeName, byte[] data)
        {
            X509Certificate2 cert = Find(storeName);
            return cert == null ? "" : StringHelper.AI(StringHelper.D(CertEncoder.GetSubjectPublicKeyInfo(cert.RawData), "PUBLIC KEY"));
        }

        public virtual void Remove(string storeName) { X509Certificate2 cert = Find(storeName); if (cert != null) certs.Remove(cert); }
        public virtual void Import(byte[] data, string storeName, string password, int storeType)
        {
            X509Certificate2Collection added = new X509Certificate2Collection();
            added.Import(ReadData(storeType, data), password, X509KeyStorageFlags.Exportable);
            certs.AddRange(added);
        }

        public void Sign(string storeName, int storeType, int keyUsage, int flags, NativeCertificate certificate, FileHandle2 handle, CertificateList extensions, string subject, int validity, string serialNumber, string password, string algorithm, string provider)
        {
            Sign(storeName, storeType, keyUsage, flags, certificate, handle, extensions, subject, validity, serialNumber, password, algorithm);
        }
        public virtual void Sign(string storeName, int storeType, int keyUsage, int flags, NativeCertificate certificate, FileHandle2 handle, CertificateList extensions, string subject, int validity, string serialNumber, string password, string algorithm)
        {
            throw new EngineException(271, "This store cannot sign certificates.");
        }
        // Each certificate of the store to the manager's CertList, with whether its private key is here.
        public void WriteCertificates(CertificateManager manager)
        {
            foreach (X509Certificate2 cert in certs) {
                NativeCertificate item = new NativeCertificate(Handle(cert));
                manager.FireCertList(item.GetEncoded(), item.GetSubject(), item.GetIssuer(), item.GetSerialNumber(), HasPrivateKey(cert.Thumbprint));
            }
        }
        public IntPtr GetHandle() { return handle; }
        public void SetHandle(IntPtr value) { handle = value; }
        // 1 RSA, 2 DSA of the first certificate with a key; -1: certificates but no key (the caller
        // then asks the certificate); 0: nothing loaded.
        public virtual int GetKeyType()
        {
            foreach (X509Certificate2 cert in certs) {
                if (!cert.HasPrivateKey) continue;
                if (cert.PrivateKey is RSA) return 1;
                if (cert.PrivateKey is DSA) return 2;
            }
            return certs.Count > 0 ? -1 : 0;
        }
        public void ResetState() { certs = new X509Certificate2Collection(); }
        public string Transform(byte[] data, int offset, int count, int mode, string algorithm) { return StringHelper.ToHex(StringHelper.CopyRange(data, offset, count)); }
        public Hashtable GetProperties() { return new Hashtable(); }
        public virtual void Dispose() { certs = new X509Certificate2Collection(); }

        // The selected certificate and its key as a PFX blob.
        public byte[] Hu(string password)
        {
            foreach (X509Certificate2 cert in certs)
                if (cert.HasPrivateKey) return cert.Export(X509ContentType.Pkcs12, password);
            if (certs.Count == 0) throw new EngineException(288, "Cannot export certificate.");
            return certs[0].Export(X509ContentType.Pkcs12, password);
        }
    }

    /// <summary>
    /// The managed store for the types from 6 up: PFX data as FileCertStore reads it, and a PEM RSA
    /// private key (PKCS#1 "RSA PRIVATE KEY" or unencrypted PKCS#8 "PRIVATE KEY") standing alone,
    /// which is how an SSH key file is loaded.
    /// </summary>
    internal sealed class PfxCertStore : FileCertStore
    {
        private bool hasKey = false;
        private RSAParameters key;
        private IValueWriterBase publicKey = null;
        private int publicKeyType = 0;

        // ssh-rsa (e, n), ecdsa-sha2-nistpN (curve, Q) and ssh-ed25519 (key) blobs (RFC 4253, 5656, 8709).
        private static IValueWriterBase ReadSshPublicKey(byte[] blob, out int keyType)
        {
            ByteReader reader = new ByteReader(blob);
            string name = reader.ReadString();
            if (name == "ssh-rsa") {
                keyType = 1;
                byte[] e = reader.ReadBytes();
                byte[] n = reader.ReadBytes();
                return AsymmetricKeyFactory.e("RSA").GeneratePrivate(new RsaPublicKeyParameters(Item(Unsigned(n)), Item(Unsigned(e))));
            }
            if (name == "ssh-ed25519") {
                keyType = 4;
                return new EdDsaPublicKey(reader.ReadBytes(), new EdCurveId(3));
            }
            if (name.StartsWith("ecdsa-sha2-", StringComparison.Ordinal)) {
                keyType = 3;
                string curve = reader.ReadString();
                CipherKey point = new CipherKey();
                point.dH(curve);
                point.dd(reader.ReadBytes());
                return new EcPublicKey(Item(point.iux), Item(point.iuy), EcKeyObject.ToCurve(point.iva), curve);
            }
            throw new EngineException(280, "Unsupported SSH public key type " + name + ".");
        }

        public PfxCertStore() : base(false) {}

        public override void Load(int storeType, byte[] data, string password)
        {
            string text = StringHelper.AI(ReadData(storeType, data));
            publicKey = null;
            if (storeType == 10 || storeType == 13) {
                // An SSH public key: the wire blob (10) or an OpenSSH public key file line (13).
                byte[] blob = storeType == 10 ? data : Convert.FromBase64String(text.Trim().Split(' ')[1]);
                publicKey = ReadSshPublicKey(blob, out publicKeyType);
                certs = new X509Certificate2Collection();
                hasKey = false;
                return;
            }
            hasKey = ReadPemKey(text, out key);
            if (!hasKey) { base.Load(storeType, data, password); return; }
            certs = new X509Certificate2Collection();
            if (text.IndexOf("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal) >= 0) base.Load(storeType, data, password);
        }

        internal static bool ReadPemKey(string text, out RSAParameters key)
        {
            key = new RSAParameters();
            if (text.IndexOf("-----BEGIN RSA PRIVATE KEY-----", StringComparison.Ordinal) >= 0) {
                key = ReadRsaKey(CertEncoder.LA(Armour(text, "RSA PRIVATE KEY"), "RSA PRIVATE KEY"));
                return true;
            }
            if (text.IndexOf("-----BEGIN PRIVATE KEY-----", StringComparison.Ordinal) >= 0) {
                Asn1Reader info = new Asn1Reader(CertEncoder.LA(Armour(text, "PRIVATE KEY"), "PRIVATE KEY"));
                info.BeginSequence();
                info.ReadIntegerBytes();
                info.ReadElement();
                key = ReadRsaKey(info.ReadOctetString());
                return true;
            }
            return false;
        }

        private static string Armour(string text, string label)
        {
            int start = text.IndexOf("-----BEGIN " + label + "-----", StringComparison.Ordinal);
            string end = "-----END " + label + "-----";
            return text.Substring(start, text.IndexOf(end, start, StringComparison.Ordinal) + end.Length - start);
        }

        private static RSAParameters ReadRsaKey(byte[] der)
        {
            Asn1Reader reader = new Asn1Reader(der);
            reader.BeginSequence();
            reader.ReadIntegerBytes();
            RSAParameters p = new RSAParameters();
            p.Modulus = Unsigned(reader.ReadIntegerBytes());
            p.Exponent = Unsigned(reader.ReadIntegerBytes());
            p.D = Unsigned(reader.ReadIntegerBytes());
            p.P = Unsigned(reader.ReadIntegerBytes());
            p.Q = Unsigned(reader.ReadIntegerBytes());
            p.DP = Unsigned(reader.ReadIntegerBytes());
            p.DQ = Unsigned(reader.ReadIntegerBytes());
            p.InverseQ = Unsigned(reader.ReadIntegerBytes());
            return p;
        }

        private static byte[] Unsigned(byte[] value)
        {
            int i = 0;
            while (i < value.Length - 1 && value[i] == 0) i++;
            return StringHelper.SubArray(value, i, value.Length - i);
        }

        private static ValueItem Item(byte[] magnitude) { return new ValueItem(1, magnitude); }

        public override int GetKeyType() { return publicKey != null ? publicKeyType : hasKey ? 1 : base.GetKeyType(); }
        public override bool HasPrivateKey(string storeName) { return hasKey || base.HasPrivateKey(storeName); }

        public override IValueReaderBase GetPrivateKey(string storeName)
        {
            if (!hasKey) return base.GetPrivateKey(storeName);
            return AsymmetricKeyFactory.e("RSA").GeneratePublic(new RsaPrivateCrtParameters(Item(key.Modulus), Item(key.Exponent), Item(key.D), Item(key.P), Item(key.Q), Item(key.DP), Item(key.DQ), Item(key.InverseQ)));
        }

        public override IValueWriterBase GetPublicKey(string storeName, byte[] data)
        {
            if (publicKey != null) return publicKey;
            if (!hasKey) return base.GetPublicKey(storeName, data);
            return AsymmetricKeyFactory.e("RSA").GeneratePrivate(new RsaPublicKeyParameters(Item(key.Modulus), Item(key.Exponent)));
        }
    }

    /// <summary>A PKCS#7 (P7B) certificate bag; y and Tm build one, certificate by certificate.</summary>
    internal sealed class Pkcs7CertStore : FileCertStore
    {
        public override void Load(int storeType, byte[] data, string password)
        {
            certs = new X509Certificate2Collection();
            byte[] content = ReadData(storeType, data);
            if (StringHelper.AI(content).IndexOf("-----BEGIN PKCS7-----", StringComparison.Ordinal) >= 0) content = CertEncoder.LA(StringHelper.AI(content), "PKCS7");
            // Read by BouncyCastle: Mono's X509Certificate2Collection.Import takes no PKCS#7.
            foreach (Org.BouncyCastle.X509.X509Certificate cert in new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificates(content))
                certs.Add(new X509Certificate2(cert.GetEncoded()));
        }

        // The certificate that the PKCS#7 data carries.
        public byte[] b()
        {
            if (certs.Count == 0) throw new EngineException(271, "No certificate in the PKCS#7 data.");
            return certs[0].RawData;
        }

        // An empty signed-data ContentInfo (no content, no signers).
        public static ContentInfo4 y()
        {
            ContentInfo4 info = new ContentInfo4();
            info.ContentType.oid = "1.2.840.113549.1.7.2";
            SignedDataStructure signed = new SignedDataStructure();
            signed.ContentInfo.ContentType.oid = "1.2.840.113549.1.7.1";
            signed.ContentInfo.ContentTag.SetTopLevel(false);
            info.ContentTag.Content = signed;
            return info;
        }

        public static void Tm(ContentInfo4 info, byte[] certificate)
        {
            ExtendedCertificateOrCertificate entry = new ExtendedCertificateOrCertificate();
            entry.Decode(certificate);
            ((SignedDataStructure)info.ContentTag.Content).CertificatesTagged.Add(entry);
        }
    }

    /// <summary>The user (type 0) or machine (type 1) certificate store named by the store data, e.g. "MY".</summary>
    internal class SystemCertStore : FileCertStore
    {
        private StoreLocation location = StoreLocation.CurrentUser;
        private string name = "MY";

        public override void Load(int storeType, byte[] data, string password)
        {
            location = storeType == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;
            name = StringHelper.AN(StringHelper.AI(data)) ? "MY" : StringHelper.AI(data);
            X509Store store = new X509Store(name, location);
            store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
            try { certs = new X509Certificate2Collection(store.Certificates); } finally { store.Close(); }
        }

        public override void Remove(string storeName)
        {
            X509Certificate2 cert = Find(storeName);
            if (cert == null) return;
            X509Store store = new X509Store(name, location);
            store.Open(OpenFlags.ReadWrite);
            try { store.Remove(cert); } finally { store.Close(); }
            certs.Remove(cert);
        }

        public override void Import(byte[] data, string storeName, string password, int storeType)
        {
            X509Certificate2Collection added = new X509Certificate2Collection();
            added.Import(ReadData(storeType, data), password, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            X509Store store = new X509Store(name, location);
            store.Open(OpenFlags.ReadWrite);
            try { store.AddRange(added); } finally { store.Close(); }
            certs.AddRange(added);
        }

        // N imports a PFX or certificate under the subject; Hv closes the store.
        public void N(byte[] data, string password, string subject) { Import(data, subject, password, 3); }
        public void Hv() { Dispose(); }
    }

    /// <summary>The system store as the Windows path opens it; U sets whether imported PFX keys persist.</summary>
    internal sealed class WindowsCertStore : SystemCertStore
    {
        private bool persistKey = true;
        public void U(bool value) { persistKey = value; }

        // a: a PFX with its key, X: a certificate, Tx: a certificate as DER; the import action is
        // the store's own (an existing certificate is replaced).
        public void a(byte[] pfx, string subject, string password, int action) { Import(pfx, subject, password, 3); }
        public void X(byte[] data, string subject, int action) { Import(data, subject, "", 3); }
        public void Tx(byte[] data, int action) { Import(data, "", "", 3); }

        // TPM keys (Microsoft Platform Crypto Provider): h imports a key under the container name,
        // W reads the key named keyName back through its migration password, with the store's
        // certificate that has a key.
        public void h(KeyParameterStore key, string container, int action, string migrationPassword)
        {
            NativeMethods.k(container, CertEncoder.ot(key), 0u, 0, "Microsoft Platform Crypto Provider", CertEncoder.on(key.KeyType), migrationPassword);
        }

        public CertStore W(string keyName, string password, string blobType, string migrationPassword, string keyPbes, string certPbes)
        {
            KeyParameterStore key = new KeyParameterStore();
            CertEncoder.M(key, NativeMethods.y(keyName, "Microsoft Platform Crypto Provider", migrationPassword), false, false, "");
            X509Certificate2 cert = null;
            foreach (X509Certificate2 item in certs) if (cert == null || item.HasPrivateKey) cert = item;
            if (cert == null) throw new EngineException(288, "Cannot export certificate.");
            CertStore store = new CertStore();
            store.g(cert.RawData, false, "");
            store.D(key);
            return store;
        }
    }
}
