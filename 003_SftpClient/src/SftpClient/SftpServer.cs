using System;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
namespace SftpClient{
/// <summary>
/// SSH server that hands every file operation, connection event and log line to an IFileOps
/// listener. Each On and Fire method here does nothing while no listener is set.
/// </summary>
internal sealed class SftpServer: SshServer{
private IFileOps listener = null;
public SftpServer(object owner, object context): base(owner, context){
// The owner becomes the listener only if it implements IFileOps. Otherwise the listener stays null
// until SetListener supplies one.
if(owner is IFileOps){
listener = (IFileOps)(owner);
}
// Defaults live in one method so that Reset can restore the same values.
InitDefaults();
}
private void InitDefaults(){
protocolVersion = (int)(3);
rootDirectory = "";
serverEol = "\r\n";
// Both connection buffers are 262144 bytes (256 KiB).
this.SetConnectionInBufferSize((int)(262144));
this.SetConnectionOutBufferSize((int)(262144));
SetUseUtf8((bool)(true));
}
public override void SetActive(bool active){
// Asking for the state the server is already in does nothing: no root check and no base call.
if(active == ((TcpServer)this).IsListening()){
}else{
if(active == true){
// The root directory is checked only when listening starts, and an empty root skips the check. A
// root changed while already listening is not validated until the next activation.
if(rootDirectory != null && rootDirectory.Length > 0 && !FileHelpers.IsDirectoryPath(rootDirectory)){
throw new EngineException(2001, "The path specified by RootDirectory is not valid: (" + rootDirectory + ").");
}
}
base.SetActive(active);
}
}
public override void SetListener(object value){
// A value that is not an IFileOps, including null, is ignored and the current listener is kept. So
// the listener cannot be cleared through this method.
if(value is IFileOps){
listener = (IFileOps)(value);
}
}
public SftpSession3 GetSession(string connectionId){
// A missing connection gives null. A connection of another type makes the cast throw
// InvalidCastException.
return (SftpSession3)(FindConnection(connectionId));
}
public int GetProtocolVersion(){
return protocolVersion;
}
public void SetProtocolVersion(int version){
// The version is clamped to 1..6: 0 or -5 becomes 1, and 9 becomes 6.
if(!(version > 0)){
version = (int)(1);
} else if(version > 6){
version = (int)(6);
}
protocolVersion = version;
}
/// <summary>
/// This initializer and InitDefaults both set 3.
/// </summary>
private int protocolVersion = (int)(3);
public string GetServerEol(){
return serverEol;
}
public void SetServerEol(string eol){
serverEol = eol;
}
private string rootDirectory = "";
public string GetRootDirectory(){
return rootDirectory;
}
public void SetRootDirectory(string path){
// Null is stored as an empty string, so this setter never leaves the root null. An empty root also
// disables the check in SetActive.
if(path == null){
path = "";
}
rootDirectory = path;
}
private string serverEol = "\r\n";
private bool unixStyleDateFormat = (bool)(false);
public bool GetUnixStyleDateFormat(){
return unixStyleDateFormat;
}
/// <summary>
/// An unknown connection id is ignored without error.
/// </summary>
public void SetFileList(string connectionId, string[] keys){
SftpSession3 session = (SftpSession3)(FindConnection(connectionId));
if(session != null){
session.SetExtensions(keys);
}
}
public override void Reset(){
// The base reset runs first so that InitDefaults reapplies buffer sizes and UTF-8 afterwards.
// InitDefaults does not restore unixStyleDateFormat.
base.Reset();
InitDefaults();
}
/// <summary>
/// Setting names are tested in order, and any name not listed is passed to the base class.
/// Per-connection settings take the connection id from request.e(). An unknown id falls through to
/// the empty-string result. When request.U() is true the current value is returned as text.
/// Otherwise the value is applied and an empty string is returned.
/// </summary>
protected internal override string HandleSetting(ChannelRequest request){
if(request.a("ProtocolVersion")){
if(request.U()){
return (this.GetProtocolVersion()).ToString();
}else this.SetProtocolVersion(request.V());
} else if(request.a("ServerEOL")){
if(request.U()){
return this.GetServerEol();
}else this.SetServerEol(request.P());
} else if(request.a("LongName")){
string connectionId = request.e();
SftpSession3 session = GetSession(connectionId);
if(session != null){
if(request.U()){
return session.GetLastPath();
}else session.SetLastPath(request.P());
}
} else if(request.a("DirListBufferSize")){
string connectionId = request.e();
SftpSession3 session = GetSession(connectionId);
if(session != null){
if(request.U()){
return (session.GetMaxBatchSize()).ToString();
}else session.SetMaxBatchSize(request.V());
}
} else if(request.a("SFTPErrorMessage") || request.a("StatusDescription")){
string connectionId = request.e();
SftpSession3 session = GetSession(connectionId);
if(session != null){
if(request.U()){
return session.GetErrorText();
}else session.SetErrorText(request.P());
}
} else if(request.a("RestrictUserToHomeDir")){
string connectionId = request.e();
SftpSession3 session = GetSession(connectionId);
if(session != null){
if(request.U()){
return (session.GetConnectionName()).ToString();
}else session.SetRestrictToRoot(request.D());
}
} else if(request.a("RootDirectory") || request.a("UserRootDirectory")){
string connectionId = request.e();
SftpSession3 session = GetSession(connectionId);
if(session != null){
if(request.U()){
return session.GetCurrentDirectory();
}else session.SetPendingOutput(request.P());
}
} else if(request.a("ResolveOwnerAndGroup")){
string connectionId = request.e();
SftpSession3 session = GetSession(connectionId);
if(session != null){
if(request.U()){
return (session.GetPassword()).ToString();
}else session.SetAllowWrite(request.D());
}
} else if(request.a("UnixStyleDateFormat")){
// This setting is server-wide, so no connection id is read.
if(request.U()) return (unixStyleDateFormat).ToString();
unixStyleDateFormat = request.D();
}else
{
return base.HandleSetting(request);
}

return "";
}
/// <summary>
/// Server settings are applied to each session when it is created, in the order shown.
/// </summary>
protected internal override ClientConnection2 CreateConnection(System.Net.Sockets.Socket socket, string connectionId){
SftpSession3 connection = (SftpSession3)(new SftpSession3(this, socket, connectionId));
connection.pN(GetSshCert());
connection.pM(GetExtraHostKeys());
connection.pD(GetCompressionAlgorithmList());
connection.pk(GetEncryptionAlgorithmList());
connection.pW(GetKexAlgorithmList());
connection.pQ(this.GetMacAlgorithmList());
string[] algorithms = (string[])(this.GetHostKeyAlgorithms());
// An empty host-key algorithm list aborts creation with 1005 before any of it reaches the session.
if(algorithms.Length == 0){
throw new EngineException(1005, "The specified certificate does not support any configured SSHPublicKeyAlgorithms.");
}
connection.pC(algorithms);
connection.pb(this.GetSignatureAlgorithms());
connection.pt(this.GetSendServerSigAlgs());
connection.pz(this.GetLocalVersion());
connection.SetMaxVersion(this.GetProtocolVersion());
connection.SetPendingOutput(this.GetRootDirectory());
// bool.ToString gives "True" or "False", so the string sent is "LogDebug=True" or
// "LogDebug=False".
connection.Config("LogDebug=" + (GetLogDebug()).ToString());
connection.dK(GetSshLogLevel());
connection.L(GetAuthMethods());
connection.yk(this.GetRekeyThreshold());
connection.f(GetServerKerberosSpn());
connection.b(this.GetMaxAuthAttempts());
connection.D(this.GetUserAuthBanner());
connection.y(GetGssMechanisms());
connection.C(this.GetReportSignatureStatus());
connection.X(this.GetStatusMessage());
return connection;
}
protected internal override void OnConnectionRequest(string address, int port, bool[] accept){
if(listener != null){
listener.FireConnectionRequest(address, port, accept);
}
}
protected internal override void OnError(string connectionId, int errorCode, string description){
if(listener != null){
listener.FireError(connectionId, errorCode, description);
}
}
/// <summary>
/// The base handler runs before the authentication is logged.
/// </summary>
public override void OnUserAuthenticated(string connectionId, string user){
base.OnUserAuthenticated(connectionId, user);
LogUserAuthenticated(user);
}
public override void OnAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm){
SftpSession3 session = (SftpSession3)(GetConnections()[(object)(connectionId)]);
// This one-element array lets the auth handler return a home directory. It is empty if the handler
// sets nothing.
string[] homeDirectory = (string[])(new string[]{""});
FireAuthRequest(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
// The root and active directory are set only for an accepted request. An accepted request whose
// handler left the home directory unset gets an empty root.
if(accept[0] == true){
session.SetRootDirectory(homeDirectory[0]);
session.SetActiveDirectory(user);
}
}
public void FireAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string[] homeDirectory, string keyAlgorithm){
if(listener != null){
listener.FireSSHUserAuthRequest(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
}
}
public override void OnOpenChannel(string connectionId, string channelId, string service, byte[] data, bool[] accept){
LogInfo(connectionId, "Received open channel request for " + service + " service.");
// Only a service that StringHelper.hF matches with "session" is accepted. Every other channel type
// is refused.
if(StringHelper.hF(service, "session")){
accept[0] = (bool)(true);
}else
accept[0] = (bool)(false);

}
public override void OnGlobalRequest(string connectionId, string request, byte[] data){
base.OnGlobalRequest(connectionId, request, data);
}
public override void OnChannelRequest(string connectionId, string channelId, string requestType, byte[] packet, bool[] accept){
if(StringHelper.hF(requestType, "subsystem") == true){
// The first four reads move past the fields ahead of the subsystem name. Their results are
// discarded.
ByteReader reader = new ByteReader(packet);
reader.t();
reader.N();
reader.AW();
reader.y();
string subsystem = reader.AW();
SftpSession3 session = GetSession(connectionId);
LogInfo(connectionId, "Received channel request for subsystem " + subsystem + ".");
if(StringHelper.hF(subsystem, "sftp")){
// Only the first sftp channel id is stored as the endpoint. Later sftp requests on the same
// connection are accepted without replacing it.
if(session.GetEndpoint().Length == 0) session.SetEndpoint(channelId);
accept[0] = (bool)(true);
return;
}
}
// Non-subsystem requests and subsystems other than sftp reach here and are refused.
LogInfo(connectionId, "Received channel request for " + requestType + " .");
accept[0] = (bool)(false);
}
public override void OnChannelData(string connectionId, string channelId, string dataType, byte[] data){
base.OnChannelData(connectionId, channelId, dataType, data);
}
public override void OnServiceRequest(string connectionId, string service, bool[] accept){
LogInfo(connectionId, "Received request for service " + service + ".");
// Only the ssh-userauth service is accepted.
if(StringHelper.hF(service, "ssh-userauth")){
accept[0] = (bool)(true);
}else
accept[0] = (bool)(false);
}
/// <summary>
/// Info messages go to both the status and log events, at level 1 with type "Info".
/// </summary>
public void LogInfo(string connectionId, string message){
OnStatus(connectionId, message);
OnLog(connectionId, (int)(1), message, "Info");
}
public override void OnStatus(string connectionId, string message){
if(listener != null){
listener.FireSSHStatus(connectionId, message);
}
}
public override void OnLog(string connectionId, int logLevel, string message, string logType){
if(listener != null){
listener.FireLog(connectionId, logLevel, message, logType);
}
}
public override void OnChannelClosed(string connectionId, SshChannel3 channel){
base.OnChannelClosed(connectionId, channel);
this.ChangeConnection((bool)(false), (bool)(false));
}
public override void OnConnected(string connectionId, int statusCode, string description, int[] codes, string[] values, string[] names, string[] details){
// The base handler runs before the listener is told, and the same order holds on disconnect.
base.OnConnected(connectionId, statusCode, description, codes, values, names, details);
if(listener != null){
listener.FireConnected(connectionId, statusCode, description, codes, values, names, details);
}
}
protected internal override void OnDisconnected(string connectionId, int statusCode, string description){
base.OnDisconnected(connectionId, statusCode, description);
if(listener != null){
listener.FireDisconnected(connectionId, statusCode, description);
}
}
public void FireResolvePath(string connectionId, string user, string path, int operation, string[] realPath, int[] statusCode){
if(listener != null){
listener.FireResolvePath(connectionId, user, path, operation, realPath, statusCode);
}
}
public void FireDirList(string connectionId, string user, string path, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireDirList(connectionId, user, path, beforeExec, statusCode);
}
}
public void FireFileClose(string connectionId, string user, string path, string handle, int[] statusCode){
if(listener != null){
listener.FireFileClose(connectionId, user, path, handle, statusCode);
}
}
/// <summary>
/// Each attribute is copied into a one-element array so the listener can replace it. Values are
/// written back only when statusCode[0] is 0, otherwise the attributes are left unchanged. The
/// attribute string is parsed last, after the individual fields are set.
/// </summary>
public void FireGetAttributes(string connectionId, string user, string path, int flags, SftpAttributes attributes, int[] statusCode){
if(listener != null){
int[] version = (int[])(new int[]{attributes.GetVersion()});
long[] modifiedTime = (long[])(new long[]{attributes.GetModifiedTime()});
string[] owner = (string[])(new string[]{attributes.GetOwner()});
string[] group = (string[])(new string[]{attributes.GetGroup()});
int[] permissions = (int[])(new int[]{attributes.GetPermissions()});
long[] size = (long[])(new long[]{attributes.GetSize()});
long[] createTime = (long[])(new long[]{attributes.GetCreateTime()});
long[] allocationSize = (long[])(new long[]{attributes.GetAllocationSize()});
int[] linkCount = (int[])(new int[]{attributes.GetLinkCount()});
int[] groupId = (int[])(new int[]{attributes.GetGroupId()});
string[] attributeText = (string[])(new string[]{FileHelpers.BuildAttributeString(attributes)});
listener.FireGetAttributes(connectionId, user, path, flags, version, modifiedTime, owner, group, permissions, size, createTime, allocationSize, linkCount, groupId, attributeText, statusCode);
if(statusCode[0] == (int)(0)){
attributes.SetVersion(version[0]);
attributes.SetModifiedTime(modifiedTime[0]);
attributes.SetOwner(owner[0]);
attributes.SetGroup(group[0]);
attributes.SetPermissions(permissions[0]);
attributes.SetSize(size[0]);
attributes.SetCreateTime(createTime[0]);
attributes.SetAllocationSize(allocationSize[0]);
attributes.SetLinkCount(linkCount[0]);
attributes.SetGroupId(groupId[0]);
FileHelpers.ParseAttributes(attributes, attributeText[0]);
}
}
}
public void FireDirCreate(string connectionId, string user, string path, SftpAttributes attributes, bool beforeExec, int[] statusCode){
if(listener != null){
// Attributes are passed as plain values here, so the listener can change only statusCode.
listener.FireDirCreate(connectionId, user, path, attributes.GetVersion(), attributes.GetModifiedTime(), attributes.GetOwner(), attributes.GetGroup(), attributes.GetPermissions(), attributes.GetSize(), attributes.GetCreateTime(), attributes.GetAllocationSize(), attributes.GetLinkCount(), attributes.GetGroupId(), FileHelpers.BuildAttributeString(attributes), beforeExec, statusCode);
}
}
public void FireDirRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireDirRemove(connectionId, user, path, beforeExec, statusCode);
}
}
public void FireSetAttributes(string connectionId, string user, string path, SftpAttributes attributes, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireSetAttributes(connectionId, user, path, attributes.GetVersion(), attributes.GetModifiedTime(), attributes.GetOwner(), attributes.GetGroup(), attributes.GetPermissions(), attributes.GetSize(), attributes.GetCreateTime(), attributes.GetAllocationSize(), attributes.GetLinkCount(), attributes.GetGroupId(), FileHelpers.BuildAttributeString(attributes), beforeExec, statusCode);
}
}
public void FireFileOpen(string connectionId, string user, string path, int desiredAccess, int flags, SftpAttributes attributes, string[] handle, bool beforeExec, int[] statusCode){
if(listener != null){
// The handle array lets the listener supply the handle for the opened file.
listener.FireFileOpen(connectionId, user, path, desiredAccess, flags, attributes.GetVersion(), attributes.GetModifiedTime(), attributes.GetOwner(), attributes.GetGroup(), attributes.GetPermissions(), attributes.GetSize(), attributes.GetCreateTime(), attributes.GetAllocationSize(), attributes.GetLinkCount(), attributes.GetGroupId(), FileHelpers.BuildAttributeString(attributes), handle, beforeExec, statusCode);
}
}
public void FireFileRead(string connectionId, string user, string handle, long offset, int length, int[] statusCode){
if(listener != null){
listener.FireFileRead(connectionId, user, handle, offset, length, statusCode);
}
}
public void FireFileWrite(string connectionId, string user, string handle, long offset, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireFileWrite(connectionId, user, handle, offset, beforeExec, statusCode);
}
}
public void FireFileRename(string connectionId, string user, string path, string newPath, int flags, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireFileRename(connectionId, user, path, newPath, flags, beforeExec, statusCode);
}
}
public void FireFileRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireFileRemove(connectionId, user, path, beforeExec, statusCode);
}
}
}
}
