/*
 * Carries one chunk of data received on a tunnel connection, as raw bytes plus an end-of-line
 * flag.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelDataInEventArgs : EventArgs {

  internal String Charset = null;
  public String ConnectionId { get { return _ConnectionId; } }
  internal String _ConnectionId = null;
  public byte[] TextB { get { return _TextB; } }
  internal byte[] _TextB = null;
  /// <summary>
  /// Decodes the bytes on every read using Charset.
  /// </summary>
  public String Text { get { return SftpClient.TextDecoder.Decode(TextB, Charset); } }
  public bool EOL { get { return _EOL; } }
  internal bool _EOL = false;
}}
