/*
 * Builds and sends the handshake hello messages, processes the server key exchange and the end of
 * the server hello stage, checks the peer's Finished message, and publishes the negotiated
 * parameters. The methods share the handshake transcript buffer bxr, the security parameters and
 * HandshakeState, which moves from 0 when a hello is sent to 8 after ServerHelloDone and 10 once
 * parameters are reported. VerifyFinished stores the peer verify data in y or bza, and
 * SendServerHello later writes it into the 0xFF01 extension. ReportSessionParameters drops the
 * transcript and completes the handshake through Xs, unless a rehandshake was in progress.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
namespace SftpClient {
internal sealed partial class ServerHandshake : IAsyncStreamOps {
private async Task SendClientHello() {
this.HandshakeState = 0;
this.B = null;
// The existing transcript and parameters are kept only when bxr exists, W() is true and
// UseExtendedMasterSecret is set; otherwise both start fresh.
if (this.bxr == null || !this.W() || (this.SecurityParameters != null && !this.SecurityParameters.UseExtendedMasterSecret)) {
this.bxr = new PacketBuffer();
this.SecurityParameters = this.BV();
}
this.SecurityParameters.CipherSuiteId = this.Bi();
// Outside DTLS, and without UseExtendedMasterSecret, the record version follows the offered
// version from Bi().
if (!this.IsDtls && !this.SecurityParameters.UseExtendedMasterSecret) {
this.SecurityParameters.ProtocolVersion = this.SecurityParameters.CipherSuiteId;
}
// When W() holds, 772 (0x0304, reported as TLS1.3 below) replaces the offered version for cipher
// selection.
this.byl = CipherSuite.W(this.O, this.W() ? 772 : this.SecurityParameters.CipherSuiteId, this.h, this.bxy, SessionBase.useFipsMode);
this.LogMessage(this.Bu());
this.LogMessage(ServerHandshake.Rw(this.byl));
// Both lists are cleared before the hello is built, so nothing from an earlier attempt is carried
// over.
this.byp.Clear();
this.byo.Clear();
if (this.W() && this.Bp() && this.bxu.GetHash().Length != 0 && this.bxu.HasNonce()) {
this.Bm();
}
PacketBuffer helloBuffer = this.VT();
if (this.LogEnabled) this.DebugDump("ClientHello", helloBuffer.ToArray());
await this.Xd(helloBuffer);
this.LogMessage("ClientHello message sent");
}
private async Task SendSsl2ClientHello() {
this.HandshakeState = 0;
this.B = null;
this.bxr = new PacketBuffer();
this.SecurityParameters = this.BV();
PacketBuffer buffer = new PacketBuffer();
// Placeholder for the two-byte record header, which is patched at offset 0 once the length is
// known.
buffer.WriteInt16(0);
buffer.WriteRawByte((byte) 1);
this.SecurityParameters.CipherSuiteId = this.Bi();
buffer.WriteShort(this.SecurityParameters.CipherSuiteId);
this.LogMessage(this.Bu());
int[] cipherSpecs = CipherSuite.W(this.O, this.SecurityParameters.CipherSuiteId, this.h, this.bxy, SessionBase.useFipsMode);
byte[] sessionId = this.SecurityParameters.SessionIdentifier;
if (sessionId == null) {
sessionId = SessionBase.emptyBytes;
}
// Each cipher spec is written as three bytes, so eight specs give a length field of 24.
buffer.WriteInt16(cipherSpecs.Length * 3);
buffer.WriteInt16(sessionId.Length);
buffer.WriteInt16(16);
int index;
for (index = 0; index < cipherSpecs.Length; index++) buffer.WriteInt24(cipherSpecs[index]);
this.LogMessage(ServerHandshake.Rw(cipherSpecs));
buffer.AppendBytes(sessionId);
for (index = 0; index < 16; index++) {
this.SecurityParameters.MasterSecret[index] = 0;
}
buffer.AppendRange(this.SecurityParameters.MasterSecret, 16, 16);
// The length excludes the header itself; setting the top bit marks a two-byte header, so a 50-byte
// body gives 0x8032.
int recordLength = buffer.GetLength() - 2;
recordLength = (recordLength & 0x7FFF) | 0x8000;
buffer.WriteShortAt(0, recordLength);
// Only the bytes after the header go into the transcript.
this.bxr.AppendRange(buffer.GetData(), 2, buffer.GetLength() - 2);
await this.Xt(buffer);
this.LogMessage("ClientHello (SSL2) message sent");
}
private async Task SendServerHello(TlsContext context) {
bool useLegacyVersion = TlsContext.IsTls13Version(context.ProtocolVersion);
PacketBuffer message = this.XH(2);
// For versions IsTls13Version accepts, the version field carries 771 (0x0303, reported as TLS1.2)
// and the real version goes in extension 43 below.
if (useLegacyVersion) message.WriteInt16(771); else message.WriteShort(context.ProtocolVersion);
message.AppendBytes(context.PreMasterSecret);
message.WriteByte(context.SessionIdentifier.Length);
message.AppendBytes(context.SessionIdentifier);
int cipherSuiteId = context.LocalRecordState.j.hY();
message.WriteInt16(cipherSuiteId);
PacketBuffer extensions = new PacketBuffer();
if (this.IsDtls) {
message.WriteByte(context.LocalRecordState.t());
// Extension 51 holds the named group from W() and its length-prefixed key bytes from qF().
extensions.WriteInt16(51);
PacketBuffer innerBuffer = new PacketBuffer();
innerBuffer.WriteInt16(context.KeyExchange.W());
byte[] keyBytes = context.KeyExchange.qF();
innerBuffer.WriteInt16(keyBytes.Length);
innerBuffer.AppendBytes(keyBytes);
extensions.WriteInt16(innerBuffer.GetLength());
extensions.AppendBytes(innerBuffer.ToArray());
innerBuffer.Reset();
innerBuffer.WriteShort(context.ProtocolVersion);
extensions.WriteInt16(43);
extensions.WriteInt16(innerBuffer.GetLength());
extensions.AppendBytes(innerBuffer.ToArray());
// A negative bys means nothing is sent for extension 41; otherwise it goes out as a two-byte
// value.
if (this.bys >= 0) {
extensions.WriteInt16(41);
extensions.WriteInt16(2);
extensions.WriteInt16(this.bys);
}
innerBuffer = null;
keyBytes = null;
} else {
message.WriteByte(context.LocalRecordState.t());
// The point format list from x is only added for suites that Vi accepts.
if (CipherSuite.Vi(cipherSuiteId)) {
PacketBuffer pointFormats = new PacketBuffer();
for (int index = 0; index < ServerHandshake.x.Length; index++) pointFormats.WriteByte(ServerHandshake.x[index]);
this.Q(extensions, 11, pointFormats.ToArray(), 1);
pointFormats = null;
}
if (this.byz) {
// With no stored verify data the extension body is empty; otherwise it holds the values that
// VerifyFinished saved in y and bza.
if (this.y.Length == 0) {
this.Q(extensions, 0xFF01, SessionBase.emptyBytes, 1);
} else {
this.Q(extensions, 0xFF01, StringUtil.AE(this.y, this.bza), 1);
}
}
if (this.byv) {
// A raw extension of type 0x0017 with a zero-length body.
extensions.AppendBytes(new byte[4] {0x00, 0x17, 0x00, 0x00});
}
}
int extensionsSize = extensions.GetLength();
// The extensions length prefix is written only when there is at least one extension, so an empty
// block leaves the message ending after the byte from t().
if (extensionsSize > 0) {
message.WriteInt16(extensionsSize);
message.AppendBytes(extensions.ToArray());
}
await this.Xd(message);
if (this.LogEnabled) {
this.DebugDump("ServerHello", message.ToArray());
}
this.LogMessage("ServerHello message sent");
}
private async Task ProcessServerHelloDone() {
this.LogMessage("ServerHelloDone message received");
this.HandshakeState = 8;
this.VV();
Exception failure = null;
try {
// Resumed sessions run VH before Vo and Ba after it.
if (this.SecurityParameters.IsSessionResumed) {
await this.VH();
}
await this.Vo();
if (this.SecurityParameters.IsSessionResumed) {
await this.Ba();
}
await this.VL();
await this.RI(this.SecurityParameters);
}
catch (Exception ex) {
failure = ex;
}
await this.VB();
if (failure != null) throw failure;
}
private async Task ProcessServerKeyExchange(PacketBuffer buffer) {
RSAParameters rsaParameters = new RSAParameters();
int modulusStart = buffer.GetPosition();
rsaParameters.Modulus = buffer.ReadBytes(buffer.ReadInt16());
rsaParameters.Exponent = buffer.ReadBytes(buffer.ReadInt16());
int exponentEnd = buffer.GetPosition();
// The signed data is the raw bytes from the modulus length through the end of the exponent, cut
// out before the signature fields are read.
byte[] signedParams = buffer.GetSegment(modulusStart, exponentEnd - modulusStart);
bool usePss = false;
// The default hash depends on hs(), and it is only replaced on TLS 1.2 connections, which carry a
// signature scheme.
string hashName = this.SecurityParameters.LocalRecordState.j.hs() ? "MD5SHA1" : "SHA1";
if (this.SecurityParameters.IsTls12()) {
int signatureScheme = buffer.ReadInt16();
if (this.SecurityParameters.LocalRecordState.j.hs()) {
hashName = "SHA256";
if (this.SecurityParameters.ProtocolVersionIndex == 2) hashName = "SHA384";
}
// 513, 1025, 1281 and 1537 are RSA PKCS#1 schemes; 2052 to 2054 and 2057 to 2059 are RSA-PSS. An unknown
// value keeps the default hash and is only logged.
if (signatureScheme == 513) hashName = "SHA1";
else if (signatureScheme == 1025) hashName = "SHA256";
else if (signatureScheme == 1281) hashName = "SHA384";
else if (signatureScheme == 1537) hashName = "SHA512";
else if (signatureScheme == 2052 || signatureScheme == 2057) {
hashName = "SHA256";
usePss = true;
} else if (signatureScheme == 2053 || signatureScheme == 2058) {
hashName = "SHA384";
usePss = true;
} else if (signatureScheme == 2054 || signatureScheme == 2059) {
hashName = "SHA512";
usePss = true;
} else {
this.LogMessage("onServerRSAKeyExchange: Unknown hash algorithm value 0x" + StringUtil.yu(signatureScheme));
}
}
// The signature is checked before the RSA parameters are stored, so a bad signature leaves the
// parameters unchanged.
await this.VerifyKeyExchangeSignature(signedParams, buffer, hashName, usePss);
this.SecurityParameters.SetRsaParameters(rsaParameters);
this.SessionKey = this.DeriveSessionKeys(this.SecurityParameters.PeerCertificate, hashName, usePss);
}
private async Task SendClientKeyExchange(PacketBuffer buffer, int length) {
// Any state other than 8 or 4 waits for the message first.
if (!(this.HandshakeState == 8 || this.HandshakeState == 4)) {
await this.WaitForMessage("ClientKeyExchange");
}
// The handler is chosen by the key exchange kind from b(): 1 and 2 go to VT, 11 to 15 to Ra, and
// everything else to Vk.
switch (this.SecurityParameters.LocalRecordState.j.b()) {
case 1:
case 2:
this.VT(buffer, length);
break;
case 11:
case 12:
case 13:
case 14:
case 15:
this.Ra(buffer);
break;
default:
this.Vk(buffer, length);
break;
}
}
private async Task VerifyFinished(PacketBuffer buffer, int length) {
// When bzg is set, Vs runs before the state check and the comparison.
if (this.bzg) {
this.Vs();
}
if (this.HandshakeState != 8) {
await this.WaitForMessage("Finished");
}
byte[] theirVerify = buffer.ReadBytes(length);
this.DebugDump("theirVerify", theirVerify);
byte[] label = this.bxo.GetFinishedLabel(false);
this.DebugDump("label", label);
// The expected verify data is computed from the negotiated parameters in bxo, using the label
// returned by GetFinishedLabel(false).
byte[] ourVerify = this.ReadSignatureSchemes(this.bxo, label, false);
this.DebugDump("ourVerify", ourVerify);
// On a mismatch an alert is raised before the exception, so the peer is told why the handshake
// stopped.
if (!StringUtil.t(ourVerify, theirVerify)) {
await this.RaiseAlert(2, 40);
throw new SshException(286, "Could not verify the Finished message received");
}
// The verify data goes to bza or y depending on FailWithAlert(), and SendServerHello later puts it
// in its 0xFF01 extension.
if (this.FailWithAlert()) {
this.bza = theirVerify;
} else {
this.y = theirVerify;
}
this.LogMessage("Finished message received and verified successfully");
}
private async Task UnexpectedMessage(string messageName) {
await this.RaiseAlert(2, 10);
this.LogMessage("Unexpected " + messageName + " message received from peer. Aborting.");
throw new SshException(276, messageName);
}
private async Task ReportSessionParameters() {
String summary = "Negotiated SSL parameters:";
summary = summary + (" Protocol: ");
short protocolVersion = this.bxo.ProtocolVersion;
String versionName = "";
// Versions not listed here give an empty name in both the summary and the SSLNegotiatedVersion
// value.
switch (protocolVersion) {
case 0x0300:
versionName = "SSL3";
break;
case 0x0301:
versionName = "TLS1";
break;
case 0x0302:
versionName = "TLS1.1";
break;
case 0x0303:
versionName = "TLS1.2";
break;
case 0x0304:
versionName = "TLS1.3";
break;
default:
versionName = "";
break;
}
summary = summary + (versionName);
CipherSuite cipherSuite = this.bxo.LocalRecordState.j;
// V() is multiplied by 8 for the strength in bits, so 32 gives 256.
summary = summary + (" Cipher: " + cipherSuite.P() + " Cipher strength: " + (cipherSuite.V() * 8));
if (!cipherSuite.hU()) {
summary = summary + (" Hash: " + cipherSuite.hP());
summary = summary + (" Hash Strength: " + StringUtil.AR(cipherSuite.I(), 4));
}
String keyExchangeName = "";
if (this.IsDtls) keyExchangeName = TlsUtilities.GetNamedGroupName(this.bxo.KeyExchange.W()); else keyExchangeName = cipherSuite.a();
summary = summary + (" Key exchange: " + keyExchangeName + " Key exchange strength: " + this.bxo.GetMaxSignatureBits());
if (this.IsDtls) {
summary = summary + (" Local Signature scheme: " + (this.bxo.NegotiatedSignatureScheme == 0 ? "None" : TlsUtilities.GetSignatureSchemeName(this.bxo.NegotiatedSignatureScheme)));
summary = summary + (" Remote Signature scheme: " + (this.bxo.SignatureSchemeId == 0 ? "None" : TlsUtilities.GetSignatureSchemeName(this.bxo.SignatureSchemeId)));
} else {
summary = summary + (" Local Signature scheme: " + (this.byi.Length == 0 ? "None" : this.byi));
summary = summary + (" Remote Signature scheme: " + (this.SessionKey.Length == 0 ? "None" : this.SessionKey));
}
// byy receives the same values as the log summary, under fixed keys.
Utilities.SyncSet(this.byy, "SSLNegotiatedVersion", versionName);
Utilities.SyncSet(this.byy, "SSLNegotiatedCipher", cipherSuite.P());
Utilities.SyncSet(this.byy, "SSLNegotiatedCipherSuite", cipherSuite.hV());
Utilities.SyncSet(this.byy, "SSLNegotiatedKeySize", (cipherSuite.V() * 8).ToString() ?? "");
Utilities.SyncSet(this.byy, "SSLNegotiatedKeyExchange", keyExchangeName);
Utilities.SyncSet(this.byy, "SSLNegotiatedKeyExchangeSize", (this.bxo.GetMaxSignatureBits()).ToString() ?? "");
if (this.IsDtls) {
try {
byte[] handshakeHash = this.bxo.ComputeHandshakeHash(this.bxr.ToArray());
// In DTLS mode ServerRandom is derived from the session hash and a hash of the whole transcript,
// so it must run before bxr is released.
this.bxo.ServerRandom = CipherSuite.L(this.bxo.LocalRecordState.j.dlq(), this.bxo.SessionHash, TlsUtilities.ResumptionMasterContext, handshakeHash, TlsUtilities.EmptyLabel);
handshakeHash = null;
}
catch (Exception failure) {
throw new SshException(failure);
}
if (this.bxu == null) {
this.bxu = new CertificateEntry(SessionBase.emptyBytes, SessionBase.emptyBytes);
}
}
this.LogMessage(summary);
// Releasing the transcript and moving to state 10 marks the handshake as finished.
this.bxr = null;
this.HandshakeState = 10;
this.bxo.UseExtendedMasterSecret = false;
// When byj.B demands resumption and bxw is false, the handshake completes with error 293. A
// rehandshake only clears F, and a first handshake completes through Xs(null).
if (this.byj.B && !this.bxw) {
await this.Xs(new SshException(293, "TLS session is not resumed"));
} else {
if (this.F) {
this.F = false;
this.LogMessage("Rehandshake done");
} else {
await this.Xs(null);
}
}
}
private async Task SendClientCertificate() {
// Vc runs only when DeriveSessionKeys() is true and W() is false; all other cases go to VQ.
if ((this.DeriveSessionKeys() && !this.W())) {
await this.Vc();
}
else {
await this.VQ();
}
}
}
}
