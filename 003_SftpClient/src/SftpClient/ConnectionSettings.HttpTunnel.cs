/*
 * Opens a tunnel through an HTTP proxy with a CONNECT request before the session starts. The send
 * methods write CONNECT with no credentials, with Basic credentials, or with a scheme-specific
 * token. The plain and scheme-token senders set bytesQueued to 1 so that
 * ProcessTunnelResponseAsync starts at the status line. ProcessTunnelResponseAsync is a state
 * machine on bytesQueued: read the status, read headers, skip the body, resend CONNECT with a
 * digest answer, then check the final status. FilterResponseAsync is a separate path that only
 * checks the first digit of the status line.
 */
using System;
using System.Drawing.Design;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace SftpClient {
internal partial class ConnectionSettings : CommandSource , IKeyListOps {

  /// <summary>
  /// Sends the whole array from offset 0, and passes length where SendRangeAsync passes its
  /// timeout.
  /// </summary>
  internal async Task SendBodyAsync(byte[] body, int length) {
    await SendDataAsync(body, 0, body.Length, length, 65536);
  }

  internal async Task SendRangeAsync(byte[] body, int offset, int length, int timeout) {
    await SendDataAsync(body, offset, length, timeout, 65536);
  }

  /// <summary>
  /// The empty record write happens only when forceFullHandshake is false.
  /// </summary>
  internal async Task EnsureConnectedAsync(int index) {
    await SetHandshakeStateAsync(index);
    if (!this.forceFullHandshake) {
      await WriteRecordAsync(SessionBase.emptyBytes, 0, 0, false);
    }
  }

  /// <summary>
  /// Unlike EnsureConnectedAsync, this stores the step directly instead of going through
  /// SetHandshakeStateAsync.
  /// </summary>
  internal async Task MarkTunnelAsync(int tunnelFlag) {
    this.handshakeStep = tunnelFlag;
    if (!this.forceFullHandshake) {
      await WriteRecordAsync(SessionBase.emptyBytes, 0, 0, false);
    }
  }

  private async Task SendBasicConnectAsync() {
    string requestText = "CONNECT " + this.host + ":" + this.remotePort.ToString() + " HTTP/1.0\r\n";
    string credentials = this.options.GetBasicAuth();
    // The Basic header is added only when GetBasicAuth returns a non-empty string.
    if (credentials.Length > 0) {
      requestText = requestText + "Proxy-Authorization: Basic " + credentials + "\r\n";
    }
    requestText += BuildUserAgentHeader();

    await SendRawAsync(StringUtil.ToBytes(requestText.ToString()));

    // customData is sent before the closing CRLF, so it ends up inside the header block.
    if (this.customData.Length != 0) {
      await SendRawAsync(this.customData);
    }
    await SendRawAsync(SessionBase.crlfBytes);
  }

  /// <summary>
  /// Collects the proxy's first response line, then waits for a final empty line, or one starting
  /// with CR, which ends the headers. Only then does it judge the status. All incoming data is
  /// passed on through DeliverData.
  /// </summary>
  private async Task FilterResponseAsync(byte[] data, bool isFinal) {
    int dataLength = data.Length;

    // certBytes stays null until a final piece completes the status line. Earlier pieces only
    // accumulate in outgoingQueue.
    if (this.certBytes == null) {
      if (isFinal) {
        this.outgoingQueue.AppendRange(data, 0, data.Length);
        int lineLength = this.outgoingQueue.Count();
        // A trailing CR (13) is dropped from the stored line and from the data passed on. For
        // example, "HTTP/1.0 200 OK\r" is stored as "HTTP/1.0 200 OK".
        if (this.outgoingQueue.ByteAt(lineLength - 1) == 13) {
          lineLength--;
          dataLength--;
        }
        this.certBytes = this.outgoingQueue.GetRange(0, lineLength);
      } else {
        this.outgoingQueue.Append(data);
      }
    } else if (isFinal && (data.Length == 0 || data[0] == 13)) {
      try {
        // Index 9 is the first status digit after "HTTP/1.x ". For example, "HTTP/1.0 407 …" gives
        // '4', which is an error, while '2' opens the tunnel. Other digits are accepted without
        // action.
        if (this.certBytes[9] == '2') {
          await OnTunnelEstablishedAsync();
        } else if (this.certBytes[9] == '4' || this.certBytes[9] == '5') {
          throw new SshException(118, "Firewall error. " + StringUtil.GetString(this.certBytes, this.textEncoding) + ".");
        }
      } catch (System.Exception) {
        throw new SshException(118, "Firewall error. " + StringUtil.GetString(this.certBytes, this.textEncoding) + ".");
      }
    }

    if (dataLength == data.Length) {
      DeliverData(data);
    } else {
      DeliverData(StringUtil.CopyRange(data, 0, dataLength));
    }
  }

  private async Task TransportSendAsync(byte[] data) {
    await this.Transport.SendAsync(data);
  }

  private async Task SendAuthConnectAsync() {
    string credentials = CreateAuthToken(GetAuthScheme(), this.options.GetUser(), this.options.GetPassword(), GetRemoteHost(), "");
    OnStatus(2, GetSessionInfo(), "Info");
    string requestText = "CONNECT " + this.host + ":" + this.remotePort.ToString() + " HTTP/1.0\r\n"
      + "Proxy-Authorization: " + GetAuthScheme() + " " + credentials + "\r\n"
      + "Proxy-Connection: Keep-Alive\r\n"
      + BuildUserAgentHeader()
      + "\r\n";

    await SendRawAsync(StringUtil.ToBytes(requestText.ToString()));

    if (this.customData.Length != 0) {
      await SendRawAsync(this.customData);
    }
    // Phase 1 makes the next response be read as a status line.
    this.bytesQueued = 1;
  }

  private async Task SendPlainConnectAsync() {
    string requestText = "CONNECT " + this.host + ":" + this.remotePort.ToString() + " HTTP/1.0\r\n"
      + "Host: " + this.host + ":" + this.remotePort.ToString() + "\r\n"
      + "Content-Length: 0\r\n"
      + "Proxy-Connection: Keep-Alive\r\n"
      + "Pragma: no-cache\r\n"
      + BuildUserAgentHeader()
      + "\r\n";

    await SendRawAsync(StringUtil.ToBytes(requestText.ToString()));

    if (this.customData.Length != 0) {
      await SendRawAsync(this.customData);
    }
    this.bytesQueued = 1;
  }

  /// <summary>
  /// bytesQueued holds the phase. The values are 1 for the status line, 2 for headers, 7 for a
  /// chunk-size line, 3 for the body, 4 for resending with digest, 5 for the final status, and 6
  /// for done.
  /// </summary>
  private async Task ProcessTunnelResponseAsync(byte[] data, bool isFinal) {
    this.incomingQueue.Append(data);
    // A partial read returns early while the transport reports more pending data, so lines are
    // parsed only once buffered.
    if (!isFinal && ((AsyncConnection)this.Transport).HasPendingData()) {
      return;
    }

    string statusLine = "";
    int spaceIndex = 0;
    int secondSpaceIndex = 0;
    string statusCode = "";
    string reason = "";
    int code = 0;
    string headerName = null;
    string headerValue = null;
    string target = null;
    string authHeader = null;
    string connectRequest = null;

    int phase = this.bytesQueued;
    switch (phase) {
    case 1:
      statusLine = this.incomingQueue.ReadLine();
      spaceIndex = statusLine.IndexOf(" ", System.StringComparison.Ordinal);
      // For "HTTP/1.1 407 Proxy Authentication Required", the space indexes are 8 and 12. The code
      // field is "407" and the reason is "Proxy Authentication Required".
      secondSpaceIndex = statusLine.IndexOf(" ", spaceIndex + 1, System.StringComparison.Ordinal);
      statusCode = StringUtil.Mid(statusLine, spaceIndex + 1, secondSpaceIndex);
      reason = StringUtil.From(statusLine, secondSpaceIndex + 1);
      code = int.Parse(statusCode.Trim());
      // Only 401, 407 or 2xx continue. A non-numeric code field makes int.Parse throw before this
      // check.
      if (code != 401 && code != 407 && statusCode[0] != '2') {
        await DoConnectAsync(false, false);
        OnError(118, statusLine);
        string errorMessage = "Firewall error while attempting digest authentication. Expected 401 or 407 but got: " + code.ToString() + " " + reason;
        throw new SshException(118, errorMessage);
      }
      this.incomingQueue.Compact();

      // A 2xx status means the proxy needed no authentication, so the tunnel is finished.
      if (statusCode[0] == '2') {
        this.bytesQueued = 6;
        this.Transport.SetPassThrough(this.isAuthenticated);
        this.Transport.SetPendingData(this.outputBuffer);
        await OnTunnelEstablishedAsync();
      } else {
        this.bytesQueued = 2;
      }
      break;

    case 2:
      statusLine = this.incomingQueue.ReadLine();
      // The empty line ends the headers. In chunked mode it goes to phase 7 for a chunk-size line.
      // Otherwise it goes to phase 3 to count body bytes.
      if (statusLine.Length == 0) {
        if (this.isClosing) {
          this.bytesQueued = 7;
          break;
        }
        this.bytesQueued = 3;
        this.Transport.SetPassThrough(false);
        this.Transport.SetPendingData(SessionBase.emptyBytes);
      }

      headerName = HeaderParser.GetName(statusLine);
      headerValue = HeaderParser.GetValue(statusLine);

      if (StringUtil.EqualsIgnoreCase(headerName, "Content-Length")) {
        // retryCount2 becomes the expected body size and maxRetries the bytes counted so far.
        // Content-Length also clears chunked mode.
        this.retryCount2 = int.Parse(headerValue.Trim());
        this.maxRetries = 0;
        this.isClosing = false;
      }
      else if (StringUtil.EqualsIgnoreCase(headerName, "Proxy-Authenticate")) {
        // Only a challenge starting with "digest" (any case, after trimming) is parsed, so another
        // challenge scheme is ignored.
        if (headerValue.ToLower(CultureInfo.InvariantCulture).Trim().StartsWith("digest", System.StringComparison.Ordinal)) {
          this.credentials.ParseChallenge(headerValue);
        }
      }
      else if (StringUtil.EqualsIgnoreCase(headerName, "Transfer-Encoding")) {
        if (headerValue.Length > 0 && StringUtil.EqualsIgnoreCase(headerValue, "Chunked")) {
          this.isClosing = true;
        }
      }
      break;

    case 7:
      try {
        // The chunk size is hex. For example, "1a" gives 26. "0" marks the last chunk, after which
        // the CONNECT is resent.
        this.retryCount2 = int.Parse(this.incomingQueue.ReadLine().Trim(), NumberStyles.HexNumber);
        this.maxRetries = 0;
        if (this.retryCount2 == 0) {
          // at EOF with chunked transfer
          this.Transport.SetPassThrough(false);
          this.Transport.SetPendingData(SessionBase.emptyBytes);
          this.bytesQueued = 4;
        } else {
          this.bytesQueued = 3;
        }
      } catch (System.Exception pendingException) {
        throw new SshException(118, "Failed to parse trunked length: " + SshException.GetMessage(pendingException));
      }
      break;

    case 3:
      // Counts body bytes. For example, with a Content-Length of 10, arrivals of 6 and then 6
      // bytes give 6, which waits, and then 12, which moves on.
      this.maxRetries = this.maxRetries + data.Length;
      if (!this.isClosing && this.maxRetries < this.retryCount2) {
        break;
      }
      if (this.isClosing) {
        // In chunked mode, a short count adds 2 and stays in phase 3. Reaching the size goes back
        // to phase 7 for the next chunk-size line.
        if (this.maxRetries < this.retryCount2) {
          this.maxRetries = this.maxRetries + 2;
        } else {
          this.bytesQueued = 7;
        }
        break;
      }
      this.bytesQueued = 4;
      goto case 4;

    case 4:
      // The configured connect target wins. Otherwise the target is remote host:port.
      if (!StringUtil.IsEmpty(this.options.GetConnectTarget())) {
        target = this.options.GetConnectTarget();
      } else {
        target = GetRemoteHost() + ":" + GetRemotePort().ToString();
      }
      this.credentials.SetCredentials(this.options.GetUser(), this.options.GetPassword());
      // The digest response is computed for method CONNECT, this target and an empty body. It must
      // use the same target as the request line.
      this.credentials.SetRequest("CONNECT", target, SessionBase.emptyBytes);
      authHeader = this.credentials.BuildResponse();
      connectRequest = "CONNECT " + target
        + " HTTP/1.0\r\n"
        + "Content-Length: 0\r\n"
        + "Proxy-Connection: Keep-Alive\r\n"
        + "Pragma: no-cache\r\n"
        + "Proxy-Authorization: " + authHeader + "\r\n"
        + BuildUserAgentHeader()
        + "\r\n";

      await SendRawAsync(StringUtil.ToBytes(connectRequest));
      this.bytesQueued = 5;
      break;

    case 5:
      statusLine = this.incomingQueue.ReadLine();
      spaceIndex = statusLine.IndexOf(" ", System.StringComparison.Ordinal);
      secondSpaceIndex = statusLine.IndexOf(" ", spaceIndex + 1, System.StringComparison.Ordinal);
      statusCode = StringUtil.Mid(statusLine, spaceIndex + 1, secondSpaceIndex);
      reason = StringUtil.From(statusLine, secondSpaceIndex + 1);
      // Any status not starting with '2' after the digest answer is fatal.
      if (statusCode[0] != '2') {
        await DoConnectAsync(false, false);
        OnError(118, this.outgoingQueue.ReadLine());
        string errorText = "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + statusCode + " " + reason;
        throw new SshException(118, errorText);
      }
      this.incomingQueue.Compact();
      this.bytesQueued = 6;
      // Success mirrors the phase 1 2xx path: set pass-through from isAuthenticated, hand over
      // outputBuffer, and signal the tunnel.
      this.Transport.SetPassThrough(this.isAuthenticated);
      this.Transport.SetPendingData(this.outputBuffer);
      await OnTunnelEstablishedAsync();
      break;

    case 6:
    default:
      break;
    }

    // Compaction runs after every phase, dropping consumed lines from incomingQueue.
    this.incomingQueue.Compact();
  }

}//end of ConnectionSettings
}//end of namespace
