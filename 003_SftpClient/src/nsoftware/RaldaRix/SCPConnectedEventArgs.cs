namespace nsoftware.RaldaRix {
  using System;

  /// <summary>The connection was made (or failed).</summary>
  public class SCPConnectedEventArgs : EventArgs {
    /// <summary>
    /// No property reads Charset; both values are read-only to handlers.
    /// </summary>
    internal string Charset = null;
    internal int _StatusCode = 0;
    internal string _Description = null;

    public int StatusCode { get { return _StatusCode; } }
    public string Description { get { return _Description; } }
  }
}
