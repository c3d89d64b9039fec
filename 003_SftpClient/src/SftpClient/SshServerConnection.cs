using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Net.Sockets;

using SftpClient;

namespace SftpClient
{
  internal class SshServerConnection : SftpClient.SshTransportBase, System.ICloneable
  {
    private const int ParsePrompt = 0;
    private const int ParseEchoName = 1;
    private const int ParseEchoValue = 2;

    private SshServer _server = null;
    protected internal String connectionName = null;
    private bool _incomingBlocking = false;
    private int _maxAuthAttempts = 3;
    private int _firstChannelId = 0;
    private String _hostBanner = "";
    private String _authMethods = "";
    private String _pendingOutput = "";
    private SftpClient.CertificateList _permissions = new SftpClient.CertificateList();

    internal SshServerConnection (System.Object owner,
      System.Net.Sockets.Socket socket,
      String connectionId)
      : base(owner, socket, connectionId)
    {
      if (owner is SshServer)
      {
        _server = (SshServer)owner;
      }
      connectionName = connectionId;
      SetClientMode(false);
    }

    public String GetConnectionName ()
    {
      return connectionName;
    }

    public String GetDescription ()
    {
      return GetRemoteHostName();
    }

    public int GetNextChannelId ()
    {
      return _firstChannelId;
    }

    public void SetNextChannelId (int i)
    {
      _firstChannelId = i;
    }

    public String GetHostKey ()
    {
      return _authMethods;
    }

    public void SetClientUser (String s)
    {
      _authMethods = s;
    }

    public override String GetServerSpn ()
    {
      return _hostBanner;
    }

    public override void SetServerSpn (String s)
    {
      _hostBanner = s;
    }

    public String GetPendingOutput ()
    {
      return _pendingOutput;
    }

    public void SetPendingOutput (String s)
    {
      _pendingOutput = s;
    }

    public void SetMaxAuthAttempts (int i)
    {
      _maxAuthAttempts = i;
    }

    public bool GetFingerprintHashAlgorithm ()
    {
      return _incomingBlocking;
    }

    public void SetForwardingEnabled (bool value)
    {
      _incomingBlocking = value;
    }

    public override bool IsConnected ()
    {
      return _server.IsConnected();
    }

    // Handshaking on: the accepted socket starts in line mode for the version exchange; off: it is dropped.
    protected internal void SetHandshaking (bool value)
    {
      if (value)
      {
        SetEol (ICharsetProvider.CrLf);
        SetSingleLineMode (true);
      }
      SetConnected (value);
    }

    // The channel window and the largest packet, in units of 32 KiB.
    protected internal void SetWindowSize (int window, int packet)
    {
      Config ("MaxWindowSize=" + (window * 32768));
      Config ("MaxPacketSize=" + (packet * 32768));
    }

    // After sign-in the connection's packets are processed as they arrive.
    protected internal void BeginProcessing ()
    {
      SetAcceptData (true);
    }

    private bool _reportSignatureStatus = false;

    // Whether a public-key signature result goes back to the owner as auth method "sigstatus".
    protected internal bool IsSignatureStatusReported ()
    {
      return _reportSignatureStatus;
    }

    // The server's settings, copied in when the connection is accepted (SftpServer.CreateConnection).
    public void pN (NativeCertificate hostKey) { SetSshCert (hostKey); }
    public void pM (SftpClient.CertificateList hostKeys) { SetExtraHostKeys (hostKeys); }
    public void pD (String[] algorithms) { SetCompressionAlgorithmList (algorithms); }
    public void pk (String[] algorithms) { SetEncryptionAlgorithmList (algorithms); }
    public void pW (String[] algorithms) { SetKexAlgorithmList (algorithms); }
    public void pQ (String[] algorithms) { SetMacAlgorithmList (algorithms); }
    public void pC (String[] algorithms) { SetPublicKeyAlgorithmList (algorithms); }
    public void pb (String algorithms) { SetSignatureAlgorithms (algorithms); }
    public void pt (bool value) { SetUseWindowAdjust (value); }
    public void pz (String version) { SetLocalVersion (version); }
    public void dK (int level) { SetLogLevel (level); }
    public void L (String methods) { SetClientUser (methods); }
    public void yk (long threshold) { SetRekeyThreshold (threshold); }
    public void f (String spn) { SetServerSpn (spn); }
    public void b (int attempts) { SetMaxAuthAttempts (attempts); }
    public void D (String banner) { _pendingOutput = banner ?? ""; }
    public void y (int mechanisms) { SetNextChannelId (mechanisms); }
    public void C (bool value) { _reportSignatureStatus = value; }
    
    /// <summary>
    /// Negative timeouts are rejected with 202, and zero is passed through to the base.
    /// </summary>
    public override void SetTimeoutUnits (int timeout)
    {
      if(timeout < 0)
      {
        throw new SftpClient.EngineException(202,
          "Timeout must be a positive value.");
      }
      base.SetTimeoutUnits(timeout);
    }

    /// <summary>
    /// Authentication runs under the send lock, so nothing else is sent until sign-in is finished.
    /// Any failure is logged and closes the connection, and errors from the close are ignored.
    /// </summary>
    protected internal override void StartSession ()
    {
      try
      {
        SetHandshaking(true);
        base.StartSession();
        lock (_syncRoot)
        {
          AuthenticateClient();
        }
        BeginProcessing();
      }
      catch (Exception ex)
      {
        String message = ("SSH handshake failed: " + EngineException.GetMessage(ex));
        LogInfo(message);
        try
        {
          this.ChangeConnection(false, false);
        }
        catch (EngineException) {}
      }
    }

    public override void SetDhGroupPublic (SftpClient.ValueItem value)
    {
      _dhServerPublic = value;
    }

    public override void SetDhGroupParams (SftpClient.ValueItem value)
    {
      _dhClientPublic = value;
    }

    
    public override void SetEcdhPublicKey (byte[] data)
    {
      _gssEcdhPublic = data;
    }

    public override void SetExchangeHash (byte[] data)
    {
      _gssEcdhPrivate = data;
    }
    

