namespace nsoftware.@async.RaldaRix
{
  using System;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecStdoutEventArgs type.
  /// </summary>
  public class SExecStdoutEventArgs : System.EventArgs
  {
    internal string Charset = null;
  /// <summary>
  /// The process output.
  /// </summary>
    internal byte[] _TextB = null;
    public byte[] TextB { 
      get {
        return _TextB;
      }
    }
    /// <summary>
    /// Decoded afresh from TextB with Charset on every read.
    /// </summary>
    public string Text {
      get {
        return SftpClient.TextDecoder.Td(TextB, Charset);
      }
    }
  }
}
