using System;

namespace SftpClient {
  /// <summary>
  /// The "CryptoProvider" setting. The one provider here is .NET's System.Security.Cryptography,
  /// which serves FIPS mode and normal mode alike.
  /// </summary>
  internal static class CryptoProviderRegistry {
    internal sealed class Provider {
      private readonly string name;
      public Provider(string name) { this.name = name; }
      public string GetName() { return name; }
      // The signature families the crypto layer (CryptoDispatcher) implements.
      public bool SupportsAlgorithm(string family) {
        return family == "RSA" || family == "DSA" || family == "ECDSA" || family == "EdDSA";
      }
    }

    private static readonly Provider dotNet = new Provider("Default");

    public static Provider GetCurrent() { return dotNet; }

    public static void Select(string name) {
      if (!string.Equals(name, dotNet.GetName(), StringComparison.OrdinalIgnoreCase))
        throw new EngineException(202, "Unknown crypto provider \"" + name + "\".");
    }

    public static void SetFipsMode(bool on) {}
  }
}