    /// <summary>
    /// Computes the shared secret from the stored client value. With ECDH it comes from the curve
    /// agreement, and otherwise from modular exponentiation with the private value. A failure
    /// raises an error instead of returning.
    /// </summary>
    public override void SendKeyExchangeReply ()
    {
      if (SshAlgorithms.IsEcdhAlgorithm (KexAlgorithm))
      {
        byte[] secret = null;
        try
        {
          secret = CryptoDispatcher.DeriveAgreementSecret (_ecdhKey, new SftpClient.CipherKey (
            _ecdhKey.CurveId, _gssEcdhPrivate));
        }
        catch (Exception ex)
        {
          FireError (1038, EngineException.GetMessage (ex));
        }
        // The secret is wrapped as a positive value (sign 1) so that it is encoded as an unsigned
        // integer.
        _sharedSecret = new SftpClient.ValueItem (1, secret);
      }
      else
      {
        try
        {
          _sharedSecret = SftpClient.CryptoDispatcher.ComputeModularPower (_dhClientPublic, _dhPrivateValue, _dhPrime, _dhGenerator);
        }
        catch (Exception ex)
        {
          FireError (1034, EngineException.GetMessage (ex));
        }
      }
    }

    public override void SendVersionString (String version)
    {
      _remoteVersionBanner = version;
    }

    public override void ReceiveVersionString (String version)
    {
      _localVersionBanner = version;
    }
    
    public override String ReadBanner ()
    {
      return _localVersionBanner;
    }

    
    public override void SendKeyExchangeInit (byte[] cookie)
    {
      _serverKexInitCookie = cookie;
    }

    public override void ReceiveKeyExchangeInit (byte[] cookie)
    {
      _clientKexInitCookie = cookie;
    }
    
    public String GetServerBanner ()
    {
      return _server.GetKeyboardInteractiveInstructions();
    }

    public SftpClient.CertificateList GetAcceptAnyServerCert ()
    {
      // The connection's own prompt list takes precedence, and the server-wide prompts apply only
      // when it is empty.
      if (_permissions != null && _permissions.Count > 0)
        return _permissions;
      return _server.GetKeyboardPrompts();
    }

    /// <summary>
    /// Writes prompts as "prompt,echo=true|false" separated by ';', with backslash, comma and ';'
    /// escaped by a backslash. ParsePermissions reads this same format.
    /// </summary>
    public String FormatPermissions ()
    {
      if (_permissions == null && _permissions.Count == 0) return "";
      HexDumpBuilder builder = new HexDumpBuilder ();
      for (int i = 0; i < _permissions.Count; i++)
      {
        if (i > 0) builder.Append ((char)(';'));
        PermissionEntry entry = (PermissionEntry)_permissions[i];
        String prompt = entry.GetPrompt();
        for (int j = 0; j < prompt.Length; j++)
        {
          char c = prompt[j];
          switch (c)
          {
          case '\\':
          case ',':
          case ';':
            builder.Append ((char)('\\'));
            break;
          default:
            break;
          }
          builder.Append (c);
        }
        builder.Append (",echo=" + (entry.GetEcho() ? "true" : "false"));
      }
      return builder.GetText ();
    }

    /// <summary>
    /// The text is parsed in three states: prompt text, the name "echo", then its value. A
    /// malformed entry stops parsing and keeps the entries already read. A trailing entry without
    /// ';' is still accepted.
    /// </summary>
    public void ParsePermissions (String s)
    {
      _permissions.Clear ();
      if (SftpClient.StringHelper.IsNullOrEmpty (s)) return;
      s = s.Trim ();
      if (s.Length == 0) return;
      HexDumpBuilder promptText = new HexDumpBuilder ();
      HexDumpBuilder valueText = new HexDumpBuilder ();
      int state = ParsePrompt;
      for (int i = 0; i < s.Length; i++)
      {
        char c = s[i];
        switch (state)
        {
        case ParsePrompt:
          // A backslash escapes the next character. A backslash in the last position is kept as a
          // literal.
          if (c == '\\' && i < s.Length-1)
          {
            i++;
            promptText.Append (s[i]);
          }
          else if (c == ',')
          {
            state = ParseEchoName;
          }
          else
          {
            promptText.Append (c);
          }
          break;
        case ParseEchoName:
          if (c == '=')
          {
            valueText.TrimStart ();
            valueText.TrimEnd ();
            if (!valueText.TextEquals ("echo")) return;
            valueText.Clear ();
            state = ParseEchoValue;
          }
          else
          {
            valueText.Append (c);
          }
          break;
        case ParseEchoValue:
          if (c == ';')
          {
            valueText.TrimStart ();
            valueText.TrimEnd ();
            if (!valueText.TextEquals ("true") && !valueText.TextEquals ("false")) return;
            _permissions.Add (new PermissionEntry (
              promptText.GetText (), valueText.TextEquals ("true")));
            promptText.Clear ();
            valueText.Clear ();
            state = ParsePrompt;
          }
          else
          {
            valueText.Append (c);
          }
          break;
        }
      }
      if ((valueText.TextEquals ("true") || valueText.TextEquals ("false"))
        && state == ParseEchoValue)
      {
        _permissions.Add (new PermissionEntry (
          promptText.GetText (), valueText.TextEquals ("true")));
      }
    }

    protected internal override String NegotiateAlgorithm (
      String[] clientAlgorithms, String[] serverAlgorithms)
    {
      return SftpClient.SshTransportBase.FindCommonAlgorithm (serverAlgorithms, clientAlgorithms);
    }

