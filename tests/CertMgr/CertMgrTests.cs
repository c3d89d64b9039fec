using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SftpClient;
using Xunit;

namespace Tests.CertMgr
{
    /// <summary>
    /// CertMgr's jobs behind its licence check: at CertificateManager, created and set up as CertMgr's constructor does,
    /// with the test as the owner of its events, calling the engine methods CertMgr's public methods call. Inputs and
    /// the CRL and OCSP servers come from <see cref="Pki"/>; the user stores are Mono's.
    /// </summary>
    public class CertMgrTests : IClassFixture<Pki>, ICertEvents
    {
        private readonly Pki pki;
        private readonly List<string> listed = new List<string>();
        private readonly List<string> chain = new List<string>();

        public CertMgrTests(Pki pki) { this.pki = pki; }

        public void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo)
        {
            chain.Add(certSubject + "|" + trustStatus);
        }
        public void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey)
        {
            listed.Add(certSubject + "|" + hasPrivateKey);
        }
        public void FireKeyList(string keyContainer, int keyType, string algId, int keyLength) { }
        public void FireError(int errorCode, string description) { }
        public void FireStoreList(string certStore) { }
        public void FireLog(int logLevel, string message, string logType) { }

        // The engine as CertMgr's constructor creates and sets it up (the example's), with the test as its owner.
        private CertificateManager Engine() { return CertJobs.Engine(this); }

        // CertMgr's CertStoreType, CertStore and CertStorePassword.
        private static void Store(CertificateManager obj, int type, string store, string password)
        {
            obj.SetCertStoreType(type);
            obj.SetStoreContent(StringHelper.ToBytes(store));
            obj.SetStorePassword(password);
        }

        // CertMgr's Cert setter, given the certificate of a store that holds subject.
        private static void Select(CertificateManager obj, int type, string store, string subject)
        {
            obj.SetCertificate(new NativeCertificate(type, StringHelper.ToBytes(store), "", subject));
        }

        private List<string> List(int type, string store, string password)
        {
            CertificateManager obj = Engine();
            Store(obj, type, store, password);
            listed.Clear();
            obj.ListCertificates();
            return listed;
        }

        private string X509(string file, string option)
        {
            string line = pki.OpenSsl("x509 -in " + file + " -noout " + option).Trim();
            return line.Substring(line.IndexOf('=') + 1);
        }

        private static DateTime Date(string engineDate) { return DateTime.ParseExact(engineDate, "dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture); }
        private static DateTime OpenSslDate(string date) { return DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss'Z'", CultureInfo.InvariantCulture); }

        [Fact]
        public void ReadCertificateFromPemAndDer()
        {
            foreach (string file in new[] { "root.pem", "root.der" })
            {
                CertificateManager obj = Engine();
                obj.ReadCertificate(pki.Path(file));
                NativeCertificate cert = obj.GetCertificate();
                Assert.Equal(X509("root.pem", "-subject -nameopt RFC2253"), cert.GetSubject().Replace(", ", ","));
                Assert.Equal(X509("root.pem", "-issuer -nameopt RFC2253"), cert.GetIssuer().Replace(", ", ","));
                Assert.Equal(X509("root.pem", "-serial"), cert.GetSerialNumber());
                Assert.Equal(OpenSslDate(X509("root.pem", "-startdate -dateopt iso_8601")), Date(cert.GetEffectiveDate()));
                Assert.Equal(OpenSslDate(X509("root.pem", "-enddate -dateopt iso_8601")), Date(cert.GetExpirationDate()));
                Assert.Contains(X509("root.pem", "-modulus").ToLowerInvariant(), cert.GetPublicKeyString());
            }
        }

        [Fact]
        public void SubjectAltNamesWithANameOfAnotherKind()
        {
            pki.OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout san.key -out san.pem -days 30 -subj /CN=san.test -addext subjectAltName=DNS:san.test,RID:1.2.3.4");
            CertificateManager obj = Engine();
            obj.ReadCertificate(pki.Path("san.pem"));
            Assert.StartsWith("DNS:san.test, RID:", obj.GetOrSetConfig("SubjectAltNames"));
        }

        [Fact]
        public void SshFingerprintOfADsaCertificateKey()
        {
            // Mono reads DSA keys of 1024 bits only.
            pki.OpenSsl("dsaparam -out dsa.param 1024");
            pki.OpenSsl("req -x509 -newkey dsa:dsa.param -nodes -keyout dsa.key -out dsa.pem -days 30 -subj /CN=dsa.test");
            pki.OpenSsl("x509 -in dsa.pem -noout -pubkey -out dsa.pub");
            File.WriteAllText(pki.Path("dsa.ssh"), pki.Run("ssh-keygen", "-i -m PKCS8 -f dsa.pub"));
            string md5 = pki.Run("ssh-keygen", "-l -E md5 -f dsa.ssh").Split(' ')[1]; // "1024 MD5:xx:... no comment (DSA)"
            CertificateManager obj = Engine();
            obj.ReadCertificate(pki.Path("dsa.pem"));
            Assert.Equal(md5, "MD5:" + obj.GetCertificate().GetFingerprint("MD5"));
        }

        [Fact]
        public void ReadCsr()
        {
            CertificateManager obj = Engine();
            Assert.Equal("CN=good.test", obj.ReadCsr(pki.Path("good.csr")));
            IFieldSource key = (IFieldSource)obj.GetCertificate().GetPublicKeyObject();
            string modulus = pki.OpenSsl("req -in good.csr -noout -modulus").Trim().Substring("Modulus=".Length);
            Assert.Equal(modulus.ToLowerInvariant(), StringHelper.ToHex(key.GetModulus().ToByteArray()).TrimStart('0'));
        }

        [Fact]
        public void CreateSelfSignedCertificateInPemKeyFileAndPfx()
        {
            CertificateManager obj = Engine();
            Store(obj, 6, pki.Path("created.pem"), "");
            obj.GetOrSetConfig("BasicConstraints=30030101ff");
            obj.GetOrSetConfig("CertUsage=Digital Signature, Certificate Signing");
            obj.CreateCertificate("CN=Created Root, O=Cert Jobs", 5);
            Assert.True(obj.GetCertificate().HasPrivateKey());
            Assert.Contains("created.pem: OK", pki.OpenSsl("verify -CAfile created.pem created.pem"));
            Assert.Equal(pki.OpenSsl("x509 -in created.pem -noout -modulus"), pki.OpenSsl("rsa -in created.pem -noout -modulus"));
            Assert.Equal("05", X509("created.pem", "-serial"));
            Assert.Contains("Digital Signature, Certificate Sign", pki.OpenSsl("x509 -in created.pem -noout -ext keyUsage"));

            obj = Engine();
            Store(obj, 2, pki.Path("created.pfx"), "secret");
            obj.CreateCertificate("CN=Created Pfx", 6);
            Assert.True(obj.GetCertificate().HasPrivateKey());
            string pfx = pki.OpenSsl("pkcs12 -legacy -in created.pfx -passin pass:secret -nodes");
            Assert.Contains("subject=CN = Created Pfx", pfx);
            Assert.Contains("-----BEGIN PRIVATE KEY-----", pfx);
        }

        [Fact]
        public void IssueCertificateSignedByTheRootIntoTheUserStore()
        {
            CertificateManager obj = Engine();
            Select(obj, 6, pki.Path("rootkey.pem"), "*");
            Store(obj, 0, Pki.Store, "");
            obj.IssueCertificate("CN=issued by " + pki.RootName, 11);
            File.WriteAllBytes(pki.Path("issued.pem"), obj.GetCertificate().GetEncoded());
            obj.DeleteCertificate();
            Assert.Contains("issued.pem: OK", pki.OpenSsl("verify -CAfile root.pem issued.pem"));
            Assert.Equal("CN=issued by " + pki.RootName, X509("issued.pem", "-subject -nameopt RFC2253"));
        }

        [Fact]
        public void GenerateCsrForAKeySignItAndImportItBack()
        {
            CertificateManager obj = Engine();
            obj.GenerateKey("certmgrtests");
            string key = obj.GetOrSetConfig("CreatedKey");
            File.WriteAllText(pki.Path("new.key"), key);
            obj.GetOrSetConfig("CSRKey=" + key);
            File.WriteAllText(pki.Path("new.csr"), obj.CreateCsr("CN=new.test, O=Cert Jobs", "certmgrtests"));
            pki.OpenSsl("req -in new.csr -noout -verify");
            Assert.Equal(pki.OpenSsl("rsa -in new.key -noout -modulus"), pki.OpenSsl("req -in new.csr -noout -modulus"));

            Select(obj, 6, pki.Path("rootkey.pem"), "*");
            File.WriteAllText(pki.Path("new.pem"), obj.SignCsr(File.ReadAllBytes(pki.Path("new.csr")), 12));
            Assert.Contains("new.pem: OK", pki.OpenSsl("verify -CAfile root.pem new.pem"));
            Assert.Equal("CN=new.test,O=Cert Jobs", X509("new.pem", "-subject -nameopt RFC2253"));

            // Importing it back onto a key container needs Windows (the engine refuses first).
            EngineException e = Assert.Throws<EngineException>(() => obj.ImportSignedCsr(File.ReadAllBytes(pki.Path("new.pem")), "certmgrtests"));
            Assert.Equal(702, e.GetCode());
        }

        [Fact]
        public void ListFileStoresWithTheirPrivateKeys()
        {
            Assert.Equal(new[] { "O=Cert Jobs, CN=" + pki.RootName + "|True" }, List(6, pki.Path("rootkey.pem"), ""));
            Assert.Equal(new[] { "CN=good.test|True" }, List(2, pki.Path("good.pfx"), "secret"));
            Assert.Equal(new[] { "CN=good.test|False", "O=Cert Jobs, CN=" + pki.RootName + "|False" }, List(11, pki.Path("chain.p7b"), ""));
        }

        [Fact]
        public void ExportImportIntoTheUserStoreAndDelete()
        {
            CertificateManager obj = Engine();
            Select(obj, 6, pki.Path("rootkey.pem"), "*");
            obj.SetExportFormat("PEM");
            obj.SetExportPrivateKey(false);
            obj.ExportCertificate(pki.Path("export.pem"), "");
            Assert.DoesNotContain("PRIVATE KEY", File.ReadAllText(pki.Path("export.pem")));
            Assert.Equal(X509("root.pem", "-fingerprint"), X509("export.pem", "-fingerprint"));
            obj.SetExportPrivateKey(true);
            obj.ExportCertificate(pki.Path("exportkey.pem"), "");
            Assert.Equal(pki.OpenSsl("rsa -in root.key -noout -modulus"), pki.OpenSsl("rsa -in exportkey.pem -noout -modulus"));
            obj.SetExportFormat("PFX");
            obj.ExportCertificate(pki.Path("export.pfx"), "pw");
            Assert.Contains("-----BEGIN PRIVATE KEY-----", pki.OpenSsl("pkcs12 -legacy -in export.pfx -passin pass:pw -nodes"));

            obj = Engine();
            Store(obj, 0, Pki.Store, "");
            obj.ImportCertificate(pki.Path("export.pem"), "", "*");
            Assert.Contains("O=Cert Jobs, CN=" + pki.RootName + "|False", List(0, Pki.Store, ""));
            Select(obj, 0, Pki.Store, pki.RootName);
            obj.DeleteCertificate();
            Assert.DoesNotContain("O=Cert Jobs, CN=" + pki.RootName + "|False", List(0, Pki.Store, ""));
        }

        [Fact]
        public void ChainUpToAnUnknownAndATrustedRoot()
        {
            CertificateManager obj = Engine();
            Select(obj, 6, pki.Path("chain.pem"), "*");
            obj.ShowCertificateChain();
            Assert.Equal(new[] { "CN=good.test|32", "O=Cert Jobs, CN=" + pki.RootName + "|32" }, chain); // UntrustedRoot

            CertificateManager roots = Engine();
            Store(roots, 0, "Root", "");
            roots.ImportCertificate(pki.Path("root.pem"), "", "*");
            try
            {
                chain.Clear();
                obj.ShowCertificateChain();
                Assert.Equal(new[] { "CN=good.test|0", "O=Cert Jobs, CN=" + pki.RootName + "|0" }, chain);
            }
            finally
            {
                Select(roots, 0, "Root", pki.RootName);
                roots.DeleteCertificate();
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RevocationOfAGoodAndARevokedCertificate(bool ocsp)
        {
            CertificateManager obj = Engine();
            obj.GetOrSetConfig("CACertFilePaths=" + pki.Path("root.pem"));
            Action check = ocsp ? (Action)obj.CheckOcspRevocation : obj.CheckCrlRevocation;
            obj.ReadCertificate(pki.Path("good.pem"));
            check();
            obj.ReadCertificate(pki.Path("revoked.pem"));
            EngineException e = Assert.Throws<EngineException>(check);
            Assert.Equal(280, e.GetCode());
            Assert.Contains("The certificate was revoked", e.GetDescription());
        }

        [Fact]
        public void ChainOfAFileWithoutCertificateIsRefused()
        {
            CertificateManager obj = Engine();
            Select(obj, 6, pki.Path("root.key"), "*");
            Assert.Equal(272, Assert.Throws<EngineException>(() => obj.ShowCertificateChain()).GetCode());
        }
    }
}
