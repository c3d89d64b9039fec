// 003's SSH jobs against a real SSH server (tests/Ssh/sshd.sh starts Debian's OpenSSH and prints the five arguments):
//   mono SftpClientExample.exe ssh HOST PORT USER PASSWORD KEYFILE [FIREWALL]
// FIREWALL, TYPE:HOST:PORT[:USER:PASSWORD] with TYPE a FirewallTypes name or number (fwTunnel 1, fwSOCKS4 2, fwSOCKS5 3,
// fwSOCKS4A 10), is the proxy the SFTP job connects through (tests/Ssh/proxies.sh starts one of each and prints them).
// Every component checks its runtime licence in its constructor and public methods, and no key passes that check in
// this build, so the first job shows the refusal and the others start behind it: at the engine each component creates
// in its constructor (Engines), with this program as the owner that receives the engine's events (SshOwners.cs),
// calling the engine methods the component's public methods call (named in the comments).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SftpClient;

internal static class SshJobs
{
    static string host, user, password, key, firewall;
    static int port;
    internal static readonly string Work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sshjobs-example")).FullName;

    public static int Run(string[] args)
    {
        if (args.Length != 5 && args.Length != 6)
        {
            Console.WriteLine("usage: SftpClientExample.exe ssh HOST PORT USER PASSWORD KEYFILE [FIREWALL]   (tests/Ssh/sshd.sh prints them;" +
                " FIREWALL is TYPE:HOST:PORT[:USER:PASSWORD], one of the lines tests/Ssh/proxies.sh prints)");
            return 2;
        }
        host = args[0]; port = int.Parse(args[1]); user = args[2]; password = args[3]; key = args[4];
        firewall = args.Length > 5 ? args[5] : null;
        int failed = 0;
        foreach (var job in new (string, Action)[] {
            ("licence check", Licence), ("SFTPClient", Sftp), ("SCP", Scp), ("SExec", Exec), ("SShell", Shell),
            ("SSHClient", Channels), ("SSHPlex", Plex), ("SSHTunnel", Tunnel), ("SSHReverseTunnel", Reverse),
            ("SFTPServer", Server), ("error paths", Errors) })
        {
            Console.WriteLine("== " + job.Item1);
            try { job.Item2(); }
            catch (Exception e) { failed++; Console.WriteLine("FAILED: " + Describe(e)); }
        }
        Console.WriteLine(failed == 0 ? "all jobs ran" : failed + " job(s) failed");
        return failed == 0 ? 0 : 1;
    }

    static string Describe(Exception e)
    {
        return e is EngineException ee ? "engine error " + ee.S() + ": " + ee.J() : e.GetType().Name + ": " + e.Message;
    }

    static void Print(string line) { Console.WriteLine("  " + line); }

    /// <summary>Logs the engine on as its component's SSHLogon does, with the key (SSHCert, SSHAuthMode 3) or the password.</summary>
    internal static void Logon(SshClient engine, SshOwner owner, string host, int port, string user, string secret, bool withKey)
    {
        engine.SetUser(user);
        if (withKey)
        {
            engine.SetSshCert(Engines.Key(secret));
            engine.SetUserAuthMode(3);
        }
        else
        {
            engine.SetPassword(secret);
            owner.Password = secret;
        }
        engine.Connect(host, port);
    }

    /// <summary>
    /// The Firewall settings FIREWALL names, TYPE:HOST:PORT[:USER:PASSWORD] with TYPE a FirewallTypes name or number
    /// (none when FIREWALL is null): what the component's Firewall property hands its engine.
    /// </summary>
    internal static FirewallSettings2 Firewall(string firewall)
    {
        var settings = new FirewallSettings2();
        if (firewall == null) return settings;
        string[] part = firewall.Split(new[] { ':' }, 5);
        settings.SetProxyType((int)Enum.Parse(typeof(nsoftware.RaldaRix.FirewallTypes), part[0]));
        settings.SetHost(part[1]);
        settings.SetPort(int.Parse(part[2]));
        if (part.Length > 4)
        {
            settings.SetUser(part[3]);
            settings.SetPassword(part[4]);
        }
        return settings;
    }