    /// <summary>
    /// The curve key pair and the exchange hash are chosen from the negotiated name. Group-exchange
    /// algorithms skip key generation here, because their group is not known until the client's
    /// request arrives.
    /// </summary>
    protected internal override void ProcessKeyExchangeInit (SftpClient.ByteReader packet)
    {
      base.ProcessKeyExchangeInit (packet);
      if (SftpClient.SshAlgorithms.IsEcdhAlgorithm (KexAlgorithm))
      {
        try
        {
          if (KexAlgorithm.Equals (
            "ecdh-sha2-nistp256"))
          {
            _ecdhKey = SftpClient.CryptoDispatcher.GenerateEdDsaKeyParameters (0);
            _exchangeHashDigest.BeginHash ("SHA256");
          }
          else if (KexAlgorithm.Equals (
            "ecdh-sha2-nistp384"))
          {
            _ecdhKey = SftpClient.CryptoDispatcher.GenerateEdDsaKeyParameters (1);
            _exchangeHashDigest.BeginHash ("SHA384");
          }
          else if (KexAlgorithm.Equals (
            "ecdh-sha2-nistp521"))
          {
            _ecdhKey = SftpClient.CryptoDispatcher.GenerateEdDsaKeyParameters (2);
            _exchangeHashDigest.BeginHash ("SHA512");
          }
          else if ((KexAlgorithm.Equals (
                      "curve25519-sha256")
                   || KexAlgorithm.Equals (
                        "curve25519-sha256@libssh.org")))
          {
            _ecdhKey = SftpClient.CryptoDispatcher.GenerateEdDsaKeyParameters (5);
            _exchangeHashDigest.BeginHash ("SHA256");
          }
          byte[] publicKey = SftpClient.ICharsetProvider.EmptyBytes;
          // Curve25519 sends its raw public key. The NIST curves send the uncompressed encoded
          // point.
          if (KexAlgorithm.Equals ("curve25519-sha256")
            || KexAlgorithm.Equals (
                 "curve25519-sha256@libssh.org"))
          {
            publicKey = _ecdhKey.PublicKey;
          }
          else
          {
            publicKey = _ecdhKey.GetEncodedPoint (false);
          }
          SetEcdhPublicKey (publicKey);
        }
        catch (Exception ex)
        {
          // Handshaking is switched off before the error is rethrown, so that the caller does not
          // keep waiting for the exchange to finish.
          SetHandshaking (false);
          throw new SftpClient.EngineException (1038,
            EngineException.GetMessage (ex));
        }
      }
      else if (!SshAlgorithms.IsGexAlgorithm (KexAlgorithm))
      {
        GenerateDhKeyPair ();
      }
    }

    protected internal void HandleGroupExchangeRequest (SftpClient.ByteReader packet,
      bool oldRequest)
    {
      // An old-style request carries only the minimum size. Preferred size 1024 and maximum 8192
      // are then assumed, and the packet is read for one field instead of three.
      _useFixedDhSizes = oldRequest;
      _dhLocalSize = (oldRequest ? 1024 : packet.ReadInt ());
      _dhMinSize = packet.ReadInt ();
      _dhMaxSize = (oldRequest ? 8192 : packet.ReadInt ());
      int index = -1;
      LogInfo ("Received Diffie-Hellman group exchange request ("
        + _dhLocalSize + "<" + _dhMinSize + "<" + _dhMaxSize + ").");
      // Picks the first table size that is at least the client minimum. For example, a minimum of
      // 2048 selects the first entry not below 2048.
      for (int j = 0; j < SftpClient.SshAlgorithms.DhKeySizes.Length; j++)
      {
        if (SftpClient.SshAlgorithms.DhKeySizes[j] < _dhMinSize) continue;
        index = j;
        break;
      }
      // No table size reaches the minimum. A minimum below 1024 falls back to the first entry, and
      // anything else falls back to the last, largest entry.
      if (index < 0)
      {
        if (_dhMinSize < 1024)
          index = 0;
        else
          index = SftpClient.SshAlgorithms.DhKeySizes.Length-1;
      }
      // When the size limit is on, steps down until the chosen group is 4096 bits or less. This
      // relies on at least one table entry being within that bound.
      while (SftpClient.ICharsetProvider.LimitDhGroupSize && SftpClient.SshAlgorithms.DhKeySizes[index] > 4096)
        index--;
      _dhPrime = new SftpClient.ValueItem (
        SftpClient.SshAlgorithms.DhGroupPrimes[index], 16);
      _dhGenerator = new SftpClient.ValueItem ("2", 10);
      int bits = _dhPrime.GetBitLength ();
      // The private value and the server public value are generated from the chosen prime before
      // the group is sent. HandleDhInit later needs both of them.
      SetDhGroup (_dhPrime.GetBitLength ());
      LogInfo ("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of "
        + bits + " bits.");
      SftpClient.ByteReader reply = SftpClient.SshTransportBase.CreateMessage (31);
      reply.WriteBlob (_dhPrime.ToByteArray ());
      reply.WriteBlob (_dhGenerator.ToByteArray ());
      SendPacket (reply, true);
    }

    /// <summary>
    /// Gex with SHA-256 hashes the exchange with SHA256, and every other group exchange uses SHA1.
    /// The hash has to be started before the exchange data is fed into it.
    /// </summary>
    protected internal void SetDhGroup (int bits)
    {
      try
      {
        if (KexAlgorithm.Equals(SshAlgorithms.DhGexSha256)) _exchangeHashDigest.BeginHash (("SHA256"));
        else _exchangeHashDigest.BeginHash (("SHA1"));
        SftpClient.ValueItem[] pair = (SftpClient.CryptoDispatcher.GenerateBlindingPair (_dhGenerator, _dhPrime,
          bits));
        _dhPrivateValue = pair[0];
        SetDhGroupPublic (pair[1]);
      }
      catch (CryptographicException ex)
      {
        String message = ("Cannot set diffie-hellman group: "
          + SftpClient.EngineException.GetMessage (ex));
        throw new SftpClient.EngineException (1006, message);
      }
    }

