using System.Net;
using System.Net.Sockets;
using SftpClient;
using Xunit;

namespace Tests.Ssh
{
    /// <summary>
    /// SFTPClient's engine (TransferSession2) logs on to sshd through the proxies tests/Ssh/proxies.sh starts (test.sh
    /// starts them; the script is idempotent, so the tests call it too), one FIREWALL a line: tinyproxy's HTTP CONNECT
    /// with BasicAuth, microsocks's SOCKS5 with a user and password, and ssh -D's SOCKS4, SOCKS4A and SOCKS5.
    /// </summary>
    public class ProxyTests
    {
        static readonly string[] Firewalls = Sshd.Script("proxies.sh");
        readonly SftpOwner owner = new SftpOwner();
        readonly TransferSession2 sftp;

        public ProxyTests()
        {
            sftp = Engines.Sftp(owner);
        }

        void LogonThrough(string firewall)
        {
            sftp.SetFirewall(SshJobs.Firewall(firewall));
            Sshd.Logon(sftp, owner);
        }

        [Theory]
        [InlineData(0)]   // fwTunnel: tinyproxy
        [InlineData(1)]   // fwSOCKS5: microsocks, with its user and password
        [InlineData(2)]   // fwSOCKS4: ssh -D
        [InlineData(3)]   // fwSOCKS4A: ssh -D
        [InlineData(4)]   // fwSOCKS5: ssh -D, no authentication
        public void SftpLogsOnAndListsThroughEachProxyType(int line)
        {
            LogonThrough(Firewalls[line]);
            var socket = (Socket)sftp.Transport.GetConnectedSocket();
            Assert.Equal(sftp.GetFirewall().GetPort(), ((IPEndPoint)socket.RemoteEndPoint).Port);   // the engine's peer is the proxy
            sftp.RequestDirectoryListing();
            Assert.Contains("..", owner.Listing);
            sftp.Disconnect();
        }

        [Fact]
        public void WrongProxyPasswordsEndInTheFirewallErrorAndNoConnection()
        {
            // tinyproxy answers with its status line: 401 in Debian 12's tinyproxy 1.11.1, 407 in later ones.
            var e = Assert.Throws<EngineException>(() => LogonThrough(Firewalls[0] + "-wrong"));
            Assert.Equal(118, e.S());
            Assert.Matches(@"^Firewall error\. HTTP/1\.[01] 40[17] ", e.J());
            Assert.False(sftp.IsConnected());
            e = Assert.Throws<EngineException>(() => LogonThrough(Firewalls[1] + "-wrong"));
            Assert.Equal(118, e.S());
            Assert.Equal("Firewall error. Authentication failed.", e.J());
            Assert.False(sftp.IsConnected());
        }
    }
}
