using System;
using System.Windows.Forms;

using nsoftware.RaldaRix;
using System.Threading.Tasks;

namespace SftpClient
{
    internal abstract partial class SshSession : ConnectionSettings
    {
        /// <summary>
        /// Sends the local SSH version string, then reads the remote SSH version string and verifies that it is valid.
        /// </summary>
        internal async Task ExchangeVersionsAsync()
        {
            string Text1, Text2, Text3;
            SshException Error;

            /* At the beginning of the SSH connection, send local version string. */
            SetLocalBanner(RemoteVersion);
            LogInfo("Sending local version: \"" + RemoteVersion + "\".");
            await SendLineAsync(RemoteVersion);
            
            Text2 = "";

            /* Read in remote version string, appending each line read until it is found. */
            while (true)
            {
                // Each read is limited to 1024 characters. Lines before the version line are kept
                // and joined with "\r\n".
                Text1 = await ReadSizedStringAsync(1024);
                Text2 += Text1;

                // The loop ends at the first line that starts with "SSH-", or once the gathered
                // text reaches 65536 characters. In that second case Text1 is whatever line was
                // read last, and the pattern check below decides whether it is accepted.
                if (Text1.StartsWith("SSH-", StringComparison.Ordinal) || Text2.Length >= 65536)
                    break;

                Text2 += "\r\n";
            }

            /* Verify format of remote version string. */
            if (!MatchesAnyPattern(Text1, validVersionPatterns))
            {
                Text3 = "Unrecognized remote SSH version string format: " + Text1;

                Error = new SshException(1002, Text3);

                // When IsReady is set, a bad version string ends the exchange with an exception.
                // Otherwise it is only reported, and the exchange carries on with that string.
                if (IsReady)
                    throw Error;

                ReportError(Error);
            }
            
            LogInfo("Read remote version string: \"" + Text1 + "\".");

            // Text2 holds every line read, including the version line itself, not just the version
            // line.
            SetPassword(Text2);
            /* Set next state. */
            SetPaused(false);
            SetSessionData(SessionBase.emptyBytes);
        }
        
        /// <summary>
        /// Sends the local algorithm lists to start algorithm negotiation.
        /// </summary>
        internal async Task FlushOutputAsync()
        {
            string clientAlgorithms, firstNameList, secondNameList, thirdNameList;
            PacketBuffer packet;

            LogInfo("Preparing algorithm negotiation.");

            /* Construct key exchange algorithm list. */
            clientAlgorithms = GetKexAlgorithmNames() + (GetCheckPeer() && IsKeepAliveEnabled == true ? ",ext-info-c" : "");

            // The strict key-exchange marker is only offered when RequestCounter is 0 and
            // threadCount is nonzero. HandleMessageAsync tests the same condition before checking
            // the reply, so the two must stay in step.
            if (RequestCounter == 0 && threadCount != 0)
                clientAlgorithms += GetCheckPeer() ? ",kex-strict-c-v00@openssh.com" : ",kex-strict-s-v00@openssh.com";
            
            firstNameList = GetCipherNames();
            secondNameList = GetMacAlgorithmNames();
            thirdNameList = GetCompressionNames();

            /* Construct SSH_MSG_KEXINIT for algorithm negotiation meta-packet. */
            packet = CreateMessage(20);
            // Sixteen random bytes fill the cookie field at the start of SSH_MSG_KEXINIT.
            packet.WriteRandom(16);
            packet.WriteString(clientAlgorithms);
            packet.WriteString(firstNameList);
            packet.WriteString(secondNameList);
            packet.WriteString(secondNameList);
            packet.WriteString(thirdNameList);
            packet.WriteString(thirdNameList);
            packet.WriteString(StringUtil.Join(hostKeyAlgorithms, ","));
            packet.WriteString(StringUtil.Join(hostKeyAlgorithms, ","));
            // These two empty strings are the language name lists for each direction.
            packet.WriteString("");
            packet.WriteString("");
            // A first_kex_packet_follows value of false means no guessed key-exchange packet is
            // sent after this message.
            packet.WriteBool(false);
            packet.WriteBlock(SessionBase.emptyBytes);
            // The message is passed to HandleRawPacket before it is sent, so that handler sees it
            // exactly as it will go out.
            HandleRawPacket(packet.GetTail(5));

            // AuthState is reset before sending. PerformKeyExchangeAsync keeps waiting until it
            // becomes 4.
            AuthState = 0;

            LogInfo("Sending local enabled algorithm list.");
            LogAlgorithms(true, StringUtil.SplitList(clientAlgorithms, ",", true), StringUtil.SplitList(firstNameList, ",", true), StringUtil.SplitList(secondNameList, ",", true), StringUtil.SplitList(thirdNameList, ",", true), hostKeyAlgorithms);

            /* Send SSH_MSG_KEXINIT to start negotiation. */
            await HandlePacketAsync(packet, true);
        }