    /// <summary>
    /// The host key blob must be set and the client public value stored before ComputeExchangeHash
    /// runs, because the hash covers both. The reply then signs that hash.
    /// </summary>
    protected internal void HandleDhInit (SftpClient.ByteReader packet)
    {
      byte[] hostKey = ChooseHostKey (ServerHostKeyAlgorithm);
      byte messageType = 31;
      SetHostKeyBlobCache (hostKey);
      if (SshAlgorithms.IsEcdhAlgorithm (KexAlgorithm))
      {
        SetExchangeHash (packet.ReadBlob ());
      }
      else
      {
        SetDhGroupParams (new SftpClient.ValueItem (1, packet.ReadBlob ()));
      }
      ComputeExchangeHash ();
      try
      {
        if (SftpClient.SshAlgorithms.IsGexAlgorithm (KexAlgorithm))
        {
          // Group exchange replies with message 33, while the plain and ECDH exchanges keep 31.
          messageType = 33;
        }
        SftpClient.ByteReader reply = SftpClient.SshTransportBase.CreateMessage (messageType);
        reply.WriteBlob (hostKey);
        if (SftpClient.SshAlgorithms.IsEcdhAlgorithm (KexAlgorithm))
        {
          reply.WriteBlob (_gssEcdhPublic);
        }
        else
        {
          reply.WriteBlob (GetDhServerPublic ().ToByteArray ());
        }
        WriteSignature (reply, GetSessionIdOrExchangeHash (), ServerHostKeyAlgorithm);
        LogInfo ("Sending Diffie-Hellman key exchange reply.");
        SendPacket (reply, true);
        LogInfo ("Diffie-Hellman key exchange complete.");
        // Keys are derived only after the reply is written. The new-keys packet is sent here
        // unless the transport is set to send it after the client's own new-keys packet.
        DeriveKeys ();
        if (!_sendLocalKeysAfterRemoteKeys)
          OnKeysEstablished ();
      }
      catch (Exception ex)
      {
        String message = ("Diffie-Hellman key exchange failed: "
          + SftpClient.EngineException.GetMessage (ex));
        throw new SftpClient.EngineException (1000, message);
      }
    }

    protected internal override void OnNewKeys ()
    {
      LogInfo ("Received new key packet from client. Setting client keys.");
      SetIncomingKeys (ClientEncryptionAlgorithm, _encryptionKeyClient, _ivClient, ClientMacAlgorithm, _macKeyClient, ClientCompressionAlgorithm);
    }

    /// <summary>
    /// Sends new-keys and switches outgoing encryption. Only after that is the ext-info message (7)
    /// sent, so it travels encrypted under the new keys.
    /// </summary>
    protected internal override void OnKeysEstablished ()
    {
      LogInfo ("Sending new key packet to client. Setting server keys.");
      SendPacket (SftpClient.SshTransportBase.CreateMessage (21), true);
      SetOutgoingKeys (ServerEncryptionAlgorithm, _encryptionKeyServer, _ivServer, ServerMacAlgorithm, _macKeyServer, ServerCompressionAlgorithm);
      
      if (_extInfoSupported && _useWindowAdjust) // supports ext-info in kex
      {
        if (GetLogLevel () >= 2)
          LogInfoMessage (2, "Sending enabled public key signature algorithms.");
        
        SftpClient.ByteReader sig_pkt = SftpClient.SshTransportBase.CreateMessage(7);
        // Holds one extension entry, which lists the signature algorithms the server accepts.
        sig_pkt.WriteUInt32(1);
        sig_pkt.WriteString("server-sig-algs");
        sig_pkt.WriteString(base.GetSignatureAlgorithms());
        SendPacket (sig_pkt, true);
      }
    }

    /// <summary>
    /// Probes ids upward from the last one used, wrapping modulo the channel maximum. If it returns
    /// to the starting id, every id is taken and the method throws 1020.
    /// </summary>
    public override SftpClient.SshChannel3 OpenChannel (String s)
    {
      int channelId = _nextChannelId;
      // get channel id not in use
      while (
        SftpClient.ThreadHelper.GetValue (_channels, (channelId.ToString () ?? ""))
          != null)
      {
        channelId = (++channelId)%GetMaxChannelCount();
        if (channelId == _nextChannelId)
        {
          throw new SftpClient.EngineException (1020,
            "No channels available.");
        }
      }
      _nextChannelId = channelId;
      String key = (((SshTransportBase)this)._nextChannelId.ToString () ?? "");
      String name = (connectionName + "." + key);
      LogInfo ("Attempting to open \"" + s + "\" channel [" + name + "].");
      SftpClient.SshChannel3 channel = CreateChannelObject (this, s, name);
      channel.SetWindow (_nextChannelId, GetMaxWindowSize (), GetMaxPacketSize ());
      channel.SetIncomingBlocking (GetFingerprintHashAlgorithm ());
      SftpClient.ThreadHelper.SetValue (_channels, key, channel);
      return channel;
    }

    /// <summary>
    /// Uses the same id search as OpenChannel. When every id is taken, the open is refused with
    /// reason 4 and the owner is never asked.
    /// </summary>
    protected internal override void HandleChannelOpen (SftpClient.ByteReader packet)
    {
      int channelId = _nextChannelId;
      bool noChannels = false;
      // get channel id not in use
      while (SftpClient.ThreadHelper.GetValue (_channels, (channelId.ToString () ?? "")) != null)
      {
        channelId = (++channelId)%GetMaxChannelCount();
        if (channelId == _nextChannelId)
        {
          noChannels = true;
          break;
        }
      }
      _nextChannelId = channelId;
      String key = (((SshTransportBase)this)._nextChannelId.ToString () ?? "");
      String name = (connectionName + "." + key);
      String channelType = packet.ReadString ();
      int senderChannel = packet.ReadInt ();
      long windowSize = packet.ReadUInt32 ();
      int maxPacket = packet.ReadInt ();
      byte[] extra = packet.GetBytes (packet.GetPosition (),
        packet.GetLength () - packet.GetPosition ());
      // A single-element array acts as an out flag. The owner sets accept[0], and it stays false
      // unless the owner accepts.
      bool[] accept = new bool[1];
      if (!noChannels)
      {
        OnChannelOpenRequest (name, channelType, extra, accept);
      }
      if (!accept[0])
      {
        // Refusal carries reason code 2, or 4 when no ids are free, followed by an empty language
        // tag.
        packet = SftpClient.SshTransportBase.CreateMessage (92);
        packet.WriteUInt32 (senderChannel);
        if (noChannels)
        {
          packet.WriteUInt32 (4);
          packet.WriteString ("No channels available.");
        }
        else
        {
          packet.WriteUInt32 (2);
          packet.WriteString ("Connection denied by software.");
        }
        packet.WriteString ("");
      }
      else
      {
        SftpClient.SshChannel3 channel = CreateChannelObject (this, channelType, name);
        channel.SetWindow (_nextChannelId, GetMaxWindowSize (), GetMaxPacketSize ());
        channel.SetRemoteWindow (senderChannel, windowSize, maxPacket);
        channel.SetIncomingBlocking (GetFingerprintHashAlgorithm ());
        SftpClient.ThreadHelper.SetValue (_channels, key, channel);
        packet = SftpClient.SshTransportBase.CreateMessage (91);
        packet.WriteUInt32 (channel.GetRecipientChannel ());
        packet.WriteUInt32 (channel.GetLocalWindowSize ());
        packet.WriteUInt32 (channel.GetRemoteWindowSize ());
        packet.WriteUInt32 (channel.GetLocalMaxPacket ());
        OnChannelAccepted (channel);
      }
      SendPacket (packet);
    }

