/*
 * Handles the hello stage of a TLS-style handshake inside ServerHandshake. It parses an
 * SSL2-format ClientHello, sends an empty Encrypted Extensions message, continues the handshake
 * along one of two branches chosen by IsDtls, and parses a ServerHello. Each parser reads fields
 * from a PacketBuffer in wire order and stores the negotiated version, cipher suite, compression,
 * session id and secrets in the shared SecurityParameters, which configures both LocalRecordState
 * and PeerRecordState. HandshakeState and the bxw flag carry state between these methods: the next
 * expected step, and whether a session is being resumed. Failures either throw SshException or go
 * through RaiseAlert or FailWithAlert.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SftpClient
{
    internal sealed partial class ServerHandshake : IAsyncStreamOps
    {
        /// <summary>
        /// Handles the ClientHello message received during the handshake with the client.
        /// </summary>
        internal async Task ProcessSsl2ClientHello(PacketBuffer reader)
        {
            LogMessage("ClientHello (SSL2) message received");
            // The version is the first field read, and any value below 768 is rejected before any
            // state is created.
            short version = reader.ReadInt16();
            if (version < 768)
            {
                throw new SshException(278, "SSL2 not supported");
            }
            // SecurityParameters is replaced by a fresh BV() result. The client's version is
            // stored first, then RY returns the version used for suite selection, logging and the
            // stored ProtocolVersion.
            SecurityParameters = BV();
            SecurityParameters.CipherSuiteId = version;
            version = await RY(version);
            SecurityParameters.ProtocolVersion = version;
            // The three lengths come before all variable data and must be read in this order.
            // ReadInt16 is signed, so a length above 32767 arrives negative and is rejected.
            int cipherSpecLength = reader.ReadInt16();
            int sessionIdLength = reader.ReadInt16();
            int challengeLength = reader.ReadInt16();
            if (cipherSpecLength < 0 || sessionIdLength < 0 || challengeLength < 0)
            {
                throw new SshException(278, "Malformed SSL2 ClientHello");
            }
            // Each cipher spec entry takes 3 bytes and the division rounds down, so a length of 9
            // yields three 24-bit ids.
            int cipherCount = cipherSpecLength / 3;
            int[] cipherIds = new int[cipherCount];
            for (int n = 0; n < cipherCount; n++)
            {
                cipherIds[n] = reader.ReadInt24();
            }
            LogMessage(Rw(cipherIds));
            CipherSuite suite = CipherSuite.a(cipherIds, ClientSignatureSchemes, (ItemList)null, O, RequireClientCertificate, h, false, version);
            // A null suite means no common choice was found, so an alert is raised before
            // throwing.
            if (suite == null)
            {
                await RaiseAlert(2, 40);
                throw new SshException(278, "Could not agree on a cipher suite");
            }
            LogMessage(Re(version));
            LogMessage("Selected Cipher Suite: " + suite);
            // Reading the session id advances the reader to the challenge; the bytes read are then
            // replaced by the BB() result.
            byte[] sessionId = reader.ReadBytes(sessionIdLength);
            sessionId = BB();
            byte[] challenge = reader.ReadBytes(challengeLength);
            // The challenge must hold at least 16 bytes; it is brought to exactly 32 bytes.
            if (challengeLength < 16)
            {
                throw new SshException(278, "SSL2 ClientHello challenge too short");
            }
            else
            {
                // For example, a 20-byte challenge lands at offsets 12 to 31 of the new array and
                // the first 12 bytes stay zero.
                if (challengeLength >= 16 && challengeLength < 32)
                { // left padding with zeros
                    byte[] padded = new byte[32];
                    Array.Copy(challenge, 0, padded, padded.Length - challengeLength, challengeLength);
                    challenge = padded;
                }
                else if (challengeLength > 32) // keep the last 32 bytes
                {
                    // For example, with a 40-byte challenge the first 8 bytes are dropped and
                    // bytes 8 to 39 are kept. A challenge of exactly 32 bytes is kept unchanged.
                    byte[] trimmed = new byte[32];
                    Array.Copy(challenge, challenge.Length - trimmed.Length, trimmed, 0, trimmed.Length);
                    challenge = trimmed;
                }
            }
            SecurityParameters.SessionIdentifier = sessionId;
            SecurityParameters.MasterSecret = challenge;
            // Both record states get the same suite and compression before SelectRecordVersion
            // runs, and RR is called last.
            SecurityParameters.LocalRecordState.a(suite);
            SecurityParameters.PeerRecordState.a(suite);
            SecurityParameters.LocalRecordState.L(0); // No compression
            SecurityParameters.PeerRecordState.L(0); // No compression
            SecurityParameters.SelectRecordVersion();
            await RR(null);
        }

        /// <summary>
        /// Sends the Encrypted Extensions message.
        /// </summary>
        internal async Task SendEncryptedExtensions(TlsContext context)
        {
            // The extensions buffer is empty, so the message carries only a length prefix taken
            // from the empty buffer and no extension bytes before Xd sends it.
            PacketBuffer message = XH(8);
            PacketBuffer extensions = new PacketBuffer();
            message.WriteInt16(extensions.GetLength());
            message.AppendBytes(extensions.ToArray());
            await Xd(message);
            LogMessage("Encrypted Extensions message sent");
        }

        /// <summary>
        /// Continues the handshake, either with a full exchange or from a cached session entry.
        /// </summary>
        internal async Task ContinueHandshake(CertificateEntry resumption)
        {
            // Rn runs first on both branches. IsDtls is the value that ProcessServerHello set from
            // IsTls13Version.
            await Rn(SecurityParameters);
    		if (IsDtls)
    		{
                ReadEcdhKeyExchange();

                await RX(SecurityParameters);
    			// bxw is set when ProcessServerHello accepted a pre-shared key flag of zero. In
    			// that case Vf, VH and Ba are skipped, while RI and XZ still run.
    			if (!bxw)
    			{
                    if (RequireClientCertificate && !SecurityParameters.LocalRecordState.j.hN()){

                       await Vf();

                    }
                    await VH();
                    await Ba();
                }
    			await RI(SecurityParameters);
                XZ(true);

                // The next state is 3 when a client certificate is required and hN() returns
                // false; otherwise it is 8.
                HandshakeState = ((RequireClientCertificate && !SecurityParameters.LocalRecordState.j.hN())? 3 : 8);
    		}
    		else
    		{
            // State 8 is set before either path, so the resumption path and the full path both
            // leave it at 8.
            HandshakeState = 8;

                // bxo is created lazily and is never replaced here once it exists.
                if (bxo == null)
    			{
    				bxo = BV();
    			}
    			if (resumption != null)
    			{
                    // The cached entry's key becomes the SessionHash, and bxw marks the resumption
                    // before Rl, VL and RI run in that order.
                    SecurityParameters.SessionHash = resumption.GetKey();
    				bxw = true;
    				Rl(SecurityParameters);

                    await VL();
                    await RI(SecurityParameters);
                }
    			else
    			{
    				VV();
    				// Because VB sits in the finally block, it runs even when any earlier step
    				// throws.
    				try
    				{
    					if (ClientSignatureSchemes != null && !SecurityParameters.LocalRecordState.j.hN())
    					{
                            await VH();
                        }

                        await VW();

                        if (RequireClientCertificate && !SecurityParameters.LocalRecordState.j.hN())
    					{
                            await ValidateCertificateChain();
                        }

                        await RaiseAlert();
                    }
    				finally
    				{
                        await VB();
    				}
                }
    		}
    	}

        /// <summary>
        /// Receives and handles the ServerHello message.
        /// </summary>
        internal async Task ProcessServerHello(PacketBuffer reader, int remaining)
        {
            // isRetry becomes true when the server random matches TlsUtilities.EmptyBytes, and the
            // rest of the parse then takes the retry route.
            bool isRetry = false;
            LogMessage("ServerHello message received");
            if (HandshakeState != 0)
            {
                // Any state other than 0 means a ServerHello was not yet expected, so the method
                // first waits for that message.
                await WaitForMessage("ServerHello");
            }

            short version = reader.ReadInt16();
            if (!Rt(version))
            {
                throw new SshException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            }

            remaining -= 2;
            // The 32 random bytes from the server are kept in PreMasterSecret; the downgrade check
            // below inspects them.
            SecurityParameters.PreMasterSecret = reader.ReadBytes(32);
            DebugDump("ServerRandom", SecurityParameters.PreMasterSecret);
            if (StringUtil.t(SecurityParameters.PreMasterSecret, TlsUtilities.EmptyBytes))
            {
                // UseExtendedMasterSecret is used here as the marker that a retry was already
                // seen, so a second retry fails.
                if (SecurityParameters.UseExtendedMasterSecret)
                {
                    await FailWithAlert(10, "HELLO_RETRY_REQUEST can only be sent once.");
                }
                isRetry = true;
            SecurityParameters.UseExtendedMasterSecret = true;
            }

    		remaining -= 32;
    		SecurityParameters.ProtocolVersion = version;
    		if (version == 771)
    		{
    			// The one-element array lets Z hand back a replacement version, which is applied
    			// only when Z returns true.
    			int[] versions = new int[1]
                {
                    version
                };
                if (Z(reader, versions))
    			{
    				version = (short)versions[0];
    				SecurityParameters.ProtocolVersion = version;
    			}
    		}
    		IsDtls = TlsContext.IsTls13Version(version);
    		if (IsDtls)
    		{
    			bool versionFound = false;
    			// The negotiated version must appear in byk, otherwise the handshake fails.
    			for (int versionIndex = 0; versionIndex < byk.Count; versionIndex++)
    			{
    				if (version == (int)byk[versionIndex])
    				{
    					versionFound = true;
    					break;
    				}
    			}
    			if (!versionFound)
    			{
                    await FailWithAlert(70, "Invalid version.");
                }
    			LogMessage(Re(version));
    			// The session id is prefixed by a single length byte, so remaining drops by its
    			// length plus one.
    			SecurityParameters.SessionIdentifier = reader.ReadBytes(reader.ReadByte());
                remaining -= (SecurityParameters.SessionIdentifier.Length + 1);

                short cipherSuite = reader.ReadInt16();
                remaining -= 2;
                bool cipherSuiteOk = false;
                int cipherIndex = 0;
    			// The server's suite must be one listed in byl.
    			while (cipherIndex < byl.Length)
    			{
    				if (cipherSuite == byl[cipherIndex])
    				{
    					cipherSuiteOk = true;
    					break;
    				}
    				cipherIndex++;
    			}
                if (!cipherSuiteOk)
                {
                    await FailWithAlert(47, "Cipher suite invalid.");
                }
                LogMessage("Selected cipher suite: " + CipherSuite.a(cipherSuite));
                SecurityParameters.LocalRecordState.S(cipherSuite);
                SecurityParameters.PeerRecordState.S(cipherSuite);
                byte compressionMethod = reader.ReadByte();
                remaining--;
                SecurityParameters.LocalRecordState.L(compressionMethod);
                SecurityParameters.PeerRecordState.L(compressionMethod);
                bxw = false;
                // Extensions are parsed only when bytes remain. Each entry consumes 4 header bytes
                // plus its length, so a 6-byte extension takes 10 from extensionsLeft.
                if (remaining > 0)
                {
                    int extensionsLeft = reader.ReadInt16();
                    short groupId = 0;
                    short keyLength = 0;
                    byte[] groupKey = null;
                    while (extensionsLeft > 0)
                    {
                        short extensionType = (short)reader.ReadInt16();
                        short extensionLength = (short)reader.ReadInt16();
                        if (extensionLength < 0)
                        {
                            await FailWithAlert(50, "Invalid extension length.");
                        }

                        switch (extensionType)
                        {
                            case 51: // TLSExtensionType.SERVER_SHARE
                                // In a retry the share carries only a group id, which must match
                                // one of the listed names; that id is stored in MaxFragmentLength
                                // and no key is read.
                                if (isRetry)
                                {
    								bool groupMatched = false;
    								int retryGroupId = reader.ReadInt16();
    								string[] groupNames = StringUtil.g("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
    								for (int groupIndex = 0; groupIndex < groupNames.Length; groupIndex++)
    								{
    									if (retryGroupId == TlsUtilities.NamedGroupFromName(groupNames[groupIndex]))
    									{
    										groupMatched = true;
    										break;
    									}
    								}
    								if (!groupMatched)
    								{
                                        await FailWithAlert(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + retryGroupId);
                                    }
    								SecurityParameters.MaxFragmentLength = retryGroupId;
    								break;
    							}
    							// A KeyExchange that is already set means a second share arrived,
    							// which fails the handshake.
    							if (SecurityParameters.KeyExchange != null)
    							{
                                    await FailWithAlert(47, "The server sent more than one server_share entry.");
                                }
    							groupId = reader.ReadInt16();
    							LogMessage("Selected Group: " + TlsUtilities.GetNamedGroupName(groupId));
    							keyLength = reader.ReadInt16();
    							if (keyLength < 0)
    							{
                                    await FailWithAlert(50, "Invalid server_share key length.");
                                }
    							groupKey = reader.ReadBytes(keyLength);
    							DebugDump("group_key", groupKey);
    							// The group is looked up in byo by comparing W() with the received
    							// id.
    							for (int groupSearchIndex = 0; groupSearchIndex < byo.Count; groupSearchIndex++)
    							{
    								KeyExchangeGroup candidateGroup = (KeyExchangeGroup)byo[groupSearchIndex];
    								if (candidateGroup.W() == groupId)
    								{
    									SecurityParameters.KeyExchange = candidateGroup;
    									break;
    								}
    							}
                                if (SecurityParameters.KeyExchange == null)
                                {
                                    await FailWithAlert(47, "No matching group found.");
                                }
                            break;
                            case 41: // TLSExtensionType.EXT_PRE_SHARED_KEY
                                short preSharedKeyFlag = reader.ReadInt16();
                                // Only a flag of zero is accepted. It sets bxw, which
                                // ContinueHandshake uses to skip certificate steps.
                                if (preSharedKeyFlag == 0x0)
                                {
                                    bxw = true;
                                }
                                else
                                {
                                    await FailWithAlert(47, "Invalid EXT_PRE_SHARED_KEY.");
                                }
                                break;
    						case 44: // TLSExtensionType.EXT_COOKIE
    							short cookieLength = reader.ReadInt16();
    							if (cookieLength < 0)
    							{
                                    await FailWithAlert(50, "Invalid cookie length.");
                                }
    							SecurityParameters.ExporterSecret = reader.ReadBytes(cookieLength);
    							break;
    						default:
    							reader.ReadBytes(extensionLength);
    							break;
    					}
    					extensionsLeft -= (4 + extensionLength);
    				}
    				// Outside a retry, the server key goes to the selected KeyExchange through px,
    				// and then ReadEcdhKeyExchange runs.
    				if (!isRetry)
    				{
    					DebugDump("group_key", groupKey);
    					SecurityParameters.KeyExchange.px(groupKey);
    					ReadEcdhKeyExchange();
    				}
                    groupKey = null;
    			}
    			if (isRetry)
    			{
    				SecurityParameters.SessionIdentifier = null;
    				SecurityParameters.SelectRecordVersion();
    				byte[] transcript = bxr.GetData();
    				// The transcript is split before the bytes belonging to this message. For
    				// example, with a 300-byte transcript and a reader length of 105, the split is
    				// 200: bytes 0 to 199 are hashed and bytes 200 to 299 are kept.
    				int transcriptSplit = transcript.Length - (reader.GetLength() - 4 - 1);
    				byte[] transcriptHash = SecurityParameters.ComputeHandshakeHash(bxr.GetSegment(0, transcriptSplit));
    				// The buffer is rebuilt as byte 254, two zero bytes, the hash length, the
    				// hash, and then the kept tail, after which VQ is awaited.
    				bxr.Reset();
    				bxr.WriteByte(254);
    				bxr.AppendBytes(new byte[2]);
    				bxr.WriteByte(transcriptHash.Length);
    				bxr.AppendBytes(transcriptHash);
    				bxr.AppendRange(transcript, transcriptSplit, transcript.Length - transcriptSplit);
    				await VQ();
    			}
    			else
    			{
    				HandshakeState = 30;
                }
    		}
    		else
    		{
    			// When W() is true, the end of the server random is compared from the last byte
    			// backward against the marker. For example, if the marker were 8 bytes, the offset
    			// would be 24; index dropping below 0 means every byte matched, which fails the
    			// handshake.
    			if (W())
    			{
    				byte[] downgradeMarker = null;
    				string downgradeMessage = "";
    				if (version == 771)
    				{
    					downgradeMarker = TlsUtilities.Tls13DowngradeTls12Marker;
    					downgradeMessage = "tls 1.2 downgrade attack detected.";
    				}
    				else
    				{
    					downgradeMarker = TlsUtilities.Tls13DowngradeTls11Marker;
    					downgradeMessage = "tls 1.1 downgrade attack detected.";
    				}
    				if (downgradeMarker != null)
    				{
    					int offset = (SecurityParameters.PreMasterSecret.Length - downgradeMarker.Length);
    					int index;
    					for (index = downgradeMarker.Length - 1; index >= 0; index--)
    					{
    						if (downgradeMarker[index] != SecurityParameters.PreMasterSecret[offset + index])
    						{
    							break;
    						}
    					}
    					if (index < 0)
    					{
                            await FailWithAlert(47, downgradeMessage);
                        }
    				}
    				downgradeMarker = null;
    				downgradeMessage = null;
    			}
    			byte[] sessionId = reader.ReadBytes(reader.ReadByte());
                remaining -= (sessionId.Length + 1);

                // The mask turns the signed read into an unsigned id, so -1 becomes 65535.
                int selectedSuiteId = reader.ReadInt16() & 65535;
    			byte compressionMode = reader.ReadByte();
                remaining -= 3;
                SecurityParameters.SessionIdentifier = sessionId;
    			SecurityParameters.LocalRecordState.S(selectedSuiteId);
    			SecurityParameters.LocalRecordState.L(compressionMode);
    			SecurityParameters.PeerRecordState.S(selectedSuiteId);
    			SecurityParameters.PeerRecordState.L(compressionMode);
    			SecurityParameters.SelectRecordVersion();
    			if (remaining > 0)
    			{
    				int extensionsSize = reader.ReadInt16();
    				// X parses the extension block using the size prefix read just before it.
    				X(reader, extensionsSize);
    			}
    			LogMessage(Re(SecurityParameters.ProtocolVersion));
    			LogMessage("Selected " + SecurityParameters.LocalRecordState.j + " cipher suite");
    			HandshakeState = 1;
    			bxw = false;
    			// A non-empty session id that bxu.J recognises selects resumption. The state
    			// becomes 8, Rl runs, bxo is either set or updated through CopyStateFrom, bxw is
    			// set, and the method returns early.
    			if (bxu != null && sessionId.Length != 0)
    			{
    				if (bxu.J(sessionId))
    				{
    					HandshakeState = 8;
    					Rl(SecurityParameters);
    					// The CLIENT_RANDOM entry is written only when i is non-empty and the
    					// version is not 772.
    					if (i.Length > 0 && SecurityParameters.ProtocolVersion != 772)
    					{
    						W("CLIENT_RANDOM", SecurityParameters.MasterSecret, SecurityParameters.SessionHash);
    					}
    					if (bxo == null)
    					{
    						bxo = SecurityParameters;
    					}
    					else
    					{
    						bxo.CopyStateFrom(SecurityParameters);
    					}
    					bxw = true;
    					LogMessage("Resuming previous SSL session.");
    					return;
    				}
    			}
    		}
    	}    }
}
