namespace SftpClient {
  /// <summary>
  /// Process-wide switch read by CryptoDispatcher: when set, AES in CFB mode with a full-block
  /// feedback counts as natively supported. Nothing in this commit turns it on.
  /// </summary>
  internal static class LegacyPolicy {
    public static bool F = false;
  }
}
