namespace nsoftware.@async.RaldaRix
{
  using System;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecStderrEventArgs type.
  /// </summary>
  public class SExecStderrEventArgs : System.EventArgs
  {
    internal string Charset = null;
  /// <summary>
  /// The error output.
  /// </summary>
    internal byte[] _TextB = null;
    /// <summary>
    /// Raw bytes of the stream; Text is decoded from these.
    /// </summary>
    public byte[] TextB { 
      get {
        return _TextB;
      }
    }
    /// <summary>
    /// Decoded on every access using Charset, nothing is cached.
    /// </summary>
    public string Text {
      get {
        return SftpClient.TextDecoder.Td(TextB, Charset);
      }
    }
  }
}
