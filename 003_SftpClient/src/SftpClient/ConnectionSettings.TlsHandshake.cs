/*
 * Sets up, runs and tears down the secure layer of a connection. HandshakeAsync builds either a
 * platform SecureChannel or an internal ServerHandshake, configures it, starts TLS on Transport
 * and, given a positive timeout, pumps ProcessAsync until InternalLevel reaches 3 or state
 * changes. ConnectAsync and RelayAsync report how the handshake ended and pass to NegotiateAsync,
 * which sets InternalLevel to 3, the value that wait loop watches. StopSecurityAsync leaves secure
 * mode and shuts down according to effectiveVerifyMode, clearing the isAutoReset flag
 * HandshakeAsync set. SendBufferAsync queues outgoing bytes in sessionCache and writes them in
 * handshakeStep-sized chunks.
 */
using System;
using System.Threading.Tasks;

namespace SftpClient {
  internal partial class ConnectionSettings : CommandSource, IKeyListOps {

    #region Methods

    /// <summary>
    ///  Establishes a secure connection.
    /// </summary>
    private async Task<bool> HandshakeAsync(int TimeoutSeconds) {
      // A true flag selects the internal ServerHandshake and a false one the platform
      // SecureChannel, as the two log messages below report.
      ValidateSslProvider();
      bool flag = UseInternalSecurity();

      isAutoReset = true;
      IAsyncStreamOps securityProtocol = null;

      if (!flag) {
        // The platform path is only allowed on Windows; elsewhere it fails with error 702 before
        // any protocol object exists.
        if (!SessionBase.IsWindows()) {
          throw new SshException(702, string.Concat("Functionality not available on ", PlatformInfo.GetPlatformName(), "."));
        }
        securityProtocol = new SecureChannel(allowWildcards, requireClientCert, GetSessionLifetime(), GetProviderName(), GetMode(), isSniEnabled, priority, useTls13);
        ((SecureChannel)securityProtocol).SetAlpnProtocols(subjectFilter);
        ((SecureChannel)securityProtocol).SetVerificationOptions(certStore2);
        // The platform path keeps context only when it is a CredentialsHandle, so SetCredentials
        // below receives either that or null.
        if (context != null && !(context is CredentialsHandle)) context = null;
        SendMessage("Using platform security API.");
      }
      else {
        securityProtocol = new ServerHandshake(allowWildcards, GetMode());
        ((ServerHandshake)securityProtocol).SetRequireSni(requireSni);
        ((ServerHandshake)securityProtocol).SetSignatureAlgorithms(SignatureAlgorithms);
        ((ServerHandshake)securityProtocol).SetEcdheGroups(ecdheGroups);
        ((ServerHandshake)securityProtocol).SetSignatureSchemes(signatureSchemes);
        ((ServerHandshake)securityProtocol).SetKeyShareGroups(keyShareGroups);
        ((ServerHandshake)securityProtocol).SetPreferredGroups(preferredGroups);
        ((ServerHandshake)securityProtocol).SetSubjectFilter(subjectFilter);
        ((ServerHandshake)securityProtocol).SetClientHello(clientHello);
        ((ServerHandshake)securityProtocol).SetIsServer(isServer);
        ((ServerHandshake)securityProtocol).SetMaxFrameSize(MaxFrameSize);
        ((ServerHandshake)securityProtocol).SetCaBundlePaths(caBundlePaths);
        ((ServerHandshake)securityProtocol).SetIgnoreCertErrors(ignoreCertErrors);
        ((ServerHandshake)securityProtocol).SetServerNameIndication(serverNameIndication);
        ((ServerHandshake)securityProtocol).SetCertStore(certStore2);
        ((ServerHandshake)securityProtocol).SetStrictParsing(strictParsing);
        ((ServerHandshake)securityProtocol).SetRevocationUrl(alpnList);
        ((ServerHandshake)securityProtocol).SetServerCommonName(serverCommonName);
        // The internal path keeps context only when it is a CertificateEntry and otherwise passes
        // null to SetCredentials.
        if (context != null && !(context is CertificateEntry)) context = null;
        SendMessage("Using internal security API.");
      }

      ValidateCipherSuites(flag, HostFilter);

      securityProtocol.SetLogSink(this);
      securityProtocol.SetClientCertificateSource(SslCertificate);
      securityProtocol.SetVerifyCertificate(SupportsRenegotiation());
      securityProtocol.SetCredentials(context);
      securityProtocol.SetStatusCallback(authenticator);
      securityProtocol.SetCertStoreFlags(SecurityFlags);
      // With allowWildcards set, a non-empty proxyUser wins over the remote host; for example, an
      // empty proxyUser gives GetRemoteHost(). Without allowWildcards the local host name is used.
      securityProtocol.SetServerName(allowWildcards ? StringUtil.IsEmpty(proxyUser) ? GetRemoteHost() : proxyUser : GetLocalHost());
      securityProtocol.SetReuseSession(isSniEnabled);
      // The chain-info setting comes from useTls12 on the internal path and from useTls13 on the
      // platform path.
      securityProtocol.SetIncludeChainInfo(flag ? useTls12 : useTls13);

      securityProtocol.SetTargetHost(HostFilter);
      securityProtocol.SetAllowRenegotiation(allowResumption);
      securityProtocol.SetRevocationUrl(alpnList);

      // connect to server
      await Transport.StartTlsAsync(securityProtocol);

      // With a timeout of zero or less the method returns true right after StartTlsAsync, without
      // waiting for the handshake or reading the negotiated ALPN.
      if (TimeoutSeconds > 0) {
        // For example, 30 seconds puts the deadline 30000 ticks past the current count, and each
        // pass below subtracts the time used so far.
        long deadlineTicks = ClockSource.GetTickCount() + TimeoutSeconds * 1000;
        // The state value is captured so that any state change during processing ends the wait.
        int count = state;

        // Each pass hands ProcessAsync only the milliseconds left before the deadline (past it, the
        // negative value makes the wait throw its Timeout error); the loop stops once InternalLevel
        // reaches 3 or state changes.
        while (InternalLevel != 3 && state == count) {
          await ProcessAsync((int)(deadlineTicks - ClockSource.GetTickCount()));
        }

        // State 0 or 3 after the wait counts as a disconnect; a recorded protocol error is thrown
        // first, and only without one is the generic 32000 error raised.
        if (state == 0 || state == 3) {
          // host disconnected
          if (!flag) {
            SecureChannel buffer = (SecureChannel)securityProtocol;
            if (((SessionBase)buffer).GetError() != null) throw ((SessionBase)buffer).GetError();
          }
          else {
            ServerHandshake internalSecurity = (ServerHandshake)securityProtocol;
            if (internalSecurity.LastError != null) throw internalSecurity.LastError;
          }
          throw new SshException(32000, "Remote host disconnected during SSL negotiation.");
        }

        if (!flag) {
          // The negotiated ALPN value is stored in issuerFilter only after a successful wait.
          issuerFilter = ((SecureChannel)securityProtocol).GetNegotiatedAlpn();
        }
        else {
          issuerFilter = ((ServerHandshake)securityProtocol).GetNegotiatedAlpn();
        }
      }

      return true;
    }

