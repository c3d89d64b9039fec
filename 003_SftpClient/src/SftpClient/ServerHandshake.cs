/*
 * Holds the settings and working state of one TLS-style handshake, plus the helpers that frame,
 * parse and secure its records. Its setters only store values in fields; the handshake code reads
 * them later. Incoming bytes are cut into whole records by ExtractRecord, and any partial tail is
 * kept in pendingRecord. Two contexts are shared between the steps: currentState collects what is
 * being negotiated, and previousHello is the context that SwitchReadContext moves it into.
 * DeriveTls13Secrets reads that context and fills it with traffic secrets, keys and IVs.
 * Verification results and key-exchange names go out through the verifier and logger callbacks.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading;

namespace SftpClient
{
    internal sealed partial class ServerHandshake : IAsyncStreamOps
    {

    /// <summary>
    /// Lets only one caller into a handshake step at a time, because it starts with a count of one
    /// and allows at most one.
    /// </summary>
    private SemaphoreSlim handshakeLock = new SemaphoreSlim(1, 1);
    private bool isClient = true;
    private object readLock = new object();
    private object syncRoot = new object();
    private byte[] pendingRecord = null;
    private TlsContext previousHello = null;
    private TlsContext currentState = null;
    /// <summary>
    /// Marked volatile so that IsConnectionOpen sees changes made on other threads without taking a
    /// lock; the values 10 and 20 count as closed.
    /// </summary>
    private volatile int connectionState = 0;
    private bool handshakeDone = false;
    private PacketBuffer recordBuffer = null;
    private bool requireClientAuth = false;
    private CertificateContext certificateInfo = null;
    private CertificateEntry certificateHandler = null;
    private bool resumeRequested = true;
    private bool secureRenegotiation = false;
    private bool isResumed = false;
    private CertificateCache protocolOptions = null;
    /// <summary>
    /// Bit mask read by the IsCipherGroup*Enabled checks; 65535 sets all sixteen low bits, so all
    /// five groups start enabled.
    /// </summary>
    private int cipherFlags = 65535;
    private string serverName = null;
    private PacketBuffer handshakeBuffer = null;
    private string clientName = "*";
    private byte[] pendingAppData = null;
    private byte[] bufferedData = null;
    private int maxFragmentLength = 0;
    private bool hasKeyShare = true;
    /// <summary>
    /// Comma-separated defaults. They are kept apart from signatureAlgorithms, which holds a second
    /// list in a different naming style.
    /// </summary>
    private string signatureAlgorithmNames = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
    private string alpnProtocols = "";
    private string cipherSuiteNames = "";
    private bool allowSessionResume = false;
    private int dhKeySize = 2048;
    private string groupNames = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    private bool allowRenegotiation = true;
    private bool isDebugLogging = false;
    private bool hasSessionTicket = false;
    private string pskIdentity = "";
    private string keyLogPath = "";
    private string keyLogFile = "";
    private string clientRandomLabel = "";
    private string serverNameIndication = "";
    private VerificationOptions extensionsBuilder = new VerificationOptions();
    private bool isTls13 = false;
    private ItemList extensionTypes = new ItemList();
    /// <summary>
    /// Starts empty rather than null, so code that loops over it before anything is negotiated does
    /// nothing instead of failing.
    /// </summary>
    private int[] supportedGroups = new int[0];
    private string signatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
    private string keyExchangeGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
    private string cipherSuites = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
    private ItemList clientCipherSuites = new ItemList();
    private ItemList keyShareGroups = new ItemList();
    private byte[] emptyBytes = SessionBase.emptyBytes;
    private long sequenceNumber = 0L;
    private int previousRecordType = -1;
    private byte[] handshakeHash = SessionBase.emptyBytes;
    private byte[] masterSecret2 = SessionBase.emptyBytes;
    private bool handshakeComplete = false;
    private byte[] extraExtensions = SessionBase.emptyBytes;
    private string alpnProtocol = "";
    /// <summary>
    /// Shared results table, for example the "SSLNegotiatedKeyExchange" entry that
    /// VerifyCertificate writes; GetExtensionsTable hands out this same instance.
    /// </summary>
    private Hashtable extensionsTable = new Hashtable(6);
    private bool isClosed = false;
    private byte[] clientRandom = SessionBase.emptyBytes;
    private byte[] serverRandom = SessionBase.emptyBytes;
    protected internal SshException pendingException = null;
    private IAsyncBuffer alertListener = null;
    private IKeyListOps certificateVerifier = null;
    private IAuthEvents handshakeLogger = null;
    private bool certificateCheckEnabled = true;
    private bool isSecure = false;
    private byte[] clientFinishedVerify = null;
    private byte[] serverFinishedVerify = null;
    private byte[] clientTrafficSecret = null;
    private byte[] masterSecret = null;
    private byte[] exporterSecret = null;

    /// <summary>
    /// Sets the role and stores packetSize as maxFragmentLength; everything else keeps the field
    /// defaults until the setters change it.
    /// </summary>
    public ServerHandshake(bool client, int packetSize) {
        isClient = client;
        maxFragmentLength = packetSize;
    }

    public void SetCertificateCheck(bool b) {
        certificateCheckEnabled = b;
    }

    public bool IsClientMode() {
        return isClient;
    }

    public void SetClientCertificateSource(CertificateContext d) {
        certificateInfo = d;
    }

    public void SetRequireClientAuth(bool b) {
        requireClientAuth = b;
    }

    public object GetCertificateHandler() {
        return certificateHandler;
    }

    public void SetCertificateHandler(object obj) {
        if (obj is CertificateEntry) {
            certificateHandler = (CertificateEntry)obj;
        }
    }

    public void SetProtocolOptions(CertificateCache d) {
        protocolOptions = d;
    }

    public void SetCipherFlags(int i) {
        cipherFlags = i;
    }

    public void SetAllowRenegotiation(bool b) {
        allowRenegotiation = b;
    }

    public void SetKeyLogLabel(string s) {
        keyLogFile = s;
    }

    public void SetNamedGroups(string s) {
        groupNames = s;
    }

    public void SetSignatureAlgorithms(string s) {
        signatureAlgorithmNames = s;
    }

    public void SetSignatureSchemes(string s) {
        signatureAlgorithms = s;
    }

    public void SetKeyExchangeGroups(string s) {
        keyExchangeGroups = s;
    }

    public void SetDefaultGroups(string s) {
        cipherSuites = s;
    }

    /// <summary>
    /// Stores the flag in hasSessionTicket, so code that reads this setting looks at that field.
    /// </summary>
    public void SetRenegotiating(bool flag) {
        hasSessionTicket = flag;
    }

    public void SetPskIdentity(string s) {
        pskIdentity = s;
    }

    /// <summary>
    /// Stores the string in keyLogPath, not in a field named after tickets.
    /// </summary>
    public void SetSessionTicket(string s) {
        keyLogPath = s;
    }

    public void SetExtensionsBuilder(VerificationOptions certificates) {
        extensionsBuilder = certificates;
    }

    public void SetApplicationProtocols(string s) {
        alpnProtocols = s;
    }

    /// <summary>
    /// Returns cipherSuiteNames, which starts as an empty string until the handshake code fills it.
    /// </summary>
    public string GetSelectedProtocol() {
        return cipherSuiteNames;
    }

    public void SetResumption(bool flag) {
        allowSessionResume = flag;
    }

    public void SetDhKeySize(int i) {
        dhKeySize = i;
    }

    public void SetAlpnProtocol(string s) {
        alpnProtocol = s;
    }

    /// <summary>
    /// Each check tests two adjacent bits: 48 covers bits 4–5, 192 bits 6–7, 768 bits 8–9, 3072
    /// bits 10–11 and 12288 bits 12–13. One set bit of a pair is enough to report the group as
    /// enabled.
    /// </summary>
    public bool IsCipherGroupOneEnabled() {
        return (cipherFlags & 48) != 0;
    }

    public bool IsCipherGroupTwoEnabled() {
        return (cipherFlags & 192) != 0;
    }

    public bool IsCipherGroupThreeEnabled() {
        return (cipherFlags & 768) != 0;
    }

    public bool IsCipherGroupFourEnabled() {
        return (cipherFlags & 3072) != 0;
    }

    public bool IsCipherGroupFiveEnabled() {
        return (cipherFlags & 12288) != 0;
    }

    public void SetServerNameIndication(string b) {
        serverName = b;
    }

    public string GetSubjectNameFilter() {
        return clientName;
    }

    /// <summary>
    /// A null or empty filter falls back to "*". The value is upper-cased with the invariant
    /// culture, so "host" is stored as "HOST" whatever the machine's locale.
    /// </summary>
    public void SetSubjectNameFilter(string s) {
        if (s == null || s.Length == 0) {
            s = "*";
        }
        clientName = s.ToUpper(CultureInfo.InvariantCulture);
    }

    public void SetSendCloseNotify(bool b) {
        resumeRequested = b;
    }

    public bool IsSecureRenegotiation() {
        return secureRenegotiation;
    }

    public void SetSecureRenegotiation(bool b) {
        secureRenegotiation = b;
    }

    public void SetVerifyPeer(bool b) {
        hasKeyShare = b;
    }

    public bool IsVerifyPeer() {
        return hasKeyShare;
    }

    public void SetSessionIdBytes(byte[] b) {
        extraExtensions = b;
    }

    /// <summary>
    /// Open unless connectionState is exactly 10 or 20; any other value, including the initial 0,
    /// counts as open.
    /// </summary>
    public bool IsConnectionOpen() {
        return connectionState != 10 && !(connectionState == 20);
    }

    public object GetSessionTicket() {
        return null;
    }

    public Hashtable GetExtensionsTable() {
        return extensionsTable;
    }

    public bool HasPendingAppData() {
        return pendingAppData != null;
    }

    /// <summary>
    /// Callers must check HasPendingAppData first, because pendingAppData is used without a null
    /// check. The size is capped twice: by the free space in b after i, then by what is pending.
    /// For example, with 10 bytes pending and a request for 4, it copies 4 and keeps the other 6.
    /// Once the buffer is drained the field goes back to null.
    /// </summary>
    public int ReadPendingData(byte[] b, int i, int size) {
        size = Math.Min(b.Length - i, size);
        size = Math.Min(pendingAppData.Length, size);
        Array.Copy(pendingAppData, 0, b, i, size);
        if (size < pendingAppData.Length) {
            pendingAppData = StringUtil.S(pendingAppData, size, pendingAppData.Length - size);
        } else {
            pendingAppData = null;
        }
        return size;
    }

    /// <summary>
    /// One object may fill both roles. Each interface is tested on its own, and a type that matches
    /// neither leaves both fields as they were.
    /// </summary>
    public void SetVerifierAndLogger(object obj) {
        if (obj is IKeyListOps) {
            certificateVerifier = (IKeyListOps)obj;
        }
        if (obj is IAuthEvents) {
            handshakeLogger = (IAuthEvents)obj;
        }
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this is two separate tests: one on previousHello
    /// and one on currentState. If either context is TLS 1.0 or later and neither SSL 3 nor TLS
    /// 1.2, CryptoHelper.f is used; otherwise CryptoHelper.r is used.
    /// </summary>
    private HashAlgorithm CreateHashAlgorithm(string s) {
        if (previousHello != null && previousHello.IsAtLeastTls10() && !previousHello.IsSsl3() && !previousHello.IsTls12() || currentState != null && currentState.IsAtLeastTls10() && !currentState.IsSsl3() && !currentState.IsTls12()) {
            return CryptoHelper.f(s);
        }
        return CryptoHelper.r(s);
    }

    /// <summary>
    /// Sends the alert to two places: the listener receives it wrapped in an SshException, and a
    /// verifier that is a SessionBase also gets OnStatus.
    /// </summary>
    private void RaiseAlert2(int i, string s) {
        if (alertListener != null) {
            alertListener.TZ(new SshException(i, s));
        }
        if (certificateVerifier != null && certificateVerifier is SessionBase) {
            SessionBase session = (SessionBase)certificateVerifier;
            session.OnStatus(i, s);
        }
    }

    private void LogInfo2(string s) {
        if (certificateVerifier != null) {
            certificateVerifier.SendMessage(s);
        }
    }

    /// <summary>
    /// Before asking the verifier, it records the negotiated key-exchange name in extensionsTable.
    /// For TLS 1.3 the name comes from the group in previousHello; otherwise it comes from
    /// currentState's record state. The one-element array lets the callback overturn the decision;
    /// it starts true only when status equals TlsUtilities.NullCipherSuite. Any other status is
    /// written in front of the message as "[code] ". With no verifier set, the certificate is
    /// accepted.
    /// </summary>
    private bool VerifyCertificate(byte[] b, CertificateContext certificate, uint status, string s) {
        if (certificateVerifier != null) {
            string msg = isTls13 ? TlsUtilities.GetNamedGroupName(previousHello.KeyExchange.W()) : currentState.LocalRecordState.j.a();
            Utilities.SyncSet(extensionsTable, "SSLNegotiatedKeyExchange", msg);
            bool[] accepted = {status == TlsUtilities.NullCipherSuite};
            if (status != TlsUtilities.NullCipherSuite) {
                s = "[" + StringUtil.yu((int)status) + "] " + s;
            }
            certificateVerifier.ProcessHandshake(b, certificate.RH(), certificate.RK(), s, accepted);
            return accepted[0];
        }
        return true;
    }

    private void LogHandshakeDetails(string s, string details, int[] array, string[] sshVersions, string[] postAlgos, string[] recAlgos) {
        if (handshakeLogger != null) {
            handshakeLogger.SendExtendedCommand("", s, details, array, sshVersions, postAlgos, recAlgos);
        }
    }

    /// <summary>
    /// Uses the same accept-or-overturn pattern as VerifyCertificate, but goes through
    /// handshakeLogger and does not touch extensionsTable. With no logger set, it returns true.
    /// </summary>
    private bool VerifyServerCertificate(byte[] b, CertificateContext certificate, uint status, string s) {
        if (handshakeLogger != null) {
            bool[] accepted = {status == TlsUtilities.NullCipherSuite};
            if (status != TlsUtilities.NullCipherSuite) {
                s = "[" + StringUtil.yu((int)status) + "] " + s;
            }
            handshakeLogger.SendFileRecord("", b, certificate.RH(), certificate.RK(), s, accepted);
            return accepted[0];
        }
        return true;
    }

    private void InitializeRecordBuffer() {
        handshakeBuffer = new PacketBuffer(16384);
    }

    /// <summary>
    /// Goes with CreateHeaderRecord. The header is one type byte plus a three-byte length, so the
    /// body length is the total minus 4. A 36-byte message gets 32 written at offset 1.
    /// </summary>
    private void SetRecordLength(PacketBuffer b) {
        int offset = b.GetLength() - 4;
        b.WriteInt24At(1, offset);
    }

    /// <summary>
    /// Writes only a type byte and a 16-bit value, three bytes in all; the caller appends the body.
    /// </summary>
    private PacketBuffer CreateRecord(byte b, short i) {
        PacketBuffer record = new PacketBuffer();
        record.WriteRawByte(b);
        record.WriteShort(i);
        return record;
    }

    /// <summary>
    /// Writes a zero placeholder for the 24-bit length; SetRecordLength must fill it in once the
    /// body has been written.
    /// </summary>
    private PacketBuffer CreateHeaderRecord(byte b) {
        PacketBuffer record = new PacketBuffer();
        record.WriteRawByte(b);
        record.WriteInt24(0);
        return record;
    }

    /// <summary>
    /// Reads a total byte count stored in i bytes, then reads values of intSize bytes each until
    /// that count is used up. For example, with i=2, intSize=2 and a total of 6, it adds three
    /// values and returns 8. The return value therefore includes the prefix.
    /// </summary>
    private static int ReadIntList(PacketBuffer b, int i, int intSize, ItemList arraylist) {
        int read = 0;
        int total = 0;
        switch (i) {
        case 1:
            total = b.ReadByte();
            break;
        case 2:
            total = b.ReadInt16();
            break;
        case 3:
            total = b.ReadInt24();
            break;
        case 4:
            total = b.ReadInt32();
            break;
        default:
            throw new SshException("Invalid sizeBytes=" + i);
        }
        while (read < total) {
            switch (intSize) {
            case 1:
                int value1 = b.ReadByte();
                arraylist.Add(value1);
                read += intSize;
                break;
            case 2:
                int value2 = b.ReadInt16();
                arraylist.Add(value2);
                read += intSize;
                break;
            case 3:
                int value3 = b.ReadInt24();
                arraylist.Add(value3);
                read += intSize;
                break;
            case 4:
                int value4 = b.ReadInt32();
                arraylist.Add(value4);
                read += intSize;
                break;
            default:
                read += intSize;
                throw new SshException("Invalid intSize=" + intSize);
            }
        }
        return read + i;
    }

    /// <summary>
    /// Reads a list in which each entry is a type of typeSize bytes, a length of itemLenSize bytes,
    /// and then that many data bytes. A typeSize of 0 reads no type and adds nothing to arraylist.
    /// Types go into arraylist and data into values, so the two lists stay index-aligned whenever
    /// typeSize is nonzero.
    /// </summary>
    private static int ReadKeyAndValueList(PacketBuffer b, int i, int typeSize, int itemLenSize, ItemList arraylist, ItemList values) {
        int read = 0;
        int total = 0;
        switch (i) {
        case 1:
            total = b.ReadByte();
            break;
        case 2:
            total = b.ReadInt16();
            break;
        case 3:
            total = b.ReadInt24();
            break;
        case 4:
            total = b.ReadInt32();
            break;
        default:
            throw new SshException("Invalid sizeBytes=" + i);
        }
        read += i;
        // read already includes the prefix, so the loop runs until total+i bytes are used. With
        // i=2 and total=8, a single entry of type 2, length 2 and 4 data bytes ends at read=10.
        while (read < total + i) {
            int type = 0;
            switch (typeSize) {
            case 0:
                break;
            case 1:
                type = b.ReadByte();
                arraylist.Add(type);
                break;
            case 2:
                type = b.ReadInt16();
                arraylist.Add(type);
                break;
            case 3:
                type = b.ReadInt24();
                arraylist.Add(type);
                break;
            case 4:
                type = b.ReadInt32();
                arraylist.Add(type);
                break;
            default:
                throw new SshException("Invalid typeSize=" + typeSize);
            }
            read += typeSize;
            int itemLength = 0;
            switch (itemLenSize) {
            case 1:
                itemLength = b.ReadByte();
                break;
            case 2:
                itemLength = b.ReadInt16();
                break;
            case 3:
                itemLength = b.ReadInt24();
                break;
            case 4:
                itemLength = b.ReadInt32();
                break;
            default:
                throw new SshException("Invalid itemLenSize=" + itemLenSize);
            }
            read += itemLenSize;
            byte[] bs = b.ReadBytes(itemLength);
            read += itemLength;
            values.Add(bs);
        }
        return read;
    }

    /// <summary>
    /// Returns the number of bytes it consumed, measured from the starting position.
    /// certificateHandler must already be set, because it is called without a null check.
    /// </summary>
    private int ProcessKeyExchangeMessage(PacketBuffer b, bool flag) {
        int i = b.GetPosition();
        // The true branch reads two 4-byte unsigned values, a byte-length field, a field with a
        // 16-bit length, and an extension list. The list is parsed only to move past it; its
        // contents are dropped.
        if (flag) {
            long l = b.ReadUnsigned(4);
            long lifetime = b.ReadUnsigned(4);
            byte[] bs = b.ReadBytes(b.ReadByte());
            byte[] ticket = b.ReadBytes(b.ReadInt16());
            ItemList arraylist = new ItemList();
            ItemList values = new ItemList();
            ReadKeyAndValueList(b, 2, 2, 2, arraylist, values);
            certificateHandler.Initialize(previousHello.SessionIdentifier, previousHello.ServerRandom, ticket, l, lifetime, bs, serverName, previousHello.LocalRecordState.j.hY());
        } else {
            long l = b.ReadUnsigned(4);
            byte[] bs = b.ReadBytes(b.ReadInt16());
            // Uses the session identifier held in currentState when it is non-empty. Otherwise it
            // falls back to CreateClientRandom().
            byte[] sessionId = currentState.SessionIdentifier != null && currentState.SessionIdentifier.Length != 0 ? currentState.SessionIdentifier : CreateClientRandom();
            certificateHandler.Initialize(sessionId, currentState.SessionHash, bs, l, serverName);
        }
        return b.GetPosition() - i;
    }

    /// <summary>
    /// Records of type 0 are dropped here; all other types are appended to recordBuffer.
    /// </summary>
    private void ProcessRecordPayload(byte type, PacketBuffer b, int offset, int count) {
        if (type == 0) {
            return;
        }
        recordBuffer.AppendRange(b.GetData(), offset, count);
    }

    /// <summary>
    /// XORs the 64-bit sequence number, most significant byte first, into the last eight bytes of
    /// the array made from iv. For sequence 0x0102, the last byte is XORed with 0x02 and the one
    /// before it with 0x01.
    /// </summary>
    internal byte[] ComputeRecordMac(byte[] iv, long sequence) {
        byte[] nonce = StringUtil.D(iv);
        for (int i = 0; i < 8; i++) {
            nonce[nonce.Length - i - 1] ^= (byte)(sequence >> i * 8 & 255L);
        }
        return nonce;
    }

    /// <summary>
    /// Keeps the unread tail from offset i so the next read can finish the record; nothing
    /// remaining clears pendingRecord.
    /// </summary>
    private void StoreRemainder(PacketBuffer b, int i) {
        int size = b.GetLength() - i;
        if (size == 0) {
            pendingRecord = null;
        } else {
            pendingRecord = b.GetTail(i);
        }
    }

    /// <summary>
    /// A record needs a 5-byte header with a 16-bit length at i+3. A length of 16 needs 21 bytes in
    /// hand; with fewer, the tail is stored and null is returned.
    /// </summary>
    private PacketBuffer ExtractRecord(PacketBuffer b, int i) {
        int available = b.GetLength() - i;
        if (available < 5) {
            StoreRemainder(b, i);
            return null;
        }
        byte contentType = b.GetByteAt(i);
        if (TlsUtilities.IsRecordContentType(contentType)) {
            int recordLength = b.ReadShortAt(i + 3);
            if (available < recordLength + 5) {
                StoreRemainder(b, i);
                return null;
            }
            int totalLength = recordLength + 5;
            return new PacketBuffer(b.GetData(), i, totalLength);
        }
        // A client rejects any unknown first byte. A server instead reads a two-byte length with
        // the top bit masked off, so 0x8031 gives 49 and needs 51 bytes.
        if (isClient) {
            throw new SshException(276, "Unrecognized SSL packet data received.");
        }
        int legacyLength = b.ReadShortAt(0) & 32767;
        if (available < legacyLength + 2) {
            StoreRemainder(b, i);
            return null;
        }
        return new PacketBuffer(b.GetData(), i, legacyLength + 2);
    }

    /// <summary>
    /// Passes the whole buffer with a nonzero type, so it always reaches recordBuffer.
    /// </summary>
    private void SendAlert(PacketBuffer b) {
        ProcessRecordPayload((byte)21, b, 0, b.GetLength());
    }

    /// <summary>
    /// With no earlier context, previousHello becomes the same object as currentState. The record
    /// state is assigned before CopyStateFrom, and SelectRecordVersion runs last, on the merged
    /// state.
    /// </summary>
    private void SwitchReadContext() {
        if (previousHello == null) {
            previousHello = currentState;
        }
        previousHello.LocalRecordState = currentState.LocalRecordState;
        previousHello.LocalRecordState.y();
        LogInfo2("ChangeCipherSpec message received. Switching read context");
        previousHello.CopyStateFrom(currentState);
        previousHello.SelectRecordVersion();
    }

    /// <summary>
    /// The order matters. The handshake hash comes from the transcript hash, then the client,
    /// server and exporter secrets are built from it. The client secret then yields the key and IV
    /// stored in SessionTicket and VerifyData. The server secret, held in masterSecret, yields
    /// PskIdentity and CertificateRequestContext. Key-log lines are written only when
    /// SetKeyLogLabel has given a non-empty label.
    /// </summary>
    private void DeriveTls13Secrets(bool flag) {
        byte[] data = GetTranscriptHash();
        LogBytes("data for h4, hsMessages", data);

        byte[] hsMessages = previousHello.ComputeHandshakeHash(data);
        LogBytes("h4", hsMessages);

        CipherSuite context = previousHello.SelectVersionInfo(flag);
        clientTrafficSecret = CipherSuite.L(context.dlq(), previousHello.SessionHash, TlsUtilities.ClientAppTrafficLabel, hsMessages, TlsUtilities.EmptyLabel);
        if (keyLogFile.Length != 0) {
            AppendKeyLog("CLIENT_TRAFFIC_SECRET_0", previousHello.MasterSecret, clientTrafficSecret);
        }

        masterSecret = CipherSuite.L(context.dlq(), previousHello.SessionHash, TlsUtilities.ServerAppTrafficLabel, hsMessages, TlsUtilities.EmptyLabel);
        if (keyLogFile.Length != 0) {
            AppendKeyLog("SERVER_TRAFFIC_SECRET_0", previousHello.MasterSecret, masterSecret);
        }

        previousHello.HandshakeHashBuffer = CipherSuite.L(context.dlq(), previousHello.SessionHash, TlsUtilities.ExporterMasterLabel, hsMessages, TlsUtilities.EmptyLabel);
        if (keyLogFile.Length != 0) {
            AppendKeyLog("EXPORTER_SECRET", previousHello.MasterSecret, previousHello.HandshakeHashBuffer);
        }

        previousHello.SessionTicket = CipherSuite.W(context.dlq(), clientTrafficSecret, StringUtil.yp("key"), SessionBase.emptyBytes, context.V(), TlsUtilities.EmptyLabel);

        previousHello.VerifyData = CipherSuite.W(context.dlq(), clientTrafficSecret, StringUtil.yp("iv"), SessionBase.emptyBytes, context.M(), TlsUtilities.EmptyLabel);

        previousHello.PskIdentity = CipherSuite.W(context.dlq(), masterSecret, StringUtil.yp("key"), SessionBase.emptyBytes, context.V(), TlsUtilities.EmptyLabel);

        previousHello.CertificateRequestContext = CipherSuite.W(context.dlq(), masterSecret, StringUtil.yp("iv"), SessionBase.emptyBytes, context.M(), TlsUtilities.EmptyLabel);
    }

    /// <summary>
    /// The names are mapped to codes in the order written in s, and that order carries through to
    /// the result. The certificate's key type decides which codes survive: type 1 keeps 2052–2054,
    /// and types 3 and 4 keep only the code that matches the curve of the key. A null certificate
    /// or any other type gives an empty list.
    /// </summary>
    private static ItemList SelectCipherSuites(CertificateContext certificate, string s) {
        string[] names = StringUtil.g(s, ",", true, false);
        int[] schemes = new int[names.Length];
        for (int i = 0; i < names.Length; i++) {
            schemes[i] = TlsUtilities.SignatureSchemeFromName(names[i]);
        }
        ItemList arraylist = new ItemList();
        int keyType = 0;
        if (certificate != null) {
            keyType = certificate.SG();
        }
        if (keyType == 1) {
            for (int i = 0; i < schemes.Length; i++) {
                switch (schemes[i]) {
                case 2052:
                case 2053:
                case 2054:
                    arraylist.Add(schemes[i]);
                    break;
                }
            }
        } else if (keyType == 3) {
            int curve = ((EdDsaKey)ChainVerifier.C(certificate)).F;
            for (int i = 0; i < schemes.Length; i++) {
                if (curve == 0 && schemes[i] == 1027) {
                    arraylist.Add(schemes[i]);
                } else if (curve == 1 && schemes[i] == 1283) {
                    arraylist.Add(schemes[i]);
                } else if (curve == 2 && schemes[i] == 1539) {
                    arraylist.Add(schemes[i]);
                }
            }
        } else if (keyType == 4) {
            int curve = ((EdDsaKey)ChainVerifier.h(certificate)).F;
            for (int i = 0; i < schemes.Length; i++) {
                if (curve == 3 && schemes[i] == 2055) {
                    arraylist.Add(schemes[i]);
                } else if (curve == 4 && schemes[i] == 2056) {
                    arraylist.Add(schemes[i]);
                }
            }
        }
        return arraylist;
    }
    }
}
