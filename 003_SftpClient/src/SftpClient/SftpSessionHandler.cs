/*
 * Runs an SFTP server on top of SshServerBase. It keeps server-wide settings, builds an
 * SftpSession for each accepted socket, and decides service, channel and subsystem requests by
 * testing their names with StringUtil.Ao against "ssh-userauth", "session" and "sftp". Events go
 * out through an optional ISftpEvents sink, taken from the owner or from SetEventSink; every Fire
 * call is skipped while no sink is set. The Notify methods let session code raise file-operation
 * events, with out-values passed as one-element arrays that the handler may overwrite.
 * ProcessRecordAsync handles named settings and passes unknown names to the base class.
 */
using System;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using nsoftware.RaldaRix;

namespace SftpClient {
   internal sealed class SftpSessionHandler : SshServerBase
   {

  /// <summary>
  /// Stays null unless the owner or a later sink implements ISftpEvents; each event method checks
  /// it before firing.
  /// </summary>
  private ISftpEvents events;

  /// <summary>
  /// Held within 1..6 by SetProtocolVersion and handed to each new session in CreateSession.
  /// </summary>
  private int protocolVersion = 3;

  /// <summary>
  /// An empty value means StartListeningAsync skips its existence check; the value is also passed
  /// to each new session.
  /// </summary>
  private string rootDirectory = "";

  /// <summary>
  /// Not validated, so SetServerEol stores any string, including null.
  /// </summary>
  private string serverEol = "\r\n";

  /// <summary>
  /// ResetDefaults does not touch this flag, so it keeps its value across ReloadAsync.
  /// </summary>
  private bool unixStyleDateFormat = false;


 /// <summary>
 /// The owner is checked for ISftpEvents so events work without a separate SetEventSink call;
 /// ResetDefaults then sets the base-class values as well as the fields.
 /// </summary>
 public SftpSessionHandler (object owner, object settings) : base(owner, settings) {

  if (owner is ISftpEvents) {

   events = (ISftpEvents)owner;

  }

  ResetDefaults();

 }


 /// <summary>
 /// Restores the three fields to their initial values and pushes fixed values into the base class;
 /// the date-format flag is left unchanged.
 /// </summary>
 private void ResetDefaults() {

  protocolVersion = 3;

  rootDirectory = "";

  serverEol = "\r\n";

  BZ(262144);

  dF(262144);

  P(true);

 }


 /// <summary>
 /// Returns early when the requested state already holds. When enabling, a non-empty root directory
 /// must exist, otherwise SshException 2001 is thrown before the base is told to listen. Disabling
 /// skips the check.
 /// </summary>
 public override async Task StartListeningAsync(bool enable) {

  if (enable == IsListening()) { return; }


  if (enable) {

   if ((rootDirectory != null) && (rootDirectory.Length > 0) && !FileProtocol.IsExistingEntry(rootDirectory)) {

    throw new SshException(2001, "The path specified by RootDirectory is not valid: (" + rootDirectory + ").");

   }

  }


  await base.StartListeningAsync(enable);


 }


 /// <summary>
 /// A sink that does not implement ISftpEvents is ignored, and the previous sink stays in place.
 /// </summary>
 public override void SetEventSink(object sink) {

  if (sink is ISftpEvents) {

   events = (ISftpEvents)sink;

  }

 }


 /// <summary>
 /// ApplySessionAsync and ProcessRecordAsync check the result for null before using it.
 /// </summary>
 public SftpSession GetSession(string connectionId) {

  return (SftpSession)b((object)connectionId);

 }



 public int GetProtocolVersion() {

  return protocolVersion;

 }


 /// <summary>
 /// Clamps out-of-range input instead of rejecting it: 0 or -5 becomes 1, 9 becomes 6, and 4 stays
 /// 4.
 /// </summary>
 public void SetProtocolVersion(int version) {

  if (version <= 0) { version = 1; }

  else if (version > 6) { version = 6; }


  protocolVersion = version;

 }


 public string GetServerEol() {

  return serverEol;

 }


 public void SetServerEol(string eol) {

  serverEol = eol;

 }


 public string GetRootDirectory() {

  return rootDirectory;

 }


 /// <summary>
 /// Null becomes "", so later length checks see an empty string rather than null.
 /// </summary>
 public void SetRootDirectory(string path) {

  if (path == null) { path = ""; }

  rootDirectory = path;

 }


