// CertMgr's jobs, run behind its licence check: at the engine CertMgr's constructor creates
// (CertificateManager), set up as the constructor does, with this example as the owner of its events,
// calling the engine methods CertMgr's public methods call (named beside each job).
// Usage: mono SftpClientExample.exe cert JOB ARGS...   (no JOB: the list below)
// Store types are CertStoreTypes numbers: 0 user, 2 PFX file, 6 PEM key file, 11 P7B file, 99 auto.
using System;
using System.IO;
using SftpClient;

public static class CertJobs
{
    const string Usage = @"cert jobs (TYPE: CertStoreTypes number; STORE: a file for file types, a store name for 0/1):
  read FILE                                   ReadCertificate: subject, issuer, serial, validity, public key
  csr FILE                                    ReadCSR: the request's subject and public key
  key OUT                                     CreateKey: a new RSA key, written to OUT as PEM (config CreatedKey)
  create TYPE STORE PASSWORD SUBJECT SERIAL   CreateCertificate: a new key and its self-signed certificate in STORE
  issue TYPE STORE PASSWORD TOSTORE SUBJECT SERIAL   IssueCertificate, signed by the first certificate of STORE, into user store TOSTORE
  gencsr KEYFILE SUBJECT OUT                  GenerateCSR for the key in KEYFILE (config CSRKey)
  signcsr TYPE STORE PASSWORD CSR SERIAL OUT  SignCSR with the first certificate of STORE
  importcsr TYPE STORE SIGNED                 ImportSignedCSR onto the key of STORE
  list TYPE STORE [PASSWORD]                  ListStoreCertificates, with whether each has its private key
  export TYPE STORE PASSWORD FORMAT KEY OUT [OUTPASSWORD]   ExportCertificate (FORMAT PEM or PFX, KEY yes or no)
  import FILE PASSWORD TOSTORE                ImportCertificate into user store TOSTORE
  delete TOSTORE SUBJECT                      DeleteCertificate from user store TOSTORE
  chain TYPE STORE [PASSWORD]                 ShowCertificateChain of the first certificate of STORE
  crl FILE CAFILE                             CheckCRL (config CACertFilePaths=CAFILE)
  ocsp FILE CAFILE                            CheckOCSP
  windows                                     the jobs that need Windows, each with what it says here";

