using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SftpClient {
internal sealed class FirewallSettings2 : CloneableBase {
  private bool connected = false;
  private string authorization = "";
  private string host = "";
  private string password = "";
  private int port = 0;
  private int proxyType = 0;
  private string user = "";
  private bool autoDetect = false;
  private string description = "";
  private string location = "";
  private bool enabled = true;
  private bool useSystemProxy = false;

  public FirewallSettings2() : base() {}

  public string GetAuthorization() {
    return authorization;
  }

  public string GetHost() {
    return host;
  }

  public string GetPassword() {
    return password;
  }

  public int GetPort() {
    return port;
  }

  public int GetProxyType() {
    return proxyType;
  }

  public string GetUser() {
    return user;
  }

  public bool GetAutoDetect() {
    return autoDetect;
  }

  public bool GetUseSystemProxy() {
    return useSystemProxy;
  }

  public string GetDescription() {
    return description;
  }

  public string GetLocation() {
    return location;
  }

  public void SetAuthorization(string value) {
    // Connection settings are fixed while connected; change them only after SetConnected(false).
    if (connected) {
      throw new EngineException(211, "Cannot change Firewall Authorization while connected.");
    }

    authorization = (value != null) ? value : "";
  }

  public void SetHost(string value) {
    if (connected) {
      throw new EngineException(211, "Cannot change Firewall Host while connected.");
    }

    host = (value != null) ? value : "";
  }

  public void SetPassword(string value) {
    if (connected) {
      throw new EngineException(211, "Cannot change Firewall Password while connected.");
    }

    password = (value != null) ? value : "";
    UpdateAuthorization();
  }

  public void SetPort(int value) {
    if (connected) {
      throw new EngineException(211, "Cannot change Firewall Port while connected.");
    }

    port = value;
  }

  public void SetProxyType(int value) {
    if (connected) {
      throw new EngineException(211, "Cannot change Firewall Type while connected.");
    }

    proxyType = value;
    // Choosing a proxy type fills in a default port only when none has been set: 80 for type 1 and
    // 1080 for other nonzero types.
    if (port == 0 && value != 0) {
      port = value == 1 ? 80 : 1080;
    }
  }

  public void SetUser(string value) {
    if (connected) {
      throw new EngineException(211, "Cannot change Firewall User while connected.");
    }

    user = (value != null) ? value : "";
    UpdateAuthorization();
  }

  public void SetAutoDetect(bool value) {
    if (connected) {
      throw new EngineException(211, "Cannot change Firewall AutoDetect while connected.");
    }

    autoDetect = value;
  }

  /// <summary>
  /// Description is not guarded by the connected state; null is stored as an empty string.
  /// </summary>
  public void SetDescription(string value) {
    description = (value != null) ? value : "";
  }

  /// <summary>
  /// Authorization is rebuilt from user and password each time either changes, and becomes empty
  /// when both are empty.
  /// </summary>
  private void UpdateAuthorization() {
    if (user.Length == 0 && password.Length == 0) {
      authorization = "";
    }
    else {
      ByteWriter writer = new ByteWriter(null, new object());

      writer.S(1);
      writer.f(65535);
      writer.L(StringHelper.AP(user + ":" + password));
      try {
        writer.WL(2);
      }
      catch (EngineException) {
        // ignore
      }

      authorization = StringHelper.AI(writer.S());
    }
  }

  public bool IsEnabled() {
    return enabled;
  }

  public void SetEnabled(bool value) {
    enabled = value;
  }

  public void SetConnected(bool value) {
    connected = value;
  }

  /// <summary>
  /// Every field compared here is also combined in GetHashCode; the connected flag and
  /// useSystemProxy are left out of both.
  /// </summary>
  public override bool Equals(object obj) {
    if (this == obj) return true;

    if (!(obj is FirewallSettings2)) {
      return false;
    }

    FirewallSettings2 tmp = (FirewallSettings2)obj;
    return  (authorization.Equals(tmp.authorization) && host.Equals(tmp.host) &&
      password.Equals(tmp.password) && user.Equals(tmp.user) &&
      description.Equals(tmp.description) && location.Equals(tmp.location) &&
      autoDetect == tmp.autoDetect && port == tmp.port &&
      proxyType == tmp.proxyType && enabled == tmp.enabled);
  }

  public override int GetHashCode() {
    return  (authorization.GetHashCode() ^ host.GetHashCode() ^
      password.GetHashCode() ^ user.GetHashCode() ^
      description.GetHashCode() ^ location.GetHashCode() ^
      autoDetect.GetHashCode() ^ port.GetHashCode() ^
      proxyType.GetHashCode() ^ enabled.GetHashCode());
  }
}
}
