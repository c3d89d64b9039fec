/*
 * Connects a proxy session to server-side session callbacks and runs the SOCKS5 exchange for a
 * forwarded connection. ProxyForwarder overrides SessionBase hooks and passes each call to its
 * ProxySession, taking the channel name for channel events. Socks5Handshake is driven by one
 * NegotiateAsync call per incoming message: stage 1 answers the method offer, stage 2 parses the
 * connect request and replies, and stage 0 afterwards makes further calls do nothing. Replies go
 * back through the ConnectionSettings given to its constructor.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace SftpClient {
    // Forwards server session events to the owning proxy session
    internal sealed class ProxyForwarder : SessionBase {
        private ProxySession proxySession = null;
        /// <summary>
        /// The base is built with null and the given parent; every override below needs
        /// proxySession set here.
        /// </summary>
        internal ProxyForwarder(ProxySession a, Object parent) : base(null, parent) { proxySession = a;}
        protected internal override void Log(string e) { proxySession.pb(e); }
        public override void Notify(int channelid, string requesttype, string data) { proxySession.d(channelid, requesttype, data); }
        /// <summary>
        /// Failures are passed on with the string "-1" ahead of the connection id and description.
        /// </summary>
        public override void Fail(int connectionid, string description) {  proxySession.s("-1", connectionid, description); }
        public override async Task BindAsync(int sessionId, string target) {
            await proxySession.e(sessionId, target);
        }
        protected internal override void Forward(Byte[] bytes, string field1, string field2, string field3, string field4, string field5, bool[] ext) { proxySession.a(bytes, field1, field2, field3, field4, field5, ext);}
        protected internal override void Authenticate(string pk, string hd, string fp, string[] fields, bool result) { proxySession.o(pk, hd, fp, fields, result); }
        protected internal override async Task ConnectAsync(SshChannel2 channel, PacketBuffer request) {
            // Only the channel name and the block read from the request are passed on.
            await proxySession.f(channel.GetChannelName(), request.ReadBlock());
        }
        protected internal override async Task CloseAsync(SshChannel2 channel) {
            await proxySession.pk(channel.GetChannelName());
        }
        protected internal override async Task ResetAsync(SshChannel2 channel) {
            await proxySession.pW(channel.GetChannelName());
        }
        protected internal override void SendBatch(string[] cats) { proxySession.pD(cats); }
        protected internal override void Transfer(string direction, int type, int subtype, int sequence, int connection, int fieldcount, int ciphermatch, int methodmatch, bool[] authmethods) { proxySession.d(direction, type, subtype, sequence, connection, fieldcount, ciphermatch, methodmatch, authmethods); }

    }

    // SOCKS5 negotiation for a forwarded connection
    internal sealed class Socks5Handshake {
        /// <summary>
        /// 1 waits for the method offer, 2 for the connect request, 0 means finished.
        /// </summary>
        private int stage = 0;
        private string targetAddress = "";
        private int targetPort = 0;
        private string remoteHost = "";
        private int remotePort = 0;
        private SshChannel2 channel = null;
        private ConnectionSettings connection = null;

        public Socks5Handshake(ConnectionSettings a, SshChannel2 b) {
            connection = a;
            channel = b;
            remoteHost = a.GetRemoteHost();
            remotePort = a.GetRemotePort();
            stage = 1;
        }

        public int GetStage() { return stage; }
        /// <summary>
        /// Filled from the connect request in stage 2; empty and 0 before that.
        /// </summary>
        public string GetBoundAddress() { return targetAddress; }
        public int GetBoundPort() { return targetPort; }
        public string GetBoundHost() { return remoteHost; }
        /// <summary>
        /// Returns remotePort taken from the settings in the constructor.
        /// </summary>
        public int GetAddressType() { return remotePort; }
        public SshChannel2 GetEndpoint() { return channel; }
        public ConnectionSettings GetTransport() { return connection; }

        public async Task NegotiateAsync(byte[] b) {
            PacketBuffer request = new PacketBuffer(b);
            // Only method 0x00 (no authentication) is accepted; if the client does not offer it,
            // the reply carries 0xff, no acceptable method, and the stage still moves to 2.
            if (stage == 1) { // state - recv auth methods 
                int VERSION = request.ReadByte();
                int methodCount = request.ReadByte();
                byte[] methods = request.ReadBytes(methodCount);
                int method = (byte)(0xff);
                for (int j = 0; j < methods.Length; j++) {
                    if (methods[j] == 0x00) {
                        method = 0x00;
                        break;
                    }
                }
                byte[] reply = new byte[2];
                reply[0] = 0x05; //version
                reply[1] = (byte)method;
                await connection.OnDataReceivedAsync(reply);
                stage = 2; // state - recv requests
                methods = null;
                reply = null;
            } else if (stage == 2) { // state - recv connect requests
                int VERSION = request.ReadByte();
                int CMD = request.ReadByte();
                int RESERVED = request.ReadByte();
                int replyCode = 0;
                // Accepted only for version 5, command 1 (CONNECT) and a zero reserved byte;
                // anything else gets reply code 0x07, command not supported, and no address is
                // read.
                if (VERSION == 0x05 && CMD == 0x01 && RESERVED == 0x00) {
                    int addressType = request.ReadByte();
                    if (addressType == 0x01) {
                        int ipv4 = request.ReadInt32();
                        // Each octet is masked after shifting, so the sign of the int does not
                        // matter: 0xC0A80001 becomes 192.168.0.1.
                        targetAddress = "" + ((ipv4 >> 24) & 0xff) + "." + ((ipv4 >> 16) & 0xff) + "." + ((ipv4 >> 8) & 0xff) + "." + (ipv4 & 0xff);
                    } else if (addressType == 0x03) {
                        // A domain name arrives as a length byte followed by that many bytes.
                        targetAddress = StringUtil.pN(request.ReadBytes(request.ReadByte()));
                    } else if (addressType == 0x04) {
                        byte[] ipv6 = request.ReadBytes(16);
                        for (int j = 0; j < 16; j++) {
                            targetAddress = targetAddress + StringUtil.z(ipv6[j]);
                            // A colon follows every second byte except the last, giving eight
                            // groups and seven colons.
                            if (j % 2 == 1 && j < 15) {
                                targetAddress = targetAddress + ":";
                            }
                        }
                        ipv6 = null;
                    } else {
                        // Unknown address types get reply code 0x08, address type not supported;
                        // the port is still read.
                        replyCode = 0x08;
                    }
                    // Masking makes the port unsigned, so a read of -1 becomes 65535.
                    targetPort = request.ReadInt16() & 0xffff;
                } else {
                    replyCode = 0x07;
                }
                // reply to connect
                PacketBuffer response = new PacketBuffer();
                response.WriteByte(0x05);
                response.WriteByte(replyCode);
                response.WriteByte(0x00);
                response.WriteByte(0x01);
                response.WriteInt32(0x00);
                response.WriteInt16(0);
                await connection.OnDataReceivedAsync(response.ToArray());

                // After a refused request the connection gets SetSecureAsync(false); the stage
                // still becomes 0.
                if (replyCode != 0) {
                    await connection.SetSecureAsync(false);
                }
                stage = 0;
                response = null;
            }
        }
    }
}
