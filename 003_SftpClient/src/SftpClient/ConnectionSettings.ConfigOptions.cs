/*
 * Reads and writes connection settings by key name, then provides a few async helpers for waiting,
 * flushing and closing. ProcessRecordAsync tests the request against each key in turn; a branch
 * either stores a value taken from the request into a field, the transport, the firewall options
 * or certStore2, or returns the current value as a string. Keys that match no branch go to
 * ResolveAddressAsync, and every set ends by returning an empty string. WaitWhileBusyAsync polls
 * in 20 ms steps while a connection is open. CloseAsync3 and NegotiateAsync both end in
 * FlushBufferAsync, and FlushAsync2 resets InternalLevel after the transport call completes.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace SftpClient {
	internal partial class ConnectionSettings : CommandSource, IKeyListOps {
		/// <summary>
		/// Keys are tested top to bottom and only the first matching branch runs, so two branches
		/// with the same key leave the later one unreachable. Several branches accept two spellings
		/// joined by ||. In each branch, when pb.U() is false the request's value is stored and the
		/// method falls through to the final empty-string return; otherwise the stored value is
		/// returned as text.
		/// </summary>
		internal async System.Threading.Tasks.Task<string> ProcessRecordAsync(ConfigurationRequest pb) {
			if(pb.W("Domain")) {
				if(!pb.U()) {
					Description = pb.I();
				} else return Description;
			}
			else if(pb.W("ShareLocalPort")) {
				if(!pb.U()) {
					this.Transport.o(pb.D());
				} else return this.Transport.o().ToString();
			}
			else if(pb.W("LocalHost")) {
				if(!pb.U()) {
					this.SetLocalHost(pb.P());
				} else return this.GetLocalHost();
			}
			else if(pb.W("LocalPort")) {
				if(!pb.U()) {
					this.SetLocalPort(pb.V());
				} else return this.GetLocalPort().ToString();
			}
			else if(pb.W("FirewallData")) {
				if(!pb.U()) {
					this.SetCustomData(StringUtil.yG(pb.I()));
				} else return StringUtil.pN(this.GetCustomData());
			}
			else if(pb.W("FirewallListener")) {
				if(!pb.U()) {
					this.SetKeepOpen(pb.D());
				} else return this.GetKeepOpen().ToString();
			}
			else if(pb.W("SingleLineMode")) {
				if(!pb.U()) {
					this.SetPaused(pb.D());
				} else return this.GetPaused().ToString();
			}
			else if(pb.W("TcpNoDelay")) {
				if(!pb.U()) {
					this.Bu(pb.D());
				} else return this.Bw().ToString();
			}
			else if(pb.W("InBufferSize")) {
				if(!pb.U()) {
					this.BZ(pb.V());
				} else return this.GetChannelWindowSize().ToString();
			}
			else if(pb.W("OutBufferSize")) {
				if(!pb.U()) {
					this.dF(pb.V());
				} else return this.IsCompressionAllowed().ToString();
			}
			else if(pb.W("MaxLineLength")) {
				if(!pb.U()) {
					this.SetTimeout(pb.V());
				} else return this.GetTimeout().ToString();
			}
			else if(pb.W("UseHTTPPolicyFileMethod")) {
				if(!pb.U()) {
					this.Bm(pb.D());
				} else return this.IsSslReady().ToString();
			}
			else if(pb.W("hf13FireConnectionStatusFromMainThread") || pb.W("SynchronizeConnectionStatusEvent")) {
				if(!pb.U()) {
					this.hasPending = pb.D();
				} else return this.hasPending.ToString();
			}
			else if(pb.W("HF12FireFromMasterThread")) {
				if(!pb.U()) {
					this.X(pb.D());
				} else return this.I().ToString();
			}
			else if(pb.W("UseIPv6")) {
				if(!pb.U()) {
					// The raw value is trimmed and compared as text, so "2" or "3" (even with
					// surrounding spaces) go to SetTransportLimit read through pb.V. Any other
					// value is read through pb.D and goes to SetTransportNoDelay. Reads always
					// return GetTransportConnected.
					if(pb.P().Trim().Equals("2") || pb.P().Trim().Equals("3")) {
						this.SetTransportLimit(pb.V());
					} else {
						this.SetTransportNoDelay(pb.D());
					}
				} else return this.GetTransportConnected().ToString();
			}
			else if(pb.W("MaxTransferRate")) {
				if(!pb.U()) {
					this.dO(pb.N());
				} else return this.dp().ToString();
			}
			else if(pb.W("RaiseProxyReadErrors")) {
				if(!pb.U()) {
					this.UseCompression = pb.D();
				} else return this.UseCompression.ToString();
			}
			else if(pb.W("RecvBufferSize")) {
				// The transport is read once into a local, and that same instance serves both the
				// set and the get.
				ProxyTransport transport = this.Transport;
				if(!pb.U()) {
					transport.t(pb.V());
				} else return transport.Q().ToString();
			}
			else if(pb.W("IgnoreResetErrors")) {
				// The setter casts Transport to AsyncConnection, which throws InvalidCastException
				// if the transport is another type; the getter uses Transport without a cast.
				if(!pb.U()) {
					((AsyncConnection) this.Transport).I(pb.D());
				} else return this.Transport.P().ToString();
			}
			else if(pb.W("Blocking")) {
				if(!pb.U()) {
					this.Transport.Wf(pb.D());
				} else return this.Transport.pu().ToString();
			}
			else if(pb.W("ForceDisconnectOnSSLExpiredContext")) {
				if(!pb.U()) {
					this.SetTransportFlushing(pb.D());
				} else return this.TransportHasData().ToString();
			}
			else if(pb.W("CertChainFlags")) {
				if(!pb.U()) {
					this.priority = pb.V();
				} else return this.priority.ToString();
			}
			else if(pb.W("GracefullyShutDownSSL")) {
				if(!pb.U()) {
					this.Transport.RJ(pb.D());
				} else return this.Transport.RI().ToString();
			}
			else if(pb.W("SSLAlgorithmList")) {
				// This key and SSLEnabledCipherSuites both go through SetHostFilter and
				// GetHostFilter, so each overwrites the value the other returns.
				if(!pb.U()) {
					this.SetHostFilter(pb.I());
				} else return this.GetHostFilter();
			}
			else if(pb.W("SSLSecurityFlags")) {
				if(!pb.U()) {
					this.SetMode(pb.V());
				} else return this.GetMode().ToString();
			}
			else if(pb.W("CurrentNTLMUser") && pb.U()) {
				return this.session == null ? "" : this.session.h();
			}
			else if(pb.W("TLS12SignatureAlgorithms")) {
				if(!pb.U()) {
					this.SignatureAlgorithms = ServerHandshake.cX(pb.P());
				} else return this.SignatureAlgorithms;
			}
			else if(pb.W("ALPNExtension")) {
				if(!pb.U()) {
					this.subjectFilter = pb.P();
				} else return this.subjectFilter;
			}
			else if(pb.W("SSLExtensions")) {
				if(!pb.U()) {
					this.clientHello = StringUtil.ph(pb.P());
				} else return StringUtil.pC(this.clientHello) ?? "";
			}
			else if(pb.W("AllowWeakDHKeys")) {
				if(!pb.U()) {
					this.isServer = pb.D();
				} else return this.isServer.ToString();
			}
			else if(pb.W("SSLIncludeCertChain")) {
				if(!pb.U()) {
					this.SetUseTls(pb.D());
				} else return this.GetUseTls().ToString();
			}
			else if(pb.W("SSLEnabledCipherSuites")) {
				if(!pb.U()) {
					this.SetHostFilter(pb.I());
				} else return this.GetHostFilter();
			}
			else if(pb.W("ReuseSSLSession")) {
				if(!pb.U()) {
					this.SetSniEnabled(pb.D());
				} else return this.IsSniEnabled().ToString();
			}
			else if(pb.W("SSLProvider")) {
				if(!pb.U()) {
					this.SetProviderOrInternal(pb.P());
				} else return this.GetProviderOrInternal() ?? "";
			}
			else if(pb.W("SSLCipherStrength")) {
				if(!pb.U()) {
					this.SetSessionLifetime(pb.V());
				} else return this.GetSessionLifetime().ToString();
			}
			else if(pb.W("SSLEnabledProtocols")) {
				if(!pb.U()) {
					SetSecurityFlags(pb.V());
				} else return GetSecurityFlags().ToString();
			}
			else if(pb.W("SSLClientMode")) {
				if(!pb.U()) {
					this.SetAllowWildcards(pb.D());
				} else return this.GetAllowWildcards().ToString();
			}
			else if(pb.W("SSLKeyLogFile")) {
				if(!pb.U()) {
					this.serverCommonName = pb.P();
				} else return this.serverCommonName;
			}
			else if(pb.W("UseDefaultCredentials")) {
				if(!pb.U()) {
					this.SetRequireClientCert(pb.D());
				} else return this.GetRequireClientCert().ToString();
			}
			else if(pb.W("AcceptAnyServerCert")) {
				if(!pb.U()) {
					this.SetUseWindowsTrust(pb.D());
				} else return this.GetUseWindowsTrust().ToString();
			}
			else if(pb.W("SSLEnableRenegotiation")) {
				if(!pb.U()) {
					this.SetAllowResumption(pb.D());
				} else return this.GetAllowResumption().ToString();
			}
			else if(pb.W("ExtendedProtection")) {
				if(!pb.U()) {
					this.useNegotiate = pb.D();
				} else return this.useNegotiate.ToString();
			}
			else if(pb.W("FirewallAutoDetect")) {
				// The firewall options object is created on first use by any Firewall key, for
				// reads as well as writes. Reading a firewall property before setting one
				// therefore returns the values of a freshly constructed FirewallSettings.
				if(this.options == null) {
					this.options = new FirewallSettings();
				}
				if(!pb.U()) {
					this.options.SetAutoDetect(pb.D());
				} else return this.options.IsAutoDetect().ToString();
			}
			else if(pb.W("FirewallType")) {
				if(this.options == null) {
					this.options = new FirewallSettings();
				}
				if(!pb.U()) {
					this.options.SetProxyType(pb.V());
				} else return this.options.GetProxyType().ToString();
			}
			else if(pb.W("FirewallHost")) {
				if(this.options == null) {
					this.options = new FirewallSettings();
				}
				if(!pb.U()) {
					this.options.SetHost(pb.P());
				} else return this.options.GetHost();
			}
			else if(pb.W("FirewallPort")) {
				if(this.options == null) {
					this.options = new FirewallSettings();
				}
				if(!pb.U()) {
					this.options.SetPort(pb.V());
				} else return this.options.GetPort().ToString();
			}
			else if(pb.W("FirewallUser")) {
				if(this.options == null) {
					this.options = new FirewallSettings();
				}
				if(!pb.U()) {
					this.options.SetUser(pb.P());
				} else return this.options.GetUser();
			}
			else if(pb.W("FirewallPassword")) {
				if(this.options == null) {
					this.options = new FirewallSettings();
				}
				if(!pb.U()) {
					this.options.SetPassword(pb.P());
				} else return this.options.GetPassword();
			}
			else if(pb.W("FirewallTunnelDigestAuthURI")) {
				if(this.options == null) {
					this.options = new FirewallSettings();
				}
				if(!pb.U()) {
					this.options.SetBypassList(pb.I());
				} else return this.options.GetBypassList();
			}
			else if(pb.W("FirewallAuthorization")) {
				if(this.options == null) {
					this.options = new FirewallSettings();
				}
				if(!pb.U()) {
					this.options.SetAuthorization(pb.P());
				} else return this.options.GetAuthorization();
			}
			else if(pb.W("FirewallTunnelAuthScheme")) {
				// Options are created lazily here too, because the auth scheme is stored as the
				// options' proxy type, not in a separate field.
				if(this.options == null) {
					this.options = new FirewallSettings();
				}
				if(pb.U()) {
					// On read, proxy type 8 maps to "1", 4 to "4" and 5 to "5". Every other type,
					// including 1, reads back as "3".
					if(this.options.GetProxyType() == 8) {
						return "1";
					}
					else if(this.options.GetProxyType() == 4) {
						return "4";
					}
					else if(this.options.GetProxyType() == 5) {
						return "5";
					}
					else {
						return "3";
					}
				} else {
					// On write, scheme 3 sets proxy type 1, 1 sets 8, and 4 and 5 keep their own
					// numbers. Because this replaces the value FirewallType returns, setting
					// scheme 3 and then reading FirewallType gives "1", while reading this key
					// gives "3".
					int piAuthScheme = pb.V();
					if(piAuthScheme == 3) {
						this.options.SetProxyType(1);
					} else if(piAuthScheme == 1) {
						this.options.SetProxyType(8);
					} else if(piAuthScheme == 4) {
						this.options.SetProxyType(4);
					} else if(piAuthScheme == 5) {
						this.options.SetProxyType(5);
					} else {
						// Any other scheme number, such as 2, throws SshException with code 0xca
						// and leaves the proxy type unchanged.
						throw new SshException(0xca, "Invalid FirewallTunnelAuthScheme value(" + Convert.ToString(piAuthScheme) + ")");
					}
				}
			}
			else if(pb.W("CloseStreamAfterTransfer")) {
				if(!pb.U()) {
					this.Reusable = pb.D();
				} else return this.Reusable.ToString();
			}
			else if(pb.W("UseSystemSSPI")) {
				if(!pb.U()) {
					this.ForceCompatibility = pb.D();
				} else return this.ForceCompatibility.ToString();
			}
			else if(pb.W("KerberosSPN")) {
				if(!pb.U()) {
					this.name = pb.P();
				} else return this.name;
			}
			else if(pb.W("TCPKeepAlive")) {
				if(!pb.U()) {
					this.Bx(pb.D());
				} else return this.Bj().ToString();
			}
			else if(pb.W("KeepAliveTime")) {
				if(!pb.U()) {
					this.Bw(pb.V());
				} else return this.BZ().ToString();
			}
			else if(pb.W("KeepAliveInterval")) {
				if(!pb.U()) {
					this.Bj(pb.V());
				} else return this.dF().ToString();
			}
			else if(pb.W("LingerTime")) {
				if(!pb.U()) {
					this.Bs(pb.V());
				} else return this.Bx().ToString();
			}
			else if(pb.W("Linger")) {
				if(!pb.U()) {
					this.BK(pb.D());
				} else return this.Bu().ToString();
			}
			else if(pb.W("NoLMResponseNTLMv1")) {
				if(!pb.U()) {
					this.sendEnabled = pb.D();
				} else return this.sendEnabled.ToString();
			}
			else if(pb.W("UseNTLMV2")) {
				if(!pb.U()) {
					this.SetAutoResume(pb.D());
				} else return this.GetAutoResume().ToString();
			}
			else if(pb.W("KerberosKDC")) {
				if(!pb.U()) {
					this.TrustedCaPath = pb.P();
				} else return this.TrustedCaPath;
			}
			else if((pb.W("KerberosLog") || pb.W("NegotiateLog")) && pb.U()) {
				if(this.session != null) return this.session.e();
			}
			else if(pb.W("HTTPErrorEncoding")) {
				if(!pb.U()) {
					this.textEncoding = pb.P();
				} else return this.textEncoding;
			}
			else if(pb.W("ConnectionTimeout")) {
				if(!pb.U()) {
					this.currentStep = pb.V();
				} else return this.currentStep.ToString();
			}
			else if(pb.W("CACertFilePaths")) {
				if(!pb.U()) {
					this.caBundlePaths = pb.I();
				} else return this.caBundlePaths ?? "";
			}
			else if(pb.W("TLS13SignatureAlgorithms")) {
				if(!pb.U()) {
					this.signatureSchemes = ServerHandshake.cR(pb.P());
				} else return this.signatureSchemes;
			}
			else if(pb.W("TLS13KeyShareGroups")) {
				if(!pb.U()) {
					this.preferredGroups = ServerHandshake.VH(pb.P(), true);
				} else return this.preferredGroups;
			}
			else if(pb.W("TLS13SupportedGroups")) {
				if(!pb.U()) {
					this.keyShareGroups = ServerHandshake.VH(pb.P(), true);
				} else return this.keyShareGroups;
			}
			else if(pb.W("TLS12SupportedGroups")) {
				if(!pb.U()) {
					this.ecdheGroups = ServerHandshake.VH(pb.P(), false);
				} else return this.ecdheGroups;
			}
			else if(pb.W("LogSSLPackets")) {
				if(!pb.U()) {
					this.ignoreCertErrors = pb.D();
				} else return this.ignoreCertErrors.ToString();
			}
			else if(pb.W("SSLDebugEnabled")) {
				if(!pb.U()) {
					this.skipRevocationCheck = pb.D();
				} else return this.skipRevocationCheck.ToString();
			}
			else if(pb.W("ProxyExceptionsList")) {
				if(!pb.U()) {
					this.SetLabel(pb.I());
				} else return this.GetLabel();
			}
			else if(pb.W("MaskSensitiveData") || pb.W("MaskSensitive")) {
				if(!pb.U()) {
					this.SetExpectClose(pb.D());
				} else return this.GetExpectClose().ToString();
			}
			else if(pb.W("AllowPlatformAES")) {
				if(!pb.U()) {
					this.requireSni = pb.D();
				} else return this.requireSni.ToString();
			}
			else if(pb.W("ReduceMemoryAllocation")) {
				if(!pb.U()) {
					this.PreferServerOrder = pb.D();
				} else return this.PreferServerOrder.ToString();
			}
			else if(pb.W("CACerts") || pb.W("SSLCACerts")) {
				if(!pb.U()) {
					this.serverNameIndication = pb.I();
				} else return this.serverNameIndication;
			}
			else if(pb.W("SSLServerCACerts") || pb.W("SSLClientCACerts")) {
				if(!pb.U()) {
					this.alpnList = pb.I();
				} else return this.alpnList;
			}
			else if(pb.W("SSLExcludedCACerts")) {
				if(!pb.U()) {
					this.certStore2.R = pb.I();
				} else return this.certStore2.R;
			}
			else if(pb.W("CheckCRL") || pb.W("SSLCheckCRL")) {
				if(!pb.U()) {
					this.certStore2.d = pb.V();
				} else return this.certStore2.d.ToString();
			}
			else if(pb.W("CheckOCSP") || pb.W("SSLCheckOCSP")) {
				if(!pb.U()) {
					this.certStore2.Q = pb.V();
				} else return this.certStore2.Q.ToString();
			}
			else if(pb.W("RemoteHostIP") && pb.U()) {
				return this.GetRemoteAddress();
			}
			else if(pb.U() && (pb.W("SSLNegotiatedVersion") || pb.W("SSLNegotiatedCipher") || pb.W("SSLNegotiatedCipherEncAlg") || pb.W("SSLNegotiatedCipherSuite") || pb.W("SSLNegotiatedKeySize") || pb.W("SSLNegotiatedKeyExchange") || pb.W("SSLNegotiatedKeyExchangeSize"))) {
				Hashtable props = null;
				// The properties come from the transport cast to AsyncConnection. A null
				// transport, or a null table from z(), yields an empty string.
				if(this.Transport != null) props = ((AsyncConnection) this.Transport).z();
				if(props == null) return "";
				// SSLNegotiatedCipherEncAlg has no entry of its own; when the table holds
				// SSLNegotiatedCipher, that value is returned in its place.
				if(pb.W("SSLNegotiatedCipherEncAlg") && props.ContainsKey("SSLNegotiatedCipher")) {
					return ((String) Utilities.SyncGet(props, "SSLNegotiatedCipher"));
				}
				// The lookup uses the key returned by pb.k(), and a key missing from the table
				// yields an empty string instead of null.
				if(!(props.ContainsKey(pb.k()))) return "";
				return ((String) Utilities.SyncGet(props, pb.k()));
			}
			else if(pb.W("IgnoreUnsupportedTLSVersions")) {
				if(!pb.U()) {
					this.isDisposing = pb.D();
				} else return this.isDisposing.ToString();
			}
			else if(pb.W("SSLUseExtendedMasterSecret")) {
				if(!pb.U()) {
					this.certStore2.a = pb.D();
				} else return this.certStore2.a.ToString();
			}
			else if(pb.W("SSLRequireReuseSSLSession")) {
				if(!pb.U()) {
					this.certStore2.B = pb.D();
				} else return this.certStore2.B.ToString();
			}
			else {
				// Any key not handled above is passed on here, and its awaited result becomes this
				// method's result.
				return await ResolveAddressAsync(pb);
			}
			// Reached after every successful set, and after a KerberosLog or NegotiateLog read
			// when session is null.
			return "";
		}

		/// <summary>
		/// Waits while IsConnected() is true or the firewall options report a connection, for at
		/// most Xo() multiplied by P milliseconds. For example, 3 × 1000 allows up to 150 passes of
		/// 20 ms. When the product is zero or negative, the loop does not run at all.
		/// </summary>
		private async System.Threading.Tasks.Task WaitWhileBusyAsync() {
			int pi_MSecs = Xo() * ((CommandSource) this).P;
			while((pi_MSecs > 0) && (IsConnected() || ((this.options != null) && this.options.IsConnected()))) {
				// The budget drops by a fixed 20 per pass, not by measured time, so the actual
				// wait can exceed the budget if Delay or the work below takes longer.
				await Utilities.Delay(this.aii, 20);
				pi_MSecs -= 20;
				// The two are compared as object references, so the extra work runs only when the
				// current thread object is the same instance stored in bct.
				if((object) Utilities.CurrentThread() == (object) this.bct) {
					// Transport.RR runs under a lock on aii, the same object passed to Delay
					// above. The certStore.S await happens outside the lock, because await is not
					// allowed inside a lock statement.
					lock(this.aii) {
						Transport.RR();
					}
					await this.certStore.S();
				}
			}
		}

		/// <summary>
		/// Does nothing beyond awaiting CloseAsync3, so it carries the same flush delay.
		/// </summary>
		internal async System.Threading.Tasks.Task NegotiateAsync() {
			await CloseAsync3();
		}

		internal async System.Threading.Tasks.Task FlushAsync2() {
			await Transport.RE();
			// InternalLevel is reset only after Transport.RE completes; if RE throws,
			// InternalLevel keeps its previous value.
			InternalLevel = 0;
		}

		internal async System.Threading.Tasks.Task CloseAsync3() {
			// Passes bcp when bcq is non-zero, and the constant 20 otherwise.
			await FlushBufferAsync(this.bcq != 0L ? this.bcp : 20);
		}

	}
}
