using System;
using SftpClient;

namespace nsoftware.RaldaRix {
  /// <summary>
  /// The error every component raises: the engine's error with its code, tagged with the name of
  /// the component that raised it.
  /// </summary>
  public class RaldaRixException : Exception {
    private readonly int code;
    private readonly string component;

    internal RaldaRixException(Exception ex) : this(ex, null) {}

    internal RaldaRixException(Exception ex, string component) : base(EngineException.MessageOf(ex), ex) {
      this.code = EngineException.CodeOf(ex);
      this.component = component;
    }

    public int Code { get { return code; } }

    public string Component { get { return component; } }
  }
}