 public bool GetUnixStyleDateFormat() {

  return unixStyleDateFormat;

 }


 /// <summary>
 /// An unknown connection id is ignored silently, with no exception.
 /// </summary>
 public async Task ApplySessionAsync(string connectionId, string[] arguments) {


  SftpSession session = (SftpSession)b((object)connectionId);


  if (session != null) {


   session.SetArguments(arguments);


  }


 }


 /// <summary>
 /// Resetting after the base reload means these defaults are the values left in place.
 /// </summary>
 public override async Task ReloadAsync() {


  await base.ReloadAsync();


  this.ResetDefaults();


 }


 /// <summary>
 /// Branches are tried in order against setting names, and the first match handles the request. In
 /// each branch, when U() is true the current value is returned as a string; otherwise the request
 /// value is stored and "" is returned.
 /// </summary>
 protected internal override async Task<string> ProcessRecordAsync(ConfigurationRequest request) {

  string result;


  if (request.W("ProtocolVersion")) {

   if (request.U()) {

    result = GetProtocolVersion().ToString() ?? "";

   } else {

    // The value goes through SetProtocolVersion, so it is clamped to 1..6.
    SetProtocolVersion(request.V());

    result = "";

   }

  } else if (request.W("ServerEOL")) {

   if (request.U()) {

    result = GetServerEol() ?? "";

   } else {

    SetServerEol(request.P());

    result = "";

   }

  } else if (request.W("LongName")) {

   // Per-connection branches look up the session by id. A read returns the session's value
   // directly. A write, or any request for an unknown connection, yields "".
   string connectionId = request.e();

   SftpSession session = GetSession(connectionId);

   if (session != null) {

    if (request.U()) {

     return session.GetLastError();

    } else {

     session.SetLastError(request.P());

    }

   }

   result = "";

  } else if (request.W("DirListBufferSize")) {

   string connectionId = request.e();

   SftpSession session = GetSession(connectionId);

   if (session != null) {

    if (request.U()) {

     return session.GetMaxHandles().ToString() ?? "";

    } else {

     session.SetMaxHandles(request.V());

    }

   }

   result = "";

  } else if (request.W("SFTPErrorMessage") || request.W("StatusDescription")) {

   string connectionId = request.e();

   SftpSession session = GetSession(connectionId);

   if (session != null) {

    if (request.U()) {

     return session.GetCipherNames();

    } else {

     session.SetMacAlgorithmList(request.P());

    }

   }

   result = "";

  } else if (request.W("RestrictUserToHomeDir")) {

   string connectionId = request.e();

   SftpSession session = GetSession(connectionId);

   if (session != null) {

    if (request.U()) {

     return session.GetMacAlgorithmNames().ToString() ?? "";

    } else {

     session.SetChrootEnabled(request.D());

    }

   }

   result = "";

  } else if (request.W("RootDirectory") || request.W("UserRootDirectory")) {

   string connectionId = request.e();

   SftpSession session = GetSession(connectionId);

   if (session != null) {

    if (request.U()) {

     return session.GetCurrentDirectory();

    } else {

     session.SetHostKeyAlgorithmList(request.P());

    }

   }

   result = "";

  } else if (request.W("ResolveOwnerAndGroup")) {

   string connectionId = request.e();

   SftpSession session = GetSession(connectionId);

   if (session != null) {

    if (request.U()) {

     return session.GetLocalPort2().ToString() ?? "";

    } else {

     session.SetFollowSymlinks(request.D());

    }

   }

   result = "";

  } else if (request.W("UnixStyleDateFormat")) {

   // A read returns bool.ToString(), that is "True" or "False".
   if (request.U()) {

    result = unixStyleDateFormat.ToString() ?? "";

   } else {

    unixStyleDateFormat = request.D();

    result = "";

   }

  } else {

   // Any name not matched above is handled by the base class, and its answer is returned
   // unchanged.
   string baseResult = await base.ProcessRecordAsync(request);

   result = baseResult;

  }


  return result;


 }


