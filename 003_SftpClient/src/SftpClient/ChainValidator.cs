/*
 * Builds a certificate chain from the certificates carried by a certificate plus optional
 * file-based and store-based lists. It then checks validity time, issuer constraints, required
 * usages, root trust and revocation, and maps the collected flag bits to a status code and
 * message. The three certificate lists are loaded lazily and cached in fields, and the setters
 * that change their inputs drop the affected caches so the next use reloads them.
 * ValidateCertificateAsync runs BuildChain and then ValidateChainAsync. CRL and OCSP requests go
 * through the ISessionOpener when one is set, otherwise over plain HTTP.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class ChainValidator
{
	private string primaryStorePath = "";
	private string secondaryStorePath = "";
	/// <summary>
	/// Comma-separated subject names; matching certificates are dropped from every loaded list and
	/// from each built chain.
	/// </summary>
	private string ignoredSubjects = "";
	private string storeName = "";
	/// <summary>
	/// Only bit 1 (ignore validity-time errors) and bit 16 (accept an untrusted root when the last
	/// element's Sz() holds) are read.
	/// </summary>
	private int validationFlags = 0;
	private bool includeSystemRoots = true;
	/// <summary>
	/// When non-empty, it is passed to each element's time check, and revocations dated after it
	/// are accepted. It also disables the platform chain fallback.
	/// </summary>
	private string checkTime = "";
	/// <summary>
	/// 0 disables revocation checks, 1 to 7 select fixed CRL/OCSP strategies, and any other value
	/// is read as bits 256, 512, 1024 and 2048.
	/// </summary>
	private int revocationMode = 0;
	private bool useNativeChainEngine = true;
	private bool useSystemStore = true;
	private bool checkIssuerConstraints = false;
	private string requiredUsages = "";
	private string ocspRequestParameter = "";
	/// <summary>
	/// When false, ValidateChainAsync cuts the chain after the first element recognised as a
	/// trusted root.
	/// </summary>
	private bool includeFullChain = false;
	/// <summary>
	/// The three caches use null for "not loaded yet"; setters reset them to null to force a
	/// reload.
	/// </summary>
	private List<CertificateContext> primaryCertificates = null;
	private List<CertificateContext> secondaryCertificates = null;
	private List<CertificateContext> storeCertificates = null;
	/// <summary>
	/// When set, every CRL, OCSP and issuer download is delegated to it instead of HTTP.
	/// </summary>
	private ISessionOpener sessionOpener = null;

	/// <summary>
	/// Returns null while no primary path is set. System roots are appended per includeSystemRoots,
	/// and the ignored subjects are filtered after merging, so the filter also covers the appended
	/// roots.
	/// </summary>
	private List<CertificateContext> LoadPrimaryCertificates () {
		if (this.primaryCertificates == null && !StringUtil.yi(primaryStorePath)) {
			this.primaryCertificates = ChainVerifier.uC(primaryStorePath);
			this.primaryCertificates.AddRange(ChainVerifier.N(includeSystemRoots));
			RemoveIgnoredCertificates(this.primaryCertificates, ignoredSubjects);
		}
		return this.primaryCertificates;
	}

	public void SetPrimaryStorePath(string value) {
			primaryStorePath = value;
			this.primaryCertificates = null;
	}
	
	private List<CertificateContext> LoadSecondaryCertificates () {
		if (secondaryCertificates == null && !StringUtil.yi(secondaryStorePath)) {
			secondaryCertificates = ChainVerifier.uC(secondaryStorePath);
			RemoveIgnoredCertificates(secondaryCertificates, ignoredSubjects);
		}
		return secondaryCertificates;
	}
	
	public void SetSecondaryStorePath(string value) {
			secondaryStorePath = value;
			secondaryCertificates = null;
	}
	
	/// <summary>
	/// The filter is applied only at load time, so all three caches are dropped to apply the new
	/// names.
	/// </summary>
	public void SetIgnoredSubjects(string value) {
			ignoredSubjects = value;
			secondaryCertificates = null;
		this.primaryCertificates = null;
		storeCertificates = null;
	}
	
	public List<CertificateContext> LoadStoreCertificates () {
		if (storeCertificates == null) {
			storeCertificates = ChainVerifier.kx(this.storeName, includeSystemRoots);
			RemoveIgnoredCertificates(storeCertificates, ignoredSubjects);
		}
		return storeCertificates;
	}
	
	public void SetStoreName(string value) {
			this.storeName = value;
			storeCertificates = null;
	}
	
	public void SetIncludeSystemRoots(bool value) {
			includeSystemRoots = value;
			storeCertificates = null;
	}
	
	public void SetValidationFlags(int value) {
			validationFlags = value;
	}
	
	public void SetCheckTime(string value) {
			checkTime = value;
	}
	
	public void SetRevocationMode(int value) {
			revocationMode = value;
	}
	
	public void SetUseNativeChainEngine(bool value) {
			useNativeChainEngine = value;
	}
	
	/// <summary>
	/// statusDetails and messages must each hold at least one element. Any exception from building
	/// or validating becomes result 275, with its text in statusDetails[0]; the chain flags are
	/// discarded.
	/// </summary>
	public async System.Threading.Tasks.Task<uint> ValidateCertificateAsync (CertificateContext certificate, string[] statusDetails, string[] messages) {
		uint result = TlsUtilities.NullCipherSuite;

		try {
			int[] chainFlags = new int[1];
			List<CertificateContext> chain = BuildChain(certificate);
			result = await this.ValidateChainAsync(chain, chainFlags, messages, null);
		}
		catch (Exception ex) {
			statusDetails[0] = "Error verifying certificate chain: " + SshException.P(ex);
			result = 275;
		}

		return result;
	}
	
	/// <summary>
	/// Starts from the certificates carried with the given one, each rebuilt from its RJ() bytes,
	/// and filters ignored subjects before extending the chain. Only the secondary list's kk result
	/// is kept: if it returns true, the system store is not consulted. The primary list's result
	/// never skips the store.
	/// </summary>
	public List<CertificateContext> BuildChain (CertificateContext certificate) {
		List<CertificateContext> chain = new List<CertificateContext>();
		CertificateContext[] included = certificate.z();
		for (int i = 0; i < included.Length; i++) chain.Add(new CertificateContext(included[i].RJ()));

		RemoveIgnoredCertificates(chain, ignoredSubjects);
		bool completed = false;

		if (!StringUtil.yi(primaryStorePath)) {
			ChainVerifier.kk(chain, LoadPrimaryCertificates());
		}
		if (!StringUtil.yi(secondaryStorePath)) {
			completed = ChainVerifier.kk(chain, LoadSecondaryCertificates());
		}
		if (useSystemStore && !completed) {
			ChainVerifier.kk(chain, LoadStoreCertificates());
		}

		return chain;
	}
	
	/// <summary>
	/// flags is a one-element accumulator of error bits. elementFlags, when given, is indexed by
	/// chain position and must be at least as long as the chain after trimming. The chain must hold
	/// at least one certificate, because chain[0] and the last element are read unconditionally.
	/// </summary>
	public async System.Threading.Tasks.Task<uint> ValidateChainAsync (List<CertificateContext> chain, int[] flags, string[] messages, int[] elementFlags) {
		uint result = TlsUtilities.NullCipherSuite;
		bool rootTrusted;

		// Example: [leaf, intermediate, root] where the intermediate is in the secondary list
		// gives [leaf, intermediate]; that last element then counts as the trusted root.
		if (!includeFullChain) {
			List<CertificateContext> trimmed = new List<CertificateContext>();
			for (int i = 0; i < chain.Count; i++) {
				trimmed.Add(chain[i]);
				if (IsTrustedRoot(chain[i])) break;
			}

			chain = trimmed;
		}

		for (int i = 0; i < chain.Count; i++) {
			// A nonzero time check sets overall bit 1 and element bit 2.
			if (chain[i].k(checkTime) != 0) {
				flags[0] |= 1;
				if(elementFlags != null) elementFlags[i] |= 2;
			}
		}

		if (checkIssuerConstraints) {
			// Starts at 1 because the leaf is not acting as an issuer; elements from index 1 up
			// are treated as issuers.
			for (int i = 1; i < chain.Count; i++) {
				CertificateContext issuer = chain[i];
				if (!issuer.RY().j) {
					flags[0] |= 1024;
					if(elementFlags != null) elementFlags[i] |= 8;
				}
				if (!issuer.ST().Contains("Certificate Signing")) {
					flags[0] |= 16;
					if(elementFlags != null) elementFlags[i] |= 8;
				}
			}
		}
		
		// Every listed usage must appear in the leaf's comma-separated usages; each missing one
		// sets bit 16.
		if (!StringUtil.yi(requiredUsages)) {
			string[] required = StringUtil.N(requiredUsages, ",");
			string[] actual = StringUtil.N(chain[0].Ra(), ",");

			for (int v = 0; v < required.Length; v++) {
				if (!StringUtil.AW(actual, required[v])) {
					flags[0] |= 16;
					// The usages are read from the leaf certificate, so its element is marked.
					if(elementFlags != null) elementFlags[0] |= 8;
				}
			}
		}

		// Trust is decided only by the last element, checked against the secondary list and, when
		// enabled, the system store.
		rootTrusted = IsTrustedRoot(chain[chain.Count-1]);
		if (!rootTrusted) {
			flags[0] |= 32;
			if(elementFlags != null) elementFlags[chain.Count-1] |= 4;
		}

		// The platform fallback runs only when the system store is in use, the root is untrusted
		// and no fixed check time is set. Its status replaces flags[0] entirely, so bits set above
		// are lost.
		if (useSystemStore && !rootTrusted && StringUtil.yi(checkTime)) {
			if (SessionBase.IsWindows() && useNativeChainEngine) {
				int status = 0;
				int info = 0;
				ChainVerifier.J(chain[chain.Count - 1].SI(), ref status, ref info);
				flags[0] = status;
			} else if (ChainVerifier.N()) {
				byte[][] encoded = new byte[chain.Count][];
				for (int i = 0; i < chain.Count; i++)
				{
					encoded[i] = chain[i].RJ();
				}
				int code = ChainVerifier.pG(encoded);
				// Codes 1 and 4 from pG are accepted as success (0); any other code becomes the
				// flag value.
				flags[0] = code == 1 || code == 4 ? 0 : code;
			}
		}

		// Clears only the time-related bits, overall and per element, so other failures still
		// count.
		if((validationFlags & 1) != 0) {
			flags[0] &= ~1;
			if(elementFlags != null) for (int v = 0; v < elementFlags.Length; v++) elementFlags[v] &= ~2;
		}

		if((validationFlags & 16) != 0 && chain[chain.Count-1].Sz()) {
			flags[0] &= ~32;
			if(elementFlags != null) for (int v = 0; v < elementFlags.Length; v++) elementFlags[v] &= ~4;
		}

		// A revocation failure sets bit 1048576 and supplies its own code and message. A time
		// error checked below still overrides both.
		try
		{
			await CheckRevocationAsync(chain, elementFlags);
		}
		catch (SshException ex) {
			flags[0] |= 1048576;
			result = (uint) ex.y();
			messages[0] = ex.b();
		}


		// Precedence: a time error wins, then a revocation failure keeps its code, then any other
		// nonzero flag reports an untrusted root.
		if ((flags[0] & 1) != 0) {
			result = TlsUtilities.CertificateExpiredError;
			messages[0] = "A required certificate is not within its validity period.";
		}
		else if ((flags[0] & 1048576) != 0) {
		}
		else if (flags[0] != 0) {
			result = TlsUtilities.CertificateUntrustedRootError;
			messages[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
		}
		else if ((flags[0] & 1024) != 0) {
			result = TlsUtilities.CertificateUntrustedRootError;
			messages[0] = "The certificate or one of the certificates in the certificate chain has a policy constraints extension, and one of the issued certificates has a disallowed policy mapping extension or does not have a required issuance policies extension.";
		}
		else if ((flags[0] & 16) != 0) {
			result = TlsUtilities.CertificateUntrustedRootError;
			messages[0] = "The certificate or certificate chain is not valid for its proposed usage.";
		}
		else {
			result = TlsUtilities.NullCipherSuite;
			messages[0] = "OK";
		}

		return result;
	}
	
	/// <summary>
	/// Walks backwards so RemoveAt does not shift unvisited items. The break stops the name loop
	/// after a certificate is removed, so it is removed only once.
	/// </summary>
	private void RemoveIgnoredCertificates (List<CertificateContext> certificates, string subjects) {
		if (StringUtil.yi(subjects)) return;

		string[] names = StringUtil.g(subjects, ",", true, false);
		for (int i = certificates.Count-1; i >= 0; i--) {
			for (int n = 0; n < names.Length; n++) {
				if (StringUtil.Ao(names[n],certificates[i].SQ())) {
					certificates.RemoveAt(i);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only the secondary list and the system store count as trust anchors; the primary list only
	/// helps build the chain.
	/// </summary>
	private bool IsTrustedRoot (CertificateContext certificate) {
		List<CertificateContext> roots = LoadSecondaryCertificates();
		if (roots != null) {
			for (int i = 0; i < roots.Count; i++) {
				if (ChainVerifier.kF(certificate, roots[i])) return true;
			}
		}

		if (useSystemStore) {
			roots = LoadStoreCertificates();
			if (roots != null) {
				for (int i = 0; i < roots.Count; i++) {
					if (ChainVerifier.kF(certificate, roots[i])) return true;
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Returns false without any request when RT() holds, or when no OCSP URL exists and it is not
	/// required. With a one-element chain the issuer is null, which makes FetchOcspResponseAsync
	/// try to download it. Every SshException is rethrown with code 280, so a revocation (900) also
	/// surfaces as 280.
	/// </summary>
	public async System.Threading.Tasks.Task<bool> CheckOcspAsync (List<CertificateContext> chain, bool required, string time) {
		CertificateContext certificate = chain[0];
		if (certificate.RT()) return false;

		string url = certificate.RV();
		if (url.Length == 0) {
			if (required) throw new SshException(280,"OCSP check failed: OCSP is not supported by the certificate.");
			return false;
		}

		CertificateContext issuer = chain.Count > 1 ? chain[1] : null;

		try
		{
			await FetchOcspResponseAsync(certificate,issuer,time);
		}
		catch (SshException ex) {
			throw new SshException(280,ex.b());
		}

		return true;
	}
	
	public async System.Threading.Tasks.Task FetchOcspResponseAsync (CertificateContext certificate, CertificateContext issuer, string time) {
		if (certificate.RT()) return;

		string url = certificate.RV();
		if (url.Length == 0) {
			throw new SshException(280,"OCSP check failed: OCSP is not supported by the certificate.");
		}

		// The issuer is looked up by comparing pv of the certificate's RK() with pv of each
		// candidate's RH(). The first match wins.
		string issuerName = ChainVerifier.pv(certificate.RK());
		string issuerUrl = certificate.Ro();

		// A download is attempted only when no issuer was passed and the certificate provides an
		// issuer URL. Otherwise a missing issuer fails below.
		if (issuer == null && issuerUrl.Length > 0) {
			byte[] issuerData = await this.SendRequestAsync(certificate, issuer, "OCSP_ISSUER", issuerUrl, null, null);

			if (issuerData == null || issuerData.Length == 0) {
				throw new SshException(280,"Failed to get the issuer from the URL: " + issuerUrl);
			}

			CertificateStore2 store = new CertificateStore2();
			
			try
			{
				ChainVerifier.Rc(store,issuerData,"");
			}
			catch (Exception) {
				throw new SshException(280,"Failed to decode the issuer certificate");
			}

			ItemList entries = store.ql();

			for (int i = 0; i < entries.Count; i++) {
				CertificateEntry entry = (CertificateEntry) entries[i];
				CertificateContext candidate = new CertificateContext(entry.W());
				string candidateName = ChainVerifier.pv(candidate.RH());
				if (issuerName.Equals(candidateName)) {
					issuer = candidate;
					break;
				}
			}
		}

		if (issuer == null) {
			throw new SshException(280,"Failed to find the issuer of the certificate: " + certificate.RH());
		}

		// The request is built from the issuer and the certificate, plus the optional extra
		// parameter, and is sent as a POST with the OCSP content type.
		OcspRequestBuilder builder = new OcspRequestBuilder();
		builder.a(issuer.RJ());
		builder.J(certificate.RJ());
		if (!StringUtil.yi(ocspRequestParameter)) builder.k(ocspRequestParameter);

		byte[] request = builder.L();

		List<string> headers = new List<string>();
		headers.Add("Content-Type");
		headers.Add("application/ocsp-request");

		byte[] response = await this.SendRequestAsync(certificate, issuer, "OCSP", url, headers, request);
		if (response == null || response.Length == 0) {
			throw new SshException(280,"Failed to get a valid response from the OCSP endpoint: " + url);
		}

		builder.P(response);
		List<SingleResponse> responses = builder.P();
		// The request names one certificate, so anything other than exactly one single response is
		// rejected.
		if (!(responses.Count == 1)) throw new SshException(280,"OCSP response doesn't match request");

		SingleResponse single = responses[0];
		// Status 0 passes, 1 is revoked and 2 is unknown; any other value returns without error.
		if (single.StatusCode != 0) {
			if (single.StatusCode == 1) {
				// Example: with a check time in 2020 and a revocation recorded in 2021, the
				// revocation is later than the limit, so the method returns and the certificate is
				// accepted.
				if (!StringUtil.yi(time)) {
					DateTime limit = AsnTime.ParseDateTime(time);
					DateTime revoked = AsnTime.ParseWithZoneFallback(single.RevocationInfo.clp, new string[] { "yyyyMMddHHmmss" }, true);
					if (revoked.CompareTo(limit) > 0)
						return;
				}

				throw new SshException(900,"The certificate was revoked. The revocation date is: " + single.RevocationInfo.clp + ". Reason: " + single.RevocationInfo.F);
			}
			else if (single.StatusCode == 2) throw new SshException(280,"Unknown certificate");
		}
	}
	
	/// <summary>
	/// When the chain has more than one element, the last one is skipped if its Sz() holds. A
	/// certificate without distribution points ends the whole loop silently unless CRL checking is
	/// required.
	/// </summary>
	public async System.Threading.Tasks.Task CheckCrlAsync (List<CertificateContext> chain, bool required, string time) {
		int count = chain.Count;

		if (count > 1 && chain[count-1].Sz()) count--;

		for (int i = 0; i < count; i ++) {
			CertificateContext certificate = chain[i];
			CertificateContext issuer = i + 1 < chain.Count ? chain[i + 1] : null;

			List<string> points = certificate.RU();
			if (points.Count == 0) {
				if (required) throw new SshException(280,"CRL check failed: CRL is not supported by the certificate.");
				return;
			}

			try
			{
				await FetchCrlAsync(certificate, issuer, time, 1);
			}
			catch (SshException ex) {
				throw new SshException(280,ex.b());
			}
		}
	}
	
	/// <summary>
	/// mode 1 stops after the first point that yields a checked CRL. mode 2 tries every point and
	/// swallows failures other than 900 and 301. mode 3 rethrows any failure. Example: with three
	/// points where the first fails, mode 1 uses the second, while mode 3 throws at once.
	/// </summary>
	private async System.Threading.Tasks.Task FetchCrlAsync (CertificateContext certificate, CertificateContext issuer, string time, int mode) {
		List<string> points = certificate.RU();
		byte[] crlData = null;
		string urls = "";
		int fetched = 0;

		for (int i = 0; i < points.Count; i++) {
			try
			{
				string url = points[i];
				urls += (i > 0 ? ", " : "") + url;

				crlData = await SendRequestAsync(certificate, issuer, "CRL", url, null, null);

				if (crlData == null || crlData.Length == 0) {
					throw new SshException(280,"Failed to get a valid response from the CRL endpoint: " + url);
				}

				CrlResponse crl = new CrlResponse();
				crl.S(crlData);

				if (issuer != null) {
					bool signatureValid = false;
					try {
						// Any exception while verifying the signature counts as an invalid
						// signature.
						signatureValid = ChainVerifier.v(issuer, crl.cps, crl.cpr, crl.l);
					} catch (Exception) {
					}
					if (!signatureValid) {
						throw new SshException(280,"Invalid signature over the CRL.");
					}
				}

				// The certificate's serial is compared against each revoked entry; crl.A holds the
				// matching revocation dates by index.
				byte[] serial = StringUtil.ph(certificate.SX());

				for (int n = 0; n < crl.W.Count; n++) {
					if (ChainVerifier.kc((byte[]) crl.W[n], serial)) {
						if (!StringUtil.yi(time)) {
							DateTime limit = AsnTime.ParseDateTime(time);
							DateTime revoked = AsnTime.ParseWithZoneFallback((string)crl.A[n], new string[] { "yyyyMMddHHmmss" }, true);
							// A revocation dated after the check time only ends the entry scan, so
							// the point still counts as fetched.
							if (revoked.CompareTo(limit) > 0)
								break;
						}

						throw new SshException(900,"The certificate was revoked. The revocation date is: " + crl.A[n]);
					}
				}

				fetched++;

				if (mode == 1) break;
			}
			catch (SshException ex) {
				if (mode == 3) throw ex;
				if (ex.y() == 900) throw ex;
				if (ex.y() == 301) throw ex;
			}
			catch (Exception ex) {
				if (mode == 3) throw new SshException(280,SshException.P(ex));
			}
		}

		// Reached only when no point succeeded; the message lists every URL that was tried.
		if (fetched == 0) throw new SshException(280,"Failed to get a valid response from the CRL endpoint: " + urls);
	}
	
	/// <summary>
	/// Returns at once when revocation is off or the chain is empty. The last element is skipped
	/// when it is a trusted root, or when the chain has more than one element and the last one's
	/// Sz() holds.
	/// </summary>
	private async System.Threading.Tasks.Task CheckRevocationAsync (List<CertificateContext> chain, int[] elementFlags) {
		if (this.revocationMode == 0 || chain.Count == 0) return;

		int count = chain.Count;
		CertificateContext last = chain[count-1];

		if ((count > 1 && last.Sz()) || this.IsTrustedRoot(last)) count--;

		SshException firstError = null;
		for (int i = 0; i < count; i++) {
			try {
				CertificateContext certificate = chain[i];
				CertificateContext issuer = i + 1 < chain.Count ? chain[i+1] : null;
				
				bool hasOcsp = !StringUtil.yi(certificate.RV());
				
				bool hasCrl = certificate.RU().Count > 0;

				if (this.revocationMode == 1) {
					if(hasCrl) await FetchCrlAsync(certificate,issuer,checkTime,3);
				}
				else if (this.revocationMode == 2) {
					if(hasOcsp) await FetchOcspResponseAsync(certificate,issuer,checkTime);
				}
				else if (this.revocationMode == 3) {
					if(hasCrl) await FetchCrlAsync(certificate,issuer,checkTime,3);
					if(hasOcsp) await FetchOcspResponseAsync(certificate,issuer,checkTime);
				}
				else if (this.revocationMode == 4) {
					if(hasCrl) await FetchCrlAsync(certificate,issuer,checkTime,2);
				}
				else if (this.revocationMode == 5) {
					if(hasOcsp) await FetchOcspResponseAsync(certificate,issuer,checkTime);
				}
				else if (this.revocationMode == 6) {
					// Tries CRL first and falls back to OCSP. A revocation (900) or a 301 error is
					// never masked by the fallback; if both methods fail otherwise, the
					// certificate fails.
					if(!hasCrl && !hasOcsp) continue;

					if (hasCrl) {
						try {
							await FetchCrlAsync(certificate,issuer,checkTime,2);
							continue;
						}
						catch (SshException crlError) {
							if(crlError.y() == 900) throw crlError;
							if(crlError.y() == 301) throw crlError;
						}
					}

					if (hasOcsp) {
						try {
							await FetchOcspResponseAsync(certificate,issuer,checkTime);
							continue;
						}
						catch (SshException ocspError) {
							if(ocspError.y() == 900) throw ocspError;
							if(ocspError.y() == 301) throw ocspError;
						}
					}

					throw new SshException(280,"CRL/OCSP check failed for the certificate [" + certificate.RH() + "]");
				}
				else if (this.revocationMode == 7) {
					// Same as mode 6 but with OCSP tried first.
					if(!hasCrl && !hasOcsp) continue;
					if (hasOcsp) {
						try {
							await FetchOcspResponseAsync(certificate,issuer,checkTime);
							continue;
						}
						catch (SshException ocspError) {
							if(ocspError.y() == 900) throw ocspError;
							if(ocspError.y() == 301) throw ocspError;
						}
					}

					if(hasCrl) {
						try {
							await FetchCrlAsync(certificate,issuer,checkTime,2);
							continue;
						}
						catch (SshException crlError) {
							if(crlError.y() == 900) throw crlError;
							if(crlError.y() == 301) throw crlError;
						}
					}

					throw new SshException(280,"CRL/OCSP check failed for the certificate [" + certificate.RH() + "]");
				}
				else {
					// 256 checks CRL when available and 512 additionally requires it. 1024 and
					// 2048 do the same for OCSP, and both methods can run for one certificate.
					if ((this.revocationMode & 256) != 0 || (this.revocationMode & 512) != 0) {
						if (hasCrl)
							await FetchCrlAsync(certificate,issuer,checkTime,1);
						else if ((this.revocationMode & 512) != 0)
							throw new SshException(280,"CRL is not available for the certificate [" + certificate.RH() + "]");
					}

					if ((this.revocationMode & 1024) != 0 || (this.revocationMode & 2048) != 0) {
						if (hasOcsp)
							await FetchOcspResponseAsync(certificate,issuer,checkTime);
						else if ((this.revocationMode & 2048) != 0)
							throw new SshException(280,"OCSP is not available for the certificate [" + certificate.RH() + "]");
					}
				}
			}
			catch (SshException ex) {
				// A revocation is rethrown as code 280. Without elementFlags the first error
				// aborts. With elementFlags, the element is marked with bit 1 for a revocation or
				// bit 16 for any other failure, checking continues, and the first error is thrown
				// at the end.
				SshException error = ex;
				bool revoked = error.y() == 900;
				if (revoked) error = new SshException(280,error.b());
				if (elementFlags == null) throw error;
				if (firstError == null) firstError = error;
				elementFlags[i] |= revoked ? 1 : 16;
			}
		}

		if (firstError != null) throw firstError;
	}

	/// <summary>
	/// With an opener, the opener must add at least one entry to responses; the first one is
	/// returned.
	/// </summary>
	private async System.Threading.Tasks.Task<byte[]> SendRequestAsync (CertificateContext certificate, CertificateContext issuer, string requestKind, string url, List<string> headers, byte[] body) {
		if (this.sessionOpener != null) {
			List<byte[]> responses = new List<byte[]>();
			await this.SendExternalRequestAsync(certificate,issuer,requestKind,url,headers,body,responses);

			return responses[0];
		}
		else
			return await PostHttpAsync(url,headers,body);
	}
	
	/// <summary>
	/// Uses GET when there is no body and POST otherwise. headers is read as alternating name/value
	/// pairs, and Content-Type is set through the ContentType property. A non-200 status gives an
	/// empty array; an exception ends with whatever bytes were read so far, and callers treat an
	/// empty array as no response.
	/// </summary>
	private static async System.Threading.Tasks.Task<byte[]> PostHttpAsync (string url, List<string> headers, byte[] body) {
		System.Net.HttpWebRequest request = null;
		System.Net.HttpWebResponse response = null;
		System.IO.MemoryStream output = new System.IO.MemoryStream();
		try {
			request = (System.Net.HttpWebRequest) System.Net.WebRequest.Create(url);
			request.Method = body == null ? "GET" : "POST";
			request.AllowAutoRedirect = true;

			if (headers != null) {
				for (int i = 0; i < headers.Count; i+=2) {
					string name = headers[i];
					if (StringUtil.Ao(name, "Content-Type")) {
						request.ContentType = headers[i + 1];
					} else {
						request.Headers.Add(headers[i], headers[i + 1]);
					}
				}
			}
			System.IO.Stream requestStream = null;
			if (body != null) {
				requestStream = request.GetRequestStream();
				requestStream.Write(body, 0, body.Length);
				requestStream = null;
			}

			response = (System.Net.HttpWebResponse) await request.GetResponseAsync();

			if (response.StatusCode == System.Net.HttpStatusCode.OK) {
				System.IO.Stream responseStream = response.GetResponseStream();

				byte[] buffer = new byte[4096];
				int read = await responseStream.ReadAsync(buffer,0,buffer.Length);
				while (read > 0) {
					output.Write(buffer,0,read);
					read = await responseStream.ReadAsync(buffer,0,buffer.Length);
				}

				responseStream = null;
				buffer = null;
			}
		}
		catch {}
		finally {
			if(response != null) response.Close();
		}

		return output.ToArray();
	}
	
	/// <summary>
	/// Does nothing when no opener is set, leaving responses untouched.
	/// </summary>
	public async System.Threading.Tasks.Task SendExternalRequestAsync (CertificateContext certificate, CertificateContext issuer, string requestKind, string url, List<string> headers, byte[] body, List<byte[]> responses) {
		if (this.sessionOpener != null) {
			await this.sessionOpener.OpenSessionAsync(certificate,issuer,requestKind,url,headers,body,responses);
		}
	}
}
}
