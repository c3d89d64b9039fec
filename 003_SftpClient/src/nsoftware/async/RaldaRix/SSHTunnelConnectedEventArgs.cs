/*
 * Carries the connection id, status code and description of a tunnel connection event, read-only
 * to handlers and filled through internal fields.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelConnectedEventArgs : EventArgs {

  internal String Charset = null;
  public String ConnectionId { get { return _ConnectionId; } }
  internal String _ConnectionId = null;
  public int StatusCode { get { return _StatusCode; } }
  internal int _StatusCode = 0;
  public String Description { get { return _Description; } }
  internal String _Description = null;
}}