    private void HandleServiceRequest (SftpClient.ByteReader packet)
    {
      String serviceName = packet.ReadString ();
      bool[] accepted = new bool[1];
      _server.FireServiceRequest (connectionName, serviceName, accepted);
      if (accepted[0])
      {
        SftpClient.ByteReader reply = SftpClient.SshTransportBase.CreateMessage (6);
        reply.WriteString (serviceName);
        SendPacket (reply);
      }
      else
      {
        SendDisconnect (7, "Service \"" + serviceName.ToString () + "\" is not available.");
      }
    }
    
    /// <summary>
    /// Loops until one request succeeds or the attempt limit is reached. Each failed request counts
    /// once, whatever the method.
    /// </summary>
    private void AuthenticateClient ()
    {
      int attempts = 0;
      while (true)
      {
        SftpClient.ByteReader packet = WaitForMessage (50);
        String user = null;
        if (_server.UsesUtf8())
        {
          //UTF-8 username
          user = packet.ReadEncodedString("UTF-8");
        }
        else
        {
          user = packet.ReadString ();
        }
        String service = packet.ReadString ();
        String method = packet.ReadString ().ToLower (
          System.Globalization.CultureInfo.InvariantCulture);
        // The allowed-method list is a single comma-separated string kept in the first slot.
        // CheckAuth may replace it, and every failure reply sends it back.
        String[] methods = new String[] {GetHostKey()};
        bool[] success = new bool[1];
        bool[] partialSuccess = new bool[1];
        // The "none" probe is checked once. If it fails, a failure reply lists the methods and the
        // next request is read inside the same attempt. That next method name is not lower-cased.
        if (SftpClient.StringHelper.EqualsIgnoreCase (method, "none"))
        {
          CheckAuth (user, service, method, "", success, partialSuccess,
            methods, "");
          if (!success[0])
          {
            SendAuthFailure (methods, false);
            packet = WaitForMessage (50);
            if (_server.UsesUtf8())
            {
              //UTF-8 username
              user = packet.ReadEncodedString("UTF-8");
            }
            else
            {
              user = packet.ReadString ();
            }
            service = packet.ReadString ();
            method = packet.ReadString ();
          }
        }
        if (!SftpClient.StringHelper.EqualsIgnoreCase (method, "none"))
        {
          String[] allowed = SftpClient.StringHelper.Split (methods[0], (","));
          bool hasSignature = false;
          // A method missing from the allowed list gets an immediate failure reply, and then a
          // second one from the common failure path below.
          if (!SftpClient.StringHelper.Contains (allowed, method))
          {
            SendAuthFailure (methods, false);
          }
          else if (SftpClient.StringHelper.EqualsIgnoreCase (method, "password"))
          {
            hasSignature = packet.ReadBoolean ();
            String password = null;
            if (_server.UsesUtf8())
            {
              //UTF-8 password
              password = packet.ReadEncodedString ("UTF-8");
            }
            else
            {
              password = packet.ReadString ();
            }
            CheckAuth (user, service, method, password, success, partialSuccess, methods, "");
          }
          else if (SftpClient.StringHelper.EqualsIgnoreCase (method, "publickey"))
          {
            bool check_sig_alg = true;
            hasSignature = packet.ReadBoolean ();
            String algorithm = packet.ReadString ();
            // An empty enabled list means no restriction. Otherwise, a key with an algorithm that
            // is not enabled is never offered to CheckAuth, so success stays false.
            String[] sig_algs = GetSignatureAlgorithmList ();
            if(sig_algs.Length > 0)
            {
              if (!SftpClient.StringHelper.Contains(sig_algs, algorithm)) {
                LogInfo("Cannot perform public key authentication: Client used a public key signature algorithm that is not enabled (client: " + algorithm + " server: " + SftpClient.StringHelper.Join(",", sig_algs) + ")");
                check_sig_alg = false;
              }
            }
            byte[] keyBlob = packet.ReadBlob ();
            String keyText = null;
            if (SftpClient.SshTransportBase.IsCertificateAlgorithm(algorithm))
            {
              keyText = SftpClient.StringHelper.GetString (
                SftpClient.StringHelper.Armor (keyBlob, "CERTIFICATE", 4));
            }
            else
            {
              keyText = SftpClient.StringHelper.GetString (
                SftpClient.StringHelper.Armor (keyBlob, "SSH2 PUBLIC KEY", 4));
            }
            if (check_sig_alg)
              CheckAuth (user, service, method, keyText, success, partialSuccess, methods, algorithm);
            if (success[0] || partialSuccess[0])
            {
              // A request without a signature is a key query. The server answers with message 60
              // (key acceptable) and reads the signed request that follows. The key blob from the
              // first request is kept and used for verifying.
              if (!hasSignature)
              {
                SftpClient.ByteReader reply = SftpClient.SshTransportBase.CreateMessage(60);
                reply.WriteString (algorithm);
                reply.WriteBlob (keyBlob);
                String approvedUser = user, approvedService = service, approvedAlgorithm = algorithm;
                packet = SendAndWait (reply, 50);
                if (_server.UsesUtf8())
                {
                  //UTF-8 username
                  user = packet.ReadEncodedString ("UTF-8");
                }
                else
                {
                  user = packet.ReadString ();
                }
                service = packet.ReadString ();
                method = packet.ReadString ().ToLower (
                  System.Globalization.CultureInfo.InvariantCulture);
                hasSignature = packet.ReadBoolean ();
                algorithm = packet.ReadString ();
                byte[] signedKeyBlob = packet.ReadBlob ();
                // The signed request must name the approved user, service, method and key.
                if (user != approvedUser || service != approvedService || method != "publickey" ||
                    algorithm != approvedAlgorithm || !SftpClient.StringHelper.BytesEqual(signedKeyBlob, keyBlob))
                {
                  success[0] = false;
                  partialSuccess[0] = false;
                }
              }
              if(hasSignature) {
                SftpClient.NativeCertificate certificate;
                if (SftpClient.SshTransportBase.IsCertificateAlgorithm(algorithm)) {
                  certificate = new SftpClient.NativeCertificate(keyBlob);
                } else {
                  certificate = new SftpClient.NativeCertificate(10, keyBlob, "", "*");
                }
                // The signed data is the session id as a blob followed by the request bytes up to
                // the signature field.
                SftpClient.ByteReader signedData = new SftpClient.ByteReader();
                signedData.WriteBlob(GetSessionId());
                signedData.WriteRaw(packet.GetBytes(0, packet.GetPosition()));
                byte[] buffer = signedData.ToArray();
                byte[] signature = packet.ReadBlob();
                if(success[0])
                  success[0] = VerifySignature(certificate, algorithm, signature, buffer);
                else if(partialSuccess[0])
                  partialSuccess[0] = VerifySignature(certificate, algorithm, signature, buffer);
              } else {
                // Without a signature the attempt cannot succeed, even when CheckAuth approved the
                // key.
                if(success[0]) success[0] = false;
                else if(partialSuccess[0]) partialSuccess[0] = false;
              }
              // Reports the signature result back through CheckAuth as method "sigstatus" with
              // value "1" or "0". The owner may change the outcome.
              if(check_sig_alg && IsSignatureStatusReported()) {
                method = "sigstatus";
                keyText = ((success[0] || partialSuccess[0]) ? "1" : "0");
                CheckAuth(user, service, method, keyText, success, partialSuccess, methods, algorithm);
              }
            }
          }
          else if (SftpClient.StringHelper.EqualsIgnoreCase (method,
            "keyboard-interactive"))
          {
            // promptIndex tracks how many prompts have been sent, and responseIndex numbers the
            // answers from 1 across all rounds. If the prompt list grows during CheckAuth, further
            // rounds send only the new prompts.
            int promptIndex = 0;
            int responseIndex = 0;
            do
            {
              SftpClient.ByteReader request = SftpClient.SshTransportBase.CreateMessage (60);
              request.WriteString ("", "UTF-8");
              request.WriteString (GetServerBanner(), "UTF-8");
              request.WriteString ("");
              SftpClient.CertificateList prompts = GetAcceptAnyServerCert ();
              request.WriteUInt32 (prompts.Count-promptIndex);
              for (; promptIndex < prompts.Count; promptIndex++)
              {
                PermissionEntry prompt = (PermissionEntry)
                  prompts[promptIndex];
                request.WriteString (prompt.GetPrompt(), "UTF-8");
                request.WriteBoolean (prompt.GetEcho());
              }
              packet = SendAndWait (request, 61);
              int count = packet.ReadInt ();
              // Each answer is checked as "keyboard-interactive-N". The first answer that is
              // refused ends the round.
              for (int n = 0; n < count; n++, responseIndex++)
              {
                String response = packet.ReadEncodedString ("UTF-8");
                CheckAuth (user, service, 
                  "keyboard-interactive-" + (responseIndex+1), response,
                  success, partialSuccess, methods, "");
                if (!success[0])
                {
                  break;
                }
              }
              if (success[0])
              {
                // Once every prompt has been answered, a final check with the plain method name
                // lets the owner decide on the whole exchange.
                if (promptIndex >= GetAcceptAnyServerCert().Count)
                {
                  CheckAuth (user, service, "keyboard-interactive", "", success,
                    partialSuccess, methods, "");
                }
              }
              else
              {
                break;
              }
            }
            while (promptIndex < GetAcceptAnyServerCert().Count);
          }
          else if (SftpClient.ICharsetProvider.GssapiEnabled
            && SftpClient.StringHelper.EqualsIgnoreCase (method, "gssapi-with-mic")
            && SftpClient.ICharsetProvider.IsGssapiSupported ())
          {
            AuthenticateGssapi (user, service, packet, success, partialSuccess, 
              methods);
          }
        }
        // Delayed compression is recorded as on only when sign-in succeeded.
        _authenticated = success[0];
        if (success[0])
        {
          SendPacket (SftpClient.SshTransportBase.CreateMessage (52));
          // The OpenSSH delayed zlib algorithm starts compressing only after the success message
          // has been sent.
          if (ClientCompressionAlgorithm.Equals ("zlib@openssh.com"))
          {
            EnableCompression ();
          }
          return;
        }
        SendAuthFailure (methods, partialSuccess[0]);
        // A limit of 0 or less allows unlimited attempts. Otherwise the client is disconnected
        // with reason 11 on the Nth failure and an exception ends the session.
        if (_maxAuthAttempts > 0 && ++attempts >= _maxAuthAttempts)
        {
          SendDisconnect (11,
            "The maximum number of authentication attempts has been reached.");
          throw new SftpClient.EngineException (1300,
            "Could not authenticate client.");
        }
      }
    }
    
