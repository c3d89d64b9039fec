/*
 * Describes a pending reconnect attempt: host and port, retry counters and limits, retry interval
 * and type, and the remote listening port. Every value except Cancel is read-only to handlers;
 * Cancel starts false and is the one value a handler can set.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelReconnectAttemptEventArgs : EventArgs {

  internal String Charset = null;
  public String Host { get { return _Host; } }
  internal String _Host = null;
  public int Port { get { return _Port; } }
  internal int _Port = 0;
  public int RetryCount { get { return _RetryCount; } }
  internal int _RetryCount = 0;
  /// <summary>
  /// Stored as given, not computed here from MaxRetryCount and RetryCount.
  /// </summary>
  public int RetriesRemaining { get { return _RetriesRemaining; } }
  internal int _RetriesRemaining = 0;
  public int MaxRetryCount { get { return _MaxRetryCount; } }
  internal int _MaxRetryCount = 0;
  public int RetryInterval { get { return _RetryInterval; } }
  internal int _RetryInterval = 0;
  public int RetryType { get { return _RetryType; } }
  internal int _RetryType = 0;
  public int RemoteListeningPort { get { return _RemoteListeningPort; } }
  internal int _RemoteListeningPort = 0;
  public bool Cancel {
    get { return _Cancel; }
    set { _Cancel = value; }
  }
  internal bool _Cancel = false;
}}
