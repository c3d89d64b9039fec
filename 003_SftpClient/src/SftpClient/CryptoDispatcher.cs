// The platform (CNG) DSA provider is Windows-only; the managed ManagedDsa2 below serves its callers.
global using PlatformDsaProvider = SftpClient.ManagedDsa2;
using System;

namespace SftpClient {
	internal sealed class CryptoDispatcher {
		/// <summary>
		/// Family marker: -1 before setup, 0 to 16 symmetric ids from GetSymmetricId, 17 RSA, 18
		/// DSA, 22 EdDSA, 23 to 45 hash ids, 46 to 52 HMAC ids, 53 UMAC and 54 random source.
		/// FinalizeQuietly, IsAeadState and the size lookups branch on these ranges.
		/// </summary>
		private int algorithmId;
		/// <summary>
		/// Untyped so that one field can hold any family's provider; the accessors below give it a
		/// type.
		/// </summary>
		private object engine;

		/// <summary>
		/// These accessors cast without a check. Calling a method from a family other than the one
		/// set up throws InvalidCastException. On a fresh dispatcher engine is null, so the cast
		/// yields null and the following call throws NullReferenceException.
		/// </summary>
		private ICipherState HashEngine() {
			return (ICipherState)engine;
		}

		private IHashOps HmacEngine() {
			return (IHashOps)engine;
		}

		private IRsaKeyOps RsaEngine() {
			return (IRsaKeyOps)engine;
		}

		private IDsaKeyOps DsaEngine() {
			return (IDsaKeyOps)engine;
		}

		private ICryptoKeyOps EdDsaEngine() {
			return (ICryptoKeyOps)engine;
		}

		private ICipherOps CipherEngine() {
			return (ICipherOps)engine;
		}

		private UmacAlgorithm UmacEngine() {
			return (UmacAlgorithm)engine;
		}

		private System.Security.Cryptography.RandomNumberGenerator RandomEngine() {
			return (System.Security.Cryptography.RandomNumberGenerator)engine;
		}

		public CryptoDispatcher() {
			// The -1 id is what IsUninitialized tests, and FillRandomBytes relies on it to set up
			// the shared random dispatchers lazily.
			this.algorithmId = -1; engine = null;
		}

		public bool IsUninitialized() {
			return this.algorithmId == -1;
		}

		public bool IsAeadState() {
			// Ids 15 and 16 are "aes-gcm" and "chacha20-poly1305" in GetSymmetricId, the two
			// authenticated cipher entries.
			if (this.algorithmId >= 15 && this.algorithmId <= 16) return true; else return false;
		}

		public int GetAlgorithmId() {
			return this.algorithmId;
		}

		/// <summary>
		/// Resets the current engine by family so it can process a new message: RSA, DSA, EdDSA,
		/// any hash id and any HMAC id. Symmetric, UMAC and random ids are left alone. A
		/// CryptographicException from the reset is swallowed, and other exception types still
		/// propagate.
		/// </summary>
		public void FinalizeQuietly() {
			try {
				if (this.algorithmId == 17) {
					RsaEngine().Reset();
				} else if (this.algorithmId == 18) {
					this.DsaEngine().ResetEngine();
				} else if (this.algorithmId == 22) {
					EdDsaEngine().Reset();
				} else if (this.algorithmId >= 23 && this.algorithmId <= 45) {
					this.HashEngine().Reset();
				} else if (this.algorithmId >= 46 && this.algorithmId <= 52) {
					HmacEngine().Reset();
				}
			} catch (System.Security.Cryptography.CryptographicException) {
			}
		}

		/// <summary>
		/// The factories below test this flag before CryptoApiMode, so when ICharsetProvider.izj is
		/// true the mode value does not affect which provider they choose.
		/// </summary>
		public static bool IsFipsEnforced() {
			return ICharsetProvider.izj;
		}

		/// <summary>
		/// A CryptoApiMode of 1 forces platform providers and 2 forces managed ones. Any other
		/// value reaches the final else branches, which choose per algorithm.
		/// </summary>
		public static bool IsPlatformMode() {
			return ICharsetProvider.CryptoApiMode == 1;
		}

		public static bool IsManagedMode() {
			return ICharsetProvider.CryptoApiMode == 2;
		}

		/// <summary>
		/// One-shot digest on a new dispatcher. Any exception, including the CryptographicException
		/// for an unknown or FIPS-barred name, reaches the caller wrapped in EngineException.
		/// </summary>
		public static byte[] ComputeHash(string algorithm, byte[] data) {
			CryptoDispatcher dispatcher;
			dispatcher = new CryptoDispatcher();
			try {
				dispatcher.BeginHash(algorithm);
				dispatcher.AppendHashData(data, true);
				return dispatcher.GetHashValue();
			} catch (System.Exception ex) {
				throw new EngineException(ex);
			}
		}

		public byte[] GetHashValue() {
			return this.HashEngine().GetHash();
		}

		public void BeginHash(string algorithm) {
			CreateHashProvider(algorithm, false);
		}

		/// <summary>
		/// Validation runs before the engine is replaced, so a rejected name throws and the
		/// dispatcher's previous state stays as it was. In automatic mode, forceManaged skips the
		/// native provider. In platform mode it makes the call throw instead.
		/// </summary>
		public void CreateHashProvider(string algorithm, bool forceManaged) {
			string name;
			name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			this.ValidateHashAlgorithm(name);
			this.algorithmId = GetHashId(name);
			// Branch order matters: FIPS wins over platform mode, which wins over managed mode,
			// and automatic selection is the fallback.
			if (IsFipsEnforced()) {
				engine = new FipsHashProvider();
			} else if (IsPlatformMode()) {
				if (!IsHashSupportedNatively(algorithm) | forceManaged) {
					throw new System.Security.Cryptography.CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
				}
				engine = new NativeHashProvider();
			} else if (IsManagedMode()) {
				engine = new ManagedHashProvider();
			} else {
				// In automatic mode a name the native provider rejects falls back to the managed
				// provider rather than failing.
				if (IsHashSupportedNatively(name) && (!(forceManaged))) {
					engine = new NativeHashProvider();
				} else {
					engine = new ManagedHashProvider();
				}
			}
			// The engine receives the lower-cased name, so "SHA-256" and "sha-256" reach it
			// identically.
			this.HashEngine().Initialize(name);
		}

		/// <summary>
		/// Hash ids 23 to 45 fall in FinalizeQuietly's reset range, so a dispatcher that already
		/// produced a digest starts a fresh one here instead of continuing the old state.
		/// </summary>
		public byte[] ComputeHashBytes(byte[] data) {
			this.FinalizeQuietly();
			this.AppendHashData(data, true);
			return GetHashValue();
		}

		/// <summary>
		/// Covers the whole array. Passing final as true tells the engine this is the last chunk
		/// before GetHashValue.
		/// </summary>
		public void AppendHashData(byte[] data, bool final) {
			this.AppendHashRange(data, 0, data.Length, final);
		}

