using System;
using System.Collections.Generic;

namespace SftpClient
{
	/// <summary>
	/// Builds a chain for a certificate and checks validity, CA usage, required usages, trust and
	/// revocation. Problems are collected as bit flags in ps[0], plus per-element flags in certstat
	/// when it is given. The loaded certificate lists are cached, and each setter drops the caches
	/// that depend on its value.
	/// </summary>
	internal sealed class CertificateChainValidator
	{
		private String trustedRootsFile = "";
		private String intermediateCertsFile = "";
		private String excludedSubjects = "";
		private String extraCertificatesFile = "";
		private int validationFlags = 0;
		private bool useSystemRoots = true;
		private String validationTime = "";
		private int revocationMode = 0;
		private bool useNativeChainPolicy = true;
		private bool includeCaCerts = true;
		private bool checkCaUsage = false;
		private String requiredPolicies = "";
		private String ocspOption = "";

		private bool keepFullChain = false;

		private List<NativeCertificate> trustedRoots = null;
		private List<NativeCertificate> intermediateCerts = null;
		private List<NativeCertificate> extraCertificates = null;
		private IUploadWriter fetchHandler = null;
		/// <summary>
		/// Stays null while no roots file is set. The system roots are added only on the first load
		/// after the file or excluded subjects change.
		/// </summary>
		private List<NativeCertificate> GetTrustedRoots()
		{
			if (trustedRoots == null && !StringHelper.AN(trustedRootsFile))
			{
				trustedRoots = CertEncoder.Do(trustedRootsFile);
				trustedRoots.AddRange(CertEncoder.qk(useSystemRoots));
				RemoveExcluded(trustedRoots, excludedSubjects);
			}
			return trustedRoots;
		}
		public void SetTrustedRootsFile(String certs)
		{
			trustedRootsFile = certs;
			trustedRoots = null;
		}
		private List<NativeCertificate> GetIntermediateCerts()
		{
			if (intermediateCerts == null && !StringHelper.AN(intermediateCertsFile))
			{
				intermediateCerts = CertEncoder.Do(intermediateCertsFile);
				RemoveExcluded(intermediateCerts, excludedSubjects);
			}
			return intermediateCerts;
		}
		public void SetIntermediateCertsFile(String certs)
		{
			intermediateCertsFile = certs;
			intermediateCerts = null;
		}
		/// <summary>
		/// All three cached lists are filtered by this value, so all three must be reloaded.
		/// </summary>
		public void SetExcludedSubjects(String certs)
		{
			excludedSubjects = certs;
			intermediateCerts = null;
			trustedRoots = null;
			extraCertificates = null;
		}
		public List<NativeCertificate> LoadExtraCertificates()
		{
			if (extraCertificates == null)
			{
				extraCertificates = CertEncoder.LR(extraCertificatesFile, useSystemRoots);
				RemoveExcluded(extraCertificates, excludedSubjects);
			}
			return extraCertificates;
		}
		public void SetExtraCertificatesFile(String certs)
		{
			extraCertificatesFile = certs;
			extraCertificates = null;
		}
		// New roots means changes in the root certificates to use
		public void SetUseSystemRoots(bool v)
		{
			useSystemRoots = v;
			// The extra certificates are loaded with this flag, so the cached list is dropped.
			extraCertificates = null;
		}
		public void SetValidationFlags(int v)
		{
			validationFlags = v;
		}
		public void SetValidationTime(String v)
		{
			validationTime = v;
		}
		public void SetRevocationMode(int v)
		{
			revocationMode = v;
		}
		public void SetUseNativeChainPolicy(bool v)
		{
			useNativeChainPolicy = v;
		}
		/// <summary>
		/// Both eo and par need at least one slot. eo[0] is written only when an exception escapes,
		/// and the result is then 275. The flags in k stay local.
		/// </summary>
		public uint VerifyCertificate(NativeCertificate cert, String[] eo, String[] par)
		{
			uint r = CertPolicyResult.F;
			try
			{
				int[] k = new int[1];
				var ch = BuildChain(cert);
				r = EvaluateChain(ch, k, par, null);
			}
			catch (Exception exc)
			{
				eo[0] = "Error verifying certificate chain: " + EngineException.e(exc);
				r = 275;
			}
			return r;
		}
		/// <summary>
		/// Certificates from the excluded subjects are removed before any lists are merged. The
		/// extra CA certificates are merged only when the intermediate file added nothing.
		/// </summary>
		public List<NativeCertificate> BuildChain(NativeCertificate cert)
		{
			var chain = new List<NativeCertificate>();
			var ch = cert.GetStoreChain();
			for (int i = 0; i < ch.Length; i++) chain.Add(new NativeCertificate(ch[i].GetCertHandle()));
			RemoveExcluded(chain, excludedSubjects);

			bool inc_some = false;
			// Include the certs to search
			if (!StringHelper.AN(trustedRootsFile))
			{
				CertEncoder.Lt(chain, GetTrustedRoots());
			}
			if (!StringHelper.AN(intermediateCertsFile))
			{
				inc_some = CertEncoder.Lt(chain, GetIntermediateCerts());
			}
			// Include the CA certs
			if (includeCaCerts && !inc_some)
			{
				CertEncoder.Lt(chain, LoadExtraCertificates());
			}

			return chain;
		}
		/// <summary>
		/// ch must not be empty. certstat, when given, needs at least ch.Count entries. ps[0] bits
		/// are 0x1 validity, 0x10 usage, 0x20 untrusted, 1024 not a CA and 0x00100000 revocation
		/// error. certstat bits are 0x2 validity, 0x8 usage, 0x4 untrusted, 0x1 revoked and 0x10
		/// revocation error.
		/// </summary>
		public uint EvaluateChain(List<NativeCertificate> ch, int[] ps, String[] pars, int[] certstat)
		{
			uint r = CertPolicyResult.F;
			// Modify chain based on chain verification mode
			if (!keepFullChain)
			{
				List<NativeCertificate> newch = new List<NativeCertificate>();
				for (int i = 0; i < ch.Count; i++)
				{
					newch.Add(ch[i]);
					if (IsTrusted(ch[i])) break;
				}
				ch = newch;
			}
			for (int i = 0; i < ch.Count; i++)
			{
				if (ch[i].CheckValidity(validationTime) != 0)
				{
					ps[0] |= 1;
					if (certstat != null) certstat[i] |= 0x2;
				}
			}
			if (checkCaUsage)
			{
				// The leaf certificate is not checked
				for (int i = 1; i < ch.Count; i++)
				{
					NativeCertificate cc = ch[i];
					// Check for cert signing validity
					if (!cc.GetBasicConstraints().IsCa)
					{
						ps[0] |= 1024;
						if (certstat != null) certstat[i] |= 0x8;
					}
					// Check for proper key usage
					if (!cc.GetKeyUsageText().Contains("Certificate Signing"))
					{
						ps[0] |= 0x10;
						if (certstat != null) certstat[i] |= 0x8;
					}
				}
			}
			// Check the policy string passed in
			if (!StringHelper.AN(requiredPolicies))
			{
				String[] polp = StringHelper.hh(requiredPolicies, ",");
				String[] polc = StringHelper.hh(ch[0].GetExtendedKeyUsage(), ",");
				for (int i = 0; i < polp.Length; i++)
				{
					if (!StringHelper.hx(polc, polp[i]))
					{
						ps[0] |= 0x10;
						// The usages are read from the leaf certificate, so its element is marked.
						if (certstat != null) certstat[0] |= 0x8;
					}
				}
			}
			// Check if last element of the chain is trusted
			bool tr = IsTrusted(ch[ch.Count - 1]);
			if (!tr)
			{
				ps[0] |= 0x20;
				if (certstat != null) certstat[ch.Count - 1] |= 0x4;
			}
			// This runs only for an untrusted chain with no fixed validation time. Its result
			// replaces every flag gathered so far.
			if (includeCaCerts && !tr && StringHelper.AN(validationTime))
			{
				if (ICharsetProvider.W() && useNativeChainPolicy)
				{
					int res = 0, unk = 0;
					CertEncoder.o(ch[ch.Count - 1].GetContextHandle(), ref res, ref unk);
					ps[0] = res;
				}
				else if (CertEncoder.k())
				{
					var mods = new byte[ch.Count][];
					for (int j = 0; j < ch.Count; j++)
					{
						mods[j] = ch[j].GetEncoded();
					}
					int k = CertEncoder.qP(mods);
					// A result of 1 or 4 counts as success.
					ps[0] = (k == 1 || k == 4) ? 0 : k;
				}
			}
			// These overrides come after the native result so that they also act on it. Flag 0x1
			// ignores validity periods.
			if ((validationFlags & 0x1) != 0)
			{
				ps[0] &= ~0x1;
				if (certstat != null)
				{
					for (int i = 0; i < certstat.Length; i++) certstat[i] &= ~0x2;
				}
			}
			// Flag 0x10 accepts an untrusted chain that ends in a self-signed certificate.
			if ((validationFlags & 0x10) != 0 && ch[ch.Count - 1].IsSelfSigned())
			{
				ps[0] &= ~0x20;
				if (certstat != null)
				{
					for (int i = 0; i < certstat.Length; i++) certstat[i] &= ~0x4;
				}
			}
			try
			{
				CheckRevocation(ch, certstat);
			}
			catch (EngineException excp)
			{
				// r and pars[0] come from the revocation error, and the branches below keep them.
				ps[0] |= 0x00100000;
				r = (uint)excp.S();
				pars[0] = excp.J();
			}
			// Check for violations
			if ((ps[0] & 0x1) != 0)
			{
				r = CertPolicyResult.R;
				pars[0] = "A required certificate is not within its validity period.";
			}
			else if ((ps[0] & 0x00100000) != 0)
			{
				// Error is already set above
			}
			else if (ps[0] != 0)
			{
				r = CertPolicyResult.jvr;
				pars[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
			}
			else if ((ps[0] & 1024) != 0)
			{
				r = CertPolicyResult.jvr;
				pars[0] = "The certificate or one of the certificates in the certificate chain has a policy constraints extension, and one of the issued certificates has a disallowed policy mapping extension or does not have a required issuance policies extension.";
			}
			else if ((ps[0] & 0x10) != 0)
			{
				r = CertPolicyResult.jvr;
				pars[0] = "The certificate or certificate chain is not valid for its proposed usage.";
			}
			else
			{
				r = CertPolicyResult.F;
				pars[0] = "OK";
			}
			return r;
		}
		private void RemoveExcluded(List<NativeCertificate> certs, String remc)
		{
			if (StringHelper.AN(remc)) return;
			// Subjects are comma-separated. The loop runs backwards so that RemoveAt does not skip
			// the next element.
			String[] x = StringHelper.f(remc, ",", true, false);
			for (int i = certs.Count - 1; i >= 0; i--)
			{
				for (int j = 0; j < x.Length; j++)
				{
					if (StringHelper.hF(x[j], certs[i].GetSubject()))
					{
						certs.RemoveAt(i);
						break;
					}
				}
			}
		}
		/// <summary>
		/// Only the intermediate list and, when CA certificates are included, the extra list count
		/// as trusted. The trusted roots list is not consulted.
		/// </summary>
		private bool IsTrusted(NativeCertificate x)
		{
			List<NativeCertificate> roots = GetIntermediateCerts();
			if (roots != null)
			{
				for (int i = 0; i < roots.Count; i++)
				{
					if (CertEncoder.LI(x, roots[i])) return true;
				}
			}
			if (includeCaCerts)
			{
				roots = LoadExtraCertificates();
				if (roots != null)
				{
					for (int i = 0; i < roots.Count; i++)
					{
						if (CertEncoder.LI(x, roots[i])) return true;
					}
				}
			}
			return false;
		}
		// CRL/OCSP methods
		public bool CheckOcspChain(List<NativeCertificate> cert, bool chk, String timepar)
		{
			// Only the first certificate is checked, with the next element, when present, as its
			// issuer. A missing OCSP location returns false, or throws when chk is set.
			var m = cert[0];
			if (m.HasOcspNoCheck()) // CRL and OCSP are not supported for CA certs
			{
				return false;
			}
			var url = m.GetOcspLocation();
			if (url.Length == 0)
			{
				if (chk) throw new EngineException(280, "OCSP check failed: OCSP is not supported by the certificate.");
				return false;
			}
			var isr = cert.Count > 1 ? cert[1] : null;
			try
			{
				CheckOcsp(m, isr, timepar);
			}
			catch (EngineException e)
			{
				// Every failure, including a revocation (900), is reported as 280.
				throw new EngineException(280, e.J());
			}
			return true;
		}
		public void CheckOcsp(NativeCertificate cert, NativeCertificate issr, String timepar)
		{
			if (cert.HasOcspNoCheck()) // CRL and OCSP are not supported for CA certs
			{
				return;
			}
			var url = cert.GetOcspLocation();
			if (url.Length == 0)
			{
				throw new EngineException(280, "OCSP check failed: OCSP is not supported by the certificate.");
			}
			var name = CertEncoder.xF(cert.GetIssuer());
			var iu = cert.GetCaIssuersLocation();
			// The issuer is downloaded only when none was passed in. It is matched by normalized
			// subject name. If nothing matches, issr stays null and the check fails below.
			if (issr == null && iu.Length > 0)
			{
				var xload = Fetch(cert, issr, "OCSP_ISSUER", iu, null, null);
				if (xload == null || xload.Length == 0)
				{
					throw new EngineException(280, "Failed to get the issuer from the URL: " + iu);
				}
				var wrapper = new CertStore();
				CertificateList certs;
				try
				{
					CertEncoder.qH(wrapper, xload, "");
				}
				catch (Exception)
				{
					throw new EngineException(280, "Failed to decode the issuer certificate");
				}
				certs = wrapper.At();
				for (int i = 0; i < certs.Count; i++)
				{
					var pqn = (CertificateHolder)certs[i];
					var usbj = new NativeCertificate(pqn.Q());
					var nm = CertEncoder.xF(usbj.GetSubject());
					if (name.Equals(nm))
					{
						issr = usbj;
						break;
					}
				}
			}
			if (issr == null)
			{
				throw new EngineException(280, "Failed to find the issuer of the certificate: " + cert.GetSubject());
			}
			var ocreq = new OcspMessage();
			ocreq.y(issr.GetRawData());
			ocreq.e(cert.GetRawData());
			if (!StringHelper.AN(this.ocspOption)) ocreq.M(this.ocspOption);
			var req = ocreq.Q();
			// Headers are passed as alternating name and value entries.
			var hdr = new List<String>();
			hdr.Add("Content-Type");
			hdr.Add("application/ocsp-request");
			var buf = Fetch(cert, issr, "OCSP", url, hdr, req);
			if (buf == null || buf.Length == 0)
			{
				throw new EngineException(280, "Failed to get a valid response from the OCSP endpoint: " + url);
			}
			ocreq.f(buf);
			var resp = ocreq.a();
			// The request holds one certificate, so exactly one answer is expected.
			if (resp.Count != 1) throw new EngineException(280, "OCSP response doesn't match request"); // we only request one cert
			var crsp = resp[0];
			// revocation status
			if (crsp.certStatus == 0)
			{
				// no error
			}
			else if (crsp.certStatus == 1)
			{
				// A revocation that happened after the validation time still counts as valid at
				// that time.
				if (!StringHelper.AN(timepar))
				{
					var tp = ZonedDateTime.ParseDateTime(timepar);
					var rt = ZonedDateTime.ParseExactWithFallback(crsp.revokedInfo.revocationTime, new String[] { "yyyyMMddHHmmss" }, true);
					if (rt.CompareTo(tp) > 0)
					{
						return; // revocated but after timepar
					}
				}
				throw new EngineException(900, "The certificate was revoked. The revocation date is: " + crsp.revokedInfo.revocationTime + ". Reason: " + crsp.revokedInfo.revocationReason);
			}
			else if (crsp.certStatus == 2)
			{
				throw new EngineException(280, "Unknown certificate");
			}
		}
		public void CheckCrlChain(List<NativeCertificate> chain, bool chk, String timepar)
		{
			int j = chain.Count;
			// A self-signed last element is not checked. Checking stops at the first certificate
			// without CRL points, and this throws only when chk is set.
			if (j > 1 && chain[j - 1].IsSelfSigned()) j--;
			for (int i = 0; i < j; i++)
			{
				var m = chain[i];
				var isr = i + 1 < chain.Count ? chain[i + 1] : null;
				var crlurls = m.GetHttpCrlDistributionPoints();
				if (crlurls.Count == 0)
				{
					if (chk) throw new EngineException(280, "CRL check failed: CRL is not supported by the certificate.");
					return;
				}
				try
				{
					CheckCrl(m, isr, timepar, 1);
				}
				catch (EngineException e)
				{
					throw new EngineException(280, e.J());
				}
			}
		}
		/// <summary>
		/// In CA mode 1, the loop stops at the first usable CRL. In mode 2, every URL is tried and
		/// failures are tolerated once one succeeds. In mode 3, any failure throws. Revocation
		/// (900) and 301 always propagate.
		/// </summary>
		private void CheckCrl(NativeCertificate cert, NativeCertificate issr, String timepar, int CA)
		{
			var crlurls = cert.GetHttpCrlDistributionPoints();
			byte[] buf = null;
			String att = "";
			int j = 0;
			// Check all the CRL URLs found in the cert
			for (int i = 0; i < crlurls.Count; i++)
			{
				try
				{
					var url = crlurls[i];
					// All attempted URLs are collected for the final error message.
					att = att + (i > 0 ? ", " : "") + url;
					buf = Fetch(cert, issr, "CRL", url, null, null);
					if (buf == null || buf.Length == 0)
					{
						throw new EngineException(280, "Failed to get a valid response from the CRL endpoint: " + url);
					}
					var crl = new CertificateRevocationList();
					crl.P(buf);
					if (issr != null)
					{
						// Validate the CRL
						bool ok = false;
						try
						{
							// The signature is checked only when the issuer is known. Any
							// exception here counts as an invalid signature.
							ok = CertEncoder.U(issr, crl.p, crl.G, crl.F);
						}
						catch (Exception) { } // other issues, like unsupported algorithm
						if (!ok)
						{
							throw new EngineException(280, "Invalid signature over the CRL.");
						}
					}
					var uj = StringHelper.Ao(cert.GetSerialNumber());
					for (int k = 0; k < crl.jfc.Count; k++)
					{
						if (CertEncoder.LB((byte[])crl.jfc[k], uj))
						{
							if (!StringHelper.AN(timepar))
							{
								var tp = ZonedDateTime.ParseDateTime(timepar);
								var rt = ZonedDateTime.ParseExactWithFallback((String)crl.jfd[k], new String[] { "yyyyMMddHHmmss" }, true);
								if (rt.CompareTo(tp) > 0)
								{
									// Leaves the entry scan, and the CRL still counts as a
									// success.
									break; // revocated but after timepar
								}
							}
							throw new EngineException(900, "The certificate was revoked. The revocation date is: " + crl.jfd[k]);
						}
					}
					j++;
					if (CA == 1) break; // one valid CRL is enough
				}
				catch (EngineException excp)
				{
					if (CA == 3) throw excp; // All must success
					if (excp.S() == 900) throw excp; // The cert is revoked, stop here!!
					if (excp.S() == 301) throw excp; // Server connected but the request is not valid!!
				}
				catch (Exception excp)
				{
					if (CA == 3) throw new EngineException(280, EngineException.e(excp));
				}
			}
			// No URL gave a usable CRL that leaves the certificate unrevoked.
			if (j == 0) throw new EngineException(280, "Failed to get a valid response from the CRL endpoint: " + att);
		}
		private void CheckRevocation(List<NativeCertificate> certs, int[] certstat)
		{
			// Check validation mode
			if (revocationMode == 0 || certs.Count == 0) return;
			int n = certs.Count;
			var lc = certs[n - 1];
			// A trusted or self-signed last element is not checked. A single trusted certificate
			// leaves nothing to check.
			if (n > 1 && lc.IsSelfSigned()) n--;
			else if (IsTrusted(lc)) n--;
			// Check each certificate
			EngineException exc = null;
			for (int i = 0; i < n; i++)
			{
				try
				{
					var mcert = certs[i];
					var isr = i + 1 < certs.Count ? certs[i + 1] : null;
					var hasOcsp = !StringHelper.AN(mcert.GetOcspLocation());
					var hasCrl = mcert.GetHttpCrlDistributionPoints().Count > 0;
					if (this.revocationMode == 1) // must chk
					{
						if (!hasCrl) continue;
						CheckCrl(mcert, isr, validationTime, 3);
						continue;
					}
					if (this.revocationMode == 2) // optional chk
					{
						if (!hasOcsp) continue;
						CheckOcsp(mcert, isr, validationTime);
						continue;
					}
					if (this.revocationMode == 3) // must chk all certs
					{
						if (hasCrl)
						{
							CheckCrl(mcert, isr, validationTime, 3);
						}
						if (hasOcsp)
						{
							CheckOcsp(mcert, isr, validationTime);
						}
						continue;
					}
					if (this.revocationMode == 4) // must chk any cert
					{
						if (hasCrl)
						{
							CheckCrl(mcert, isr, validationTime, 2);
						}
						continue;
					}
					if (this.revocationMode == 5) // optional chk any cert
					{
						if (hasOcsp)
						{
							CheckOcsp(mcert, isr, validationTime);
						}
						continue;
					}
					if (this.revocationMode == 6) // either one, CRLs first
					{
						// Only a revocation (900) or 301 stops the fallback. Any other CRL failure
						// moves on to OCSP, and when both fail the certificate fails.
						if (!hasCrl && !hasOcsp) continue;
						if (hasCrl)
						{
							try
							{
								CheckCrl(mcert, isr, validationTime, 2);
								continue;
							}
							catch (EngineException e)
							{
								if (e.S() == 900) throw e;
								if (e.S() == 301) throw e;
							}
						}
						if (hasOcsp)
						{
							try
							{
								CheckOcsp(mcert, isr, validationTime);
								continue;
							}
							catch (EngineException e)
							{
								if (e.S() == 900) throw e;
								if (e.S() == 301) throw e;
							}
						}
						throw new EngineException(280, "CRL/OCSP check failed for the certificate [" + mcert.GetSubject() + "]");
					}
					if (this.revocationMode == 7) // either one, OCSP first
					{
						if (!hasCrl && !hasOcsp) continue;
						if (hasOcsp)
						{
							try
							{
								CheckOcsp(mcert, isr, validationTime);
								continue;
							}
							catch (EngineException e)
							{
								if (e.S() == 900) throw e;
								if (e.S() == 301) throw e;
							}
						}
						if (hasCrl)
						{
							try
							{
								CheckCrl(mcert, isr, validationTime, 2);
								continue;
							}
							catch (EngineException e)
							{
								if (e.S() == 900) throw e;
								if (e.S() == 301) throw e;
							}
						}
						throw new EngineException(280, "CRL/OCSP check failed for the certificate [" + mcert.GetSubject() + "]");
					}
					if ((this.revocationMode & 0x100) != 0 || (this.revocationMode & 0x200) != 0)
					{
						if (!hasCrl) // none of our certs support CRL
						{
							if ((this.revocationMode & 0x200) != 0)
							{
								throw new EngineException(280, "CRL is not available for the certificate [" + mcert.GetSubject() + "]");
							}
						}
						else
						{
							CheckCrl(mcert, isr, validationTime, 1);
						}
					}
					if ((this.revocationMode & 0x400) != 0 || (this.revocationMode & 0x800) != 0)
					{
						if (!hasOcsp) // none of our certs support OCSP
						{
							if ((this.revocationMode & 0x800) != 0)
							{
								throw new EngineException(280, "OCSP is not available for the certificate [" + mcert.GetSubject() + "]");
							}
						}
						else
						{
							CheckOcsp(mcert, isr, validationTime);
						}
					}
				}
				catch (EngineException excptn)
				{
					// A revocation is rethrown as 280 and is kept only as certstat bit 0x1.
					// Without certstat, the first failure throws at once. With certstat, every
					// certificate is checked and the first failure is thrown at the end.
					bool rev = excptn.S() == 900; // Could be the root certs being revoked, tricky
					if (rev) excptn = new EngineException(280, excptn.J());
					// Fail always
					if (certstat == null)
					{
						throw excptn;
					}
					else
					{
						if (exc == null) exc = excptn;
						certstat[i] |= rev ? 0x1 : 0x10;
					}
				}
			}
			if (exc != null) throw exc;
		}
		/// <summary>
		/// The handler replaces HTTP and must put the response in ret[0].
		/// </summary>
		private byte[] Fetch(NativeCertificate mcert, NativeCertificate isr, String t, String url, List<String> hdrs, byte[] out_buf)
		{
			if (fetchHandler != null)
			{
				List<byte[]> ret = new List<byte[]>();
				this.FetchWithHandler(mcert, isr, t, url, hdrs, out_buf, ret);
				return ret[0];
			}
			return HttpFetch(url, hdrs, out_buf);
		}
		/// <summary>
		/// A failed request or a non-OK status gives an empty array, and callers treat empty as a
		/// failure. A body makes the request a POST.
		/// </summary>
		private static byte[] HttpFetch(String url, List<String> hdrs, byte[] out_buf)
		{
			System.Net.HttpWebRequest req = null;
			System.Net.HttpWebResponse resp = null;
			var ms = new System.IO.MemoryStream();
			try
			{
				req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
				req.Method = out_buf == null ? "GET" : "POST";
				req.AllowAutoRedirect = true;
				if (hdrs != null)
				{
					for (int i = 0; i < hdrs.Count; i += 2)
					{
						var h = hdrs[i];
						if (StringHelper.hF(h, "Content-Type")) // This header field cannot be added, it has a proper property
						{
							req.ContentType = hdrs[i + 1];
						}
						else
						{
							req.Headers.Add(hdrs[i], hdrs[i + 1]);
						}
					}
				}
				if (out_buf != null)
				{
					var strm = req.GetRequestStream();
					strm.Write(out_buf, 0, out_buf.Length);
				}
				resp = (System.Net.HttpWebResponse)req.GetResponse();
				if (resp.StatusCode == System.Net.HttpStatusCode.OK)
				{
					var strm = resp.GetResponseStream();
					var buf = new byte[4096];
					var rc = strm.Read(buf, 0, buf.Length);
					while (rc > 0)
					{
						ms.Write(buf, 0, rc);
						rc = strm.Read(buf, 0, buf.Length);
					}
				}
			}
			catch { }
			finally
			{
				if (resp != null) resp.Close();
			}
			return ms.ToArray();
		}

		public void FetchWithHandler(NativeCertificate cert, NativeCertificate issr, String t, String url, List<String> hdrs, byte[] out_buf, List<byte[]> ret)
		{
			if (fetchHandler != null)
			{
				fetchHandler.Write(cert, issr, t, url, hdrs, out_buf, ret);
			}
		}
	}
}
