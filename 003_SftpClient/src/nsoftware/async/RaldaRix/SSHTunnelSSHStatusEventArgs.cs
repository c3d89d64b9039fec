/*
 * Carries one status message string, read-only for handlers.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelSSHStatusEventArgs : EventArgs {

  internal String Charset = null;
  public String Message { get { return _Message; } }
  internal String _Message = null;
}}
