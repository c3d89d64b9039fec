using System;

namespace SftpClient {
  /// <summary>The "NodeID" setting: the name of this machine.</summary>
  internal static class NodeIdentity {
    public static string y() { return Environment.MachineName; }
    public static string GetNodeId() { return y(); }
  }
}