    private void AuthenticateGssapi (
      String user,
      String service,
      SftpClient.ByteReader packet,
      bool[] success,
      bool[] partialSuccess,
      String[] methods)
    {
      String mechanism = SshAlgorithms.NegotiateGssMechanism (packet, GetNextChannelId());
      SftpClient.KerberosClient kerberos = new SftpClient.KerberosClient ();
      kerberos.SetProtocol (mechanism);
      LogInfo ("Starting GSSAPI authentication for user " + user + " using "
        + mechanism + ".");
      SftpClient.ByteReader token = SftpClient.SshTransportBase.CreateMessage (60);
      // The Kerberos mechanism identifier is used by default. Any other negotiated protocol gets
      // the alternate identifier.
      String oid = "1.2.840.113554.1.2.2";
      if (!kerberos.IsKerberos())
      {
        oid = "1.3.6.1.4.1.311.2.2.10";
      }
      SftpClient.Asn1Codec asn = new SftpClient.Asn1Codec ();
      asn.WriteObjectId (oid);
      token.WriteBlob (asn.EncodeToBytes ());
      String target = (kerberos.IsKerberos() ? GetServerSpn() : "");
      bool continueNeeded = true;
      // Tokens are exchanged until the context is complete. The last output token is sent on its
      // own only when no further client token is expected.
      while (continueNeeded)
      {
        packet = SendAndWait (token, 61);
        byte[] inToken = packet.ReadBlob ();
        byte[] outToken = null;
        LogInfo ("Calling AcceptSecurityContext. Client token has " + inToken.Length + " bytes.");
        continueNeeded = kerberos.Authenticate (target, false, true, inToken, out outToken);
        if (outToken != null && outToken.Length > 0)
        {
          token = SftpClient.SshTransportBase.CreateMessage (61);
          token.WriteBlob (outToken);
          if (!continueNeeded)
            SendPacket (token);
        }
      }
      packet = WaitForMessage (66);
      // The MIC covers the session id, message type 50, user, service and method name. The user is
      // then replaced by the name the security context reports.
      SftpClient.ByteReader micData = new SftpClient.ByteReader();
      micData.WriteBlob (GetSessionId());
      micData.WriteByte (50);
      micData.WriteString (user, "UTF-8");
      micData.WriteString (service, "US-ASCII");
      micData.WriteString ("gssapi-with-mic");
      LogInfo ("Processing GSSAPI MIC packet.");
      kerberos.VerifySignature (micData.ToArray(), packet.ReadBlob());
      user = kerberos.GetUserName ();
      LogInfo ("GSSAPI authentication for user " + user + " was successful.");
      // The token handle is closed in finally, so it is released even if the owner's handler
      // throws. Its hex text is the value the owner receives.
      System.IntPtr handle =  kerberos.GetTokenHandle ();
      try
      {
        String handleText =  handle.ToInt64().ToString("X");
        NotifyAuthAttempt (user, service, "gssapi-with-mic", handleText, success, partialSuccess, methods, "");
      }
      finally
      {
        kerberos.CloseTokenHandle (handle);
      }
    }

