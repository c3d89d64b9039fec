// ZonedDateTime asks the same question as RuntimeFlags.W().
global using RuntimeFlags = SftpClient.Ei;
using System;

namespace SftpClient {
  /// <summary>Facts about the running Windows.</summary>
  internal static class Ei {
    /// <summary>
    /// True from Windows Vista on, whose file times already account for daylight-saving time;
    /// older versions need the adjustment AsnTime makes when this is false.
    /// </summary>
    public static bool e() { return Environment.OSVersion.Version.Major >= 6; }
    public static bool W() { return e(); }
  }
}
