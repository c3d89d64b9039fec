/*
 * Runs the client side of an SSH-2 connection over SshTransportBase: key exchange, server host key
 * checks, user authentication and channel requests. Connect stores host and port and calls
 * SetConnected(true), whose StartSession starts the transport and then runs AuthenticateUser.
 * Until the transport state reaches 4, DispatchMessage routes incoming packets to
 * HandleKeyExchangeMessage and VerifyDhReply. Settings live in private fields that callers read or
 * write by name through GetOrSetConfig, and events go to the owner when it implements ISshEvents2
 * or ISshChannelEvents. PollEvents turns transport failures into reconnect attempts when
 * AutoReconnect is on, serialized on the izr lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SftpClient {
/// <summary>
/// An instance serves one owner object at a time; SetEventTarget and ClearEventTarget swap the two
/// event interfaces without touching connection state.
/// </summary>
internal class SshClient : SshTransportBase {

  /// <summary>
  /// The four Kernel32 imports serve only AuthenticateWithPageant, which talks to a key agent
  /// through a named memory mapping backed by the paging file (the -1 file handle). Every view and
  /// mapping it opens is released in finally blocks.
  /// </summary>
  [DllImport("Kernel32", EntryPoint = "CreateFileMapping")]
  private static extern nint CreateFileMapping(nint file, uint attributes, uint protect, uint maxSizeHigh, uint maxSizeLow, string name);

  [DllImport("Kernel32", EntryPoint = "MapViewOfFile")]
  private static extern nint MapViewOfFile(nint mapping, uint access, uint offsetHigh, uint offsetLow, uint bytesToMap);

  [DllImport("Kernel32", EntryPoint = "UnmapViewOfFile")]
  private static extern int UnmapViewOfFile(nint view);

  [DllImport("Kernel32", EntryPoint = "CloseHandle")]
  private static extern int CloseHandle(nint handle);

  /// <summary>
  /// FindWindow returns zero when no window with that class and title exists; AuthenticateUser uses
  /// that zero test to decide whether agent-based public key authentication is possible at all.
  /// </summary>
  [DllImport("user32", EntryPoint = "FindWindow")]
  private static extern nint FindWindow(string className, string windowName);


  /// <summary>
  /// SendMessage is synchronous: it returns only after the target window has handled the message.
  /// That is why AuthenticateWithPageant can read the agent's reply from the mapping right after
  /// the call. The struct is passed by reference so its pointer field reaches the target.
  /// </summary>
  [DllImport("user32", EntryPoint = "SendMessage")]
  private static extern nint SendMessage(nint window, int message, nint wParam, ref NativeHandleInfo lParam);


  /// <summary>
  /// When set, VerifyDhReply compares this key's public key object with the server's. The result
  /// replaces the _acceptAnyServerCert default instead of adding to it; only when either side
  /// yields no public key object does the default stand.
  /// </summary>
  private NativeCertificate _acceptServerHostKey = null;
  private bool _acceptAnyServerCert = false;
  /// <summary>
  /// Comma-separated fingerprints accepted without further checks. VerifyDhReply matches them first
  /// in the _fingerprintHashAlgorithm format and then in the other two hash formats, so an entry in
  /// SHA256, SHA1 or MD5 form can match.
  /// </summary>
  private string _acceptedFingerprints = "";
  /// <summary>
  /// Text of a CA key in the three-part, space-separated form ParseSshCertKey expects. A
  /// certificate host key whose CA key matches it is accepted in VerifyDhReply, but only when
  /// ParseCertificate reported the certificate valid.
  /// </summary>
  private string _serverCaKey = "";
  private string _signedCert = "";
  private string _user = "";
  private string _password = "";
  private NativeCertificate _serverHostKey = null;
  private string _passwordPrompt = "";
  /// <summary>
  /// Authentication mode number. Mode 99 selects the custom exchange through OnSshCustomAuth and
  /// mode 5 allows gssapi-with-mic; SetUserAuthMode refuses 5 when the platform check fails.
  /// </summary>
  private int _userAuthMode = 2;
  /// <summary>
  /// When true, AuthenticateUser opens with a request for method "none", whose failure reply lists
  /// the methods the server will take; the server may also answer that request with success at
  /// once.
  /// </summary>
  private bool _useNone = true;
  /// <summary>
  /// When true, each method is marked in AuthenticateUser's tried array after one attempt, so the
  /// method loop does not pick it again.
  /// </summary>
  private bool _doNotRepeatAuthMethods = true;
  private string _kerberosRealm = null;
  private bool _kerberosDelegation = true;
  private bool _allowRejectedSignature = false;
  private int _gssapiMechanisms = 0;
  /// <summary>
  /// Values above zero let PollEvents reconnect after a failure. The value 2 also makes Connect
  /// enable reconnection in its finally block, so a first connect that failed can still be retried.
  /// </summary>
  private int _autoReconnect = 0;
  /// <summary>
  /// Zero or less means no limit: TryReconnect keeps trying, and TryConnect passes -1 as the
  /// remaining count.
  /// </summary>
  private int _maxRetryCount = 0;
  /// <summary>
  /// Seconds between reconnect attempts; TryReconnect multiplies this by 1000 to get the next
  /// allowed time in Unix milliseconds.
  /// </summary>
  private int _retryInterval = 5;
  private string _fingerprintHashAlgorithm = "SHA256";
  /// <summary>
  /// Set only while OnServerAuthentication runs, so the SSHFingerPrint* settings can be read from
  /// inside that event; outside it those reads return an empty string.
  /// </summary>
  private NativeCertificate _currentServerKey = null;
  private long _nextRetryTime = 0;
  private int _retryCount = 0;
  private bool _reconnectEnabled = false;
  /// <summary>
  /// Guards against re-entry while TryReconnect is running; PollEvents also checks it before
  /// starting reconnect handling.
  /// </summary>
  private bool _reconnecting = false;
  /// <summary>
  /// Agent mode: 0 disables the key agent, 1 tries it and moves on to other methods when it fails,
  /// and 2 requires it, so its failure is rethrown from AuthenticateUser.
  /// </summary>
  private int _pageantAuthMode = 0;
  private bool _fallbackKeyboardAuth = false;
  /// <summary>
  /// When true, disconnecting waits while channels remain. _waitForServerDisconnect instead waits
  /// until the connection drops, rather than closing it locally.
  /// </summary>
  private bool _waitForChannelClose = true;
  private bool _waitForServerDisconnect = false;
  /// <summary>
  /// True only during the disconnect branch of SetConnected(false); a finally block resets it.
  /// </summary>
  protected internal bool disconnecting = false;
  private bool _tryAllAuthMethods = false;
  private bool _fallbackPasswordAuth = false;
  /// <summary>
  /// Client GSS token produced by the latest InitGssKeyExchange or SignGssKeyExchange call; it goes
  /// out in the GSS init and continue messages.
  /// </summary>
  byte[] _gssToken = null;
  /// <summary>
  /// Last token received from the server during GSS key exchange. It stays null until a continue or
  /// complete message carries one, and each Authenticate call passes it in.
  /// </summary>
  private byte[] _serverGssToken = null;
  /// <summary>
  /// Replaced by a new instance on each InitGssKeyExchange call; SignGssKeyExchange keeps using
  /// whichever instance the last key exchange left.
  /// </summary>
  private KerberosClient _kerberos = new KerberosClient();
  private ISshEvents2 _sshEvents = null;
  private ISshChannelEvents _channelEvents = null;


  /// <summary>
  /// The owner is checked against each event interface separately, so one object can receive both
  /// kinds of events. The base receives null as its second argument.
  /// </summary>
  public SshClient( object owner, object context ) : base( owner, null, context ) {
    if ( owner is ISshChannelEvents ) {
        this._channelEvents = (ISshChannelEvents)owner;
    }
    if ( owner is ISshEvents2 ) {
        _sshEvents = (ISshEvents2)owner;
    }
    ResetFields();
  }

  /// <summary>
  /// Restores settings to their defaults. _fingerprintHashAlgorithm, _pageantAuthMode and the
  /// fallback, wait and try-all flags are not touched here, so they keep their values across
  /// ResetOnReset.
  /// </summary>
  private void ResetFields() {
    _acceptServerHostKey = null;
    _acceptAnyServerCert = false;
    _acceptedFingerprints = "";
    _serverCaKey = "";
    _signedCert = "";
    this._user = "";
    _password = "";
    this._serverHostKey = null;
    _passwordPrompt = "";
    _userAuthMode = 2;
    _useNone = true;
    _doNotRepeatAuthMethods = true;
    _kerberosRealm = null;
    _kerberosDelegation = true;
    _allowRejectedSignature = false;
    _gssapiMechanisms = 0;
    this._autoReconnect = 0;
    _maxRetryCount = 0;
    this._retryInterval = 5;
    _nextRetryTime = 0;
    _retryCount = 0;
    _reconnectEnabled = false;
    _reconnecting = false;
    // Restores the default client version banner; the ClientSSHVersion setting can replace it
    // until the next reset.
    this.SetLocalVersion( "SSH-2.0-RaldaRix Client 2024" );
    // Preferred group size sent in group exchange requests; the PreferredDHGroupBits setting
    // changes it after normalizing.
    base._dhMinSize = 2048;

  }


  /// <summary>
  /// As in the constructor, each interface is taken only if the owner implements it. A field is not
  /// cleared when the new owner lacks that interface, so an earlier owner's handler stays in place.
  /// </summary>
  public override void SetEventTarget( object owner ) {
    if ( owner is ISshChannelEvents ) {
        this._channelEvents = (ISshChannelEvents)owner;
    }
if ( owner is ISshEvents2 ) {
        _sshEvents = (ISshEvents2)owner;
    }
    base.SetEventTarget( owner );
  }


  /// <summary>
  /// After this the On* methods below stop forwarding to the owner, since each checks its interface
  /// field for null. OnServerAuthentication then leaves the computed accept decision unchanged.
  /// </summary>
  public override void ClearEventTarget() {
    this._channelEvents = null;
_sshEvents = null;
    base.ClearEventTarget();
  }


  /// <summary>
  /// True from the end of a successful AuthenticateUser until OnDisconnected clears it.
  /// </summary>
  public bool IsAuthenticated() {
    return _authenticated;
  }

  public int GetAutoReconnect() {
    return this._autoReconnect;
  }

  public int GetMaxRetryCount() {
    return _maxRetryCount;
  }

  public int GetRetryInterval() {
    return this._retryInterval;
  }

  public NativeCertificate GetAcceptServerHostKey() {
    return _acceptServerHostKey;
  }

  public bool GetAcceptAnyServerCert() {
    return _acceptAnyServerCert;
  }

  public string GetUser() {
    return this._user;
  }

  public string GetPassword() {
    return _password;
  }

  public int GetUserAuthMode() {
    return _userAuthMode;
  }

  public int GetGssapiMechanisms() {
    return _gssapiMechanisms;
  }

  public string GetServerCaKey() {
    return _serverCaKey;
  }

  public void SetAutoReconnect( int value ) {
    this._autoReconnect = value;
  }

  public void SetAcceptServerHostKey( NativeCertificate value ) {
    _acceptServerHostKey = value;
  }

  public void SetAcceptAnyServerCert( bool value ) {
    _acceptAnyServerCert = value;
  }

  public void SetUser( string value ) {
    this._user = value;
  }

  public void SetPassword( string value ) {
    _password = value;
  }

  /// <summary>
  /// Only mode 5 is checked against the platform test; every other value is stored as given. Only 5
  /// and 99 change AuthenticateUser's choices.
  /// </summary>
  public void SetUserAuthMode( int value ) {
    if ( (!ICharsetProvider.W()) && (value == 5) ) {
      throw new EngineException( 702, "GSSAPIWithMic mode is not supported on this operating system." );
    }

    _userAuthMode = value;
  }

  public void SetGssapiMechanisms( int value ) {
    _gssapiMechanisms = value;
  }

  public void SetServerCaKey( string value ) {
    _serverCaKey = value;
    string[] algorithms = this.GetPublicKeyAlgorithmList();
    CertificateList list = new CertificateList();
    if (!StringHelper.AN(value)) list.Add("ssh-rsa-cert-v01@openssh.com");
    for (int index = 0; index < algorithms.Length; index++) {
      string algorithm = algorithms[index];
      if (!StringHelper.hF(algorithm, "ssh-rsa-cert-v01@openssh.com")) list.Add(algorithms[index]);
    }

    algorithms = new string[list.Count];
    for (int index = 0; index < list.Count; index++) algorithms[index] = (string)list[index];
    SetPublicKeyAlgorithmList(algorithms);
  }

  public void SetFingerprintHashAlgorithm( string value ) {
    _fingerprintHashAlgorithm = value;
  }

  public string GetFingerprintHashAlgorithm() {
    return _fingerprintHashAlgorithm;
  }

  /// <summary>
  /// The base is reset first, then this class's fields, so defaults set here, such as _dhMinSize,
  /// win over whatever the base reset leaves.
  /// </summary>
  public override void ResetOnReset() {
    base.ResetOnReset();
    ResetFields();
  }

  /// <summary>
  /// Hook called with the izr lock held, after TryConnect has reconnected successfully.
  /// </summary>
  protected internal virtual void OnKeysReady() {
  }

  /// <summary>
  /// Hook called when a reconnect attempt fails and leaves the client disconnected. The attempt
  /// number starts at 1, and remaining is -1 when retries are unlimited.
  /// </summary>
  protected internal virtual void OnReconnectError( int code, string message, int attempt, int remaining ) {
  }

  /// <summary>
  /// Makes one reconnect attempt. The CheckReconnect hook may cancel it; otherwise
  /// SetConnected(true) runs under izr. A failure is reported through OnError and OnReconnectError
  /// and rethrown wrapped, which is how TryReconnect counts it.
  /// </summary>
  protected internal virtual void TryConnect() {
    if (IsConnected()) return;
    bool[] cancel = new bool[1];
    // Counts the attempts left after this one. With MaxRetryCount 3 and _retryCount 1, this is
    // attempt 2 and remaining is 3 - 1 - 1 = 1; with MaxRetryCount 0 it is -1.
    int remaining = this.GetMaxRetryCount() <= 0 ? -1 : this.GetMaxRetryCount() - _retryCount - 1;
    CheckReconnect(base.GetSshHost(), base.GetSshPort(), _retryCount + 1, remaining, this.GetMaxRetryCount(), GetRetryInterval(), 0, 0, cancel);
    if (cancel[0]) {
      // A cancel stops reconnection entirely. TryConnect then returns normally, so TryReconnect
      // treats it like a success and resets the count.
      _reconnectEnabled = false;
    } else {
      lock (izr) {
        try {
          SetConnected(true);
          // The count reset and OnKeysReady depend on IsConnected, not merely on SetConnected
          // returning.
          if (IsConnected()) {
            _retryCount = 0;
            OnKeysReady();
          }
        } catch (Exception ex) {
          // Errors are reported only when the attempt left the client disconnected; the exception
          // is rethrown either way.
          if (!IsConnected()) {
            OnError(EngineException.k(ex), EngineException.e(ex));
            OnReconnectError(EngineException.k(ex), EngineException.e(ex), _retryCount + 1, remaining);
          }
          throw new EngineException(ex);
        }
      }
    }
  }

  /// <summary>
  /// Called from PollEvents on every poll while reconnection is enabled. It tries at most once per
  /// _retryInterval, because the finally block always moves _nextRetryTime forward, even after a
  /// successful attempt.
  /// </summary>
  protected internal virtual void TryReconnect() {
    if (_reconnecting) return;
    // Runs while retries are unlimited or while fewer than MaxRetryCount failures have been
    // counted. A failed attempt raises _retryCount and a successful one resets it.
    if ((this.GetMaxRetryCount() <= 0) || (_retryCount < this.GetMaxRetryCount())) {
      if (!(StreamUtil.CurrentUnixMilliseconds() < _nextRetryTime)) {
        try {
          _reconnecting = true;
          TryConnect();
          _retryCount = 0;
        } catch (Exception ex) {
          _retryCount++;
          if (ex is EngineException) {
            // An exception whose S() value is 301 ends reconnection at once and clears the count,
            // so the MaxRetryCount message below is not reached.
            if (((EngineException)ex).S() == 301) {
              _reconnectEnabled = false;
              _retryCount = 0;
            }
          }
        } finally {
          // With MaxRetryCount 3, the third consecutive failure makes _retryCount 3, so 3 < 3 is
          // false. Reconnection is then switched off, and error 1037 is reported if the client is
          // still disconnected.
          if (_reconnectEnabled && (this.GetMaxRetryCount() > 0) && !(_retryCount < this.GetMaxRetryCount())) {
            _reconnectEnabled = false;
            if (!IsConnected()) {
              OnError(1037, "Reconnection attempts stopped. MaxRetryCount reached.");
            }
          }
          // Example: with the default interval of 5 and a current time of 1,000,000 ms, the next
          // attempt may start at 1,005,000 ms. This also runs when TryConnect returned at once
          // because the client was connected, so routine polls keep pushing the time forward.
          _nextRetryTime = StreamUtil.CurrentUnixMilliseconds() + (this._retryInterval*1000);
          _reconnecting = false;
        }
      }
    }
  }

  /// <summary>
  /// Wraps the base poll so a failure can turn into a reconnect instead of an exception. With
  /// reconnection active, the error goes to OnError, BeginBlockingCall runs, and TryReconnect runs
  /// under izr. That last step also runs on polls with no error, where TryConnect returns at once
  /// while still connected.
  /// </summary>
  internal override void PollEvents( int timeout ) {
    Exception error = null;
    try {
      base.PollEvents( timeout );
    } catch ( Exception ex ) {
      error = ex;
    }

    if (!_reconnecting && _reconnectEnabled && (this.GetAutoReconnect() > 0)) {
      if (error != null) {
        OnError(EngineException.k(error), EngineException.e(error));
        BeginBlockingCall();
      }

      lock (izr) {
        TryReconnect();
      }
    } else {
      // Without reconnection, failures reach the caller wrapped in EngineException.
      if (error != null) {
        throw new EngineException(error);
      }
    }
  }

  /// <summary>
  /// Handles settings by name. In each branch, when request.U() is true the current value is
  /// returned; otherwise a new value is stored and the method returns an empty string. Names not
  /// matched here, and matched names used in a way their branch does not accept, pass on through
  /// the later tests to the base.
  /// </summary>
  protected internal override string GetOrSetConfig( ChannelRequest request ) {
    if ( request.a( "UseNone" ) ) {
      if ( request.U() ) {
          return _useNone.ToString() ?? "";
      } else {
          _useNone = request.D();
      }
    }
    else if ( request.a( "AcceptAnyServerCert" ) || request.a( "SSHAcceptAnyServerHostKey" ) ) {
      if ( request.U() ) {
          return GetAcceptAnyServerCert().ToString() ?? "";
      } else {
          SetAcceptAnyServerCert( request.D() );
      }
    }
    else if ( request.a( "SSHAcceptServerHostKeyFingerPrint" ) ) {
      if ( request.U() ) {
          return _acceptedFingerprints;
      } else {
          // The list is stored as given; it is only split into separate fingerprints when
          // VerifyDhReply runs.
          _acceptedFingerprints = request.P();
      }
    }
    else if ( request.a( "SSHAcceptServerCAKey" ) ) {
      if ( request.U() ) {
          return this.GetServerCaKey();
      } else {
          // Goes through SetServerCaKey, so the public key algorithm list is rebuilt as well.
          this.SetServerCaKey( request.P() );
      }
    }
    else if ( request.a( "DoNotRepeatAuthMethods" ) ) {
      if ( request.U() ) {
          return _doNotRepeatAuthMethods.ToString() ?? "";
      } else {
          _doNotRepeatAuthMethods = request.D();
      }
    }
    else if ( request.a( "ClientSSHVersion" ) || request.a( "ClientSSHVersionString" ) ) {
      if ( request.U() ) {
          return this.GetLocalVersion();
      } else {
          this.SetLocalVersion( request.P() );
      }
    }
    else if ( ( request.a( "ServerSSHVersion" ) || request.a( "ServerSSHVersionString" ) ) && request.U() ) {
          return this.ReadBanner();
    }
    else if ( request.a( "KerberosRealm" ) ) {
      if ( request.U() ) {
          return _kerberosRealm;
      } else {
          _kerberosRealm = request.I();
      }
    }
    else if ( request.a( "KerberosDelegation" ) ) {
      if ( request.U() ) {
          return _kerberosDelegation.ToString() ?? "";
      } else {
          _kerberosDelegation = request.D();
      }
    }
    else if ( request.a( "GSSAPIMechanisms" ) ) {
      if ( request.U() ) {
          return GetGssapiMechanisms().ToString() ?? "";
      } else {
          this.SetGssapiMechanisms( request.V() );
      }
    }
    else if ( request.a( "KerberosCacheCredentials" ) ) {
      // The Kerberos cache settings go through static KerberosClient methods rather than this
      // instance's clients. Unlike most branches, they throw 702 on an unsupported platform even
      // for a read.
      if (!ICharsetProvider.W()) throw new EngineException(702, "KerberosCacheCredentials is not supported on this operating system.");

      if ( request.U() ) {
          return KerberosClient.GetCacheCredentials().ToString() ?? "";
      } else {
          KerberosClient.SetCacheCredentials( request.D() );
      }
    }
    else if ( request.a( "KerberosCacheExpiration" ) ) {
      if (!ICharsetProvider.W()) throw new EngineException(702, "KerberosCacheExpiration is not supported on this operating system.");

      if ( request.U() ) {
          return KerberosClient.GetCredentialExpiration().ToString() ?? "";
      } else {
          KerberosClient.SetCredentialExpiration( request.V() );
      }
    }
    else if ( request.a( "KerberosReleaseCachedCredentials" ) ) {
      // Runs the release for both read and write requests and returns an empty string.
      if (!ICharsetProvider.W()) throw new EngineException(702, "KerberosReleaseCachedCredentials is not supported on this operating system.");
      KerberosClient.ReleaseCachedCredentials();
    }
    else if ( request.a( "PreferredDHGroupBits" ) ) {
      if ( request.U() ) {
          return _dhMinSize.ToString() ?? "";
      } else {
          // Normalized before storing. SendGroupExchangeRequest sends this as the preferred size
          // and, with ICharsetProvider.izj set, refuses values above 4096.
          base._dhMinSize = SshAlgorithms.NormalizeKeySize( request.V() );
      }
    }
    else if ( request.a( "MaxDHGroupBits" ) ) {
      if ( request.U() ) {
          return _dhMaxSize.ToString() ?? "";
      } else {
          base._dhMaxSize = SshAlgorithms.NormalizeMaxKeySize( request.V() );
      }
    }
    else if ( request.a( "AllowRejectedSignature" ) ) {
      if ( request.U() ) {
          return _allowRejectedSignature.ToString() ?? "";
      } else {
          _allowRejectedSignature = request.D();
      }
    }
    else if ( request.a( "UpdateTerminalSize" ) && !request.U() ) {
        // Write-only. The value holds four comma-separated parts: channel id, width, height, and a
        // pixel flag tested against "true" with h, where a result of 0 means pixels. For example,
        // "0,80,24,false" resizes channel 0 to 80 by 24 character cells. Any other part count is
        // ignored without error.
        string[] parts = StringHelper.hh( request.P(), "," );
        if ( parts.Length == 4 ) {
          SendWindowChange( GetChannel(parts[0]), (int)StringHelper.AR( parts[1] ), (int)StringHelper.AR( parts[2] ), ( h( parts[3], "true" ) ) == 0 );
        }
    }
    else if ( request.a( "SignedSSHCert" ) ) {
      if ( request.U() ) {
          return _signedCert ?? "";
      } else {
          _signedCert = request.P();
      }
    }
    else if ( request.a( "SSHPubKeyAuthSigAlgorithms" ) ) {
      if ( request.U() ) {
          return base.GetSignatureAlgorithms();
      } else {
          this.SetSignatureAlgorithms( request.P() );
      }
    }
    else if ( request.a( "PasswordPrompt" ) ) {
        // Pattern that WildcardMatcher compares with each lowercased keyboard-interactive prompt;
        // a match pre-fills the stored password as the answer.
        if ( request.U() ) return ( _passwordPrompt );
        _passwordPrompt = request.P();
    }
    else if ( request.a( "AutoReconnect") ) {
      if (request.U()) {
          return this._autoReconnect.ToString() ?? "";
      } else {
          this._autoReconnect = request.V();
      }
    }
    else if ( request.a( "MaxRetryCount" )) {
      if (request.U()) {
          return _maxRetryCount.ToString() ?? "";
      } else {
          _maxRetryCount = request.V();
      }
    }
    else if ( request.a( "RetryInterval" ) ) {
      if (request.U()) {
          return this._retryInterval.ToString() ?? "";
      } else {
          this._retryInterval = request.V();
      }
    }
    else if ( request.a( "SSHFingerprintHashAlgorithm" ) ) {
      if (request.U()) {
          return GetFingerprintHashAlgorithm();
      } else {
          SetFingerprintHashAlgorithm( request.P() );
      }
    }
    else if ( request.a( "EnablePageantAuth" ) ) {
      if (request.U()) {
          return _pageantAuthMode.ToString() ?? "";
      } else {
       // Only nonzero modes need platform support, so turning the agent off always succeeds.
       if (!ICharsetProvider.W() && request.V() != 0) throw new EngineException(702, "EnablePageantAuth is not supported on this operating system.");
          _pageantAuthMode = request.V();
      }
    }
    else if ( request.a( "FallbackKeyboardAuth" ) ) {
      if (request.U()) {
          return _fallbackKeyboardAuth.ToString() ?? "";
      } else {
          _fallbackKeyboardAuth = request.D();
      }
    }
    else if ( request.a( "FallbackPasswordAuth" ) ) {
      if (request.U()) {
          return _fallbackPasswordAuth.ToString() ?? "";
      } else {
          _fallbackPasswordAuth = request.D();
      }
    }
    else if ( request.a( "WaitForServerDisconnect" ) ) {
      if (request.U()) {
          return _waitForServerDisconnect.ToString() ?? "";
      } else {
          _waitForServerDisconnect = request.D();
      }
    }
    else if ( request.a( "WaitForChannelClose" ) ) {
      if (request.U()) {
          return _waitForChannelClose.ToString() ?? "";
      } else {
          _waitForChannelClose = request.D();
      }
    }
    else if ( request.a( "TryAllAvailableAuthMethods" ) ) {
      if (request.U()) return _tryAllAuthMethods.ToString() ?? "";
      _tryAllAuthMethods = request.D();
    }
    else if ( request.a( "SSHFingerPrintMD5" ) && request.U() ) {
        if ( _currentServerKey != null ) {
          return _currentServerKey.GetFingerprint( "MD5" );
        }
      }
      else if ( request.a( "SSHFingerPrintSHA1" ) && request.U() ) {
        if ( _currentServerKey != null ) {
          return _currentServerKey.GetFingerprint( "SHA1" );
        }
      }
      else if ( request.a( "SSHFingerPrintSHA256" ) && request.U() ) {
        if ( _currentServerKey != null ) {
          return _currentServerKey.GetFingerprint( "SHA256" );
        }
      }
      else if ( request.a( "SendExtInfoC" ) ) {
        // Reads or sets the base flag _canAcceptData under the name SendExtInfoC.
        if (request.U()) return _canAcceptData.ToString() ?? "";
        _canAcceptData = request.D();
    }
    else {
      return base.GetOrSetConfig(request);
    }

    return "";
  }


  /// <summary>
  /// Host and port are stored before SetConnected(true) starts the session. The finally block runs
  /// even when connecting throws. With AutoReconnect 2 it enables reconnection, so PollEvents can
  /// retry a connection that never succeeded, and PopThread and OnAfterConnect always run.
  /// </summary>
  public virtual void Connect( string host, int port ) {
    lock ( izr ) {
      try {
        this.SetSshHost(host);
        base.SetSshPort(port);
        SetConnected(true);
      } finally {
        if (this.GetAutoReconnect() == 2) {
          _reconnectEnabled = true;
        }
        PopThread();
        OnAfterConnect();
      }
    }
  }


  /// <summary>
  /// Connecting throws 104 if a connection already exists, and disconnecting does nothing when none
  /// exists. Both directions hold the izr lock.
  /// </summary>
  public override void SetConnected( bool connect ) {
    lock ( izr ) {
      if ( connect ) {
        if ( IsConnected() ) {
          string message = "Already connected. If you want to reconnect, close the current connection first.";
          throw new EngineException( 104, message );
        }

        try {
          // _reconnectEnabled is set only after StartSession returns, and StartSession includes
          // user authentication.
          this.StartSession();
          _reconnectEnabled = true;
        } catch ( Exception ex ) {
          // base.SetConnected(false) runs before the exception is examined. An EngineException
          // whose S() value is 1200 restarts the whole connect by calling this method again. Any
          // other EngineException is rethrown wrapped, and a non-engine exception becomes error
          // 1036 with its message prefixed.
          base.SetConnected( false );

          if ( ex is EngineException ) {
            if ( connect && ((EngineException)ex).S() == 1200 ) {
              SetConnected( true );
              return;
            } else {
              throw new EngineException(ex);
            }
          } else {
            string message = "SSH connection failed: " + EngineException.e(ex);
            throw new EngineException( ex, 1036, message );
          }
        }
      } else {
        if ( IsConnected() ) {
          // Reconnection is switched off first, so the connection loss this disconnect causes is
          // not retried by PollEvents.
          OnBeforeDisconnect();
          _reconnectEnabled = false;
          disconnecting = true;

          try {
            Hashtable channels = GetChannels();

            IEnumerator keys = ThreadHelper.P( channels );
            while ( keys.MoveNext() ) {
              string key = (string)keys.Current;
              // Each channel is closed on its own, and an error on one channel is ignored so the
              // rest still get their close.
              try {
                ( (SshChannel3)ThreadHelper.f( channels, key ) ).SendClose();
              } catch ( Exception ) {
              }
            }

            // Disconnect reason 11 with the description "logoff" is sent only after every channel
            // has been sent its close.
            SendDisconnect( 11, "logoff" );

            // The current thread is attached only when SynchronizeEvents is set and a wait flag is
            // on, and PopThread later balances that attach. The wait loops themselves depend only
            // on the two flags.
            bool waitForClose = ( SynchronizeEvents && ( _waitForChannelClose || _waitForServerDisconnect ) );
            try {
              if ( waitForClose )
                base.AttachCurrentThread();

              if ( _waitForChannelClose ) {
                // WaitUntilDeadline is called on this object cast to RecordingSession, so the
                // instance must be one at run time or the cast throws InvalidCastException. The
                // loop ends when the connection drops or ThreadHelper.S reports no channels.
                while ( IsConnected() && ThreadHelper.S( (IDictionary)channels ) > 0 )
                  ( (RecordingSession)this ).WaitUntilDeadline();
              }
            } finally {
              // The channel table is cleared whether or not the wait finished. With
              // _waitForServerDisconnect the method waits for the server to drop the connection;
              // otherwise the base closes it here.
              channels.Clear();

              if ( _waitForServerDisconnect ) {
                while ( IsConnected() )
                  ( (RecordingSession)this ).WaitUntilDeadline();
              } else {
                base.SetConnected( false );
              }

              if ( waitForClose ) PopThread();
            }

          } finally {
            disconnecting = false;
          }
        }
      }
    }
  }

  private void OnBeforeDisconnect() {
    
  }

  /// <summary>
  /// Clearing _serverHostKey makes the first key exchange of this session go through the full
  /// acceptance checks in VerifyDhReply; later rekeys compare against the key stored then.
  /// Authentication for ssh-connection runs inside session start, so SetConnected(true) returns
  /// only after it succeeds.
  /// </summary>
  protected internal override void StartSession() {
    BeginBlockingCall();
    this._serverHostKey = null;

    this.SetEol( ICharsetProvider.CrLf );
    SetSingleLineMode( true );
    base.ChangeConnection( true, true );
    base.StartSession();
    AuthenticateUser( "ssh-connection" );
    PopThread();
  }

  private void OnAfterConnect() {
   
  }

  public virtual void Disconnect() {
    SetConnected( false );
  }

  /// <summary>
  /// Starts a new key exchange on the open connection; VerifyDhReply then requires the same host
  /// key as the first exchange.
  /// </summary>
  public void Refresh() {
    this.StartKeyExchange();
  }

  /// <summary>
  /// Returns the channel's GetLocalWindowSize value as a string, the same value this class uses as
  /// the channel id in log messages and channel events.
  /// </summary>
  public string OpenChannelAndGetId( string channelType ) {
    SshChannel3 channel = this.OpenChannelWithParams( channelType, null );
    return channel.GetLocalWindowSize().ToString() ?? "";
  }

  public string OpenChannelWithArgs( string host, int port, string originHost, int originPort ) {
    SshChannel3 channel = OpenDirectTcpIp( host, port, originHost, originPort );
    return channel.GetLocalWindowSize().ToString() ?? "";
  }

  /// <summary>
  /// The channel id string is resolved through GetChannel before the pty request is sent.
  /// </summary>
  public void OpenTerminal( string channelId, string terminalType, int width, int height, bool usePixels, string modes ) {
    RequestPtyForChannel( GetChannel( channelId ), terminalType, width, height, usePixels, modes );
  }

  public void StartService( string channelId, string service, string parameter ) {
    StartChannelService( GetChannel( channelId ), service, parameter );
  }

  protected internal override void ApplyDefaultPort() {
    SetRemotePort( 22 );
  }

  protected internal override string NegotiateAlgorithm( string[] clientAlgorithms, string[] serverAlgorithms ) {
    return SshTransportBase.FindCommonAlgorithm( clientAlgorithms, serverAlgorithms );
  }

  /// <summary>
  /// SetDhGroupPublic keeps the client's DH public value, which HandleGroupExchangeGroup sends.
  /// SetDhGroupParams keeps the server's value, which SendKeyExchangeReply raises to the private
  /// value.
  /// </summary>
  public override void SetDhGroupPublic( ValueItem value ) {
    _dhClientPublic = value;
  }

  public override void SetDhGroupParams( ValueItem value ) {
    _dhServerPublic = value;
  }

  /// <summary>
  /// SetEcdhPublicKey holds the client's own ECDH public value in _gssEcdhPrivate, read back by
  /// ProcessKeyExchangeInit for GSS-ECDH. SetExchangeHash holds the server's ECDH value in
  /// _gssEcdhPublic, used as the peer key in SendKeyExchangeReply.
  /// </summary>
  public override void SetEcdhPublicKey( byte[] value ) {
    _gssEcdhPrivate = value;
  }

  public override void SetExchangeHash( byte[] value ) {
    _gssEcdhPublic = value;
  }

  /// <summary>
  /// Computes the shared secret from the server's value. ECDH and GSS-ECDH exchanges use an ECDH
  /// agreement; the others use modular exponentiation with the private value, prime and generator.
  /// A failure is reported through OnError as 1038 or 1034 instead of being thrown.
  /// </summary>
  public override void SendKeyExchangeReply() {
    if ( ( SshAlgorithms.IsEcdhAlgorithm( base.KexAlgorithm ) || SshAlgorithms.IsGssEcdhAlgorithm( base.KexAlgorithm ) ) ) {
      byte[] secret = null;
      try {
        // The server's public value is wrapped in a CipherKey carrying the local key's curve id
        // (iva), so both sides of the agreement use one curve.
        secret = CryptoDispatcher.DeriveAgreementSecret( _ecdhKey, new CipherKey( _ecdhKey.iva, _gssEcdhPublic ) );
      } catch ( Exception ex ) {
        OnError(1038, EngineException.e( ex ));
      }
      _sharedSecret = new ValueItem( 1, secret );
    } else {
      try {
        _sharedSecret = CryptoDispatcher.ComputeModularPower( _dhServerPublic, base._dhPrivateValue, _dhPrime, _dhGenerator );
      } catch ( Exception ex ) {
        OnError(1034, EngineException.e( ex ));
      }
    }
}

/// <summary>
/// The banner setters and the two init cookie setters only store values in base fields. ReadBanner
/// returns the server's banner, and the ServerSSHVersion setting reads it.
/// </summary>
public override void SendVersionString( string value ) {
    _localVersionBanner = value;
  }

  public override void ReceiveVersionString( string value ) {
    _remoteVersionBanner=  value;
  }

  public override string ReadBanner() {
    return _remoteVersionBanner;
  }

  public override void SendKeyExchangeInit( byte[] value ) {
    _clientKexInitCookie = value;
  }



  public override void ReceiveKeyExchangeInit( byte[] value ) {
    _serverKexInitCookie = value;
  }

  /// <summary>
  /// After the base handles the server's key exchange init, the branch on the negotiated algorithm
  /// sends the client's first message. Group exchange sends a group request, ECDH an ECDH init, and
  /// GSS a message 30 carrying a token and a public value; everything else sends a plain DH message
  /// 30.
  /// </summary>
  protected internal override void ProcessKeyExchangeInit( ByteReader packet ) {
    base.ProcessKeyExchangeInit( packet );
    if ( SshAlgorithms.IsGexAlgorithm( base.KexAlgorithm ) ) {
      SendGroupExchangeRequest();
    } else if ( SshAlgorithms.IsEcdhAlgorithm( base.KexAlgorithm ) ) {
      SendEcdhInit();
    } else if ( SshAlgorithms.IsGssAlgorithm( base.KexAlgorithm ) ) {
      // For GSS-ECDH, SendEcdhInit computes the key pair but does not send it, because the value
      // travels in this GSS message together with the token.
      byte[] publicKey = ICharsetProvider.izg;
      if ( SshAlgorithms.IsGssEcdhAlgorithm( base.KexAlgorithm ) ) {
        SendEcdhInit();
        publicKey = _gssEcdhPrivate;
      } else {
        GenerateDhKeyPair();
        publicKey = GetDhClientPublic().W();
      }

      // InitGssKeyExchange must run before the packet is built, since it sets _gssToken.
      InitGssKeyExchange();
      packet = SshTransportBase.CreateMessage( 30 );
      packet.VQ( _gssToken );
      packet.VQ( publicKey );
      SendPacket( packet, true );

    } else {
      GenerateDhKeyPair();
      LogInfo( "Sending Diffie-Hellman key exchange initialization request." );

      packet = SshTransportBase.CreateMessage( 30 );
      packet.VQ( GetDhClientPublic().W() );
      SendPacket( packet, true );
    }
  }

  /// <summary>
  /// The request lists minimum, preferred and maximum group sizes in that order. The minimum is a
  /// fixed 1024, the preferred size is _dhMinSize (2048 by default), and the maximum is _dhMaxSize.
  /// </summary>
  protected internal void SendGroupExchangeRequest() {
    LogInfo( "Sending Diffie-Hellman Group key exchange initialization request." );
    if ( ICharsetProvider.izj && base._dhMinSize > 4096 ) {
      throw new EngineException( 1034, "The DH key size should less than or equal to 4096 bits." );
    }

    ByteReader packet = SshTransportBase.CreateMessage( 34 );
    packet.Vp( 1024 );
    packet.Vp( base._dhMinSize );
    packet.Vp( base._dhMaxSize );

    SendPacket( packet, true );
  }

  /// <summary>
  /// Picks the curve id and exchange hash from the algorithm name. nistp256 and its GSS form use id
  /// 0 with SHA256, nistp384 uses id 1 with SHA384, nistp521 id 2 with SHA512, and the curve25519
  /// forms id 5 with SHA256. The public value is stored through SetEcdhPublicKey and sent as
  /// message 30 only for non-GSS exchanges.
  /// </summary>
  protected internal void SendEcdhInit() {
    LogInfo( "Sending ECDH key exchange initialization request." );
    try {
      ByteReader packet = SshTransportBase.CreateMessage( 30 );
      if ( base.KexAlgorithm.Equals( "ecdh-sha2-nistp256" ) || base.KexAlgorithm.Equals( SshAlgorithms.GssNistp256Sha256 ) ) {
        _ecdhKey = CryptoDispatcher.GenerateEdDsaKeyParameters( 0 );
        _exchangeHashDigest.BeginHash( "SHA256" );
      } else if ( base.KexAlgorithm.Equals( "ecdh-sha2-nistp384" ) ) {
        _ecdhKey = CryptoDispatcher.GenerateEdDsaKeyParameters( 1 );
        _exchangeHashDigest.BeginHash( "SHA384" );
      } else if ( base.KexAlgorithm.Equals( "ecdh-sha2-nistp521" ) ) {
        _ecdhKey = CryptoDispatcher.GenerateEdDsaKeyParameters( 2 );
        _exchangeHashDigest.BeginHash( "SHA512" );
      } else if ( base.KexAlgorithm.Equals( "curve25519-sha256" ) || base.KexAlgorithm.Equals( "curve25519-sha256@libssh.org" ) || base.KexAlgorithm.Equals( SshAlgorithms.GssCurve25519Sha256 ) ) {
        _ecdhKey = CryptoDispatcher.GenerateEdDsaKeyParameters( 5 );
        _exchangeHashDigest.BeginHash( "SHA256" );
      }

      byte[] publicKey = ICharsetProvider.izg;
      // Curve25519 keys take the G field as the public value; the NIST curves use dB(false).
      if ( base.KexAlgorithm.Equals( "curve25519-sha256" ) || base.KexAlgorithm.Equals( "curve25519-sha256@libssh.org" ) || base.KexAlgorithm.Equals( SshAlgorithms.GssCurve25519Sha256 ) ) {
        publicKey = _ecdhKey.G;
      } else {
        publicKey = _ecdhKey.dB( false );
      }

      SetEcdhPublicKey( publicKey );
      if ( !SshAlgorithms.IsGssAlgorithm( base.KexAlgorithm ) ) {
        packet.VQ( publicKey );
        SendPacket( packet, true );
      }
    } catch ( System.Security.Cryptography.CryptographicException ex ) {
      throw new EngineException( 1038, EngineException.e( ex ) );
    }
  }

  /// <summary>
  /// Handles the server's group message. It reads prime and generator and sizes the key pair from
  /// the prime's L() value. It starts SHA256 for the SHA256 group exchange algorithm and SHA1
  /// otherwise, then answers with the client's public value in message 32. The caller moves the
  /// state from 1 to 2 afterwards.
  /// </summary>
  protected internal void HandleGroupExchangeGroup( ByteReader packet ) {
    _dhPrime = new ValueItem( 1, packet.AA() );
    _dhGenerator = new ValueItem( 1, packet.AA() );
    int bits = _dhPrime.L();
    try {
      if ( base.KexAlgorithm.Equals( SshAlgorithms.DhGexSha256 ) ) {
        _exchangeHashDigest.BeginHash( "SHA256" );
      } else {
        _exchangeHashDigest.BeginHash( "SHA1" );
      }

      ValueItem[] keyPair = CryptoDispatcher.GenerateBlindingPair( _dhGenerator, _dhPrime, bits );
      base._dhPrivateValue = keyPair[0];
      SetDhGroupPublic( keyPair[1] );
    } catch ( System.Security.Cryptography.CryptographicException ex ) {
      string message = "Cannot set diffie-hellman group: " + EngineException.e( ex );
      throw new EngineException( 1034, message );
    }

    LogInfo( "Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + bits.ToString() + " bits." );
    packet = SshTransportBase.CreateMessage( 32 );
    packet.VQ( _dhClientPublic.W() );
    SendPacket( packet, true );
  }

  /// <summary>
  /// Checks the server's key exchange reply. The host key blob is cached and turned into a
  /// NativeCertificate in one of three ways. On the session's first exchange the key is accepted or
  /// rejected; on later ones it must equal the first. The server's exchange value and signature are
  /// then read, the exchange hash computed, the signature verified over it, and keys derived.
  /// </summary>
  protected internal void VerifyDhReply( ByteReader packet ) {
    LogInfo( "Verifying server's Diffie-Hellman key exchange response." );
    byte[] hostKeyBlob = packet.AA();

    SetHostKeyBlobCache( hostKeyBlob );

    byte[] caKey = ICharsetProvider.izg;
    bool certValid = false;
    string subject = "";
    string issuer = "";
    NativeCertificate hostKey = null;

    // An RSA certificate is parsed by ParseCertificate, which gives the plain RSA key, the CA key
    // and a validity result. Other certificate algorithms supply subject and issuer for the event,
    // and plain keys are wrapped directly.
    if ( StringHelper.hF( base.ServerHostKeyAlgorithm, "ssh-rsa-cert-v01@openssh.com" ) ) {
      Hashtable certInfo = ParseCertificate( hostKeyBlob );
      hostKey = new NativeCertificate( 10, (byte[])( ThreadHelper.f( certInfo, "HostKey" ) ), "", "" );
      caKey = (byte[])( ThreadHelper.f( certInfo, "CAKey" ) );
      certValid = StringHelper.hF( "True", (string)( ThreadHelper.f( certInfo, "Result" ) ) );
    } else if ( SshTransportBase.IsCertificateAlgorithm( base.ServerHostKeyAlgorithm ) ) {
      hostKey = new NativeCertificate( hostKeyBlob );
      subject = hostKey.GetSubject();
      issuer = hostKey.GetIssuer();
    } else {
      hostKey = new NativeCertificate( 10, hostKeyBlob, "", "" );
    }

    // Acceptance starts from _acceptAnyServerCert. A configured trusted key replaces that default
    // with the result of the key comparison, and a fingerprint or CA match can then still turn
    // acceptance on.
    if ( _serverHostKey == null ) {
      _serverHostKey = hostKey;
      bool[] accept = new bool[] { _acceptAnyServerCert };
      if ( _acceptServerHostKey != null ) {
        IValueWriterBase trustedKey = _acceptServerHostKey.GetPublicKeyObject();
        IValueWriterBase serverKey = _serverHostKey.GetPublicKeyObject();
        if ( ( trustedKey != null ) && ( serverKey != null ) ) {
          accept[0] = trustedKey.Equals( serverKey );
        }
      }

      string fingerprint = _serverHostKey.GetFingerprint( GetFingerprintHashAlgorithm() );
      if ( ( _acceptedFingerprints != null ) && ( _acceptedFingerprints.Length > 0 ) ) {
        string[] fingerprints = StringHelper.f( _acceptedFingerprints, ",", true, false );
        if ( ( fingerprints != null ) && ( fingerprints.Length != 0 ) ) {
          // The loops stop at the first match. Example: with hash algorithm SHA256 and a list
          // holding only the key's MD5 fingerprint, this first loop fails. The next loop skips
          // SHA256, tries SHA1 without a match, then matches MD5 and stops.
          for ( int index = 0; !accept[0] && ( index < fingerprints.Length ); index++ ) {
            accept[0] |= StringHelper.hF( fingerprint, fingerprints[index] );
          }

          if ( !accept[0] ) {
            string[] hashAlgorithms = new string[] { "SHA256", "SHA1", "MD5" };
            for ( int algIndex = 0; algIndex < hashAlgorithms.Length; algIndex++ ) {
              if ( StringHelper.hF( hashAlgorithms[algIndex], GetFingerprintHashAlgorithm() ) )
                continue;

              string otherFingerprint = _serverHostKey.GetFingerprint( hashAlgorithms[algIndex] );
              for ( int fpIndex = 0; !accept[0] && ( fpIndex < fingerprints.Length ); fpIndex++ ) {
                accept[0] |= StringHelper.hF( otherFingerprint, fingerprints[fpIndex] );
              }

              if (accept[0]) {
                break;
              }
            }
          }
        }
      }

      // The CA path needs a valid certificate, a CA key taken from it, and a configured
      // _serverCaKey matching that key.
      if ( ( ! accept[0] ) && certValid && ( caKey.Length != 0 ) && ( ! StringHelper.AN( _serverCaKey ) ) ) {
        if ( StringHelper.M( caKey, ParseSshCertKey( _serverCaKey, null ) ) )
          accept[0] = true;
      }

      string certError = "";

      // For certificate algorithms, CertEncoder's result overrides every earlier decision. The key
      // is accepted exactly when it returns 0, and an exception counts as 1. Any error text is
      // passed to the event as its status.
      if ( SshTransportBase.IsCertificateAlgorithm( base.ServerHostKeyAlgorithm ) ) {
        string[] status = new string[1];
        string[] errors = new string[1];
        uint result = 0;

        try {
          result = CertEncoder.N( _serverHostKey, "", "", "", 0, status, errors );
        }catch ( Exception ex ) {
          result = 1;
          if ( StringHelper.AN( errors[0] ) )
            errors[0] = EngineException.e( ex );
        }
        accept[0] = (result == 0);

        if ( !  StringHelper.AN( errors[0] ) )
          certError = errors[0];
      }

      // The owner's handler sees the computed decision in accept[0] and may change it; its answer
      // is final.
      _currentServerKey = _serverHostKey;
      OnServerAuthentication( hostKeyBlob, fingerprint, base.ServerHostKeyAlgorithm, subject, issuer, certError, accept );
      _currentServerKey = null;

      if ( ! accept[0] ) {
        throw new EngineException( 1030, "Server's host key has been rejected by user." );
      }
    } else {
      // During a rekey only the public key objects are compared, with no fingerprint or event
      // check. A missing public key object counts as a mismatch.
      LogInfo( "Verifying that server's host key matches original." );
      IValueWriterBase newKey = hostKey.GetPublicKeyObject();
      IValueWriterBase originalKey = _serverHostKey.GetPublicKeyObject();
      bool matches = false;
      if ( ( newKey != null ) && ( originalKey != null ) ) {
        matches = ( newKey.Equals( originalKey ) );
      }
      if ( ! matches ) {
        throw new EngineException( 1030, "Server's host key was different during key renegotiation." );
      }

      LogInfo( "Verified server's host key matched original." );
    }

    // ECDH stores the server's ephemeral value through SetExchangeHash, and DH stores the server's
    // public number through SetDhGroupParams; SendKeyExchangeReply reads whichever applies.
    if ( SshAlgorithms.IsEcdhAlgorithm( base.KexAlgorithm ) ) {
      SetExchangeHash( packet.AA() );
    } else {
      SetDhGroupParams( new ValueItem( 1, packet.AA() ) );
    }

    byte[] signature = packet.AA();
    ComputeExchangeHash();
    string signatureAlgorithm = base.ServerHostKeyAlgorithm.Equals( "ssh-rsa-cert-v01@openssh.com" ) ? "ssh-rsa" : base.ServerHostKeyAlgorithm;
    if (!VerifySignature(this._serverHostKey, signatureAlgorithm, signature, this.GetSessionIdOrExchangeHash())) {
      throw new EngineException( 1031, "Cannot verify server host key." );
    }
    LogInfo( "Diffie-Hellman key exchange complete. Calculating key sets." );
    DeriveKeys();

    // When _sendLocalKeysAfterRemoteKeys is set, the client's new keys message waits until the
    // server's has arrived.
    if ( ! _sendLocalKeysAfterRemoteKeys )
      OnKeysEstablished();
  }

  /// <summary>
  /// The new keys message is sent first and the outgoing keys switched afterwards, so that message
  /// itself still goes out under the old keys, as the SSH transport requires.
  /// </summary>
  protected internal override void OnKeysEstablished() {
    LogInfo( "Sending new key packet to server. Setting client keys." );
    SendPacket( SshTransportBase.CreateMessage( 21 ), true );

    SetOutgoingKeys( ClientEncryptionAlgorithm, _encryptionKeyClient, _ivClient, ClientMacAlgorithm, _macKeyClient, ClientCompressionAlgorithm );
  }

  protected internal override void OnNewKeys() {
    LogInfo( "Received new key packet from server. Setting server keys." );
    SetIncomingKeys( ServerEncryptionAlgorithm, _encryptionKeyServer, _ivServer, ServerMacAlgorithm, _macKeyServer, ServerCompressionAlgorithm );
  }

  /// <summary>
  /// Chooses the signature algorithm for the client's own key. The configured list gets a trailing
  /// separator, so the string passed to the split is never null. Each entry is checked in order
  /// against the key type from GetHostKeyType, and error 1032 is thrown when none fits.
  /// </summary>
  private string SelectSignatureAlgorithm() {
    string separator = ",";
    string configured = separator;
    string algorithms = base.GetSignatureAlgorithms();
    if( algorithms != null ) {
      configured = algorithms + configured;
    }
    string[] clientAlgorithms = StringHelper.f( configured, ",", true, true );
    string[] serverAlgorithms = _serverSigAlgs.Length > 0 ? StringHelper.f( _serverSigAlgs, ",", true, true ) : null;

    for ( int index = 0; index < clientAlgorithms.Length; index++ ) {
      string algorithm = clientAlgorithms[index].Trim();

      // For an RSA key with a server-sig-algs list, rsa-sha2-256 and then rsa-sha2-512 win when hx
      // finds them in both lists, whatever order the client's list has.
      if ( GetHostKeyType() == 1 ) {
        if ( serverAlgorithms != null ) {
          if ( StringHelper.hx( clientAlgorithms, "rsa-sha2-256" ) && StringHelper.hx( serverAlgorithms, "rsa-sha2-256" ) ) {
            return "rsa-sha2-256";
          }

          if ( StringHelper.hx( clientAlgorithms, "rsa-sha2-512" ) && StringHelper.hx( serverAlgorithms, "rsa-sha2-512" ) ) {
            return "rsa-sha2-512";
          }
        }

        // Otherwise the first client entry that names an RSA form decides. When
        // StringHelper.AN(algorithms) is true, ssh-rsa is returned on the first pass.
        if ( StringHelper.AN( algorithms ) || StringHelper.hF( algorithm, "ssh-rsa" ) ) {
          return "ssh-rsa";
        }

        if ( StringHelper.hF( algorithm, "rsa-sha2-256" ) ) {
          return "rsa-sha2-256";
        }

        if ( StringHelper.hF( algorithm, "rsa-sha2-512" ) ) {
          return "rsa-sha2-512";
        }

        if ( StringHelper.hF( algorithm, "rsa-sha2-256-cert-v01@openssh.com" ) ) {
          return "rsa-sha2-256-cert-v01@openssh.com";
        }

        if ( StringHelper.hF( algorithm, "rsa-sha2-512-cert-v01@openssh.com" ) ) {
          return "rsa-sha2-512-cert-v01@openssh.com";
        }
      }

      if ( ( GetHostKeyType() == 2 ) && ( StringHelper.AN( algorithms ) || StringHelper.hF( algorithm, "ssh-dss" ) ) ) {
        return "ssh-dss";
      }

      if (
        ( GetHostKeyType() == 3 ) &&
        ( StringHelper.AN( algorithms ) || StringHelper.hF( algorithm, "ecdsa-sha2-nistp256" ) || StringHelper.hF( algorithm, "ecdsa-sha2-nistp384" ) || StringHelper.hF( algorithm, "ecdsa-sha2-nistp521" ) )
      ) {
        // For ECDSA, the returned name is read from the start of the key's own encoded blob, so it
        // follows the key's curve rather than the list entry.
        byte[] keyBlob = EncodeHostKeyBlob( GetSshCert() );
        ByteReader keyReader = new ByteReader( keyBlob );

        return keyReader.AW();
      }

      // The Ed448 check must come before the Ed25519 one, because the Ed25519 test accepts any
      // type 4 key when StringHelper.AN(algorithms) is true. Curve id 4 marks Ed448, as in
      // AuthenticateUser's token code.
      if ( ( GetHostKeyType() == 4 ) && ( ( (CipherKey)( CertEncoder.ToEdKey( GetSshCert() ) ) ).iva == 4 ) && ( StringHelper.AN( algorithms ) || StringHelper.hF( algorithm, "ssh-ed448" ) ) ) {
        return "ssh-ed448";
      }

      if ( ( GetHostKeyType() == 4 ) && ( StringHelper.AN( algorithms ) || StringHelper.hF( algorithm, "ssh-ed25519" ) ) ) {
        return "ssh-ed25519";
      }

      if ( ( GetHostKeyType() == 1 ) && ( ! GetSshCert().IsNativeKey() ) && ( StringHelper.hF( algorithm, "x509v3-sign-rsa" ) ) ) {
        return "x509v3-sign-rsa";
      }

      if ( ( GetHostKeyType() == 2 ) && ( ! GetSshCert().IsNativeKey() ) && ( StringHelper.hF( algorithm, "x509v3-sign-dss" ) ) ) {
        return "x509v3-sign-dss";
      }
    }
    
    // The message names the configured list when there is one, showing which algorithms did not
    // fit the key.
    if ( StringHelper.AN( algorithms ) ) {
      string message = "Cannot find a valid client signing algorithm.";
      throw new EngineException( 1032, message );
    } else {
      string message = "The client signing algorithm is not available: " + algorithms;
      throw new EngineException( 1032, message );
    }
  }

  /// <summary>
  /// Runs user authentication for the given service and sets _authenticated on success. Each pass
  /// of the loop picks the first eligible method in a fixed order: custom mode, public key, GSS key
  /// exchange, GSS with MIC, password, keyboard-interactive. Methods come from the server's latest
  /// failure reply, and the loop ends on success (52). No eligible method, or a full failure that
  /// no fallback rule covers, throws 1032.
  /// </summary>
  protected internal void AuthenticateUser( string service ) {
    RequestService( "ssh-userauth" );
    LogInfo( "Authenticating user for service \"" + service + "\"." );

    ByteReader request = SshTransportBase.CreateMessage( 50 );
    request.Q( this._user, "UTF-8" );
    request.Q( service, "US-ASCII" );
    if ( _useNone ) {
      request.Q( "none", "US-ASCII" );
    } else {
      request.Vc( "" );
      request.X( false );
    }

    LogInfo( "Requesting user's authentication mechanism list from SSH host." );
    ByteReader response = SendAndWait( request, new byte[] { 52, 51 } );

    string availableMethods = "";
    // A success reply to the opening request skips the loop entirely; otherwise the failure reply
    // supplies the first method list.
    if ( ! ( SshTransportBase.GetMessageType(response) == 52 ) ) {
      availableMethods = response.AW();
    }

    // Index 2 is password, 3 public key, 4 keyboard-interactive, 5 GSS with MIC and 6 GSS key
    // exchange. Index 0 is set at the start and index 1 is never used.
    bool[] tried = new bool[ 7 ];
    tried[ 0 ] = true;

    // The agent window is looked up once per authentication, and only when agent mode is enabled;
    // a zero handle means none was found.
    nint pageantWindow = ( _pageantAuthMode != 0 ) ? FindWindow("Pageant", "Pageant") : System.IntPtr.Zero;
    bool promptPassword = false;
    while ( ! ( SshTransportBase.GetMessageType( response ) == 52 ) ) {
      string[] methods = StringHelper.hh( availableMethods, "," );

      string methodName = "Anonymous";
      request = SshTransportBase.CreateMessage( 50 );
      request.Q( this._user, "UTF-8" );
      request.Q( service, "US-ASCII" );

      // In mode 99 the owner drives the exchange. Each reply is encoded and handed to
      // OnSshCustomAuth, and the owner's replacement for authPacket[0] is decoded and sent. This
      // repeats until the server answers success or failure, and the request built above is
      // discarded.
      if ( GetUserAuthMode() == 99 ) {
        LogInfo( "Attempting custom authentication." );
        while ( true ) {
          string[] authPacket = new string[] { EncodePacket( response.I() ) };
          OnSshCustomAuth( authPacket );

          request = new ByteReader();
          request.Vp(0);
          request.Va(0);
          request.e( DecodePacket(authPacket[ 0 ]) );

          response = SendAndWait( request, ICharsetProvider.izg );
          if ( SshTransportBase.GetMessageType( response ) == 52 || SshTransportBase.GetMessageType( response ) == 51 ) {
            break;
          }
        }
      } else if ( StringHelper.hx( methods, "publickey" ) && ( ( GetHostKeyType() != 0 ) || ( _pageantAuthMode == 2 ) || ( pageantWindow != System.IntPtr.Zero ) ) && !tried[ 3 ] ) {
        methodName = "Public key";
        LogInfo( "Attempting public key authentication." );

        // The agent is used when mode 2 requires it, or when no client key is configured and the
        // window exists. On failure, mode 2 rethrows, and mode 1 marks public key as tried and
        // moves on to the next method.
        if ( ( _pageantAuthMode == 2 ) || ((GetHostKeyType() == 0) && ( pageantWindow != System.IntPtr.Zero ) ) ) {
          LogInfo( "PageantAuth is enabled, attempting Pageant authentication." );
          try {
            response = AuthenticateWithPageant( service, response );
            LogInfo( "Pageant authentication succeeded." );
          } catch ( Exception ex ) {
            LogInfo( "Pageant authentication falied: " + ex.Message );

            if ( _pageantAuthMode == 2 ) {
              throw ex;
            }

            if ( _pageantAuthMode == 1 ) {
              tried[ 3 ] = true;
              continue;
            }
          }
        } else {
          byte[] publicKeyBlob = ICharsetProvider.izg;
          string signatureAlgorithm = "";
          int keyType = 0;
          string hashAlgorithm = "";
          Pkcs11Token token = null;

          // When the client key's cR() check holds, signing goes through a PKCS#11 token. The key
          // type picks the signature algorithm name, and for ECDSA also the hash. Any failure
          // while loading resets the token to null, so the code below falls back to the signed
          // certificate or the configured key.
          if ( ( GetSshCert() != null ) && GetSshCert().cR() ) {
            try {
              token = new Pkcs11Token( null, izr );
              token.LoadCertificate( GetSshCert() );
              keyType = GetSshCert().GetKeyAlgorithmId();
              if ( keyType == 1 ) {
                signatureAlgorithm = "ssh-rsa";
              } else if ( keyType == 2 ) {
                signatureAlgorithm = "ssh-dss";
              } else if ( keyType == 3 ) {
                // Curve ids 0, 1 and 2 map to P-256, P-384 and P-521 with SHA256, SHA384 and
                // SHA512. Curve 3 is Ed25519 and curve 4 is Ed448 in the next branch.
                int curve = ( (CipherKey)( CertEncoder.ToEcKey( GetSshCert() ) ) ).iva;
                if ( curve == 0 ) {
                  hashAlgorithm = "SHA256";
                  signatureAlgorithm = "ecdsa-sha2-nistp256";
                } else if ( curve == 1 ) {
                  hashAlgorithm = "SHA384";
                  signatureAlgorithm = "ecdsa-sha2-nistp384";
                } else if ( curve == 2 ) {
                  hashAlgorithm = "SHA512";
                  signatureAlgorithm = "ecdsa-sha2-nistp521";
                }
              } else if ( keyType == 4 ) {
                int curve = ( (CipherKey)( CertEncoder.ToEdKey( GetSshCert() ) ) ).iva;
                if ( curve == 3 ) {
                  signatureAlgorithm = "ssh-ed25519";
                } else if ( curve == 4 ) {
                  signatureAlgorithm = "ssh-ed448";
                }
              }

              publicKeyBlob = EncodeHostKeyBlob( GetSshCert() );
            } catch ( Exception ) {
              if ( token.IsLoggedIn() )
                token.Logout();

              token.ResetState();
              token = null;
            }
          }

          if ( token == null ) {
            // Text in _signedCert takes precedence over the configured key. If it does not parse,
            // the failure is logged and the parse result is still sent, so the server's reply
            // decides.
            if ( !StringHelper.AN( _signedCert ) ) {
              string[] certAlgorithm = new string[1];
              publicKeyBlob = ParseSshCertKey( _signedCert, certAlgorithm );
              signatureAlgorithm = certAlgorithm[ 0 ];
              if ( publicKeyBlob.Length == 0 )
                LogInfo( "Failed to parse 'SignedSSHCert': \"" + _signedCert + "\"." );
            } else {
              signatureAlgorithm = SelectSignatureAlgorithm();
              publicKeyBlob = ChooseHostKey( signatureAlgorithm );
              if ( !( GetLogLevel() < 2 ) )
                LogInfoMessage( 2, "Selected public key signature algorithm: " + signatureAlgorithm );
            }
          }

          // This first request carries the flag false and no signature; it asks whether the server
          // would accept this key. Only a 60 reply leads to building and signing the real request.
          // A 51 or 52 goes straight to the common reply handling.
          request.Q( "publickey", "US-ASCII" );
          request.X( false );
          request.Vc( signatureAlgorithm );
          request.VQ( publicKeyBlob );
          response = SendAndWait( request, new byte[] { 60, 51, 52 } );
          if ( SshTransportBase.GetMessageType( response ) == 60 ) {
            request = SshTransportBase.CreateMessage( 50 );
            request.Q( this._user, "UTF-8" );
            request.Q( service, "US-ASCII" );
            request.Q( "publickey", "US-ASCII" );
            request.X( true );
            request.Vc( signatureAlgorithm );
            request.VQ( publicKeyBlob );

            // The signed data is the session identifier followed by request.W(5), matching the SSH
            // user authentication rule that a signature covers the session identifier followed by
            // the request.
            ByteReader signedData = new ByteReader();
            signedData.VQ( GetSessionId() );
            signedData.e( request.W( 5 ) );

            if ( token != null ) {
              try {
                // RSA data is passed whole for the token to hash and sign. ECDSA data is hashed
                // here with the curve's hash, and the digest is signed. Other key types set no
                // mechanism before Sign.
                if ( keyType == 1 ) {
                  token.SetMechanism( 6 );
                  token.SetDataToSign( signedData.I(  ) );
                } else if ( keyType == 3 ) {
                  byte[] digest = CryptoDispatcher.ComputeHash( hashAlgorithm, signedData.I() );
                  token.SetMechanism( 4161 );
                  token.SetDataToSign( digest );
                }

                token.Sign();

                byte[] signature = token.GetSignature();

                // The token's ECDSA signature is treated as two equal halves. Each half goes
                // through CryptoFactory.JQ and is added separately, giving SSH's two-number form;
                // a 64-byte P-256 signature splits into two 32-byte halves.
                if ( keyType == 3 ) {
                  ByteReader encoded = new ByteReader();
                  int half = signature.Length / 2;
                  encoded.VQ( CryptoFactory.JQ( StringHelper.TR( signature, 0, half ) ) );
                  encoded.VQ( CryptoFactory.JQ( StringHelper.TR( signature, half, half ) ) );
                  signature = encoded.I();
                }

                // The leading length covers the name and the signature, plus 8 for their two
                // four-byte length fields. For ssh-rsa with a 256-byte signature, that is 7 + 256
                // + 8 = 271.
                request.Vp( signatureAlgorithm.Length + signature.Length + 8 );
                request.Vc( signatureAlgorithm );
                request.VQ( signature );
              } finally {
                // The token is logged out and reset whether or not signing succeeded.
                if ( token.IsLoggedIn() ) token.Logout();
                token.ResetState();
                token = null;
              }
            } else {
              WriteSignature( request, signedData.I(), signatureAlgorithm );
            }

            response = SendAndWait( request, new byte[] { 52, 51 } );
            // With _allowRejectedSignature, a failure reply for which response.V(response.W() - 1)
            // is 0 is replaced by a locally built success message. The loop then ends as if the
            // signature had been accepted.
            if ( ( SshTransportBase.GetMessageType( response ) == 51 ) && ( _allowRejectedSignature ) && ( response.V( response.W() -1 ) == 0 ) ) {
              response = SshTransportBase.CreateMessage( 52 );
            }
          }
        }

        // If _doNotRepeatAuthMethods is false, public key stays eligible and can be picked again
        // on a later pass, for example after a partial success.
        if ( _doNotRepeatAuthMethods ) {
          tried[ 3 ] = true;
        }
      } else if ( ICharsetProvider.UsePlatformSecurityApi && StringHelper.hx( methods, "gssapi-keyex" ) && SshAlgorithms.IsGssAlgorithm( base.KexAlgorithm ) && ! tried[ 6 ] && ICharsetProvider.W()) {
        methodName = "GSS-API KeyExchange";
        LogInfo( "Attempting GSS-API KeyExchange authentication." );

        request.Q( "gssapi-keyex", "US-ASCII" );

        ByteReader micData = new ByteReader();
        micData.VQ( GetSessionId() );
        micData.VV( 50 );
        micData.Q( this._user, "UTF-8");
        micData.Q( service, "US-ASCII" );
        micData.Vc( "gssapi-keyex" );

        byte[] mic = SignGssKeyExchange( micData.I() );
        request.VQ( mic );
        response = SendAndWait( request, new byte[] { 52, 51, 64 } );
        
        if ( _doNotRepeatAuthMethods ) {
          tried[ 6 ] = true;
        }
      } else if ( ICharsetProvider.UsePlatformSecurityApi && StringHelper.hx( methods, "gssapi-with-mic" ) && ( GetUserAuthMode() == 5 ) && ! tried[ 5 ] && ICharsetProvider.W()) {
        methodName = "GSS-API with MIC";
        LogInfo( "Attempting GSS-API with MIC authentication." );

        request.Q( "gssapi-with-mic", "US-ASCII" );

        KerberosClient kerberos = new KerberosClient();
        try {
          // Every mechanism from GetGssapiMechanisms is offered as an encoded OID. A 60 reply
          // names the one the server chose, which sets the client's protocol.
          string[] mechanisms = SshAlgorithms.GetGssMechanisms( GetGssapiMechanisms() );
          request.Vp( mechanisms.Length );
          for ( int index = 0; index < mechanisms.Length; index++) {
            Asn1Codec oid = new Asn1Codec();
            oid.WriteObjectId( mechanisms[ index ] );

            request.VQ( oid.EncodeToBytes() );
          }

          response = SendAndWait( request, new byte[] { 60, 51 } );
          if ( SshTransportBase.GetMessageType( response ) == 60 ) {
            bool isKerberos = true;
            string realm = _kerberosRealm;

            kerberos.SetProtocol(SshAlgorithms.GetGssMechanismName( response.AA() ));

            isKerberos = kerberos.IsKerberos();

            bool hasPassword = ( ( GetPassword() != null ) && ( GetPassword().Length > 0 ) );
            // The default realm is looked up only for Kerberos with no configured realm. Even
            // then, it happens only when there is no SPN or when a password must be bound to a
            // user@realm name.
            if ( ( isKerberos && ( ( realm == null ) || ( realm.Length == 0 ) ) ) && ( ( GetKerberosSpn() == null ) || ( GetKerberosSpn().Length == 0 ) || hasPassword ) ) {
              LogInfo( "Looking up default Kerberos Realm." );
              realm = kerberos.GetDefaultRealm( null );
            }

            if ( ( realm != null ) && ( realm.Length != 0 ) ) {
              LogInfo( "Using Kerberos Realm '" + realm + "'." );
            }

            if ( hasPassword ) {
              kerberos.SetCredentials( GetUser() + ( isKerberos ? "@" + realm : "" ), null, GetPassword() );
            }

            string principal = GetKerberosSpn();
            if ( isKerberos && ( ( principal == null ) || ( principal.Length == 0 ) ) ) {
              principal = "host/" + base.GetSshHost() + "@" + realm;
            }

            if ( isKerberos ) {
              LogInfo( "Acquiring client Kerberos credentials with service principal '" + principal + "'." );
            }

            ByteReader micData = new ByteReader();
            micData.VQ( GetSessionId() );
            micData.VV( 50 );
            micData.Q( this._user, "UTF-8" );
            micData.Q( service, "US-ASCII" );
            micData.Vc( "gssapi-with-mic" );

            kerberos.AcquireCredentials( principal, false );
            byte[] serverToken = null;
            byte[] clientToken = null;

            bool continueAuth = true;
            // While Authenticate reports more work, the client token goes out in message 61 and
            // the server's reply token is fed back in. A reply other than 61 ends the loop early.
            // A final non-empty client token is sent without waiting for a reply.
            while ( continueAuth ) {
              LogInfo( "Calling InitializeSecurityContext." + ( serverToken != null ? " Server Token has " + serverToken.Length + " bytes." : "" ) );

              continueAuth = kerberos.Authenticate( principal, _kerberosDelegation, false, serverToken, out clientToken );
              if ( continueAuth ) {
                request = SshTransportBase.CreateMessage( 61 );
                request.VQ( clientToken );
                response = SendAndWait( request, new byte[] { 61, 51 } );
                if ( !( SshTransportBase.GetMessageType( response ) == 61 ) ) {
                  LogInfo( "GSSAPI-WITH-MIC authentication failed - invalid server response" );
                  break;
                }

                serverToken = response.AA();
              }
            }

            if ( ( clientToken != null ) && ( clientToken.Length != 0 )) {
              request = SshTransportBase.CreateMessage( 61 );
              request.VQ( clientToken );
              SendPacket( request );
            }

            LogInfo( "Authenticating with username '" + kerberos.GetUserName() + "'." );
            LogInfo( "Signing GSSAPI MIC packet." );

            byte[] mic = kerberos.Sign( micData.I() );

            // The MIC is sent in message 66, and the server's answer goes through the common reply
            // handling. The Kerberos client is closed in the finally block either way.
            request = SshTransportBase.CreateMessage( 66 );
            request.VQ( mic );
            response = SendAndWait( request, new byte[] { 52, 51, 64 } );
          } 
          
        } finally {
          kerberos.Close();
        }
        
        if ( _doNotRepeatAuthMethods ) {
          tried[ 5 ] = true;
        }
      } else if ( StringHelper.hx( methods, "password" ) && ( _fallbackPasswordAuth || ( _password != null && _password.Length > 0 ) ) && ! tried[ 2 ]  ) {
        methodName = "Password";
        LogInfo( "Attempting password authentication." );

        // The owner is asked for the password when a retry prompt is due or fallback is on; a null
        // answer becomes empty.
        if ( promptPassword || _fallbackPasswordAuth ) {
          string[] answer = new string[] { "" };
          OnKeyboardInteractive( "", "Please enter the password.", "Password: ", answer, true );
          _password = ( answer[ 0 ] != null ) ? answer[ 0 ] : "";
        }

        request.Q( "password", "US-ASCII" );
        request.X( false );
        request.Q( _password, "UTF-8" );

        response = SendAndWait( request, new byte[] { 52, 51, 60 } );
        // A 60 reply asks for a password change. The owner is asked for a new password, the
        // request carries old and new, and the stored password becomes the new one unless the
        // server answers failure.
        if ( SshTransportBase.GetMessageType( response ) == 60 ) {
          LogInfo( "SSHHost has requested that the user change their password." );

          string[] newPassword = new string[] { "" };
          OnKeyboardInteractive( "", "Please enter a new password.", "New password: ", newPassword, true );

          if ( newPassword[ 0 ] == null ) {
            newPassword[ 0 ] = "";
          }

          LogInfo( "Requesting new user password." );

          request = SshTransportBase.CreateMessage( 50 );
          request.Q( this._user, "UTF-8" );
          request.Q( service, "US-ASCII" );
          request.Q( "password", "US-ASCII" );
          request.X( true );
          request.Q( _password, "UTF-8" );
          request.Q( newPassword[ 0 ], "UTF-8" );

          response = SendAndWait( request, new byte[] { 52, 51 } );

          if ( ! ( SshTransportBase.GetMessageType( response ) == 51 ) ) {
            _password = newPassword[ 0 ];
          }
        }

        if ( _doNotRepeatAuthMethods ) {
          tried[2] = true;
        }
      } else if ( StringHelper.hx( methods, "keyboard-interactive" ) && ! tried[ 4 ] ) {
        methodName = "Keyboard-Interactive";
        LogInfo( "Attempting keyboard-interactive authentication." );
        request.Q( "keyboard-interactive", "US-ASCII" );
        request.Vc( "" );
        request.Vc( "" );

        response = SendAndWait( request, new byte[] { 52, 60, 51 } );
        // Each 60 reply is an info request. It holds the name, the instruction, one field read and
        // discarded, and a prompt count, then one prompt and echo flag per prompt. Answers are
        // collected into message 61, and the loop goes on until a non-60 reply arrives.
        while ( SshTransportBase.GetMessageType( response ) == 60 ) {
          string name = response.AW();
          string instruction = response.AW();
          response.AW();
          int promptCount = response.N();

          string[] answer = new string[] { "" };

          request = SshTransportBase.CreateMessage( 61 );
          request.Vp( promptCount );

          // With no prompts, the owner is still called once with an empty prompt, so it can show
          // the instruction.
          if ( promptCount == 0 ) {
            OnKeyboardInteractive( name, instruction, "", answer, false );
          } else {
            for ( int index = 0; index < promptCount; index++ ) {
              string prompt = response.AW();
              bool echo = response.y();

              // A prompt matching the _passwordPrompt pattern, compared lowercased and trimmed, is
              // pre-filled with the stored password, and the owner can still replace it. The
              // answer is cleared after each prompt so one reply never carries into the next.
              if ( WildcardMatcher.Match( prompt.ToLower( System.Globalization.CultureInfo.InvariantCulture ).Trim(), _passwordPrompt.ToLower( System.Globalization.CultureInfo.InvariantCulture ) ) ) {
                answer[ 0 ] = _password;
              }

              OnKeyboardInteractive( name, instruction, prompt, answer, echo );

              if ( answer[ 0 ] == null ) {
                answer[ 0 ] = "";
              }

              request.Vc( answer[ 0 ] );
              answer[ 0 ] = "";
            }
          }

          response = SendAndWait( request, new byte[] { 52, 60, 51 } );
        }

        if ( _doNotRepeatAuthMethods ) {
          tried[ 4 ] = true;
        }
      } else {
        string message = "Cannot authenticate with provided credentials. The following authentication methods are available for this user: " + availableMethods + ".";
        throw new EngineException( 1032, message );
      }

      // A failure reply brings the new method list and a partial success flag. Partial success
      // simply continues with that list. A full failure continues only under one of the fallback
      // rules below, and otherwise throws 1032.
      if ( SshTransportBase.GetMessageType( response ) == 51 ) {
        availableMethods = response.AW();
        bool partialSuccess = response.y();

        if ( !partialSuccess ) {
          // With _fallbackKeyboardAuth, a failed password attempt is reopened once with
          // promptPassword set, so the next pass asks the owner for the password.
          if (_fallbackKeyboardAuth && StringHelper.hx(methods, "password") && tried[2] && (!promptPassword)) {
            tried[2] = false;
            promptPassword = true;
            continue;
          }

          if ( _fallbackKeyboardAuth && StringHelper.hx( methods, "keyboard-interactive" ) && ! tried[ 4 ] ) {
            LogInfo( methodName + " authentication failed. Attemping keyboard-interactive authentication." );
            continue;
          }

          if ( _fallbackPasswordAuth && StringHelper.hx( methods, "password" ) && ! tried[ 2 ] ) {
            LogInfo( methodName + " authentication failed. Attemping Password authentication." );
            continue;
          }

          // With _tryAllAuthMethods, the loop continues while any method is still eligible. That
          // means password with a set password, public key with a key or agent, GSS with MIC in
          // mode 5, or untried keyboard-interactive.
          if ( _tryAllAuthMethods && ( !( ( !StringHelper.hx( methods, "password" ) || tried[ 2 ] || _password == null || _password.Length <= 0 ) && ( !StringHelper.hx( methods, "publickey" ) || tried[ 3 ] || ( ( GetHostKeyType() == 0 ) && ( _pageantAuthMode != 2 ) && ! ( pageantWindow != System.IntPtr.Zero ) ) ) && ( !StringHelper.hx( methods, "gssapi-with-mic" ) || tried[ 5 ] || !ICharsetProvider.UsePlatformSecurityApi || ( GetUserAuthMode() != 5 ) ) ) || ( StringHelper.hx( methods, "keyboard-interactive" ) && !tried[ 4 ] ) ) ) {
            LogInfo( methodName + " authentication failed." );
            continue;
          }

          string reason = "";
          // For a failed public key attempt with a known server-sig-algs list, the message gets a
          // reason added when no client algorithm appears in the server's list.
          if (methodName.Equals("Public key") && _serverSigAlgs.Length > 0) {
            bool found = false;
            string[] clientAlgorithms = StringHelper.f(base.GetSignatureAlgorithms(), ",", true, true);
            string[] serverAlgorithms = StringHelper.f(_serverSigAlgs, ",", true, true);
            for (int index = 0; index < clientAlgorithms.Length; index++) {
              string algorithm = clientAlgorithms[index].Trim();
              if (StringHelper.hx(serverAlgorithms, algorithm)) {
                found = true;
                break;
              }
            }
            if (!found) {
              reason = "no mutually supported public key signature algorithms (client: " + StringHelper.hw(",", clientAlgorithms) + " server: " + _serverSigAlgs + ")";
            }
          }

          string message = methodName + " authentication failed. The following authentication methods are available for this user: " + availableMethods + ".";
          if (reason.Length > 0) message = message + " Possible reason: " + reason;
          LogInfo( message );
          throw new EngineException( 1032, message );
        }
      }

      // Logged on every pass that neither throws nor continues, including a partial success.
      LogInfo( methodName + " authentication succeeded." );
    }

    if ( ServerCompressionAlgorithm.Equals( "zlib@openssh.com" ) ) EnableCompression();
    LogInfo( "Successfully authenticated user for service \"" + service + "\"." );
    _authenticated = true;
  }

  /// <summary>
  /// Sends a pty request that wants a reply. Sizes go in the character fields or the pixel fields
  /// depending on usePixels, with zeros in the other pair; 80 by 24 without pixels sends 80, 24, 0,
  /// 0. A failure reply (100) throws 1033.
  /// </summary>
  protected internal void RequestPtyForChannel( SshChannel3 channel, string terminalType, int width, int height, bool usePixels, string modes ) {
    int channelId = channel.GetLocalWindowSize();

    LogInfo( "Attempting to open " + terminalType + " terminal for channel [" + channelId + "]." );
    ByteReader request = SshTransportBase.CreateMessage( 98 );
    request.Vp( channel.GetRecipientChannel() );
    request.Vc( "pty-req" );
    request.X( true );
    request.Vc( terminalType );
    request.Vp( usePixels ? 0 : width );
    request.Vp( usePixels ? 0 : height );
    request.Vp( usePixels ? width : 0 );
    request.Vp( usePixels ? height : 0 );
    request.VQ( StringHelper.Ay( modes ) );

    ByteReader response = SendAndWait( request, new byte[] { 99, 100 } );
    if ( SshTransportBase.GetMessageType( response ) == 100 ) {
      string message = "Could not open " + terminalType + " terminal for channel [" + channelId + "].";
      throw new EngineException( 1033, message );
    }

    LogInfo( "Successfully opened " + terminalType + " terminal for channel [" + channelId + "]." );
  }

  /// <summary>
  /// Uses the same size layout as the pty request but asks for no reply, so the success message is
  /// logged right after sending.
  /// </summary>
  protected internal void SendWindowChange( SshChannel3 channel, int width, int height, bool usePixels ) {
    int channelId = channel.GetLocalWindowSize();

    LogInfo( "Attempting to update terminal size for channel [" + channelId + "]." );
    ByteReader request = SshTransportBase.CreateMessage( 98 );
    request.Vp( channel.GetRecipientChannel() );
    request.Vc( "window-change" );
    request.X( false );
    request.Vp( usePixels ? 0 : width );
    request.Vp( usePixels ? 0 : height );
    request.Vp( usePixels ? width : 0 );
    request.Vp( usePixels ? height : 0 );

    SendPacket( request );
    LogInfo( "Successfully update terminal size for channel [" + channelId + "]." );
  }

  /// <summary>
  /// Sends a channel request that wants a reply, adding the parameter with D() as its charset
  /// argument when one is given. For service subsystem with parameter sftp, the log description is
  /// "sftp subsystem". A failure reply throws 1033.
  /// </summary>
  protected internal void StartChannelService( SshChannel3 channel, string service, string parameter ) {
    string description = "";

    if ( StringHelper.hF( service, "subsystem" ) && ( parameter != null ) && ( parameter.Length > 0 ) ) {
      description = description + parameter + " ";
    }

    description = description + service;

    int channelId = channel.GetLocalWindowSize();

    LogInfo( "Attempting to start service \"" + description + "\" on channel [" + channelId + "]." );
    ByteReader request = SshTransportBase.CreateMessage( 98 );
    request.Vp( channel.GetRecipientChannel() );
    request.Vc( service );
    request.X( true );
    if ( ( parameter != null ) && ( parameter.Length > 0 ) ) {
      request.Q( parameter, D() );
    }

    ByteReader response = SendAndWait( request, new byte[] { 99, 100 } );
    if ( SshTransportBase.GetMessageType( response ) == 100 ) {
      string message = "Channel request failed: could not start \"" + description + "\".";
      throw new EngineException( 1033, message );
    }

    LogInfo( "Successfully started service \"" + description + "\" on channel [" + channelId + "]." );
  }

  /// <summary>
  /// Before the transport state is 4, every packet goes to HandleKeyExchangeMessage. After that,
  /// banners (53) are logged, and message 64 is reported through OnError as 1032 in the form "(n.n)
  /// text". Everything else goes to the base. A true result means this class handled the packet.
  /// </summary>
  protected internal override bool DispatchMessage( ByteReader packet ) {
    if ( base._state != 4 ) {
      return HandleKeyExchangeMessage( packet );
    } else {
      switch ( SshTransportBase.GetMessageType( packet ) ) {
        case 53: {
          LogInfo( "Userauth banner: " + packet.Vf( "UTF-8" ) );
          break;
        }
        case 64: {
          string message = "(" + packet.N() + "." + packet.N() + ") " + packet.Vf( "UTF-8" );
          OnError( 1032, message );
          break;
        }
        default: {
          return base.DispatchMessage( packet );
        }
      }
    }

    return true;
  }

  /// <summary>
  /// Expects three space-separated parts. The first is written to algorithm[0] when a slot is
  /// given, and the middle part is passed to StringHelper.V for the key bytes. Any other part
  /// count, or any exception, returns ICharsetProvider.izg.
  /// </summary>
  protected internal byte[] ParseSshCertKey( string certText, string[] algorithm ) {
    try {
      if ( StringHelper.AN( certText ) )
        return ICharsetProvider.izg;

      string[] parts = StringHelper.f( certText, " ", true, false );
      if ( ! ( parts.Length == 3 ) )
        return ICharsetProvider.izg;

      if ( ( algorithm != null ) && ( algorithm.Length != 0 ) )
        algorithm[ 0 ] = parts[ 0 ];

      return StringHelper.V( parts[ 1 ] );
    } catch ( Exception ) {
      return ICharsetProvider.izg;
    }
  }

  /// <summary>
  /// Starts or continues GSS key exchange with a fresh Kerberos client. It resolves realm and
  /// principal as gssapi-with-mic does and acquires credentials. It then runs one Authenticate step
  /// with _serverGssToken, which is null on the first call, and leaves the client token in
  /// _gssToken.
  /// </summary>
  private void InitGssKeyExchange() {
    _kerberos = new KerberosClient();

    bool isKerberos = true;
    string realm = _kerberosRealm;
    _kerberos.SetProtocol( "Kerberos" );
    isKerberos = _kerberos.IsKerberos();
    bool hasPassword = ( GetPassword() != null && GetPassword().Length > 0 );
    if ( ( isKerberos && ( ( realm == null ) || ( realm.Length == 0 ) ) ) && ( ( GetKerberosSpn() == null ) || ( GetKerberosSpn().Length == 0 ) || hasPassword ) ) {
      LogInfo( "Looking up default Kerberos Realm." );
      realm = _kerberos.GetDefaultRealm( null );
    }

    if ( ( realm != null ) && ( realm.Length != 0 ) ) {
      LogInfo( "Using Kerberos Realm '" + realm + "'." );
    }

    if ( hasPassword ) {
      _kerberos.SetCredentials( GetUser() + ( isKerberos ? "@" + realm : "" ), null, GetPassword() );
    }

    string principal = GetKerberosSpn();
    if ( isKerberos && ( ( principal == null ) || ( principal.Length == 0 ) ) ) {
      principal = "host/" + base.GetSshHost() + "@" + realm;
    }

    if ( isKerberos ) {
      LogInfo( "Acquiring client Kerberos credentials with service principal '" + principal + "'." );
    }

    _kerberos.AcquireCredentials( principal, false );
    _gssToken = null;

    LogInfo( "Calling InitializeSecurityContext." + ( _serverGssToken != null ? " Server Token has " + _serverGssToken.Length + " bytes." : "" ) );
    _kerberos.Authenticate( principal, _kerberosDelegation, false, _serverGssToken, out _gssToken );
    LogInfo( "Authenticating with username '" + _kerberos.GetUserName() + "'." );
  }

  /// <summary>
  /// Signs data with the Kerberos client from the last key exchange. It first repeats the realm,
  /// credential and Authenticate steps, which also overwrites _gssToken.
  /// </summary>
  private byte[] SignGssKeyExchange( byte[] data ) {
    byte[] mic = null;

    bool isKerberos = true;
    string realm = _kerberosRealm;
    isKerberos = _kerberos.IsKerberos();
    bool hasPassword = ( GetPassword() != null && GetPassword().Length > 0 );
    if ( ( isKerberos && ( ( realm == null ) || ( realm.Length == 0 ) ) ) && ( ( GetKerberosSpn() == null ) || ( GetKerberosSpn().Length == 0 ) || hasPassword ) ) {
      LogInfo( "Looking up default Kerberos Realm." );
      realm = _kerberos.GetDefaultRealm( null );
    }

    if ( ( realm != null ) && ( realm.Length != 0 ) ) {
      LogInfo( "Using Kerberos Realm '" + realm + "'." );
    }

    if ( hasPassword ) {
      _kerberos.SetCredentials( GetUser() + ( isKerberos ? "@" + realm : "" ), null, GetPassword() );
    }

    string principal = GetKerberosSpn();
    if ( isKerberos && ( ( principal == null ) || ( principal.Length == 0 ) ) ) {
      principal = "host/" + base.GetSshHost() + "@" + realm;
    }

    if ( isKerberos ) {
      LogInfo( "Acquiring client Kerberos credentials with service principal '" + principal + "'." );
    }

    _kerberos.AcquireCredentials( principal, false );
    LogInfo( "Calling InitializeSecurityContext." + ( _serverGssToken != null ? " Server Token has " + _serverGssToken.Length + " bytes." : "" ) );
    _kerberos.Authenticate( principal, _kerberosDelegation, false, _serverGssToken, out _gssToken );
    LogInfo( "Authenticating with username '" + _kerberos.GetUserName() + "'." );

    LogInfo( "Signing GSSAPI MIC packet." );
    mic = _kerberos.Sign( data );

    return mic;
  }

  /// <summary>
  /// Does public key authentication through a key agent in two round trips over a named memory
  /// mapping. It gets the agent's key list and sends a key query for each key until the server
  /// answers 60. It then asks the agent to sign the request for that key and sends the signed
  /// request. Each round trip creates an 8192-byte mapping under a random name, writes the request
  /// there, sends the name by window message, and reads the reply from the same mapping.
  /// </summary>
  private ByteReader AuthenticateWithPageant( string service, ByteReader response ) {
    byte[] keyBlob = null;
    byte[] publicKeyBlob = null;

    nint mapping = System.IntPtr.Zero;
    nint readView = System.IntPtr.Zero;

    string algorithm = "";

    // The window is looked up again here; if it is gone, the attempt fails with an exception that
    // AuthenticateUser handles according to agent mode.
    nint pageantWindow = FindWindow( "Pageant", "Pageant" );

    if ( pageantWindow == System.IntPtr.Zero ) {
      throw new EngineException( "Pageant is not running" );
    }

    try {
      string mappingName = Path.GetRandomFileName();
      mapping = CreateFileMapping( new System.IntPtr(-1), 0, 0x00000004, 0, 8192, mappingName );

      if ( mapping == System.IntPtr.Zero ) {
        throw new EngineException( "Failed to CreateFileMapping." );
      }

      nint writeView = System.IntPtr.Zero;
      try {
        writeView = MapViewOfFile( mapping, 0x00000002, 0, 0, 8192 );
        if ( writeView == System.IntPtr.Zero ) {
          throw new EngineException( "Failed to MapViewOfFile for hWrite." );
        }
        // Multi-byte fields in the mapping are big-endian. NetworkToHostOrder and
        // HostToNetworkOrder swap identically, so either one converts between host order and
        // big-endian. The request type byte sits at offset 4, after the leading length field.
        Marshal.WriteInt32( writeView, 0, System.Net.IPAddress.NetworkToHostOrder(8188) );
        Marshal.WriteByte( writeView, 4, (byte)11 );
      } finally {
        if ( writeView != System.IntPtr.Zero ) {
          UnmapViewOfFile( writeView );
          writeView = System.IntPtr.Zero;
        }
      }

      NativeHandleInfo copyData = new NativeHandleInfo();
      // The identifier in the copy-data struct is one of two fixed values, chosen by pointer size.
      if ( System.IntPtr.Size == 4 ) {
        copyData.Handle = new System.IntPtr(-2142351174);
      } else {
        copyData.Handle = new System.IntPtr(2152616122);
      }

      // The length covers the mapping name plus its terminating zero byte; the ANSI copy is freed
      // as soon as SendMessage returns.
      copyData.Flags = mappingName.Length + 1;
      try {
        copyData.Context = Marshal.StringToCoTaskMemAnsi( mappingName );
        SendMessage( pageantWindow, 0x0000004a, System.IntPtr.Zero, ref copyData);
      } finally {
        if ( copyData.Context != System.IntPtr.Zero ) {
          Marshal.FreeCoTaskMem( copyData.Context );
          copyData.Context = System.IntPtr.Zero;
        }
      }

      readView = MapViewOfFile( mapping, 0x00000004, 0, 0, 8192 );
      if ( readView == System.IntPtr.Zero ) {
        throw new EngineException( "Failed to MapViewOfFile for hRead." );
      }

      // The reply type at offset 4 must be the key list answer. Any other value, including the
      // request type still sitting there, means the agent did not answer.
      if ( !( Marshal.ReadByte( readView, 4 ) == 12 ) ) {
        throw new EngineException( "No response from Pageant. Verify this application and Pageant are running under the same user account." );
      }

      // In the key list, the count sits at offset 5. Each key then has a length and a blob,
      // followed by a length and a comment, so offsets start at 9 and advance by 4 plus each
      // length.
      int keyCount = System.Net.IPAddress.HostToNetworkOrder(Marshal.ReadInt32( readView, 5 ));

      if ( keyCount == 0 ) {
        throw new EngineException( "No keys are available from Pageant." );
      }

      int offset = 9;
      for ( int keyIndex = 0; keyIndex < keyCount; keyIndex++ ) {
        int blobLength = System.Net.IPAddress.HostToNetworkOrder(Marshal.ReadInt32( readView, offset ));
        offset += 4;
        keyBlob = new byte[ blobLength ];
        for ( int index = 0; index < blobLength; index++ ) keyBlob[index] = Marshal.ReadByte( readView, offset + index );
        offset += blobLength;
        int commentLength = System.Net.IPAddress.HostToNetworkOrder(Marshal.ReadInt32( readView, offset ));
        offset += 4;
        byte[] commentBytes = new byte[commentLength];
        for ( int index = 0; index < commentLength; index++ ) commentBytes[index] = Marshal.ReadByte( readView, offset + index );
        offset += commentLength;
        string comment = StringHelper.Af( commentBytes );

        ByteReader keyRequest = new ByteReader( keyBlob );
        algorithm = keyRequest.AW();
        // The algorithm name is read from the blob's first field and the key is re-encoded. The
        // query asks the server whether it would accept this key, and the first key answered with
        // 60 ends the search.
        NativeCertificate key = new NativeCertificate( 10, keyBlob, "", "" );
        publicKeyBlob = EncodeHostKeyBlob( key );

        keyRequest = SshTransportBase.CreateMessage( 50 );
        keyRequest.Q( this._user, "UTF-8" );
        keyRequest.Q( service, "US-ASCII" );
        keyRequest.Q( "publickey", "US-ASCII" );
        keyRequest.X( false );
        keyRequest.Vc( algorithm );
        keyRequest.VQ( publicKeyBlob );
        response = SendAndWait( keyRequest, new byte[] { 60, 51, 52 } );

        if ( SshTransportBase.GetMessageType( response ) == 60 )
          break;
      }
    } finally {
      if ( readView != System.IntPtr.Zero ) {
        UnmapViewOfFile( readView );
        readView = System.IntPtr.Zero;
      }
      if ( mapping != System.IntPtr.Zero ) {
        CloseHandle( mapping );
        mapping = System.IntPtr.Zero;
      }
    }

    // keyBlob, algorithm and publicKeyBlob still hold the key that got the 60 answer, because the
    // loop broke right after it.
    if ( ( response != null ) && SshTransportBase.GetMessageType( response ) == 60 ) {
      ByteReader request = SshTransportBase.CreateMessage( 50 );
      request.Q( this._user, "UTF-8" );
      request.Q( service, "US-ASCII" );
      request.Q( "publickey", "US-ASCII" );
      request.X( true );
      request.Vc( algorithm );
      request.VQ( publicKeyBlob );

      ByteReader signedData = new ByteReader();
      signedData.VQ( GetSessionId() );
      signedData.e( request.W( 5 ) );

      byte[] dataToSign = signedData.I();

      try {
          string mappingName = Path.GetRandomFileName();
          mapping = CreateFileMapping( new System.IntPtr(-1), 0, 0x00000004, 0, 8192, mappingName );

          if ( mapping == System.IntPtr.Zero ) {
            throw new EngineException( "Failed to CreateFileMapping." );
          }

          nint writeView = System.IntPtr.Zero;
          try {
            writeView = MapViewOfFile( mapping, 0x00000002, 0, 0, 8192 );

            if ( writeView == System.IntPtr.Zero ) {
              throw new EngineException( "Failed to MapViewOfFile for hWrite." );
            }

            // Sign request layout: type at offset 4, key blob length at 5 and the blob from 9,
            // then the data length at 9 plus the blob length, with the data after it. For a
            // 51-byte key blob, the data length sits at 60 and the data starts at 64.
            Marshal.WriteInt32( writeView, 0, System.Net.IPAddress.NetworkToHostOrder(8188) );
            Marshal.WriteByte( writeView, 4, (byte)13 );
            Marshal.WriteInt32( writeView, 5, System.Net.IPAddress.NetworkToHostOrder(keyBlob.Length));

            for ( int index = 0; index < keyBlob.Length; index++ )
              Marshal.WriteByte( writeView, 9 + index, keyBlob[ index ] );

            Marshal.WriteInt32( writeView, 9 + keyBlob.Length, System.Net.IPAddress.NetworkToHostOrder(dataToSign.Length) );

            for ( int index = 0; index < dataToSign.Length; index++ )
              Marshal.WriteByte( writeView, 13 + keyBlob.Length + index, dataToSign[ index ] );

          } finally {
            if ( writeView != System.IntPtr.Zero ) {
              UnmapViewOfFile( writeView );
              writeView = (System.IntPtr)0;
            }
          }

          NativeHandleInfo copyData = new NativeHandleInfo();
          if ( System.IntPtr.Size == 4 ) {
            copyData.Handle = new System.IntPtr(-2142351174);
          } else {
            copyData.Handle = new System.IntPtr(2152616122);
          }

          copyData.Flags = mappingName.Length + 1;
          try {
            copyData.Context = Marshal.StringToCoTaskMemAnsi( mappingName );
            SendMessage( pageantWindow, 0x0000004a, System.IntPtr.Zero, ref copyData);
          } finally {
            if ( copyData.Context != System.IntPtr.Zero ) {
              Marshal.FreeCoTaskMem( copyData.Context );
              copyData.Context = (System.IntPtr)0;
            }
          }

          readView = MapViewOfFile( mapping, 0x00000004, 0, 0, 8192 );
          if ( readView == System.IntPtr.Zero ) {
            throw new EngineException( "Failed to MapViewOfFile for hRead." );
          }

          // The signature reply has its length at offset 5 and its bytes from 9. Only a success
          // reply to the signed request returns; any other reply throws.
          if ( ! ( Marshal.ReadByte( readView, 4 ) == 14 ) ) {
            throw new EngineException( "No response from Pageant. Verify this application and Pageant are running under the same user account." );
          }

          int signatureLength = System.Net.IPAddress.HostToNetworkOrder(Marshal.ReadInt32( readView, 5 ));
          byte[] signature = new byte[ signatureLength ];
          for ( int index = 0; index < signatureLength; index++ ) {
            signature[ index ] = Marshal.ReadByte( readView, 9 + index );
          }

          request.VQ( signature );
          response = SendAndWait( request, new byte[] { 52, 51 } );
          if ( SshTransportBase.GetMessageType( response ) == 52 )
            return response;

          throw new EngineException( "Sign get response SSH_MSG_USERAUTH_FAILURE." );
        
      } finally {
        if ( readView != System.IntPtr.Zero ) {
          UnmapViewOfFile( readView );
          readView = (System.IntPtr)0;
        }
        if ( mapping != System.IntPtr.Zero ) {
          CloseHandle( mapping );
          mapping = (System.IntPtr)0;
        }
      }
    }

    // Reached when no key in the agent got a 60 answer, including when the server answered a query
    // with success or failure.
    throw new EngineException( "Pageant does not contain the required key." );
  }

  /// <summary>
  /// Adds the seconds, cast to int, to a ZonedDateTime for the Unix epoch at offset +00:00, for the
  /// certificate validity log message.
  /// </summary>
  private string FormatUnixTime( long seconds ) {
    ZonedDateTime date = new ZonedDateTime( "19700101000000+00:00" ).AddSeconds( (int)seconds );

    return date.Format( "yyyy-MM-dd HH:mm:ss" );
  }

  /// <summary>
  /// Parses an RSA certificate host key. The result starts as the raw blob, no CA key and Result
  /// True; a parse failure sets Result False and keeps the raw blob. Otherwise the fields are read
  /// in certificate order and the validity window and CA signature are checked. HostKey then
  /// becomes a plain ssh-rsa key built from the certificate's exponent and modulus, which
  /// VerifyDhReply uses to check the exchange signature.
  /// </summary>
  protected internal Hashtable ParseCertificate( byte[] certBlob ) {
    Hashtable result = new Hashtable();
    ThreadHelper.e( result, "HostKey", certBlob );
    ThreadHelper.e( result, "CAKey", ICharsetProvider.izg );
    ThreadHelper.e( result, "Result", "True" );

    try {
      ByteReader reader = new ByteReader( certBlob );
      string certType = reader.AW();
      byte[] nonce = reader.AA();
      byte[] exponent = reader.AA();
      byte[] modulus = reader.AA();
      byte[] serial = reader.VR( 8 );
      int type = reader.N();
      string keyId = reader.AW();

      byte[] principals = reader.AA();
      long validAfter = reader.z();
      long validBefore = reader.z();
      byte[] criticalOptions = reader.AA();
      byte[] extensions = reader.AA();
      byte[] reserved = reader.AA();
      byte[] caKey = reader.AA();

      // The CA key is read as an exponent and a modulus, the RSA layout, and is used that way to
      // verify the signature below.
      ByteReader caReader = new ByteReader( caKey );
      string caKeyType = caReader.AW();
      byte[] caExponent = caReader.AA();
      byte[] caModulus = caReader.AA();

      long now = StringHelper.e();
      // Times are compared as unsigned values, so a value read as a negative long counts as later
      // than any current time; -1, for example, becomes the largest ulong. An expired certificate
      // skips the signature check but still returns the extracted keys, with Result False.
      if ( ( (ulong)now < (ulong)validAfter ) || ( (ulong)now > (ulong)validBefore ) ) {
        LogInfo( "The server host key is expired.(valid after: " + FormatUnixTime( validAfter ) + "  valid before: " + FormatUnixTime( validBefore ) + ")." );
        ThreadHelper.e( result, "Result", "False" );
      } else {
        int signedLength = reader.L();
        reader.S();

        byte[] signedData = reader.VR( signedLength );

        byte[] signatureBlob = reader.AA();

        caReader = new ByteReader( signatureBlob );
        string signatureType = caReader.AW();
        byte[] signature = caReader.AA();

        // rsa-sha2-512 signatures use SHA512 and rsa-sha2-256 signatures use SHA256; any other
        // type falls back to SHA1.
        string hashName = StringHelper.hF( signatureType, "rsa-sha2-512" ) ? "SHA512" : ( StringHelper.hF( signatureType, "rsa-sha2-256" ) ? "SHA256" : "SHA1" );
        byte[] hash = CryptoDispatcher.ComputeHash( hashName, signedData );

        System.Security.Cryptography.RSAParameters rsaParameters = new System.Security.Cryptography.RSAParameters();
        rsaParameters.Exponent = caExponent;
        rsaParameters.Modulus = caModulus;

        CryptoDispatcher rsa = new CryptoDispatcher();
        rsa.CreateRsaFromParameters( rsaParameters );

        if ( ! rsa.VerifyRsaHash( hash, signature, hashName ) ) {
          LogInfo( "Failed to verify signed host key." );
          ThreadHelper.e( result, "Result", "False" );
        }
      }

      ByteReader hostKey = new ByteReader();
      hostKey.Vc( "ssh-rsa" );
      hostKey.VQ( exponent );
      hostKey.VQ( modulus );
      ThreadHelper.e( result, "HostKey", hostKey.I() );
      ThreadHelper.e( result, "CAKey", caKey );
    } catch ( Exception ex ) {
      LogInfo( "Failed to parse signed host key: " + EngineException.e( ex ) );
      ThreadHelper.e( result, "Result", "False" );
    }

    return result;
  }

  /// <summary>
  /// Handles key exchange replies by algorithm family and advances the transport state. Group
  /// exchange accepts the group only in state 1 (moving to 2) and the reply only in state 2 (moving
  /// to 3). Plain DH and ECDH accept the reply (31) only in state 1. Out-of-order messages throw
  /// 13003, and unrelated types go to the base.
  /// </summary>
  private bool HandleKeyExchangeMessage( ByteReader packet ) {
    if ( SshAlgorithms.IsGexAlgorithm( base.KexAlgorithm ) ) {
      switch ( SshTransportBase.GetMessageType( packet ) ) {
        case 31: {
          if ( ! ( base._state == 1 ) ) {
            string message = "Received unexpected message SSH_MSG_KEX_DH_GEX_GROUP from server.";
            throw new EngineException( 13003, message );
          }

          HandleGroupExchangeGroup( packet );
          base._state = 2;
          break;
        }
        case 33: {
          if ( ! ( base._state == 2 ) ) {
            string message = "Received unexpected message SSH_MSG_KEX_DH_GEX_REPLY from server.";
            throw new EngineException( 13003, message );
          }

          VerifyDhReply( packet );
          base._state = 3;
          break;
        }
        default: {
          return base.DispatchMessage( packet );
        }
      }
    } else if ( SshAlgorithms.IsGssAlgorithm( base.KexAlgorithm ) ) {
      switch ( SshTransportBase.GetMessageType( packet ) ) {
        // A GSS continue carries a server token; a new client token is produced from it and sent
        // back in another continue message.
        case 31: {
          _serverGssToken = packet.AA();
          InitGssKeyExchange();
          packet = SshTransportBase.CreateMessage( 31 );
          packet.VQ( _gssToken );
          SendPacket( packet, true );
          break;
        }
        case 33: {
            _hostKeyBlobCache = packet.AA();
          break;
        }
        // On GSS complete, the server's exchange value is stored as for ECDH or DH and any server
        // token is kept. State 3 is set and keys are derived at once, and NEWKEYS follows unless
        // _sendLocalKeysAfterRemoteKeys holds it back.
        case 32: {
          if ( SshAlgorithms.IsGssEcdhAlgorithm( base.KexAlgorithm ) ) {
            SetExchangeHash( packet.AA() );
          } else {
            SetDhGroupParams( new ValueItem( 1, packet.AA() ) );
          }

          packet.AW();
          bool hasToken = packet.y();
          if ( hasToken ) {
            _serverGssToken = packet.AA();
          }
          base._state = 3;
          DeriveKeys();

          if ( ! _sendLocalKeysAfterRemoteKeys )
            OnKeysEstablished();

          break;
        }
        // A GSS error message carries two numbers, a message and a further string; only the
        // message is used, in error 13003.
        case 34: {
          packet.N();
          packet.N();
          string message = packet.AW();
          packet.AW();
          throw new EngineException( 13003, "GSS Key exchange error: " + message );
        }
        default: {
          return base.DispatchMessage( packet );
        }
      }
    } else {
      int messageType = SshTransportBase.GetMessageType( packet );

      if ( messageType != 31 ) {
        return base.DispatchMessage( packet );
      }
      if ( ! ( base._state == 1 ) ) {
        string message = "Received unexpected message SSH_MSG_KEXDH_REPLY from server.";
        throw new EngineException( 13003, message );
      }

      VerifyDhReply( packet );
      base._state = 3;
    }

    return true;
  }

  /// <summary>
  /// Hook called before each reconnect attempt; setting cancel[0] to true stops reconnection, and
  /// this default leaves it false.
  /// </summary>
  protected internal virtual void CheckReconnect( string host, int port, int attempt, int remaining, int maxRetryCount, int retryInterval, int code, int reserved, bool[] cancel ) {
  }

  /// <summary>
  /// Each event method hands the event to the owner's interface when one is registered. Channels
  /// are identified to the owner by GetLocalWindowSize as a string, matching OpenChannelAndGetId.
  /// </summary>
  public override void OnConnected( int code, string description ) {
    base.OnConnected( code, description );

    if ( _channelEvents != null ) {
      _channelEvents.FireConnected( code, description );
    }
  }

  /// <summary>
  /// Does not call the base and drops the detail argument.
  /// </summary>
  public override void OnConnectionStatus( string eventName, int code, string description, string detail ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireConnectionStatus( eventName, code, description );
    }
  }

  /// <summary>
  /// After notifying, clears _authenticated and removes every entry from the channel table, so a
  /// reconnect starts with no channels.
  /// </summary>
  public override void OnDisconnected( int code, string description ) {
    base.OnDisconnected( code, description );

    if ( _channelEvents != null ) {
      _channelEvents.FireDisconnected( code, description );
    }

    _authenticated = false;

    Hashtable channels = GetChannels();
    IEnumerator keys = ThreadHelper.P( channels );

    while ( keys.MoveNext() ) {
      string key = (string)keys.Current;
      channels.Remove( key );
    }
  }

  /// <summary>
  /// Errors reach only the channel events owner; the base handler is not called.
  /// </summary>
  public override void OnError( int code, string description ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireError( code, description );
    }
  }

  protected internal override void OnChannelAccepted( SshChannel3 channel ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireSSHChannelOpened( channel.GetLocalWindowSize().ToString() ?? "" );
    }
  }

  protected internal override void OnChannelClosed( SshChannel3 channel ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireSSHChannelClosed( channel.GetLocalWindowSize().ToString() ?? "" );
    }
  }

  protected internal override void OnChannelEof( SshChannel3 channel ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireSSHChannelEOF( channel.GetLocalWindowSize().ToString() ?? "" );
    }
  }

  /// <summary>
  /// Forwards the packet's data field to the owner as channel data, together with the channel's
  /// arguments and delimiter flag.
  /// </summary>
  protected internal override void OnChannelOpened( SshChannel3 channel, ByteReader packet ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireSSHChannelData( channel.GetChannelArgs(), packet.AA(), channel.IsDelimiterFound() );
    }
  }

  protected internal override void OnChannelRequest( SshChannel3 channel, string requestType, ByteReader packet, bool[] success ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireSSHChannelRequest( channel.GetChannelArgs(), requestType, packet.I(), success );
    }
  }

  protected internal override void SendChannelRequestFailure( SshChannel3 channel, string requestType, ByteReader packet ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireSSHChannelRequested( channel.GetChannelArgs(), requestType, packet.I() );
    }
  }

  protected internal override void OnChannelData( SshChannel3 channel ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireSSHChannelReadyToSend( channel.GetChannelArgs() );
    }
  }

  protected internal virtual void OnSshCustomAuth( string[] authPacket ) {
    if ( _sshEvents != null ) {
      _sshEvents.FireSSHCustomAuth( authPacket );
    }
  }

  /// <summary>
  /// With no ISshEvents2 owner, accept[0] keeps the value VerifyDhReply computed, so host key
  /// acceptance then depends on configuration alone.
  /// </summary>
  protected internal virtual void OnServerAuthentication( byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept ) {
    if ( _sshEvents != null ) {
      _sshEvents.FireSSHServerAuthentication( hostKey, fingerprint, keyAlgorithm, certSubject, certIssuer, status, accept );
    }
  }

  protected internal override void OnDebugMessage( string message ) {
    if ( _sshEvents != null ) {
      _sshEvents.FireSSHStatus( message );
    }
  }

  public override void OnLog( int level, string message, string logType ) {
    if ( _sshEvents != null ) {
      _sshEvents.FireLog( level, message, logType );
    }
  }

  /// <summary>
  /// With no owner, the answer array is left as it was passed in: empty, or the stored password
  /// when a prompt matched _passwordPrompt.
  /// </summary>
  protected internal virtual void OnKeyboardInteractive( string name, string instruction, string prompt, string[] response, bool echo ) {
    if ( _sshEvents != null ) {
      _sshEvents.FireSSHKeyboardInteractive( name, instruction, prompt, response, echo );
    }
  }

  protected internal override void OnChannelOpenRequest( string channelType, string channelId, byte[] data, bool[] accept ) {
    if ( _channelEvents != null ) {
      _channelEvents.FireSSHChannelOpenRequest( channelType, channelId, data, accept );
    }
  }
}

}
