/*
 * Wraps one X.509 certificate together with the certificate store it was loaded from, and exposes
 * its fields, extensions, keys, chain and fingerprints. A constructor or the setters pick a store
 * type, store data and password. Initialize and CreateStore then choose a store handler class by
 * type and platform, load it, and select a certificate handle by thumbprint or subject. Most
 * getters read from that handle or store handler and return empty values when either is absent,
 * while extension data is read lazily and cached. With the default constructor the setters must
 * run before loading: once SetSubject or SetEncoded marks the object loaded, the store setters
 * throw. CertificateCache keeps lists of these objects per path, guarded by one lock.
 */
namespace SftpClient
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	internal sealed partial class NativeCertificate : CloneableBase, IPropertyInfoProvider, IDisposable
	{
		/// <summary>
		/// Names the four properties used to describe an instance, in the order returned.
		/// </summary>
		string[] IPropertyInfoProvider.GetDescriptiveProps()
		{
			return new string[] {"StoreType", "Store", "StorePassword", "Subject"};
		}
		
		bool IPropertyInfoProvider.GetShouldSerialize()
		{
			return true;
		}
		
		/// <summary>
		/// Releases the store handler and clears the field, so a later call finds null and does
		/// nothing; the certificate handle and export store are left as they are.
		/// </summary>
		public void Dispose()
		{
			if (storeHandler != null)
			{
				storeHandler.Dispose();
				storeHandler.Dispose();
				storeHandler = null;
			}
		}
		
		
		/// <summary>
		/// Encoded certificate bytes; GetEncoded fills them on first use when they are empty, and
		/// SetEncoded or Initialize replace them.
		/// </summary>
		private byte[]	encoded = OsVersionInfo.x;
		/// <summary>
		/// Store data in byte form; how it is read depends on storeType, and the setters reject
		/// changes once isLoaded is true.
		/// </summary>
		private byte[]	store = StringHelper.AP("MY");
		/// <summary>
		/// Set together with storePassword by Initialize and SetStorePassword.
		/// </summary>
		private string	initialStorePassword = "";
		private string	loadedSubject = "";
		private string	storePassword = "";
		private string	subject = "";
		/// <summary>
		/// Cached result of GetKeyAlgorithmId; -1 means not yet computed.
		/// </summary>
		private int		keyAlgorithm = -1;
		/// <summary>
		/// Selects the store handler class in CreateStore; see that method for which values lead
		/// where.
		/// </summary>
		private int		storeType = 0;
		private FileHandle2			certHandle = null;
		/// <summary>
		/// Extension list read lazily from certHandle by GetExtensions; null until first read or
		/// when there is no handle.
		/// </summary>
		private CertificateList			extensions = null;
		/// <summary>
		/// Store handler built by CreateStore; many getters return empty results while it is null.
		/// </summary>
		private IFileSession			storeHandler = null;
		/// <summary>
		/// CertStore used for export and chain building; built eagerly in Initialize and SetSubject
		/// when initMyCertStore is set and the type is not 0 or 1, otherwise on demand by
		/// GetExportStore.
		/// </summary>
		private CertStore			exportStore = null;
		private bool		isEditable = false;
		/// <summary>
		/// Set once a certificate has been selected; afterwards SetStoreType, SetStore,
		/// SetStorePassword, SetSubject and SetEncoded throw error 290.
		/// </summary>
		private bool		isLoaded = false;
		/// <summary>
		/// When 1, GetSubject and GetIssuer take the handle's alternate name form; set by the
		/// DNFormat config entry.
		/// </summary>
		private int			dnFormat = 0;
		/// <summary>
		/// Starts as the opposite of the platform setting; the type 99 probe in the constructor and
		/// the UseInternalSecurityAPI config entry can override it.
		/// </summary>
		private bool		useInternalSecurityApi = !ICharsetProvider.UsePlatformSecurityApi;
		private bool        persistPfxKey = true;
		private bool		loadAnyPfxKey = false;
		/// <summary>
		/// When non-empty, Initialize selects the certificate by this value instead of by subject.
		/// </summary>
		private string      thumbprint = "";
		private string		configString = "";
		private bool        initMyCertStore = true;
		
		/// <summary>
		/// Creates an editable certificate with a fresh handle and no store; store setters are
		/// expected next, with SetStorePassword creating the store and SetSubject or SetEncoded
		/// loading it.
		/// </summary>
		public NativeCertificate()
		{
			isEditable = true;
			certHandle	= new FileHandle2();
		}
		
		/// <summary>
		/// Wraps an existing handle as a read-only certificate with no store handler, so
		/// store-backed getters such as HasPrivateKey return their empty results.
		/// </summary>
		public NativeCertificate(FileHandle2 cert)
		{
			certHandle	= cert;
			isEditable = false;
		}
		
		public NativeCertificate(int type, byte[] storeData, string password, string subjectName, byte[] encodedData) : this(type, storeData, password, subjectName, encodedData, "")
		{
		}
		
		/// <summary>
		/// Chains to the default constructor for a fresh handle, then marks the instance read-only,
		/// settles the type, applies the configuration and loads through Initialize. Config runs
		/// with recreateStore false because Initialize builds the store right after, using the
		/// options Config has just set.
		/// </summary>
		public NativeCertificate(int type, byte[] storeData, string password, string subjectName, byte[] encodedData, string config) : this()
		{
			isEditable = false;

			// Type 99 is replaced by the type the parsed store data reports. If parsing throws,
			// the error is ignored and type stays 99, which CreateStore maps to PfxCertStore
			// because it is at least 6, unless the Windows branch is taken first.
			if (type == 99)
			{
				try 
				{
					CertStore pkcs12 = new CertStore();
					pkcs12.g(storeData, true, password);
					type = pkcs12.X();

					// ECDSA and EdDSA keys found in the data force the internal security API,
					// which also keeps CreateStore from choosing WindowsCertStore.
					if (pkcs12.y() && (pkcs12.Ab().IsEcdsa() || pkcs12.Ab().IsEdDsa()))
					{
						useInternalSecurityApi = true;
					}
				}
				catch (Exception) { }
			}
			
			// if thumbprint= is in the subject, move it to the configuration
			if (subjectName.Replace(" ", "").Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("thumbprint=", StringComparison.Ordinal))
			{
				// Example: subject "Thumbprint = AB12" becomes the first config line and the
				// subject becomes "*". The test removes spaces and lowercases first, so spacing
				// and case of the key do not matter.
				config = subjectName + "\n" + config;
				subjectName = "*";
			}
			
			Config(config, false);
			Initialize (type, storeData, password, subjectName, encodedData);
		}
		
		public NativeCertificate(int type, byte[] storeData, string password, string subjectName) : this(type, storeData, password, subjectName, OsVersionInfo.x)
		{
		}
		
		public NativeCertificate(int type, byte[] storeData, string password, string subjectName, string config) : this(type, storeData, password, subjectName, OsVersionInfo.x, config)
		{
		}
		
		public NativeCertificate(int type, string storeData, string password, string subjectName) : this(type, StringHelper.At(storeData), password, subjectName, OsVersionInfo.x)
		{
		}
		
		public NativeCertificate(int type, string storeData, string password, string subjectName, string config) : this(type, StringHelper.At(storeData), password, subjectName, OsVersionInfo.x, config)
		{
		}
		
		public NativeCertificate(int type, string storeData, string password, byte[] encodedData) : this(type, StringHelper.At(storeData), password, "", encodedData)
		{
		}
		
		public NativeCertificate(int type, byte[] storeData, string password, byte[] encodedData) : this(type, storeData, password, "", encodedData)
		{
		}

		// cert files (der or pfx) cert
		public NativeCertificate(byte[] certData) : this(9, certData, "", "*", OsVersionInfo.x)
		{
		}
		
		// cert strings (pem or xml) cert 
		public NativeCertificate(string certString) : this(8, StringHelper.At(certString), "", "*", OsVersionInfo.x)
		{
		}
		
		/// <summary>
		/// Applies newline-separated option entries to the fields; a trailing CR is trimmed so CRLF
		/// text works. Any name outside the six handled here throws error 202, and entries before
		/// it stay applied. With recreateStore true, Initialize reruns on the current fields so the
		/// options reach a freshly built store.
		/// </summary>
		private void Config(string configurationString, bool recreateStore)
		{
			configString = configurationString;
				
			if (StringHelper.AN(configurationString)) return;
			
			string[] cArray = StringHelper.f(configurationString, "\n", true, false);
			for (int i = 0; i < cArray.Length; i ++)
			{
				string cConfigEntry = cArray[i];
				if (cConfigEntry.EndsWith("\r", StringComparison.Ordinal)) cConfigEntry = cConfigEntry.Substring(0, cConfigEntry.Length - 1);
				ChannelRequest cConfig 	= new ChannelRequest(cConfigEntry);
				
				if (cConfig.a("PersistPFXKey"))
				{
					persistPfxKey = cConfig.D();
				}
				else if (cConfig.a("UseInternalSecurityAPI"))
				{
					useInternalSecurityApi = cConfig.D();
				}
				else if (cConfig.a("DNFormat"))
				{
					dnFormat = cConfig.V();
				}
				else if (cConfig.a("InitMyCertStore"))
				{
					initMyCertStore = cConfig.D();
				}
				else if (cConfig.a("Thumbprint"))
				{
					this.thumbprint = cConfig.I();
				}
				else if (cConfig.a("LoadAnyPFXKey"))
				{
					loadAnyPfxKey = cConfig.D();
				}

				else throw new EngineException(202, "Unknown config property name \"" + cConfig.k() + "\".");
			}
			
			if (recreateStore)
			{
				Initialize (storeType, this.store, this.storePassword, subject, encoded);
			}
		}
		
		/// <summary>
		/// Records the arguments in the fields before calling CreateStore, because CreateStore
		/// reads storeType, store and storePassword from the fields rather than from parameters. It
		/// then selects the certificate, checks that types 0 and 1 found one, builds the export
		/// store for other types, and marks the object loaded.
		/// </summary>
		private void Initialize (int type, byte[] storeData, string password, string subjectName, byte[] encodedData)
		{
			storeType	= type;
			this.store		= StringHelper.o (storeData);
			this.storePassword = password;
			subject = subjectName;
			encoded = StringHelper.o (encodedData);
			
			initialStorePassword = password; 
			
			// initialize cert store
			CreateStore();

			// if a thumbprint is set, get the cert with the thumbprint.
			if ((object)this.thumbprint != null && this.thumbprint.Length > 0)
			{
				// CreateStore either assigns storeHandler or throws error 271, so the handler is
				// set here.
				certHandle = storeHandler.SelectByThumbprint(this.thumbprint);
			}
			else // if certificate is not thumbprinted, get it with subject
			{
				certHandle	= storeHandler.SelectCertificate (subjectName, encodedData);
			}

			// Cert not found error
			if (!ICharsetProvider.W() &&
				(type == 0 || type == 1) && StringHelper.AN(certHandle.e()))
			{
				// Only types 0 and 1 are checked, and only when W() is false; for other types an
				// unmatched selection passes through without an error.
				throw new EngineException(272, "Cannot find specified certificate.");
			}

			// The export store parses the same data and password again with the encoding
			// CertEncoder.k gives for the type, then narrows to the subject; LoadAnyPFXKey adds
			// the AF() step.
			if (initMyCertStore && 
				type != 0 &&
				type != 1)
			{
				exportStore = new CertStore();
				exportStore.g(storeData, CertEncoder.k(type), password);
				exportStore.L(subjectName);
				if (loadAnyPfxKey) exportStore.AF();
			}
			
			loadedSubject		= subjectName;
           	// isLoaded is set last, so a throw above leaves the setters usable.
           	isLoaded		= true;
		}

		/// <summary>
		/// Chooses the handler by checking, in order: types 11 and 12; the platform store when the
		/// internal API is off and W() holds; types 0 and 1; any type of 6 or more; types 2 and 3.
		/// Types 4 and 5 and negative values throw error 271 unless the platform branch takes them.
		/// Example: type 7 with the internal API on gives PfxCertStore. The new handler replaces
		/// any previous one and loads from the current fields.
		/// </summary>
		private void CreateStore()
		{
			if (storeType == 11 || storeType == 12)
			{
				storeHandler = new Pkcs7CertStore();
			}
			else if (!UsesInternalSecurityApi() && ICharsetProvider.W())
			{
				storeHandler = new WindowsCertStore();
				((WindowsCertStore)storeHandler).U(persistPfxKey);
				if (ICharsetProvider.izj)
				{
					if (storeType == 3 || storeType == 2)
					{
						FileCertStore fileStore = new FileCertStore(loadAnyPfxKey);
						fileStore.Tj(storeType, this.store, this.storePassword);
					}
				}
			}
			else if (storeType == 0 || storeType == 1)
			{
				storeHandler = new SystemCertStore();
			}
			else if (storeType >= 6)
			{
				storeHandler = new PfxCertStore();
			}
			else if (storeType == 3 || storeType == 2)
			{
				storeHandler = new FileCertStore(loadAnyPfxKey);
			}
			else
			{
				throw new EngineException(271, "Store type not supported.");
			}

			storeHandler.Load(storeType, this.store, this.storePassword);
		}

		public FileHandle2 GetCertHandle()
		{
			return certHandle;
		}

		/// <summary>
		/// Removes the current certificate from the store handler by the handle's r() value; does
		/// nothing without a handle.
		/// </summary>
		public void UpdateStoreEntry()
		{
			if (certHandle != null)
			{
				storeHandler.Remove(certHandle.r());
			}
		}

		public IFileSession GetStoreHandler()
		{
			return storeHandler;
		}

		public Hashtable GetStoreProperties()
		{
			// Returns a new empty table rather than null when no store exists.
			return storeHandler == null ? new Hashtable() : storeHandler.GetProperties();
		}

		public bool IsEditable()
		{
			return isEditable;
		}

		public void SetEditable(bool editable)
		{
			isEditable = editable;
		}

		public byte[] GetStore()
		{
			return this.store;
		}

		public string GetStorePassword()
		{
			return this.storePassword;
		}

		public int GetStoreType()
		{
			return storeType;
		}

		/// <summary>
		/// Each store setter refuses changes after loading, so type, data and password must be set
		/// before SetSubject or SetEncoded.
		/// </summary>
		public void SetStoreType(int type)
		{
			if (isLoaded)
			{
				throw new EngineException(290, "This field cannot be set if a certificate is already loaded.");
			}
			storeType = type;
		}

		public void SetStore(byte[] storeData)
		{
			if (isLoaded)
			{
				throw new EngineException(290, "This field cannot be set if a certificate is already loaded.");
			}
			this.store = StringHelper.o(storeData);
		}

		public void SetStore(byte[] storeData, int offset, int length)
		{
			if (isLoaded)
			{
				throw new EngineException(290, "This field cannot be set if a certificate is already loaded.");
			}
			this.store = StringHelper.TR(storeData, offset, length);
		}

		/// <summary>
		/// Besides recording the password, rebuilds the store handler from the current type and
		/// data, so SetStoreType and SetStore must come before this call to take effect.
		/// </summary>
		public void SetStorePassword(string password)
		{
			if (isLoaded)
			{
				throw new EngineException(290, "This field cannot be set if a certificate is already loaded.");
			}
			this.storePassword = password;
			initialStorePassword = password;
			CreateStore();
		}

		/// <summary>
		/// Selects the certificate by subject, creating the store first if SetStorePassword has
		/// not, then builds the export store under the same rule as Initialize and marks the object
		/// loaded. No thumbprint selection happens on this path.
		/// </summary>
		public void SetSubject(string subjectName)
		{
			if (isLoaded)
			{
				throw new EngineException(290, "This field cannot be set if a certificate is already loaded.");
			}
			subject = subjectName;
			if (storeHandler == null)
			{
				CreateStore();
			}
			certHandle = storeHandler.SelectCertificate(subjectName, encoded);
			if (initMyCertStore && storeType != 0 && storeType != 1)
			{
				exportStore = new CertStore();
				exportStore.g(this.store, CertEncoder.k(storeType), this.storePassword);
				exportStore.L(subjectName);
				if (loadAnyPfxKey) exportStore.AF();
			}
			isLoaded = true;
		}

		/// <summary>
		/// Requires the store handler that SetStorePassword creates, since SetSubject would already
		/// have marked the object loaded; selects by the stored subject plus the given encoding.
		/// </summary>
		public void SetEncoded(byte[] encodedData)
		{
			if (isLoaded)
			{
				throw new EngineException(290, "This field cannot be set if a certificate is already loaded.");
			}
			if (storeHandler == null)
			{
				throw new EngineException(271, "This field cannot be set if a certificate is not loaded yet.");
			}
			encoded = StringHelper.o(encodedData);
			certHandle = storeHandler.SelectCertificate(subject, encodedData);
			isLoaded = true;
		}

		/// <summary>
		/// Same as the other overload but for a slice of the array; precondition: a store handler
		/// must already exist.
		/// </summary>
		public void SetEncoded(byte[] encodedData, int offset, int length)
		{
			if (isLoaded)
			{
				throw new EngineException(290, "This field cannot be set if a certificate is already loaded.");
			}
			encoded = StringHelper.TR(encodedData, offset, length);
			certHandle = storeHandler.SelectCertificate(subject, encoded);
			isLoaded = true;
		}
		
		/// <summary>
		/// Builds the export store on the first call by exporting from the store handler with the
		/// store password. The Windows path and the system path each swallow their own exceptions,
		/// so a failed export ends in error 288. A built store is cached and returned on later
		/// calls.
		/// </summary>
		public CertStore GetExportStore()
		{
			if (exportStore == null)
			{
				exportStore = new CertStore();

				if (storeHandler is WindowsCertStore)
				{
					WindowsCertStore windowsStore = (WindowsCertStore)this.storeHandler;
					
					try 
					{
						byte[] certData = windowsStore.Hu(this.storePassword);

						exportStore.g (certData, false, this.storePassword);
						exportStore.L(subject);
						return exportStore;
					}
					catch (Exception) {}
				}

				if (storeHandler is SystemCertStore)
				{
					SystemCertStore systemStore = (SystemCertStore)this.storeHandler;
					
					try 
					{
						byte[] data = systemStore.Hu(storePassword);
						exportStore.g (data, false, storePassword);
						exportStore.L(subject);
						return exportStore;
					}
					catch (Exception) {}
				}

				// Nothing was exported: keep no empty store, so the next call tries again.
				exportStore = null;
				throw new EngineException(288, "Cannot export certificate.");
			}

			return exportStore;
		}
		
		/// <summary>
		/// The platform store, or a missing export store, delegates to GetStoreChain. Otherwise
		/// every certificate in the export store is wrapped as a new read-only NativeCertificate,
		/// the extra certificates are appended, and CertEncoder.qc fills the sorted list returned
		/// as an array. extraChain must hold NativeCertificate objects; any failure, a bad cast
		/// included, becomes error 274 with the cause's message.
		/// </summary>
		public NativeCertificate[] GetChain(CertificateList extraChain)
		{
			if (storeHandler is WindowsCertStore)
			{
				return GetStoreChain();
			}
			
			if (exportStore == null)
			{
				return GetStoreChain();
			}
			
			try
			{
				List<NativeCertificate> certs = new List<NativeCertificate>();
				CertificateList sorted = new CertificateList();
				
				// load all certs in the pfx into memory certs
				CertificateList pfxCerts = exportStore.At();
				for (int i = 0; i < pfxCerts.Count; i ++)
				    certs.Add(new NativeCertificate(new FileHandle2(((CertificateHolder)pfxCerts[i]).Q())));
				
				// add any certs in the extraChain list to the memory certs list
				if (extraChain != null && extraChain.Count > 0)
				{
					for (int x = 0; x < extraChain.Count; x ++)
						certs.Add((NativeCertificate)extraChain[x]);
				}
				
				// sort the list and return it
				CertEncoder.qc(this, certs, sorted);
				return (NativeCertificate[])sorted.ToArray(typeof(NativeCertificate));
			}
			catch (Exception e)
			{
				throw new EngineException (274, "Unable to retrieve certificate chain: " + EngineException.e(e));
			}
		}
		
		/// <summary>
		/// Asks the store handler for the chain of the current certificate; returns null without a
		/// store and wraps failures in error 274.
		/// </summary>
		public NativeCertificate[] GetStoreChain()
		{
			if (storeHandler == null)
			{
				return null;
			}
		
			try
			{
				return storeHandler.GetCertificateChain(certHandle.r());
			}
			catch (Exception e)
			{
				throw new EngineException(274, "Unable to retrieve certificate chain: " + EngineException.e(e));
			}
		}
		
		/// <summary>
		/// Chooses the output by the shared CertEncoder.jep setting: XML when it is 1, the encoded
		/// form otherwise.
		/// </summary>
		public byte[] GetExportData()
		{
			if (CertEncoder.jep == 1)
				return GetXml();
			else
				return GetEncoded();
		}
		
		/// <summary>
		/// Fills encoded from the raw handle data on first use and caches it. Types 13 and 10 keep
		/// the raw bytes as they are; other types pass non-empty raw data through StringHelper.D
		/// with the label CERTIFICATE. When the raw data is empty, encoded stays empty and a later
		/// call tries again.
		/// </summary>
		public byte[] GetEncoded()
		{
			if (encoded == null || encoded.Length == 0)
			{
				byte[] keyData = GetRawData();

				if (storeType == 13 || storeType == 10)
				{
					encoded = keyData;
				}
				else if (keyData.Length != 0)
				{
					encoded = StringHelper.D(keyData, "CERTIFICATE");
				}
			}

			return encoded;
		}

		/// <summary>
		/// Adds the raw bytes of each certificate in the store chain to a temporary PKCS#7
		/// container and returns its encoding; the chain comes from GetStoreChain, so a store
		/// handler is needed.
		/// </summary>
		public byte[] GetPkcs7Chain()
		{
			NativeCertificate[] certificates = GetStoreChain();
			ContentInfo4 tempMemoryStore = Pkcs7CertStore.y();
			
			for (int i = 0; i < certificates.Length ; i ++)
			{
				NativeCertificate cert = certificates[i];
				byte[] certBytes = cert.GetRawData();
				Pkcs7CertStore.Tm(tempMemoryStore, certBytes);
			}

			return tempMemoryStore.GetEncoded();
		}
		
		public byte[] GetXml()
		{
			return GetXml(true);
		}
		
		/// <summary>
		/// Without a handle, returns the default empty value. When the handle's PD() holds or the
		/// subject is empty, private-key XML is tried first if allowed and certificate XML is the
		/// fallback; otherwise the raw bytes, turned to text by StringHelper.W, are wrapped in
		/// X509Data and X509Certificate elements, the XML Signature key-info form.
		/// </summary>
		public byte[] GetXml(bool includePrivateKey)
		{
			if (certHandle == null)
			{
				return OsVersionInfo.x;
			}

			byte[] certificateData = GetRawData ();	
			string xmlString = "";
			
			if (certHandle.PD() || GetSubject() == "")
			{
				if (includePrivateKey) xmlString = GetXmlWithPrivateKey();
				if (StringHelper.AN(xmlString)) xmlString = GetXmlCertificate();	
			}
			else
			{
				xmlString = "<X509Data><X509Certificate>" ;
				xmlString += StringHelper.AV(StringHelper.W(certificateData, 0, certificateData.Length, true, 72));
				xmlString += "</X509Certificate></X509Data>";
			}

			return StringHelper.AP(xmlString);
		}
		
		public byte[] GetRawData ()
		{
			if (certHandle == null)
				return OsVersionInfo.x;
			return certHandle.L();
		}
		
		public string GetSubjectAltNames ()
		{
			string mystring	= "";
			byte[] b		= GetExtension ("2.5.29.17");
			
			if (b != null && b.Length > 0)
			{
				SubjectAltNameSet  asn = new SubjectAltNameSet();
				asn.Decode (b);

				for (int i = 0; i < asn.GetCount (); i ++)
				{
					GeneralNameEntry entry = (GeneralNameEntry)asn.GetElement (i);
					
					if (entry.Value != null)
					{
						if (mystring.Length > 0)
						{
							mystring += ", ";
						}
						mystring += entry.Value;
					}
				}
			}
			
			return mystring;
		}
		
		/// <summary>
		/// Returns CertEncoder's text form of the same extension, or "" when it is absent.
		/// </summary>
		public string GetSubjectAltNamesText ()
		{
			byte[] b = GetExtension ("2.5.29.17");
			
			if (b != null && b.Length > 0)
				return CertEncoder.xE(b);
			return "";
		}
		
		/// <summary>
		/// Parses the names into a SubjectAltNameSet and stores its encoding; SetExtension enforces
		/// the editable check.
		/// </summary>
		public void SetSubjectAltNames (string names)
		{
			SubjectAltNameSet	asn	= CertEncoder.xm (names);
			SetExtension ("2.5.29.17", asn.GetEncoded());
		}
		
		/// <summary>
		/// Returns the data of the first extension whose name equals the OID, reading the list from
		/// the handle on first use; without a match it returns the default empty value, so callers
		/// check the length.
		/// </summary>
		public byte[] GetExtension (string oid)
		{
			byte[] returnBytes = OsVersionInfo.x;
			if (extensions == null) GetExtensions ();
			
			if (extensions != null)
			{
				for (int i = 0; i < extensions.Count; i ++)
				{
					NamedBlob cCertificateExtension	= (NamedBlob) extensions [i];
					if (oid.Equals (cCertificateExtension.GetName ()))
					{
						returnBytes = cCertificateExtension.GetData();
						break;
					}
				}
			}
			
			return returnBytes;
		}
		
		/// <summary>
		/// Updates an existing extension in place or appends a new one, so an OID is added once
		/// through this path. Only editable certificates accept changes, and when no extension list
		/// can be read the call has no effect.
		/// </summary>
		public void SetExtension (string oid, byte[] value)
        {
			if (!isEditable) throw new EngineException(202, "This property may not be set when a certificate is loaded.");
			if (extensions == null) GetExtensions ();
			if (extensions != null)
			{
				for (int i = 0; i < extensions.Count; i ++)
				{
					NamedBlob cCertificateExtension	= (NamedBlob) extensions [i];
					if (oid.Equals (cCertificateExtension.GetName ()))
					{
						cCertificateExtension.SetData (value);
						return;
					}
				}

				extensions.Add (new NamedBlob (oid, StringHelper.o (value), false));
			}
		}
		
		/// <summary>
		/// Reads and caches the list from the handle on the first call; returns null when there is
		/// no handle, and later calls try again.
		/// </summary>
		public CertificateList GetExtensions ()
		{
			if (extensions == null && certHandle != null)
				extensions = certHandle.f ();
			return extensions;
		}
		
		public BasicConstraints2 GetBasicConstraints ()
		{
			byte[] b1		= GetExtension ("2.5.29.19");
			BasicConstraints2 cBasicConstraints = new BasicConstraints2 ();
			
			if (b1 != null && b1.Length > 0)
			{
				BerStreamReader cAsnObject = new BerStreamReader(b1);
				cBasicConstraints.Read(cAsnObject); 
			}
			
			return cBasicConstraints;
		}
		
		public CertificateList GetCrlDistributionPoints ()
		{
			CertificateList cString	= new CertificateList ();
			byte[]				theBytes	= GetExtension ("2.5.29.31");
			
			if (theBytes.Length == 0) return cString;
			Asn1Codec cDerEncoding				= new Asn1Codec(theBytes);
			cDerEncoding.DecodeRecursive ();
			
			for (int i = 0; i < cDerEncoding.GetChildCount (); i ++)
			{	
				Asn1Codec rootTag		= cDerEncoding.GetChild (i);
				
				for (int j = 0; j < rootTag.GetChildCount (); j ++)
				{
					Asn1Codec tagLayer1	= rootTag.GetChild (j);
					
					if (tagLayer1.GetLastTag () == 0xA0)
					{
						Asn1Codec tagLayer2 = tagLayer1.GetChild(0);
						
						if (tagLayer2.GetLastTag () == 0xA0)
						{
							Asn1Codec tagLayer3 = tagLayer2;
							
							for (int k = 0; k < tagLayer3.GetChildCount (); k ++)
							{
								Asn1Codec tagLayer4 = tagLayer3.GetChild (k);
								cString.Add (StringHelper.AV(tagLayer4.ReadBytesAt (0)));
							}

						}
					}
				}
			}

			return cString;
		}

		public List<string> GetHttpCrlDistributionPoints()
		{			
			CertificateList allCDPs = GetCrlDistributionPoints();
			List<string> httpCDPs = new List<string>();

			for (int i = 0; i < allCDPs.Count; i ++)
			{
				string CDP = ((string)allCDPs[i]).Trim();
				if (CDP.StartsWith("http://", StringComparison.Ordinal) ||
					CDP.StartsWith("https://", StringComparison.Ordinal)
				   )
				{
					httpCDPs.Add(CDP);
				}
			}

			return httpCDPs;
		}
		
		/// <summary>
		/// Decodes the Authority Information Access extension (OID 1.3.6.1.5.5.7.1.1) into a flat
		/// list that alternates the access method OID text and its decoded location, so callers
		/// step through it by two.
		/// </summary>
		public CertificateList GetAuthorityInfoAccess ()
		{
			CertificateList	returnArray		 = new CertificateList ();
			byte[]				certExtensionBytes		 = GetExtension ("1.3.6.1.5.5.7.1.1");
			
			if (certExtensionBytes != null && certExtensionBytes.Length > 0)
			{
				Asn1Codec cDerEncoding = new Asn1Codec(certExtensionBytes);
				cDerEncoding.DecodeRecursive ();
				
				for (int i = 0; i < cDerEncoding.GetChildCount (); i ++)
				{
					Asn1Codec 		tagLayer2		= cDerEncoding.GetChild(i);
					String	tagLayer3		= tagLayer2.GetChild(0).ReadObjectIdText();
					
					GeneralNameEntry location = new GeneralNameEntry();
					location.Decode(tagLayer2.GetChild(1).Buffer);
					returnArray.Add(tagLayer3);
					returnArray.Add(location);
				}
			}
			
			return returnArray;
		}
		
		/// <summary>
		/// Reports only whether an extension with this OID is present; its content is not read.
		/// </summary>
		public bool HasOcspNoCheck ()
		{
			byte[] certExtensionBytes = GetExtension ("1.3.6.1.5.5.7.48.1.5");
			return (certExtensionBytes != null && certExtensionBytes.Length > 0);
		}
		
		/// <summary>
		/// Returns the first http or https location whose access method is OCSP
		/// (1.3.6.1.5.5.7.48.1), or "" when none matches.
		/// </summary>
		public string GetOcspLocation ()
		{
			CertificateList cExtensions = GetAuthorityInfoAccess();
			
			for (int i = 0; i < cExtensions.Count; i += 2)
			{
				string tagLayer3	= (string)cExtensions[i];
				GeneralNameEntry  entry			= (GeneralNameEntry)cExtensions[i + 1];
				
				if (tagLayer3.Equals("1.3.6.1.5.5.7.48.1") &&
				    (entry.Value.StartsWith("http://", StringComparison.Ordinal) ||
				     entry.Value.StartsWith("https://", StringComparison.Ordinal)
				    )
				   )
				{
				 	return entry.Value;
				}
			}
			return "";
		}
		
		/// <summary>
		/// Same search as GetOcspLocation but for the CA Issuers method, 1.3.6.1.5.5.7.48.2.
		/// </summary>
		public string GetCaIssuersLocation ()
		{
			CertificateList cExtensions = GetAuthorityInfoAccess();
			
			for (int i = 0; i < cExtensions.Count; i += 2)
			{
				string tagLayer3	= (string)cExtensions[i];
				GeneralNameEntry  entry			= (GeneralNameEntry)cExtensions[i + 1];
				
				if (tagLayer3.Equals("1.3.6.1.5.5.7.48.2") &&
				      (entry.Value.StartsWith("http://", StringComparison.Ordinal) ||
				       entry.Value.StartsWith("https://", StringComparison.Ordinal)
				      )
				   )
				{
				 	return entry.Value;
				}
			}
			return "";
		}

		public string GetExtendedKeyUsage ()
		{
			byte[] b = GetExtension ("2.5.29.37");
			return CertEncoder.ox(b);
		}
		
		public void SetExtendedKeyUsage (string usage)
		{
			if (!isEditable) throw new EngineException(202, "This property may not be set when a certificate is loaded.");
			SetExtension ("2.5.29.37", CertEncoder.oo(usage));
		}
		
		public string GetSerialNumber ()
		{
			if (certHandle == null) return "";
			return certHandle.PY();
		}
		
		public string GetEffectiveDate ()
		{
			if (certHandle == null) return "";
			return certHandle.M();
		}
		
		public string GetExpirationDate ()
		{
			if (certHandle == null) return "";
			return certHandle.g();
		}
		
		/// <summary>
		/// Returns -1 before the effective date, 1 after the expiration date and 0 within the
		/// period, bounds included, so a date equal to the expiration date gives 0. The current
		/// time is formatted and parsed again so it goes through the same parser as the certificate
		/// dates.
		/// </summary>
		public int CheckValidity (string date)
		{
			DateTime cDate1	= ZonedDateTime.ParseDateTime(ZonedDateTime.FormatNow("dd-MMM-yyyy HH:mm:ss"));
			
			if (!StringHelper.AN(date))
				cDate1 = ZonedDateTime.ParseDateTime(date);
			
			DateTime cDate2 = ZonedDateTime.ParseDateTime(GetEffectiveDate());  // start date
			DateTime cDate3 = ZonedDateTime.ParseDateTime(GetExpirationDate());  // end date
			
			if (cDate1.CompareTo(cDate2) < 0)
			{
				return -1;
			}
			else if (cDate1.CompareTo(cDate3) > 0)
			{
				return 1;
			}
			return 0;
		}
		
		/// <summary>
		/// Without a handle, returns the subject given at construction or by SetSubject; otherwise
		/// the name comes from the handle in the form chosen by dnFormat.
		/// </summary>
		public string GetSubject ()
		{
			if (certHandle == null) return subject;
			if (dnFormat == 1) return certHandle.P();
			return certHandle.a();
		}
		
		/// <summary>
		/// Same rule as GetSubject, but without a handle the result is "".
		/// </summary>
		public string GetIssuer ()
		{
			if (certHandle == null) return "";
			if (dnFormat == 1) return certHandle.D();
			return certHandle.U();
		}
		
		/// <summary>
		/// Returns "" unless W() holds and a store exists.
		/// </summary>
		public string GetKeyLocation ()
		{
			if (!ICharsetProvider.W() || storeHandler == null)
				return "";
			return storeHandler.GetKeyPassword(certHandle.r());
		}
		
		public bool HasPrivateKey ()
		{
			if (storeHandler == null) return false;
			return storeHandler.HasPrivateKey(certHandle.r()); // returns true if cert has a private key
		}
		
		/// <summary>
		/// Chooses XML or plain key data by the shared CertEncoder.jep setting, as GetExportData
		/// does.
		/// </summary>
		public string GetPrivateKey()
		{
            if (CertEncoder.jep == 1) return GetXmlWithPrivateKey(); else return GetPrivateKeyData();
        }

        public string GetPublicKey()
        {
            if (CertEncoder.jep == 1) return GetXmlCertificate(); else return GetPublicKeyData();
        }

        public string GetPrivateKeyData ()
		{
			if (storeHandler == null) return "";
			return storeHandler.ExportPrivateKeyPem (certHandle.r());
		}

		/// <summary>
		/// Unlike the private-key path, looks the key up by subject and encoded bytes rather than
		/// by the handle.
		/// </summary>
		public string GetPublicKeyData ()
		{
			if (storeHandler == null) return "";
			return storeHandler.GetPublicKeyPem(subject, encoded);
		}
		
		/// <summary>
		/// Returns "" unless a store exists and holds a private key for this certificate.
		/// </summary>
		public string GetXmlWithPrivateKey ()
		{
			if (storeHandler == null || !HasPrivateKey()) return "";
			
			return CertEncoder.Wq(this, true);
		}

		public string GetXmlCertificate ()
		{
			if (storeHandler == null) return "";
			return CertEncoder.Wq(this, false);
		}
		
		
		/// <summary>
		/// Computes the id once and caches it: the store's answer is used unless it is -1, in which
		/// case the public key algorithm name maps to 1 for RSA_RSA, 2 for X957_DSA, 3 for
		/// IdEcPublicKey, 4 for EdDSA, 0 for an empty name and 255 for any other. Without a store
		/// it returns 0 and caches nothing.
		/// </summary>
		public int GetKeyAlgorithmId ()
		{
			if (storeHandler == null) return 0;

			if (keyAlgorithm == -1)
			{
				// ask store for algo info type
				keyAlgorithm = storeHandler.GetKeyType();

                if (keyAlgorithm == -1)
                {
                    // ask the cert for the algo info
                    string sAlgoInfo = GetPublicKeyAlgorithm();

                    if (sAlgoInfo == null || sAlgoInfo.Length == 0)
                    {
                        keyAlgorithm = 0;
                    }
                    else if (sAlgoInfo.Equals("RSA_RSA"))
                    {
                        keyAlgorithm = 1;
                    }
                    else if (sAlgoInfo.Equals("X957_DSA"))
                    {
                        keyAlgorithm = 2;
                    }
                    else if (sAlgoInfo.Equals("IdEcPublicKey"))
                    {
                        keyAlgorithm = 3;
                    }
                    else if (sAlgoInfo.Equals("EdDSA"))
                    {
                        keyAlgorithm = 4;
                    }
                    else
                    {
                        keyAlgorithm = 255; // unknown
                    }
                }
			}

			return keyAlgorithm;
		}
		
		public string GetPublicKeyAlgorithm ()
		{
			if (certHandle == null) return "";
			return certHandle.e();
		}
		
		public int GetKeySize ()
		{
			if (certHandle == null) return 0;
			return certHandle.V();
		}
		
		public string GetSignatureAlgorithm ()
		{
			if (certHandle == null) return "";
			return certHandle.C();
		}
		
		public string GetPublicKeyString ()
		{
			if (certHandle == null) return "";
			return certHandle.t();
		}
		
		/// <summary>
		/// This getter and the next two read the handle directly, so they require certHandle to be
		/// set.
		/// </summary>
		public string GetSubjectKeyIdentifier ()
		{
			return certHandle.Q();
		}
		
		public string GetAuthorityKeyIdentifier ()
		{
			return certHandle.N();
		}
		
		public string GetSignature ()
		{
			return certHandle.W();
		}
		
		// returns the key usage string
		public string GetKeyUsageText()
		{
			return CertEncoder.oP(GetKeyUsage());
		}

		// sets the certificate's KeyUsage extension from its text form
		public void SetKeyUsageText (string usage)
		{
			if (!isEditable) 
				throw new EngineException(202, "This property may not be set when a certificate is loaded.");
			SetKeyUsage (CertEncoder.oG (usage));
		}
		
		public int GetKeyUsage()
		{
			byte[] b = GetExtension("2.5.29.15");
			
			if (b == null || b.Length == 0)
			    return 0;
			
			Asn1BitString temp = new Asn1BitString();
			temp.Decode (b);
			int i = StringHelper.Tm(temp.content, 0, temp.content.Length);
			return i & 0xFF;
		}
		
		// method to set the certificate's KeyUsage certificate extension 
		public void SetKeyUsage (int usage)
		{
			if (!isEditable)
				throw new EngineException(202, "This property may not be set when a certificate is loaded.");
			
			// A positive value is stored as a new or updated extension; zero or a negative value
			// removes the first Key Usage extension instead.
			if (usage > 0)
			{
				Asn1BitString temp = new Asn1BitString ();
				temp.content = StringHelper.P (usage, 2);
				SetExtension ("2.5.29.15", temp.GetEncoded());
			}
			else
			{
				if (extensions == null) GetExtensions ();
				
				if (extensions != null)
				{
					for (int i = 0; i < extensions.Count; i ++)
					{
						NamedBlob cCertificateExtension = (NamedBlob) extensions [i];
						if ("2.5.29.15".Equals(cCertificateExtension.GetName()))
						{
							extensions.RemoveAt (i);
							break;
						}
					}
				}
			}
		}
		
		public string GetThumbprintText ()
		{
			if (certHandle == null) return "";
			return certHandle.PP();
		}
		
		/// <summary>
		/// The private key is found by handle, the public key below by subject and encoding,
		/// matching the data getters.
		/// </summary>
		public IValueReaderBase GetPrivateKeyObject ()
		{
			if (storeHandler == null) return null;
			return storeHandler.GetPrivateKey(certHandle.r());
		}
		
		public IValueWriterBase GetPublicKeyObject ()
		{
			if (storeHandler == null) return null;
			return storeHandler.GetPublicKey(subject, encoded);
		}

		/// <summary>
		/// Returns the store handler's handle, or IntPtr.Zero without a store.
		/// </summary>
		public IntPtr GetContextHandle()
		{
			if (storeHandler == null) return IntPtr.Zero;
			return storeHandler.GetHandle();
		}
		
		// This method returns the MD5 digest of the public key of the certificate as a string
		public string GetMd5Fingerprint ()
		{
			return GetFingerprint ("MD5");
		}
		// This method returns the SHA1 digest of the public key of the certificate as a string
		public string GetSha1Fingerprint ()
		{
			return GetFingerprint ("SHA1");
		}
		public string GetSha256Fingerprint ()
		{
			return GetFingerprint ("SHA256");
		}
		/// <summary>
		/// Builds the key's SSH public key blob and hashes it, returning hex pairs joined by
		/// colons, or "" when the key type is not handled or an EngineException occurs. If the
		/// store yields no key object, a temporary certificate built from the public key data
		/// supplies one. Only EngineException is caught; other exceptions, such as a failed cast,
		/// propagate.
		/// </summary>
		public string GetFingerprint (string hashType)
		{
			string theString = "";
			try
			{
				ByteReader encoder = new ByteReader();
				IValueWriterBase pubKeyInfo = GetPublicKeyObject();
				if (pubKeyInfo == null && GetPublicKeyData().Length > 0)
				{
					NativeCertificate newCert = new NativeCertificate(StringHelper.Ay(GetPublicKeyData()));
					pubKeyInfo = newCert.GetPublicKeyObject();
				}
				
				if (pubKeyInfo != null)
				{
					/* Algorithm specific processing */
					if (GetKeyAlgorithmId() == 1)
					{
						// Ids 1 to 4 come from GetKeyAlgorithmId; for each key type the fields
						// follow the SSH wire order, algorithm name first.
						IFieldSource rsapKeyInfo = (IFieldSource)pubKeyInfo;
						if (rsapKeyInfo == null && GetPublicKeyData().Length > 0)
						{
							NativeCertificate newCert = new NativeCertificate(StringHelper.Ay(GetPublicKeyData()));
							rsapKeyInfo = (IFieldSource)newCert.GetPublicKeyObject();
						}
						if (rsapKeyInfo != null)
						{
							encoder.Vc("ssh-rsa");
							encoder.VQ(rsapKeyInfo.GetPublicExponent().W()); // exponent
							encoder.VQ(rsapKeyInfo.GetModulus().W()); // modulus
						}
					}
					else if (GetKeyAlgorithmId() == 2)
					{
						IGroupReader dsapKeyInfo = (IGroupReader)pubKeyInfo;

						if (dsapKeyInfo != null)
						{
							encoder.Vc("ssh-dss");
							encoder.VQ(dsapKeyInfo.GetParameters().GetPrime().W ()); // p
							encoder.VQ(dsapKeyInfo.GetParameters().GetSubprime().W ()); // q
							encoder.VQ(dsapKeyInfo.GetParameters().GetGenerator().W ()); // g
							encoder.VQ(dsapKeyInfo.GetPublicValue().W ()); // public key value, y
						}
					}
					else if (GetKeyAlgorithmId() == 3)
					{
						IBlockSetSource ecdsapKeyInfo = (IBlockSetSource)pubKeyInfo;

						if (ecdsapKeyInfo != null)
						{
							// Each coordinate passes through CipherKey.S with keyParams.z(), and
							// the curve name found for the curve id is used both inside the
							// algorithm name and as the next field.
							CipherKey keyParams = new CipherKey ();
							keyParams.iva = EcKeyObject.GetCurveIdOf(ecdsapKeyInfo.GetCurve ());
							keyParams.iux = CipherKey.S (EcKeyObject.ToBytesOrNull (ecdsapKeyInfo.GetPublicPoint().GetX ()), keyParams.z());
							keyParams.iuy = CipherKey.S(EcKeyObject.ToBytesOrNull(ecdsapKeyInfo.GetPublicPoint().GetY()), keyParams.z());
							string temp = EcKeyObject.GetCurveName(keyParams.iva);
							encoder.Vc("ecdsa-sha2-" + temp);
							encoder.Vc(temp);
							encoder.VQ(keyParams.dB(false));
						}
					}
					else if (GetKeyAlgorithmId() == 4)
					{
						EdDsaPublicKey keyEdInfo = (EdDsaPublicKey)pubKeyInfo;
						if (keyEdInfo != null)
						{
							CipherKey edParams = new CipherKey();

							edParams.iva = keyEdInfo.GetAlgorithm().GetAlgorithm();
							edParams.G = keyEdInfo.GetKeyData();

							// Algorithm id 3 selects ssh-ed25519; any other id is written as
							// ssh-ed448.
							if (edParams.iva == 3)
							{
								encoder.Vc("ssh-ed25519");
							}
							else
							{
								encoder.Vc("ssh-ed448");
							}

							encoder.VQ(edParams.G);
						}
					}
				}

				
				/* generate the digest in the specified format */
				if (encoder.W() > 0)
				{
					/* SHA1 and SHA256 AlgorithmIDs*/
					byte[] digestData = encoder.I ();
					// The hash name picks the algoSize code passed to StringHelper.k; names other
					// than SHA1 and SHA256, MD5 included, use 6.
					int algoSize;

                    if (StringHelper.hF(hashType, "SHA1"))
                        algoSize = 7;
                    else if (StringHelper.hF(hashType, "SHA256"))
                        algoSize = 15;
                    else
                        algoSize = 6;

                    /* get the digest. */
                    byte[] digist = StringHelper.k(8,StringHelper.k(algoSize, digestData));

					/* output in hex with colon seperator */
					int index = 0;
					// Takes two characters per step and adds a colon only between pairs. Example:
					// characters 0a1b give 0a:1b.
					while (index < digist.Length)
					{
						theString += ((char) digist[index++]).ToString();
						theString += ((char) digist[index++]).ToString();
						if (index < digist.Length)
						{
							theString += ":";
						}
					}
				}
			} 
			catch (EngineException) 
			{
			}

			return theString;
		}

		public bool HasPrivateKeyData ()
		{
			return certHandle != null ? certHandle.PD() : false;
		}
		
		/// <summary>
		/// GetExportStore throws error 288 when nothing can be exported, so this and
		/// GetPfxProviderName can throw instead of returning "".
		/// </summary>
		public string GetPfxKeyName ()
		{
			CertStore temp = GetExportStore();
			if (temp.h() != null)
				return temp.h().KeyContainerName;

			return "";
		}
		
		public string GetPfxProviderName()
		{
			CertStore temp = GetExportStore();
			if (temp.h() != null)
				return temp.h().ProviderName;

			return "";
		}
		
		/// <summary>
		/// True when either the instance setting or the platform setting calls for the internal
		/// API.
		/// </summary>
		public bool UsesInternalSecurityApi ()
		{
			return useInternalSecurityApi || !ICharsetProvider.UsePlatformSecurityApi;
		}
		
		public bool IsRequestStore()
		{
			return storeType == 20 || storeType == 23;
		}

		/// <summary>
		/// Requires both the issuer name test against the other certificate's subject and the raw
		/// data test; any exception, such as from a null argument, gives false.
		/// </summary>
		public bool IsIssuedBy (NativeCertificate cert)
		{
			try 
			{
				return CertEncoder.Wj(GetIssuer(), cert.GetSubject()) && CertEncoder.WU(GetRawData(), cert.GetRawData());
			} 
			catch (Exception) 
			{
				return false;
			}
		}
		
		public bool IsSelfSigned () 
		{ 
			return IsIssuedBy(this); 
		}
		
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares the store handler, handle,
		/// export store and extension list; disposing one disposes the handler the other still
		/// refers to.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone ();
		}
		
		/// <summary>
		/// Eight single-bit masks from 128 down to 1, covering the low byte that GetKeyUsage
		/// returns.
		/// </summary>
		protected internal static int[] KeyUsageMasks={128,64,32,16,8,4,2,1};

		protected internal static string[] KeyUsageNames=new string[] {"Digital Signature","Non-Repudiation","Key Encipherment","Data Encipherment","Key Agreement","Certificate Signing","CRL Signing","Encipher Only","Decipher Only"};
	}

	/// <summary>
	/// Cache record: the certificates loaded from one path and the timestamp taken when they were
	/// stored.
	/// </summary>
	internal sealed class CertificateCacheEntry
	{
		public System.Collections.Generic.List<NativeCertificate> Certificates = null;
		public long Timestamp = 0;
		public string Path = "";
	}

	/// <summary>
	/// Path-keyed cache of certificate lists; each public method locks the entry list, and Find
	/// runs only inside those locks.
	/// </summary>
	internal sealed class CertificateCache
	{
		/// <summary>
		/// Stores or replaces the list for a path. The timestamp comes from LocalFileInfo's r()
		/// when its P() test passes, else 0, and a zero timestamp makes Get return the entry
		/// without any check.
		/// </summary>
		public void Put(string path, System.Collections.Generic.List<NativeCertificate> certificates)
		{
			lock (entries)
			{
				long timestamp = new LocalFileInfo(path).P() ? new LocalFileInfo(path).r() : 0;
				CertificateCacheEntry entry = Find(path);
				if (entry == null)
				{
					entry = new CertificateCacheEntry();
					entries.Add(entry);
				}
				entry.Path = path;
				entry.Timestamp = timestamp;
				entry.Certificates = certificates;
			}
		}
		/// <summary>
		/// Returns the cached list only when the stored timestamp is 0 or equals the current r()
		/// value for the path; otherwise null, leaving the old entry for the next Put to replace.
		/// </summary>
		public System.Collections.Generic.List<NativeCertificate> Get(string path)
		{
			lock (entries)
			{
				CertificateCacheEntry entry = Find(path);
				if (entry != null)
				{
					if (entry.Timestamp == 0 || entry.Timestamp == new LocalFileInfo(path).r())
						return entry.Certificates;
				}
				return null;
			}
		}
		/// <summary>
		/// Drops every entry whose path is not in the array, comparing with case-sensitive ordinal
		/// Equals. Walking backwards keeps RemoveAt from shifting entries not yet visited. Example:
		/// entries for A, B and C with paths {A, C} leave A and C.
		/// </summary>
		public void Retain(string[] paths)
		{
			lock (entries)
			{
				for (int i = entries.Count - 1; i >= 0; i--)
				{
					bool remove = true;
					for (int k = 0; k < paths.Length; k++)
					{
						if (paths[k].Equals(entries[i].Path))
						{
							remove = false;
							break;
						}
					}
					if (remove)
					{
						entries.RemoveAt(i);
					}
				}
			}
		}
		
		/// <summary>
		/// Linear search returning the first entry whose path passes StringHelper.hF against the
		/// argument, or null.
		/// </summary>
		private CertificateCacheEntry Find (string path)
		{
			for (int i = 0; i < entries.Count; i ++)
			{
				if (StringHelper.hF(entries[i].Path, path))
				{
					return entries[i];
				}
			}
			return null;
		}
		private System.Collections.Generic.List<CertificateCacheEntry> entries = new System.Collections.Generic.List<CertificateCacheEntry>();
	}
}