    /// <summary>
    ///  Reports that the connection is complete.
    /// </summary>
    private async Task ConnectCompleteAsync() {
      CheckState();

      // The firewall message comes before the remote-host message, and both come before the
      // connected event fires.
      if (HasActiveProxy()) SendReply("Firewall connection complete.", null);
      SendReply("Remote host connection complete.", null);

      await FireConnectedAsync();
    }

    /// <summary>
    ///  Shuts down the secure layer of the connection.
    /// </summary>
    private async Task StopSecurityAsync() {
      try {
        try {
          await ((AsyncConnection)Transport).SetSecureModeAsync(false);

          bool connected = true;
          // The attempt timeout is closeTimeout when timeoutOverride is nonzero, otherwise 20; a
          // positive GetStep() overrides both, so timeoutOverride 0 with GetStep() 5 gives 5.
          int attemptTimeout = timeoutOverride != 0 ? closeTimeout : 20;

          if (GetStep() > 0) {
            attemptTimeout = GetStep();
          }

          // Mode 1 always runs the shutdown. Mode 2 at level 1 moves to level 2, sends CRLF, turns
          // secure mode back on and returns without restoring the session. At level 2 it runs the
          // shutdown. Any other mode or level leaves connected true.
          int retryMode = effectiveVerifyMode;
          switch (retryMode) {
            case 1:
              connected = await ShutdownSecurityAsync(attemptTimeout);
              break;
            case 2:
              int remoteState = InternalLevel;
              switch (remoteState) {
                case 1:
                  InternalLevel = 2;
                  Transport.Send(SessionBase.crlfBytes);
                  await ((AsyncConnection)Transport).SetSecureModeAsync(true);
                  return;
                case 2:
                  connected = await ShutdownSecurityAsync(attemptTimeout);
                  break;
              }
              break;
          }

          // The session is restored only when the shutdown succeeded or was skipped; secure mode
          // then returns to isSecure.
          if (connected) {
            RestoreSession();
            await AuthenticateAsync(null);
            await ((AsyncConnection)Transport).SetSecureModeAsync(isSecure);
          }
        } catch (Exception caughtException) {
          // On any failure the error is recorded and handed to AuthenticateAsync before the
          // transport is closed, and an SshException from that close is ignored.
          SetError(caughtException);
          await AuthenticateAsync(GetError());

          try {
            await Transport.CloseAsync(false, false);
          } catch (SshException) {
          }
        }
      } finally {
        // This runs even on the early return in mode 2, so isAutoReset never stays set after this
        // method.
        isAutoReset = false;
      }
    }

