/*
 * Reads and writes the records of a TLS-style handshake carried over the session's transport.
 * ProcessRecordAsync is the entry point for each incoming record: it decrypts the record through
 * DecryptRecordAsync once a cipher is active, rebuilds any pending handshake fragment, and
 * dispatches on content type to the handshake, alert, cipher-change or application-data handlers.
 * ReadExtensionsAsync parses a peer extension block, keeping the ALPN list and QUIC transport
 * parameters and failing on the rest, then advances HandshakeState. SendPacketAsync and
 * SendSessionTicketAsync cover the outgoing side. ReadSsl2HelloAsync rejects legacy hello formats.
 */
using System;
using System.Threading.Tasks;

namespace SftpClient
{
    internal sealed partial class ServerHandshake
    {
        /// <summary>
        /// Sends through recordWriter when it is set and otherwise through asyncTransport; if
        /// neither is set, the packet is dropped.
        /// </summary>
        private async Task SendPacketAsync(PacketBuffer packet)
        {
            byte[] payload = packet.GetData();
            int length = packet.GetLength();
            if (recordWriter != null)
            {
                recordWriter.Write(payload, 0, length);
            }
            else if (asyncTransport != null)
            {
                await asyncTransport.WriteAsync(payload, 0, length, 1, length);
            }
        }

