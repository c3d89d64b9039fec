using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using SftpClient;
using Xunit;

namespace Tests.Ssh
{
    /// <summary>
    /// Debian's OpenSSH sshd on 127.0.0.1:2200 as tests/Ssh/sshd.sh starts it (test.sh starts it; the script is
    /// idempotent, so the tests call it too): its host, port, user, password and the user's RSA key in PEM form.
    /// </summary>
    internal static class Sshd
    {
        public static readonly string Host, User, Password, Key;
        public static readonly int Port;

        static Sshd()
        {
            string[] line = Script("sshd.sh")[0].Split(' ');
            Host = line[0]; Port = int.Parse(line[1]); User = line[2]; Password = line[3]; Key = line[4];
        }

        /// <summary>The lines a script beside the tests prints (sshd.sh, proxies.sh).</summary>
        public static string[] Script(string name)
        {
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../Ssh/" + name);
            var start = new ProcessStartInfo("bash", script) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                string[] lines = process.StandardOutput.ReadToEnd().Trim().Split('\n');
                process.WaitForExit();
                return lines;
            }
        }

        public static void Logon(SshClient engine, SshOwner owner, bool withKey = true)
        {
            SshJobs.Logon(engine, owner, Host, Port, User, withKey ? Key : Password, withKey);
        }
    }

    /// <summary>SFTPClient's jobs at its engine, TransferSession2.</summary>
    public class SftpClientTests
    {
        readonly SftpOwner owner = new SftpOwner();
        readonly TransferSession2 sftp;

        public SftpClientTests()
        {
            sftp = Engines.Sftp(owner);
        }

        // A new folder of its own in the user's home.
        string InNewFolder()
        {
            string dir = "sftp-" + Guid.NewGuid().ToString("N");
            sftp.CreateRemoteDirectory(dir);
            sftp.ChangeDirectory(dir);
            return dir;
        }

        [Fact]
        public void LogsOnWithTheKeyAndWithThePassword()
        {
            Sshd.Logon(sftp, owner, withKey: true);
            Assert.True(sftp.IsConnected());
            sftp.Disconnect();
            Assert.False(sftp.IsConnected());
            sftp.SetUserAuthMode(2);
            Sshd.Logon(sftp, owner, withKey: false);
            Assert.True(sftp.IsConnected());
            Assert.Equal("/home/" + Sshd.User + "/", sftp.GetRemoteDirectory());
            sftp.Disconnect();
        }

        [Fact]
        public void UploadsDownloadsAppendsAndResumes()
        {
            Sshd.Logon(sftp, owner);
            string dir = InNewFolder();
            string up = SshJobs.LocalFile("up.bin", 100000), more = SshJobs.LocalFile("more.bin", 3000), down = SshJobs.Fresh("down.bin");
            sftp.SetLocalFile(up);
            sftp.SetRemoteFile2("f.bin");
            sftp.StartUpload();
            sftp.SetLocalFile(down);
            sftp.StartDownload();
            Assert.Equal(File.ReadAllBytes(up), File.ReadAllBytes(down));

            sftp.SetLocalFile(more);
            sftp.StartAppend();
            sftp.SetLocalFile(down);
            sftp.SetStartByte(100000);
            sftp.StartDownload();
            Assert.Equal(File.ReadAllBytes(up).Concat(File.ReadAllBytes(more)), File.ReadAllBytes(down));
            sftp.DeleteRemoteFile("f.bin");
            sftp.ChangeDirectory("..");
            sftp.RemoveRemoteDirectory(dir);
            sftp.Disconnect();
        }

        [Fact]
        public void ListsRenamesDeletesAndKeepsAttributes()
        {
            Sshd.Logon(sftp, owner);
            string dir = InNewFolder();
            sftp.SetLocalFile(SshJobs.LocalFile("small.bin", 1234));
            sftp.SetRemoteFile2("f.bin");
            sftp.StartUpload();
            sftp.CreateRemoteDirectory("sub");
            sftp.SetRemoteFile2("");                                  // RemoteFile is the listing's file mask
            sftp.RequestDirectoryListing();
            Assert.Equal(new[] { ".", "..", "f.bin", "sub" }, owner.Listing.OrderBy(n => n, StringComparer.Ordinal));

            sftp.SetRemoteFile2("f.bin");
            sftp.LoadFileProperties();
            SftpAttributes attributes = sftp.GetFileProperties();
            Assert.Equal(1234, attributes.GetModifiedTime());          // the engine's name for the SFTP size field
            attributes.SetPermissions(Convert.ToInt32("640", 8));
            sftp.SetFileProperties(attributes);
            sftp.ApplyFileProperties();
            sftp.LoadFileProperties();
            Assert.Equal("-rw-r-----", sftp.GetFileProperties().ToPermissionString());
            sftp.GetOrSetConfig("CopyRemoteData=destfile=c.bin");                          // the copy-data extension
            sftp.GetOrSetConfig("CopyRemoteData=destfile=c.bin;writeoffset=3000000000");   // into that copy, past 2 GB
            Assert.Equal(3000001234, new FileInfo("/home/" + Sshd.User + "/" + dir + "/c.bin").Length);
            sftp.DeleteRemoteFile("c.bin");

            sftp.RenameRemoteFile("renamed.bin");
            Assert.False(sftp.FileExists("f.bin"));
            Assert.True(sftp.FileExists("renamed.bin"));
            sftp.DeleteRemoteFile("renamed.bin");
            sftp.RemoveRemoteDirectory("sub");
            owner.Listing.Clear();
            sftp.SetRemoteFile2("*.bin");
            sftp.RequestDirectoryListing();
            Assert.Empty(owner.Listing);
            sftp.ChangeDirectory("..");
            sftp.RemoveRemoteDirectory(dir);
            Assert.False(sftp.FileExists(dir));
            sftp.Disconnect();
        }

        [Fact]
        public void QueuedUploadsGoOnPastOneThatFails()
        {
            Sshd.Logon(sftp, owner);
            string dir = InNewFolder();
            string up = SshJobs.LocalFile("queued.bin", 100000);
            sftp.SetOverwrite(true);
            sftp.EnqueuePair(up, "/dev/full");                         // every write fails: the disk is full
            sftp.EnqueuePair(up, "a.bin");
            sftp.EnqueuePair(up, "b.bin");
            sftp.StartUpload();
            Assert.Single(owner.Errors);
            foreach (string name in new[] { "a.bin", "b.bin" })
            {
                string down = SshJobs.Fresh("queued-" + name);
                sftp.SetLocalFile(down);
                sftp.SetRemoteFile2(name);
                sftp.StartDownload();
                Assert.Equal(File.ReadAllBytes(up), File.ReadAllBytes(down));
                sftp.DeleteRemoteFile(name);
            }
            sftp.ChangeDirectory("..");
            sftp.RemoveRemoteDirectory(dir);
            sftp.Disconnect();
        }

        [Fact]
        public void QueuedDownloadTakesItsOwnFileTimeFromTheListing()
        {
            Sshd.Logon(sftp, owner);
            sftp.GetOrSetConfig("AsyncTransfer=false");
            sftp.GetOrSetConfig("UseFxpStat=false");                  // attributes come from the folder's listing
            sftp.GetOrSetConfig("PreserveFileTime=true");
            string down = SshJobs.Fresh("queued-profile");
            sftp.EnqueuePair(down, ".profile");                        // a file of the user's home with an old time
            sftp.StartDownload();
            Assert.Equal(File.GetLastWriteTimeUtc("/home/" + Sshd.User + "/.profile"), File.GetLastWriteTimeUtc(down));
            sftp.Disconnect();
        }

        [Fact]
        public void DownloadRangeOfAMissingFileFails()
        {
            Sshd.Logon(sftp, owner);
            Assert.Throws<EngineException>(() => sftp.DownloadRange("", "missing-" + Guid.NewGuid().ToString("N"), 0, 10, new byte[10]));
            sftp.Disconnect();
        }
    }

    /// <summary>The other clients' jobs, each at the engine its component creates.</summary>
    public class SshClientJobTests
    {
        [Fact]
        public void ScpUploadsAndDownloads()
        {
            var owner = new ScpOwner();
            var scp = Engines.Scp(owner);
            Sshd.Logon(scp, owner);
            string up = SshJobs.LocalFile("scp-up.bin", 70000), down = SshJobs.Fresh("scp-down.bin");
            scp.SetLocalFile(up);
            scp.SetRemoteFile("scp-test.bin");
            scp.PerformUpload();
            scp.SetLocalFile(down);
            scp.PerformDownload();
            Assert.Equal(File.ReadAllBytes(up), File.ReadAllBytes(down));
            scp.Disconnect();
        }

        [Fact]
        public void ScpUploadIntoAFolderKeepsANameWithASpace()
        {
            var owner = new ScpOwner();
            var scp = Engines.Scp(owner);
            Sshd.Logon(scp, owner);
            string folder = Directory.CreateDirectory(Path.Combine(SshJobs.Work, "scp-" + Guid.NewGuid().ToString("N"))).FullName;
            string name = "with space " + Path.GetFileName(folder) + ".bin", down = SshJobs.Fresh("scp-space-down.bin");
            File.WriteAllText(Path.Combine(folder, name), "spaced");
            scp.SetLocalFile(Path.Combine(folder, "*.bin"));          // a pattern goes into the folder of RemoteFile
            scp.SetRemoteFile("/tmp/x");
            scp.PerformUpload();
            scp.SetLocalFile(down);
            scp.SetRemoteFile("/tmp/" + name);
            scp.PerformDownload();
            Assert.Equal("spaced", File.ReadAllText(down));
            scp.Disconnect();
            File.Delete("/tmp/" + name);                               // sshd runs on this machine
        }

        [Fact]
        public void ScpDownloadThatCannotBeWrittenFails()
        {
            var owner = new ScpOwner();
            var scp = Engines.Scp(owner);
            Sshd.Logon(scp, owner);
            scp.SetLocalFile(SshJobs.LocalFile("scp-full.bin", 70000));
            scp.SetRemoteFile("scp-full.bin");
            scp.PerformUpload();
            scp.SetLocalFile("/dev/full");                             // every write fails: no space left
            scp.SetOverwriteEnabled(true);
            Assert.Equal(304, Assert.Throws<EngineException>(() => scp.PerformDownload()).S());
            scp.Disconnect();
        }

        [Fact]
        public void ExecReturnsStdoutStderrAndExitStatus()
        {
            var owner = new ExecOwner();
            var exec = Engines.Exec(owner);
            Sshd.Logon(exec, owner);
            exec.RunCommand("echo out; echo err >&2; exit 3");
            Assert.Equal("out\n", owner.Stdout);
            Assert.Equal("err\n", owner.Stderr);
            Assert.Equal(3, exec.GetExitStatus());
            exec.Disconnect();
        }

        [Fact]
        public void ShellRunsACommand()
        {
            var owner = new ExecOwner();
            var shell = Engines.Shell(owner);
            Sshd.Logon(shell, owner);
            shell.Execute("echo shell-$((6*7))");
            Assert.True(SshJobs.Pump(shell.WaitBriefly, () => owner.Stdout.Contains("shell-42")), owner.Stdout);
            // StripANSI drops a character-set designation, a horizontal cursor move and a title ended by ESC \.
            shell.GetOrSetConfig("StripANSI=true");
            shell.Execute("printf 'a\\033(Bb\\033[5Gc\\033]0;t\\033\\\\d\\n'");
            Assert.True(SshJobs.Pump(shell.WaitBriefly, () => owner.Stdout.Contains("abcd")), owner.Stdout);
            shell.Disconnect();
        }

        [Fact]
        public void ChannelCarriesAnExecRequestItsDataAndEof()
        {
            var owner = new SshClientOwner();
            var ssh = Engines.Channels(owner);
            Sshd.Logon(ssh, owner);
            string channel = ssh.OpenChannelAndGetId("session");
            ssh.StartService(channel, "exec", "echo on-channel; exec >&- 2>&-; sleep 10");
            Assert.True(SshJobs.Pump(ssh.WaitBriefly, () => owner.Eof.Contains(channel)));
            Assert.Equal("on-channel\n", owner.Stdout);
            ssh.CloseChannelById(channel);
            Assert.True(SshJobs.Pump(ssh.WaitBriefly, () => owner.Closed.Contains(channel)));
            ssh.Disconnect();
        }

        // Keeps the exit-signal request the server sends on a channel.
        class ExitSignalOwner : SshClientOwner, ISshChannelEvents
        {
            public byte[] ExitSignal;
            public new void FireSSHChannelRequest(string channelId, string requestType, byte[] packet, bool[] success)
            {
                if (requestType == "exit-signal") ExitSignal = packet;
            }
        }

        [Fact]
        public void ChannelReadsTheExitSignalOfAKilledCommandByFieldName()
        {
            var owner = new ExitSignalOwner();
            var ssh = Engines.Channels(owner);
            Sshd.Logon(ssh, owner);
            string channel = ssh.OpenChannelAndGetId("session");
            ssh.StartService(channel, "exec", "kill -TERM $$");
            Assert.True(SshJobs.Pump(ssh.WaitBriefly, () => owner.ExitSignal != null));
            Assert.Equal("exit-signal", ssh.ReadRequestFieldText(owner.ExitSignal, "requestType"));
            Assert.Equal("TERM", ssh.ReadRequestFieldText(owner.ExitSignal, "signalName"));
            Assert.Equal("False", ssh.ReadRequestFieldText(owner.ExitSignal, "coreDumped"));
            Assert.Equal("", ssh.ReadRequestFieldText(owner.ExitSignal, "errorMessage"));
            ssh.Disconnect();
        }

        [Fact]
        public void PlexRunsSftpAndACommandOverOneConnection()
        {
            var owner = new PlexOwner();
            var plex = Engines.Plex(owner);
            Sshd.Logon(plex, owner);
            Func<string, bool> run = id => SshJobs.Pump(plex.PollEvents, () => { lock (owner.Completed) return owner.Completed.ContainsKey(id); });
            plex.SetChannelType(3);
            plex.SetLocalFile(SshJobs.LocalFile("plex.bin", 40000));
            string remote = "plex-" + Guid.NewGuid().ToString("N");
            plex.SetRemoteFileName(remote);
            string upload = plex.UploadFileResult();
            Assert.True(run(upload));
            Assert.True(run(plex.ListDirectoryResult()));
            Assert.Contains(remote, owner.Listing);
            plex.SetChannelType(1);
            string execute = plex.ExecuteCommandResult("wc -c < " + remote + "; rm " + remote);
            Assert.True(run(execute));
            Assert.Equal("40000", owner.Stdout.Trim());
            Assert.Equal("", owner.Completed[upload] + owner.Completed[execute]);
            plex.Disconnect();
        }

        [Fact]
        public void PlexDownloadsAFileWhoseSizeIsReportedAsZeroAndFailsOnAFullDisk()
        {
            var owner = new PlexOwner();
            var plex = Engines.Plex(owner);
            Sshd.Logon(plex, owner);
            plex.SetChannelType(3);
            string down = SshJobs.Fresh("plex-version.txt");
            plex.SetLocalFile(down);
            plex.SetRemoteFileName("/proc/version");                 // procfs gives its files the size 0
            string download = plex.DownloadFileResult();
            Assert.True(SshJobs.Pump(plex.PollEvents, () => { lock (owner.Completed) return owner.Completed.ContainsKey(download); }));
            Assert.Equal("", owner.Completed[download]);
            Assert.Equal(File.ReadAllText("/proc/version"), File.ReadAllText(down));
            plex.SetOverwrite(true);
            plex.SetLocalFile("/dev/full");                          // every write fails: the disk is full
            plex.SetRemoteFileName("/etc/services");
            download = plex.DownloadFileResult();
            Assert.True(SshJobs.Pump(plex.PollEvents, () => { lock (owner.Completed) return owner.Completed.ContainsKey(download); }));
            Assert.NotEqual("", owner.Completed[download]);
            plex.Disconnect();
        }

        [Fact]
        public void X509KeyIsOfferedAsItsCertificateForX509AlgorithmsOnly()
        {
            string pem = SshJobs.Fresh("x509-key.pem");
            Process.Start(new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -subj /CN=x509-key -keyout " + pem + " -out " + pem + ".crt") { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            File.AppendAllText(pem, File.ReadAllText(pem + ".crt"));
            var sftp = Engines.Sftp(new SftpOwner());
            sftp.SetSshCert(Engines.Key(pem));                                  // an RSA key with its X.509 certificate
            Assert.Equal("CN=x509-key", new NativeCertificate(sftp.ChooseHostKey("x509v3-sign-rsa")).GetSubject());
            Assert.Equal("ssh-rsa", new ByteReader(sftp.ChooseHostKey("rsa-sha2-256")).ReadString());
        }
    }

    /// <summary>SSHTunnel (SshEngine2) and SSHReverseTunnel (SSHEngine): data both ways between a local service and sshd.</summary>
    public class TunnelTests
    {
        [Fact]
        public void LocalPortIsForwardedThroughSshd()
        {
            var echo = SshJobs.EchoService("hello");
            var tunnel = Engines.Tunnel(new TunnelOwner());
            tunnel.SetSshHost(Sshd.Host);
            tunnel.SetSshPort(Sshd.Port);
            tunnel.SetSshUser(Sshd.User);
            tunnel.SetSshPassword(Sshd.Password);
            tunnel.SetSshForwardHost("127.0.0.1");
            tunnel.SetSshForwardPort(((IPEndPoint)echo.LocalEndpoint).Port);
            int local = SshJobs.FreePort();
            tunnel.SetLocalPort(local);
            tunnel.Activate();
            try
            {
                Assert.Equal("hello / echo: through", SshJobs.Talk(local, "through", tunnel.DoEvents, true));
                Assert.True(tunnel.IsConnected());
            }
            finally
            {
                tunnel.Shutdown();
                tunnel.Dispose();
                echo.Stop();
            }
        }

        [Fact]
        public void RemoteForwardingReachesTheLocalServiceUntilCancelled()
        {
            var echo = SshJobs.EchoService();
            var owner = new ReverseOwner();
            var reverse = Engines.Reverse(owner);
            Sshd.Logon(reverse, owner);
            int remote = SshJobs.FreePort();
            reverse.RequestRemoteForwarding("127.0.0.1", remote, "127.0.0.1", ((IPEndPoint)echo.LocalEndpoint).Port);
            Assert.Equal("echo: back", SshJobs.Talk(remote, "back", reverse.WaitBriefly));
            reverse.CancelRemoteForwarding("127.0.0.1", remote);
            Assert.StartsWith("refused", SshJobs.Talk(remote, "back", reverse.WaitBriefly));
            reverse.Disconnect();
            echo.Stop();
        }
    }

    /// <summary>SFTPServer's engine (SftpServer) serves a folder to OpenSSH's sftp client; the owner decides the login.</summary>
    public class SftpServerTests
    {
        static (int Code, string Said) Sftp(int port, string batch, string options = "")
        {
            string file = Path.Combine(SshJobs.Work, "batch");
            File.WriteAllText(file, batch);
            var start = new ProcessStartInfo("sftp", options + "-b " + file + " -i " + Sshd.Key + " -P " + port +
                " -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -o LogLevel=ERROR " + Sshd.User + "@127.0.0.1")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var sftp = Process.Start(start))
            {
                string said = sftp.StandardOutput.ReadToEnd() + sftp.StandardError.ReadToEnd();
                sftp.WaitForExit();
                return (sftp.ExitCode, said);
            }
        }

        [Fact]
        public void OpenSshSftpListsPutsAndGets()
        {
            string root = Path.Combine(SshJobs.Work, "served");
            if (Directory.Exists(root)) Directory.Delete(root, true);
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "served.txt"), "served\n");
            string up = SshJobs.LocalFile("server-up.bin", 30000), got = SshJobs.Fresh("server-got.txt");
            var owner = new ServerOwner { User = Sshd.User, PublicKey = File.ReadAllText(Sshd.Key + ".pub").Split(' ')[1] };
            var server = Engines.Server(owner);
            int port = SshJobs.FreePort();
            server.SetLocalPort(port);
            server.SetRootDirectory(root);
            server.SetSshCert(Engines.Key(Sshd.Key));
            server.Activate();
            try
            {
                var (code, said) = Sftp(port, "ls -1\nput " + up + " uploaded.bin\nget served.txt " + got + "\n");
                Assert.True(code == 0, said);
                Assert.Contains("served.txt", said);
                Assert.Equal(File.ReadAllBytes(up), File.ReadAllBytes(Path.Combine(root, "uploaded.bin")));
                Assert.Equal("served\n", File.ReadAllText(got));
                Assert.Contains("user " + Sshd.User + " by publickey: accepted", owner.Operations);

                string big = SshJobs.LocalFile("server-big.bin", 400000);  // sftp's reads of 300000 bytes are cut to what one reply may carry
                File.Copy(big, Path.Combine(root, "big.bin"));
                (code, said) = Sftp(port, "get big.bin " + got + "\n", "-B 300000 ");
                Assert.True(code == 0, said);
                Assert.Equal(File.ReadAllBytes(big), File.ReadAllBytes(got));

                owner.PublicKey = "";                                   // the owner no longer accepts the key
                Assert.NotEqual(0, Sftp(port, "ls\n").Code);
                Assert.Contains("user " + Sshd.User + " by publickey: refused", owner.Operations);
            }
            finally
            {
                server.Shutdown();
                server.Deactivate();
            }
        }
    }

    /// <summary>The error paths the SSH client checks: each ends the logon with the engine's error.</summary>
    public class SshErrorTests
    {
        readonly SftpOwner owner = new SftpOwner();
        readonly TransferSession2 sftp;

        public SshErrorTests()
        {
            sftp = Engines.Sftp(owner);
        }

        [Fact]
        public void WrongPasswordGivesTheAuthenticationError()
        {
            var e = Assert.Throws<EngineException>(() => SshJobs.Logon(sftp, owner, Sshd.Host, Sshd.Port, Sshd.User, "not-" + Sshd.Password, false));
            Assert.Equal(1032, e.S());
            Assert.False(sftp.IsConnected());
        }

        [Fact]
        public void RefusedPortGivesTheConnectionError()
        {
            var e = Assert.Throws<EngineException>(() => SshJobs.Logon(sftp, owner, Sshd.Host, SshJobs.FreePort(), Sshd.User, Sshd.Password, false));
            Assert.Equal(700, e.S());
        }

        [Fact]
        public void UnknownHostGivesTheAddressErrorAtOnce()
        {
            var e = Assert.Throws<EngineException>(() => SshJobs.Logon(sftp, owner, "no-such-host.invalid", Sshd.Port, Sshd.User, Sshd.Password, false));
            Assert.Equal(102, e.S());
            SshJobs.Logon(sftp, owner, "localhost", Sshd.Port, Sshd.User, Sshd.Password, false);   // the corrected name
            Assert.True(sftp.IsConnected());
            sftp.Disconnect();
        }

        [Fact]
        public void HostKeyTheOwnerRefusesEndsTheConnection()
        {
            owner.AcceptHostKey = false;
            Assert.Throws<EngineException>(() => Sshd.Logon(sftp, owner));
            Assert.Contains(owner.Errors, error => error.StartsWith("1030 "));
            Assert.NotEqual("", owner.HostKeyFingerprint);
            Assert.False(sftp.IsConnected());
        }

        // Leaves the host key to the engine's own verdict: accepted only if signed by the CA in SSHServerCaKey.
        class CaOwner : SftpOwner, ISshEvents2
        {
            public new void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) { }
        }

        // Signs a new RSA host key with a new RSA CA (ssh-keygen -s with SIGN), serves one logon with its certificate
        // from a second sshd in debug mode, and logs on trusting that CA: "" or the engine's error.
        static string LogonToCertifiedHost(string sign)
        {
            string dir = Directory.CreateDirectory(Path.Combine(SshJobs.Work, "cert-" + Guid.NewGuid().ToString("N"))).FullName;
            int port = SshJobs.FreePort();
            File.WriteAllText(Path.Combine(dir, "keys.sh"), "set -e; cd " + dir + "\n" +
                "ssh-keygen -q -t rsa -b 2048 -N '' -C ca -f ca\nssh-keygen -q -t rsa -b 2048 -N '' -f host\n" +
                "ssh-keygen -q -s ca " + sign + " -I host -h -n 127.0.0.1 host.pub\n");
            Process.Start(new ProcessStartInfo("bash", Path.Combine(dir, "keys.sh")) { UseShellExecute = false }).WaitForExit();
            File.WriteAllText(Path.Combine(dir, "sshd_config"), "Port " + port + "\nListenAddress 127.0.0.1\nHostKey " + dir + "/host\n" +
                "HostCertificate " + dir + "/host-cert.pub\nHostKeyAlgorithms +ssh-rsa-cert-v01@openssh.com\nPidFile " + dir + "/sshd.pid\n" +
                "AuthorizedKeysFile " + Sshd.Key + ".pub\nAllowUsers " + Sshd.User + "\nStrictModes no\nUsePAM no\nSubsystem sftp /usr/lib/openssh/sftp-server\n");
            string log = Path.Combine(dir, "sshd.log");
            using (var sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-d -f " + dir + "/sshd_config -E " + log) { UseShellExecute = false }))
            {
                try
                {
                    Assert.True(SshJobs.Pump(() => System.Threading.Thread.Sleep(100), () => File.Exists(log) && File.ReadAllText(log).Contains("Server listening")));
                    var owner = new CaOwner();
                    var sftp = Engines.Sftp(owner);
                    sftp.SetServerCaKey(File.ReadAllText(Path.Combine(dir, "ca.pub")).Trim());
                    SshJobs.Logon(sftp, owner, "127.0.0.1", port, Sshd.User, Sshd.Key, true);
                    sftp.Disconnect();
                    return "";
                }
                catch (EngineException e)
                {
                    return e.Message;
                }
                finally
                {
                    if (!sshd.WaitForExit(2000)) sshd.Kill();                  // it ends with its one connection
                }
            }
        }

        [Fact]
        public void HostCertificateFromTheTrustedCaIsAccepted()
        {
            Assert.Equal("", LogonToCertifiedHost("-V -5m:+1h"));                  // the CA signs with rsa-sha2-512
            Assert.Equal("", LogonToCertifiedHost("-t ssh-rsa -V always:forever"));  // valid before: all ones
        }
    }

    /// <summary>The licence check stays in force: no key and a made-up key are both refused, before any connection.</summary>
    public class LicenceTests
    {
        [Fact]
        public void ComponentsRefuseNoKeyAndAMadeUpKey()
        {
            var component = new nsoftware.RaldaRix.SFTPClient();
            Assert.Throws<System.ComponentModel.LicenseException>(() => component.SSHLogon(Sshd.Host, Sshd.Port));
            Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.RaldaRix.SExec("MADE-UP-RUNTIME-KEY"));
        }
    }
}
