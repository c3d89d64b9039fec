/*
 * Prepares and uses TLS handshake state for this part of ServerHandshake. BuildClientHello creates
 * a TlsContext seeded with random bytes and any resumed session data, and DeriveTrafficKeys
 * expands the context's secrets into read and write cipher keys. For resumption under version 772,
 * EncryptTicket and DecryptTicket seal session secrets with keys cut from the process-wide
 * ticketKeySeed. CalcPskBinder, BuildPskBinders and SelectPskIdentity compute and check binders
 * over a hello message. The remaining members map numeric versions, signature pairs and groups to
 * names, validate configuration strings, write debug hex dumps and record traces, and start or
 * close a session through connectionState and handshakeLock.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace SftpClient
{
    internal sealed partial class ServerHandshake : IAsyncStreamOps
    {
        /// <summary>
        /// Cipher mode passed to both EncryptTicket and DecryptTicket; the two must use the same
        /// value, or a stored ticket cannot be read back.
        /// </summary>
        private const CipherMode TicketCipherMode = (CipherMode)6;

        /// <summary>
        /// Creates a fresh TlsContext for a new handshake. Session data from previousHello is
        /// copied first. A valid certificateHandler with resumption requested and a matching server
        /// name then overwrites the session identifier and hash, so the handler's values win when
        /// both sources exist.
        /// </summary>
        private TlsContext BuildClientHello()
        {
            TlsContext context = new TlsContext();
            context.LocalRecordState.SetStrict(allowRenegotiation);
            context.PeerRecordState.SetStrict(allowRenegotiation);
            context.IsClient = isClient;
            // 769, which GetVersionName names TLS1.0, is set as the initial protocol version of
            // the new context.
            context.ProtocolVersion = 769;
            context.LocalCertificate = certificateInfo;
            if (previousHello != null)
            {
                context.SessionIdentifier = previousHello.SessionIdentifier;
                context.PeerCertificate = previousHello.PeerCertificate;
                context.SessionHash = previousHello.SessionHash;
            }
            if (certificateHandler != null && certificateHandler.IsValid())
            {
                if (resumeRequested && certificateHandler.MatchesName(serverName))
                {
                    context.SessionIdentifier = certificateHandler.GetCertificate();
                    context.SessionHash = certificateHandler.GetKey();
                    LogInfo2("Resuming previous SSL session.");
                }
            }
            // The random is a 4-byte value from ClockSource.y() divided by 1000, followed by 28
            // random bytes. A client stores it in MasterSecret and a server in PreMasterSecret;
            // DeriveTrafficKeys later concatenates both fields as its seed.
            PacketBuffer random = new PacketBuffer();
            random.WriteLong32(ClockSource.y() / 1000L);
            random.WriteRandom(28);
            if (isClient)
            {
                context.MasterSecret = random.ToArray();
            }
            else
            {
                context.PreMasterSecret = random.ToArray();
            }
            return context;
        }

        /// <summary>
        /// Expands SessionHash into a key block with ComputeSeededPrf, seeded with PreMasterSecret
        /// followed by MasterSecret, and slices the block in order into keys, IVs and MAC keys for
        /// the record layer. LocalRecordState's engine must already be chosen, because every slice
        /// length comes from it.
        /// </summary>
        private void DeriveTrafficKeys(TlsContext context)
        {
            byte[] sessionHash = context.SessionHash;
            CipherSuite suite = context.LocalRecordState.Engine;
            // SSL3 uses an empty label; every other version uses KeyExpansionLabel.
            byte[] label = (context.IsSsl3()) ? SessionBase.emptyBytes : TlsUtilities.KeyExpansionLabel;
            byte[] seed = TlsUtilities.Concat(context.PreMasterSecret, context.MasterSecret);
            // When suite.hU() is true the block is only 2 * (suite.V() + 4) bytes: two values of
            // suite.V() bytes followed by two 4-byte values. For example, with suite.V() returning
            // 16 the block is 40 bytes, split 16/16/4/4.
            if (suite.hU())
            {
                byte[] keyBlock = context.ComputeSeededPrf(sessionHash, label, seed, 2 * (suite.V() + 4));
                LogBytes("Key Block", keyBlock);
                PacketBuffer reader = new PacketBuffer(keyBlock);
                byte[] clientKey = reader.ReadBytes(suite.V());
                byte[] serverKey = reader.ReadBytes(suite.V());
                byte[] clientIv = reader.ReadBytes(4);
                byte[] serverIv = reader.ReadBytes(4);
                // Both ciphers are initialized with empty IVs, and the two trailing 4-byte values
                // go to SetMacKeys instead. The first slice goes to the read side and the second
                // to the write side.
                context.InitReadCipher(clientKey, SessionBase.emptyBytes);
                context.InitWriteCipher(serverKey, SessionBase.emptyBytes);
                context.SetMacKeys(clientIv, serverIv);
            }
            else
            {
                // A fixed 256-byte block is drawn and read sequentially: two slices of suite.I()
                // bytes, two of suite.V() bytes, then two of suite.M() bytes. The sum of these
                // lengths must fit within 256 bytes, or a read runs past the block.
                byte[] keyBlock = context.ComputeSeededPrf(sessionHash, label, seed, 256);
                LogBytes("Key Block", keyBlock);
                PacketBuffer reader = new PacketBuffer(keyBlock);
                byte[] clientMacKey = reader.ReadBytes(suite.I());
                LogBytes("Client MAC Key", clientMacKey);
                byte[] serverMacKey = reader.ReadBytes(suite.I());
                LogBytes("Server MAC Key", serverMacKey);
                byte[] clientKey = reader.ReadBytes(suite.V());
                byte[] serverKey = reader.ReadBytes(suite.V());
                // When suite.hM() is true, the sliced keys are fed through ComputeSeededPrf again
                // with the seed order reversed (MasterSecret first), giving keys of suite.N()
                // bytes. The IVs then come from a separate 2 * suite.M() byte block computed with
                // an empty secret, not from the rest of the key block.
                if (suite.hM())
                {
                    seed = TlsUtilities.Concat(context.MasterSecret, context.PreMasterSecret);
                    clientKey = context.ComputeSeededPrf(clientKey, TlsUtilities.ClientWriteKeyLabel, seed, suite.N());
                    serverKey = context.ComputeSeededPrf(serverKey, TlsUtilities.ServerWriteKeyLabel, seed, suite.N());
                    reader = new PacketBuffer(context.ComputeSeededPrf(SessionBase.emptyBytes, TlsUtilities.IvBlockLabel, seed, 2 * suite.M()));
                }
                byte[] clientIv = reader.ReadBytes(suite.M());
                byte[] serverIv = reader.ReadBytes(suite.M());
                LogBytes("Client Encryption Key", clientKey);
                LogBytes("Server Encryption Key", serverKey);
                LogBytes("Client IV", clientIv);
                LogBytes("server IV", serverIv);
                // Client-side material feeds the read cipher and server-side material feeds the
                // write cipher, following the slicing order above.
                context.SetCipherKeys(clientMacKey, serverMacKey);
                context.InitReadCipher(clientKey, clientIv);
                context.InitWriteCipher(serverKey, serverIv);
            }
        }

        /// <summary>
        /// Accepts a version only when the group tied to it is enabled: 768 to group one, 769 to
        /// two, 770 to three, 771 to four. If none of those match, an enabled group five accepts
        /// 771 or any value TlsContext.IsTls13Version reports, so 771 passes when either group four
        /// or group five is on.
        /// </summary>
        private bool IsVersionSupported(short version)
        {
            if (version == 768 && IsCipherGroupOneEnabled())
                return true;
            else if (version == 769 && IsCipherGroupTwoEnabled())
                return true;
            else if (version == 770 && IsCipherGroupThreeEnabled())
                return true;
            else if (version == 771 && IsCipherGroupFourEnabled())
                return true;
            else if (IsCipherGroupFiveEnabled())
            {
                return TlsContext.IsTls13Version(version) || version == 771;
            }
            return false;
        }

        /// <summary>
        /// Protects data with previousHello's PeerRecordState using the full array and appends the
        /// result to output; previousHello must be set.
        /// </summary>
        private void EncryptAndWrite(byte[] data, PacketBuffer output, long sequence, byte contentType)
        {
            byte[] encrypted = EncryptRecord(previousHello.PeerRecordState, data, 0, data.Length, sequence, contentType);
            output.AppendBytes(encrypted);
        }

        /// <summary>
        /// previousHello.IsAtLeastTls10() chooses the format: true takes EncryptTls13Record, false
        /// takes EncryptTls12Record.
        /// </summary>
        private byte[] EncryptRecord(CryptoContext record, byte[] data, int offset, int count, long sequence, byte contentType)
        {
            if (previousHello.IsAtLeastTls10())
            {
                return EncryptTls13Record(record, data, offset, count, sequence, contentType);
            }
            else
            {
                return EncryptTls12Record(record, data, offset, count, sequence, contentType);
            }
        }

        /// <summary>
        /// Packs sequence, content type, protocol version, length and payload into one buffer and
        /// returns whatever record.Engine.f produces for it. The 13 in the capacity is the header
        /// size 8 + 1 + 2 + 2.
        /// </summary>
        private byte[] EncryptTls13Record(CryptoContext record, byte[] data, int offset, int count, long sequence, byte contentType)
        {
            PacketBuffer header = new PacketBuffer(13 + count);
            header.WriteInt64(sequence);
            header.WriteRawByte(contentType);
            header.WriteShort(previousHello.ProtocolVersion);
            header.WriteInt16(count);
            header.AppendRange(data, offset, count);
            return record.Engine.f(header.ToArray());
        }

        /// <summary>
        /// Computes a nested two-stage hash with the algorithm named by suite.hP(). The inner hash
        /// covers macKey, suite.hF(), sequence, content type, length and payload; the outer hash
        /// covers macKey, suite.hc() and the inner digest. Unlike EncryptTls13Record, no protocol
        /// version is written into the hashed header, and only the digest is returned.
        /// </summary>
        private byte[] EncryptTls12Record(CryptoContext record, byte[] data, int offset, int count, long sequence, byte contentType)
        {
            CipherSuite suite = record.Engine;
            byte[] macKey = suite.hx();
            byte[] innerPad = suite.hF();
            PacketBuffer inner = new PacketBuffer(macKey.Length + 8 + 1 + 2 + count + innerPad.Length);
            inner.AppendBytes(macKey);
            inner.AppendBytes(innerPad);
            inner.WriteInt64(sequence);
            inner.WriteRawByte(contentType);
            inner.WriteInt16(count);
            inner.AppendRange(data, offset, count);
            string hashName = suite.hP();
            byte[] innerHash = ComputeHashWith(hashName, inner.ToArray());
            byte[] outer = TlsUtilities.ConcatThree(macKey, suite.hc(), innerHash);
            return ComputeHashWith(hashName, outer);
        }

        /// <summary>
        /// Creates the algorithm named by hashName through CryptoHelper.f and hashes data in one
        /// call, using a new instance each time.
        /// </summary>
        private static byte[] ComputeHashWith(string hashName, byte[] data)
        {
            HashAlgorithm algorithm = CryptoHelper.f(hashName);
            return algorithm.ComputeHash(data);
        }

        /// <summary>
        /// Hashes MasterSecret, PreMasterSecret and the handshake messages, concatenated in that
        /// order, with hashName. The digest is then passed to currentState.SignHandshakeHash, so
        /// currentState must be set.
        /// </summary>
        private byte[] ComputeVerifyData(byte[] handshakeMessages, string hashName)
        {
            byte[] data = TlsUtilities.ConcatThree(currentState.MasterSecret, currentState.PreMasterSecret, handshakeMessages);
            data = CreateHashAlgorithm(hashName).ComputeHash(data);
            return currentState.SignHandshakeHash(data);
        }

        /// <summary>
        /// Returns an empty label when no certificate is given. Otherwise it joins
        /// certificate.SJ(), the invariant upper-cased hash name and an optional PSS suffix with
        /// underscores; for example, SJ() of ABC with sha256 and usePss true gives ABC_SHA256_PSS.
        /// </summary>
        private string BuildPskLabel(CertificateContext certificate, string hashName, bool usePss)
        {
            if (certificate == null) return "";
            return certificate.SJ() + "_" + hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture) + (usePss ? "_PSS" : "");
        }

        /// <summary>
        /// Returns 32 bytes from CryptoHelper.Q; unlike the random in BuildClientHello, no clock
        /// value is included.
        /// </summary>
        private byte[] CreateClientRandom()
        {
            return CryptoHelper.Q(32);
        }

        /// <summary>
        /// Overwrites every byte with zero in place, so the caller's array itself is cleared.
        /// </summary>
        private void ZeroBuffer(byte[] buffer)
        {
            for (int index = 0; index < buffer.Length; index++)
            {
                buffer[index] = 0;
            }
        }

        /// <summary>
        /// Does nothing when protocolOptions is null, so the entry is dropped without error.
        /// </summary>
        private void StoreSessionTicket(CertificateEntry entry)
        {
            if (protocolOptions != null)
            {
                protocolOptions.Add(entry);
            }
        }

        /// <summary>
        /// Returns null when protocolOptions is null, the same result as an id that is not found.
        /// </summary>
        private CertificateEntry LookupSessionTicket(byte[] id)
        {
            if (protocolOptions != null)
            {
                return protocolOptions.Find(id);
            }
            return null;
        }

        /// <summary>
        /// Picks the highest version whose group is enabled, checking group five and four first.
        /// Group five maps to 771 here, not to 772. Group one alone is not enough, so that case
        /// throws with code 278.
        /// </summary>
        private short GetMaxVersion()
        {
            if (IsCipherGroupFourEnabled() || IsCipherGroupFiveEnabled())
                return 771;
            else if (IsCipherGroupThreeEnabled())
                return 770;
            else if (IsCipherGroupTwoEnabled())
                return 769;
            throw new SshException(278, "No supported protocol versions enabled");
        }

        /// <summary>
        /// Returns the lowest version whose group is enabled, starting from group two. Group one is
        /// not consulted, so 768 is not returned, and the method throws with code 278 when groups
        /// two to five are all off.
        /// </summary>
        private short GetMinVersion()
        {
            if (IsCipherGroupTwoEnabled())
                return 769;
            else if (IsCipherGroupThreeEnabled())
                return 770;
            else if (IsCipherGroupFourEnabled() || IsCipherGroupFiveEnabled())
                return 771;
            throw new SshException(278, "No supported protocol versions enabled");
        }

        /// <summary>
        /// Maps the five numeric versions to display names; any other value yields the generic
        /// unknown text instead of throwing.
        /// </summary>
        private string GetVersionName(short version)
        {
            switch (version)
            {
                case 768:
                    return "SSL3.0";
                case 769:
                    return "TLS1.0";
                case 770:
                    return "TLS1.1";
                case 771:
                    return "TLS1.2";
                case 772:
                    return "TLS1.3";
                default:
                    return "Unknown SSL/TLS version";
            }
        }

        /// <summary>
        /// True only when resumption was requested and certificateHandler exists and reports itself
        /// valid. Unlike BuildClientHello, the server name is not compared here.
        /// </summary>
        private bool CanResumeSession()
        {
            return resumeRequested && certificateHandler != null && certificateHandler.IsValid();
        }

        /// <summary>
        /// Computes the binder for a resumed session in two passes. First, a zero-filled array of
        /// suite.I() bytes is stored in emptyBytes and the hello is built and sized. Then
        /// CalcPskBinder's result replaces that array. Any failure is wrapped in SshException.
        /// </summary>
        private void BuildPskBinders()
        {
            try
            {
                TlsContext context = new TlsContext();
                context.ProtocolVersion = 772;
                // The suite comes from certificateHandler's stored attributes with version 772
                // forced, so the binder follows the resumed session's suite rather than the
                // current one.
                context.LocalRecordState.Initialize(certificateHandler.GetAttributes());
                context.SelectRecordVersion();
                CipherSuite suite = context.LocalRecordState.Engine;
                emptyBytes = new byte[suite.I()];
                // sequenceNumber takes certificateHandler.GetAge() before the hello is built.
                sequenceNumber = certificateHandler.GetAge();
                PacketBuffer hello = BuildServerHello();
                SetRecordLength(hello);
                emptyBytes = CalcPskBinder(hello.ToArray(), suite, certificateHandler.GetKey(), certificateHandler.GetNonce());
                // After the binder is computed, the handler's nonce and key are kept in
                // masterSecret2 and handshakeHash.
                masterSecret2 = certificateHandler.GetNonce();
                handshakeHash = certificateHandler.GetKey();
            }
            catch (Exception error)
            {
                throw new SshException(error);
            }
        }

        /// <summary>
        /// Chains values, each keyed by suite.dlq() and sized by suite.I(). CipherSuite.W over
        /// resumptionSecret, ResumptionLabel and nonce feeds CipherSuite.e together with a zero
        /// array of suite.I() bytes. That result feeds CipherSuite.L with ResumptionBinderLabel and
        /// the hash of empty input, and that feeds CipherSuite.W with FinishedLabel. The last value
        /// keys a MAC over the hash of the truncated hello.
        /// </summary>
        private byte[] CalcPskBinder(byte[] clientHello, CipherSuite suite, byte[] resumptionSecret, byte[] nonce)
        {
            LogBytes("CalcPSKBinder ClientHello", clientHello);
            LogBytes("CalcPSKBinder Cipher", StringUtil.yp(suite.P()));
            LogBytes("CalcPSKBinder ResumptionSecret", resumptionSecret);
            LogBytes("CalcPSKBinder Nonce", nonce);
            // Drops the last 3 + suite.I() bytes of the hello before hashing; with suite.I() of
            // 32, the final 35 bytes are excluded.
            PacketBuffer truncated = new PacketBuffer(clientHello, 0, clientHello.Length - (3 + suite.I()));
            byte[] psk = CipherSuite.W(suite.dlq(), resumptionSecret, TlsUtilities.ResumptionLabel, nonce, suite.I(), TlsUtilities.EmptyLabel);
            byte[] earlySecret = CipherSuite.e(suite.dlq(), new byte[suite.I()], psk);
            byte[] binderKey = CipherSuite.L(suite.dlq(), earlySecret, TlsUtilities.ResumptionBinderLabel, ComputeHashWith(suite.hP(), SessionBase.emptyBytes), TlsUtilities.EmptyLabel);
            byte[] transcriptHash = ComputeHashWith(suite.hP(), truncated.ToArray());
            byte[] finishedKey = CipherSuite.W(suite.dlq(), binderKey, TlsUtilities.FinishedLabel, SessionBase.emptyBytes, suite.I(), TlsUtilities.EmptyLabel);
            // The MAC algorithm name comes from CipherSuite.J applied to suite.dlq().
            CryptoFacade hmac = new CryptoFacade();
            hmac.StartHmac(CipherSuite.J(suite.dlq()), finishedKey);
            hmac.ProcessMacBytes(transcriptHash, true);
            return hmac.GetMacResult();
        }

        /// <summary>
        /// Parses the identities list (2-byte length, bytes, 4-byte age per entry) and then the
        /// binders list (1-byte length, bytes), each preceded by a 2-byte total. For each identity
        /// that decrypts and is recent enough, it recomputes the binder and returns the ticket
        /// secret for the first match, writing that index to selected[0]. With no match,
        /// selected[0] is -1 and an empty array is returned.
        /// </summary>
        private byte[] SelectPskIdentity(byte[] extension, byte[] clientHello, int[] selected)
        {
            try
            {
                ItemList identities = new ItemList();
                ItemList ages = new ItemList();
                ItemList binders = new ItemList();
                PacketBuffer reader = new PacketBuffer(extension);
                int remaining = reader.ReadInt16();
                while (remaining > 0)
                {
                    int identityLength = reader.ReadInt16();
                    identities.Add(reader.ReadBytes(identityLength));
                    ages.Add(reader.ReadInt32());
                    // Each identity entry costs 2 + length + 4 bytes; a 20-byte identity subtracts
                    // 26 from the remaining total.
                    remaining -= 2 + identityLength + 4;
                }
                remaining = reader.ReadInt16();
                while (remaining > 0)
                {
                    int binderLength = reader.ReadByte();
                    binders.Add(reader.ReadBytes(binderLength));
                    remaining -= 1 + binderLength;
                }
                // Unequal counts throw with code 276, which the outer catch then wraps in another
                // SshException.
                if (identities.Count != binders.Count)
                {
                    throw new SshException(276, "Invalid Pre-Shared Key extension");
                }
                for (int index = 0; index < identities.Count; index++)
                {
                    int[] suiteId = new int[1];
                    long[] issuedAt = new long[1];
                    byte[] secret;
                    try
                    {
                        // A ticket that fails its MAC check or cannot be parsed is skipped, and
                        // the search goes on with the next identity.
                        secret = DecryptTicket((byte[])identities[index], suiteId, issuedAt);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    // Tickets whose issue time is more than 604800 units older than StringUtil.W()
                    // are skipped.
                    if (StringUtil.W() - issuedAt[0] > 604800L)
                    {
                        continue;
                    }
                    // The binder suite is rebuilt from the identifier stored inside the ticket,
                    // with version 772 forced.
                    TlsContext context = new TlsContext();
                    context.ProtocolVersion = 772;
                    context.LocalRecordState.Initialize(suiteId[0]);
                    context.SelectRecordVersion();
                    CipherSuite suite = context.LocalRecordState.Engine;
                    // An empty nonce is passed here, whereas BuildPskBinders passes the handler's
                    // nonce.
                    byte[] binder = CalcPskBinder(clientHello, suite, secret, new byte[0]);
                    // The result is compared with StringUtil.t against the binder sent at the same
                    // index.
                    if (StringUtil.t(binder, (byte[])binders[index]))
                    {
                        selected[0] = index;
                        return secret;
                    }
                }
            }
            catch (Exception error)
            {
                throw new SshException(error);
            }
            selected[0] = -1;
            return SessionBase.emptyBytes;
        }

        /// <summary>
        /// Seals a ticket. A plaintext of version 772, suite id, length-prefixed secret and issue
        /// time goes through the AES cipher keyed by the first 16 bytes of ticketKeySeed, with a
        /// fresh 16-byte IV. The 16-byte label, IV, 2-byte length and ciphertext are then covered
        /// by an HMACSHA256 tag keyed by the last 16 seed bytes, and the tag is appended. The
        /// output is 16 + 16 + 2 + ciphertext + 32 bytes.
        /// </summary>
        private byte[] EncryptTicket(int suiteId, byte[] secret, long issuedAt)
        {
            byte[] aesKey = StringUtil.S(ticketKeySeed, 0, 16);
            byte[] macKey = StringUtil.S(ticketKeySeed, 16, 16);
            byte[] iv = CryptoFacade.GetRandomBytes(16);
            PacketBuffer plain = new PacketBuffer();
            plain.WriteInt16(772);
            plain.WriteInt16(suiteId);
            plain.WriteInt16(secret.Length);
            plain.AppendBytes(secret);
            // DecryptTicket reads this field back with ReadInt32, so both sides must agree on its
            // width.
            plain.WriteLong32(issuedAt);
            CryptoFacade cipher = new CryptoFacade();
            // The mode, padding and 16-byte IV length must match DecryptTicket exactly, or the
            // secret cannot be recovered.
            cipher.InitSymmetric("AES", aesKey, iv, false, TicketCipherMode, PaddingMode.None);
            byte[] encrypted = cipher.DecryptSymmetric(plain.ToArray(), 0, plain.GetLength(), true);
            PacketBuffer ticket = new PacketBuffer();
            ticket.AppendBytes(StringUtil.yp("TLS13 Ticket Key"));
            ticket.AppendBytes(iv);
            ticket.WriteInt16(encrypted.Length);
            ticket.AppendBytes(encrypted);
            CryptoFacade mac = new CryptoFacade();
            mac.StartHmac("HMACSHA256", macKey);
            mac.ProcessMacBytes(ticket.ToArray(), true);
            ticket.AppendBytes(mac.GetMacResult());
            return ticket.ToArray();
        }

        /// <summary>
        /// Reads a 16-byte label, a 16-byte IV, a length-prefixed ciphertext and a 32-byte tag, and
        /// checks the tag before decrypting anything. It returns the secret and fills suiteId[0]
        /// and issuedAt[0]. A tag mismatch throws, which SelectPskIdentity treats as a skipped
        /// identity.
        /// </summary>
        private byte[] DecryptTicket(byte[] ticket, int[] suiteId, long[] issuedAt)
        {
            byte[] aesKey = StringUtil.S(ticketKeySeed, 0, 16);
            byte[] macKey = StringUtil.S(ticketKeySeed, 16, 16);
            PacketBuffer reader = new PacketBuffer(ticket, 0, ticket.Length);
            // The label is read only to advance the position; its content is not compared.
            byte[] label = reader.ReadBytes(16);
            byte[] iv = reader.ReadBytes(16);
            byte[] encrypted = reader.ReadBytes(reader.ReadInt16());
            byte[] tag = reader.ReadBytes(32);
            // 34 is 16 label bytes + 16 IV bytes + 2 length bytes; a 50-byte ciphertext makes the
            // tagged range 84 bytes.
            byte[] signed = StringUtil.S(ticket, 0, 34 + encrypted.Length);
            CryptoFacade mac = new CryptoFacade();
            mac.StartHmac("HMACSHA256", macKey);
            mac.ProcessMacBytes(signed, true);
            if (!StringUtil.t(mac.GetMacResult(), tag))
            {
                throw new SshException("Invalid ticket mac");
            }
            CryptoFacade cipher = new CryptoFacade();
            cipher.InitSymmetric("AES", aesKey, iv, false, TicketCipherMode, PaddingMode.None);
            byte[] plain = cipher.DecryptSymmetric(encrypted, 0, encrypted.Length, true);
            reader = new PacketBuffer(plain);
            // The leading version field is read and discarded without a check.
            reader.ReadInt16();
            suiteId[0] = reader.ReadInt16();
            byte[] secret = reader.ReadBytes(reader.ReadInt16());
            issuedAt[0] = reader.ReadInt32();
            return secret;
        }

        /// <summary>
        /// Appends one line of the form label random secret to keyLogFile, with both arrays
        /// rendered by StringUtil.pC. The file is created first if absent and is opened for append
        /// with ReadWrite sharing, so other handles may keep it open.
        /// </summary>
        private void AppendKeyLog(string label, byte[] random, byte[] secret)
        {
            if (!System.IO.File.Exists(keyLogFile)) System.IO.File.Create(keyLogFile).Close();
            FileStream stream = System.IO.File.Open(keyLogFile, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            byte[] line = StringUtil.yp(label + " " + StringUtil.pC(random) + " " + StringUtil.pC(secret) + "\n");
            stream.Write(line, 0, line.Length);
            stream.Close();
        }

        /// <summary>
        /// Returns false for null, empty or anything IPAddress.Parse accepts, and true only when
        /// parsing throws. An IPv4 or IPv6 literal therefore gives false, and a name gives true.
        /// </summary>
        internal static bool IsHostName(string name)
        {
            if (name == null || name.Length == 0)
            {
                return false;
            }
            try
            {
                IPAddress.Parse(name);
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Turns a comma-separated list of hash-signature pairs into two-byte codes, each passed to
        /// result.L and returned together by result.V(). Pairs with an unknown name or without
        /// exactly two dash-separated parts are skipped silently, whereas
        /// ValidateTls12SignatureAlgorithms throws for them. For example, sha256-rsa,foo-rsa yields
        /// only the bytes 4 and 1.
        /// </summary>
        internal static byte[] ParseSignatureAlgorithms(string value)
        {
            string[] entries = StringUtil.g(value, ",", true, true);
            BufferComparer result = new BufferComparer();
            for (int index = 0; index < entries.Length; index++)
            {
                string[] parts = StringUtil.g(entries[index], "-", true, true);
                if (parts.Length == 2)
                {
                    int hash = -1;
                    int signature = -1;
                    string hashName = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    string signatureName = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if (hashName.Equals("none")) hash = 0;
                    else if (hashName.Equals("md5")) hash = 1;
                    else if (hashName.Equals("sha1")) hash = 2;
                    else if (hashName.Equals("sha224")) hash = 3;
                    else if (hashName.Equals("sha256")) hash = 4;
                    else if (hashName.Equals("sha384")) hash = 5;
                    else if (hashName.Equals("sha512")) hash = 6;
                    else if (hashName.Equals("all")) hash = 255;
                    if (signatureName.Equals("anonymous")) signature = 0;
                    else if (signatureName.Equals("rsa")) signature = 1;
                    else if (signatureName.Equals("dsa")) signature = 2;
                    else if (signatureName.Equals("ecdsa")) signature = 3;
                    else if (signatureName.Equals("all")) signature = 255;
                    if (hash >= 0 && signature >= 0)
                    {
                        result.L(new byte[] { (byte)hash, (byte)signature });
                    }
                }
            }
            return result.V();
        }

        internal static string GetHashName(int scheme)
        {
            // The hash code sits in bits 8 to 15 of scheme (mask 65280); scheme 1025 gives 4 and
            // returns SHA256. Codes 0 and 255 and unknown values all return an empty string.
            int hash = ((scheme & 65280) >> 8);
            if (hash == 0) return "";
            else if (hash == 1) return "MD5";
            else if (hash == 2) return "SHA1";
            else if (hash == 3) return "SHA224";
            else if (hash == 4) return "SHA256";
            else if (hash == 5) return "SHA384";
            else if (hash == 6) return "SHA512";
            else if (hash == 255) return "";
            else return "";
        }

        /// <summary>
        /// Puts each name from CipherSuite.a on its own indented line, separated by semicolons; an
        /// empty array yields only the heading.
        /// </summary>
        internal static string FormatCipherSuites(int[] suites)
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Bi("Cipher Suites:\r\n    ");
            for (int index = 0; index < suites.Length; index++)
            {
                if (index > 0) builder.Bi(";\r\n    ");
                builder.Bi(CipherSuite.a(suites[index]));
            }
            return builder.L();
        }

        /// <summary>
        /// Names 768 to 771 directly. Any other value is masked to 16 bits and checked with
        /// TlsContext.IsTls13Version before falling back to printing the raw number.
        /// </summary>
        internal static string FormatSelectedVersion(int version)
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Bi("Selected TLS Version: ");
            switch (version)
            {
                case 771:
                    builder.Bi("TLS1.2");
                    break;
                case 770:
                    builder.Bi("TLS1.1");
                    break;
                case 769:
                    builder.Bi("TLS1.0");
                    break;
                case 768:
                    builder.Bi("SSL3.0");
                    break;
                default:
                    if (TlsContext.IsTls13Version((short)(version & 65535)))
                    {
                        builder.Bi("TLS1.3");
                    }
                    else
                    {
                        builder.Bi("Unknown (" + version + ")");
                    }
                    break;
            }
            return builder.L();
        }

        /// <summary>
        /// Lists enabled versions from newest to oldest; every entry except SSL3.0 carries a
        /// trailing space.
        /// </summary>
        internal string DescribeEnabledVersions()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Bi("Enabling TLS versions: ");
            if (IsCipherGroupFiveEnabled()) builder.Bi("TLS1.3 ");
            if (IsCipherGroupFourEnabled()) builder.Bi("TLS1.2 ");
            if (IsCipherGroupThreeEnabled()) builder.Bi("TLS1.1 ");
            if (IsCipherGroupTwoEnabled()) builder.Bi("TLS1.0 ");
            if (IsCipherGroupOneEnabled()) builder.Bi("SSL3.0");
            return builder.L();
        }

        /// <summary>
        /// Prefixes the message with == and forwards it to LogInfo2 only while isDebugLogging is
        /// on.
        /// </summary>
        internal void LogDebug(string message)
        {
            if (!isDebugLogging) return;
            LogInfo2("==" + message);
        }

        /// <summary>
        /// Renders data as a hex dump, 16 bytes per line, followed by an ASCII column where bytes
        /// outside 32 to 126 show as dots. Nothing is built when isDebugLogging is off.
        /// </summary>
        internal void LogBytes(string label, byte[] data)
        {
            if (!isDebugLogging) return;
            string text = "==" + label + "==(" + data.Length + " bytes)\r\n";
            string digits = "0123456789ABCDEF";
            string ascii = "";
            for (int index = 0; index < data.Length; index++)
            {
                // Writes the high nibble, then the low nibble; a byte of 58 prints as 3A.
                text = text + digits[(data[index] & 255) >> 4] + digits[data[index] & 15] + " ";
                if (data[index] < 32 || data[index] > 126)
                {
                    ascii += ".";
                }
                else
                {
                    ascii += ((char)data[index]);
                }
                if ((index + 1) % 16 == 0)
                {
                    text = text + "    " + ascii + "\r\n";
                    ascii = "";
                }
            }
            // A partial last line is padded with three spaces per missing byte so its ASCII column
            // lines up; 5 leftover bytes add 11 pads.
            if (ascii.Length > 0)
            {
                for (int pad = 0; pad < (16 - ascii.Length); pad++) text += "   ";
                text = text + "    " + ascii;
            }
            LogInfo2(text);
        }

        /// <summary>
        /// Traces one record, but only while hasSessionTicket is set. The first byte selects the
        /// content type, and for type 22 the byte at index 5 selects the handshake name, so plain
        /// needs at least six bytes in that case. The reported size is the raw length when raw is
        /// given and non-empty, otherwise the plain length. Raw bytes are dumped before the
        /// decrypted ones.
        /// </summary>
        internal void LogRecord(PacketBuffer record, PacketBuffer raw, bool outgoing)
        {
            if (!hasSessionTicket) return;
            byte[] plain = record.ToArray();
            byte[] encrypted = (raw != null) ? raw.ToArray() : SessionBase.emptyBytes;
            DebugMessageBuilder output = new DebugMessageBuilder();
            DebugMessageBuilder description = new DebugMessageBuilder();
            int contentType = plain[0];
            if (contentType == 22)
            {
                int handshakeType = plain[5];
                switch (handshakeType)
                {
                    case 1:
                        description.h("Handshake Protocol: Client Hello");
                        break;
                    case 2:
                        description.h("Handshake Protocol: Server Hello");
                        break;
                    case 11:
                        description.h("Handshake Protocol: Certificate");
                        break;
                    case 12:
                        description.h("Handshake Protocol: Server Key Exchange");
                        break;
                    case 13:
                        description.h("Handshake Protocol: Certificate Request");
                        break;
                    case 15:
                        description.h("Handshake Protocol: Certificate Verify");
                        break;
                    case 14:
                        description.h("Handshake Protocol: Server Hello Done");
                        break;
                    case 16:
                        description.h("Handshake Protocol: Client Key Exchange");
                        break;
                    case 20:
                        description.h("Handshake Protocol: Finished");
                        break;
                    case 0:
                        description.h("Handshake Protocol: Hello Request");
                        break;
                    case 6:
                        description.h("Handshake Protocol: Hello Retry Request");
                        break;
                    case 4:
                        description.h("Handshake Protocol: New Session Ticket");
                        break;
                    case 8:
                        description.h("Handshake Protocol: Encrypted Extensions");
                        break;
                    default:
                        description.U("Handshake Protocol: Unknown (%d)", new object[] { handshakeType });
                        break;
                }
            }
            else if (contentType == 20)
                description.h("ChangeCipherSpecProtocol: ChangeCipherSpec");
            else if (contentType == 21)
                description.h("Alert");
            else if (contentType == 23)
                description.h("Application Data Protocol: Application Data");
            else
                description.U("Unknown SSL Content Type (%d)", new object[] { contentType });
            output.U("[TLS] %s %s (%d bytes)\r\n", new object[] { (outgoing) ? "Outgoing" : "Incoming", description.W(), (encrypted.Length != 0) ? encrypted.Length : plain.Length });
            if (raw != null)
            {
                output.r(encrypted);
                output.h("\r\n-----Decrypted (%d bytes)-----\r\n", new object[] { plain.Length });
            }
            output.r(plain);
            LogInfo2(output.W());
        }

        /// <summary>
        /// Returns true only for group identifiers 23, 24, 25, 29 and 30.
        /// </summary>
        public static bool IsEcdheGroup(int group)
        {
            switch (group)
            {
                case 23:
                case 24:
                case 25:
                case 29:
                case 30:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Null or blank input becomes an empty string. Otherwise every comma entry must be a
        /// hash-signature pair using the same names ParseSignatureAlgorithms knows, or code 202 is
        /// thrown naming the entry. The trimmed input is returned unchanged.
        /// </summary>
        public static string ValidateTls12SignatureAlgorithms(string value)
        {
            if (value == null) return "";
            value = value.Trim();
            if (value.Length == 0) return "";
            string[] entries = StringUtil.g(value, ",", true, false);
            for (int index = 0; index < entries.Length; index++)
            {
                string[] parts = StringUtil.g(entries[index], "-", true, false);
                if (parts.Length == 2)
                {
                    string hashName = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    string signatureName = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    bool hashValid = hashName.Equals("none") || hashName.Equals("md5") || hashName.Equals("sha1") || hashName.Equals("sha224") || hashName.Equals("sha256") || hashName.Equals("sha384") || hashName.Equals("sha512") || hashName.Equals("all");
                    bool signatureValid = signatureName.Equals("anonymous") || signatureName.Equals("rsa") || signatureName.Equals("dsa") || signatureName.Equals("ecdsa") || signatureName.Equals("all");
                    if (hashValid && signatureValid)
                    {
                        continue;
                    }
                    throw new SshException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[index] + "'.");
                }
                throw new SshException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[index] + "'.");
            }
            return value;
        }

        /// <summary>
        /// Null or blank input becomes an empty string. Otherwise each entry is checked with string
        /// Contains against the comma-joined allowed text, code 202 is thrown naming the first
        /// entry not found, and the trimmed input is returned.
        /// </summary>
        public static string ValidateTls13SignatureAlgorithms(string value)
        {
            if (value == null) return "";
            value = value.Trim();
            if (value.Length == 0) return "";
            string[] entries = StringUtil.g(value, ",", true, false);
            string allowed = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
            for (int index = 0; index < entries.Length; index++)
            {
                if (!allowed.Contains(entries[index]))
                {
                    throw new SshException(202, "Invalid TLS13SignatureAlgorithms value '" + entries[index] + "'.");
                }
            }
            return value;
        }

        /// <summary>
        /// includeAll widens the allowed set from the three ecdhe secp entries to also cover
        /// x25519, x448 and the ffdhe entries. Membership is tested with Contains on the joined
        /// text, failures throw code 202, and the trimmed input is returned.
        /// </summary>
        public static string ValidateSupportedGroups(string value, bool includeAll)
        {
            if (value == null) return "";
            value = value.Trim();
            if (value.Length == 0) return "";
            string[] entries = StringUtil.g(value, ",", true, false);
            string allowed = (includeAll) ? "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" :
                "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            for (int index = 0; index < entries.Length; index++)
            {
                if (!allowed.Contains(entries[index]))
                {
                    throw new SshException(202, "Invalid TLSSupportedGroups value '" + entries[index] + "'.");
                }
            }
            return value;
        }

        /// <summary>
        /// One public static array shared by every instance, so a write from any handshake is
        /// visible to all of them.
        /// </summary>
        public static int[] SharedIntBuffer = { 0 };

        /// <summary>
        /// Generated once per process and shared by all instances. Tickets from EncryptTicket can
        /// therefore be read only by DecryptTicket in the same process, and none survive a restart.
        /// </summary>
        private static byte[] ticketKeySeed = CryptoFacade.GetRandomBytes(32);

        /// <summary>
        /// Sends SendRecordAsync(1, 0) at most once and then marks connectionState 20. The state is
        /// checked before taking handshakeLock and again after, so concurrent callers do not both
        /// send.
        /// </summary>
        private async Task SendCloseNotifyAsync()
        {
            if (connectionState == 20) return;
            try
            {
                await handshakeLock.WaitAsync();
                if (connectionState != 20)
                {
                    await SendRecordAsync(1, 0);
                    // State 20 is set only after the send completes, so a failed send leaves it
                    // unset and a later call can try again.
                    connectionState = 20;
                }
            }
            finally
            {
                handshakeLock.Release();
            }
        }

        /// <summary>
        /// Stores the listener and resets per-session fields. A client takes isClosed from
        /// hasKeyShare and awaits ReadServerHelloAsync; a server clears isClosed and sets
        /// connectionState to 2. Errors go to HandleExceptionAsync first and are then rethrown
        /// wrapped in SshException.
        /// </summary>
        private async Task BeginSessionAsync(IAsyncBuffer listener)
        {
            alertListener = listener;
            try
            {
                // EncryptRecord and ComputeVerifyData read previousHello and currentState, so both
                // start out null for each session.
                previousHello = currentState = null;
                cipherSuiteNames = "";
                handshakeComplete = false;
                handshakeDone = false;
                clientRandomLabel = serverNameIndication = "";
                if (isClient)
                {
                    isClosed = hasKeyShare;
                    await ReadServerHelloAsync();
                }
                else
                {
                    isClosed = false;
                    connectionState = 2;
                }
            }
            catch (Exception error)
            {
                await HandleExceptionAsync(error);
                throw new SshException(error);
            }
        }

        /// <summary>
        /// In state 20 it only drops alertListener. Otherwise it awaits StartHandshakeAsync,
        /// ignores any exception from that call, and sets state 20 either way, so that call cannot
        /// make this method throw.
        /// </summary>
        private async Task CloseSessionAsync()
        {
            if (connectionState == 20)
            {
                alertListener = null;
                return;
            }
            try
            {
                await StartHandshakeAsync();
            }
            catch (Exception)
            {
            }
            connectionState = 20;
        }
    }
}
