namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised before each reconnect attempt. Every value is read-only except Cancel, which the handler
/// sets to stop the attempt.
/// </summary>
public class SSHReverseTunnelReconnectAttemptEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelReconnectAttemptEventArgs() { }
  internal String _Host = null;
  internal int _Port = (int) 0;
  /// <summary>
  /// The retry fields together describe progress, for example RetryCount 2 with MaxRetryCount 5.
  /// </summary>
  internal int _RetryCount = (int) 0;
  internal int _RetriesRemaining = (int) 0;
  internal int _MaxRetryCount = (int) 0;
  /// <summary>
  /// RetryInterval is in milliseconds, so a value of 3000 means three seconds between attempts.
  /// </summary>
  internal int _RetryInterval = (int) 0;
  internal int _RetryType = (int) 0;
  internal int _RemoteListeningPort = (int) 0;
  /// <summary>
  /// Starts false, so the reconnect goes ahead unless a handler sets Cancel to true.
  /// </summary>
  internal Boolean _Cancel = (Boolean) false;

  /// <summary>
  /// The IP address or domain name of the intermediate server.
  /// </summary>
	public string Host { get { return _Host; } }

  /// <summary>
  /// The port on the intermediate server for SSH connections.
  /// </summary>
	public int Port { get { return _Port; } }

  /// <summary>
  /// The number of the current reconnect attempt.
  /// </summary>
	public int RetryCount { get { return _RetryCount; } }

  /// <summary>
  /// The number of reconnect attempts remaining.
  /// </summary>
	public int RetriesRemaining { get { return _RetriesRemaining; } }

  /// <summary>
  /// The maximum number of reconnect attempts that will be made.
  /// </summary>
	public int MaxRetryCount { get { return _MaxRetryCount; } }

  /// <summary>
  /// The amount of time in milliseconds between reconnect attempts.
  /// </summary>
	public int RetryInterval { get { return _RetryInterval; } }

  /// <summary>
  /// The type of retry being made.
  /// </summary>
	public int RetryType { get { return _RetryType; } }

  /// <summary>
  /// The port on which to listen for incoming connections on the intermediate SSH server.
  /// </summary>
	public int RemoteListeningPort { get { return _RemoteListeningPort; } }

  /// <summary>
  /// Set this input parameter to True to cancel the reconnect attempt.
  /// </summary>
	public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

}
}
