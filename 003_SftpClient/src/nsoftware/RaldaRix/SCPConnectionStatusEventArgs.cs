namespace nsoftware.RaldaRix {
  using System;

  /// <summary>A connection status message.</summary>
  public class SCPConnectionStatusEventArgs : EventArgs {
    /// <summary>
    /// No property reads Charset; StatusCode stays 0 unless the raising component sets it.
    /// </summary>
    internal string Charset = null;
    internal string _ConnectionEvent = null;
    internal int _StatusCode = 0;
    internal string _Description = null;

    public string ConnectionEvent { get { return _ConnectionEvent; } }
    public int StatusCode { get { return _StatusCode; } }
    public string Description { get { return _Description; } }
  }
}
