namespace SftpClient {
using System;
using System.Collections;
using System.Threading.Tasks;

/// <summary>
/// SSHTunnel's engine: a local listener (ConnectionListener) whose every accepted connection is
/// carried over one SSH session as a "direct-tcpip" channel (RFC 4254 7.2) to SSHForwardHost and
/// SSHForwardPort. The session logs on at Connect or with the first connection.
/// </summary>
internal sealed class SshEngine2 : ConnectionListener {
  private ISshEvents22 events = null;
  private readonly TunnelSession ssh;
  private string forwardHost = "";
  private int forwardPort = 0;
  // connection id -> its channel, and channel id -> its connection id.
  private readonly Hashtable channelOf = new Hashtable();
  private readonly Hashtable connectionOf = new Hashtable();
  // What the SSH session's input hands to a local connection, in order: the session's receive thread holds
  // the session's lock and a local connection's receive thread its own, so neither waits for the other's.
  private Task toLocal = Task.FromResult(0);

  public SshEngine2(object owner, object context) : base(owner, context) {
    if (owner is ISshEvents22) events = (ISshEvents22)owner;
    ssh = new TunnelSession(this);
  }

  public override void SetEventTarget(object target) {
    if (target is ISshEvents22) events = (ISshEvents22)target;
    base.SetEventTarget(target);
  }

  public override void ClearEventTarget() {
    events = null;
    base.ClearEventTarget();
  }

  // The SSH client settings of the component.
  public int GetSshAuthMode() { return ssh.GetUserAuthMode(); }
  public void SetSshAuthMode(int value) { ssh.SetUserAuthMode(value); }
  public string GetSshCompressionAlgorithms() { return ssh.GetCompressionAlgorithms(); }
  public void SetSshCompressionAlgorithms(string value) { ((SshTransportBase)ssh).SetCompressionAlgorithms(value); }
  public string GetSshEncryptionAlgorithms() { return ((SshTransportBase)ssh).GetEncryptionAlgorithms(); }
  public void SetSshEncryptionAlgorithms(string value) { ((SshTransportBase)ssh).SetEncryptionAlgorithms(value); }
  public string GetSshHost() { return ((SshTransportBase)ssh).GetSshHost(); }
  public void SetSshHost(string value) { ssh.SetSshHost(value); }
  public int GetSshPort() { return ((SshTransportBase)ssh).GetSshPort(); }
  public void SetSshPort(int value) { ((SshTransportBase)ssh).SetSshPort(value); }
  public string GetSshUser() { return ssh.GetUser(); }
  public void SetSshUser(string value) { ssh.SetUser(value); }
  public string GetSshPassword() { return ssh.GetPassword(); }
  public void SetSshPassword(string value) { ssh.SetPassword(value); }
  public NativeCertificate GetSshCert() { return ssh.GetSshCert(); }
  public void SetSshCert(NativeCertificate value) { ((SshTransportBase)ssh).SetSshCert(value); }
  public NativeCertificate GetAcceptServerHostKey() { return ssh.GetAcceptServerHostKey(); }
  public void SetAcceptServerHostKey(NativeCertificate value) { ssh.SetAcceptServerHostKey(value); }
  public string GetSshForwardHost() { return forwardHost; }
  public void SetSshForwardHost(string value) { forwardHost = value ?? ""; }
  public int GetSshForwardPort() { return forwardPort; }
  public void SetSshForwardPort(int value) { forwardPort = value; }

  public byte[] DecodePacket(string packet) { return ssh.DecodePacket(packet); }
  public string EncodePacket(byte[] packet) { return ssh.EncodePacket(packet); }
  public string GetSshParam(byte[] payload, string field) { return ssh.ReadRequestFieldText(payload, field); }
  public byte[] GetSshParamBytes(byte[] payload, string field) { return ssh.ReadRequestField(payload, field); }
  public byte[] SetSshParam(byte[] payload, string fieldType, string fieldValue) { return ssh.WriteRequestField(payload, fieldType, fieldValue); }

  // Connected: the SSH session is up.
  public override bool IsConnected() { return ssh.IsConnected(); }

  public void Connect() {
    ssh.Connect(GetSshHost(), GetSshPort());
  }

  public void DoEvents() {
    ApplyTimeoutToAll(0);
    ssh.WaitBriefly();
  }

  public string ProcessOption(string setting) { return GetOrSetConfig(setting); }

  // SSH settings (SSH..., and the reconnect settings behind ReconnectAttempt) go to the session,
  // the rest to the listener.
  protected internal override string ProcessOption(ChannelRequest opt) {
    string name = opt.GetName();
    if (name.StartsWith("SSH", StringComparison.OrdinalIgnoreCase) || opt.a("AutoReconnect") || opt.a("MaxRetryCount") || opt.a("RetryInterval")) {
      return ssh.GetOrSetConfig(opt);
    }
    return base.ProcessOption(opt);
  }

  public override void Reset() {
    base.Reset();
    ssh.ResetOnReset();
    forwardHost = "";
    forwardPort = 0;
  }

  public override void Dispose(bool disposing) {
    base.Dispose(disposing);
    if (disposing) ssh.Dispose();
  }

  private string ConnectionOf(SshChannel3 channel) {
    lock (connectionOf.SyncRoot) return (string)connectionOf[channel.GetChannelArgs()];
  }

  private SshChannel3 ChannelOf(string connectionId) {
    lock (channelOf.SyncRoot) return (SshChannel3)channelOf[connectionId];
  }

  private void Forget(string connectionId, SshChannel3 channel) {
    lock (channelOf.SyncRoot) channelOf.Remove(connectionId);
    lock (connectionOf.SyncRoot) connectionOf.Remove(channel.GetChannelArgs());
  }

