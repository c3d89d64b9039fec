// The engine's one error type. The sync engine throws it as EngineException, other pieces name it
// SshException or SftpException: the global aliases below make all three names this one class.
global using SshException = SftpClient.EngineException;
global using SftpException = SftpClient.EngineException;
using System;
using System.Net.Sockets;

namespace SftpClient {
  internal class EngineException : Exception {
    private readonly int code;

    public EngineException(string message) : this(0, message) {}

    public EngineException(int code, string message) : base(message) {
      this.code = code;
    }

    public EngineException(Exception inner) : this(inner, CodeOf(inner), MessageOf(inner)) {}

    public EngineException(Exception inner, int code, string message) : base(message, inner) {
      this.code = code;
    }

    public int S() { return code; }
    public int y() { return code; }
    public int GetCode() { return code; }
    public int GetErrorCode() { return code; }

    public string J() { return Message; }
    public string GetMessage() { return Message; }
    public string GetMessageText() { return Message; }
    public string GetDescription() { return Message; }
    public string GetText() { return Message; }

    /// <summary>The code of any exception: an engine error's own code, a socket error's number, else 0.</summary>
    public static int CodeOf(Exception ex) {
      if (ex is EngineException ee) return ee.code;
      if (ex is SocketException se) return se.ErrorCode;
      return 0;
    }

    public static int k(Exception ex) { return CodeOf(ex); }
    public static int D(Exception ex) { return CodeOf(ex); }
    public static int GetErrorCode(Exception ex) { return CodeOf(ex); }

    public static string MessageOf(Exception ex) { return ex == null ? "" : ex.Message; }
    public static string e(Exception ex) { return MessageOf(ex); }
    public static string P(Exception ex) { return MessageOf(ex); }
    public static string Describe(Exception ex) { return MessageOf(ex); }
    public static string GetMessage(Exception ex) { return MessageOf(ex); }
  }
}