        /// <summary>
        /// Returns the number of bytes consumed, including the 2-byte block length. Each extension
        /// costs a 4-byte header (type and size) plus its body, and that sum is what is compared
        /// with totalLength.
        /// </summary>
        private async Task<int> ReadExtensionsAsync(PacketBuffer buffer)
        {
            int totalLength = buffer.ReadInt16();
            int read = 0;
            while (read < totalLength)
            {
                // The mask keeps the type in 0..65535, so a high-bit type cannot come out negative
                // and miss its case.
                int extensionType = buffer.ReadInt16() & 65535;
                int extensionSize = buffer.ReadInt16();
                read += 4 + extensionSize;
                switch (extensionType)
                {
                    case 0:
                        buffer.Skip(extensionSize);
                        break;
                    case 1:
                        buffer.Skip(extensionSize);
                        await FailWithAlert(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
                        break;
                    case 10:
                    {
                        ItemList groups = new ItemList();
                        // The parsed byte count must match the declared size exactly; a mismatch
                        // fails the handshake.
                        int parsedSize = ReadSignatureSchemes(buffer, 2, 2, groups);
                        if (parsedSize != extensionSize)
                        {
                            await FailWithAlert(50, "Invalid EXT_SUPPORTED_GROUPS size.");
                        }
                        break;
                    }
                    case 14:
                        buffer.Skip(extensionSize);
                        await FailWithAlert(47, "Unsupported extension: EXT_USE_SRTP");
                        break;
                    case 15:
                        buffer.Skip(extensionSize);
                        await FailWithAlert(47, "Unsupported extension: EXT_HEARTBEAT");
                        break;
                    // The body is a 2-byte list length, which is skipped, then items that are each
                    // a 1-byte length plus bytes. For example, items "ab" and "cde" give
                    // extensionSize 2+3+4=9; index goes 2→5→9 and alpnProtocols becomes "ab,cde".
                    // Zero-length items add nothing and no comma.
                    case 16:
                    {
                        buffer.ReadInt16();
                        int index = 2;
                        alpnProtocols = "";
                        while (index < extensionSize)
                        {
                            int itemLength = buffer.ReadByte() & 255;
                            if (itemLength > 0 && alpnProtocols.Length > 0)
                            {
                                alpnProtocols = string.Concat(alpnProtocols, ",");
                            }
                            if (itemLength > 0)
                            {
                                alpnProtocols = string.Concat(alpnProtocols, StringUtil.GetString(buffer.ReadBytes(itemLength)));
                            }
                            index += itemLength + 1;
                        }
                        break;
                    }
                    case 19:
                        buffer.Skip(extensionSize);
                        await FailWithAlert(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
                        break;
                    case 42:
                        buffer.Skip(extensionSize);
                        await FailWithAlert(47, "Unsupported extension: EXT_EARLY_DATA");
                        break;
                    // Stored raw, so callers receive the parameters exactly as sent.
                    case 57:
                        quicTransportParameters = buffer.ReadBytes(extensionSize);
                        break;
                    default:
                        buffer.Skip(extensionSize);
                        await FailWithAlert(47, string.Concat("Unsupported extension: ", extensionType.ToString()));
                        break;
                }
            }
            // Runs only after every extension has been consumed, so the next state depends on
            // alternateFlow and not on which extensions appeared.
            HandshakeState = alternateFlow ? 8 : 31;
            return read + 2;
        }

        /// <summary>
        /// Builds one handshake message of type 4 and sends it as a type-22 record; it does nothing
        /// when enabled is false.
        /// </summary>
        private async Task SendSessionTicketAsync(bool enabled)
        {
            if (!enabled)
            {
                return;
            }
            PacketBuffer message = CreateHandshakeMessage(4);
            // The ticket bytes are derived from the cipher secret, the resumption secret and the
            // current time.
            byte[] ticket = VerifyKeyExchangeSignature(activeParameters.CipherState.Cipher.GetSecret(), activeParameters.ResumptionSecret, StringUtil.GetCurrentTime());
            // Field order: a 4-byte lifetime value, 4 random bytes, a single zero byte, the 2-byte
            // ticket length and the ticket, then a 2-byte zero.
            message.WriteInt32(604800);
            message.AppendBytes(CryptoFacade.GetRandomBytes(4));
            message.WriteByte(0);
            message.WriteInt16(ticket.Length);
            message.AppendBytes(ticket);
            message.WriteInt16(0);
            // The message joins the transcript before it is sent, so later transcript-based values
            // include it.
            AddToTranscript(message);
            await SendRecordAsync((byte)22, SecurityParameters.ProtocolVersion, message);
            LogMessage("NewSessionTicket message sent");
        }

        /// <summary>
        /// Takes one complete record with its header still in front. In state 20 the raw bytes go
        /// straight to FailWithAlert and nothing is parsed.
        /// </summary>
        private async Task ProcessRecordAsync(PacketBuffer input)
        {
            PacketBuffer record = input;
            PacketBuffer raw = new PacketBuffer();
            if (HandshakeState == 20)
            {
                await FailWithAlert(record.GetData(), 0, record.GetLength());
                return;
            }
            // Peeks at the type without moving the read position, because DecryptRecordAsync reads
            // the header itself.
            byte contentType = record.GetByteAt(0);
            if (activeParameters != null && activeParameters.IsEncrypting())
            {
                // With DTLS set, only type-23 records are decrypted; other types pass through as
                // received.
                if (!IsDtls || contentType == 23)
                {
                    if (traceRecords)
                    {
                        // The ciphertext is copied before decryption so the trace can show both
                        // forms.
                        raw.AppendBytes(input.ToArray());
                    }
                    record = await DecryptRecordAsync(record);
                }
            }
            // Falls back from the active parameters to the negotiated ones and then to the
            // default, so a version exists before anything has been negotiated.
            int version = activeParameters != null ? activeParameters.ProtocolVersion : (SecurityParameters != null ? SecurityParameters.ProtocolVersion : GetDefaultVersion());
            int length = 0;
            // A saved fragment is joined with the record body after its first 5 bytes. The result
            // is treated as handshake data whose length is the whole joined buffer, and the
            // fragment is cleared so it is used only once.
            if (pendingFragment != null)
            {
                byte[] combined = TlsUtilities.Concat(pendingFragment, record.GetTail(5));
                record = new PacketBuffer(combined);
                contentType = 22;
                length = combined.Length;
                pendingFragment = null;
            }
            else
            {
                // The header is read again here. After decryption it holds the inner type and the
                // plaintext length written by DecryptRecordAsync.
                contentType = record.ReadByte();
                version = record.ReadInt16();
                length = record.ReadInt16();
            }
            if (traceRecords)
            {
                TraceRecord(record, raw.GetLength() > 0 ? raw : null, false);
            }
            switch (contentType)
            {
                case 22:
                    await VerifyKeyExchangeSignature(record, length);
                    break;
                case 21:
                    await ProcessAlertAsync(record);
                    break;
                case 20:
                    // A client with no pending keys must first wait for the message named
                    // ChangeCipherSpec before it switches state.
                    if (!IsServer && SecurityParameters.PendingKeys == null)
                    {
                        await WaitForMessage("ChangeCipherSpec");
                    }
                    OnChangeCipherSpec();
                    break;
                case 23:
                    await ProcessApplicationDataAsync(record, length);
                    break;
                default:
                    // In state 2, unknown types go to the legacy handler with the original,
                    // undecrypted input; in any other state they end the session with an
                    // exception.
                    if (HandshakeState == 2)
                    {
                        await ProcessLegacyRecordAsync(input);
                        break;
                    }
                    throw new SshException(278, "SSL data packet with unknown Content Type");
            }
        }

        /// <summary>
        /// Every path ends in an exception: a message type other than 1 is rejected at once, and
        /// otherwise the version is recorded and an alert is raised before throwing.
        /// </summary>
        private async Task ReadSsl2HelloAsync(PacketBuffer input)
        {
            input.ResetPosition();
            input.ReadInt16();
            byte messageType = input.ReadByte();
            if (messageType != 1)
            {
                throw new SshException(278, "SSL 2.0 not supported");
            }
            SecurityParameters = CreateSecurityParameters();
            SecurityParameters.ProtocolVersion = input.ReadInt16();
            await RaiseAlert(2, 40);
            throw new SshException(278, "SSL 3.0 and SSL 2.0 are not supported");
        }

        /// <summary>
        /// Returns a new buffer with the same 5-byte header layout (type, version, length),
        /// positioned at its start, holding only the plaintext. Every check failure raises an alert
        /// and throws.
        /// </summary>
        private async Task<PacketBuffer> DecryptRecordAsync(PacketBuffer input)
        {
            PacketBuffer output = new PacketBuffer();
            byte contentType = input.ReadByte();
            short version = input.ReadInt16();
            int fragmentLength = input.ReadInt16();
            if (activeParameters.CipherState.Cipher.IsAead())
            {
                PacketBuffer nonce = new PacketBuffer();
                PacketBuffer additionalData = new PacketBuffer();
                byte[] ciphertext = SessionBase.emptyBytes;
                byte[] tag = SessionBase.emptyBytes;
                // The DTLS branch needs more than one tag of data. Its nonce comes from the IV and
                // the next sequence number, everything before the tag is ciphertext, and the
                // additional data is the record header as received.
                if (IsDtls)
                {
                    if (fragmentLength <= activeParameters.CipherState.Cipher.GetTagLength())
                    {
                        await RaiseAlert(2, 50);
                        throw new SshException(286, "AEAD encrypted packet is too short.");
                    }
                    byte[] iv = activeParameters.CipherState.GetIv();
                    long sequence = activeParameters.CipherState.NextSequenceNumber();
                    nonce.AppendBytes(SignData(iv, sequence));
                    ciphertext = input.ReadBytes(input.GetRemaining() - activeParameters.CipherState.Cipher.GetTagLength());
                    tag = input.ReadBytes(activeParameters.CipherState.Cipher.GetTagLength());
                    additionalData.WriteRawByte(contentType);
                    additionalData.WriteShort(version);
                    additionalData.WriteInt16(fragmentLength);
                }
                else
                {
                    // The other branch needs an 8-byte explicit nonce plus a tag. For example,
                    // fragmentLength 40 with a 16-byte tag gives dataLength 16. The nonce is the
                    // fixed IV followed by the explicit nonce, and the additional data is the
                    // sequence number, type, version and dataLength.
                    if (fragmentLength < 8 + activeParameters.CipherState.Cipher.GetTagLength())
                    {
                        await RaiseAlert(2, 50);
                        throw new SshException(286, "AEAD encrypted packet is too short.");
                    }
                    long sequence = activeParameters.CipherState.NextSequenceNumber();
                    byte[] explicitNonce = input.ReadBytes(8);
                    int dataLength = fragmentLength - 8 - activeParameters.CipherState.Cipher.GetTagLength();
                    nonce.AppendBytes(activeParameters.CipherState.Cipher.GetFixedIv());
                    nonce.AppendBytes(explicitNonce);
                    additionalData.WriteInt64(sequence);
                    additionalData.WriteRawByte(contentType);
                    additionalData.WriteShort(version);
                    additionalData.WriteInt16(dataLength);
                    ciphertext = input.ReadBytes(dataLength);
                    tag = input.ReadBytes(activeParameters.CipherState.Cipher.GetTagLength());
                }

                // Any exception from the cipher or the parsing below, including an index error, is
                // turned into the same alert and decrypt-failure exception.
                Exception failure = null;
                try
                {
                    activeParameters.CipherState.Cipher.SetAeadParameters(nonce.ToArray(), additionalData.ToArray(), tag);
                    if (LogEnabled)
                    {
                        DebugDump("AEAD decrypt Nonce", nonce.ToArray());
                        DebugDump("AEAD decrypt additional_data", additionalData.ToArray());
                        DebugDump("AEAD decrypt tag", tag);
                        DebugDump("AEAD encrypted data", ciphertext);
                    }
                    byte[] plaintext = activeParameters.CipherState.Cipher.Process(ciphertext);
                    DebugDump("PlainText from Decrypted", plaintext);
                    if (IsDtls)
                    {
                        // Trailing zero bytes are padding, and the last non-zero byte is the real
                        // content type. An all-zero or empty plaintext makes the index negative,
                        // and the catch reports that as a decrypt failure.
                        int padding = 0;
                        for (int i = plaintext.Length - 1; i >= 0; i--)
                        {
                            if (plaintext[i] != 0)
                            {
                                break;
                            }
                            padding++;
                        }
                        byte realContentType = plaintext[plaintext.Length - padding - 1];
                        if (LogEnabled)
                        {
                            LogInfo(string.Concat("Data realContentType:", realContentType.ToString()));
                        }
                        plaintext = StringUtil.SubArray(plaintext, 0, plaintext.Length - padding - 1);
                        output.WriteRawByte(realContentType);
                    }
                    else
                    {
                        output.WriteRawByte(contentType);
                    }
                    output.WriteShort(version);
                    DebugDump("AEAD decrypted plaintext", plaintext);
                    output.WriteInt16(plaintext.Length);
                    output.AppendBytes(plaintext);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                if (failure != null)
                {
                    if (LogEnabled)
                    {
                        LogInfo(string.Concat("AEAD decrypt failed. (", SshException.GetMessage(failure), ")"));
                    }
                    await RaiseAlert(2, 20);
                    throw new SshException(286, "AEAD decrypt failed.");
                }
            }
            else
            {
                output.WriteRawByte(contentType);
                output.WriteShort(version);
                byte[] encrypted = input.ReadBytes(fragmentLength);
                DebugDump("Encrypted data", encrypted);
                byte[] decrypted = activeParameters.CipherState.Cipher.Process(encrypted);
                DebugDump("Decrypted data", decrypted);
                int length = decrypted.Length;
                int paddingLength = 0;
                int start = 0;
                // For block ciphers the last byte gives the padding length, which must be smaller
                // than the data. With an explicit IV, one block at the front is skipped.
                if (!activeParameters.CipherState.Cipher.IsStream())
                {
                    paddingLength = decrypted[length - 1] & 255;
                    if (paddingLength >= length)
                    {
                        await RaiseAlert(2, 20);
                        throw new SshException(286, "Invalid padding found in encrypted packet");
                    }
                    if (activeParameters.HasExplicitIv())
                    {
                        start += activeParameters.CipherState.Cipher.GetBlockSize();
                    }
                }
                int macSize = activeParameters.CipherState.Cipher.GetMacSize();
                // The data ends before the MAC and, for block ciphers, before the padding and its
                // length byte. For example, length 64, a 20-byte MAC and padding 7 give dataEnd
                // 36; with a 16-byte explicit IV, start is 16 and 20 data bytes remain.
                int dataEnd = length - macSize - (activeParameters.CipherState.Cipher.IsStream() ? 0 : paddingLength + 1);
                // The sequence number is taken before the checks below, so the counter also
                // advances for a record that is later rejected.
                long sequence = activeParameters.CipherState.NextSequenceNumber();
                if (dataEnd < start || macSize < 0)
                {
                    await RaiseAlert(2, 20);
                    throw new SshException(286, "Invalid padding found in encrypted packet");
                }
                byte[] mac = ComputeMac(activeParameters.CipherState, decrypted, start, dataEnd - start, sequence, contentType);
                int paddingDiff = 0;
                if (!activeParameters.CipherState.Cipher.IsStream() && activeParameters.ChecksPadding())
                {
                    // Each of the paddingLength bytes before the length byte must equal
                    // paddingLength. Differences are ORed together, so every byte is examined.
                    for (int i = length - 2; i >= length - 1 - paddingLength; i--)
                    {
                        paddingDiff |= decrypted[i] ^ (byte)paddingLength;
                    }
                }
                // A missing or short computed MAC forces a mismatch. All macSize bytes are then
                // compared without an early exit, using zero wherever the computed MAC has no
                // byte.
                int macDiff = (mac == null || mac.Length < macSize) ? 1 : 0;
                for (int i = 0; i < macSize; i++)
                {
                    byte expected = (mac != null && i < mac.Length) ? mac[i] : (byte)0;
                    macDiff |= decrypted[dataEnd + i] ^ expected;
                }
                if (paddingDiff != 0)
                {
                    await RaiseAlert(2, 20);
                    throw new SshException(286, "Invalid padding found in encrypted packet");
                }
                if (macDiff != 0)
                {
                    await RaiseAlert(2, 20);
                    throw new SshException(286, "Invalid MAC found in encrypted packet");
                }
                // The length field is rewritten to the plaintext size so that ProcessRecordAsync
                // reads the right amount.
                output.WriteInt16(dataEnd - start);
                output.AppendRange(decrypted, start, dataEnd - start);
            }
            output.ResetPosition();
            return output;
        }
    }
}