 /// <summary>
 /// Copies the base-class settings and the server-level protocol version and root directory into a
 /// new session. The session is returned only when every step succeeds.
 /// </summary>
 protected internal override ConnectionSettings CreateSession(Socket socket, string connectionId) {

  SftpSession session = new SftpSession(this, socket, connectionId);

  session.SetHostKeyPair(t());

  session.SetKexSettings(I());

  session.SetHostKeyAlgorithms(X());

  session.SetMacAlgorithms(J());

  session.SetKexAlgorithms(y());

  session.SetCompressionAlgorithms(M());


  string[] algorithms = D();

  // An empty array from D(), for example zero usable algorithms, throws SshException 1005, so no
  // session is returned for this socket.
  if (algorithms.Length == 0) {

   throw new SshException(1005, "The specified certificate does not support any configured SSHPublicKeyAlgorithms.");

  }


  session.SetCipherAlgorithms(algorithms);

  session.SetCertificateAlgorithmList(r());

  session.SetNoDelay(P());

  session.SetRemoteVersion(Ay());

  session.SetDhGroup(GetProtocolVersion());

  session.SetHostKeyAlgorithmList(GetRootDirectory());

  TaskHelper.L<string>(session.R("LogDebug=" + AX().ToString()));

  session.SetChannelCounter(OF());

  session.SetMaxAuthAttempts(AM());

  session.SetReceivedBytes(AJ());

  session.SetHostName(Ab());

  session.k(z());

  session.SetOutputBuffer(AN());

  session.SetChannelPacketSize(AA());

  session.SetAgentForwarding(Ah());

  session.SetStatusText(AG());


  return session;


 }


 /// <summary>
 /// accept is a one-element array; when no sink is set it keeps whatever value the caller put
 /// there.
 /// </summary>
 protected internal override void OnConnectionRequest(string address, int port, bool[] accept) {

  if (events != null) { events.FireConnectionRequest(address, port, accept); }

 }


 protected internal override void OnError(string connectionId, int errorCode, string description) {

  if (events != null) { events.FireError(connectionId, errorCode, description); }

 }


 /// <summary>
 /// The base authentication runs to completion before ql is awaited.
 /// </summary>
 public override async Task OnAuthenticateAsync(string userName, string password) {

  await base.OnAuthenticateAsync(userName, password);

  await ql(password);

 }


 /// <summary>
 /// The home directory starts as "" in a one-element array that the handler may fill. Only when
 /// accept[0] ends up true does the session get that root path and the user name; an untouched
 /// array gives a root path of "".
 /// </summary>
 public override void OnUserAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm) {

  SftpSession session = (SftpSession)mm()[connectionId];

  string[] homeDir = {""};


  FireUserAuthRequest(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDir, keyAlgorithm);


  if (accept[0]) {

   session.SetRootPath(homeDir[0]);

   session.SetOutputBuffer(user);

  }


 }