  protected internal override void OnConnecting(string address, int port, bool[] accept) {
    if (events != null) events.FireConnectionRequest(address, port, accept);
  }

  // A connection was accepted (the listener's "connected" call): its channel opens now.
  protected internal override void NotifyConnected(string connectionId, int status, string description) {
    if (status == 0) {
      try {
        lock (ssh.SyncObject) {
          if (!ssh.IsConnected()) Connect();
          ClientConnection2 connection = GetConnection(connectionId);
          // The channel maps to its connection before the open is sent: the service's first data may come with the confirmation.
          SshChannel3 channel = ssh.OpenDirectTcpIpChannel();
          lock (connectionOf.SyncRoot) connectionOf[channel.GetChannelArgs()] = connectionId;
          ssh.SendDirectTcpIpOpen(channel, forwardHost, forwardPort, connection.GetRemoteHostName(), connection.GetRemotePortNumber());
          lock (channelOf.SyncRoot) channelOf[connectionId] = channel;
        }
      } catch (Exception ex) {
        OnMessage(connectionId, EngineException.k(ex), "Could not open the SSH channel to " + forwardHost + ":" + forwardPort + ": " + EngineException.e(ex));
        if (events != null) events.FireConnected(connectionId, EngineException.k(ex), EngineException.e(ex));
        CloseQuietly(connectionId);
        return;
      }
    }
    if (events != null) events.FireConnected(connectionId, status, description);
  }

  // Data from a local connection goes on through its channel.
  protected internal override void OnDataIn(string connectionId, byte[] data, bool eol) {
    if (events != null) events.FireDataIn(connectionId, data, eol);
    SshChannel3 channel = ChannelOf(connectionId);
    if (channel != null && data.Length > 0) channel.ForwardData(data, 0, data.Length);
  }

  // A local connection closed: its channel closes too.
  protected internal override void OnClosed(string connectionId, int status, string description) {
    SshChannel3 channel = ChannelOf(connectionId);
    if (channel != null) {
      Forget(connectionId, channel);
      try {
        if (ssh.IsConnected()) ssh.CloseChannel(channel);
      } catch (EngineException) {
      }
    }
    if (events != null) events.FireDisconnected(connectionId, status, description);
  }

  protected internal override void OnMessage(string connectionId, int code, string description) {
    if (events != null) events.FireError(connectionId, code, connectionId + ": " + description);
  }

  // Channel data from the server goes to the channel's local connection.
  private void OnChannelData(SshChannel3 channel, byte[] data) {
    string connectionId = ConnectionOf(channel);
    if (connectionId == null) return;
    ToLocal(() => {
      try {
        SendBytes(connectionId, data);
      } catch (EngineException ex) {
        OnMessage(connectionId, ex.S(), ex.J());
      }
    });
  }

  // The server closed a channel: its local connection closes.
  private void OnChannelClosed(SshChannel3 channel) {
    string connectionId = ConnectionOf(channel);
    if (connectionId == null) return;
    Forget(connectionId, channel);
    ToLocal(() => CloseQuietly(connectionId));
  }

  // The session ended: no channel is left for the local connections.
  private void OnSessionClosed() {
    ArrayList open;
    lock (channelOf.SyncRoot) {
      open = new ArrayList(channelOf.Keys);
      channelOf.Clear();
    }
    lock (connectionOf.SyncRoot) connectionOf.Clear();
    ToLocal(() => {
      foreach (string connectionId in open) CloseQuietly(connectionId);
    });
  }

  private void CloseQuietly(string connectionId) {
    try {
      CloseConnection(connectionId);
    } catch (EngineException) {
    }
  }

  private void ToLocal(Action action) {
    lock (channelOf.SyncRoot) toLocal = toLocal.ContinueWith(done => action());
  }

  /// <summary>The tunnel's SSH session; its events reach the owner through the engine.</summary>
  private sealed class TunnelSession : SshClient {
    private readonly SshEngine2 engine;

    public TunnelSession(SshEngine2 engine) : base(engine, new object()) {
      this.engine = engine;
    }

    public object SyncObject { get { return izr; } }

    private ISshEvents22 Events { get { return engine.events; } }

    protected internal override void OnChannelOpened(SshChannel3 channel, ByteReader packet) { engine.OnChannelData(channel, packet.AA()); }
    protected internal override void OnChannelClosed(SshChannel3 channel) { engine.OnChannelClosed(channel); }

    public override void OnDisconnected(int code, string description) {
      base.OnDisconnected(code, description);
      engine.OnSessionClosed();
    }

    public override void OnError(int code, string description) { engine.OnMessage("0", code, description); }

    protected internal override void CheckReconnect(string host, int port, int attempt, int remaining, int maxRetryCount, int retryInterval, int code, int reserved, bool[] cancel) {
      if (Events != null) Events.FireReconnectAttempt(host, port, attempt, remaining, maxRetryCount, retryInterval, code, reserved, cancel);
    }

    protected internal override void OnSshCustomAuth(string[] packet) {
      if (Events != null) Events.FireSSHCustomAuth(packet);
    }

    protected internal override void OnServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) {
      if (Events != null) Events.FireSSHServerAuthentication(hostKey, fingerprint, keyAlgorithm, certSubject, certIssuer, status, accept);
    }

    protected internal override void OnDebugMessage(string message) {
      if (Events != null) Events.FireSSHStatus(message);
    }

    public override void OnLog(int level, string message, string logType) {
      if (Events != null) Events.FireLog(level, message, logType);
    }

    protected internal override void OnKeyboardInteractive(string name, string instruction, string prompt, string[] response, bool echo) {
      if (Events != null) Events.FireSSHKeyboardInteractive(name, instruction, prompt, response, echo);
    }
  }
}
}
