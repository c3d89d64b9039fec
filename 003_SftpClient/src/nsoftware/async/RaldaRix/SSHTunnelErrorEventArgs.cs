/*
 * Carries the connection id, error code and description of a tunnel error; handlers can read these
 * values but not set them.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelErrorEventArgs : EventArgs {

  internal String Charset = null;
  public String ConnectionId { get { return _ConnectionId; } }
  internal String _ConnectionId = null;
  public int ErrorCode { get { return _ErrorCode; } }
  internal int _ErrorCode = 0;
  public String Description { get { return _Description; } }
  internal String _Description = null;
}}