    /// <summary>
    ///  Sends the specified data in chunks.
    /// </summary>
    private async Task SendBufferAsync(byte[] payload, int offset, int length, bool flush) {
      // forceFullHandshake stays true only while this method runs, because the finally block
      // clears it.
      forceFullHandshake = true;
      try {
        if (payload != null && length > 0)
          sessionCache.Append(payload, offset, offset + length);

        // With a positive handshakeStep, only whole chunks are written and the rest stays queued;
        // for example, step 4 with 10 queued bytes writes 4 and 4 and keeps 2. With a step of zero
        // or less, the whole queue goes in one write, and only that write honours flush.
        while (sessionCache.GetLength() >= handshakeStep && sessionCache.GetLength() > 0) {
          if (handshakeStep > 0) {
            byte[] chunk = sessionCache.GetRange(0, handshakeStep);
            sessionCache = sessionCache.Remove(0, handshakeStep);
            // When PreferServerOrder is set, MaxSessionCount is set to the size of each write.
            if (PreferServerOrder)
              MaxSessionCount = chunk.Length;
            await WriteDataAsync(chunk, false);
          }
          else {
            payload = sessionCache.ToArray();
            sessionCache.Clear();
            if (PreferServerOrder)
              MaxSessionCount = payload.Length;
            await WriteDataAsync(payload, flush);
          }
        }
      } finally {
        forceFullHandshake = false;
      }
    }

    /// <summary>
    ///  Resets the connection.
    /// </summary>
    private async Task ResetConnectionAsync() {
      // Resources are released before reconnecting; a failed reconnect raising SshException is
      // ignored.
      Task closeTask = ReleaseResourcesAsync();
      await closeTask;

      try {
        await DoConnectAsync(false, false);
      } catch (SshException) {
      }
    }

    internal async Task ConnectAsync(SshException error, object state, object data) {
      // When called off ownerThread, the arguments are posted to certStore and the method waits
      // for readiness instead of replying here.
      if (ownerThread != null && !ReferenceEquals(Utilities.CurrentThread(), ownerThread)) {
        certStore.Post(error, state, data);
        WaitForReady();
        return;
      }

      // pendingError goes with either reply, and an error is stored before the broken-connection
      // reply.
      if (error != null) {
        SetError(error);
        SendReply("SSL connection broken.", pendingError);
      }
      else {
        SendReply("SSL handshake complete.", pendingError);
      }

      await NegotiateAsync(error, state, data, false);
    }

    /// <summary>
    /// Reports like ConnectAsync, but without the owner-thread check, and passes true for
    /// sendAlert.
    /// </summary>
    internal async Task RelayAsync(SshException error, object state, object data) {
      if (error != null) {
        SetError(error);
        SendReply("SSL connection broken.", pendingError);
      }
      else {
        SendReply("SSL handshake complete.", pendingError);
      }

      await NegotiateAsync(error, state, data, true);
    }

    internal async Task NegotiateAsync(SshException error, object state, object data, bool sendAlert) {
      // With no pending error, reads are enabled and a read starts; otherwise the connection is
      // redone and an SshException is ignored.
      if (pendingError == null) {
        Transport.SetReadEnabled(true);
        await Transport.ReadAsync();
      }
      else {
        try {
          await DoConnectAsync(false, false);
        } catch (SshException) {
        }
      }

      // Authentication runs when state is 2 or an error was given, passing that error, which may
      // be null.
      if (this.state == 2 || error != null) {
        await AuthenticateAsync(error);
      }

      // Level 3 is the value that ends the wait loop in HandshakeAsync.
      InternalLevel = 3;
    }

    private async Task CloseSharedAsync() {
      // The shared-instance flag is set before CloseAsync2 runs.
      UseSharedInstance = true;
      await CloseAsync2();
    }

    #endregion
  }
}
