namespace nsoftware.RaldaRix {
  using System;

  /// <summary>An SSH status message.</summary>
  public class SCPSSHStatusEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// No property reads Charset; Message is read-only to handlers.
    /// </summary>
    internal string _Message = null;

    public string Message { get { return _Message; } }
  }
}
