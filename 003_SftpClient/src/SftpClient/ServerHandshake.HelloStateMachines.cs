/*
 * Handles the server's side of a hello exchange on the class that implements IAsyncStreamOps.
 * ClientHelloStateMachine reads a ClientHello from ClientHelloBuffer and picks the protocol
 * version, compression, signature scheme, cipher suite and key-exchange group. Its results go into
 * Owner.SecurityParameters, and it finishes with Owner.BeginServerHello. When no client key share
 * matches a usable group, it sends a HelloRetryRequest through Owner.SendHelloRetryRequest and
 * stops. HelloRetryRequestSender then sets UseExtendedMasterSecret, and the next ClientHello reads
 * that flag both to keep the existing parameters and to refuse a second retry. Each state machine
 * drives one private async method and reports its result through its AsyncTaskMethodBuilder.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SftpClient
{
	internal sealed partial class ServerHandshake : IAsyncStreamOps
	{
		private sealed partial class ClientHelloStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// State 0 means this call resumes after ProcessAsync was still pending, so the saved
			/// awaiter is taken back. Any other value starts ProcessAsync. State -2 marks
			/// completion, and ReleaseReferences runs on both the success path and the failure
			/// path.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					TaskAwaiter awaiter;
					if (state != 0)
					{
						awaiter = ProcessAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							Awaiter = awaiter;
							ClientHelloStateMachine machine = this;
							// Registers this machine as the continuation and returns; MoveNext
							// runs again with State 0 when ProcessAsync finishes.
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
							return;
						}
					}
					else
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						State = -1;
					}
					awaiter.GetResult();
				}
				catch (Exception ex)
				{
					State = -2;
					ReleaseReferences();
					Builder.SetException(ex);
					return;
				}
				State = -2;
				ReleaseReferences();
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}

			private async Task ProcessAsync()
			{
				Owner.LogMessage("ClientHello message received");
				// A ClientHello that arrives while HandshakeState is 10 and renegotiation is
				// disabled gets only the alert named in the log line, and processing stops there.
				if (Owner.HandshakeState == 10 && !Owner.IsRenegotiationEnabled())
				{
					Owner.LogMessage("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
					await Owner.RaiseAlert(1, 100);
					return;
				}
				if (Owner.HandshakeState != 10 && Owner.HandshakeState != 2)
				{
					await Owner.WaitForMessage("ClientHello");
				}
				Owner.LogMessage(Owner.DescribeMessage());
				// Existing parameters are kept only when IsDtls is set and UseExtendedMasterSecret
				// is already true, which HelloRetryRequestSender sets after a retry. In every
				// other case a fresh set is created.
				if (!(Owner.IsDtls && Owner.SecurityParameters != null && Owner.SecurityParameters.UseExtendedMasterSecret))
				{
					Owner.SecurityParameters = Owner.CreateSecurityParameters();
				}
				ServerHelloMessage = new CipherSuiteList();
				// The cipher suite id comes from this parsed list. The ReadInt16 that follows only
				// moves the buffer past two bytes.
				ServerHelloMessage.Parse(ClientHelloBuffer.GetData(), new int[] { ClientHelloBuffer.GetPosition() });
				ClientHelloBuffer.ReadInt16();
				Owner.SecurityParameters.CipherSuiteId = (short)ServerHelloMessage.Value;
				AwaitedSuite = await Owner.SelectProtocolVersion(ServerHelloMessage);
				NegotiatedSuite = AwaitedSuite;
				Owner.IsDtls = TlsContext.IsTls13Version(NegotiatedSuite);
				Owner.SecurityParameters.ProtocolVersion = NegotiatedSuite;
				// Stores the next 32 bytes of the ClientHello in MasterSecret. The session id
				// follows, with a one-byte length prefix.
				Owner.SecurityParameters.MasterSecret = ClientHelloBuffer.ReadBytes(32);
				SessionIdBytes = ClientHelloBuffer.ReadBytes(ClientHelloBuffer.ReadByte());
				ResumedSession = Owner.FindSession(SessionIdBytes);
				if (ResumedSession != null)
				{
					Owner.LogMessage("Resuming previous SSL session.");
				}
				// The length prefix counts bytes, and each entry is two bytes, so a prefix of 6
				// gives 3 suites. Masking with 65535 keeps each id in the 0 to 65535 range.
				CipherSuiteCount = ClientHelloBuffer.ReadInt16() / 2;
				CipherSuites = new int[CipherSuiteCount];
				for (CipherIndex = 0; CipherIndex < CipherSuiteCount; CipherIndex++)
				{
					CipherSuites[CipherIndex] = ClientHelloBuffer.ReadInt16() & 65535;
				}
				Owner.LogMessage(ServerHandshake.DescribeCipherSuites(CipherSuites));
				CompressionMethods = ClientHelloBuffer.ReadBytes(ClientHelloBuffer.ReadByte());
				// Only compression method 0 is accepted. If the list lacks a 0,
				// SelectedCompression stays at -1, and the code raises the alert and throws.
				SelectedCompression = -1;
				for (CompressionIndex = 0; CompressionIndex < CompressionMethods.Length; CompressionIndex++)
				{
					if (CompressionMethods[CompressionIndex] == 0)
					{
						SelectedCompression = CompressionMethods[CompressionIndex];
						break;
					}
				}
				if (SelectedCompression != 0)
				{
					await Owner.RaiseAlert(2, 40);
					throw new SshException(278, "Could not agree on a compression method");
				}

				ExtensionTypes = new ItemList();
				ExtensionData = new ItemList();
				// The extension block is optional. When bytes remain, the parsed length must equal
				// the remaining byte count, or the handshake fails with alert 50.
				ExtensionsLength = ClientHelloBuffer.GetRemaining();
				if (ExtensionsLength > 0)
				{
					ParsedExtensionsLength = ServerHandshake.ReadSignatureSchemeLists(ClientHelloBuffer, 2, 2, 2, ExtensionTypes, ExtensionData);
					if (ParsedExtensionsLength != ExtensionsLength)
					{
						await Owner.FailWithAlert(50, "Invalid Extensions.");
					}
				}
				ClientKeyShareIds = new ItemList();
				ClientKeyShareData = new ItemList();
				SupportedGroups = new ItemList();
				FallbackGroups = new ItemList();
				SignatureAlgorithms = new ItemList();
				Owner.SelectedPskIndex = -1;
				for (ExtensionIndex = 0; ExtensionIndex < ExtensionTypes.Count; ExtensionIndex++)
				{
					// Masking keeps ids of 32768 or more, such as 65281, matching their case
					// labels even if they were stored as negative shorts.
					ExtensionType = (int)ExtensionTypes[ExtensionIndex] & 65535;
					ExtensionBytes = (byte[])ExtensionData[ExtensionIndex];
					CurrentExtension = ExtensionType;
					switch (CurrentExtension)
					{
					case 10:
						SupportedGroupIds = new ItemList();
						SupportedGroupsLength = ServerHandshake.ReadSignatureSchemes(new PacketBuffer(ExtensionBytes), 2, 2, SupportedGroupIds);
						if (SupportedGroupsLength != ExtensionBytes.Length)
						{
							await Owner.FailWithAlert(50, "Invalid EXT_SUPPORTED_GROUPS");
						}
						// Each client group is matched twice. SupportedGroups collects the groups
						// named in SupportedGroupsSetting and is used on the IsDtls path.
						// FallbackGroups collects the groups named in EcCurvesSetting. Both keep
						// the client's order. For example, if the client sends groups A then B and
						// the setting names only B, SupportedGroups becomes [B].
						ConfiguredCiphers = StringUtil.Split(Owner.SupportedGroupsSetting, ",", true, false);
						ConfiguredGroups = StringUtil.Split(Owner.EcCurvesSetting, ",", true, false);
						for (GroupIndex = 0; GroupIndex < SupportedGroupIds.Count; GroupIndex++)
						{
							GroupId = (int)SupportedGroupIds[GroupIndex];
							for (ConfiguredIndex = 0; ConfiguredIndex < ConfiguredCiphers.Length; ConfiguredIndex++)
							{
								// In FIPS mode, a configured name is skipped unless it is a
								// substring of the fixed list.
								if (SessionBase.useFipsMode && !"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(ConfiguredCiphers[ConfiguredIndex]))
								{
									continue;
								}
								ConfiguredGroupId = TlsUtilities.NamedGroupFromName(ConfiguredCiphers[ConfiguredIndex]);
								if (ConfiguredGroupId == GroupId)
								{
									SupportedGroups.Add(GroupId);
									break;
								}
							}
							for (FallbackIndex = 0; FallbackIndex < ConfiguredGroups.Length; FallbackIndex++)
							{
								FallbackGroupId = TlsUtilities.NamedGroupFromName(ConfiguredGroups[FallbackIndex]);
								if (FallbackGroupId == GroupId)
								{
									FallbackGroups.Add(GroupId);
									break;
								}
							}
						}
						break;
					case 51:
						KeyShareReader = new PacketBuffer(ExtensionBytes);
						KeyShareLength = ServerHandshake.ReadSignatureSchemeLists(KeyShareReader, 2, 2, 2, ClientKeyShareIds, ClientKeyShareData);
						if (KeyShareLength != ExtensionBytes.Length)
						{
							await Owner.FailWithAlert(50, "Invalid EXT_KEY_SHARE");
						}
						break;
					case 45:
						PskModesBuffer = new PacketBuffer(ExtensionBytes);
						// The mode values are read only to consume them. The remaining-bytes check
						// then confirms that the declared count matches the extension's size.
						for (PskModeCount = PskModesBuffer.ReadByte(); PskModeCount > 0; PskModeCount--)
						{
							PskModeValue = PskModesBuffer.ReadByte();
						}
						if (PskModesBuffer.GetRemaining() != 0)
						{
							await Owner.FailWithAlert(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
						}
						break;
					case 0:
					case 16:
						break;
					case 13:
						SignatureAlgorithmsLength = ServerHandshake.ReadSignatureSchemes(new PacketBuffer(ExtensionBytes), 2, 2, SignatureAlgorithms);
						if (SignatureAlgorithmsLength != ExtensionBytes.Length)
						{
							await Owner.FailWithAlert(50, "Invalid EXT_SIG_ALG");
						}
						break;
					case 65281:
						RenegotiationBuffer = new PacketBuffer(ExtensionBytes);
						RenegotiationLength = RenegotiationBuffer.ReadByte();
						// An empty value is rejected while HandshakeState is 10. Otherwise it
						// resets both verify-data fields to empty.
						if (RenegotiationLength == 0)
						{
							if (Owner.HandshakeState == 10)
							{
								await Owner.RaiseAlert(2, 47);
								throw new SshException(286, "Invalid EXT_RENEGOTIATION_INFO");
							}
							Owner.ServerVerifyData = Owner.ClientVerifyData = SessionBase.emptyBytes;
						}
						else
						{
							// A non-empty value must be 12 or 36 bytes long and must equal the
							// stored ClientVerifyData. Only then is a renegotiation in state 10
							// marked as started.
							if (RenegotiationLength != 12 && RenegotiationLength != 36)
							{
								await Owner.RaiseAlert(2, 47);
								throw new SshException(286, "Invalid EXT_RENEGOTIATION_INFO");
							}
							if (!StringUtil.AreEqual(RenegotiationBuffer.ReadBytes(RenegotiationLength), Owner.ClientVerifyData))
							{
								await Owner.RaiseAlert(2, 47);
								throw new SshException(286, "Invalid EXT_RENEGOTIATION_INFO");
							}
							if (Owner.HandshakeState == 10)
							{
								Owner.IsRenegotiating = true;
								Owner.LogMessage("Rehandshake start");
							}
						}
						Owner.SecureRenegotiation = true;
						break;
					case 41:
						// Passes a segment of ClientHelloBuffer that depends on PskOffset.
						// ResolvePreSharedKey writes the chosen index into the one-element array,
						// and -1 means no key was accepted.
						RenegotiationInfo = ClientHelloBuffer.GetSegment(5, PskOffset + 4);
						RenegotiationResult = new int[] { -1 };
						Owner.PskSession = Owner.ResolvePreSharedKey(ExtensionBytes, RenegotiationInfo, RenegotiationResult);
						Owner.PskBinder = SessionBase.emptyBytes;
						Owner.SelectedPskIndex = RenegotiationResult[0];
						Owner.PskAccepted = Owner.SelectedPskIndex >= 0;
						break;
					case 23:
						if (Owner.Settings.ExtendedMasterSecret)
						{
							Owner.ExtendedMasterSecretRequested = true;
						}
						break;
					default:
						break;
					}
					// Clears the reference after each extension so that the last extension's bytes
					// are not kept in the field.
					ExtensionBytes = null;
				}

				CipherSuiteNames = "";
				SignatureSchemeNames = "";
				for (CipherSuiteIndex = 0; CipherSuiteIndex < CipherSuites.Length; CipherSuiteIndex++)
				{
					// Suite id 255 in the client's list turns on SecureRenegotiation with empty
					// verify data, just as an empty renegotiation extension does.
					if (CipherSuites[CipherSuiteIndex] == 255)
					{
						Owner.SecureRenegotiation = true;
						Owner.ServerVerifyData = Owner.ClientVerifyData = SessionBase.emptyBytes;
					}
					CipherSuiteName = CipherSuite.GetName(CipherSuites[CipherSuiteIndex]);
					// The joined name lists handed to OnConnectionRequest leave out suites whose
					// name starts with "Unknown". They also leave out schemes whose name is only
					// the id's decimal text.
					if (!CipherSuiteName.StartsWith("Unknown", StringComparison.Ordinal))
					{
						if (CipherSuiteNames.Length > 0)
						{
							CipherSuiteNames += ",";
						}
						CipherSuiteNames += CipherSuiteName;
						CipherSuiteName = null;
					}
				}
				for (SignatureIndex = 0; SignatureIndex < SignatureAlgorithms.Count; SignatureIndex++)
				{
					SignatureSchemeName = TlsUtilities.GetSignatureSchemeName((int)SignatureAlgorithms[SignatureIndex]);
					if (!SignatureSchemeName.Equals(((int)SignatureAlgorithms[SignatureIndex]).ToString()))
					{
						if (SignatureSchemeNames.Length > 0)
						{
							SignatureSchemeNames += ",";
						}
						SignatureSchemeNames += SignatureSchemeName;
						SignatureSchemeName = null;
					}
				}

				// Each certificate value is passed in a one-element array so the
				// OnConnectionRequest handler can replace it.
				ServerCertificateName = StringUtil.BytesToString(Owner.ClientSignatureSchemes.GetStore());
				CertificateKeySize = new int[] { Owner.ClientSignatureSchemes.GetStoreType() };
				CertificateNames = new string[] { ServerCertificateName };
				CertificateAlgorithms = new string[] { Owner.ClientSignatureSchemes.GetStorePassword() };
				CertificateFingerprints = new string[] { Owner.ClientSignatureSchemes.GetSubject() };
				Owner.OnConnectionRequest(CipherSuiteNames, SignatureSchemeNames, CertificateKeySize, CertificateNames, CertificateAlgorithms, CertificateFingerprints);
				// The certificate is replaced only if the handler left all four values non-null
				// and changed at least one of them. When it is replaced,
				// SecurityParameters.LocalCertificate gets the new context as well.
				if (CertificateNames[0] != null && CertificateAlgorithms[0] != null && CertificateFingerprints[0] != null
					&& (!(CertificateKeySize[0] == Owner.ClientSignatureSchemes.GetStoreType() && CertificateNames[0].Equals(ServerCertificateName) && CertificateAlgorithms[0].Equals(Owner.ClientSignatureSchemes.GetStorePassword()))
						|| !CertificateFingerprints[0].Equals(Owner.ClientSignatureSchemes.GetSubject())))
				{
					Owner.ClientSignatureSchemes = new CertificateContext(CertificateKeySize[0], CertificateNames[0], CertificateAlgorithms[0], CertificateFingerprints[0]);
					Owner.SecurityParameters.LocalCertificate = Owner.ClientSignatureSchemes;
					Owner.LogMessage("The certificate is changed in the event SSLConnectionRequest.");
				}

				SelectedSignatureScheme = 0;
				if (SignatureAlgorithms.Count != 0)
				{
					// The client's order wins: the outer loop walks the client's schemes, and the
					// first one the server list also holds is chosen. For a client list [X, Y] and
					// a server list [Y, X], X is selected.
					MatchingSignatureSchemes = ServerHandshake.HasRemainingCertificates(Owner.ClientSignatureSchemes, Owner.ClientSignatureSchemeNames);
					for (SchemeOuterIndex = 0; SchemeOuterIndex < SignatureAlgorithms.Count; SchemeOuterIndex++)
					{
						SchemeId = (int)SignatureAlgorithms[SchemeOuterIndex];
						for (ServerSchemeIndex = 0; ServerSchemeIndex < MatchingSignatureSchemes.Count; ServerSchemeIndex++)
						{
							if (SchemeId == (int)MatchingSignatureSchemes[ServerSchemeIndex])
							{
								Owner.SecurityParameters.SignatureSchemeId = SchemeId;
								SelectedSignatureScheme = SchemeId;
								break;
							}
						}
						if (SelectedSignatureScheme != 0)
						{
							Owner.SecurityParameters.NegotiatedSignatureScheme = SelectedSignatureScheme;
							break;
						}
					}
					if (Owner.LogEnabled)
					{
						Owner.LogInfo("Selected Tls13_PeerSignatureScheme:" + TlsUtilities.GetSignatureSchemeName(Owner.SecurityParameters.SignatureSchemeId));
						Owner.LogInfo("Selected Tls13_OurSignatureScheme:" + TlsUtilities.GetSignatureSchemeName(Owner.SecurityParameters.NegotiatedSignatureScheme));
					}
					MatchingSignatureSchemes = null;
				}
				// With EnabledProtocols equal to 12288, a negotiation where IsDtls ended up false
				// is refused, as the exception text states.
				if (Owner.EnabledProtocols == 12288 && !Owner.IsDtls)
				{
					await Owner.RaiseAlert(2, 40);
					throw new SshException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
				}
				if (Owner.IsDtls && SelectedSignatureScheme == 0)
				{
					await Owner.FailWithAlert(40, "Cannot find a matching signature scheme.");
				}

				SelectedCipherSuite = CipherSuite.Select(CipherSuites, Owner.ClientSignatureSchemes, Owner.IsDtls ? SupportedGroups : FallbackGroups, Owner.EnabledCipherSuites, Owner.RequireClientCertificate, Owner.CipherOptions, Owner.IsDtls, NegotiatedSuite);
				if (SelectedCipherSuite == null)
				{
					await Owner.RaiseAlert(2, 40);
					throw new SshException(278, "Could not agree on a cipher suite");
				}
				// A suite whose version is not 772 clears IsDtls. NegotiatedSuite and
				// ProtocolVersion then take the suite's own version, so the code below follows the
				// non-IsDtls path.
				if (Owner.IsDtls && SelectedCipherSuite.GetVersion() != 772)
				{
					Owner.IsDtls = false;
					NegotiatedSuite = (short)(SelectedCipherSuite.GetVersion() & 65535);
					Owner.SecurityParameters.ProtocolVersion = NegotiatedSuite;
				}
				Owner.LogMessage(ServerHandshake.DescribeVersion(NegotiatedSuite));
				Owner.LogMessage("Selected Cipher Suite: " + SelectedCipherSuite);
				// The marker is written only when downgrade protection is on and neither
				// IsTls13Version nor IsDtls applies. 771 gets the Tls12 marker, and 770 or 769 get
				// the Tls11 marker.
				if (Owner.UseDowngradeProtection() && !TlsContext.IsTls13Version(NegotiatedSuite) && !Owner.IsDtls)
				{
					SuiteKeyBytes = null;
					if (NegotiatedSuite == 771)
					{
						SuiteKeyBytes = TlsUtilities.Tls13DowngradeTls12Marker;
					}
					else if (NegotiatedSuite == 770 || NegotiatedSuite == 769)
					{
						SuiteKeyBytes = TlsUtilities.Tls13DowngradeTls11Marker;
					}
					if (SuiteKeyBytes != null)
					{
						// The downgrade marker overwrites the last bytes of PreMasterSecret in
						// place. It is written only for 771, 770 and 769, and only when 1.3 is not in
						// play.
						Array.Copy(SuiteKeyBytes, 0, Owner.SecurityParameters.PreMasterSecret, Owner.SecurityParameters.PreMasterSecret.Length - SuiteKeyBytes.Length, SuiteKeyBytes.Length);
					}
					SuiteKeyBytes = null;
				}

				if (Owner.IsDtls)
				{
					SelectedKeyShare = null;
					SelectedGroup = 0;
					if (SupportedGroups.Count == 0)
					{
						await Owner.RaiseAlert(2, 40);
						throw new SshException(278, "Could not agree on a group");
					}
					// Client key shares are checked in the client's order. The first whose group
					// is in SupportedGroups supplies both SelectedKeyShare and SelectedGroup.
					for (KeyShareIndex = 0; KeyShareIndex < ClientKeyShareData.Count; KeyShareIndex++)
					{
						KeyShareGroup = (int)ClientKeyShareIds[KeyShareIndex];
						for (ClientGroupIndex = 0; ClientGroupIndex < SupportedGroups.Count; ClientGroupIndex++)
						{
							if ((int)SupportedGroups[ClientGroupIndex] == KeyShareGroup)
							{
								SelectedKeyShare = (byte[])ClientKeyShareData[KeyShareIndex];
								SelectedGroup = KeyShareGroup;
								break;
							}
						}
						if (SelectedKeyShare != null)
						{
							break;
						}
					}
					Owner.LogMessage("Selected Group: " + TlsUtilities.GetNamedGroupName(SelectedGroup));
					if (SelectedKeyShare == null)
					{
						// A retry is sent only once. After HelloRetryRequestSender sets
						// UseExtendedMasterSecret, a second ClientHello without a matching share
						// fails with alert 50.
						if (SupportedGroups.Count > 0 && !Owner.SecurityParameters.UseExtendedMasterSecret)
						{
							Owner.SecurityParameters.SessionIdentifier = SessionIdBytes;
							Owner.SecurityParameters.LocalRecordState.SetCipherSuite(SelectedCipherSuite);
							Owner.SecurityParameters.LocalRecordState.SetCompressionMethod(SelectedCompression);
							Owner.SecurityParameters.SelectRecordVersion();
							// The transcript so far is replaced by a single entry: byte 254, two
							// zero bytes, a one-byte length, and the hash. For a 32-byte hash this
							// is 254, 0, 0, 32 followed by the 32 hash bytes.
							ServerKeyShareBytes = Owner.SecurityParameters.ComputeHandshakeHash(Owner.HandshakeMessages.GetData());
							Owner.HandshakeMessages.Reset();
							Owner.HandshakeMessages.WriteByte(254);
							Owner.HandshakeMessages.AppendBytes(new byte[2]);
							Owner.HandshakeMessages.WriteByte(ServerKeyShareBytes.Length);
							Owner.HandshakeMessages.AppendBytes(ServerKeyShareBytes);
							// The retry names the first of SupportedGroups, which follows the
							// client's order.
							await Owner.SendHelloRetryRequest(Owner.SecurityParameters, SelectedCipherSuite.GetId(), (int)SupportedGroups[0]);
							return;
						}
						await Owner.FailWithAlert(50, "Invalid key share for DHE group.");
					}
					// An ECDHE group gets its key pair generated here. The other branch calls
					// Initialize with different arguments and generates nothing here. In both
					// cases the client's share becomes the peer public key.
					if (ServerHandshake.IsEcdheGroup(SelectedGroup))
					{
						KeyExchange = KeyExchangeGroup.CreateEcdh();
						EcdhExchange = (EcdhKeyExchange)(object)KeyExchange;
						EcdhExchange.Initialize(SelectedGroup, true);
						EcdhExchange.GenerateKeyPair();
						EcdhExchange = null;
					}
					else
					{
						KeyExchange = KeyExchangeGroup.CreateDhe();
						KeyExchange.Initialize(false, SelectedGroup, true);
					}
					Owner.SecurityParameters.KeyExchange = KeyExchange;
					Owner.DebugDump("selectedKeyShare", SelectedKeyShare);
					Owner.SecurityParameters.KeyExchange.SetPeerPublicKey(SelectedKeyShare);
					SelectedKeyShare = null;
					KeyExchange = null;
				}
				else if (SelectedCipherSuite.RequiresKeyExchangeGroup())
				{
					// A fixed-ECDH suite takes its group from the curve of the certificate key.
					// Any other suite that needs a group takes the first of FallbackGroups, and an
					// empty list ends the handshake.
					if (SelectedCipherSuite.IsFixedEcdh())
					{
						SelectedDheGroup = EcdhKeyExchange.GroupFromCurve(((EdDsaKey)ChainVerifier.GetKey(Owner.ClientSignatureSchemes)).Curve);
					}
					else
					{
						if (FallbackGroups.Count == 0)
						{
							await Owner.RaiseAlert(2, 40);
							throw new SshException(278, "Could not agree on a group");
						}
						SelectedDheGroup = (int)FallbackGroups[0];
					}
					Owner.LogMessage("Selected Group: " + TlsUtilities.GetNamedGroupName(SelectedDheGroup));
					DheKeyExchange = KeyExchangeGroup.CreateEcdh();
					((EcdhKeyExchange)(object)DheKeyExchange).Initialize(SelectedDheGroup, false);
					Owner.SecurityParameters.KeyExchange = DheKeyExchange;
					DheKeyExchange = null;
				}

				// A new session id is generated unless IsDtls is set or a session is being
				// resumed. In those cases the id read from the ClientHello is kept.
				if (!Owner.IsDtls && ResumedSession == null)
				{
					SessionIdBytes = Owner.GenerateSessionId();
				}
				Owner.SecurityParameters.SessionIdentifier = SessionIdBytes;
				// The local and peer record states get the same suite and compression before
				// SelectRecordVersion and BeginServerHello run.
				Owner.SecurityParameters.LocalRecordState.SetCipherSuite(SelectedCipherSuite);
				Owner.SecurityParameters.LocalRecordState.SetCompressionMethod(SelectedCompression);
				Owner.SecurityParameters.PeerRecordState.SetCipherSuite(SelectedCipherSuite);
				Owner.SecurityParameters.PeerRecordState.SetCompressionMethod(SelectedCompression);
				Owner.SecurityParameters.SelectRecordVersion();
				await Owner.BeginServerHello(ResumedSession);
			}

			/// <summary>
			/// Drops the references to parsed lists, names and the selected suite once the machine
			/// has finished, whether it succeeded or failed.
			/// </summary>
			private void ReleaseReferences()
			{
				ServerHelloMessage = null;
				SessionIdBytes = null;
				ResumedSession = null;
				CipherSuites = null;
				CompressionMethods = null;
				ExtensionTypes = null;
				ExtensionData = null;
				ClientKeyShareIds = null;
				ClientKeyShareData = null;
				SupportedGroups = null;
				FallbackGroups = null;
				SignatureAlgorithms = null;
				CipherSuiteNames = null;
				SignatureSchemeNames = null;
				ServerCertificateName = null;
				CertificateKeySize = null;
				CertificateNames = null;
				CertificateAlgorithms = null;
				CertificateFingerprints = null;
				SelectedCipherSuite = null;
			}
		}

		/// <summary>
		/// Sends the retry message and then sets UseExtendedMasterSecret on the TlsContext it was
		/// given. ClientHelloStateMachine uses that flag when the next ClientHello arrives.
		/// </summary>
		private sealed class HelloRetryRequestSender : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public TlsContext HandshakeState;

			public int CipherSuiteId;

			public int GroupId;

			public ServerHandshake Owner;

			private PacketBuffer MessageBuffer;

			private PacketBuffer ExtensionBuffer;

			private TaskAwaiter Awaiter;

			/// <summary>
			/// Follows the same pattern as the ClientHello machine: State 0 resumes the pending
			/// SendAsync, and both the completion and the failure paths clear the two buffers and
			/// set State to -2.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					TaskAwaiter awaiter;
					if (state != 0)
					{
						awaiter = SendAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							Awaiter = awaiter;
							HelloRetryRequestSender machine = this;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
							return;
						}
					}
					else
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						State = -1;
					}
					awaiter.GetResult();
				}
				catch (Exception ex)
				{
					State = -2;
					MessageBuffer = null;
					ExtensionBuffer = null;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				MessageBuffer = null;
				ExtensionBuffer = null;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}

			private async Task SendAsync()
			{
				// The message has type 2 and version 771, followed by EmptyBytes, the session
				// identifier with a one-byte length, the suite id, the one-byte compression
				// method, and a 16-bit-length extension block.
				MessageBuffer = Owner.CreateHandshakeMessage(2);
				MessageBuffer.WriteInt16(771);
				MessageBuffer.AppendBytes(TlsUtilities.EmptyBytes);
				MessageBuffer.WriteByte(HandshakeState.SessionIdentifier.Length);
				MessageBuffer.AppendBytes(HandshakeState.SessionIdentifier);
				MessageBuffer.WriteInt16(CipherSuiteId);
				MessageBuffer.WriteByte(HandshakeState.LocalRecordState.GetCompressionMethod());
				ExtensionBuffer = new PacketBuffer();
				// Each extension is a 16-bit type, a 16-bit length of 2, and a 16-bit value: 51
				// carries the group and 43 carries the protocol version. The block is 12 bytes
				// long, so 12 is written as its length.
				ExtensionBuffer.WriteInt16(51);
				ExtensionBuffer.WriteInt16(2);
				ExtensionBuffer.WriteInt16(GroupId);
				ExtensionBuffer.WriteInt16(43);
				ExtensionBuffer.WriteInt16(2);
				ExtensionBuffer.WriteShort(HandshakeState.ProtocolVersion);
				MessageBuffer.WriteInt16(ExtensionBuffer.GetLength());
				MessageBuffer.AppendBytes(ExtensionBuffer.ToArray());
				await Owner.SendHandshakeMessage(MessageBuffer);
				Owner.LogMessage("HelloRetryRequest message sent");
				// This flag is set only after SendHandshakeMessage completes, so it stays unset if
				// the send fails.
				HandshakeState.UseExtendedMasterSecret = true;
			}
		}

		private sealed partial class ServerHelloStateMachine : IAsyncStateMachine
		{
			public int Phase;

			public AsyncTaskMethodBuilder Builder;

			public PacketBuffer Buffer;

			public ServerHandshake Owner;

			private short SuiteCode;

			private int ReadOffset;

			private int WriteOffset;

			private int ValueLength;

			private int[] ValueIds;

			private CipherSuite Suite;

			private byte[] Payload;

			private byte[] Secret;

			private short Version;

			private int Index;

			private byte[] Nonce;

			private byte[] Key;

			/// <summary>
			/// Two awaiters are kept because some awaits in this machine produce a short and others
			/// produce no value.
			/// </summary>
			private TaskAwaiter<short> ShortAwaiter;

			private TaskAwaiter Awaiter;
		}
	}
}
