using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Tests.CertMgr
{
    /// <summary>
    /// The inputs of the certificate tests, made with openssl in a temporary folder: a CA root (root.pem/.key/.der),
    /// good.pem and revoked.pem issued by it (their CRL at http://127.0.0.1:CrlPort/root.crl, their OCSP responder at
    /// http://127.0.0.1:OcspPort), the CRL that revokes revoked.pem, good.csr, chain.pem and chain.p7b (good + root),
    /// rootkey.pem (root with its key) and good.pfx (good with its key, password "secret").
    /// The CRL is served by python3's http.server and the responder is openssl ocsp (it listens on every address: openssl
    /// 3.0 takes only a port number), both started here, their output unread, and stopped on Dispose.
    /// </summary>
    public sealed class Pki : IDisposable
    {
        public const int CrlPort = 28465, OcspPort = 28466;
        public const string Store = "CertMgrTests";
        // Each run has its own root, so that a root a failed run left trusted is never taken for it.
        public readonly string RootName = "CJ Test Root " + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string Dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "certmgr-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process crl, ocsp;

        public Pki()
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path("ca.cnf"), "[ca]\ndefault_ca = cj\n[cj]\ndatabase = index.txt\nnew_certs_dir = .\ncertificate = root.pem\n" +
                "private_key = root.key\nserial = serial\ndefault_md = sha256\ndefault_days = 30\ndefault_crl_days = 30\npolicy = any\n" +
                "[any]\ncommonName = supplied\n[leaf]\nbasicConstraints = CA:FALSE\n" +
                "crlDistributionPoints = URI:http://127.0.0.1:" + CrlPort + "/root.crl\nauthorityInfoAccess = OCSP;URI:http://127.0.0.1:" + OcspPort + "\n");
            File.WriteAllText(Path("index.txt"), "");
            File.WriteAllText(Path("serial"), "1000\n");
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout root.key -out root.pem -days 30 -subj \"/CN=" + RootName + "/O=Cert Jobs\" " +
                "-addext basicConstraints=critical,CA:TRUE -addext keyUsage=keyCertSign,cRLSign,digitalSignature");
            OpenSsl("x509 -in root.pem -outform DER -out root.der");
            foreach (string name in new[] { "good", "revoked" })
            {
                OpenSsl("req -new -newkey rsa:2048 -nodes -keyout " + name + ".key -out " + name + ".csr -subj /CN=" + name + ".test");
                OpenSsl("ca -batch -config ca.cnf -extensions leaf -notext -in " + name + ".csr -out " + name + ".pem");
            }
            OpenSsl("ca -config ca.cnf -revoke revoked.pem");
            OpenSsl("ca -config ca.cnf -gencrl -out root.crl.pem");
            OpenSsl("crl -in root.crl.pem -outform DER -out root.crl");
            File.WriteAllText(Path("chain.pem"), File.ReadAllText(Path("good.pem")) + File.ReadAllText(Path("root.pem")));
            OpenSsl("crl2pkcs7 -nocrl -certfile chain.pem -outform DER -out chain.p7b");
            File.WriteAllText(Path("rootkey.pem"), File.ReadAllText(Path("root.pem")) + File.ReadAllText(Path("root.key")));
            OpenSsl("pkcs12 -export -legacy -in good.pem -inkey good.key -out good.pfx -passout pass:secret");
            // Mono keeps the user's stores in files; the test store and the trusted roots must exist before the engine
            // opens them (it opens them only if they exist).
            foreach (string store in new[] { Store, "Root" })
                using (X509Store created = new X509Store(store, StoreLocation.CurrentUser)) created.Open(OpenFlags.ReadWrite);
            crl = Start("python3", "-m http.server " + CrlPort + " --bind 127.0.0.1");
            ocsp = Start("openssl", "ocsp -index index.txt -port " + OcspPort + " -rsigner root.pem -rkey root.key -CA root.pem");
            WaitForPort(CrlPort);
            // The responder serves one connection at a time and hangs on an empty one, so it is not probed: it prints
            // "ACCEPT ..." once it listens.
            if (ocsp.StandardOutput.ReadLine() == null) throw new InvalidOperationException("openssl ocsp: " + ocsp.StandardError.ReadToEnd());
        }

        public string Path(string name) { return System.IO.Path.Combine(Dir, name); }

        /// <summary>Runs openssl in the folder and returns what it printed; a failure throws.</summary>
        public string OpenSsl(string arguments) { return Run("openssl", arguments); }

        /// <summary>Runs a program in the folder and returns what it printed; a failure throws.</summary>
        public string Run(string program, string arguments)
        {
            using (Process p = Start(program, arguments))
            {
                string output = p.StandardOutput.ReadToEnd();
                string errors = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException(program + " " + arguments + ": " + errors);
                return output;
            }
        }

        private Process Start(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments)
            {
                WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            return Process.Start(info);
        }

        private static void WaitForPort(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("nothing listens on port " + port);
        }

        public void Dispose()
        {
            foreach (Process p in new[] { crl, ocsp })
            {
                if (!p.HasExited) p.Kill();
                p.WaitForExit();
                p.Dispose();
            }
            Directory.Delete(Dir, true);
        }
    }
}