        /// <summary>
        /// Reads the remote enabled algorithm lists and negotiates the algorithms to use.
        /// </summary>
        /// <param name="Packet"> Input SSH_MSG_KEXINIT. </param>
        internal async Task HandleMessageAsync(PacketBuffer Packet)
        {
            string[] kexAlgorithms, hostKeyAlgorithms, clientCipherAlgorithms, serverCipherAlgorithms, clientMacAlgorithms, serverMacAlgorithms, clientCompressionAlgorithms, serverCompressionAlgorithms;
            bool guessed;

            LogInfo("Reading remote enabled algorithm list.");

            // The raw payload is handed over before any field is read, so it covers the whole
            // message, cookie included.
            SendRawPacket(Packet.ToArray());
            /* Skip cookie bytes. */
            Packet.ReadBytes(16);
            /* Input enabled algorithm lists. */
            kexAlgorithms = StringUtil.Split(Packet.ReadDecoded(), ",");
            hostKeyAlgorithms = StringUtil.Split(Packet.ReadDecoded(), ",");
            clientCipherAlgorithms = StringUtil.Split(Packet.ReadDecoded(), ",");
            serverCipherAlgorithms = StringUtil.Split(Packet.ReadDecoded(), ",");
            clientMacAlgorithms = StringUtil.Split(Packet.ReadDecoded(), ",");
            serverMacAlgorithms = StringUtil.Split(Packet.ReadDecoded(), ",");
            clientCompressionAlgorithms = StringUtil.Split(Packet.ReadDecoded(), ",");
            serverCompressionAlgorithms = StringUtil.Split(Packet.ReadDecoded(), ",");

            LogAlgorithms(false, kexAlgorithms, hostKeyAlgorithms, clientCipherAlgorithms, clientMacAlgorithms, clientCompressionAlgorithms);

            // This only tests whether the remote key-exchange list contains "ext-info-c".
            IsUsingProxy = StringUtil.Contains(kexAlgorithms, "ext-info-c");

            /* Negotiate algorithms and select. */
            GssKexAlgorithm = NegotiateOrFail(GetKexAlgorithms(), kexAlgorithms, "key exchange");
            ClientBanner = NegotiateOrFail(GetCipherAlgorithms(), hostKeyAlgorithms, "server host key");
            HostKeyType = NegotiateOrFail(GetMacAlgorithms(), clientCipherAlgorithms, "client encryption");
            UserName = NegotiateOrFail(GetMacAlgorithms(), serverCipherAlgorithms, "server encryption");

            // With an AEAD cipher the MAC is "none", and the remote MAC list for that direction is
            // never negotiated, so no failure can come from it.
            if (IsAeadCipher(HostKeyType))
                KeyName = "none";
            else
                KeyName = NegotiateOrFail(GetCompressionAlgorithms(), clientMacAlgorithms, "client MAC");

            if (IsAeadCipher(UserName))
                Password2 = "none";
            else
                Password2 = NegotiateOrFail(GetCompressionAlgorithms(), serverMacAlgorithms, "server MAC");

            HostName = NegotiateOrFail(this.hostKeyAlgorithms, clientCompressionAlgorithms, "client compression");
            Passphrase = NegotiateOrFail(this.hostKeyAlgorithms, serverCompressionAlgorithms, "server compression");

            /* Handle strict kex. */
            if (RequestCounter == 0 && threadCount != 0)
            {
                TunnelEnabled = StringUtil.Contains(kexAlgorithms, GetCheckPeer() ? "kex-strict-s-v00@openssh.com" : "kex-strict-c-v00@openssh.com");

                if (TunnelEnabled == true)
                {
                    LogInfo("Remote host supports strict kex.");
                }
                else
                {
                    /* Remote does not have strict kex, but we want to use it. */
                    LogInfo("Remote host does not support strict kex.");

                    // When threadCount is 2, only the chacha20 cipher and the listed etm MACs are
                    // refused. When it is 3, any lack of strict kex is refused. Any other value
                    // lets negotiation continue.
                    if (threadCount == 2)
                    {
                        // GetCheckPeer picks which direction's cipher and MAC are checked.
                        string selectedCipher = GetCheckPeer() == true ? UserName : HostKeyType;
                        string selectedMac = GetCheckPeer() == true ? Password2 : KeyName;

                        if (selectedCipher.Equals("chacha20-poly1305@openssh.com"))
                            throw new SshException(1001,
                                ("Remote host does not support strict kex and the selected encryption algorithm '" +
                                selectedCipher + "' is not allowed by the current UseStrictKeyExchange setting."));

                        if (selectedMac.Equals("umac-64-etm@openssh.com") ||
                            selectedMac.Equals("umac-128-etm@openssh.com") ||
                            selectedMac.Equals("hmac-sha2-256-etm@openssh.com") ||
                            selectedMac.Equals("hmac-sha2-512-etm@openssh.com") ||
                            selectedMac.Equals("hmac-sha2-256-96-etm@openssh.com") ||
                            selectedMac.Equals("hmac-sha2-512-96-etm@openssh.com"))
                            throw new SshException(1001,
                                ("Remote host does not support strict kex and the selected MAC algorithm '" +
                                selectedMac + "' is not allowed by the current UseStrictKeyExchange setting."));
                    }
                    else if (threadCount == 3)
                    {
                        throw new SshException(1001, "Remote host does not support strict kex.");
                    }
                }
            }

            // The two language lists are read and then ignored.
            Packet.ReadDecoded();
            Packet.ReadDecoded();

            // IsClosing is cleared on every negotiation. It is set again only when the remote has
            // guessed and its first key-exchange or host-key entry differs from the one selected.
            IsClosing = false;
            
            guessed = Packet.ReadBool();
            /* Check for optimistic key exchange. */
            if (guessed == true)
                /* Check for right-guess. */
                if (!StringUtil.AreEqual(GssKexAlgorithm, kexAlgorithms[0]) || !StringUtil.AreEqual(ClientBanner, hostKeyAlgorithms[0]))
                    IsClosing = true; // wrong guess

            LogInfo("Algorithm negotiation complete.");
        }