    // The owner CertMgr would be: the engine's events arrive here.
    sealed class Owner : ICertEvents
    {
        public void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo)
        {
            Console.WriteLine("CertChain: {0} (issuer {1}, serial {2}) trust status 0x{3:x} info 0x{4:x}", certSubject, certIssuer, certSerialNumber, trustStatus, trustInfo);
        }
        public void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey)
        {
            Console.WriteLine("CertList: {0} (issuer {1}, serial {2}) private key: {3}", certSubject, certIssuer, certSerialNumber, hasPrivateKey);
        }
        public void FireKeyList(string keyContainer, int keyType, string algId, int keyLength) { Console.WriteLine("KeyList: {0} {1} {2} {3}", keyContainer, keyType, algId, keyLength); }
        public void FireError(int errorCode, string description) { Console.WriteLine("Error: {0} {1}", errorCode, description); }
        public void FireStoreList(string certStore) { Console.WriteLine("StoreList: " + certStore); }
        public void FireLog(int logLevel, string message, string logType) { }
    }

    // As CertMgr's constructor creates and sets up its engine.
    internal static CertificateManager Engine(ICertEvents owner)
    {
        CertificateManager obj = new CertificateManager(owner, new object());
        ((ICharsetProvider)obj).SetProductName("RaldaRix");
        ((ICharsetProvider)obj).SetBuildNumber("9045");
        obj.SetStoreContent(StringHelper.ToBytes("MY"));
        obj.SetStorePassword("");
        obj.SetCertStoreType(0);
        obj.SetExportFormat("PFX");
        obj.SetExportPrivateKey(true);
        return obj;
    }

    // CertMgr's CertStoreType, CertStore and CertStorePassword.
    static void Store(CertificateManager obj, string type, string store, string password)
    {
        obj.SetCertStoreType(int.Parse(type));
        obj.SetStoreContent(StringHelper.ToBytes(store));
        obj.SetStorePassword(password);
    }

    // CertMgr's Cert setter, with the certificate a Certificate object would hold: the first of the store.
    static void Select(CertificateManager obj, string type, string store, string password)
    {
        obj.SetCertificate(new NativeCertificate(int.Parse(type), StringHelper.ToBytes(store), password, "*"));
    }

    public static int Run(string[] args)
    {
        if (args.Length == 0) { Console.WriteLine(Usage); return 2; }
        CertificateManager obj = Engine(new Owner());
        try
        {
            string[] a = args;
            switch (a[0])
            {
                case "read":
                    obj.ReadCertificate(a[1]);
                    Show(obj.GetCertificate());
                    break;
                case "csr":
                    Console.WriteLine("subject: " + obj.ReadCsr(a[1]));
                    IFieldSource key = (IFieldSource)obj.GetCertificate().GetPublicKeyObject();
                    Console.WriteLine("public key: RSA modulus {0} exponent {1}", Hex(key.GetModulus()), Hex(key.GetPublicExponent()));
                    break;
                case "key":
                    obj.GenerateKey("certjobs");
                    string created = obj.GetOrSetConfig("CreatedKey");
                    File.WriteAllText(a[1], created);
                    Console.Write(created.Substring(created.IndexOf("-----BEGIN PUBLIC KEY", StringComparison.Ordinal)));
                    break;
                case "create":
                    Store(obj, a[1], a[2], a[3]);
                    obj.GetOrSetConfig("BasicConstraints=30030101ff"); // CA:TRUE, so that it can issue
                    obj.CreateCertificate(a[4], int.Parse(a[5]));
                    Show(obj.GetCertificate());
                    break;
                case "issue":
                    Select(obj, a[1], a[2], a[3]);
                    Store(obj, "0", a[4], "");
                    obj.IssueCertificate(a[5], int.Parse(a[6]));
                    Show(obj.GetCertificate());
                    break;
                case "gencsr":
                    obj.GetOrSetConfig("CSRKey=" + File.ReadAllText(a[1]));
                    File.WriteAllText(a[3], obj.CreateCsr(a[2], "certjobs"));
                    Console.Write(File.ReadAllText(a[3]));
                    break;
                case "signcsr":
                    Select(obj, a[1], a[2], a[3]);
                    File.WriteAllText(a[6], obj.SignCsr(File.ReadAllBytes(a[4]), int.Parse(a[5])));
                    obj.ReadCertificate(a[6]);
                    Show(obj.GetCertificate());
                    break;
                case "importcsr":
                    Store(obj, a[1], a[2], "");
                    obj.ImportSignedCsr(File.ReadAllBytes(a[3]), "certjobs");
                    break;
                case "list":
                    Store(obj, a[1], a[2], a.Length > 3 ? a[3] : "");
                    Console.Write(obj.ListCertificates());
                    break;
                case "export":
                    Select(obj, a[1], a[2], a[3]);
                    obj.SetExportFormat(a[4]);
                    obj.SetExportPrivateKey(a[5] == "yes");
                    obj.ExportCertificate(a[6], a.Length > 7 ? a[7] : "");
                    Console.WriteLine("wrote {0} ({1} bytes)", a[6], new FileInfo(a[6]).Length);
                    break;
                case "import":
                    Store(obj, "0", a[3], "");
                    obj.ImportCertificate(a[1], a[2], "*");
                    Console.Write(obj.ListCertificates());
                    break;
                case "delete":
                    obj.SetCertificate(new NativeCertificate(0, StringHelper.ToBytes(a[1]), "", a[2]));
                    obj.DeleteCertificate();
                    Store(obj, "0", a[1], "");
                    Console.Write(obj.ListCertificates());
                    break;
                case "chain":
                    Select(obj, a[1], a[2], a.Length > 3 ? a[3] : "");
                    Console.Write(obj.ShowCertificateChain());
                    break;
                case "crl":
                case "ocsp":
                    obj.ReadCertificate(a[1]);
                    obj.GetOrSetConfig("CACertFilePaths=" + a[2]);
                    if (a[0] == "crl") obj.CheckCrlRevocation(); else obj.CheckOcspRevocation();
                    Console.WriteLine("{0}: {1} is not revoked", a[0], obj.GetCertificate().GetSubject());
                    break;
                case "windows":
                    Windows("ListCertificateStores", () => obj.ListCertStores());
                    Windows("ListMachineStores", () => obj.ListMachineCertStores());
                    Windows("ListKeys", () => obj.ListKeyContainers());
                    Windows("DeleteKey", () => { obj.DeleteKeyContainer("certjobs"); return ""; });
                    Windows("ImportSignedCSR", () => { obj.ImportSignedCsr(new byte[0], "certjobs"); return ""; });
                    Windows("ListStoreCertificates of a PKCS#11 token", () => { Store(obj, "23", "/usr/lib/softhsm/libsofthsm2.so", ""); return obj.ListCertificates(); });
                    Windows("CreateCertificate with the TPM key storage provider", () => { obj.GetOrSetConfig("KSP=Microsoft Platform Crypto Provider"); obj.CreateCertificate("CN=tpm", 1); return ""; });
                    break;
                default:
                    Console.WriteLine(Usage);
                    return 2;
            }
            return 0;
        }
        catch (EngineException e)
        {
            // What CertMgr hands on as RaldaRixException.
            Console.WriteLine("failed: {0} {1}", e.GetCode(), e.GetDescription());
            return 1;
        }
        catch (Exception e)
        {
            // What CertMgr lets through unwrapped.
            Console.WriteLine("failed: {0}: {1}", e.GetType().Name, e.Message);
            return 1;
        }
    }

    static void Windows(string job, Func<string> call)
    {
        try { Console.WriteLine("{0}: ran: {1}", job, call()); }
        catch (EngineException e) { Console.WriteLine("{0}: {1} {2}", job, e.GetCode(), e.GetDescription()); }
    }

    static string Hex(ValueItem v) { return StringHelper.ToHex(v.ToByteArray()).TrimStart('0'); }

    static void Show(NativeCertificate c)
    {
        Console.WriteLine("subject: " + c.GetSubject());
        Console.WriteLine("issuer: " + c.GetIssuer());
        Console.WriteLine("serial: " + c.GetSerialNumber());
        Console.WriteLine("valid: {0} to {1}", c.GetEffectiveDate(), c.GetExpirationDate());
        Console.WriteLine("public key: {0} {1} bits {2}", c.GetPublicKeyAlgorithm(), c.GetKeySize(), c.GetPublicKeyString());
        Console.WriteLine("private key: " + c.HasPrivateKey());
    }
}