 public void FireUserAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string[] homeDir, string keyAlgorithm) {

  if (events != null) { events.FireSSHUserAuthRequest(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDir, keyAlgorithm); }

 }


 /// <summary>
 /// Only channels of type "session" are accepted; every other channel type is refused.
 /// </summary>
 public override void OnChannelOpenRequest(string connectionId, string channelId, string service, byte[] parameters, bool[] accept) {

  LogInfo(connectionId, "Received open channel request for " + service + " service.");


  if (StringUtil.Ao(service, "session")) {


   accept[0] = true;


  } else {


   accept[0] = false;


  }


 }


 public override void OnChannelDataReceived(string connectionId, string channelId, byte[] data) {

  base.OnChannelDataReceived(connectionId, channelId, data);

 }


 /// <summary>
 /// A subsystem request succeeds only for "sftp"; any other request type or subsystem name ends
 /// with success[0] false.
 /// </summary>
 public override void OnSubsystemRequest(string connectionId, string channelId, string requestType, byte[] packet, bool[] success) {

  if (StringUtil.Ao(requestType, "subsystem")) {

   PacketBuffer buffer = new PacketBuffer(packet);

   // Skips the message byte, the recipient channel, the request name and the want-reply flag, so
   // the next string read is the subsystem name.
   buffer.ReadByte(); buffer.ReadInt32(); buffer.ReadDecoded(); buffer.ReadBool();

   string subsystem = buffer.ReadDecoded();


   SftpSession session = GetSession(connectionId);

   LogInfo(connectionId, "Received channel request for subsystem " + subsystem + ".");


   if (StringUtil.Ao(subsystem, "sftp")) {


    // The channel id is stored only while the session has no user name yet.
    if (session.GetUserName().Length == 0) { session.SetCipherAlgorithmList(channelId); }


    success[0] = true;


    return;

   }

  }


  // Reached for any request type other than "subsystem" and for any subsystem other than "sftp".
  LogInfo(connectionId, "Received channel request for " + requestType + " .");

  success[0] = false;


 }


 public override void OnChannelRequest(string connectionId, string channelId, string requestType, byte[] packet) {

  base.OnChannelRequest(connectionId, channelId, requestType, packet);


 }


 /// <summary>
 /// Only "ssh-userauth" is accepted; any other service is refused.
 /// </summary>
 public override void OnServiceRequest(string connectionId, string service, bool[] accept) {

  LogInfo(connectionId, "Received request for service " + service + ".");


  if (StringUtil.Ao(service, "ssh-userauth")) {

   accept[0] = true;

  } else {

   accept[0] = false;

  }


 }


 /// <summary>
 /// Sends the message both as status and as a level-1 "Info" log entry, so a sink sees it through
 /// both events.
 /// </summary>
 public void LogInfo(string connectionId, string message) {

  OnStatus(connectionId, message);

  OnLog(connectionId, 1, message, "Info");


 }


 public override void OnStatus(string connectionId, string message) {

  if (events != null) { events.FireSSHStatus(connectionId, message); }

 }


 public override void OnLog(string connectionId, int logLevel, string message, string logType) {

  if (events != null) { events.FireLog(connectionId, logLevel, message, logType); }

 }


 /// <summary>
 /// The base handler finishes before X(false, false) is awaited.
 /// </summary>
 public override async Task OnFileOperationAsync(string connectionId, SshChannel2 channel) {

  await base.OnFileOperationAsync(connectionId, channel);

  await X(false, false);

 }


 /// <summary>
 /// The base class handles the connection first, then the sink is told.
 /// </summary>
 public override void OnConnected(string connectionId, int statusCode, string description, int[] values, string[] first, string[] second, string[] third) {

  base.OnConnected(connectionId, statusCode, description, values, first, second, third);

  if (events != null) { events.FireConnected(connectionId, statusCode, description, values, first, second, third); }

 }


 /// <summary>
 /// The sink hears of the disconnect only after the base teardown has completed.
 /// </summary>
 protected internal override async Task OnDisconnectedAsync(string connectionId, int statusCode, string description) {

  await base.OnDisconnectedAsync(connectionId, statusCode, description);

  if (events != null) { events.FireDisconnected(connectionId, statusCode, description); }

 }


 /// <summary>
 /// statusCode and realPath are one-element arrays the handler may overwrite; without a sink they
 /// keep the caller's values.
 /// </summary>
 public void NotifyResolvePath(string connectionId, string user, string path, int controlFlags, string[] realPath, int[] statusCode) {

  if (events != null) { events.FireResolvePath(connectionId, user, path, controlFlags, realPath, statusCode); }

 }


 public void NotifyDirList(string connectionId, string user, string path, bool beforeExec, int[] statusCode) {

  if (events != null) { events.FireDirList(connectionId, user, path, beforeExec, statusCode); }

 }


 public void NotifyFileClose(string connectionId, string user, string path, string handle, int[] statusCode) {

  if (events != null) { events.FireFileClose(connectionId, user, path, handle, statusCode); }

 }


 /// <summary>
 /// Copies each entry field into a one-element array so the handler can edit it. The edits are
 /// written back to the entry only when statusCode[0] is 0; with no sink the entry is left
 /// unchanged.
 /// </summary>
 public void NotifyGetAttributes(string connectionId, string user, string path, int flags, ArchiveEntry entry, int[] statusCode) {

  if (events != null) {

   int[] kind = {entry.GetKind()};

   long[] size = {entry.GetSize()};

   string[] ownerId = {entry.GetOwnerId()};

   string[] groupId = {entry.GetGroupId()};

   int[] mode = {entry.GetMode()};

   long[] modifiedTime = {entry.GetModifiedTime()};

   long[] createdTime = {entry.GetCreatedTime()};

   long[] accessTime = {entry.GetAccessTime()};

   int[] diskNumber = {entry.GetDiskNumber()};

   int[] internalAttributes = {entry.GetInternalAttributes()};

   // The stat attributes go out as one string and are parsed back with ApplyStatAttributes after a
   // successful event.
   string[] statAttributes = {FileProtocol.BuildStatAttributes(entry)};


   events.FireGetAttributes(connectionId, user, path, flags, kind, size, ownerId, groupId, mode, modifiedTime, createdTime, accessTime, diskNumber, internalAttributes, statAttributes, statusCode);


   if (statusCode[0] == 0) {


    entry.SetKind(kind[0]);

    entry.SetSize(size[0]);

    entry.SetOwnerId(ownerId[0]);

    entry.SetGroupId(groupId[0]);

    entry.SetMode(mode[0]);

    entry.SetModifiedTime(modifiedTime[0]);

    entry.SetCreatedTime(createdTime[0]);

    entry.SetAccessTime(accessTime[0]);

    entry.SetDiskNumber(diskNumber[0]);

    entry.SetInternalAttributes(internalAttributes[0]);

    FileProtocol.ApplyStatAttributes(entry, statAttributes[0]);



   }


  }


 }


 /// <summary>
 /// The entry is passed field by field, so the handler cannot change it; only statusCode comes
 /// back.
 /// </summary>
 public void NotifyDirCreate(string connectionId, string user, string path, ArchiveEntry entry, bool beforeExec, int[] statusCode) {

  if (events != null) { events.FireDirCreate(connectionId, user, path, entry.GetKind(), entry.GetSize(), entry.GetOwnerId(), entry.GetGroupId(), entry.GetMode(), entry.GetModifiedTime(), entry.GetCreatedTime(), entry.GetAccessTime(), entry.GetDiskNumber(), entry.GetInternalAttributes(), FileProtocol.BuildStatAttributes(entry), beforeExec, statusCode); }

 }


 public void NotifyDirRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode) {

  if (events != null) { events.FireDirRemove(connectionId, user, path, beforeExec, statusCode); }

 }


 public void NotifySetAttributes(string connectionId, string user, string path, ArchiveEntry entry, bool beforeExec, int[] statusCode) {

  if (events != null) { events.FireSetAttributes(connectionId, user, path, entry.GetKind(), entry.GetSize(), entry.GetOwnerId(), entry.GetGroupId(), entry.GetMode(), entry.GetModifiedTime(), entry.GetCreatedTime(), entry.GetAccessTime(), entry.GetDiskNumber(), entry.GetInternalAttributes(), FileProtocol.BuildStatAttributes(entry), beforeExec, statusCode); }

 }


 /// <summary>
 /// Besides statusCode, the handler may set handle[0]; the entry fields go out by value only.
 /// </summary>
 public void NotifyFileOpen(string connectionId, string user, string path, int desiredAccess, int flags, ArchiveEntry entry, string[] handle, bool beforeExec, int[] statusCode) {

  if (events != null) { events.FireFileOpen(connectionId, user, path, desiredAccess, flags, entry.GetKind(), entry.GetSize(), entry.GetOwnerId(), entry.GetGroupId(), entry.GetMode(), entry.GetModifiedTime(), entry.GetCreatedTime(), entry.GetAccessTime(), entry.GetDiskNumber(), entry.GetInternalAttributes(), FileProtocol.BuildStatAttributes(entry), handle, beforeExec, statusCode); }

 }


 public void NotifyFileRead(string connectionId, string user, string handle, long offset, int length, int[] statusCode) {

  if (events != null) { events.FireFileRead(connectionId, user, handle, offset, length, statusCode); }

 }


 /// <summary>
 /// As with the other Notify methods, beforeExec is passed unchanged and only statusCode can come
 /// back.
 /// </summary>
 public void NotifyFileWrite(string connectionId, string user, string handle, long offset, bool beforeExec, int[] statusCode) {

  if (events != null) { events.FireFileWrite(connectionId, user, handle, offset, beforeExec, statusCode); }

 }


 public void NotifyFileRename(string connectionId, string user, string path,  string newPath, int flags, bool beforeExec, int[] statusCode) {

  if (events != null) { events.FireFileRename(connectionId, user, path, newPath, flags, beforeExec, statusCode); }

 }


 public void NotifyFileRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode) {

  if (events != null) { events.FireFileRemove(connectionId, user, path, beforeExec, statusCode); }

 }

 }

}