        /// <summary>
        /// Performs key exchange with the remote host.
        /// </summary>
        internal async Task PerformKeyExchangeAsync()
        {
            if (!IsConnected())
                throw new SshException(1001, "Action impossible while not connected.");

            LogInfo("Beginning key exchange.");

            /* Send the enabled algorithm lists. */
            await FlushOutputAsync();

            /* Handle negotiation and the remainder of key exchange. */
            await RunKeyExchangeAsync(true);
            
            /* Continue until key exchange has been completed. */
            while (AuthState != 4)
            {
                // The loop only ends on AuthState 4, on disconnection, or when ThrowPendingErrors
                // throws.
                if (!IsConnected())
                {
                    string disconnectMessage;
                    disconnectMessage = "Other end disconnected during key negotiation.";
                    throw new SshException(1001, disconnectMessage);
                }

                await ThrowPendingErrors();
            }
        }

        /// <summary>
        /// Opens a forwarded SSH channel.
        /// </summary>
        /// <param name="channelType"> Host string. </param>
        /// <param name="windowSize"> Port number. </param>
        /// <param name="requestText"> Originating host string. </param>
        /// <param name="maxPacketSize"> Originating port number. </param>
        internal async Task<SshChannel2> OpenDirectChannelAsync(string channelType, int windowSize, string requestText, int maxPacketSize)
        {
            SshChannel2 channel = OpenTcpForwardChannel();
            await SendChannelDataAsync(channel, channelType, windowSize, requestText, maxPacketSize);
            return channel;
        }

