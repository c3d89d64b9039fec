/*
 * Runs the server side of one SSH connection: key exchange with fixed Diffie-Hellman groups, group
 * exchange, ECDH curves or curve25519, then user authentication, service, global and channel
 * requests. StartSessionAsync2 drives the base session start and then the authentication loop.
 * TryHandlePacketAsync routes each incoming packet by AuthState: ProcessKexPacketAsync moves it
 * from 1 to 3, and normal traffic is handled once it reaches 4. Decisions such as accepting a
 * user, a service, a channel or a port forward go to the owning SshServerBase together with
 * ConnectionId, and the callbacks answer by writing into one-element bool, int or string arrays.
 * Key-exchange values pass between steps through inherited fields, so each step reads what an
 * earlier one stored.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace SftpClient
{
  internal class SshConnection : SshSession, ICloneable
  {
    /// <summary>
    /// Set in the constructor only when the owner is an SshServerBase; the rest of the class sends
    /// its decisions and events to it.
    /// </summary>
    private SshServerBase server = null;
    /// <summary>
    /// Passed to the server callbacks that identify a connection, and used as the prefix of channel
    /// names in the form id.number.
    /// </summary>
    protected internal string ConnectionId = null;
    /// <summary>
    /// Passed to FlushPendingBuffer on every channel this connection creates, whether opened
    /// locally or by the peer.
    /// </summary>
    private bool channelEnabled = false;
    /// <summary>
    /// Limit on failed passes of AuthenticateUserAsync; zero or a negative value removes the limit.
    /// </summary>
    private int maxAuthAttempts = 3;
    /// <summary>
    /// Written by SetChannelPacketSize and read through GetSessionIndex. It is the third argument
    /// of SetRemoteWindowInfo for new channels, the limit given to ComputeWindowChunk and an input
    /// to the GSSAPI mechanism negotiation.
    /// </summary>
    private int sessionIndex = 0;
    private string name = "";
    /// <summary>
    /// Backs GetUserName and SetUserName. AuthenticateUserAsync seeds each request's method list
    /// from it and splits that list on commas to decide which methods are allowed.
    /// </summary>
    private string authMethods = "";
    /// <summary>
    /// Text gathered during one authorization callback; AuthorizeAsync empties it before the call
    /// and sends whatever was set afterwards.
    /// </summary>
    private string outputBuffer = "";
    /// <summary>
    /// Keyboard-interactive prompts filled by ParsePrompts; while this list is empty,
    /// GetKexAlgorithmNames returns the server's list instead.
    /// </summary>
    private ItemList prompts = new ItemList();

    internal SshConnection(object owner, Socket socket, string connectionId) : base(owner, socket, connectionId)
    {
      // An owner of any other type leaves server null.
      if (owner is SshServerBase)
      {
        this.server = (SshServerBase)owner;
      }
      ConnectionId = connectionId;
      SetCheckPeer(false);
    }

    public string GetConnectionId()
    {
      return ConnectionId;
    }

    public string GetCompressionNames()
    {
      return GetLocalHost();
    }

    public int GetSessionIndex()
    {
      return sessionIndex;
    }

    /// <summary>
    /// Stores into sessionIndex, the same field GetSessionIndex returns.
    /// </summary>
    public void SetChannelPacketSize(int value)
    {
      sessionIndex = value;
    }

    /// <summary>
    /// Returns authMethods, the comma-separated method list used during authentication, not a
    /// stored user.
    /// </summary>
    public string GetUserName()
    {
      return authMethods;
    }

    public void SetUserName(string value)
    {
      authMethods = value;
    }

    public override string GetName()
    {
      return name;
    }

    public override void SetName(string value)
    {
      name = value;
    }

    public string GetOutputBuffer()
    {
      return outputBuffer;
    }

    public void SetOutputBuffer(string value)
    {
      outputBuffer = value;
    }

    public void SetMaxAuthAttempts2(int value)
    {
      maxAuthAttempts = value;
    }

    public bool IsChannelEnabled()
    {
      return channelEnabled;
    }

    public void SetChannelEnabled(bool value)
    {
      channelEnabled = value;
    }

    public override bool GetExpectClose()
    {
      return this.server.Tv();
    }

    public override void SetTimeoutOverride(int value)
    {
      // Zero is accepted; only negative values are refused with error 202, before the base class
      // sees them.
      if (value < 0)
      {
        throw new SshException(202, "Timeout must be a positive value.");
      }
      base.SetTimeoutOverride(value);
    }

    /// <summary>
    /// ResetAsync runs only after the base processing returns normally; an exception from the base
    /// skips it.
    /// </summary>
    internal override async Task ProcessAsync(int timeout)
    {
      await base.ProcessAsync(timeout);
      await ResetAsync();
    }

    /// <summary>
    /// The handshake runs in a fixed order: SetSecureAsync(true), the base session start, the
    /// authentication loop, then X(). Any exception from these steps is logged and followed by
    /// DoConnectAsync(false, false). An SshException from that call is swallowed, so a failed
    /// handshake does not surface as an SshException from this method.
    /// </summary>
    protected internal override async Task StartSessionAsync2()
    {
      try
      {
        await SetSecureAsync(true);
        await base.StartSessionAsync2();
        await AuthenticateUserAsync();
        X();
      }
      catch (Exception ex)
      {
        string message = "SSH handshake failed: " + SshException.P(ex);
        LogInfo(message);
        try
        {
          await DoConnectAsync(false, false);
        }
        catch (SshException)
        {
        }
      }
    }

    /// <summary>
    /// Receives the second value from CreateBigNumberArray in SetDhGroup and keeps it in
    /// PublicExponentMpInt.
    /// </summary>
    public override void ApplyCredential(BigNum value)
    {
      PublicExponentMpInt = value;
    }

    /// <summary>
    /// Receives the client's DH value read in ProcessDhExchangeAsync; ClearBuffers uses it as the
    /// first input to ComputeBigNumber.
    /// </summary>
    public override void ApplyExchangeValue(BigNum value)
    {
      PrivateExponentMpInt = value;
    }

    /// <summary>
    /// Holds the encoded local ECDH public key produced in HandleMessageAsync;
    /// ProcessDhExchangeAsync writes it into the reply.
    /// </summary>
    public override void ApplyKeyBytes(byte[] value)
    {
      this.EmptyExtraData = value;
    }

    /// <summary>
    /// Holds the client's raw ECDH bytes, which ClearBuffers combines with EcKeyParameters.
    /// </summary>
    public override void ApplyExchangeBytes(byte[] value)
    {
      this.EmptyPayload = value;
    }

    /// <summary>
    /// Computes the shared secret into ModulusMpInt. For ECDH curves it is derived from the local
    /// key and the client's bytes in EmptyPayload, then wrapped as a positive BigNum. Other
    /// algorithms combine the client value, generator, prime and exchange value. Failures are
    /// reported through OnError with 1038 or 1034 rather than thrown.
    /// </summary>
    public override void ClearBuffers()
    {
      if (SshAlgorithmLists.IsEcdhCurve(this.GssKexAlgorithm))
      {
        byte[] secret = null;
        try
        {
          secret = CryptoFacade.DeriveEdDsaSecret(this.EcKeyParameters, new EdDsaKey(this.EcKeyParameters.F, this.EmptyPayload));
        }
        catch (Exception ex)
        {
          OnError(1038, SshException.P(ex));
        }
        this.ModulusMpInt = new BigNum(1, secret);
      }
      else
      {
        try
        {
          ModulusMpInt = CryptoFacade.ComputeBigNumber(PrivateExponentMpInt, GeneratorMpInt, SharedSecretMpInt, ExchangeMpInt);
        }
        catch (Exception ex)
        {
          OnError(1034, SshException.P(ex));
        }
      }
    }

    public override void SetLocalBanner(string value)
    {
      CipherName = value;
    }

    /// <summary>
    /// The value is stored in KeyExchangeName and read back by GetHostKeyName.
    /// </summary>
    public override void SetPassword(string value)
    {
      KeyExchangeName = value;
    }

    public override string GetHostKeyName()
    {
      return KeyExchangeName;
    }

    /// <summary>
    /// Only stores the bytes as ServerKexInit; nothing is parsed or sent here.
    /// </summary>
    public override void HandleRawPacket(byte[] value)
    {
      ServerKexInit = value;
    }

    /// <summary>
    /// Only stores the bytes as ClientKexInit; nothing is written to the socket here.
    /// </summary>
    public override void SendRawPacket(byte[] value)
    {
      ClientKexInit = value;
    }

    public string GetRemoteAddress2()
    {
      return this.server.At();
    }

    /// <summary>
    /// Prompts set through ParsePrompts take precedence; otherwise the server's list from AI() is
    /// used.
    /// </summary>
    public ItemList GetKexAlgorithmNames()
    {
      if (this.prompts != null && this.prompts.Count > 0)
        return this.prompts;
      else
        return this.server.AI();
    }

    /// <summary>
    /// Each prompt's characters go to the builder, with a backslash passed before any backslash,
    /// comma or semicolon. The prompt is followed by ",echo=" and true or false, and entries are
    /// separated by ';'. These are the same escapes and separators that ParsePrompts reads back.
    /// </summary>
    public string SerializePrompts()
    {
      if (this.prompts == null && this.prompts.Count == 0)
        return "";

      DebugMessageBuilder builder = new DebugMessageBuilder();
      for (int index = 0; index < this.prompts.Count; ++index)
      {
        if (index > 0)
          builder.t(';');
        TextFlagState prompt = (TextFlagState)this.prompts[index];
        string str = prompt.GetText();
        for (int index1 = 0; index1 < str.Length; ++index1)
        {
          char ch = str[index1];
          if (ch == '\\' || ch == ',' || ch == ';')
            builder.t('\\');
          builder.t(ch);
        }
        builder.N(",echo=" + (prompt.GetFlag() ? "true" : "false"));
      }
      return builder.W();
    }

    /// <summary>
    /// Rebuilds the prompt list with a three-state scanner. State 0 collects prompt text, taking
    /// the character after a backslash literally, until an unescaped comma. State 1 collects the
    /// option name up to '='. State 2 collects the value up to ';', adds a prompt and returns to
    /// state 0. The list is cleared first, so an empty or blank string leaves no prompts.
    /// </summary>
    public void ParsePrompts(string value)
    {
      this.prompts.Clear();
      if (StringUtil.yi(value))
        return;
      string text = value.Trim();
      if (text.Length == 0)
        return;
      DebugMessageBuilder promptText = new DebugMessageBuilder();
      DebugMessageBuilder optionText = new DebugMessageBuilder();
      int state = 0;
      for (int index = 0; index < text.Length; ++index)
      {
        char ch = text[index];
        switch (state)
        {
          case 0:
            // A backslash as the very last character has nothing after it and is kept as text.
            if (ch == '\\' && index < text.Length - 1)
            {
              ++index;
              promptText.t(text[index]);
              break;
            }
            if (ch == ',')
            {
              state = 1;
              break;
            }
            promptText.t(ch);
            break;
          case 1:
            if (ch == '=')
            {
              optionText.V();
              optionText.f();
              // If J("echo") rejects the option name, parsing stops and only the prompts added so
              // far remain.
              if (!optionText.J("echo"))
                return;
              optionText.o();
              state = 2;
              break;
            }
            optionText.t(ch);
            break;
          case 2:
            if (ch == ';')
            {
              optionText.V();
              optionText.f();
              // If J accepts neither "true" nor "false", parsing stops; entries added earlier stay
              // in the list.
              if (!optionText.J("true") && !optionText.J("false"))
                return;
              this.prompts.Add(new TextFlagState(promptText.W(), optionText.J("true")));
              promptText.o();
              optionText.o();
              state = 0;
              break;
            }
            optionText.t(ch);
            break;
        }
      }
      // The last entry needs no trailing ';': for "Pin:,echo=false" the loop ends in state 2 and
      // the prompt is added here. Input that ends in state 0 or 1 adds nothing for its final
      // entry.
      if ((optionText.J("true") || optionText.J("false")) && state == 2)
      {
        this.prompts.Add(new TextFlagState(promptText.W(), optionText.J("true")));
      }
    }

    /// <summary>
    /// The server list is passed first, the reverse of this method's parameter order.
    /// </summary>
    protected internal override string NegotiateAlgorithm(string[] clientList, string[] serverList)
    {
      return SshSession.FindCommonAlgorithm(serverList, clientList);
    }

    /// <summary>
    /// After the base handling, prepares this side of the exchange for the negotiated
    /// GssKexAlgorithm. ECDH curves get a fresh key pair and a matching hash on RecvPacket, and
    /// fixed groups get InitializeDhGroup. Group-exchange algorithms are left for
    /// SendGroupExchangeAsync, which picks a group only after the client's request arrives.
    /// </summary>
    protected internal override async Task HandleMessageAsync(PacketBuffer packet)
    {
      await base.HandleMessageAsync(packet);
      if (SshAlgorithmLists.IsEcdhCurve(GssKexAlgorithm))
      {
        byte[] encoded = null;
        try
        {
          // The NIST curves use GenerateEdDsaKey indices 0, 1 and 2 with SHA-256, SHA-384 and
          // SHA-512; curve25519 uses index 5 with SHA-256.
          if (this.GssKexAlgorithm.Equals("ecdh-sha2-nistp256"))
          {
            EcKeyParameters = CryptoFacade.GenerateEdDsaKey(0);
            this.RecvPacket.StartHash("SHA256");
          }
          else if (this.GssKexAlgorithm.Equals("ecdh-sha2-nistp384"))
          {
            EcKeyParameters = CryptoFacade.GenerateEdDsaKey(1);
            this.RecvPacket.StartHash("SHA384");
          }
          else if (this.GssKexAlgorithm.Equals("ecdh-sha2-nistp521"))
          {
            EcKeyParameters = CryptoFacade.GenerateEdDsaKey(2);
            this.RecvPacket.StartHash("SHA512");
          }
          else if (this.GssKexAlgorithm.Equals("curve25519-sha256") || this.GssKexAlgorithm.Equals("curve25519-sha256@libssh.org"))
          {
            EcKeyParameters = CryptoFacade.GenerateEdDsaKey(5);
            this.RecvPacket.StartHash("SHA256");
          }
          // curve25519 sends the axu bytes and the NIST curves send the y(false) encoding; either
          // result goes to EmptyExtraData through ApplyKeyBytes.
          encoded = SessionBase.emptyBytes;
          if (this.GssKexAlgorithm.Equals("curve25519-sha256") || this.GssKexAlgorithm.Equals("curve25519-sha256@libssh.org"))
          {
            encoded = this.EcKeyParameters.axu;
          }
          else
          {
            encoded = this.EcKeyParameters.y(false);
          }
          ApplyKeyBytes(encoded);
          encoded = null;
        }
        catch (Exception ex)
        {
          // On failure the secure state is switched off before the error is rethrown as
          // SshException 1038.
          await SetSecureAsync(false);
          throw new SshException(1038, SshException.P(ex));
        }
      }
      else if (!SshAlgorithmLists.IsGroupExchange(this.GssKexAlgorithm))
      {
        this.InitializeDhGroup();
      }
    }

    /// <summary>
    /// Answers a group-exchange request. With useDefaultGroups, the older request form, only the
    /// preferred size is read and the bounds are fixed at 1024 and 8192; otherwise minimum,
    /// preferred and maximum are all read. These go into ChannelMaxPacket, InitialWindowSize and
    /// MaxRequestSize. The chosen prime and generator 2 are sent in message 31 and also used to set
    /// up the local DH values.
    /// </summary>
    protected internal async Task SendGroupExchangeAsync(PacketBuffer packet, bool useDefaultGroups)
    {
      this.IsDisposed = useDefaultGroups;
      this.ChannelMaxPacket = useDefaultGroups ? 1024 : packet.ReadInt32();
      this.InitialWindowSize = packet.ReadInt32();
      this.MaxRequestSize = useDefaultGroups ? 8192 : packet.ReadInt32();
      int groupIndex = -1;
      this.LogInfo("Received Diffie-Hellman group exchange request (" + this.ChannelMaxPacket.ToString() + "<" + this.InitialWindowSize.ToString() +
              "<" + this.MaxRequestSize.ToString() + ").");
      // Picks the first RsaKeySizes entry at least as large as the preferred size. With entries
      // 2048 and 4096, a preference of 3072 selects the 4096 entry. The minimum and maximum take
      // no part in the choice.
      for (int index = 0; index < SshAlgorithmLists.RsaKeySizes.Length; ++index)
      {
        if (SshAlgorithmLists.RsaKeySizes[index] >= this.InitialWindowSize)
        {
          groupIndex = index;
          break;
        }
      }
      // When no entry is large enough, a preference under 1024 takes index 0 and anything else
      // takes the last entry.
      if (groupIndex < 0)
      {
        if (this.InitialWindowSize < 1024)
        {
          groupIndex = 0;
        }
        else
        {
          groupIndex = SshAlgorithmLists.RsaKeySizes.Length - 1;
        }
      }

      while (SessionBase.useFipsMode && SshAlgorithmLists.RsaKeySizes[groupIndex] > 4096) groupIndex--;

      // With SessionBase.useFipsMode set, the index has just been moved down until the size is at
      // most 4096, so the group can be smaller than the client asked for.
      this.SharedSecretMpInt = new BigNum(SshAlgorithmLists.DhPrimeHexValues[groupIndex], 16);
      this.ExchangeMpInt = new BigNum("2", 10);

      // The value from r() is what the log reports as the prime's bit count, and SetDhGroup
      // receives the same value.
      int bits = this.SharedSecretMpInt.r();
      this.SetDhGroup(this.SharedSecretMpInt.r());
      this.LogInfo("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " +
              bits.ToString() + " bits.");
      // Message 31 carries the prime, then the generator, and is sent with HandlePacketAsync(...,
      // true) like the other key-exchange replies.
      packet = SshSession.CreateMessage(31);
      packet.WriteBlock(this.SharedSecretMpInt.D());
      packet.WriteBlock(this.ExchangeMpInt.D());
      await this.HandlePacketAsync(packet, true);
    }

    /// <summary>
    /// Starts the exchange hash: SHA-256 only for the named SHA-256 group exchange, SHA-1
    /// otherwise. It then derives this side's values from generator, prime and the bit size:
    /// values[0] becomes GeneratorMpInt and values[1] goes to ApplyCredential. A
    /// CryptographicException is rethrown as SshException 1006.
    /// </summary>
    protected internal void SetDhGroup(int bits)
    {
      try
      {
        if (GssKexAlgorithm.Equals(SshAlgorithmLists.DhGroupExchangeSha256Name))
        {
          RecvPacket.StartHash("SHA256");
        }
        else
        {
          RecvPacket.StartHash("SHA1");
        }
        BigNum[] values = CryptoFacade.CreateBigNumberArray(ExchangeMpInt, SharedSecretMpInt, bits);
        GeneratorMpInt = values[0];
        ApplyCredential(values[1]);
      }
      catch (CryptographicException ex)
      {
        string message = "Cannot set diffie-hellman group: " + SshException.P(ex);
        throw new SshException(1006, message);
      }
    }

    /// <summary>
    /// Handles the client's DH or ECDH init. It stores the client value, computes the session hash
    /// and sends a reply holding the host key, this side's public value and a signature over the
    /// exchange hash. Keys are derived right after the reply goes out, and ConnectAsync3 follows
    /// only while IsAuthenticated is false. Any failure in the reply steps becomes SshException
    /// 1000.
    /// </summary>
    protected internal async Task ProcessDhExchangeAsync(PacketBuffer packet)
    {
      byte[] hostKey = this.SelectHostKeyAlgorithm(this.ClientBanner);
      byte messageId = 31;
      // The host key chosen from ClientBanner and the client value are both stored before
      // ComputeSessionHash runs.
      this.SetHostKey(hostKey);
      if (SshAlgorithmLists.IsEcdhCurve(this.GssKexAlgorithm))
      {
        this.ApplyExchangeBytes(packet.ReadBlock());
      }
      else
      {
        this.ApplyExchangeValue(new BigNum(1, packet.ReadBlock()));
      }
      this.ComputeSessionHash();
      try
      {
        // Group-exchange replies use message id 33 instead of 31.
        if (SshAlgorithmLists.IsGroupExchange(this.GssKexAlgorithm))
        {
          messageId = 33;
        }
        PacketBuffer reply = SshSession.CreateMessage(messageId);
        reply.WriteBlock(hostKey);
        // ECDH replies carry the encoded point kept in EmptyExtraData; DH replies carry the D()
        // block of GetRemotePublicValue().
        if (SshAlgorithmLists.IsEcdhCurve(this.GssKexAlgorithm))
        {
          reply.WriteBlock(this.EmptyExtraData);
        }
        else
        {
          reply.WriteBlock(this.GetRemotePublicValue().D());
        }
        this.SignData(reply, this.GetExchangeHash(), this.ClientBanner);
        this.LogInfo("Sending Diffie-Hellman key exchange reply.");
        await this.HandlePacketAsync(reply, true);
        this.LogInfo("Diffie-Hellman key exchange complete.");
        this.DeriveKeys();
        if (!this.IsAuthenticated)
          await this.ConnectAsync3();
        reply = null;
      }
      catch (Exception ex)
      {
        string message = "Diffie-Hellman key exchange failed: " + SshException.P(ex);
        throw new SshException(1000, message);
      }
    }

    /// <summary>
    /// Runs when the client's new-keys packet arrives and switches the outbound side to the keys
    /// held in HostKeyType, ReadBuffer, PendingData, KeyName, WriteBuffer and HostName.
    /// </summary>
    protected internal override void OnKeyExchangeComplete()
    {
      this.LogInfo("Received new key packet from client. Setting client keys.");
      this.SetOutboundKeys(HostKeyType, ReadBuffer, PendingData, KeyName, WriteBuffer, HostName);
    }

    /// <summary>
    /// Message 21 is sent before SetInboundKeys is called, so it leaves under the previous state.
    /// When IsUsingProxy and IsNoDelay are both set, a message 7 follows with a count of 1 and a
    /// single server-sig-algs entry listing GetCertificateNames().
    /// </summary>
    protected internal override async Task ConnectAsync3()
    {
      this.LogInfo("Sending new key packet to client. Setting server keys.");
      await this.HandlePacketAsync(SshSession.CreateMessage(21), true);
      this.SetInboundKeys(this.UserName, this.SharedSecret, this.PassphraseBytes, this.Password2, this.PrivateKeyBytes, this.Passphrase);
      if (this.IsUsingProxy && this.IsNoDelay)
      {
        if (this.GetChannelCounter() >= 2)
          this.LogMessage(2, "Sending enabled public key signature algorithms.");
        PacketBuffer extension = SshSession.CreateMessage(7);
        extension.WriteInt32(1);
        extension.WriteString("server-sig-algs");
        extension.WriteString(this.GetCertificateNames());
        await this.HandlePacketAsync(extension, true);
        extension = null;
      }
    }

    /// <summary>
    /// Finds a free channel number by probing Attributes from NextChannelId and wrapping modulo
    /// GetChannelWindowSize(). Returning to the start number means every slot is taken, and error
    /// 1020 is thrown. With NextChannelId 5 and numbers 5 and 6 in use, 7 is chosen. The channel is
    /// registered under its number as a string.
    /// </summary>
    public override SshChannel2 OpenChannel(string channelType)
    {
      int channelId = this.NextChannelId;
      while (Utilities.SyncGet(this.Attributes, channelId.ToString() ?? "") != null)
      {
        channelId = (channelId + 1) % this.GetChannelWindowSize();
        if (channelId == this.NextChannelId)
          throw new SshException(1020, "No channels available.");
      }
      // NextChannelId keeps the number just taken, not the next one; the following call starts
      // probing there and moves on because that entry is now occupied.
      this.NextChannelId = channelId;
      string key = this.NextChannelId.ToString() ?? "";
      string channelName = this.ConnectionId + "." + key;
      this.LogInfo("Attempting to open \"" + channelType + "\" channel [" + channelName + "].");
      SshChannel2 channel = this.CreateChannel(this, channelType, channelName);
      channel.SetRemoteWindowInfo(this.NextChannelId, this.GetMaxRekeyBytes(), this.GetSessionIndex());
      channel.FlushPendingBuffer(this.IsChannelEnabled());
      Utilities.SyncSet((IDictionary) this.Attributes, (object) key, (object) channel);
      return channel;
    }

    /// <summary>
    /// Handles a channel-open request from the peer. Probing works as in OpenChannel, but
    /// exhaustion is answered with a failure reply instead of an exception. The server callback
    /// inside SendKeyMaterial decides acceptance through accepted[0]. Refused or exhausted requests
    /// get message 92 with reason 2 or 4; accepted ones get message 91 with the channel's ids,
    /// window and packet size.
    /// </summary>
    protected internal override async Task OpenChannelAsync(PacketBuffer packet)
    {
      int channelId = this.NextChannelId;
      bool exhausted = false;
      while (Utilities.SyncGet(this.Attributes, channelId.ToString() ?? "") != null)
      {
        channelId = (channelId + 1) % this.GetChannelWindowSize();
        if (channelId == this.NextChannelId)
        {
          exhausted = true;
          break;
        }
      }

      this.NextChannelId = channelId;
      string key = this.NextChannelId.ToString() ?? "";
      string channelName = this.ConnectionId + "." + key;
      string channelType = packet.ReadDecoded();
      int remoteId = packet.ReadInt32();
      long windowSize = packet.ReadInt32();
      int maxPacket = packet.ReadInt32();
      // Whatever bytes follow the fixed fields are handed to the callback as type-specific data.
      byte[] data = packet.GetSegment(packet.GetPosition(), packet.GetLength() - packet.GetPosition());
      bool[] accepted = new bool[1];
      // When no number is free, the callback is skipped and accepted[0] stays false, which selects
      // the failure reply.
      if (!exhausted)
        this.SendKeyMaterial(channelName, channelType, data, accepted);
      if (!accepted[0])
      {
        packet = SshSession.CreateMessage(92);
        packet.WriteInt32(remoteId);
        if (exhausted)
        {
          packet.WriteInt32(4);
          packet.WriteString("No channels available.");
        }
        else
        {
          packet.WriteInt32(2);
          packet.WriteString("Connection denied by software.");
        }
        packet.WriteString("");
      }
      else
      {
        SshChannel2 channel = this.CreateChannel(this, channelType, channelName);
        channel.SetRemoteWindowInfo(this.NextChannelId, this.GetMaxRekeyBytes(), this.GetSessionIndex());
        channel.SetLocalWindowInfo(remoteId, windowSize, maxPacket);
        channel.FlushPendingBuffer(this.IsChannelEnabled());
        Utilities.SyncSet((IDictionary) this.Attributes, (object) key, (object) channel);
        packet = SshSession.CreateMessage(91);
        packet.WriteInt32(channel.GetLocalWindow());
        packet.WriteInt32(channel.GetRemoteChannelId());
        packet.WriteInt32(channel.GetRemoteWindow());
        packet.WriteInt32(channel.GetMaxPacketSize());
        // The registered channel is handed to CloseChannelAsync, which calls server.j, before the
        // confirmation below is sent.
        await this.CloseChannelAsync(channel);
        channel = null;
      }
      // Sends whichever reply was built, confirmation or failure.
      await this.ProcessPacketAsync(packet);
    }

    /// <summary>
    /// The server callback sets accepted[0]. An accepted service name is echoed back in message 6;
    /// a refused one is answered through ReplyAsync(7, ...).
    /// </summary>
    private async Task HandleServiceRequestAsync(PacketBuffer packet)
    {
      string serviceName = packet.ReadDecoded();
      bool[] accepted = new bool[1];
      this.server.E(this.ConnectionId, serviceName, accepted);
      if (accepted[0])
      {
        packet = SshSession.CreateMessage(6);
        packet.WriteString(serviceName);
        await this.ProcessPacketAsync(packet);
        packet = null;
      }
      else
        await this.ReplyAsync(7, "Service \"" + serviceName + "\" is not available.");
    }

    /// <summary>
    /// Loops over authentication requests until one succeeds or the attempt limit is reached. Each
    /// pass seeds a one-element methods array from GetUserName(); the callbacks may replace
    /// methods[0], and that value is both this request's allow-list and the list sent back on
    /// failure. Success sets IsHandshakeComplete, sends message 52 and returns. Failure sends the
    /// list with the partial flag and counts an attempt.
    /// </summary>
    private async Task AuthenticateUserAsync()
    {
      int attempts = 0;
      while (true)
      {
        PacketBuffer request = await this.ReceivePacketAsync(50);
        string user = null;
        // The user name is read as UTF-8 when server.b() is true and with ReadDecoded otherwise;
        // the same switch applies to every user and password field read below.
        if (this.server.b())
          user = request.ReadEncoded("UTF-8");
        else
          user = request.ReadDecoded();
        string service = request.ReadDecoded();
        string method = request.ReadDecoded().ToLower(CultureInfo.InvariantCulture);
        string[] methods = new string[1] {
          this.GetUserName()
        };
        bool[] succeeded = new bool[1];
        bool[] partial = new bool[1];
        // A none request is passed to the server with empty data. If it is refused, the method
        // list goes out and the next request is read in its place, so this same pass handles the
        // real method.
        if (StringUtil.Ao(method, "none"))
        {
          await this.AuthorizeAsync(user, service, method, "", succeeded, partial, methods, "");
          if (!succeeded[0])
          {
            await this.SendAuthMethodsAsync(methods, false);
            request = await this.ReceivePacketAsync(50);
            if (this.server.b())
              user = request.ReadEncoded("UTF-8");
            else
              user = request.ReadDecoded();
            service = request.ReadDecoded();
            method = request.ReadDecoded();
          }
        }
        if (!StringUtil.Ao(method, "none"))
        {
          string[] allowed = StringUtil.N(methods[0], ",");
          bool hasSignature = false;
          // A method outside the comma-split allow-list gets the method list without any server
          // callback; the failure path at the end of the pass then also sends the list and counts
          // the attempt.
          if (!StringUtil.AW((object[]) allowed, method))
          {
            await this.SendAuthMethodsAsync(methods, false);
          }
          else if (StringUtil.Ao(method, "password"))
          {
            hasSignature = request.ReadBool();
            string password = null;
            if (this.server.b())
              password = request.ReadEncoded("UTF-8");
            else
              password = request.ReadDecoded();
            // The password travels to the server callback as the data argument, and the local
            // reference is dropped right after.
            await this.AuthorizeAsync(user, service, method, password, succeeded, partial, methods, "");
            password = null;
          }
          else if (StringUtil.Ao(method, "publickey"))
          {
            bool algorithmEnabled = true;
            hasSignature = request.ReadBool();
            string algorithm = request.ReadDecoded();
            string[] enabledAlgorithms = this.GetCertificateAlgorithms();
            // A signature algorithm missing from a non-empty GetCertificateAlgorithms() list is
            // logged and the server callback is skipped, leaving both flags false. An empty list
            // accepts any algorithm.
            if (enabledAlgorithms.Length != 0 && !StringUtil.AW((object[]) enabledAlgorithms, algorithm))
            {
              this.LogInfo("Cannot perform public key authentication: Client used a public key signature algorithm that is not enabled (client: " + algorithm + " server: " +
                           StringUtil.h(",", enabledAlgorithms) + ")");
              algorithmEnabled = false;
            }
            byte[] keyBlob = request.ReadBlock();
            string keyText = null;
            // The callback receives keyBlob passed through StringUtil.U, labelled CERTIFICATE for
            // certificate algorithms and SSH2 PUBLIC KEY otherwise, and then through pN.
            keyText = SshSession.IsCertificateAlgorithm(algorithm) ? StringUtil.pN(StringUtil.U(keyBlob, "CERTIFICATE", 4)) : StringUtil.pN(StringUtil.U(keyBlob, "SSH2 PUBLIC KEY", 4));
            if (algorithmEnabled)
              await this.AuthorizeAsync(user, service, method, keyText, succeeded, partial, methods, algorithm);
            if (succeeded[0] || partial[0])
            {
              // A query without a signature is answered with message 60 echoing the algorithm and
              // blob, and the follow-up request is read. That request must repeat the same user,
              // service, publickey method, algorithm and blob, compared exactly, or both flags are
              // cleared before any signature check.
              if (!hasSignature)
              {
                PacketBuffer keyAccepted = SshSession.CreateMessage(60);
                keyAccepted.WriteString(algorithm);
                keyAccepted.WriteBlock(keyBlob);
                string approvedUser = user;
                string approvedService = service;
                string approvedAlgorithm = algorithm;
                request = await this.SendPacketAsync(keyAccepted, 50);
                if (this.server.b())
                  user = request.ReadEncoded("UTF-8");
                else
                  user = request.ReadDecoded();
                service = request.ReadDecoded();
                method = request.ReadDecoded().ToLower(CultureInfo.InvariantCulture);
                hasSignature = request.ReadBool();
                algorithm = request.ReadDecoded();
                byte[] signedKeyBlob = request.ReadBlock();
                if (!string.Equals(user, approvedUser, StringComparison.Ordinal) || !string.Equals(service, approvedService, StringComparison.Ordinal) ||
                    !StringUtil.Ao(method, "publickey") || !string.Equals(algorithm, approvedAlgorithm, StringComparison.Ordinal) ||
                    signedKeyBlob == null || !signedKeyBlob.SequenceEqual(keyBlob))
                {
                  succeeded[0] = false;
                  partial[0] = false;
                }
                keyAccepted = null;
              }
              if (hasSignature)
              {
                CertificateContext key = null;
                if (SshSession.IsCertificateAlgorithm(algorithm))
                {
                  key = new CertificateContext(keyBlob);
                }
                else
                {
                  key = new CertificateContext(10, keyBlob, "", "*");
                }
                // The signed data is the IsTls13Available() block followed by the request bytes
                // from its start up to the current position, which is just before the signature
                // block. Only the flag the server set is rechecked against the signature.
                PacketBuffer signedData = new PacketBuffer();
                signedData.WriteBlock(this.IsTls13Available());
                signedData.AppendBytes(request.GetSegment(0, request.GetPosition()));
                byte[] data = signedData.ToArray();
                byte[] signature = request.ReadBlock();
                if (succeeded[0])
                {
                  succeeded[0] = this.VerifySignature(key, algorithm, signature, data);
                }
                else if (partial[0])
                {
                  partial[0] = this.VerifySignature(key, algorithm, signature, data);
                }
                key = null;
                signedData = null;
                data = null;
                signature = null;
              }
              else
              {
                // When no signature arrives even after the follow-up, both flags end up false.
                if (succeeded[0])
                  succeeded[0] = false;
                else if (partial[0])
                  partial[0] = false;
              }
              // With IsAgentForwarding() true, the outcome is reported back through method
              // sigstatus, with data 1 for success or partial success and 0 otherwise. The flag
              // arrays are passed to that call as well.
              if (algorithmEnabled && this.IsAgentForwarding())
              {
                method = "sigstatus";
                keyText = !succeeded[0] && !partial[0] ? "0" : "1";
                await this.AuthorizeAsync(user, service, method, keyText, succeeded, partial, methods, algorithm);
              }
            }
            algorithm = null;
            enabledAlgorithms = null;
            keyBlob = null;
            keyText = null;
          }
          else if (StringUtil.Ao(method, "keyboard-interactive"))
          {
            // Each round sends only the prompts from promptIndex on, and the list is re-read
            // through GetKexAlgorithmNames() so the loop repeats while the list has grown past
            // promptIndex. Responses are checked as keyboard-interactive-1, -2 and so on, numbered
            // across rounds, and the first refusal ends the method. With two prompts, one request
            // goes out, the answers are checked as -1 and -2, and then a final
            // keyboard-interactive call with empty data is made.
            int promptIndex = 0;
            int responseIndex = 0;
            do
            {
              PacketBuffer infoRequest = SshSession.CreateMessage(60);
              infoRequest.WriteEncodedString("", "UTF-8");
              // The request holds an empty first field, then GetRemoteAddress2(), then an empty
              // string, then the count of prompts not yet sent.
              infoRequest.WriteEncodedString(this.GetRemoteAddress2(), "UTF-8");
              infoRequest.WriteString("");
              ItemList promptList = this.GetKexAlgorithmNames();
              infoRequest.WriteInt32(promptList.Count - promptIndex);
              while (promptIndex < promptList.Count)
              {
                TextFlagState prompt = (TextFlagState) promptList[promptIndex];
                infoRequest.WriteEncodedString(prompt.GetText(), "UTF-8");
                infoRequest.WriteBool(prompt.GetFlag());
                ++promptIndex;
              }
              request = await this.SendPacketAsync(infoRequest, 61);
              int responseCount = request.ReadInt32();
              for (int i = 0; i < responseCount; ++i)
              {
                string response = request.ReadEncoded("UTF-8");
                await this.AuthorizeAsync(user, service, "keyboard-interactive-" + (responseIndex + 1).ToString(), response, succeeded, partial, methods, "");
                if (!succeeded[0])
                  break;
                ++responseIndex;
              }

              if (!succeeded[0])
                break;
              // The final call happens only once every prompt has been sent, and receives the flag
              // arrays left by the per-response calls.
              if (promptIndex >= this.GetKexAlgorithmNames().Count)
              {
                await this.AuthorizeAsync(user, service, "keyboard-interactive", "", succeeded, partial, methods, "");
              }
              infoRequest = null;
              promptList = null;
            }
            while (promptIndex < this.GetKexAlgorithmNames().Count);
          }
          else
          {
            // gssapi-with-mic is handled only when SessionBase.usePlatformSecurityApi is set and
            // IsWindows() is true; any other allowed but unhandled method leaves both flags false.
            if (SessionBase.usePlatformSecurityApi && StringUtil.Ao(method, "gssapi-with-mic") && SessionBase.IsWindows())
            {
              await this.AuthenticateGssapiAsync(user, service, request, succeeded, partial, methods);
            }
          }
          allowed = null;
        }
        this.IsHandshakeComplete = succeeded[0];
        if (succeeded[0])
        {
          await this.ProcessPacketAsync(SshSession.CreateMessage(52));
          if (this.HostName.Equals("zlib@openssh.com"))
          {
            await this.ProcessKeyExchangeAsync();
          }
          return;
        }
        await this.SendAuthMethodsAsync(methods, partial[0]);
        bool exhausted;
        // With maxAuthAttempts 3, the third failed pass reaches 3 >= 3, sends ReplyAsync(11, ...)
        // and throws SshException 1300. With 0 or less the loop never stops on its own.
        if (this.maxAuthAttempts > 0)
        {
          ++attempts;
          exhausted = attempts >= this.maxAuthAttempts;
        }
        else
          exhausted = false;
        if (exhausted)
        {
          await this.ReplyAsync(11, "The maximum number of authentication attempts has been reached.");
          throw new SshException(1300, "Could not authenticate client.");
        }

        request = null;
        user = null;
        service = null;
        method = null;
        methods = null;
        succeeded = null;
        partial = null;
      }
    }

    /// <summary>
    /// Negotiates a mechanism from the request and answers with message 60 carrying its OID. Tokens
    /// are then exchanged with KerberosSession.Authenticate until it returns false. A non-empty
    /// output token replaces the packet that SendPacketAsync sends next while waiting for message
    /// 61; on the last round it is sent directly instead. The MIC from message 66 is checked before
    /// the server callback runs.
    /// </summary>
    private async Task AuthenticateGssapiAsync(string user, string service, PacketBuffer request, bool[] succeeded, bool[] partial, string[] methods)
    {
      string mechanismName = SshAlgorithmLists.NegotiateGssMechanism(request, this.GetSessionIndex());
      KerberosSession gssContext = new KerberosSession();
      gssContext.SetProtocol(mechanismName);
      this.LogInfo("Starting GSSAPI authentication for user " + user + " using " + mechanismName + ".");

      PacketBuffer response = SshSession.CreateMessage(60);
      // One of two mechanism OIDs is chosen by IsKerberos().
      string oid = gssContext.IsKerberos() ? "1.2.840.113554.1.2.2" : "1.3.6.1.4.1.311.2.2.10";
      OidReader mechanism = new OidReader();
      mechanism.D(oid);
      response.WriteBlock(mechanism.cy());

      // Only the Kerberos path passes GetName() as the service principal; the other passes an
      // empty string.
      string servicePrincipal = gssContext.IsKerberos() ? this.GetName() : "";
      bool continueNeeded = true;
      while (continueNeeded)
      {
        request = await this.SendPacketAsync(response, 61);
        byte[] inputToken = request.ReadBlock();
        byte[] outputToken = null;
        this.LogInfo("Calling AcceptSecurityContext. Client token has " + inputToken.Length.ToString() + " bytes.");
        continueNeeded = gssContext.Authenticate(servicePrincipal, false, true, inputToken, out outputToken);
        if (outputToken != null && outputToken.Length != 0)
        {
          response = SshSession.CreateMessage(61);
          response.WriteBlock(outputToken);
          if (!continueNeeded)
            await this.ProcessPacketAsync(response);
        }
        inputToken = null;
        outputToken = null;
      }

      PacketBuffer micPacket = await this.ReceivePacketAsync(66);
      // The MIC covers the IsTls13Available() block, byte 50, the user as UTF-8, the service as
      // US-ASCII and the method name, in that order.
      PacketBuffer micData = new PacketBuffer();
      micData.WriteBlock(this.IsTls13Available());
      micData.WriteRawByte((byte) 50);
      micData.WriteEncodedString(user, "UTF-8");
      micData.WriteEncodedString(service, "US-ASCII");
      micData.WriteString("gssapi-with-mic");

      this.LogInfo("Processing GSSAPI MIC packet.");
      gssContext.VerifySignature(micData.ToArray(), micPacket.ReadBlock());

      // From here on, the user name reported by the security context replaces the one the client
      // sent.
      user = gssContext.GetUserName();
      this.LogInfo("GSSAPI authentication for user " + user + " was successful.");

      // The context's token handle is passed to the server as hexadecimal text, and the finally
      // block closes it whether or not the callback throws.
      IntPtr tokenHandle = gssContext.GetTokenHandle();
      try
      {
        string handleText = tokenHandle.ToInt64().ToString("X");
        this.SendUserAuthRequest(user, service, "gssapi-with-mic", handleText, succeeded, partial, methods, "");
        handleText = null;
      }
      finally
      {
        gssContext.CloseTokenHandle(tokenHandle);
      }
    }

    protected internal override bool IsAuthComplete()
    {
      return base.IsAuthComplete() && !this.fps;
    }

    /// <summary>
    /// Sends message 51 with methods[0] as the method list, followed by the partial-success flag.
    /// </summary>
    private async Task SendAuthMethodsAsync(string[] methods, bool partialSuccess)
    {
      PacketBuffer packet = SshSession.CreateMessage(51);
      packet.WriteString(methods[0]);
      packet.WriteBool(partialSuccess);
      await this.ProcessPacketAsync(packet);
    }

    /// <summary>
    /// Wraps the server callback so that any text left in outputBuffer during it is sent as message
    /// 53, with a trailing newline added if missing and the language tag us-en. The buffer is then
    /// cleared. Clearing it before the call keeps text from an earlier request from being sent
    /// again.
    /// </summary>
    private async Task AuthorizeAsync(string user, string service, string method, string data, bool[] succeeded,
      bool[] partial, string[] methods, string signatureAlgorithm)
    {
      this.outputBuffer = "";
      this.SendUserAuthRequest(user, service, method, data, succeeded, partial, methods, signatureAlgorithm);
      if (this.outputBuffer.Length > 0)
      {
        if (!this.outputBuffer.EndsWith("\n", StringComparison.Ordinal))
          this.outputBuffer = this.outputBuffer + "\n";
        PacketBuffer banner = SshSession.CreateMessage(53);
        banner.WriteBlock(StringUtil.yy(this.outputBuffer));
        banner.WriteString("us-en");
        this.outputBuffer = "";
        await this.ProcessPacketAsync(banner);
      }
    }

    /// <summary>
    /// Until AuthState reaches 4, every packet goes to the key-exchange handler. After that, ids 5
    /// and 80 are handled here and everything else goes to the base class.
    /// </summary>
    protected internal override async Task<bool> TryHandlePacketAsync(PacketBuffer packet)
    {
      if (this.AuthState != 4)
      {
        return await this.ProcessKexPacketAsync(packet);
      }
      switch (SshSession.ReadMessageId(packet))
      {
        case 5:
          await this.HandleServiceRequestAsync(packet);
          break;
        case 80:
          await this.ProcessGlobalRequestAsync(packet);
          break;
        default:
          return await base.TryHandlePacketAsync(packet);
      }
      return true;
    }

    /// <summary>
    /// Enforces the key-exchange order through AuthState. State 1 accepts the first request or
    /// init, state 2 waits for the group-exchange init, and state 3 marks the reply as sent. A
    /// message arriving in the wrong state throws 13003.
    /// </summary>
    private async Task<bool> ProcessKexPacketAsync(PacketBuffer packet)
    {
      // While IsClosing is set in state 1, one packet whose id is not 2 is dropped and the flag is
      // cleared, so at most one packet is discarded.
      if (this.AuthState == 1 && this.IsClosing && SshSession.ReadMessageId(packet) != 2)
      {
        this.IsClosing = false;
        this.LogInfo("Drop the first key exchanging packet.");
        return true;
      }

      if (SshAlgorithmLists.IsGroupExchange(this.GssKexAlgorithm))
      {
        switch (SshSession.ReadMessageId(packet))
        {
          case 30:
            if (this.AuthState != 1)
            {
              string message = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST_OLD from client.";
              throw new SshException(13003, message);
            }
            // The older request form uses fixed bounds; id 34 below reads all three sizes from the
            // packet.
            await this.SendGroupExchangeAsync(packet, true);
            this.AuthState = 2;
            break;
          case 32:
            if (this.AuthState != 2)
            {
              string message = "Received unexpected message SSH_MSG_KEX_DH_GEX_INIT from client.";
              throw new SshException(13003, message);
            }
            await this.ProcessDhExchangeAsync(packet);
            this.AuthState = 3;
            break;
          case 34:
            if (this.AuthState != 1)
            {
              string message = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST from client.";
              throw new SshException(13003, message);
            }
            await this.SendGroupExchangeAsync(packet, false);
            this.AuthState = 2;
            break;
          default:
            return await base.TryHandlePacketAsync(packet);
        }
        return true;
      }

      // Fixed-group and ECDH exchanges use id 30 as their init; it is valid only in state 1 and
      // moves straight to state 3.
      if (SshSession.ReadMessageId(packet) != 30)
      {
        return await base.TryHandlePacketAsync(packet);
      }
      if (this.AuthState != 1)
      {
        string message = "Received unexpected message SSH_MSG_KEXDH_INIT from client.";
        throw new SshException(13003, message);
      }
      this.LogInfo("Received Diffie-Hellman key exchange initialization request from client.");
      await this.ProcessDhExchangeAsync(packet);
      this.AuthState = 3;
      return true;
    }

    protected internal async Task ProcessGlobalRequestAsync(PacketBuffer packet)
    {
      string requestName = packet.ReadDecoded();
      bool wantReply = packet.ReadBool();
      if (requestName.Equals("tcpip-forward"))
      {
        string address = packet.ReadDecoded();
        // The port goes in an array, so whatever value the callback leaves in port[0] is the one
        // the reply carries.
        int[] port = new int[1] {
          packet.ReadInt32()
        };
        bool[] accepted = new bool[1];
        this.SendPortForwardRequest(address, 1, port, accepted);
        // A refused forward falls through to the failure reply at the end.
        if (accepted[0])
        {
          if (wantReply)
          {
            PacketBuffer reply = SshSession.CreateMessage(81);
            reply.WriteInt32(port[0]);
            await this.ProcessPacketAsync(reply);
          }
          return;
        }
      }
      else if (requestName.Equals("cancel-tcpip-forward"))
      {
        // Cancellation is always answered as success: ConnectToAsync is called and, if a reply was
        // requested, message 81 is sent.
        string address = packet.ReadDecoded();
        int port = packet.ReadInt32();
        this.ConnectToAsync(address, port);
        if (wantReply)
          await this.ProcessPacketAsync(SshSession.CreateMessage(81));
        return;
      }
      // Unknown requests and refused forwards get message 82, and only when the client asked for a
      // reply.
      if (wantReply)
        await this.ProcessPacketAsync(SshSession.CreateMessage(82));
    }

    /// <summary>
    /// Writes in chunks sized by ComputeWindowChunk while window is available. Once the local
    /// window is 0, or data is already queued, the remainder is appended to the channel's pending
    /// buffer under a lock on the channel and the method returns. Queuing whenever data is already
    /// pending keeps new bytes behind the earlier ones. For 10000 bytes whose first chunk is 4096
    /// before the window runs out, 4096 are written and the other 5904, from offset+4096, are
    /// queued.
    /// </summary>
    protected internal override async Task SendChannelAsync(SshChannel2 channel, byte[] buffer, int offset, int length)
    {
      int sent = 0;
      int chunk = 0;
      while (sent < length)
      {
        if (channel.GetLocalWindowBytes() == 0L || channel.HasPendingData())
        {
          lock (channel)
          {
            channel.AppendPendingData(buffer, offset + sent, length - sent);
          }
          return;
        }
        chunk = channel.ComputeWindowChunk(length - sent, this.GetSessionIndex());
        await this.WriteChannelAsync(channel, buffer, offset + sent, chunk);
        sent += chunk;
      }
    }

    public override async Task SendErrorAsync(int code, string text)
    {
      await this.server.S((object) this.ConnectionId, code, text);
    }

    /// <summary>
    /// IsHandshakeComplete is cleared first, and the server is notified only when one is present.
    /// </summary>
    public override async Task BindAsync(int code, string text)
    {
      this.IsHandshakeComplete = false;
      if (this.server != null)
        await this.server.M(this.ConnectionId, code, text);
    }

    /// <summary>
    /// Used by AuthorizeAsync and the GSSAPI path to reach server.O; results come back through the
    /// succeeded, partial and methods arrays.
    /// </summary>
    protected internal virtual void SendUserAuthRequest(string user, string service, string method, string data, bool[] succeeded,
      bool[] partial, string[] methods, string signatureAlgorithm)
    {
      this.server.O(this.ConnectionId, user, service, method, data, succeeded, partial, methods, signatureAlgorithm);
    }

    protected internal override async Task CloseChannelAsync(SshChannel2 channel)
    {
      this.server.j(this.ConnectionId, channel);
    }

    protected internal override async Task ProcessChannelOpenAsync(SshChannel2 channel)
    {
      await this.server.c(this.ConnectionId, channel);
    }

    /// <summary>
    /// Only the next block read from the packet is passed on, not the whole packet.
    /// </summary>
    protected internal override async Task SendChannelMessageAsync(SshChannel2 channel, PacketBuffer packet)
    {
      this.server.i(this.ConnectionId, channel.GetChannelName(), packet.ReadBlock());
    }

    /// <summary>
    /// This overload gives the server an accepted slot to answer the request; the overload below
    /// passes the same packet bytes without one.
    /// </summary>
    protected internal override void SendChannelRequest(SshChannel2 channel, string requestType, PacketBuffer packet, bool[] accepted)
    {
      this.server.d(this.ConnectionId, channel.GetChannelName(), requestType, packet.ToArray(), accepted);
    }

    protected internal override void SendChannelRequest(SshChannel2 channel, string requestType, PacketBuffer packet)
    {
      this.server.H(this.ConnectionId, channel.GetChannelName(), requestType, packet.ToArray());
    }

    protected internal override void EmitDebugMessage(string message)
    {
      this.server.E(this.ConnectionId, message);
    }

    public override void OnStatus(int code, string description, string detail)
    {
      this.server.i(this.ConnectionId, code, description, detail);
    }

    protected internal override async Task HandleChannelEofAsync(SshChannel2 channel)
    {
      await this.server.i(this.ConnectionId, channel.GetChannelName());
    }

    protected internal override void SendKeyMaterial(string channelName, string channelType, byte[] data, bool[] accepted)
    {
      this.server.B(this.ConnectionId, channelName, channelType, data, accepted);
    }

    /// <summary>
    /// The channel name is rebuilt in the id.number form, using the channel's remote id as the
    /// number.
    /// </summary>
    protected internal override void OnChannelClosed(SshChannel2 channel)
    {
      this.server.t(this.ConnectionId, this.ConnectionId + "." + channel.GetRemoteChannelId().ToString());
    }

    /// <summary>
    /// The port argument is passed to the server ahead of the address; boundPort and accepted are
    /// the callback's outputs.
    /// </summary>
    public virtual void SendPortForwardRequest(string address, int port, int[] boundPort, bool[] accepted)
    {
      this.server.G(this.ConnectionId, port, address, boundPort, accepted);
    }

    public virtual void ConnectToAsync(string address, int port)
    {
      this.server.S(this.ConnectionId, address, port);
    }

    /// <summary>
    /// Cloning is refused with SshException 702 even though the class declares ICloneable.
    /// </summary>
    public object Clone()
    {
      throw new SshException(702, "Clone is not supported by SSHConnection.");
    }
  }
}
