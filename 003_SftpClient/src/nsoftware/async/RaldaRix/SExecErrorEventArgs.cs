namespace nsoftware.@async.RaldaRix
{
  using System;
  using System.ComponentModel;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecErrorEventArgs type.
  /// </summary>
  public class SExecErrorEventArgs : System.EventArgs
  {
  /// <summary>
  /// Error code as posted by the control.
  /// </summary>
    public int ErrorCode { 
      get {
        return _ErrorCode;
      }
    }
    internal string Charset = null;

    /// <summary>
    /// Handlers cannot change the error; both fields are set only from inside the assembly.
    /// </summary>
    internal int _ErrorCode = 0;
  /// <summary>
  /// Error description  as posted by the control.
  /// </summary>
    public string Description { 
      get {
        return _Description;
      }
    }
    /// <summary>
    /// Null unless the component supplies a description.
    /// </summary>
    internal string _Description = null;
  }
}
