/*
 * Dispatches one handshake message read from a PacketBuffer. It reads the four-byte header (a type
 * byte and a 24-bit length), optionally logs the raw message, and routes it to a per-type handler;
 * most branches also pass the message span to ProcessRecordPayload. The shared fields isTls13,
 * isClient, isResumed, currentState and recordBuffer choose the path and carry state between
 * messages. For example, the dml flag that ProcessEncryptedExtensionsAsync sets later changes how
 * a type 1 message treats recordBuffer. ProcessNewSessionAsync and ProcessEncryptedExtensionsAsync
 * handle types 0 and 6.
 */
namespace SftpClient {
    internal sealed partial class ServerHandshake : IAsyncStreamOps {

        internal async System.Threading.Tasks.Task ProcessHandshakeMessageAsync(PacketBuffer buffer) {
            // The variable named type holds the buffer position of the header start, not the
            // message type. It is the position argument passed with messageend to GetSegment and
            // ProcessRecordPayload.
            int type = buffer.GetPosition();
            byte handshakeType = buffer.ReadByte();
            int length = buffer.ReadInt24();
            // messageend is the whole message size, including the four header bytes; for example,
            // a body length of 36 gives 40.
            int messageend = length + 4;

            switch (handshakeType) {
                case 4: // NewSessionTicket
                    if (isDebugLogging)
                        LogBytes("NEW_SESSION_TICKET", buffer.GetSegment(type, messageend));

                    // Only below TLS 1.3 is this message passed to ProcessRecordPayload.
                    if (!isTls13)
                        ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    int ticketLength = ProcessKeyExchangeMessage(buffer, isTls13);
                    // The value returned by ProcessKeyExchangeMessage must equal the header
                    // length, or a fatal alert with code 50 is raised.
                    if (ticketLength != length)
                    {
                        await RaiseFatalAlertAsync(50, "Invalid NEW_SESSION_TICKET length.");
                    }
                    break;
                case 8: // EncryptedExtensions
                    if (isDebugLogging)
                        LogBytes("EncryptedExtensions", buffer.GetSegment(type, messageend));
                    ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    int extensionsLength = await ReadHandshakeLengthAsync(buffer);
                    if (extensionsLength != length) {
                        await RaiseFatalAlertAsync(50, "Invalid Encrypted Extensions length.");
                    }
                    break;
                case 1: // ClientHello
                    // A fresh PacketBuffer replaces recordBuffer unless the connection is TLS 1.3
                    // and currentState.dml is already set by a type 6 message; in that case the
                    // existing recordBuffer is kept.
                    if (!isTls13 || currentState == null || !currentState.dml) {
                        recordBuffer = new PacketBuffer();
                    }

                    ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    if (isDebugLogging)
                        LogBytes("ClientHello", buffer.GetSegment(type, messageend));

                    await ProcessServerFinishedAsync(buffer, length);
                    break;
                case 2: // ServerHello
                    if (isDebugLogging)
                        LogBytes("ServerHello", buffer.GetSegment(type, messageend));

                    ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    await ProcessHandshakeAsync(buffer, length);
                    break;
                case 11: // Certificate
                    if (isDebugLogging) LogBytes("CERTIFICATE", buffer.GetSegment(type, messageend));
                    ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    await ReadFragmentAsync(buffer, length);
                    break;
                case 12: // ServerKeyExchange
                    ProcessRecordPayload(handshakeType, buffer, type, messageend);
                    await SendCertificateAsync(buffer, length);
                    break;
                case 13: // CertificateRequest
                    ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    if (isTls13)
                    {
                        await SendKeyExchangeAsync(buffer, length);
                    }
                    else
                    {
                        await SendCertificateRequestAsync(buffer, length);
                    }
                    break;
                case 15: // CertificateVerify
                    if (isDebugLogging)
                        LogBytes("CERTIFICATE_VERIFY", buffer.GetSegment(type, messageend));

                    // Here and in the type 20 branch, the handler runs before ProcessRecordPayload
                    // rather than after it as in most branches.
                    await SendServerHelloAsync(buffer, length);
                    ProcessRecordPayload(handshakeType, buffer, type, messageend);
                    break;
                case 14: // ServerHelloDone
                    ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    await SendHelloRequestAsync(length);
                    break;
                case 16: // ClientKeyExchange
                    ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    await ReadClientKeyExchangeAsync(buffer, length);
                    // Traffic keys are derived from currentState only after
                    // ReadClientKeyExchangeAsync has processed the message.
                    DeriveTrafficKeys(currentState);
                    break;
                case 20: // Finished
                    if (isDebugLogging)
                        LogBytes("FINISHED", buffer.GetSegment(type, messageend));

                    await ReadClientCertificateAsync(buffer, length);
                    ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    if (isTls13)
                    {
                        // When currentState.F is set, TLS 1.3 secrets are derived with false and
                        // application data is sent. Key update and session ticket processing
                        // happen first only if currentState.R is also set. SyncCipherStates runs
                        // in TLS 1.3 whether or not F is set.
                        if (currentState.F)
                        {
                            DeriveTls13Secrets(false);
                            if (currentState.R)
                            {
                                await SendKeyUpdateAsync();
                                await ProcessSessionTicketAsync();
                            }

                            await SendApplicationDataAsync(currentState);
                        }

                        SyncCipherStates(currentState);
                    }
                    else if ((isClient && isResumed) || (!isClient && !isResumed))
                    {
                        // Below TLS 1.3, this runs when isClient equals isResumed, meaning a
                        // resumed client or a non-resumed server reads and then sends application
                        // data.
                        await ReadApplicationDataAsync();
                        await SendApplicationDataAsync(currentState);
                    }

                    // SendServerDoneAsync runs on every path through this branch. Afterwards,
                    // SendChangeCipherSpecAsync(true) follows only in TLS 1.3 when F is false.
                    await SendServerDoneAsync();
                    if (isTls13 && !currentState.F) {
                        await SendChangeCipherSpecAsync(true);
                    }
                    break;
                case 0: // HelloRequest
                    await ProcessNewSessionAsync(buffer, length);
                    break;
                case 6: // HelloRetryRequest
                    if (isDebugLogging)
                        LogBytes("Tls_1_3_HELLO_RETRY_REQUEST", buffer.GetSegment(type, messageend));

                    ProcessRecordPayload(handshakeType, buffer, type, messageend);

                    await ProcessEncryptedExtensionsAsync(buffer, length);
                    break;
                default:
                    // Unknown types are only logged; they are neither passed to
                    // ProcessRecordPayload nor answered with an alert.
                    LogInfo2("Unexpected Handshake message: " + handshakeType.ToString());
                    break;
            }
        }