    /// <summary>Calls the component's DoEvents until the condition holds (10 s at most).</summary>
    internal static bool Pump(Action doEvents, Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10) doEvents();
        return done();
    }

    /// <summary>A local file of random bytes in the example's work folder.</summary>
    internal static string LocalFile(string name, int size)
    {
        string path = Path.Combine(Work, name);
        var data = new byte[size];
        new Random(size).NextBytes(data);
        File.WriteAllBytes(path, data);
        return path;
    }

    /// <summary>A path in the work folder where no file is.</summary>
    internal static string Fresh(string name)
    {
        string path = Path.Combine(Work, name);
        File.Delete(path);
        return path;
    }

    static bool Same(string a, string b) { return File.ReadAllBytes(a).SequenceEqual(File.ReadAllBytes(b)); }

    static void Licence()
    {
        try
        {
            var component = new nsoftware.RaldaRix.SFTPClient();                // no key: its provider hands out a licence ...
            component.SSHLogon(host, port);                                      // ... and the first public method checks it
            Print("SSHLogon without a key was let through");
        }
        catch (Exception e) { Print("new SFTPClient(), SSHLogon: " + e.GetType().Name + ": " + e.Message); }
        try
        {
            new nsoftware.RaldaRix.SFTPClient("MADE-UP-RUNTIME-KEY");
            Print("a made-up key was let through");
        }
        catch (Exception e) { Print("new SFTPClient(\"MADE-UP-RUNTIME-KEY\"): " + e.GetType().Name + ": " + e.Message); }
    }

    static void Sftp()
    {
        var owner = new SftpOwner { Print = Print };
        var sftp = Engines.Sftp(owner);
        sftp.SetFirewall(Firewall(firewall));                                    // Firewall
        if (firewall != null) Print("through the proxy " + firewall);
        Logon(sftp, owner, host, port, user, key, true);                        // SSHCert, SSHLogon
        Print("logged on with the key: " + sftp.IsConnected());
        sftp.Disconnect();                                                       // SSHLogoff
        sftp.SetUserAuthMode(2);
        Logon(sftp, owner, host, port, user, password, false);
        Print("logged on with the password: " + sftp.IsConnected());
        string dir = "sftp-job";
        if (sftp.FileExists(dir + "/data.bin")) sftp.DeleteRemoteFile(dir + "/data.bin");
        if (sftp.FileExists(dir)) sftp.RemoveRemoteDirectory(dir);
        sftp.CreateRemoteDirectory(dir);                                         // MakeDirectory
        sftp.ChangeDirectory(dir);                                               // ChangeRemotePath
        Print("remote path " + sftp.GetRemoteDirectory());
        string up = LocalFile("sftp-up.bin", 100000), down = Fresh("sftp-down.bin");
        sftp.SetLocalFile(up);                                                   // LocalFile
        sftp.SetRemoteFile2("data.bin");                                         // RemoteFile
        sftp.StartUpload();                                                      // Upload
        sftp.SetLocalFile(down);
        sftp.StartDownload();                                                    // Download
        Print("downloaded file is byte-identical: " + Same(up, down));
        string more = LocalFile("sftp-more.bin", 5000);
        sftp.SetLocalFile(more);
        sftp.StartAppend();                                                      // Append
        sftp.SetLocalFile(down);
        sftp.SetStartByte(100000);                                               // StartByte
        sftp.StartDownload();                                                    // Download resumes at StartByte
        sftp.SetStartByte(0);
        Print("appended and resumed: " + File.ReadAllBytes(down).SequenceEqual(File.ReadAllBytes(up).Concat(File.ReadAllBytes(more))));
        sftp.SetRemoteFile2("");                                                 // RemoteFile is the listing's file mask
        sftp.RequestDirectoryListing();                                          // ListDirectory
        sftp.SetRemoteFile2("data.bin");
        sftp.LoadFileProperties();                                               // QueryFileAttributes
        SftpAttributes attributes = sftp.GetFileProperties();                    // FileAttributes
        // The engine keeps the SFTP size field under ModifiedTime (and the times under Size and AllocationSize).
        Print("attributes: size " + attributes.GetModifiedTime() + ", permissions " + attributes.ToPermissionString());
        attributes.SetPermissions(Convert.ToInt32("640", 8));
        sftp.SetFileProperties(attributes);
        sftp.ApplyFileProperties();                                              // UpdateFileAttributes
        sftp.LoadFileProperties();
        Print("permissions after the update: " + sftp.GetFileProperties().ToPermissionString());
        sftp.RenameRemoteFile("renamed.bin");                                    // RenameFile
        sftp.SetRemoteFile2("");
        sftp.RequestDirectoryListing();
        sftp.DeleteRemoteFile("renamed.bin");                                    // DeleteFile
        sftp.ChangeDirectory("..");
        sftp.RemoveRemoteDirectory(dir);                                         // RemoveDirectory
        Print(dir + " still there: " + sftp.FileExists(dir));
        sftp.Disconnect();
    }

    static void Scp()
    {
        var owner = new ScpOwner { Print = Print };
        var scp = Engines.Scp(owner);
        Logon(scp, owner, host, port, user, key, true);
        string up = LocalFile("scp-up.bin", 70000), down = Fresh("scp-down.bin");
        scp.SetLocalFile(up);                                                    // LocalFile
        scp.SetRemoteFile("scp-job.bin");                                        // RemoteFile
        scp.PerformUpload();                                                     // Upload
        scp.SetLocalFile(down);
        scp.PerformDownload();                                                   // Download
        Print("downloaded file is byte-identical: " + Same(up, down));
        scp.Disconnect();
    }

    static void Exec()
    {
        var owner = new ExecOwner { Print = Print };
        var exec = Engines.Exec(owner);
        Logon(exec, owner, host, port, user, key, true);
        exec.RunCommand("echo to stdout; echo to stderr >&2; exit 3");           // Execute
        Print("stdout: " + owner.Stdout.Trim() + "; stderr: " + owner.Stderr.Trim() + "; exit status " + exec.GetExitStatus());
        exec.Disconnect();
    }

    static void Shell()
    {
        var owner = new ExecOwner { Print = Print };
        var shell = Engines.Shell(owner);
        Logon(shell, owner, host, port, user, key, true);                        // SSHLogon opens the shell
        shell.Execute("echo shell-$((6*7))");                                    // Execute
        Pump(shell.WaitBriefly, () => owner.Stdout.Contains("shell-42"));         // DoEvents
        Print("output: " + owner.Stdout.Split('\n').Last(l => l.Contains("shell-42")).Trim());
        shell.Disconnect();
    }

    static void Channels()
    {
        var owner = new SshClientOwner { Print = Print };
        var ssh = Engines.Channels(owner);
        Logon(ssh, owner, host, port, user, key, true);
        string channel = ssh.OpenChannelAndGetId("session");                     // OpenChannel
        // The command closes its output (sshd sends EOF) and stays until the channel is closed.
        ssh.StartService(channel, "exec", "echo data on channel " + channel + "; exec >&- 2>&-; sleep 10");   // StartService
        Pump(ssh.WaitBriefly, () => owner.Eof.Contains(channel));                 // DoEvents
        Print("data: " + owner.Stdout.Trim());
        ssh.CloseChannelById(channel);                                           // CloseChannel
        Pump(ssh.WaitBriefly, () => owner.Closed.Contains(channel));
        ssh.Disconnect();
    }

    static void Plex()
    {
        var owner = new PlexOwner { Print = Print };
        var plex = Engines.Plex(owner);
        Logon(plex, owner, host, port, user, key, true);
        Func<string, bool> run = id => Pump(plex.PollEvents, () => { lock (owner.Completed) return owner.Completed.ContainsKey(id); });
        plex.SetChannelType(3);                                                  // ChannelType = cstSftp
        plex.SetOverwrite(true);                                                 // Overwrite
        string up = LocalFile("plex-up.bin", 40000);
        plex.SetLocalFile(up);                                                   // LocalFile
        plex.SetRemoteFileName("plex-job.bin");                                  // RemoteFile
        run(plex.UploadFileResult());                                            // Upload
        run(plex.ListDirectoryResult());                                         // ListDirectory
        Print("listed plex-job.bin: " + owner.Listing.Contains("plex-job.bin"));
        plex.SetChannelType(1);                                                  // ChannelType = cstSExec
        run(plex.ExecuteCommandResult("wc -c < plex-job.bin"));                  // Execute
        Print("same connection ran wc -c: " + owner.Stdout.Trim());
        plex.SetChannelType(3);
        run(plex.DeleteRemoteFileResult("plex-job.bin"));                        // DeleteFile
        plex.Disconnect();
    }

    /// <summary>A TCP service on this machine: says the greeting first, if any, then answers each line with "echo: " and the line.</summary>
    internal static TcpListener EchoService(string greeting = null)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        using (client)
                        {
                            var reader = new StreamReader(client.GetStream());
                            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                            if (greeting != null) writer.WriteLine(greeting);
                            string line;
                            while ((line = reader.ReadLine()) != null) writer.WriteLine("echo: " + line);
                        }
                    }) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
        }) { IsBackground = true }.Start();
        return listener;
    }

    /// <summary>Sends one line to 127.0.0.1:port and reads the answer (after the greeting, if the service greets), while the engine's DoEvents runs on this thread.</summary>
    internal static string Talk(int port, string line, Action doEvents, bool greeted = false)
    {
        string answer = null;
        var talk = new Thread(() =>
        {
            try
            {
                using (var client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 })
                {
                    var reader = new StreamReader(client.GetStream());
                    string greeting = greeted ? reader.ReadLine() + " / " : "";
                    new StreamWriter(client.GetStream()) { AutoFlush = true }.WriteLine(line);
                    answer = greeting + reader.ReadLine();
                }
            }
            catch (SocketException e) { answer = "refused (" + e.SocketErrorCode + ")"; }
            catch (IOException e) { answer = "no answer (" + e.Message + ")"; }
        });
        talk.Start();
        Pump(doEvents, () => !talk.IsAlive);
        talk.Join();
        return answer;
    }

    internal static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int free = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return free;
    }

    static void Tunnel()
    {
        var echo = EchoService("hello from the echo service");
        var owner = new TunnelOwner { Print = Print };
        var tunnel = Engines.Tunnel(owner);
        tunnel.SetSshHost(host);                                                 // SSHHost
        tunnel.SetSshPort(port);                                                 // SSHPort
        tunnel.SetSshUser(user);                                                 // SSHUser
        tunnel.SetSshCert(Engines.Key(key));                                     // SSHCert
        tunnel.SetSshAuthMode(3);                                                // SSHAuthMode
        tunnel.SetSshForwardHost("127.0.0.1");                                   // SSHForwardHost
        tunnel.SetSshForwardPort(((IPEndPoint)echo.LocalEndpoint).Port);        // SSHForwardPort
        int local = FreePort();
        tunnel.SetLocalPort(local);                                              // LocalPort
        tunnel.Activate();                                                       // StartListening
        Print("listening on " + local + ", forwarded to the echo service on port " + tunnel.GetSshForwardPort());
        Print("sent \"ping\" through the tunnel, got \"" + Talk(local, "ping", tunnel.DoEvents, true) + "\"");
        tunnel.Shutdown();                                                       // Shutdown
        tunnel.Dispose();                                                        // Dispose ends the SSH session
        echo.Stop();
    }

    static void Reverse()
    {
        var echo = EchoService();
        var owner = new ReverseOwner { Print = Print };
        var reverse = Engines.Reverse(owner);
        Logon(reverse, owner, host, port, user, key, true);
        int remote = FreePort();
        reverse.RequestRemoteForwarding("127.0.0.1", remote, "127.0.0.1", ((IPEndPoint)echo.LocalEndpoint).Port);   // RequestForwarding
        Print("sshd listens on " + remote + "; sent \"pong\", got \"" + Talk(remote, "pong", reverse.WaitBriefly) + "\"");
        reverse.CancelRemoteForwarding("127.0.0.1", remote);                     // CancelForwarding
        Print("after the cancel: " + Talk(remote, "pong", reverse.WaitBriefly));
        reverse.Disconnect();
        echo.Stop();
    }

    static void Server()
    {
        string root = Path.Combine(Work, "served");
        if (Directory.Exists(root)) Directory.Delete(root, true);
        Directory.CreateDirectory(root);
        File.WriteAllText(Path.Combine(root, "served.txt"), "served by the SFTP server engine\n");
        string up = LocalFile("server-up.bin", 30000), got = Fresh("server-got.txt");
        var owner = new ServerOwner { Print = Print, User = user, PublicKey = File.ReadAllText(key + ".pub").Split(' ')[1] };
        var server = Engines.Server(owner);
        int local = FreePort();
        server.SetLocalPort(local);                                              // LocalPort
        server.SetRootDirectory(root);                                           // RootDirectory
        server.SetSshCert(Engines.Key(key));                                     // SSHCert (the host key)
        server.Activate();                                                       // StartListening
        string batch = Path.Combine(Work, "sftp-batch");
        File.WriteAllText(batch, "ls -1\nput " + up + " uploaded.bin\nget served.txt " + got + "\n");
        var sftp = Process.Start(new ProcessStartInfo("sftp", "-b " + batch + " -i " + key + " -P " + local +
            " -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -o LogLevel=ERROR " + user + "@127.0.0.1")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        Pump(server.DoEvents, () => sftp.HasExited);                             // DoEvents
        Print("OpenSSH sftp exit code " + (sftp.HasExited ? sftp.ExitCode.ToString() : "(still running)") + ", said: " +
            (sftp.StandardOutput.ReadToEnd() + sftp.StandardError.ReadToEnd()).Replace("\n", " | "));
        Print("put arrived byte-identical: " + (File.Exists(Path.Combine(root, "uploaded.bin")) && Same(up, Path.Combine(root, "uploaded.bin"))));
        Print("got served.txt: " + (File.Exists(got) ? File.ReadAllText(got).Trim() : "(missing)"));
        server.Shutdown();                                 // Shutdown
        server.Deactivate();                                                     // StopListening
    }

    static void Errors()
    {
        var owner = new SftpOwner { Print = Print };
        var sftp = Engines.Sftp(owner);
        foreach (var attempt in new (string, Action)[] {
            ("wrong password", () => Logon(sftp, owner, host, port, user, password + "-wrong", false)),
            ("refused port", () => Logon(sftp, owner, host, FreePort(), user, password, false)),
            ("host key not accepted", () => { owner.AcceptHostKey = false; Logon(sftp, owner, host, port, user, password, false); }) })
        {
            try
            {
                attempt.Item2();
                Print(attempt.Item1 + ": logged on (not expected)");
            }
            catch (EngineException e)
            {
                Print(attempt.Item1 + ": " + Describe(e) + "; connected: " + sftp.IsConnected());
            }
        }
    }
}