    protected internal override bool IsKeyExchangeComplete ()
    {
      return base.IsKeyExchangeComplete() && !_keyReexchangeInProgress;
    }

    private void SendAuthFailure (String[] methods, bool partial)
    {
      SftpClient.ByteReader packet = SftpClient.SshTransportBase.CreateMessage (51);
      packet.WriteString (methods[0]);
      packet.WriteBoolean (partial);
      SendPacket (packet);
    }

    /// <summary>
    /// Output that the owner sets during the check is sent as a banner message (53) ending in a
    /// newline, then cleared. The buffer is cleared beforehand so output from an earlier check is
    /// not sent again.
    /// </summary>
    private void CheckAuth (String user, String service,
     String method, String value,
      bool[] success, bool[] partialSuccess,
      String[] methods, String algorithm)
    {
      _pendingOutput = "";

      NotifyAuthAttempt (user, service, method, value, success, partialSuccess, methods, algorithm);
      if (_pendingOutput.Length > 0)
      {
        if (!_pendingOutput.EndsWith("\n", System.StringComparison.Ordinal)) _pendingOutput += "\n";
        SftpClient.ByteReader packet = SftpClient.SshTransportBase.CreateMessage (53);
        packet.WriteBlob (SftpClient.StringHelper.ToUtf8Bytes (_pendingOutput));
        packet.WriteString ("us-en");
        _pendingOutput = "";
        SendPacket (packet);
      }
    }
    
    /// <summary>
    /// Until the connection reaches state 4, every packet goes to the key-exchange dispatcher.
    /// Service and global requests are handled here only after that point.
    /// </summary>
    protected internal override bool DispatchMessage (SftpClient.ByteReader packet)
    {
      if (_state != 4)
      {
        return DispatchKeyExchangeMessage (packet);
      }
      switch (SftpClient.SshTransportBase.GetMessageType (packet))
      {
      case 5:
        HandleServiceRequest (packet);
        break;

      case 80:
        HandleGlobalRequest (packet);
        break;

      default:
        return base.DispatchMessage (packet);
      }
      return true;
    }

    private bool DispatchKeyExchangeMessage (SftpClient.ByteReader packet)
    {
      // When the host key has changed, the first key-exchange packet of type other than 2 is
      // dropped once. The flag is then cleared, so only one packet is ever discarded.
      if (_state == 1 && _hostKeyChanged)
      {
        if (SftpClient.SshTransportBase.GetMessageType (packet) != 2)
        {
          _hostKeyChanged = false;
          LogInfo ("Drop the first key exchanging packet.");
          return true;
        }
      }
      // Group-exchange algorithms use a three-step order: a request (30 or 34) in state 1 moves to
      // state 2, and an init (32) in state 2 moves to state 3. Any packet out of that order throws
      // 13003.
      if (SftpClient.SshAlgorithms.IsGexAlgorithm (KexAlgorithm))
      {
        switch (SftpClient.SshTransportBase.GetMessageType (packet))
        {

        case 30:
          if (_state != 1)
          {
            String message = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST_OLD from client.";
            throw new SftpClient.EngineException (13003,
              message);
          }
          HandleGroupExchangeRequest (packet, true);
          _state = 2;
          break;

        case 34:
          if (_state != 1)
          {
            String message = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST from client.";
            throw new SftpClient.EngineException (13003,
              message);
          }
          HandleGroupExchangeRequest (packet, false);
          _state = 2;
          break;

        case 32:
          if (_state != 2)
          {
            String message = "Received unexpected message SSH_MSG_KEX_DH_GEX_INIT from client.";
            throw new SftpClient.EngineException (13003,
              message);
          }
          HandleDhInit (packet);
          _state = 3;
          break;

        default:
          return base.DispatchMessage (packet);
        }
      }
      else
      {
        switch (SftpClient.SshTransportBase.GetMessageType (packet))
        {

        // For fixed-group and ECDH exchanges there is a single step: message 30 in state 1 goes
        // straight to state 3.
        case 30:
          if (_state != 1)
          {
            String message = "Received unexpected message SSH_MSG_KEXDH_INIT from client.";
            throw new SftpClient.EngineException (13003,
              message);
          }
          LogInfo ("Received Diffie-Hellman key exchange initialization request from client.");
          HandleDhInit (packet);
          _state = 3;
          break;

        default:
          return base.DispatchMessage (packet);
        }
      }
      return true;
    }
    