        internal async System.Threading.Tasks.Task ProcessNewSessionAsync(PacketBuffer buffer, int length)
        {
            LogInfo2("HelloRequest message received; server wants to renegotiate connection");

            // Acts only when connectionState is 10; in any other state, the message is logged and
            // nothing else happens.
            if (connectionState == 10) {
                if (!IsVerifyPeer()) {
                    LogInfo2("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                    // When IsVerifyPeer returns false, a record is sent with arguments 1 and 100,
                    // which the preceding log calls a NO_RENEGOTIATION alert; otherwise
                    // SendNewSessionTicketAsync runs.
                    await SendRecordAsync(1, 100);
                }
                else {
                    await SendNewSessionTicketAsync();
                }
            }
        }

        internal async System.Threading.Tasks.Task ProcessEncryptedExtensionsAsync(PacketBuffer buffer, int length)
        {
            // dml shows this message type was already handled, so a second one raises alert 10.
            // The flag is then set, which also stops the next type 1 message in TLS 1.3 from
            // replacing recordBuffer.
            if (currentState.dml)
            {
                await RaiseFatalAlertAsync(10, "HELLO_RETRY_REQUEST can only be sent once.");
            }

            currentState.dml = true;
            int n1 = buffer.ReadInt16();
            // n2 counts the body bytes consumed: it starts at 2 for the 16-bit field just read and
            // adds what ReadKeyAndValueList returns. The total must equal the header length, so a
            // length of 8 needs a return of 6.
            int n2 = 2;
            ItemList extensionTypes = new ItemList();
            ItemList extensionData = new ItemList();
            n2 += ReadKeyAndValueList(buffer, 2, 2, 2, extensionTypes, extensionData);
            if (n2 != length)
            {
                await RaiseFatalAlertAsync(50, "Invalid length of HELLO_RETRY_REQUEST");
            }

            int num2 = 0;
            int index;
            // Takes the first entry with extension type 51 and reads its first two data bytes as a
            // big-endian number; for example, bytes 0x01 and 0x02 give 258. Later entries of that
            // type are ignored.
            for (index = 0; index < extensionTypes.Count; ++index)
            {
                int num3 = (int)extensionTypes[index];
                if (num3 == 51)
                {
                    byte[] numArray = (byte[])extensionData[index];
                    num2 = numArray[0] & byte.MaxValue;
                    num2 <<= 8;
                    num2 |= numArray[1] & byte.MaxValue;
                    break;
                }
            }

            // Zero results both when no type 51 entry exists and when its two bytes are both zero.
            if (num2 == 0)
            {
                await RaiseFatalAlertAsync(50, "Cannot find group id in HELLO_RETRY_REQUEST");
            }

            bool flag = false;
            // The id is accepted only if it equals TlsUtilities.NamedGroupFromName for one of the
            // strings that StringUtil.g yields from this list.
            foreach (string str in StringUtil.g("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false))
            {
                int num3 = TlsUtilities.NamedGroupFromName(str);
                if (num3 == num2)
                {
                    flag = true;
                    break;
                }
            }

            if (!flag)
            {
                await RaiseFatalAlertAsync(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + num2.ToString());
            }

            // The accepted id is stored in currentState.dmm before SendNewSessionTicketAsync runs.
            currentState.dmm = num2;
            await SendNewSessionTicketAsync();
        }
    }
}
