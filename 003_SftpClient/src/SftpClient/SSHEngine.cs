namespace SftpClient {
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// SSHReverseTunnel's engine: an SSH client that asks the server to listen for it (tcpip-forward,
/// RFC 4254 7.1). Each "forwarded-tcpip" channel the server then opens is either relayed to the
/// forwarding host and port given with the request, or, with no forwarding host, handed to the
/// owner through the channel events. Forwardings are requested again after a reconnect.
/// </summary>
internal sealed class SSHEngine : SshClient {
  private IChannelEvents events = null;
  // "address:port" -> Forwarding, for every forwarding the server granted.
  private readonly Hashtable forwardings = new Hashtable();
  // channel id -> the local connection made for an accepted channel open, until the channel opens.
  private readonly Hashtable pendingOpens = new Hashtable();
  // channel id -> the local connection a forwarded channel is relayed to.
  private readonly Hashtable relays = new Hashtable();

  private sealed class Forwarding {
    public string Address;
    public int Port;
    public string Host;
    public int HostPort;
  }

  public SSHEngine(object owner, object context) : base(owner, context) {
    if (owner is IChannelEvents) events = (IChannelEvents)owner;
  }

  public override void SetEventTarget(object target) {
    if (target is IChannelEvents) events = (IChannelEvents)target;
    base.SetEventTarget(target);
  }

  public override void ClearEventTarget() {
    events = null;
    base.ClearEventTarget();
  }

  private static string Key(string address, int port) {
    return (address ?? "") + ":" + port;
  }

  // Sends the global request and waits for its answer; port 0 lets the server choose the port,
  // which its answer then carries.
  private int SendForwardRequest(string name, string address, int port) {
    ByteReader request = CreateMessage(80);
    request.WriteString(name);
    request.WriteBool(true);
    request.WriteString(address ?? "");
    request.WriteInt(port);
    ByteReader reply = SendAndWait(request, new byte[] { 81, 82 });
    if (GetMessageType(reply) == 82) {
      throw new EngineException(1033, "The server refused the " + name + " request for " + Key(address, port) + ".");
    }
    if (name == "tcpip-forward" && port == 0 && reply.GetLength() - reply.GetPosition() >= 4) port = reply.ReadInt();
    return port;
  }

  public void RequestRemoteForwarding(string address, int port, string forwardingHost, int forwardingPort) {
    lock (izr) {
      Forwarding forwarding = new Forwarding();
      forwarding.Address = address ?? "";
      forwarding.Host = forwardingHost ?? "";
      forwarding.HostPort = forwardingPort;
      forwarding.Port = SendForwardRequest("tcpip-forward", forwarding.Address, port);
      LogInfo("Remote forwarding " + Key(forwarding.Address, forwarding.Port) + " granted.");
      lock (forwardings.SyncRoot) forwardings[Key(forwarding.Address, forwarding.Port)] = forwarding;
    }
  }

  public void CancelRemoteForwarding(string address, int port) {
    lock (izr) {
      SendForwardRequest("cancel-tcpip-forward", address, port);
      lock (forwardings.SyncRoot) forwardings.Remove(Key(address, port));
    }
  }

  // After a reconnect the new session holds none of the old forwardings.
  protected internal override void OnKeysReady() {
    base.OnKeysReady();
    ArrayList all;
    lock (forwardings.SyncRoot) {
      all = new ArrayList(forwardings.Values);
      forwardings.Clear();
    }
    foreach (Forwarding forwarding in all) {
      try {
        RequestRemoteForwarding(forwarding.Address, forwarding.Port, forwarding.Host, forwarding.HostPort);
      } catch (EngineException ex) {
        OnError(ex.S(), ex.J());
      }
    }
  }

  protected internal override void CheckReconnect(string host, int port, int attempt, int remaining, int maxRetryCount, int retryInterval, int code, int reserved, bool[] cancel) {
    if (events != null) events.FireReconnectAttempt(host, port, attempt, remaining, maxRetryCount, retryInterval, code, reserved, cancel);
  }

  // A "forwarded-tcpip" open carries the address and port that were connected and the
  // originator's address and port. It is accepted by default when it belongs to a granted forwarding.
  protected internal override void OnChannelOpenRequest(string channelId, string channelType, byte[] data, bool[] accept) {
    string address = "", origin = "";
    int port = 0, originPort = 0;
    Forwarding forwarding = null;
    if (channelType == "forwarded-tcpip") {
      ByteReader reader = new ByteReader(data);
      address = reader.ReadString();
      port = reader.ReadInt();
      origin = reader.ReadString();
      originPort = reader.ReadInt();
      lock (forwardings.SyncRoot) {
        forwarding = (Forwarding)forwardings[Key(address, port)];
        if (forwarding == null) {
          // A request for "" or "0.0.0.0" is answered with the address the connection came in on.
          foreach (Forwarding f in forwardings.Values) if (f.Port == port) forwarding = f;
        }
      }
    }
    accept[0] = forwarding != null;
    if (events != null) events.FireSSHChannelOpenRequest(channelId, channelType, address, port, origin, originPort, accept);
    if (accept[0] && forwarding != null && forwarding.Host.Length > 0) {
      // The local connection is made before the channel is confirmed; if it fails, the server
      // gets an open failure.
      try {
        TcpClient client = new TcpClient(forwarding.Host, forwarding.HostPort);
        lock (pendingOpens.SyncRoot) pendingOpens[channelId] = client;
      } catch (SocketException ex) {
        accept[0] = false;
        OnError(1033, "Could not connect to " + forwarding.Host + ":" + forwarding.HostPort + ": " + ex.Message);
      }
    }
  }

  protected internal override void OnChannelAccepted(SshChannel3 channel) {
    TcpClient client;
    lock (pendingOpens.SyncRoot) {
      client = (TcpClient)pendingOpens[channel.GetChannelArgs()];
      pendingOpens.Remove(channel.GetChannelArgs());
    }
    if (events != null) events.FireSSHChannelOpened(channel.GetChannelArgs());
    if (client == null) return;
    lock (relays.SyncRoot) relays[channel.GetChannelArgs()] = client;
    Thread reader = new Thread(delegate() { RelayToChannel(channel, client); });
    reader.IsBackground = true;
    reader.Start();
  }

  // Local connection -> channel, until the local side closes.
  private void RelayToChannel(SshChannel3 channel, TcpClient client) {
    byte[] buffer = new byte[16 * 1024];
    // The dispatch that accepted the channel holds the lock until its confirmation is sent; no
    // data may go before it.
    lock (izr) {}
    try {
      NetworkStream stream = client.GetStream();
      int count;
      while ((count = stream.Read(buffer, 0, buffer.Length)) > 0) channel.ForwardData(buffer, 0, count);
    } catch (Exception) {
      // The local connection or the channel went away; both are closed below.
    }
    try {
      if (IsConnected()) CloseChannel(channel);
    } catch (Exception) {
    }
    CloseRelay(channel);
  }

  private TcpClient GetRelay(SshChannel3 channel) {
    lock (relays.SyncRoot) return (TcpClient)relays[channel.GetChannelArgs()];
  }

  private void CloseRelay(SshChannel3 channel) {
    TcpClient client;
    lock (relays.SyncRoot) {
      client = (TcpClient)relays[channel.GetChannelArgs()];
      relays.Remove(channel.GetChannelArgs());
    }
    if (client != null) client.Close();
  }

  // Channel data: to the local connection when the channel is relayed, else to the owner.
  protected internal override void OnChannelOpened(SshChannel3 channel, ByteReader packet) {
    TcpClient client = GetRelay(channel);
    if (client == null) {
      if (events != null) events.FireSSHChannelData(channel.GetChannelArgs(), packet.AA(), channel.IsDelimiterFound());
      return;
    }
    byte[] data = packet.AA();
    try {
      client.GetStream().Write(data, 0, data.Length);
    } catch (Exception ex) {
      OnError(1033, "Could not write to the forwarded connection: " + ex.Message);
      CloseChannel(channel);
      CloseRelay(channel);
    }
  }

  protected internal override void OnChannelEof(SshChannel3 channel) {
    TcpClient client = GetRelay(channel);
    if (client != null) {
      try {
        client.Client.Shutdown(SocketShutdown.Send);
      } catch (Exception) {
      }
    }
    if (events != null) events.FireSSHChannelEOF(channel.GetChannelArgs());
  }

  protected internal override void OnChannelClosed(SshChannel3 channel) {
    CloseRelay(channel);
    if (events != null) events.FireSSHChannelClosed(channel.GetChannelArgs());
  }

  protected internal override void OnChannelRequest(SshChannel3 channel, string requestType, ByteReader packet, bool[] success) {
    if (events != null) events.FireSSHChannelRequest(channel.GetChannelArgs(), requestType, packet.I(), success);
  }

  protected internal override void SendChannelRequestFailure(SshChannel3 channel, string requestType, ByteReader packet) {
    if (events != null) events.FireSSHChannelRequested(channel.GetChannelArgs(), requestType, packet.I());
  }

  protected internal override void OnChannelData(SshChannel3 channel) {
    if (events != null) events.FireSSHChannelReadyToSend(channel.GetChannelArgs());
  }

  public override void OnConnected(int code, string description) {
    base.OnConnected(code, description);
    if (events != null) events.FireConnected(code, description);
  }

  public override void OnConnectionStatus(string eventName, int code, string description, string detail) {
    if (events != null) events.FireConnectionStatus(eventName, code, description);
  }

  public override void OnDisconnected(int code, string description) {
    ArrayList open;
    lock (relays.SyncRoot) {
      open = new ArrayList(relays.Values);
      relays.Clear();
    }
    foreach (TcpClient client in open) client.Close();
    base.OnDisconnected(code, description);
    if (events != null) events.FireDisconnected(code, description);
  }

  public override void OnError(int code, string description) {
    if (events != null) events.FireError(code, description);
  }
}
}