        /// <summary>
        /// Sends a channel open request with host and port elements.
        /// </summary>
        internal async Task SendChannelDataAsync(SshChannel2 Channel, string host, int port, string originHost, int originPort)
        {
            // The element order must match the casts in SendChannelCommandAsync for forwarded
            // channels: string, int, string, int.
            object[] arguments = new object[] { host, port, originHost, originPort };
            await SendChannelCommandAsync(Channel, arguments);
        }

        /// <summary>
        /// Sends a channel open request with two strings and a number as elements.
        /// </summary>
        internal async Task SendSubsystemRequestAsync(SshChannel2 Channel, string requestName, string detail, int code)
        {
            object[] arguments = new object[] { requestName, detail, code };
            await SendChannelCommandAsync(Channel, arguments);
        }

        /// <summary>
        /// Opens a channel of the given type without extra elements.
        /// </summary>
        /// <param name="channelName"> Type string. </param>
        internal async Task<SshChannel2> OpenNamedChannelAsync(string channelName)
        {
            // Null arguments are only indexed for the channel types that need extra elements, so
            // other types must be used here.
            SshChannel2 channel = await OpenExecChannelAsync(channelName, null);
            return channel;
        }

        /// <summary>
        /// Opens a channel of the given type.
        /// </summary>
        /// <param name="channelName"> Type string. </param>
        /// <param name="arguments"> Type-specific information elements. </param>
        internal async Task<SshChannel2> OpenExecChannelAsync(string channelName, params object[] arguments)
        {
            SshChannel2 channel = OpenChannel(channelName);
            await SendChannelCommandAsync(channel, arguments);
            return channel;
        }

