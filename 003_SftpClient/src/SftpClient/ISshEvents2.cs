/*
 * Shared SSH client callbacks. Keyboard-interactive prompts are answered through string[] response
 * and host key checks through bool[] accept. It also reports status and log messages and passes
 * custom auth packets as a string array.
 */
namespace SftpClient {
  internal interface ISshEvents2 {
    void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse);
    void FireSSHStatus(string message);
    void FireLog(int logLevel, string message, string logType);
    void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSHCustomAuth(string[] packet);
  }
}