    protected internal void HandleGlobalRequest (SftpClient.ByteReader packet)
    {
      String requestName = packet.ReadString ();
      bool wantReply = packet.ReadBoolean ();
      // When a forward is accepted and a reply is wanted, the reply carries the port the owner may
      // have changed. A refused forward, or an unknown request, gets a failure reply (82) only
      // when a reply is wanted.
      if (requestName.Equals ("tcpip-forward"))
      {
        String address = packet.ReadString ();
        int[] ports = new int[] {packet.ReadInt ()};
        bool[] accepted = new bool[1];
        RequestTcpForward (address, 1, ports, accepted);
        if (accepted[0])
        {
          if (wantReply)
          {
            SftpClient.ByteReader reply = SftpClient.SshTransportBase.CreateMessage (81);
            reply.WriteUInt32 (ports[0]);
            SendPacket (reply);
          }
          return;
        }
      }
      else if (requestName.Equals ("cancel-tcpip-forward"))
      {
        // Cancelling always reports success when a reply is wanted. The owner cannot refuse it.
        String address = packet.ReadString ();
        int port = packet.ReadInt ();
        CancelTcpForward (address, port);
        if (wantReply)
        {
          SendPacket (SftpClient.SshTransportBase.CreateMessage (81));
        }
        return;
      }
      if (wantReply)
      {
        SendPacket (SftpClient.SshTransportBase.CreateMessage (82));
      }
    }
    
    
    /// <summary>
    /// If the channel has no send credit, or already has queued data, the rest is queued so that
    /// the byte order is kept. Otherwise data is sent in window-sized chunks under the send lock.
    /// </summary>
    protected internal override void WriteChannelData (SftpClient.SshChannel3 channel,
      byte[] data, int offset, int length)
    {
      int written = 0;
      int chunk = 0;
      while (written < length)
      {
        if (channel.GetCredit() == 0L
          || channel.HasIncomingData())
        {
          lock (channel)
          {
            channel.AppendIncoming (data, offset+written, length-written);
          }
          return;
        }
        lock (_syncRoot)
        {
          chunk = channel.ComputeWindowSize (length-written, GetMaxPacketSize());
          SendChannelDataPacket (channel, data, offset+written, chunk);
          written += chunk;
        }
      }
    }

    public override void OnConnected (int i, String s)
    {
      _server.FireConnected(connectionName, i, s);
    }
    
    public override void OnDisconnected (int i, String s)
    {
      _authenticated = false;
      if (_server != null)
      {
        _server.FireDisconnected(connectionName, i, s);
      }
    }
    
    protected internal virtual void NotifyAuthAttempt (String user, String service,
     String method, String value,
      bool[] success, bool[] partialSuccess,
      String[] methods, String algorithm)
    {
      _server.FireUserAuthRequest (connectionName, user, service, method, value, success,
        partialSuccess, methods, algorithm);
    }
    
    protected internal override void OnChannelAccepted (SftpClient.SshChannel3 channel)
    {
      _server.FireChannelAccepted (connectionName, channel);
    }
    
    protected internal override void OnChannelClosed (SftpClient.SshChannel3 channel)
    {
      _server.FireChannelClosed (connectionName, channel);
    }
    
    protected internal override void OnChannelOpened (SftpClient.SshChannel3 channel, SftpClient.ByteReader packet)
    {
      _server.FireChannelOpened (connectionName, channel.GetChannelArgs(), packet.ReadBlob());
    }
    
    protected internal override void OnChannelRequest (SftpClient.SshChannel3 channel, String s, SftpClient.ByteReader packet, bool[] flag)
    {
      _server.FireChannelRequest (connectionName, channel.GetChannelArgs(), s, packet.ToArray(), flag);
    }
    
    protected internal override void SendChannelRequestFailure (SftpClient.SshChannel3 channel, String s, SftpClient.ByteReader packet)
    {
      _server.FireChannelRequested (connectionName, channel.GetChannelArgs(), s, packet.ToArray());
    }

    protected internal override void OnDebugMessage (String s)
    {
      _server.FireDebug(connectionName, s);
    }

    public override void NotifyDebug (int i, String s, String s1)
    {
      _server.FireLog (connectionName, i, s, s1);
    }

    protected internal override void OnChannelEof (SftpClient.SshChannel3 channel)
    {
      _server.FireChannelEof (connectionName, channel.GetChannelArgs());
    }

    protected internal override void OnChannelOpenRequest(String s, 
      String s1, byte[] data, bool[] flag)
    {
      _server.FireChannelOpenRequest(connectionName, s , s1, data, flag);
    }

    protected internal override void OnChannelData(SftpClient.SshChannel3 channel)
    {
      _server.FireDataIn (connectionName, (connectionName + "." + channel.GetLocalWindowSize()));
    }

    public virtual void RequestTcpForward (String s, int i, int[] ports, bool[] flag)
    {
      _server.FireTcpForwardRequest (connectionName, i, s, ports, flag);
    }

    public virtual void CancelTcpForward (String s, int i)
    {
      _server.FireCancelTcpForward (connectionName, s, i);
    }

    public Object Clone ()
    {
      throw new SftpClient.EngineException (702,
        "Clone is not supported by SSHConnection.");
    }
  }
}