		public void AppendHashRange(byte[] data, int offset, int count, bool final) {
			this.HashEngine().Update(data, offset, count, final);
		}

		/// <summary>
		/// Two checks in order: the name must map to a hash id at all, and under FIPS it must also
		/// be in the allowed subset.
		/// </summary>
		private void ValidateHashAlgorithm(string name) {
			int id;
			id = GetHashId(name);
			if (id == -1) {
				throw new System.Security.Cryptography.CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
			}
			if (IsFipsEnforced()) {
				// Per GetHashId these ids are sha1, sha256, sha384 and sha512. All other hashes,
				// including sha224 and the SHA-3 family, are refused in FIPS mode.
				if (!(id == 23 || id == 25 || id == 30 || id == 27)) {
					throw new System.Security.Cryptography.CryptographicException("Hash algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
				}
			}
		}

		/// <summary>
		/// For example "SHA-256" lower-cases to id 25, which gives 32. An unknown name gives id -1
		/// and so -1.
		/// </summary>
		public static int GetHashOutputSizeByName(string algorithm) {
			return GetHashOutputSizeById(GetHashId(algorithm));
		}

		/// <summary>
		/// Sizes are in bytes, for example id 23 (sha1) gives 20 and id 27 (sha512) gives 64. Ids
		/// with no case, including every non-hash id, return -1.
		/// </summary>
		public static int GetHashOutputSizeById(int id) {
			switch (id) {
				case 23:
					return 20;
				case 24:
					return 16;
				case 25:
					return 32;
				case 26:
					return 28;
				case 27:
					return 64;
				case 28:
					return 28;
				case 29:
					return 32;
				case 30:
					return 48;
				case 35:
					return 28;
				case 36:
					return 32;
				case 37:
					return 48;
				case 38:
					return 64;
				case 41:
					return 28;
				case 42:
					return 32;
				case 43:
					return 48;
				case 44:
					return 64;
				case 39:
					return 32;
				case 40:
					return 64;
				case 32:
					return 16;
				case 33:
					return 16;
				case 34:
					return 36;
				case 45:
					return 64;
				case 31:
					return 20;
			}
			return -1;
		}

		/// <summary>
		/// One-shot HMAC on a new dispatcher, with the same EngineException wrapping as
		/// ComputeHash.
		/// </summary>
		public static byte[] ComputeHmac(string algorithm, byte[] key, byte[] data) {
			CryptoDispatcher dispatcher;
			dispatcher = new CryptoDispatcher();
			try {
				dispatcher.CreateHmacProvider(algorithm, key);
				dispatcher.AppendHmacData(data, true);
				return dispatcher.GetHmacValue();
			} catch (System.Exception ex) {
				throw new EngineException(ex);
			}
		}

		public byte[] GetHmacValue() {
			return HmacEngine().GetHash();
		}

		/// <summary>
		/// Both FIPS and platform mode use the native HMAC provider, and only platform mode also
		/// checks native support. The engine is initialized with the caller's original spelling of
		/// the name, not the lower-cased one.
		/// </summary>
		public void CreateHmacProvider(string algorithm, byte[] key) {
			string name;
			name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			this.ValidateHmacAlgorithm(name);
			this.algorithmId = GetHmacId(name);
			if (IsFipsEnforced()) {
				engine = new NativeHmacProvider();
			} else if (IsPlatformMode()) {
				engine = new NativeHmacProvider();
				if (!IsHashSupportedNatively(algorithm)) {
					throw new System.Security.Cryptography.CryptographicException("Could not create HMAC algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
				}
			} else if (IsManagedMode()) {
				engine = new ManagedHmacProvider();
			} else {
				// The native support check consults NativeSupportCache, so repeated creations
				// probe the native provider once per id.
				if (IsHashSupportedNatively(name)) {
					engine = new NativeHmacProvider();
				} else {
					engine = new ManagedHmacProvider();
				}
			}
			HmacEngine().Initialize(algorithm, key);
		}

		public void AppendHmacData(byte[] data, bool final) {
			this.AppendHmacRange(data, 0, data.Length, final);
		}

		public void AppendHmacRange(byte[] data, int offset, int count, bool final) {
			HmacEngine().Update(data, offset, count, final);
		}

		/// <summary>
		/// Uses the id stored by CreateHmacProvider. A dispatcher set up for anything else, such as
		/// a plain hash, returns -1 because only ids 46 to 52 have cases.
		/// </summary>
		public int GetHmacOutputSize() {
			return GetHmacOutputSizeById(this.algorithmId);
		}

		private void ValidateHmacAlgorithm(string name) {
			int id;
			id = GetHmacId(name);
			if (id == -1) {
				throw new System.Security.Cryptography.CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
			}
			if (IsFipsEnforced()) {
				// Per GetHmacId these are hmacsha1, hmacsha256, hmacsha384 and hmacsha512.
				if (!(id == 46 || id == 48 || id == 51 || id == 50)) {
					throw new System.Security.Cryptography.CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
				}
			}
		}

		/// <summary>
		/// Byte lengths of the HMAC output, for example 48 (hmacsha256) gives 32.
		/// </summary>
		public static int GetHmacOutputSizeById(int id) {
			switch (id) {
				case 46:
					return 20;
				case 47:
					return 16;
				case 48:
					return 32;
				case 49:
					return 28;
				case 50:
					return 64;
				case 51:
					return 48;
				case 52:
					return 20;
			}
			return -1;
		}

		public void CreateRsaFromHandle(System.IntPtr handle) {
			// An empty name is passed on to the named overload.
			this.CreateRsaFromHandleWithName(handle, "");
		}

		public void CreateRsaFromHandleWithName(System.IntPtr handle, string name) {
			// Handle-based keys always get PlatformRsaProvider, whatever the FIPS and
			// CryptoApiMode flags say.
			engine = new PlatformRsaProvider();
			this.algorithmId = 17;
			((PlatformRsaProvider)engine).h(handle, name);
		}

		public void CreateRsaFromParameters(System.Security.Cryptography.RSAParameters parameters) {
			this.algorithmId = 17;
			if (IsFipsEnforced() || IsPlatformMode()) {
				// PlatformRsaProvider is chosen only when ICharsetProvider.W() is true, P and Q
				// are present, and either DP or DQ is missing or InverseQ is null. Complete CRT
				// parameters go to FipsRsaProvider.
				if (ICharsetProvider.W() && parameters.P != null && parameters.Q != null && (!(parameters.DP != null && parameters.DQ != null) || parameters.InverseQ == null)) {
					engine = new PlatformRsaProvider();
				} else {
					engine = new FipsRsaProvider();
				}
			} else {
				engine = new ManagedRsaProvider();
			}
			RsaEngine().ImportParameters(parameters);
		}

		/// <summary>
		/// Under FIPS the modulus must be at least 2048 bits and the hash name must pass
		/// ValidateRsaHashAlgorithm. PSS, or any hash other than SHA1, then requires a
		/// PlatformRsaProvider. Outside FIPS the call goes straight to the engine.
		/// </summary>
		public byte[] SignRsaHash(byte[] hash, string hashAlgorithm, bool usePss, string mgfHash, int saltLength) {
			if (IsFipsEnforced()) {
				if (GetRsaKeySize() < 2048) {
					throw new System.Security.Cryptography.CryptographicException("RSA error: Could not generate signature: FIPS mode requires that the RSA modulus size for signature generation must be 2048 bits or more, but the size is only " + GetRsaKeySize().ToString() + " bits.");
				}
				ValidateRsaHashAlgorithm(hashAlgorithm);
				if (usePss || !(hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1"))) {
					// EnsurePlatformRsa may swap the engine for a PlatformRsaProvider that stays
					// in place for later calls on this dispatcher.
					if (!(EnsurePlatformRsa())) {
						if (usePss) throw new System.Security.Cryptography.CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
						throw new System.Security.Cryptography.CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			return RsaEngine().SignHash(hash, hashAlgorithm, usePss, mgfHash, saltLength);
		}

		public bool VerifyRsaHash(byte[] hash, byte[] signature, string hashAlgorithm) {
			// Defaults to non-PSS padding, reuses the hash name as the MGF hash, and passes salt
			// length -1 with strict set to true.
			return VerifyRsaHashWithPadding(hash, signature, hashAlgorithm, false, hashAlgorithm, -1, true);
		}

		public bool VerifyRsaHashWithPadding(byte[] hash, byte[] signature, string hashAlgorithm, bool usePss, string mgfHash, int saltLength, bool strict) {
			// Unlike signing, verification under FIPS has no minimum modulus size; only the hash
			// name and padding checks apply.
			if (IsFipsEnforced()) {
				ValidateRsaHashAlgorithm(hashAlgorithm);
				if (usePss || !(hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1"))) {
					if (!(EnsurePlatformRsa())) {
						if (usePss) throw new System.Security.Cryptography.CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
						throw new System.Security.Cryptography.CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
					}
				}
			}
			return RsaEngine().VerifyHash(hash, signature, hashAlgorithm, usePss, mgfHash, saltLength, strict);
		}

		/// <summary>
		/// Skips leading zero bytes, rounds the remaining byte count up to a multiple of 8 and
		/// converts to bits. For example a 257-byte modulus with one leading zero gives length 256,
		/// then (256 + 7) / 8 = 32, and 32 * 8 * 8 = 2048.
		/// </summary>
		public static int GetRsaKeyBitLength(System.Security.Cryptography.RSAParameters parameters) {
			int length;
			int index;
			length = parameters.Modulus.Length;
			for (index = 0; index < length; index++) {
				if (parameters.Modulus[index] != 0) {
					length -= index;
					break;
				}
			}
			return (length + 7) / 8 * 8 * 8;
		}

		public int GetRsaKeySize() {
			return GetRsaKeyBitLength(RsaEngine().ExportParameters());
		}

		/// <summary>
		/// When the engine is already a PlatformRsaProvider nothing changes. Otherwise, if
		/// ICharsetProvider.W() is true, the key is exported and re-imported into a new
		/// PlatformRsaProvider that replaces the engine. Otherwise the method returns false and the
		/// caller throws.
		/// </summary>
		private bool EnsurePlatformRsa() {
			if (engine is PlatformRsaProvider) return true;
			else if (ICharsetProvider.W()) {
				PlatformRsaProvider provider;
				provider = new PlatformRsaProvider();
				provider.ImportParameters(RsaEngine().ExportParameters());
				engine = provider;
				return true;
			} else return false;
		}

		public static System.Security.Cryptography.RSAParameters GenerateRsaKeyParameters(int keySize) {
			// FIPS and platform modes both generate through FipsRsaProvider. Every other mode uses
			// the managed generator.
			if (IsFipsEnforced() || IsPlatformMode()) {
				FipsRsaProvider fipsProvider;
				fipsProvider = new FipsRsaProvider();
				return fipsProvider.GenerateKeyParameters(keySize);
			} else {
				ManagedRsaProvider managedProvider;
				managedProvider = new ManagedRsaProvider();
				return managedProvider.GenerateKeyParameters(keySize);
			}
		}

		/// <summary>
		/// Null or empty names pass, so callers that sign raw data with no hash name are not
		/// blocked. The comparison ignores case, so "sha256" is accepted.
		/// </summary>
		public static void ValidateRsaHashAlgorithm(string hashAlgorithm) {
			if (hashAlgorithm == null || hashAlgorithm.Length == 0) return;
			hashAlgorithm = hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (hashAlgorithm.Equals("SHA1") || hashAlgorithm.Equals("SHA256") || hashAlgorithm.Equals("SHA384") || hashAlgorithm.Equals("SHA512") || hashAlgorithm.Equals("RAW")) return;
			throw new System.Security.Cryptography.CryptographicException("RSA error: The hash algorithm is not supported in FIPS mode: " + hashAlgorithm);
		}

		/// <summary>
		/// Through the global alias PlatformDsaProvider names ManagedDsa2, so both branches
		/// construct the same type.
		/// </summary>
		public void CreateDsaFromParameters(System.Security.Cryptography.DSAParameters parameters) {
			this.algorithmId = 18;
			if (IsFipsEnforced() || IsPlatformMode()) {
				engine = new PlatformDsaProvider();
			} else {
				engine = new ManagedDsa2();
			}
			this.DsaEngine().ImportParameters(parameters);
		}

		public byte[] SignDsaHash(byte[] hash, string hashAlgorithm, int mode) {
			// FIPS signing accepts only 2048- and 3072-bit keys as measured by GetDsaKeySize.
			if (IsFipsEnforced() && GetDsaKeySize() != 2048 && GetDsaKeySize() != 3072) {
				throw new System.Security.Cryptography.CryptographicException("DSA error: Could not generate signature: FIPS mode requires that the DSA key size for signature generation must be 2048 or 3072 bits, but the size is " + GetDsaKeySize().ToString() + " bits.");
			}
			return this.DsaEngine().SignHash(hash, hashAlgorithm, mode);
		}

		public bool VerifyDsaHash(byte[] hash, byte[] signature, string hashAlgorithm) {
			// FIPS verification additionally accepts 1024-bit keys.
			if (IsFipsEnforced() && GetDsaKeySize() != 1024 && GetDsaKeySize() != 2048 && GetDsaKeySize() != 3072) {
				throw new System.Security.Cryptography.CryptographicException("DSA error: Could not verify signature: FIPS mode requires that the DSA key size for signature verification must be 1024, 2048 or 3072 bits, but the size is " + GetDsaKeySize().ToString() + " bits.");
			}
			return this.DsaEngine().VerifyHash(hash, signature, hashAlgorithm);
		}

		public int GetDsaKeySize() {
			// Converts the byte length of P to bits and rounds to a multiple of 64. For example
			// 256 bytes gives (2048 + 8) / 64 = 32, and 32 * 64 = 2048. A 129-byte P with a
			// leading zero gives 1040 / 64 = 16, which is 1024.
			return (this.DsaEngine().ExportParameters().P.Length * 8 + 8) / 64 * 64;
		}

		public static System.Security.Cryptography.DSAParameters GenerateDsaKeyParameters(int keySize) {
			// As with CreateDsaFromParameters, the alias makes both branches use ManagedDsa2.
			if (IsFipsEnforced() || IsPlatformMode()) {
				PlatformDsaProvider platformProvider;
				platformProvider = new PlatformDsaProvider();
				return platformProvider.GenerateKeyParameters(keySize);
			} else {
				ManagedDsa2 managedProvider;
				managedProvider = new ManagedDsa2();
				return managedProvider.GenerateKeyParameters(keySize);
			}
		}

		public void CreateEdDsaFromHandle(System.IntPtr handle) {
			this.CreateEdDsaFromHandleWithName(handle, "");
		}

		public void CreateEdDsaFromHandleWithName(System.IntPtr handle, string name) {
			// Like the RSA handle path, this always uses the platform provider regardless of mode
			// flags.
			engine = new PlatformEdDsaProvider();
			this.algorithmId = 22;
			((PlatformEdDsaProvider)engine).h(handle, name);
		}

		public void CreateEdDsaFromKey(CipherKey key) {
			this.algorithmId = 22;
			if (IsFipsEnforced() || IsPlatformMode()) {
				// In FIPS mode the key is rejected when key.dN() returns true. In platform mode
				// without FIPS, any key goes to the platform provider.
				if (IsFipsEnforced() && key.dN()) throw new System.Security.Cryptography.CryptographicException("EdDSA is unsupported in FIPS mode.");
				engine = new PlatformEdDsaProvider();
			} else {
				engine = new ManagedEdDsaProvider();
			}
			EdDsaEngine().ImportKey(key);
		}

		public byte[] SignEdDsaData(byte[] data) {
			return SignEdDsaWithContext(data, 0);
		}

		/// <summary>
		/// The mode is passed to SetKeySize before signing, and that setting stays on the engine
		/// for later calls. SignEdDsaData passes 0.
		/// </summary>
		public byte[] SignEdDsaWithContext(byte[] data, int mode) {
			EdDsaEngine().SetKeySize(mode);
			return EdDsaEngine().Sign(data);
		}

		public bool VerifyEdDsaSignature(byte[] data, byte[] signature) {
			return EdDsaEngine().Verify(data, signature);
		}

		public byte[] SignEdDsaMessage(byte[] data) {
			// A plain signature is a call with prehash set to false and an empty context.
			return SignEdDsaWithOptions(data, false, new byte[0]);
		}

		public byte[] SignEdDsaWithOptions(byte[] data, bool prehash, byte[] context) {
			return EdDsaEngine().SignWithContext(data, prehash, context);
		}

		public bool VerifyEdDsaMessage(byte[] data, byte[] signature) {
			return this.VerifyEdDsaWithOptions(data, signature, false, new byte[0]);
		}

		public bool VerifyEdDsaWithOptions(byte[] data, byte[] signature, bool prehash, byte[] context) {
			return EdDsaEngine().VerifyWithContext(data, signature, prehash, context);
		}

		/// <summary>
		/// Builds a dispatcher from the private key and passes the peer key to Agree with mode 99
		/// and three empty arrays. Only CryptographicException is wrapped in EngineException; other
		/// exceptions propagate unchanged.
		/// </summary>
		public static byte[] DeriveAgreementSecret(CipherKey privateKey, CipherKey publicKey) {
			CryptoDispatcher dispatcher;
			try {
				dispatcher = new CryptoDispatcher();
				dispatcher.CreateEdDsaFromKey(privateKey);
				return dispatcher.DeriveKeyAgreement(publicKey, 99, new byte[0], new byte[0], new byte[0]);
			} catch (System.Security.Cryptography.CryptographicException ex) {
				throw new EngineException((System.Exception)ex);
			}
		}

		public byte[] DeriveKeyAgreement(CipherKey publicKey, int mode, byte[] salt, byte[] info, byte[] extra) {
			return EdDsaEngine().Agree(publicKey, mode, salt, info, extra);
		}

		public static CipherKey GenerateEdDsaKeyParameters(int curve) {
			if (IsFipsEnforced() || IsPlatformMode()) {
				// FIPS refuses curve values 3 and 4. Other curve values reach the platform
				// provider.
				if (IsFipsEnforced() && (curve == 3 || curve == 4)) throw new System.Security.Cryptography.CryptographicException("EdDSA is unsupported in FIPS mode.");
				PlatformEdDsaProvider platformProvider;
				platformProvider = new PlatformEdDsaProvider();
				return platformProvider.GenerateKey(curve);
			} else {
				ManagedEdDsaProvider managedProvider;
				managedProvider = new ManagedEdDsaProvider();
				return managedProvider.GenerateKey(curve);
			}
		}

		public void CreateSymmetricProvider(string algorithm, byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) {
			// An empty options string turns off every option check below.
			this.CreateSymmetricProviderWithOptions(algorithm, key, iv, encrypt, mode, padding, "");
		}

		public void CreateSymmetricProviderWithOptions(string algorithm, byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, string options) {
			string name;
			name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// Validation needs key.Length and iv.Length, so both arrays must be non-null even for
			// modes that ignore the IV.
			ValidateSymmetricAlgorithm(name, key.Length, iv.Length, mode, padding, options);
			this.algorithmId = GetSymmetricId(name);
			if (IsFipsEnforced()) {
				engine = new CngSymmetricProvider();
			} else if (IsPlatformMode()) {
				// Platform mode cannot skip the AES-GCM tag check, so it refuses the option
				// instead of quietly verifying.
				if (options.Contains("AESGCMSkipVerifyAuthTag=true")) {
					throw new System.Security.Cryptography.CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in platform implementations.");
				}
				if (!IsSymmetricSupportedNatively(algorithm, key.Length, iv.Length, mode, padding, options)) {
					throw new System.Security.Cryptography.CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
				}
				// PlatformAesProvider.y decides between the AES-specific platform provider and the
				// general one. IsSymmetricSupportedNatively consults the same call.
				if (!PlatformAesProvider.y(name, mode)) {
					engine = new PlatformSymmetricProvider();
				} else {
					engine = new PlatformAesProvider();
				}
			} else if (IsManagedMode()) {
				engine = new ManagedSymmetricProvider();
			} else {
				// In automatic mode the skip-tag option forces the managed provider, because only
				// the other providers are refused it.
				if (options.Contains("AESGCMSkipVerifyAuthTag=true")) {
					engine = new ManagedSymmetricProvider();
				} else if (IsSymmetricSupportedNatively(name, key.Length, iv.Length, mode, padding, options)) {
					if (!PlatformAesProvider.y(name, mode)) {
						engine = new PlatformSymmetricProvider();
					} else {
						engine = new PlatformAesProvider();
					}
				} else {
					engine = new ManagedSymmetricProvider();
				}
			}
			// The engine receives the lower-cased name, while the native support check in platform
			// mode above used the caller's spelling.
			CipherEngine().Initialize(name, key, iv, encrypt, mode, padding, options);
		}

		/// <summary>
		/// Passes the call and its flag unchanged to the engine. The same holds for DecryptBlocks
		/// and the final-block methods.
		/// </summary>
		public byte[] EncryptBlocks(byte[] data, int offset, int count, bool flag) {
			return CipherEngine().EncryptBlock(data, offset, count, flag);
		}

		public byte[] DecryptBlocks(byte[] data, int offset, int count, bool flag) {
			return CipherEngine().DecryptBlock(data, offset, count, flag);
		}

		public void SetInitializationVector(byte[] iv, int offset, byte[] extra) {
			this.SetInitializationVectorWithValidation(iv, offset, extra, false);
		}

		public void SetInitializationVectorWithValidation(byte[] iv, int offset, byte[] extra, bool flag) {
			// This check applies only to the CNG provider used in FIPS mode with aes-gcm (id 15).
			// There the IV must be exactly 12 bytes, and other providers get the IV unchecked.
			if (CipherEngine() is CngSymmetricProvider && this.algorithmId == 15 && iv.Length != 12) {
				throw new System.Security.Cryptography.CryptographicException("Invalid IV size: Windows CNG requires that the IV size for AES-GCM must be 96 bits.");
			}
			CipherEngine().ProcessInPlace(iv, offset, extra, flag);
		}

		public byte[] EncryptFinalBlock(byte[] data, int offset, int count, bool flag) {
			return CipherEngine().EncryptFinal(data, offset, count, flag);
		}

		public byte[] DecryptFinalBlock(byte[] data, int offset, int count, bool flag) {
			return CipherEngine().DecryptFinal(data, offset, count, flag);
		}

		/// <summary>
		/// The checks run in order: the name must be known, DES needs IsDesAllowed in every mode,
		/// and FIPS adds the algorithm, mode and option restrictions.
		/// </summary>
		private void ValidateSymmetricAlgorithm(string name, int keyLength, int ivLength, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, string options) {
			bool skipAuthTag;
			int id;
			skipAuthTag = options.Contains("AESGCMSkipVerifyAuthTag=true");
			id = GetSymmetricId(name);
			if (id == -1) {
				throw new System.Security.Cryptography.CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
			}
			if (id == 1 && !(IsDesAllowed())) {
				throw new System.Security.Cryptography.CryptographicException("DES is deprecated.");
			}
			if (IsFipsEnforced()) {
				if (skipAuthTag) {
					throw new System.Security.Cryptography.CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in FIPS compliance mode.");
				}
				// Inside this branch AllowsLegacyCipherOverride reduces to
				// ICharsetProvider.Allow3Des, so 3DES (id 2) is allowed under FIPS only when that
				// flag is true. The aes, aes-ccm and aes-ocb names share id 0 and all pass.
				if (!(id == 0 || id == 15 || (id == 2 && AllowsLegacyCipherOverride()))) {
					throw new System.Security.Cryptography.CryptographicException("Symmetric algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
				}
				if (mode == System.Security.Cryptography.CipherMode.CTS) {
					throw new System.Security.Cryptography.CryptographicException("CipherMode CTS is not supported in FIPS compliance mode.");
				}
				// Both OFB checks reject every OFB request. The first only gives a more specific
				// message when the options contain "FeedbackSize=8".
				if (mode == System.Security.Cryptography.CipherMode.OFB && options.Contains("FeedbackSize=8")) {
					throw new System.Security.Cryptography.CryptographicException("CipherMode 8OFB is not supported in FIPS compliance mode.");
				}
				if (mode == System.Security.Cryptography.CipherMode.OFB) {
					throw new System.Security.Cryptography.CryptographicException("CipherMode OFB is not supported in .NET FIPS compliance mode.");
				}
			}
		}

		/// <summary>
		/// In managed mode pair[0] is a random ValueItem built from bits / 8 bytes, so for example
		/// 256 bits gives 32 bytes and bits that are not a multiple of 8 are truncated. pair[1] is
		/// generator.o applied to pair[0] and the modulus, the same call ComputeModularPower makes
		/// on its managed path.
		/// </summary>
		public static ValueItem[] GenerateBlindingPair(ValueItem generator, ValueItem modulus, int bits) {
			if (IsFipsEnforced() || IsPlatformMode()) {
				return BigNumberOps.e(generator, modulus, bits);
			} else {
				ValueItem[] pair;
				pair = new ValueItem[2];
				pair[0] = new ValueItem(1, GenerateRandomBytes(bits / 8));
				pair[1] = generator.o(pair[0], modulus);
				return pair;
			}
		}

		public static ValueItem ComputeModularPower(ValueItem value, ValueItem exponent, ValueItem modulus, ValueItem extra) {
			// FIPS and platform modes hand all four values to BigNumberOps.U, while the managed
			// path ignores extra.
			if (IsFipsEnforced() || IsPlatformMode()) {
				return new ValueItem(1, BigNumberOps.U(value, exponent, modulus, extra));
			} else {
				return value.o(exponent, modulus);
			}
		}

		private void FillWithRandom(byte[] buffer, int offset, int count) {
			// A null buffer or zero count is a no-op. The count is then clamped to the space after
			// offset, so asking for 10 bytes at offset 8 of a 12-byte buffer fills only 4.
			if (buffer == null || count == 0) return;
			count = System.Math.Min(count, buffer.Length - offset);
			this.RandomEngine().GetBytes(buffer, offset, count);
		}

		public void InitializeRandomSource(string source) {
			// The id is set before the engine, so the dispatcher counts as initialized from this
			// point on.
			this.algorithmId = 54;
			string name = source.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// Only "hash_drbg", in any letter case, selects HashDrbg. Any other string gets the
			// system RandomNumberGenerator.
			if (name.Equals("hash_drbg")) {
				if (IsFipsEnforced()) {
					throw new EngineException("Hash_DRBG is not supported in FIPS mode.");
				}
				try {
					engine = new HashDrbg();
				} catch (System.Security.Cryptography.CryptographicException) {
				}
			} else {
				engine = System.Security.Cryptography.RandomNumberGenerator.Create();
			}
		}

		public static byte[] GenerateRandomBytes(int count) {
			byte[] buffer;
			buffer = new byte[count];
			FillRandomBytes(buffer, 0, count);
			return buffer;
		}

		/// <summary>
		/// The source is chosen in this order: RngAlgorithm 2 selects Hash_DRBG, which FIPS then
		/// refuses; otherwise FIPS uses FipsRandom and every other case uses DefaultRandom. Each
		/// shared dispatcher is set up on first use and reused afterwards.
		/// </summary>
		public static void FillRandomBytes(byte[] buffer, int offset, int count) {
			if (ICharsetProvider.RngAlgorithm == 2) {
				if (IsFipsEnforced()) {
					throw new EngineException("Hash_DRBG is not supported in FIPS mode.");
				}
				if (DrbgRandom.IsUninitialized()) {
					DrbgRandom.InitializeRandomSource("hash_drbg");
				}
				// Every path fills with uniformly random bytes, which may include zero.
				DrbgRandom.FillWithRandom(buffer, offset, count);
			} else if (IsFipsEnforced()) {
				if (FipsRandom.IsUninitialized()) {
					FipsRandom.InitializeRandomSource("rng");
				}
				FipsRandom.FillWithRandom(buffer, offset, count);
			} else {
				if (DefaultRandom.IsUninitialized()) {
					DefaultRandom.InitializeRandomSource("rng");
				}
				DefaultRandom.FillWithRandom(buffer, offset, count);
			}
		}

		/// <summary>
		/// Builds a big-endian int from four random bytes, then clears the sign bit. For example
		/// bytes 80 00 00 01 (hex) give -2147483647 before the mask and 1 after it, so the result
		/// lies in 0 to 2147483647.
		/// </summary>
		public static int GenerateRandomNonNegativeInt() {
			byte[] bytes;
			int value;
			int index;
			bytes = GenerateRandomBytes(4);
			value = 0;
			for (index = 0; index < 4; index++) {
				value = (value << 8) + (bytes[index] & 255);
			}
			return value & 2147483647;
		}

		/// <summary>
		/// Returns a value from 0 up to bound - 1. A power-of-two bound takes the top bits of the
		/// 31-bit value. Any other bound uses modulo with rejection so that no remainder is
		/// favoured.
		/// </summary>
		public static int GenerateRandomIntBelow(int bound) {
			int result;
			int mask;
			int candidate;
			result = GenerateRandomNonNegativeInt();
			mask = bound - 1;
			// For bound 8 the mask is 7, 8 & 7 is 0, and (8 * r) >> 31 keeps the top three bits of
			// r. A bound of 0 also passes this test and yields 0.
			if ((bound & mask) == 0) result = (int)((long)bound * (long)result >> 31);
			else {
				// candidate - remainder + mask goes negative only when it overflows past
				// int.MaxValue. That happens only for candidates in the top partial run of bound
				// values, which are then redrawn.
				for (candidate = result; candidate - (result = candidate % bound) + mask < 0; candidate = GenerateRandomNonNegativeInt()) {
				}
			}
			return result;
		}

		/// <summary>
		/// The hash name is upper-cased before either path sees it. FIPS also requires a salt of at
		/// least 16 bytes. Both FIPS and platform modes need ICharsetProvider.W() to be true, and
		/// throw otherwise.
		/// </summary>
		public static byte[] DerivePbkdf2Key(string hashAlgorithm, byte[] password, byte[] salt, int iterations, int keyLength) {
			hashAlgorithm = hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (IsFipsEnforced() || IsPlatformMode()) {
				if (IsFipsEnforced() && salt.Length < 16) throw new System.Security.Cryptography.CryptographicException("Salt too short. FIPS mode requires that salt must be at least 16 bytes (128 bits), but the salt is only " + salt.Length.ToString() + " bytes.");
				if (ICharsetProvider.W()) {
					return PlatformPbkdf2.k(iterations, hashAlgorithm, password, salt, keyLength);
				} else {
					throw new System.Security.Cryptography.CryptographicException("FIPS compliant PBKDF2 is supported for Windows only.");
				}
			} else {
				ManagedPbkdf2 pbkdf2;
				pbkdf2 = new ManagedPbkdf2();
				pbkdf2.y(hashAlgorithm);
				// The managed deriver receives the requested length times eight, for example 32
				// becomes 256, and then password, iteration count and salt before a() produces the
				// key.
				pbkdf2.W(keyLength * 8);
				pbkdf2.b(password);
				pbkdf2.k(iterations);
				pbkdf2.D(salt);
				return pbkdf2.a();
			}
		}

		public static byte[] DeriveArgon2Key(int type, byte[] password, byte[] salt, int iterations, int memorySize, int parallelism, int outputLength) {
			// Defaults the secret and the associated data to empty arrays.
			return DeriveArgon2KeyWithOptions(type, password, salt, iterations, memorySize, parallelism, outputLength, new byte[0], new byte[0]);
		}

		public static byte[] DeriveArgon2KeyWithOptions(int type, byte[] password, byte[] salt, int iterations, int memorySize, int parallelism, int outputLength, byte[] secret, byte[] associatedData) {
			Argon2Provider argon2;
			// Argon2 runs only on the managed path, and both FIPS and platform mode refuse it
			// before anything is configured.
			if (IsFipsEnforced()) throw new System.Security.Cryptography.CryptographicException("Argon2 is not supported in FIPS mode.");
			if (IsPlatformMode()) throw new System.Security.Cryptography.CryptographicException("Argon2 is not supported in this implementation.");
			argon2 = new Argon2Provider();
			argon2.S(type);
			argon2.J(iterations);
			argon2.M(memorySize);
			argon2.X(parallelism);
			argon2.b(outputLength);
			argon2.Q(salt);
			argon2.U(secret);
			argon2.V(associatedData);
			// The whole password array is processed, from offset 0 to its full length.
			return argon2.y(password, 0, password.Length);
		}

		public static int GetArgon2Type(string name) {
			// The three names are tested in the order shown through StringHelper.hF and map to 0,
			// 1 and 2. Anything else throws.
			if (StringHelper.hF(name, "Argon2d")) return 0;
			else if (StringHelper.hF(name, "Argon2i")) return 1;
			else if (StringHelper.hF(name, "Argon2id")) return 2;
			else throw new System.Security.Cryptography.CryptographicException("Unsupported Argon2 type.");
		}

		public byte[] GetUmacTag() {
			return this.UmacEngine().GetTag();
		}

		/// <summary>
		/// Refused in FIPS and platform mode. A dispatcher already at id 53 keeps its UmacAlgorithm
		/// and only re-initializes it with the given key and length. Any other dispatcher gets a
		/// new instance.
		/// </summary>
		public void SetUmacNonce(byte[] key, int tagLength) {
			if (IsUmacSupported() == false) throw new System.Security.Cryptography.CryptographicException("UMAC is not supported in " + (IsFipsEnforced() ? "FIPS mode." : "this implementation."));
			if (this.algorithmId != 53) {
				engine = new UmacAlgorithm();
			}
			this.algorithmId = 53;
			this.UmacEngine().Initialize(key, tagLength);
		}

		/// <summary>
		/// Feeds data to the UMAC engine; SetUmacNonce must have run first or the cast fails.
		/// </summary>
		public void AppendUmacRange(byte[] data, int offset, int count) {
			this.UmacEngine().Update(data, offset, count);
		}

		/// <summary>
		/// Despite its name this passes the array to the engine's SetNonce.
		/// </summary>
		public void AppendUmacData(byte[] nonce) {
			this.UmacEngine().SetNonce(nonce);
		}

		/// <summary>
		/// Results are cached per id in NativeSupportCache: 0 means not yet probed, 1 supported and
		/// 2 unsupported, so each id is probed at most once. The lock keeps concurrent callers from
		/// probing or writing the same slot together. Hash names are tried first, then HMAC names,
		/// and any other name throws EngineException.
		/// </summary>
		public static bool IsHashSupportedNatively(string algorithm) {
			int id;
			id = GetHashId(algorithm);
			if (id != -1) {
				lock (NativeSupportCache) {
					if (NativeSupportCache[id] == 0) NativeSupportCache[id] = NativeHashProvider.M(algorithm) ? (byte)1 : (byte)2;
					return NativeSupportCache[id] == 1;
				}
			} else {
				id = GetHmacId(algorithm);
				if (id != -1) {
					lock (NativeSupportCache) {
						if (NativeSupportCache[id] == 0) NativeSupportCache[id] = NativeHmacProvider.N(algorithm) ? (byte)1 : (byte)2;
						return NativeSupportCache[id] == 1;
					}
				} else throw new EngineException(algorithm + " is not supported.");
			}
		}

		public static bool IsSymmetricSupportedNatively(string algorithm, int keyLength, int ivLength, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, string options) {
			int id;
			id = GetSymmetricId(algorithm);
			if (id != -1) {
				// Names for which PlatformAesProvider.y is true count as native without the finer
				// checks below. Unknown names throw EngineException.
				if (PlatformAesProvider.y(algorithm, mode))
					return true;
				else
					return IsNativeSymmetricMode(algorithm, ivLength, mode, options);
			} else throw new EngineException(algorithm + " is not supported.");
		}

		/// <summary>
		/// aes-ccm and aes-ocb share id 0 with plain aes, so they are excluded by name first. The
		/// remaining checks apply only when ICharsetProvider.W() is true: aes-gcm with a 12-byte
		/// IV, aes in ECB, CBC or the enum value 6, and aes in CFB. For CFB, "FeedbackSize=8" is
		/// enough, and otherwise the answer is LegacyPolicy.F.
		/// </summary>
		private static bool IsNativeSymmetricMode(string algorithm, int ivLength, System.Security.Cryptography.CipherMode mode, string options) {
			int id;
			if (algorithm.Equals("aes-ccm", StringComparison.OrdinalIgnoreCase) || algorithm.Equals("aes-ocb", StringComparison.OrdinalIgnoreCase)) return false;
			id = GetSymmetricId(algorithm);
			if (ICharsetProvider.W()) {
				if (id == 15 && ivLength == 12) return true;
				if (id == 0 && (mode == System.Security.Cryptography.CipherMode.ECB || mode == System.Security.Cryptography.CipherMode.CBC || mode == (System.Security.Cryptography.CipherMode)6)) return true;
				if (id == 0 && mode == System.Security.Cryptography.CipherMode.CFB) {
					if (options.Contains("FeedbackSize=8")) return true;
					return LegacyPolicy.F;
				}
			}
			return false;
		}

		/// <summary>
		/// These predicates all reduce to the FIPS flag alone or to FIPS and platform mode both
		/// being off.
		/// </summary>
		public static bool IsNotFipsEnforced() {
			return !IsFipsEnforced();
		}

		public static bool IsManagedOnlyMode() {
			return !IsFipsEnforced() && !IsPlatformMode();
		}

		public static bool IsManagedFallback() {
			return !IsFipsEnforced() && !IsPlatformMode();
		}

		public static bool IsNotFipsMode() {
			return !IsFipsEnforced();
		}

		public static bool IsNotFipsEnabled() {
			return !IsFipsEnforced();
		}

		public static bool IsManagedAlgorithmAllowed() {
			return !IsFipsEnforced() && !IsPlatformMode();
		}

		public static bool IsDesAllowed() {
			return ICharsetProvider.AllowWeakAlgorithms;
		}

		/// <summary>
		/// Outside FIPS this is always true. Inside FIPS it follows Allow3Des, the way
		/// ValidateSymmetricAlgorithm uses it.
		/// </summary>
		public static bool AllowsLegacyCipherOverride() {
			return !IsFipsEnforced() || ICharsetProvider.Allow3Des == true;
		}

		public static bool IsNonFipsCompliant() {
			return !IsFipsEnforced();
		}

		public static bool IsUmacSupported() {
			return !IsFipsEnforced() && !IsPlatformMode();
		}

		private static int GetHashId(string name) {
			// Lower-cases itself, so callers may pass any letter case. Several aliases share an
			// id, for example "sha-1" and "sha1" both give 23, and names not listed give -1.
			name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (name.Equals("sha1") || name.Equals("sha-1")) {
				return 23;
			} else if (name.Equals("md5")) {
				return 24;
			} else if (name.Equals("sha256") || name.Equals("sha-256")) {
				return 25;
			} else if (name.Equals("sha224") || name.Equals("sha-224")) {
				return 26;
			} else if (name.Equals("sha512") || name.Equals("sha-512")) {
				return 27;
			} else if (name.Equals("sha512/224") || name.Equals("sha-512/224")) {
				return 28;
			} else if (name.Equals("sha512/256") || name.Equals("sha-512/256")) {
				return 29;
			} else if (name.Equals("sha384") || name.Equals("sha-384")) {
				return 30;
			} else if (name.Equals("sha3_224") || name.Equals("sha3-224")) {
				return 35;
			} else if (name.Equals("sha3_256") || name.Equals("sha3-256")) {
				return 36;
			} else if (name.Equals("sha3_384") || name.Equals("sha3-384")) {
				return 37;
			} else if (name.Equals("sha3_512") || name.Equals("sha3-512")) {
				return 38;
			} else if (name.Equals("keccak224")) {
				return 41;
			} else if (name.Equals("keccak256")) {
				return 42;
			} else if (name.Equals("keccak384")) {
				return 43;
			} else if (name.Equals("keccak512")) {
				return 44;
			} else if (name.Equals("shake128")) {
				return 39;
			} else if (name.Equals("shake256")) {
				return 40;
			} else if (name.Equals("md4")) {
				return 32;
			} else if (name.Equals("md2")) {
				return 33;
			} else if (name.Equals("md5sha1")) {
				return 34;
			} else if (name.Equals("blake2b")) {
				return 45;
			} else if (name.Equals("ripemd160") || name.Equals("ripemd-160") || name.Equals("md160")) {
				return 31;
			} else {
				return -1;
			}
		}

		private static int GetHmacId(string name) {
			string normalized;
			normalized = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// Hyphens are removed after lower-casing, so "HMAC-SHA-256" becomes "hmacsha256" and
			// maps to 48.
			normalized = normalized.Replace("-", "");
			if (normalized.Equals("hmacsha1")) {
				return 46;
			} else if (normalized.Equals("hmacmd5")) {
				return 47;
			} else if (normalized.Equals("hmacsha256")) {
				return 48;
			} else if (normalized.Equals("hmacsha224")) {
				return 49;
			} else if (normalized.Equals("hmacsha384")) {
				return 51;
			} else if (normalized.Equals("hmacsha512")) {
				return 50;
			} else if (normalized.Equals("hmacripemd160")) {
				return 52;
			} else {
				return -1;
			}
		}

		private static int GetSymmetricId(string name) {
			string normalized;
			normalized = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// Three AES names share id 0, so code that must tell them apart compares the name
			// itself, as IsNativeSymmetricMode does.
			if (normalized.Equals("aes") || normalized.Equals("aes-ccm") || normalized.Equals("aes-ocb")) {
				return 0;
			} else if (normalized.Equals("3des") || normalized.Equals("tripledes")) {
				return 2;
			} else if (normalized.Equals("des")) {
				return 1;
			} else if (normalized.Equals("rc2")) {
				return 8;
			} else if (normalized.Equals("cast5") || normalized.Equals("cast128")) {
				return 3;
			} else if (normalized.Equals("blowfish")) {
				return 4;
			} else if (normalized.Equals("twofish")) {
				return 5;
			} else if (normalized.Equals("idea")) {
				return 6;
			} else if (normalized.Equals("rc4") || normalized.Equals("arcfour")) {
				return 7;
			} else if (normalized.Equals("tea")) {
				return 9;
			} else if (normalized.Equals("xtea") || normalized.Equals("blocktea")) {
				return 10;
			} else if (normalized.Equals("xxtea") || normalized.Equals("correctedblocktea")) {
				return 11;
			} else if (normalized.Equals("rijndael")) {
				return 12;
			} else if (normalized.Equals("chacha20")) {
				return 13;
			} else if (normalized.Equals("salsa20")) {
				return 14;
			} else if (normalized.Equals("aes-gcm")) {
				return 15;
			} else if (normalized.Equals("chacha20-poly1305")) {
				return 16;
			} else {
				return -1;
			}
		}

		/// <summary>
		/// The reverse of GetSymmetricId that keeps one spelling per id. An unknown id gives an
		/// empty string.
		/// </summary>
		private static string GetSymmetricName(int id) {
			if (id == 0) {
				return "aes";
			} else if (id == 2) {
				return "3des";
			} else if (id == 1) {
				return "des";
			} else if (id == 8) {
				return "rc2";
			} else if (id == 3) {
				return "cast5";
			} else if (id == 4) {
				return "blowfish";
			} else if (id == 5) {
				return "twofish";
			} else if (id == 6) {
				return "idea";
			} else if (id == 7) {
				return "rc4";
			} else if (id == 9) {
				return "tea";
			} else if (id == 10) {
				return "xtea";
			} else if (id == 11) {
				return "xxtea";
			} else if (id == 12) {
				return "rijndael";
			} else if (id == 13) {
				return "chacha20";
			} else if (id == 14) {
				return "salsa20";
			} else if (id == 15) {
				return "aes-gcm";
			} else if (id == 16) {
				return "chacha20-poly1305";
			} else {
				return "";
			}
		}

		public static int GetSymmetricBlockSizeById(int id) {
			// An unknown id becomes an empty name, which falls through to -1.
			return GetSymmetricBlockSizeByName(GetSymmetricName(id));
		}

		/// <summary>
		/// Values are in bits, for example 128 for the AES names (a 16-byte block) and 64 for 3DES.
		/// Unknown names give -1.
		/// </summary>
		public static int GetSymmetricBlockSizeByName(string algorithm) {
			string normalized;
			normalized = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (normalized.Equals("aes") || normalized.Equals("aes-ccm") || normalized.Equals("aes-ocb")) {
				return 128;
			} else if (normalized.Equals("3des") || normalized.Equals("tripledes")) {
				return 64;
			} else if (normalized.Equals("des")) {
				return 64;
			} else if (normalized.Equals("rc2")) {
				return 64;
			} else if (normalized.Equals("cast5") || normalized.Equals("cast128")) {
				return 64;
			} else if (normalized.Equals("blowfish")) {
				return 64;
			} else if (normalized.Equals("twofish")) {
				return 128;
			} else if (normalized.Equals("idea")) {
				return 64;
			} else if (normalized.Equals("rc4") || normalized.Equals("arcfour")) {
				return 64;
			} else if (normalized.Equals("tea")) {
				return 64;
			} else if (normalized.Equals("xtea") || normalized.Equals("blocktea")) {
				return 64;
			} else if (normalized.Equals("xxtea") || normalized.Equals("correctedblocktea")) {
				return 64;
			} else if (normalized.Equals("rijndael")) {
				return 128;
			} else if (normalized.Equals("chacha20")) {
				return 512;
			} else if (normalized.Equals("salsa20")) {
				return 512;
			} else if (normalized.Equals("aes-gcm")) {
				return 128;
			} else if (normalized.Equals("chacha20-poly1305")) {
				return 128;
			} else return -1;
		}

		/// <summary>
		/// Shared random sources for FillRandomBytes. Each starts at id -1 and is set up on first
		/// use.
		/// </summary>
		private static readonly CryptoDispatcher DefaultRandom = new CryptoDispatcher();
		private static readonly CryptoDispatcher FipsRandom = new CryptoDispatcher();
		private static readonly CryptoDispatcher DrbgRandom = new CryptoDispatcher();
		/// <summary>
		/// 64 slots cover every hash and HMAC id, the highest being 52. The array also serves as
		/// the lock object for IsHashSupportedNatively.
		/// </summary>
		private static readonly byte[] NativeSupportCache = new byte[64];
	}

	internal sealed class ManagedDsa2 : IDsaKeyOps {
		public void ImportParameters(System.Security.Cryptography.DSAParameters parameters) {
			// Each import replaces the signature engine with a fresh one, so no state carries over
			// from an earlier key. The parameters are kept only so ExportParameters can return
			// them.
			engine = new DsaSignatureEngine();
			engine.dq(parameters);
			this.parameters = parameters;
		}

		public System.Security.Cryptography.DSAParameters ExportParameters() {
			return this.parameters;
		}

		public System.Security.Cryptography.DSAParameters GenerateKeyParameters(int keySize) {
			// Uses whatever engine is current, which for a new instance is the one created by the
			// field initializer.
			engine.KeySize = keySize;
			return engine.Q(true, false);
		}

		public void ResetEngine() {
			engine.a();
		}

		/// <summary>
		/// The mode is set on the engine first and stays set for later signatures.
		/// </summary>
		public byte[] SignHash(byte[] hash, string hashAlgorithm, int mode) {
			engine.S(mode);
			return engine.S(hash, hashAlgorithm);
		}

		public bool VerifyHash(byte[] hash, byte[] signature, string hashAlgorithm) {
			// The engine's argument order differs from this method's: signature, then hash name,
			// then hash.
			return engine.W(signature, hashAlgorithm, hash);
		}

		private DsaSignatureEngine engine = new DsaSignatureEngine();
		/// <summary>
		/// Stays at the default value with null arrays until ImportParameters runs.
		/// </summary>
		private System.Security.Cryptography.DSAParameters parameters = default(System.Security.Cryptography.DSAParameters);

		public ManagedDsa2() {
		}
	}
}
