namespace SftpClient {
  /// <summary>One keyboard-interactive prompt of the SSH server: its text and whether the answer is echoed.</summary>
  internal sealed class PermissionEntry {
    private readonly string prompt;
    private readonly bool echo;

    public PermissionEntry(string prompt, bool echo) {
      this.prompt = prompt;
      this.echo = echo;
    }

    public string GetPrompt() { return prompt; }
    public bool GetEcho() { return echo; }
  }
}
