/*
 * Drives the proxy handshake that runs before the SSH session: an HTTP CONNECT exchange with a
 * challenge/response retry, plus SOCKS4, SOCKS4a and SOCKS5 requests and the parsing of their
 * replies. ProcessConnectResponseAsync is a state machine keyed on the bytesQueued field. It is
 * fed incoming data and switches the transport between CRLF line mode and raw mode as it moves
 * between headers and body. Its counters (retryCount2, maxRetries), the chunked flag (isClosing)
 * and the challenge held in outgoingQueue are shared across calls. Each successful path ends in
 * ContinueConnectAsync, and OpenTunnelAsync either restarts or completes the connection.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SftpClient
{
    internal partial class ConnectionSettings : CommandSource, IKeyListOps
    {
        /// <summary>
        /// Data is appended to incomingQueue and only parsed once the transport has no more pending
        /// data or the call is final; an empty final call marks the end of a header block.
        /// </summary>
        private async Task ProcessConnectResponseAsync(byte[] data, bool isFinal)
        {
            incomingQueue.Append(data);
            if (!isFinal && ((AsyncConnection)Transport).HasPendingData())
                return;

            string statusLine;
            int firstSpace;
            int secondSpace;
            string statusCode;
            string statusMessage;

            // Phases: 1 first status line, 2 headers, 3 body bytes, 6 chunk-size line, 4 status of
            // the authenticated CONNECT, 5 trailing headers before handing off.
            int phase = bytesQueued;
            switch (phase)
            {
                case 1:
                    statusLine = incomingQueue.ReadLine();
                    firstSpace = statusLine.IndexOf(" ", StringComparison.Ordinal);
                    secondSpace = statusLine.IndexOf(" ", firstSpace + 1, StringComparison.Ordinal);
                    statusCode = StringUtil.Substring(statusLine, firstSpace + 1, secondSpace);
                    statusMessage = StringUtil.SubstringFrom(statusLine, secondSpace + 1);
                    int statusNumber = int.Parse(statusCode.Trim());
                    // Only 401, 407 or a 2xx status continue; any other status disconnects,
                    // reports error 118 and throws. For example, "HTTP/1.1 407 Proxy
                    // Authentication Required" yields code 407 and goes to the header phase.
                    if (statusNumber != 401 && statusNumber != 407 && statusCode[0] != '2')
                    {
                        await DoConnectAsync(false, false);
                        OnError(118, statusLine);
                        string errorMessage = "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: " + statusNumber + " " + statusMessage;
                        throw new SshException(118, errorMessage);
                    }
                    incomingQueue.Clear();
                    // A 2xx means the tunnel is already open without authentication, so the header
                    // phase is skipped.
                    bytesQueued = statusCode[0] == '2' ? 5 : 2;
                    break;

                case 2:
                case 3:
                    if (phase == 2)
                    {
                        string headerLine = incomingQueue.ReadLine();
                        string headerName = HeaderParser.GetHeaderName(headerLine);
                        string headerValue = HeaderParser.GetHeaderValue(headerLine);
                        if (StringUtil.EqualsIgnoreCase(headerName, "Content-Length"))
                        {
                            // retryCount2 holds the expected body length and maxRetries counts the
                            // body bytes read so far.
                            retryCount2 = int.Parse(headerValue.Trim());
                            maxRetries = 0;
                        }
                        else if (StringUtil.EqualsIgnoreCase(headerName, "Proxy-Authenticate"))
                        {
                            string scheme = GetAuthScheme();

                            // The challenge after "scheme " is kept in outgoingQueue for
                            // CreateAuthToken; a bare scheme with no data stores nothing.
                            if (headerValue.Length > scheme.Length + 1)
                            {
                                outgoingQueue.AppendText(StringUtil.SubstringFrom(headerValue, scheme.Length + 1));
                            }
                        }
                        else if (StringUtil.EqualsIgnoreCase(headerName, "Transfer-Encoding"))
                        {
                            // Only when this flag is set does the body reading go through phase 6,
                            // which reads chunk sizes.
                            if (headerValue.Length > 0 && StringUtil.EqualsIgnoreCase(headerValue, "Chunked"))
                                isClosing = true;
                        }

                        // At the end of the headers, raw mode is switched on only for a plain
                        // body; a chunked body keeps line mode so the hex size line can be read.
                        if (isFinal && data.Length == 0)
                        {
                            bytesQueued = isClosing ? 6 : 3;
                            if (bytesQueued == 3)
                            {
                                Transport.SetDelimiter(SessionBase.emptyBytes);
                                Transport.SetLineMode(false);
                            }
                        }

                        incomingQueue.Clear();

                        // With Content-Length 0 there is no body, so control falls through and the
                        // authenticated CONNECT is sent at once.
                        if (bytesQueued != 3 || retryCount2 != 0)
                            break;
                    }

                    // Body bytes are only counted and discarded; the CONNECT is not sent until the
                    // whole body is drained so the next response lines up.
                    maxRetries = maxRetries + incomingQueue.GetLength();
                    incomingQueue.Clear();

                    if (maxRetries < retryCount2)
                        break;

                    // Line mode is restored before the next chunk-size line or the new status line
                    // is read.
                    Transport.SetDelimiter(SessionBase.crlfBytes);
                    Transport.SetLineMode(true);

                    // A chunk of nonzero size was just consumed, so another size line follows; a
                    // zero-size chunk leaves retryCount2 at 0 and reaches the send below.
                    if (isClosing && retryCount2 > 0)
                    {
                        bytesQueued = 6;
                        break;
                    }

                    // The counters and the chunked flag are reset so they do not carry over into
                    // the phases for the second response.
                    string authToken = CreateAuthToken(GetAuthScheme(), options.GetUser(), options.GetPassword(), GetRemoteHost(), outgoingQueue.ReadLine());
                    string connectRequest = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " HTTP/1.0\r\nProxy-Authorization: " + GetAuthScheme() + " " + authToken + "\r\nProxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + "\r\n";
                    await SendBytesAsync(StringUtil.GetBytes(connectRequest));
                    isClosing = false;
                    maxRetries = retryCount2 = 0;
                    bytesQueued = 4;
                    break;

                case 6:
                    if (incomingQueue.GetLength() > 0)
                    {
                        // Chunk sizes are hexadecimal, so a line "1a" sets a 26-byte body chunk to
                        // read in raw mode.
                        retryCount2 = int.Parse(incomingQueue.ReadLine().Trim(), System.Globalization.NumberStyles.HexNumber);
                        maxRetries = 0;
                        bytesQueued = 3;
                        Transport.SetDelimiter(SessionBase.emptyBytes);
                        Transport.SetLineMode(false);
                    }
                    incomingQueue.Clear();
                    break;

                // This is the status of the CONNECT sent with credentials; anything other than 2xx
                // disconnects and throws error 118.
                case 4:
                    statusLine = incomingQueue.ReadLine();
                    firstSpace = statusLine.IndexOf(" ", StringComparison.Ordinal);
                    secondSpace = statusLine.IndexOf(" ", firstSpace + 1, StringComparison.Ordinal);
                    statusCode = StringUtil.Substring(statusLine, firstSpace + 1, secondSpace);
                    statusMessage = StringUtil.SubstringFrom(statusLine, secondSpace + 1);
                    if (statusCode[0] != '2')
                    {
                        await DoConnectAsync(false, false);
                        OnError(118, outgoingQueue.ReadLine());
                        string failureMessage = "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + statusCode + " " + statusMessage;
                        throw new SshException(118, failureMessage);
                    }
                    incomingQueue.Clear();
                    bytesQueued = 5;
                    break;

                // The remaining header lines are discarded; the empty final call ends the headers
                // and restores the line settings the SSH layer uses.
                case 5:
                    incomingQueue.Clear();
                    if (isFinal && data.Length == 0)
                    {
                        Transport.SetLineMode(isAuthenticated);
                        Transport.SetDelimiter(outputBuffer);
                        await ContinueConnectAsync();
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the SOCKS5 username/password subnegotiation: version 1, user length, user,
        /// password length, password. Each length is stored in a single byte.
        /// </summary>
        private async Task SendSocks5AuthAsync()
        {
            byte[] userBytes = StringUtil.GetBytes(options.GetUser());
            byte[] passwordBytes = StringUtil.GetBytes(options.GetPassword());
            byte[] request = new byte[3 + userBytes.Length + passwordBytes.Length];
            request[0] = 1;
            request[1] = (byte)userBytes.Length;
            System.Array.Copy(userBytes, 0, request, 2, userBytes.Length);
            request[2 + userBytes.Length] = (byte)passwordBytes.Length;
            System.Array.Copy(passwordBytes, 0, request, 3 + userBytes.Length, passwordBytes.Length);
            await SendBytesAsync(request);
        }

        private async Task SendSocks4aConnectAsync()
        {
            byte[] userBytes = StringUtil.GetBytes(options.GetUser());
            byte[] hostBytes = StringUtil.GetBytes(host);
            int hostLength = hostBytes.Length;
            byte[] request = new byte[8 + userBytes.Length + 1 + hostLength + 1];
            request[0] = 4;
            request[1] = 1;
            // The port is written big-endian; port 22 gives bytes 0 and 22.
            request[2] = (byte)(remotePort >> 8);
            request[3] = (byte)(remotePort & 0xFF);
            request[4] = request[5] = request[6] = 0;
            request[7] = 1;
            System.Array.Copy(userBytes, 0, request, 8, userBytes.Length);
            request[8 + userBytes.Length] = 0;
            System.Array.Copy(hostBytes, 0, request, 9 + userBytes.Length, hostLength);
            request[request.Length - 1] = 0;
            await SendBytesAsync(request);
        }

        /// <summary>
        /// The SOCKS5 greeting offers two methods: 0 (no authentication) and 2 (username/password).
        /// </summary>
        private async Task SendSocks5GreetingAsync()
        {
            byte[] greeting = new byte[4];

            greeting[0] = 5;
            greeting[1] = 2;
            greeting[2] = 0;
            greeting[3] = 2;

            await SendBytesAsync(greeting);
        }

        /// <summary>
        /// Builds a SOCKS5 CONNECT (version 5, command 1, reserved 0). The bytes from
        /// BuildProxyBytes go at offset 3, followed by the big-endian port.
        /// </summary>
        private async Task SendSocks5ConnectAsync()
        {
            byte[] addressBytes = BuildProxyBytes(host);
            int addressLength = addressBytes.Length;
            byte[] request = new byte[addressLength + 5];
            request[0] = 5; request[1] = 1; request[2] = 0;
            System.Array.Copy(addressBytes, 0, request, 3, addressLength);
            request[3 + addressLength] = (byte)(remotePort >> 8);
            request[4 + addressLength] = (byte)(remotePort & 0xFF);
            await SendBytesAsync(request);
        }

        /// <summary>
        /// Builds a SOCKS5 BIND (command 2) with the address from BuildProxyBytes("") and port 0.
        /// </summary>
        private async Task SendSocks5BindAsync()
        {
            byte[] nameBytes = BuildProxyBytes("");
            int nameLength = nameBytes.Length;
            byte[] request = new byte[nameLength + 5];
            request[0] = 5; request[1] = 2; request[2] = 0;
            System.Array.Copy(nameBytes, 0, request, 3, nameLength);
            request[3 + nameLength] = 0;
            request[4 + nameLength] = 0;
            await SendBytesAsync(request);
        }

        /// <summary>
        /// SOCKS4 carries only a 4-byte IPv4 address. If BuildProxyBytes does not start with type
        /// 1, the host is resolved first, and any failure becomes error 118.
        /// </summary>
        private async Task SendSocks4ConnectAsync()
        {
            byte[] resolvedBytes = BuildProxyBytes(host);
            if (resolvedBytes[0] != 1)
            {
                try
                {
                    host = Utilities.ResolveAddressString(host, GetTransportConnected());
                    resolvedBytes = BuildProxyBytes(host);
                }
                catch (System.Exception)
                {
                    throw new SshException(118, "Firewall error. Only resolved ip addresses are accepted.");
                }
            }
            byte[] userBytes = StringUtil.GetBytes(options.GetUser());
            byte[] request = new byte[userBytes.Length + 9];
            request[0] = 0x4; request[1] = 0x1;
            request[2] = (byte)(remotePort >> 8);
            request[3] = (byte)(remotePort & 0xFF);
            // Skips the type byte and copies the four address bytes into offset 4.
            System.Array.Copy(resolvedBytes, 1, request, 4, 4);
            System.Array.Copy(userBytes, 0, request, 8, userBytes.Length);
            request[request.Length - 1] = 0;
            await SendBytesAsync(request);
        }

        /// <summary>
        /// Reply code 90 means the request was granted. Other codes index authErrorMessages from
        /// 90, so 91 reads entry 1, and a code outside the table gives "&lt;not known&gt;".
        /// </summary>
        private async Task ProcessSocks4ReplyAsync(byte[] reply, bool isRetry)
        {
            if (reply[1] == 90)
            {
                await ContinueConnectAsync();
                return;
            }

            string replyText;
            try
            {
                replyText = reply[1] + ": " + authErrorMessages[reply[1] - 90];
            }
            catch (System.Exception)
            {
                replyText = reply[1] + ": " + "<not known>";
            }

            throw new SshException(118, "Firewall error. " + replyText + ".");
        }

        /// <summary>
        /// Turns the address/port in a proxy reply into a host string. A null firewallPrefix means
        /// there is nothing to parse.
        /// </summary>
        private async Task ProcessProxyAddressAsync(byte[] reply)
        {
            if (firewallPrefix == null)
            {
                await ContinueConnectAsync();
                return;
            }

            int index;
            int port;
            try
            {
                if (firewallPrefix.EndsWith(".", StringComparison.Ordinal))
                {
                    index = 3;
                    firewallPrefix = firewallPrefix + (reply[0] & 0xFF) + "." + (reply[1] & 0xFF) + "." + (reply[2] & 0xFF);
                }
                else
                    if (firewallPrefix.Length == 0)
                {
                    // An empty prefix means the reply is a host name followed by two port bytes.
                    index = reply.Length - 2;
                    firewallPrefix = StringUtil.GetString(reply, 0, index);
                }
                else
                {
                    // Otherwise 15 bytes are appended as colon-separated hex and the port is read
                    // from index 15.
                    for (index = 0; index < 15; index++)
                    {
                        firewallPrefix = firewallPrefix + StringUtil.ToHex(reply[index]);
                        if (index < 14)
                            firewallPrefix = firewallPrefix + ":";
                    }
                }
                // Any index past the end of a short reply lands in the catch and becomes error
                // 118.
                port = ((reply[index] & 0xFF) << 8) | (reply[index + 1] & 0xFF);
            }
            catch (System.Exception)
            {
                throw new SshException(118, "Firewall error. " + StringUtil.ToDisplayString(certBytes) + ".");
            }

            // If no local endpoint is set yet, the address is stored as the local one and the
            // phase goes to 3; otherwise it becomes the remote target and the connect continues.
            if (LocalHostName.Length == 0)
            {
                LocalHostName = firewallPrefix;
                LocalPortNumber = port;
                bytesQueued = 3;
            }
            else
            {
                host = firewallPrefix;
                remotePort = port;
                await ContinueConnectAsync();
            }

            firewallPrefix = null;
        }

        /// <summary>
        /// Clears the parsing prefix and sets transport state 5. With keepOpen, all endpoints are
        /// reset and the connection restarts; otherwise it completes.
        /// </summary>
        private async Task OpenTunnelAsync()
        {
            firewallPrefix = null;
            Transport.SetState(5);
            if (keepOpen)
            {
                LocalHostName = "";
                LocalPortNumber = 0;
                host = "";
                remotePort = 0;
                await RestartAsync();
            }
            else
                await CompleteConnectAsync();
        }
    }
}