        /// <summary>
        /// Creates and sends an SSH_MSG_CHANNEL_OPEN message and handles the reply.
        /// </summary>
        /// <param name="Channel"> Channel being opened. </param>
        /// <param name="arguments"> Type-specific elements. </param>
        internal async Task SendChannelCommandAsync(SshChannel2 Channel, params object[] arguments)
        {
            string channelType;
            PacketBuffer request, response;
            int responseType;

            if (!IsConnected())
                throw new SshException(1001, "Action impossible while not connected.");

            channelType = Channel.GetChannelType();

            /* Construct SSH_MSG_CHANNEL_OPEN. */
            request = CreateMessage(90);
            request.WriteString(channelType);
            request.WriteInt32(Channel.GetRemoteChannelId());
            request.WriteInt32(Channel.GetRemoteWindow());
            request.WriteInt32(Channel.GetMaxPacketSize());

            /* Require extra elements for common channel types. */
            if (StringUtil.AreEqual(channelType, "direct-tcpip") || StringUtil.AreEqual(channelType, "forwarded-tcpip"))
            {
                // If arguments are missing or of the wrong type, these casts throw before anything
                // is sent.
                request.WriteString((string)arguments[0]);
                request.WriteInt32((int)arguments[1]);
                request.WriteString((string)arguments[2]);
                request.WriteInt32((int)arguments[3]);
            }
            if (StringUtil.AreEqual(channelType, "direct-streamlocal@openssh.com"))
            {
                request.WriteString((string)arguments[0]);
                request.WriteString((string)arguments[1]);
                request.WriteInt32((int)arguments[2]);
            }

            // This waits only for a reply of type 91 or 92.
            response = await SendRawPacketAsync(request, new byte[2] { 91, 92 });
            responseType = ReadMessageId(response);

            // Any other reply type falls through with no action.
            switch (responseType)
            {
                case 91:
                    Channel = await AcceptChannelAsync(response, false);
                    // When AcceptChannelAsync returns null, the reply is ignored.
                    if (Channel != null)
                    {
                        // These reads must follow the order of the remaining fields in the
                        // confirmation.
                        Channel.SetLocalWindowInfo(response.ReadInt32(), response.ReadUnsigned(4), response.ReadInt32());
                        LogInfo("Successfully opened \"" + Channel.GetChannelType() + "\" channel [" + Channel.GetChannelName() + "].");

                        await CloseChannelAsync(Channel);
                        OnChannelClosed(Channel);
                    }
                    break;
                case 92:
                    Channel = await AcceptChannelAsync(response, false);
                    if (Channel != null)
                    {
                        // The entry is removed before throwing, so its name in Attributes can be
                        // used again.
                        Attributes.Remove(Channel.GetChannelName());
                        throw new SshException(1020, "Could not open channel.");
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles an incoming SSH_MSG_CHANNEL_OPEN and its error cases.
        /// </summary>
        /// <param name="Packet"> SSH_MSG_CHANNEL_OPEN. </param>
        internal async Task OpenChannelAsync(PacketBuffer Packet)
        {
            string channelType;
            int channelId, senderChannel, maxPacket;
            long initialWindow;
            byte[] extraData;
            bool[] allowed;
            SshChannel2 Channel;

            /* Find next empty reference. */
            channelId = NextChannelId;
            // The search for a free id wraps modulo GetChannelWindowSize and fails after a full
            // cycle. For example, with NextChannelId 5 and a size of 8 it tries 5, 6, 7, 0, 1, 2,
            // 3, 4, then throws.
            while (Utilities.SyncGet(Attributes, channelId.ToString() ?? "") != null)
            {
                channelId = (channelId + 1) % GetChannelWindowSize();
                if (channelId == NextChannelId)
                    throw new SshException(1020, "No channels available.");
            }
            // The id found is kept as the starting point for the next search.
            NextChannelId = channelId;

            channelType = Packet.ReadDecoded();
            senderChannel = Packet.ReadInt32();
            initialWindow = Packet.ReadInt32();
            maxPacket = Packet.ReadInt32();
            // All bytes after the fixed fields are passed on as type-specific data.
            extraData = Packet.GetSegment(Packet.GetPosition(), Packet.GetLength() - Packet.GetPosition());
            // This one-element array works as an out flag for SendKeyMaterial. It starts false, so
            // the open is denied unless that call sets it.
            allowed = new bool[1];

            /* Decide whether to permit or deny channel open. */
            SendKeyMaterial(channelId.ToString() ?? "", channelType, extraData, allowed);

            if (allowed[0] == false)
            {
                /* Denied. Send SSH_MSG_CHANNEL_OPEN_FAILURE to deny request. */
                Packet = CreateMessage(92);
                Packet.WriteInt32(senderChannel);
                // Reason code 2 is the SSH "administratively prohibited" open failure code.
                Packet.WriteInt32(2);
                Packet.WriteString("Connection denied by software.");
                // An empty language tag.
                Packet.WriteString("");
            }
            else
            {
                /* Permitted. Send SSH_MSG_CHANNEL_OPEN_CONFIRMATION. */
                Channel = CreateChannel(this, channelType, channelId.ToString() ?? "");
                Channel.SetRemoteWindowInfo(NextChannelId, GetMaxRekeyBytes(), GetChannelPacketSize());
                Channel.SetLocalWindowInfo(senderChannel, initialWindow, maxPacket);

                // The channel is registered under its id before the confirmation is sent.
                Utilities.SyncSet(Attributes, channelId.ToString() ?? "", Channel);

                Packet = CreateMessage(91);
                Packet.WriteInt32(Channel.GetLocalWindow());
                Packet.WriteInt32(Channel.GetRemoteChannelId());
                Packet.WriteInt32(Channel.GetRemoteWindow());
                Packet.WriteInt32(Channel.GetMaxPacketSize());

                await CloseChannelAsync(Channel);
            }

            // Both the failure and the confirmation message are sent through ProcessPacketAsync.
            await ProcessPacketAsync(Packet);
        }
    }
}
