/*
 * Wraps one cryptographic primitive per instance (hash, HMAC, RSA, DSA, EdDSA, symmetric cipher,
 * UMAC or random generator) behind a single integer algorithm id and an untyped implementation
 * object that the private As* casts reinterpret. Each Start/Init method lowercases and validates
 * the name, records the id, then chooses an implementation by testing FIPS mode first, then
 * platform mode 1, then mode 2, and finally a cached native-support probe. Later calls must match
 * the kind the instance was initialized for, or the cast throws. Static helpers map names to ids
 * and output sizes, enforce FIPS restrictions, and hand out random bytes from three lazily
 * initialized shared instances. ManagedDsa adapts a DSA key generator to the signer interface the
 * facade calls.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace SftpClient
{
    /// <summary>
    /// The id ranges used for dispatch, as the lookup methods below assign them: -1 uninitialized,
    /// 0 to 16 symmetric ciphers (15 and 16 being the AEAD ones), 17 RSA, 18 DSA, 22 EdDSA, 23 to
    /// 45 hashes, 46 to 52 HMACs, 53 UMAC and 54 random generator.
    /// </summary>
    sealed class CryptoFacade
    {
        /// <summary>
        /// Stays -1 until an Init or Start call succeeds far enough to assign it; Finish,
        /// GetMacSize, SetIvFull and StartUmac branch on it.
        /// </summary>
        private int algorithm;

        /// <summary>
        /// Its runtime type must match the As* cast a method uses, so calling a hash method on an
        /// instance initialized for RSA throws InvalidCastException.
        /// </summary>
        private object implementation;

        /// <summary>
        /// Used for hash ids 23 to 45.
        /// </summary>
        private IStreamWriter AsHash()
        {
            return (IStreamWriter)this.implementation;
        }

        /// <summary>
        /// Used for HMAC ids 46 to 52.
        /// </summary>
        private IDataSink AsMac()
        {
            return (IDataSink)this.implementation;
        }

        private IKeyProvider AsRsa()
        {
            return (IKeyProvider)this.implementation;
        }

        private IDsaSigner AsDsa()
        {
            return (IDsaSigner)this.implementation;
        }

        /// <summary>
        /// Used by every EdDSA path (id 22).
        /// </summary>
        private IRsaCipher AsEdDsa()
        {
            return (IRsaCipher)this.implementation;
        }

        private ICipher AsCipher()
        {
            return (ICipher)this.implementation;
        }

        /// <summary>
        /// Used only after StartUmac has set id 53.
        /// </summary>
        private UmacAlgorithm AsUmac()
        {
            return (UmacAlgorithm)this.implementation;
        }

        /// <summary>
        /// Used by FillRandom after InitRng.
        /// </summary>
        private RandomNumberGenerator AsRng()
        {
            return (RandomNumberGenerator)this.implementation;
        }

        /// <summary>
        /// Serves FillRandomBytes when Hash_DRBG is not selected and FIPS mode is off; created at
        /// class load but only given a generator on first use.
        /// </summary>
        private static readonly CryptoFacade sharedRng = new CryptoFacade();

        /// <summary>
        /// Serves FillRandomBytes in FIPS mode, so the generator chosen outside FIPS mode is never
        /// reused once the mode changes.
        /// </summary>
        private static readonly CryptoFacade fipsRng = new CryptoFacade();

        /// <summary>
        /// Serves FillRandomBytes when SessionBase.rngAlgorithm is 2.
        /// </summary>
        private static readonly CryptoFacade drbgRng = new CryptoFacade();

        /// <summary>
        /// Per-id cache of native-support probes, indexed by hash id (23 to 45) or HMAC id (46 to
        /// 52): 0 means not probed yet, 1 supported, 2 not supported. The array doubles as the lock
        /// object for those probes.
        /// </summary>
        private static readonly byte[] nativeSupport = new byte[64];

        /// <summary>
        /// Starting at -1 makes IsUninitialized true, which the shared generators rely on for lazy
        /// initialization.
        /// </summary>
        public CryptoFacade()
        {
            this.algorithm = -1;
            this.implementation = null;
        }

        public bool IsUninitialized()
        {
            return this.algorithm == -1;
        }

        /// <summary>
        /// True for 15 (aes-gcm) and 16 (chacha20-poly1305).
        /// </summary>
        public bool IsAeadMode()
        {
            return this.algorithm >= 15 && this.algorithm <= 16;
        }

        public int GetState()
        {
            return this.algorithm;
        }

        /// <summary>
        /// Calls the per-kind method on the current implementation: i for RSA, Reset for DSA, T for
        /// EdDSA, q for hashes, Flush for HMACs. Symmetric, UMAC, random and uninitialized
        /// instances fall through untouched. A CryptographicException from any of these is
        /// swallowed, so callers never see it fail. HashBytes calls it before feeding new input.
        /// </summary>
        public void Finish()
        {
            try
            {
                if (this.algorithm == 17)
                {
                    this.AsRsa().i();
                }
                else if (this.algorithm == 18)
                {
                    this.AsDsa().Reset();
                }
                else if (this.algorithm == 22)
                {
                    this.AsEdDsa().T();
                }
                else if (this.algorithm >= 23 && this.algorithm <= 45)
                {
                    this.AsHash().q();
                }
                else if (this.algorithm >= 46 && this.algorithm <= 52)
                {
                    this.AsMac().Flush();
                }
            }
            catch (CryptographicException)
            {
            }
        }

        public static bool IsFipsMode()
        {
            return SessionBase.useFipsMode;
        }

        public static bool IsWindowsPlatform()
        {
            return SessionBase.cryptoApiMode == 1;
        }

        public static bool IsAlternatePlatform()
        {
            return SessionBase.cryptoApiMode == 2;
        }

        /// <summary>
        /// One-shot digest on a fresh instance. Any exception, including an unknown or
        /// FIPS-rejected name, reaches the caller as an SshException. For example, "SHA-256"
        /// lowercases to "sha-256", maps to id 25 and yields a 32-byte result.
        /// </summary>
        public static byte[] ComputeHash(string c, byte[] d)
        {
            CryptoFacade facade = new CryptoFacade();
            checked
            {
                byte[] hash;
                try
                {
                    facade.StartHash(c);
                    facade.ProcessBytes(d, true);
                    hash = facade.GetHashResult();
                }
                catch (Exception ex)
                {
                    throw new SshException(ex);
                }
                return hash;
            }
        }

        public byte[] GetHashResult()
        {
            return this.AsHash().B();
        }

        /// <summary>
        /// Passing false leaves the native implementation available when the probe allows it.
        /// </summary>
        public void StartHash(string c)
        {
            this.StartHashWithFallback(c, false);
        }

        /// <summary>
        /// Setting d forbids the native CngHash. Outside the platform modes this forces
        /// ManagedHash; in mode 1, which has no managed choice, it throws. FIPS mode always uses pt
        /// and mode 2 always uses ManagedHash, whatever d is. The name must be set up here before
        /// ProcessBytes, ProcessRange or GetHashResult are used.
        /// </summary>
        public void StartHashWithFallback(string c, bool d)
        {
            // Lowercasing makes name matching case-insensitive. GetHashId lowercases again, so the
            // mode-1 probe below gets the same id whether it is given c or text.
            string text = c.ToLower(CultureInfo.InvariantCulture);
            // Validation runs before any field changes, so a rejected name leaves the previous id
            // and implementation in place.
            this.ValidateHashName(text);
            this.algorithm = CryptoFacade.GetHashId(text);
            if (CryptoFacade.IsFipsMode())
            {
                this.implementation = new pt();
            }
            else if (CryptoFacade.IsWindowsPlatform())
            {
                // The non-short-circuit | evaluates the probe, and caches its result, even when d
                // is already true.
                if (!CryptoFacade.IsHashSupportedNatively(c) | d)
                {
                    throw new CryptographicException("Could not create hash algorithm: \"" + c + "\" is not supported in platform implementations.");
                }
                this.implementation = new CngHash();
            }
            else if (CryptoFacade.IsAlternatePlatform())
            {
                this.implementation = new ManagedHash();
            }
            else if (CryptoFacade.IsHashSupportedNatively(text) && !d)
            {
                this.implementation = new CngHash();
            }
            else
            {
                this.implementation = new ManagedHash();
            }
            // The implementation receives the lowercased name; from here on ProcessRange and
            // GetHashResult go straight to it.
            this.AsHash().d(text);
        }

        /// <summary>
        /// Reuses an instance already started with a hash name for a new one-shot digest of c.
        /// </summary>
        public byte[] HashBytes(byte[] c)
        {
            this.Finish();
            this.ProcessBytes(c, true);
            return this.GetHashResult();
        }

        /// <summary>
        /// Covers the whole array. A null c throws NullReferenceException at c.Length before the
        /// implementation is reached.
        /// </summary>
        public void ProcessBytes(byte[] c, bool d)
        {
            this.ProcessRange(c, 0, c.Length, d);
        }

        /// <summary>
        /// d is the offset and e the count; the flag m is forwarded unchanged to the
        /// implementation's O method.
        /// </summary>
        public void ProcessRange(byte[] c, int d, int e, bool m)
        {
            this.AsHash().O(c, d, e, m);
        }

        /// <summary>
        /// Unknown names throw. In FIPS mode only ids 23 (sha1), 25 (sha256), 30 (sha384) and 27
        /// (sha512) are accepted.
        /// </summary>
        private void ValidateHashName(string c)
        {
            int num = CryptoFacade.GetHashId(c);
            if (num == -1)
            {
                throw new CryptographicException("Could not create hash algorithm: \"" + c + "\" not supported.");
            }
            if (CryptoFacade.IsFipsMode() && num != 23 && num != 25 && num != 30 && num != 27)
            {
                throw new CryptographicException("Hash algorithm \"" + c + "\" is not supported in FIPS compliance mode.");
            }
        }

        /// <summary>
        /// Maps name to id to byte length. An unknown name yields -1, because GetHashId returns -1
        /// and the switch falls to its default. For example, "sha384" maps to 30 and then to 48.
        /// </summary>
        public static int GetHashOutputSize(string c)
        {
            return checked(GetHashSizeById(GetHashId(c)));
        }

        /// <summary>
        /// Output lengths in bytes per hash id. Id 34 (md5sha1) is 36, the sum of the 16 and 20
        /// given for md5 and sha1. The shake ids 39 and 40 return fixed 32 and 64. Any id outside
        /// 23 to 45 gives -1.
        /// </summary>
        public static int GetHashSizeById(int c)
        {
            int result;
            switch (c)
            {
                case 23:
                    result = 20;
                    break;
                case 24:
                    result = 16;
                    break;
                case 25:
                    result = 32;
                    break;
                case 26:
                    result = 28;
                    break;
                case 27:
                    result = 64;
                    break;
                case 28:
                    result = 28;
                    break;
                case 29:
                    result = 32;
                    break;
                case 30:
                    result = 48;
                    break;
                case 31:
                    result = 20;
                    break;
                case 32:
                    result = 16;
                    break;
                case 33:
                    result = 16;
                    break;
                case 34:
                    result = 36;
                    break;
                case 35:
                    result = 28;
                    break;
                case 36:
                    result = 32;
                    break;
                case 37:
                    result = 48;
                    break;
                case 38:
                    result = 64;
                    break;
                case 39:
                    result = 32;
                    break;
                case 40:
                    result = 64;
                    break;
                case 41:
                    result = 28;
                    break;
                case 42:
                    result = 32;
                    break;
                case 43:
                    result = 48;
                    break;
                case 44:
                    result = 64;
                    break;
                case 45:
                    result = 64;
                    break;
                default:
                    result = -1;
                    break;
            }
            return result;
        }

        /// <summary>
        /// One-shot HMAC: c is the algorithm name, d the key and e the data. As in ComputeHash,
        /// every exception is rethrown as an SshException.
        /// </summary>
        public static byte[] ComputeHmac(string c, byte[] d, byte[] e)
        {
            CryptoFacade facade = new CryptoFacade();
            checked
            {
                byte[] mac;
                try
                {
                    facade.StartHmac(c, d);
                    facade.ProcessMacBytes(e, true);
                    mac = facade.GetMacResult();
                }
                catch (Exception ex)
                {
                    throw new SshException(ex);
                }
                return mac;
            }
        }

        public byte[] GetMacResult()
        {
            return this.AsMac().ReadAll();
        }

        /// <summary>
        /// Dispatch follows the same order as hashing, but both FIPS mode and mode 1 use CngHmac.
        /// In mode 1 the id and the new CngHmac are assigned before the support check, so a throw
        /// there leaves the instance switched to them. The key is handed over only at the end,
        /// through WriteNamed.
        /// </summary>
        public void StartHmac(string c, byte[] d)
        {
            string text = c.ToLower(CultureInfo.InvariantCulture);
            this.ValidateMacName(text);
            this.algorithm = CryptoFacade.GetMacId(text);
            if (CryptoFacade.IsFipsMode())
            {
                this.implementation = new CngHmac();
            }
            else if (CryptoFacade.IsWindowsPlatform())
            {
                this.implementation = new CngHmac();
                // GetHashId does not recognise HMAC names, so the probe falls through to GetMacId,
                // which lowercases and strips dashes. "HMAC-SHA256" becomes "hmacsha256", which is
                // id 48.
                if (!CryptoFacade.IsHashSupportedNatively(c))
                {
                    throw new CryptographicException("Could not create HMAC algorithm: \"" + c + "\" is not supported in platform implementations.");
                }
            }
            else if (CryptoFacade.IsAlternatePlatform())
            {
                this.implementation = new ManagedHmac();
            }
            else if (CryptoFacade.IsHashSupportedNatively(text))
            {
                this.implementation = new CngHmac();
            }
            else
            {
                this.implementation = new ManagedHmac();
            }
            // Receives the name as the caller wrote it, not the lowercased copy, together with the
            // key d.
            this.AsMac().WriteNamed(c, d);
        }

        public void ProcessMacBytes(byte[] c, bool d)
        {
            this.ProcessMacRange(c, 0, c.Length, d);
        }

        /// <summary>
        /// d is the offset and e the count; m is forwarded unchanged to WriteBlock.
        /// </summary>
        public void ProcessMacRange(byte[] c, int d, int e, bool m)
        {
            this.AsMac().WriteBlock(c, d, e, m);
        }

        /// <summary>
        /// Reads the stored id, so it gives -1 for an instance that is not an HMAC, including an
        /// uninitialized one.
        /// </summary>
        public int GetMacSize()
        {
            return CryptoFacade.GetMacSizeById(this.algorithm);
        }

        /// <summary>
        /// FIPS mode accepts only 46 (sha1), 48 (sha256), 51 (sha384) and 50 (sha512). An unknown
        /// name and a FIPS rejection throw with the same message.
        /// </summary>
        private void ValidateMacName(string c)
        {
            int num = CryptoFacade.GetMacId(c);
            if (num == -1)
            {
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + c + "\" not supported.");
            }
            if (CryptoFacade.IsFipsMode() && num != 46 && num != 48 && num != 51 && num != 50)
            {
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + c + "\" not supported.");
            }
        }

        /// <summary>
        /// HMAC output bytes per id. Note that 50 is sha512 (64) and 51 is sha384 (48), the reverse
        /// of their name order.
        /// </summary>
        public static int GetMacSizeById(int c)
        {
            int result;
            switch (c)
            {
                case 46:
                    result = 20;
                    break;
                case 47:
                    result = 16;
                    break;
                case 48:
                    result = 32;
                    break;
                case 49:
                    result = 28;
                    break;
                case 50:
                    result = 64;
                    break;
                case 51:
                    result = 48;
                    break;
                case 52:
                    result = 20;
                    break;
                default:
                    result = -1;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Uses an empty name.
        /// </summary>
        public void InitRsaFromHandle(IntPtr c)
        {
            this.InitRsaFromHandleNamed(c, "");
        }

        /// <summary>
        /// Always uses CngRsa, whatever the FIPS or platform mode, and loads it from the native
        /// handle c together with name d.
        /// </summary>
        public void InitRsaFromHandleNamed(IntPtr c, string d)
        {
            this.implementation = new CngRsa();
            this.algorithm = 17;
            ((CngRsa)this.implementation).G(c, d);
        }

        /// <summary>
        /// In FIPS mode or mode 1, CngRsa is used only on Windows when P and Q are present and
        /// either DP or DQ is missing or InverseQ is missing. A complete private key, or a public
        /// key with no P, goes to FipsRsa. Every other mode uses ManagedRsa. The parameters are
        /// imported through H(c) after the choice is made.
        /// </summary>
        public void InitRsaFromParameters(RSAParameters c)
        {
            this.algorithm = 17;
            if (CryptoFacade.IsFipsMode() || CryptoFacade.IsWindowsPlatform())
            {
                if (SessionBase.IsWindows() && c.P != null && c.Q != null && (!(c.DP != null && c.DQ != null) || c.InverseQ == null))
                {
                    this.implementation = new CngRsa();
                }
                else
                {
                    this.implementation = new FipsRsa();
                }
            }
            else
            {
                this.implementation = new ManagedRsa();
            }
            this.AsRsa().H(c);
        }

        /// <summary>
        /// In FIPS mode this requires a modulus of at least 2048 bits and a hash name that
        /// CheckRsaHashAllowed accepts. PSS (e) or any hash other than SHA1 also needs a CngRsa,
        /// which EnsurePlatformRsa can provide only on Windows. For example, a 2048-bit key signing
        /// with SHA256 on FipsRsa off Windows throws. Outside FIPS mode all arguments go straight
        /// to p.
        /// </summary>
        public byte[] SignRsa(byte[] c, string d, bool e, string m, int n)
        {
            if (CryptoFacade.IsFipsMode())
            {
                // Measured with the rounding of GetRsaKeySize, so a modulus whose top byte is zero
                // is not counted short.
                int num = this.GetRsaKeyBits();
                if (num < 2048)
                {
                    throw new CryptographicException("RSA error: Could not generate signature: FIPS mode requires that the RSA modulus size for signature generation must be 2048 bits or more, but the size is only " + num.ToString() + " bits.");
                }
                CryptoFacade.CheckRsaHashAllowed(d);
                // A null d passes CheckRsaHashAllowed but throws at ToUpper here.
                if (e || !d.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
                {
                    if (!this.EnsurePlatformRsa())
                    {
                        if (e)
                        {
                            throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
                        }
                        throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
                    }
                }
            }
            return this.AsRsa().p(c, d, e, m, n);
        }

        /// <summary>
        /// Requests a non-PSS check, passing e for both the hash name and the second name argument,
        /// -1 for the size argument and true for the last flag.
        /// </summary>
        public bool VerifyRsa(byte[] c, byte[] d, string e)
        {
            return this.VerifyRsaFull(c, d, e, false, e, -1, true);
        }

        /// <summary>
        /// Applies the same FIPS gate as SignRsa, except for the key-size test, then forwards every
        /// argument to O.
        /// </summary>
        public bool VerifyRsaFull(byte[] c, byte[] d, string e, bool m, string n, int p, bool w)
        {
            if (CryptoFacade.IsFipsMode())
            {
                CryptoFacade.CheckRsaHashAllowed(e);
                if (m || !e.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
                {
                    if (!this.EnsurePlatformRsa())
                    {
                        if (m)
                        {
                            throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
                        }
                        throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
                    }
                }
            }
            return this.AsRsa().O(c, d, e, m, n, p, w);
        }

        /// <summary>
        /// Skips leading zero bytes of the modulus, then rounds the remaining byte count up to a
        /// multiple of 8 bytes and converts it to bits. For example, 257 bytes with one leading
        /// zero leave 256, and (256+7)/8*8*8 = 2048; a 255-byte modulus also gives 2048. A null
        /// Modulus throws.
        /// </summary>
        public static int GetRsaKeySize(RSAParameters c)
        {
            int num = c.Modulus.Length;
            for (int index = 0; index < num; index++)
            {
                if (c.Modulus[index] != 0)
                {
                    num -= index;
                    break;
                }
            }
            return (num + 7) / 8 * 8 * 8;
        }

        /// <summary>
        /// Reads the key parameters back from the implementation through H() and sizes their
        /// modulus.
        /// </summary>
        public int GetRsaKeyBits()
        {
            return CryptoFacade.GetRsaKeySize(this.AsRsa().H());
        }

        /// <summary>
        /// Swaps the current implementation for a CngRsa loaded with the same parameters, so the
        /// switch lasts for later calls on this instance. It returns true if the implementation is
        /// already CngRsa, and false off Windows, where nothing is changed.
        /// </summary>
        private bool EnsurePlatformRsa()
        {
            bool result;
            if (this.implementation is CngRsa)
            {
                result = true;
            }
            else if (SessionBase.IsWindows())
            {
                CngRsa platformRsa = new CngRsa();
                platformRsa.H(this.AsRsa().H());
                this.implementation = platformRsa;
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// FIPS mode and mode 1 generate through FipsRsa, every other mode through ManagedRsa; c is
        /// passed to i unchanged.
        /// </summary>
        public static RSAParameters GenerateRsaParameters(int c)
        {
            RSAParameters result;
            if (CryptoFacade.IsFipsMode() || CryptoFacade.IsWindowsPlatform())
            {
                FipsRsa fipsRsa = new FipsRsa();
                result = fipsRsa.i(c);
            }
            else
            {
                ManagedRsa managedRsa = new ManagedRsa();
                result = managedRsa.i(c);
            }
            return result;
        }

        /// <summary>
        /// Null and empty names are accepted without checks. Any other name is compared in upper
        /// case against SHA1, SHA256, SHA384, SHA512 and RAW. In this class it is called only on
        /// FIPS paths.
        /// </summary>
        public static void CheckRsaHashAllowed(string c)
        {
            if (c == null)
            {
                return;
            }
            if (c.Length != 0)
            {
                c = c.ToUpper(CultureInfo.InvariantCulture);
                if (!c.Equals("SHA1") && !c.Equals("SHA256") && !c.Equals("SHA384") && !c.Equals("SHA512") && !c.Equals("RAW"))
                {
                    throw new CryptographicException("RSA error: The hash algorithm is not supported in FIPS mode: " + c);
                }
            }
        }

        /// <summary>
        /// FIPS mode and mode 1 use CngDsa, others ManagedDsa; the parameters are imported after
        /// the choice.
        /// </summary>
        public void InitDsaFromParameters(DSAParameters c)
        {
            this.algorithm = 18;
            if (CryptoFacade.IsFipsMode() || CryptoFacade.IsWindowsPlatform())
            {
                this.implementation = new CngDsa();
            }
            else
            {
                this.implementation = new ManagedDsa();
            }
            this.AsDsa().ImportParameters(c);
        }

        /// <summary>
        /// In FIPS mode, signing needs a key size of exactly 2048 or 3072 as measured by
        /// GetDsaKeySize. Outside FIPS mode no size is checked.
        /// </summary>
        public byte[] SignDsa(byte[] c, string d, int e)
        {
            if (CryptoFacade.IsFipsMode() && this.GetDsaKeySize() != 2048 && this.GetDsaKeySize() != 3072)
            {
                throw new CryptographicException("DSA error: Could not generate signature: FIPS mode requires that the DSA key size for signature generation must be 2048 or 3072 bits, but the size is " + this.GetDsaKeySize().ToString() + " bits.");
            }
            return this.AsDsa().SignData(c, d, e);
        }

        /// <summary>
        /// FIPS verification additionally accepts 1024-bit keys. Note the argument order passed to
        /// VerifyData: c, d, e.
        /// </summary>
        public bool VerifyDsa(byte[] c, byte[] d, string e)
        {
            if (CryptoFacade.IsFipsMode() && this.GetDsaKeySize() != 1024 && this.GetDsaKeySize() != 2048 && this.GetDsaKeySize() != 3072)
            {
                throw new CryptographicException("DSA error: Could not verify signature: FIPS mode requires that the DSA key size for signature verification must be 1024, 2048 or 3072 bits, but the size is " + this.GetDsaKeySize().ToString() + " bits.");
            }
            return this.AsDsa().VerifyData(c, d, e);
        }

        /// <summary>
        /// Adds 8 bits to the bit length of P, then rounds down to a multiple of 64. For example, a
        /// 256-byte P gives 2056, then 2048; 257 bytes give 2064, still 2048; 128 bytes give 1024.
        /// </summary>
        public int GetDsaKeySize()
        {
            checked
            {
                return (AsDsa().ExportParameters().P.Length * 8 + 8) / 64 * 64;
            }
        }

        /// <summary>
        /// The generator class follows the same mode test as InitDsaFromParameters; c goes to
        /// GenerateParameters unchanged.
        /// </summary>
        public static DSAParameters GenerateDsaParameters(int c)
        {
            checked
            {
                DSAParameters result;
                if (CryptoFacade.IsFipsMode() || CryptoFacade.IsWindowsPlatform())
                {
                    CngDsa cngDsa = new CngDsa();
                    result = cngDsa.GenerateParameters(c);
                }
                else
                {
                    ManagedDsa managedDsa = new ManagedDsa();
                    result = managedDsa.GenerateParameters(c);
                }
                return result;
            }
        }

        /// <summary>
        /// Uses an empty name.
        /// </summary>
        public void InitEdDsaFromHandle(IntPtr c)
        {
            this.InitEdDsaFromHandleNamed(c, "");
        }

        /// <summary>
        /// Always uses CngEdDsa, whatever the mode, and loads it from the handle c together with
        /// name d.
        /// </summary>
        public void InitEdDsaFromHandleNamed(IntPtr c, string d)
        {
            this.implementation = new CngEdDsa();
            this.algorithm = 22;
            ((CngEdDsa)this.implementation).R(c, d);
        }

        /// <summary>
        /// FIPS mode and mode 1 use CngEdDsa, except that FIPS mode throws when c.RR() is true.
        /// Other modes use ManagedEdDsa. The id is set before that check, so a throw leaves id 22
        /// with the previous implementation.
        /// </summary>
        public void InitEdDsaFromKey(EdDsaKey c)
        {
            this.algorithm = 22;
            if (CryptoFacade.IsFipsMode() || CryptoFacade.IsWindowsPlatform())
            {
                if (CryptoFacade.IsFipsMode() && c.RR())
                {
                    throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
                }
                this.implementation = new CngEdDsa();
            }
            else
            {
                this.implementation = new ManagedEdDsa();
            }
            // Loads the key into the chosen implementation.
            this.AsEdDsa().T(c);
        }

        /// <summary>
        /// Uses 0 as the value for B.
        /// </summary>
        public byte[] SignEdDsa(byte[] c)
        {
            return this.SignEdDsaWithContext(c, 0);
        }

        /// <summary>
        /// B must run before q, because the value set by B applies to the q call that produces the
        /// signature.
        /// </summary>
        public byte[] SignEdDsaWithContext(byte[] c, int d)
        {
            this.AsEdDsa().B(d);
            return this.AsEdDsa().q(c);
        }

        /// <summary>
        /// Two-argument F overload; the message-based pair below uses other overloads.
        /// </summary>
        public bool VerifyEdDsa(byte[] c, byte[] d)
        {
            return this.AsEdDsa().F(c, d);
        }

        /// <summary>
        /// Passes false and an empty array to the full form.
        /// </summary>
        public byte[] SignEdDsaMessage(byte[] c)
        {
            return this.SignEdDsaFull(c, false, new byte[0]);
        }

        public byte[] SignEdDsaFull(byte[] c, bool d, byte[] e)
        {
            return this.AsEdDsa().T(c, d, e);
        }

        /// <summary>
        /// Passes false and an empty array to the full form.
        /// </summary>
        public bool VerifyEdDsaMessage(byte[] c, byte[] d)
        {
            return this.VerifyEdDsaFull(c, d, false, new byte[0]);
        }

        public bool VerifyEdDsaFull(byte[] c, byte[] d, bool e, byte[] m)
        {
            return this.AsEdDsa().F(c, d, e, m);
        }

        /// <summary>
        /// c is loaded as this side's key and d is passed to the five-argument F with 99 and three
        /// empty arrays. Only CryptographicException is wrapped in SshException; other exceptions
        /// reach the caller unchanged.
        /// </summary>
        public static byte[] DeriveEdDsaSecret(EdDsaKey c, EdDsaKey d)
        {
            checked
            {
                byte[] result;
                try
                {
                    CryptoFacade facade = new CryptoFacade();
                    facade.InitEdDsaFromKey(c);
                    result = facade.DeriveEdDsaSecretFull(d, 99, new byte[0], new byte[0], new byte[0]);
                }
                catch (CryptographicException ex)
                {
                    throw new SshException(ex);
                }
                return result;
            }
        }

        public byte[] DeriveEdDsaSecretFull(EdDsaKey c, int d, byte[] e, byte[] m, byte[] n)
        {
            return this.AsEdDsa().F(c, d, e, m, n);
        }

        /// <summary>
        /// FIPS mode rejects values 3 and 4 of c. Other values in FIPS mode, and every value in
        /// mode 1, go to CngEdDsa; other modes use ManagedEdDsa.
        /// </summary>
        public static EdDsaKey GenerateEdDsaKey(int c)
        {
            EdDsaKey result;
            if (CryptoFacade.IsFipsMode() || CryptoFacade.IsWindowsPlatform())
            {
                if (CryptoFacade.IsFipsMode() && (c == 3 || c == 4))
                {
                    throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
                }
                CngEdDsa cngEdDsa = new CngEdDsa();
                result = cngEdDsa.p(c);
            }
            else
            {
                ManagedEdDsa managedEdDsa = new ManagedEdDsa();
                result = managedEdDsa.p(c);
            }
            return result;
        }

        /// <summary>
        /// Uses an empty options string, so none of the option substrings can match.
        /// </summary>
        public void InitSymmetric(string c, byte[] d, byte[] e, bool m, CipherMode n, PaddingMode p)
        {
            this.InitSymmetricFull(c, d, e, m, n, p, "");
        }

        /// <summary>
        /// c is the name, d the key and e the IV, whose lengths are validated. m, n and p are
        /// forwarded, and w is an options string searched for plain, case-sensitive substrings.
        /// FIPS mode uses CngAes. Mode 1 rejects the skip-tag option, requires
        /// IsSymmetricSupported, then lets ManagedAes.w choose between ManagedAes and CngAesCbc.
        /// Mode 2 and the skip-tag option use ManagedSymmetric. Otherwise a supported cipher takes
        /// the same ManagedAes.w choice and anything else falls back to ManagedSymmetric. A null d
        /// or e throws at .Length.
        /// </summary>
        public void InitSymmetricFull(string c, byte[] d, byte[] e, bool m, CipherMode n, PaddingMode p, string w)
        {
            string text = c.ToLower(CultureInfo.InvariantCulture);
            // Validation runs before the id or implementation changes, so a rejected request
            // leaves the instance as it was.
            this.ValidateSymmetric(text, d.Length, e.Length, n, p, w);
            this.algorithm = CryptoFacade.GetSymmetricId(text);
            if (CryptoFacade.IsFipsMode())
            {
                this.implementation = new CngAes();
            }
            else if (CryptoFacade.IsWindowsPlatform())
            {
                if (w.Contains("AESGCMSkipVerifyAuthTag=true"))
                {
                    throw new CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in platform implementations.");
                }
                if (!CryptoFacade.IsSymmetricSupported(c, d.Length, e.Length, n, p, w))
                {
                    throw new CryptographicException("Could not create symmetric algorithm: \"" + c + "\" is not supported in platform implementations.");
                }
                if (!ManagedAes.w(text, n))
                {
                    this.implementation = new CngAesCbc();
                }
                else
                {
                    this.implementation = new ManagedAes();
                }
            }
            else if (CryptoFacade.IsAlternatePlatform())
            {
                this.implementation = new ManagedSymmetric();
            }
            else if (w.Contains("AESGCMSkipVerifyAuthTag=true"))
            {
                this.implementation = new ManagedSymmetric();
            }
            else if (CryptoFacade.IsSymmetricSupported(text, d.Length, e.Length, n, p, w))
            {
                if (!ManagedAes.w(text, n))
                {
                    this.implementation = new CngAesCbc();
                }
                else
                {
                    this.implementation = new ManagedAes();
                }
            }
            else
            {
                this.implementation = new ManagedSymmetric();
            }
            // The implementation receives the lowercased name and every caller argument, options
            // included.
            this.AsCipher().T(text, d, e, m, n, p, w);
        }

        /// <summary>
        /// Forwards to E: c is the buffer, d and e are passed on, and so is the flag m.
        /// </summary>
        public byte[] EncryptSymmetric(byte[] c, int d, int e, bool m)
        {
            return this.AsCipher().E(c, d, e, m);
        }

        /// <summary>
        /// Forwards to c with the same argument order as EncryptSymmetric.
        /// </summary>
        public byte[] DecryptSymmetric(byte[] c, int d, int e, bool m)
        {
            return this.AsCipher().c(c, d, e, m);
        }

        /// <summary>
        /// Passes false for the flag.
        /// </summary>
        public void SetIv(byte[] c, int d, byte[] e)
        {
            this.SetIvFull(c, d, e, false);
        }

        /// <summary>
        /// Only CngAes with id 15 (aes-gcm) enforces a 12-byte IV here; every other combination
        /// forwards c without a length check.
        /// </summary>
        public void SetIvFull(byte[] c, int d, byte[] e, bool m)
        {
            if (this.AsCipher() is CngAes && this.algorithm == 15 && c.Length != 12)
            {
                throw new CryptographicException("Invalid IV size: Windows CNG requires that the IV size for AES-GCM must be 96 bits.");
            }
            this.AsCipher().n(c, d, e, m);
        }

        /// <summary>
        /// Forwards to Y.
        /// </summary>
        public byte[] TransformBytes(byte[] c, int d, int e, bool m)
        {
            return this.AsCipher().Y(c, d, e, m);
        }

        /// <summary>
        /// Forwards to A.
        /// </summary>
        public byte[] TransformBytesAlt(byte[] c, int d, int e, bool m)
        {
            return this.AsCipher().A(c, d, e, m);
        }

        /// <summary>
        /// Unknown names throw, and DES (id 1) needs AllowsDesCipher. In FIPS mode: the skip-tag
        /// option is refused; only id 0 (aes, aes-ccm, aes-ocb), 15 (aes-gcm), and 2 (3des) when
        /// AllowsCfbFallback holds are accepted; CTS and OFB are refused in every case.
        /// </summary>
        private void ValidateSymmetric(string c, int d, int e, CipherMode m, PaddingMode n, string p)
        {
            bool w = p.Contains("AESGCMSkipVerifyAuthTag=true");
            int num = CryptoFacade.GetSymmetricId(c);
            if (num == -1)
            {
                throw new CryptographicException("Could not create symmetric algorithm: \"" + c + "\" not supported.");
            }
            if (num == 1 && !CryptoFacade.AllowsDesCipher())
            {
                throw new CryptographicException("DES is deprecated.");
            }
            if (CryptoFacade.IsFipsMode())
            {
                if (w)
                {
                    throw new CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in FIPS compliance mode.");
                }
                // In FIPS mode AllowsCfbFallback reduces to SessionBase.allow3Des, so "3des" or
                // "tripledes" pass only when that flag is set.
                if (num != 0 && num != 15 && (num != 2 || !CryptoFacade.AllowsCfbFallback()))
                {
                    throw new CryptographicException("Symmetric algorithm \"" + c + "\" is not supported in FIPS compliance mode.");
                }
                if (m == CipherMode.CTS)
                {
                    throw new CryptographicException("CipherMode CTS is not supported in FIPS compliance mode.");
                }
                // This check comes before the general OFB rejection only so the 8-bit feedback
                // case gets its own message; both cases throw.
                if (m == CipherMode.OFB && p.Contains("FeedbackSize=8"))
                {
                    throw new CryptographicException("CipherMode 8OFB is not supported in FIPS compliance mode.");
                }
                if (m == CipherMode.OFB)
                {
                    throw new CryptographicException("CipherMode OFB is not supported in .NET FIPS compliance mode.");
                }
            }
        }

        /// <summary>
        /// FIPS mode and mode 1 delegate to DhKeyAgreement.GenerateKeyPair. Otherwise element 0 is
        /// built from e/8 random bytes and element 1 is c.s(element 0, d). Integer division
        /// truncates: e = 2048 gives 256 bytes, e = 1023 gives 127.
        /// </summary>
        public static BigNum[] CreateBigNumberArray(BigNum c, BigNum d, int e)
        {
            BigNum[] result;
            checked
            {
                if (CryptoFacade.IsFipsMode() || CryptoFacade.IsWindowsPlatform())
                {
                    result = DhKeyAgreement.GenerateKeyPair(c, d, e);
                }
                else
                {
                    BigNum[] array = new BigNum[2];
                    array[0] = new BigNum(1, CryptoFacade.GetRandomBytes(e / 8));
                    array[1] = c.s(array[0], d);
                    result = array;
                }
            }
            return result;
        }

        /// <summary>
        /// FIPS mode and mode 1 pass all four values to DhKeyAgreement.DeriveSecret and wrap the
        /// returned bytes. The other path computes c.s(d, e).
        /// </summary>
        public static BigNum ComputeBigNumber(BigNum c, BigNum d, BigNum e, BigNum m)
        {
            BigNum result;
            if (CryptoFacade.IsFipsMode() || CryptoFacade.IsWindowsPlatform())
            {
                result = new BigNum(1, DhKeyAgreement.DeriveSecret(c, d, e, m));
            }
            else
            {
                result = c.s(d, e);
            }
            return result;
        }

        /// <summary>
        /// Does nothing for a null array or a zero count. A whole-array request fills c directly. A
        /// partial request fills a temporary buffer and copies it to offset d.
        /// </summary>
        public void FillRandom(byte[] c, int d, int e)
        {
            checked
            {
                if (c != null && e != 0)
                {
                    if (d == 0 && e == c.Length)
                    {
                        // Every byte is filled straight from the generator, zero included.
                        this.AsRng().GetBytes(c);
                    }
                    else
                    {
                        // Clamps the count to the space after d. For example, with a length of 10,
                        // d = 4 and e = 8, the count becomes 6 and c[4] to c[9] are filled. An
                        // offset past the end makes the count negative, and the allocation below
                        // then throws OverflowException.
                        e = Math.Min(e, c.Length - d);
                        byte[] array = new byte[e];
                        this.AsRng().GetBytes(array);
                        Array.Copy(array, 0, c, d, e);
                    }
                }
            }
        }

        /// <summary>
        /// The id is set to 54 before the name is examined. "hash_drbg" in any letter case selects
        /// HashDrbgGenerator, and its construction failure is swallowed. Any other name, "rng"
        /// included, uses RandomNumberGenerator.Create().
        /// </summary>
        public void InitRng(string c)
        {
            this.algorithm = 54;
            string a = c.ToLower(CultureInfo.InvariantCulture);
            if (a.Equals("hash_drbg"))
            {
                if (CryptoFacade.IsFipsMode())
                {
                    throw new SshException("Hash_DRBG is not supported in FIPS mode.");
                }
                try
                {
                    this.implementation = new HashDrbgGenerator();
                }
                catch (CryptographicException)
                {
                }
            }
            else
            {
                this.implementation = RandomNumberGenerator.Create();
            }
        }

        /// <summary>
        /// A zero count returns an empty array; a negative count throws OverflowException at
        /// allocation.
        /// </summary>
        public static byte[] GetRandomBytes(int c)
        {
            checked
            {
                byte[] array = new byte[c];
                CryptoFacade.FillRandomBytes(array, 0, c);
                return array;
            }
        }

        /// <summary>
        /// Chooses a shared instance: drbgRng when SessionBase.rngAlgorithm is 2 (refused in FIPS
        /// mode), otherwise fipsRng in FIPS mode and sharedRng elsewhere. Each one is initialized
        /// on its first use and reused afterwards.
        /// </summary>
        public static void FillRandomBytes(byte[] c, int d, int e)
        {
            checked
            {
                if (SessionBase.rngAlgorithm == 2)
                {
                    if (CryptoFacade.IsFipsMode())
                    {
                        throw new SshException("Hash_DRBG is not supported in FIPS mode.");
                    }
                    if (drbgRng.IsUninitialized())
                    {
                        drbgRng.InitRng("hash_drbg");
                    }
                    drbgRng.FillRandom(c, d, e);
                }
                else
                {
                    if (CryptoFacade.IsFipsMode())
                    {
                        if (fipsRng.IsUninitialized())
                        {
                            fipsRng.InitRng("rng");
                        }
                        fipsRng.FillRandom(c, d, e);
                    }
                    else
                    {
                        if (CryptoFacade.sharedRng.IsUninitialized())
                        {
                            CryptoFacade.sharedRng.InitRng("rng");
                        }
                        CryptoFacade.sharedRng.FillRandom(c, d, e);
                    }
                }
            }
        }

        /// <summary>
        /// Packs four random bytes big-endian into an int, then clears the sign bit, so the result
        /// lies in 0 to int.MaxValue. For example, bytes 80 00 00 01 (hex) form 0x80000001, which
        /// masks to 1. The shift is not overflow-checked, and adding a byte to a shifted value
        /// never overflows, so the checked block does not throw.
        /// </summary>
        public static int NextRandomInt()
        {
            checked
            {
                byte[] array = CryptoFacade.GetRandomBytes(4);
                int num = 0;
                int num2 = 0;
                while (num2 < 4)
                {
                    num = (num << 8) + ((int)array[num2] & 255);
                    num2++;
                }
                return num & int.MaxValue;
            }
        }

        /// <summary>
        /// Returns a value in 0 to c-1 for positive c. When c is a power of two (c &amp; (c-1) is
        /// 0), the high bits of the 31-bit sample are scaled: c = 8 and num = int.MaxValue give
        /// 8*2147483647 &gt;&gt; 31 = 7. Otherwise a modulo is taken with rejection, as in the loop
        /// below. For c = 1 or c = 0 the scaling branch returns 0.
        /// </summary>
        public static int NextRandomBounded(int c)
        {
            int num = CryptoFacade.NextRandomInt();
            int num2 = c - 1;
            if ((c & num2) == 0)
            {
                num = (int)((long)c * (long)num >> 31);
            }
            else
            {
                // The loop redraws while candidate - remainder + (c-1) wraps negative, which
                // happens only for samples in the final partial block of c. For example, with c =
                // 3, candidate int.MaxValue has remainder 1, and 2147483646 + 2 overflows, so it
                // is redrawn. This method is not inside a checked block, so the sum wraps instead
                // of throwing.
                for (int candidate = num; candidate - (num = candidate % c) + num2 < 0; candidate = CryptoFacade.NextRandomInt())
                {
                }
            }
            return num;
        }

        /// <summary>
        /// c is uppercased before use as the hash name, and e is the salt. FIPS mode requires a
        /// salt of at least 16 bytes. FIPS mode and mode 1 work only on Windows, through
        /// CngPbkdf2.a, which receives n as is. Other modes use the managed deriver, which receives
        /// n*8.
        /// </summary>
        public static byte[] DerivePbkdf2Key(string c, byte[] d, byte[] e, int m, int n)
        {
            string text = c.ToUpper(CultureInfo.InvariantCulture);
            byte[] result;
            checked
            {
                if (CryptoFacade.IsFipsMode() || CryptoFacade.IsWindowsPlatform())
                {
                    if (CryptoFacade.IsFipsMode() && e.Length < 16)
                    {
                        throw new CryptographicException("Salt too short. FIPS mode requires that salt must be at least 16 bytes (128 bits), but the salt is only " + e.Length.ToString() + " bytes.");
                    }
                    if (SessionBase.IsWindows())
                    {
                        result = CngPbkdf2.a(m, text, d, e, n);
                    }
                    else
                    {
                        throw new CryptographicException("FIPS compliant PBKDF2 is supported for Windows only.");
                    }
                }
                else
                {
                    // The setters run in this order before a() produces the result; d, m and e go
                    // to J, X and M.
                    Pbkdf2Managed dn = new Pbkdf2Managed();
                    dn.S(text);
                    dn.b(n * 8);
                    dn.J(d);
                    dn.X(m);
                    dn.M(e);
                    result = dn.a();
                }
            }
            return result;
        }

        /// <summary>
        /// Passes empty arrays for the last two inputs.
        /// </summary>
        public static byte[] DeriveArgon2Key(int c, byte[] d, byte[] e, int m, int n, int p, int w)
        {
            return CryptoFacade.DeriveArgon2KeyFull(c, d, e, m, n, p, w, new byte[0], new byte[0]);
        }

        /// <summary>
        /// Refused in FIPS mode and in mode 1. The remaining values go to the engine's setters,
        /// then G processes all of d from offset 0.
        /// </summary>
        public static byte[] DeriveArgon2KeyFull(int c, byte[] d, byte[] e, int m, int n, int p, int w, byte[] @as, byte[] bd)
        {
            if (CryptoFacade.IsFipsMode())
            {
                throw new CryptographicException("Argon2 is not supported in FIPS mode.");
            }
            if (CryptoFacade.IsWindowsPlatform())
            {
                throw new CryptographicException("Argon2 is not supported in this implementation.");
            }
            Argon2Engine engine = new Argon2Engine();
            engine.W(c);
            engine.L(m);
            engine.o(n);
            engine.S(p);
            engine.V(w);
            engine.I(e);
            engine.f(@as);
            engine.y(bd);
            return engine.G(d, 0, d.Length);
        }

        /// <summary>
        /// The checks run in the order shown and the first StringUtil.Ao match decides between 0, 1
        /// and 2. A name matching none of them throws.
        /// </summary>
        public static int ParseArgon2Type(string c)
        {
            if (StringUtil.Ao(c, "Argon2d"))
            {
                return 0;
            }
            if (StringUtil.Ao(c, "Argon2i"))
            {
                return 1;
            }
            if (StringUtil.Ao(c, "Argon2id"))
            {
                return 2;
            }
            throw new CryptographicException("Unsupported Argon2 type.");
        }

        /// <summary>
        /// Reads the result from an instance started by StartUmac.
        /// </summary>
        public byte[] GetUmacResult()
        {
            return this.AsUmac().GetTag();
        }

        /// <summary>
        /// Refused in FIPS mode and in mode 1. An instance already at id 53 keeps its UmacAlgorithm
        /// and only re-initializes it with c and d; any other instance gets a new one.
        /// </summary>
        public void StartUmac(byte[] c, int d)
        {
            if (!CryptoFacade.AllowsUmacNonFips())
            {
                throw new CryptographicException("UMAC is not supported in " + (CryptoFacade.IsFipsMode() ? "FIPS mode." : "this implementation."));
            }
            if (this.GetState() != 53)
            {
                this.implementation = new UmacAlgorithm();
            }
            this.algorithm = 53;
            this.AsUmac().Initialize(c, d);
        }

        /// <summary>
        /// d is the offset and e the count.
        /// </summary>
        public void ProcessUmac(byte[] c, int d, int e)
        {
            this.AsUmac().Update(c, d, e);
        }

        /// <summary>
        /// Forwards c to SetNonce.
        /// </summary>
        public void ProcessUmacFinal(byte[] c)
        {
            this.AsUmac().SetNonce(c);
        }

        /// <summary>
        /// Looks the name up as a hash id first, then as an HMAC id, and probes CngHash.Q or
        /// CngHmac.a at most once per id, caching the answer in nativeSupport. The probe runs while
        /// the lock is held, so concurrent first calls wait for a single probe. A name matching
        /// neither list throws SshException.
        /// </summary>
        public static bool IsHashSupportedNatively(string c)
        {
            int num = CryptoFacade.GetHashId(c);
            bool result;
            if (num != -1)
            {
                lock (CryptoFacade.nativeSupport)
                {
                    if (CryptoFacade.nativeSupport[num] == 0)
                    {
                        CryptoFacade.nativeSupport[num] = (CngHash.Q(c) ? ((byte)1) : ((byte)2));
                    }
                    result = (CryptoFacade.nativeSupport[num] == 1);
                }
                return result;
            }
            num = CryptoFacade.GetMacId(c);
            if (num != -1)
            {
                lock (CryptoFacade.nativeSupport)
                {
                    if (CryptoFacade.nativeSupport[num] == 0)
                    {
                        CryptoFacade.nativeSupport[num] = (CngHmac.a(c) ? ((byte)1) : ((byte)2));
                    }
                    result = (CryptoFacade.nativeSupport[num] == 1);
                }
                return result;
            }
            throw new SshException(c + " is not supported.");
        }

        /// <summary>
        /// Unknown names throw SshException. Otherwise the cipher counts as supported if
        /// ManagedAes.w accepts it or the CNG check does. e, the IV length as InitSymmetricFull
        /// passes it, is what that check compares against 12 for aes-gcm.
        /// </summary>
        public static bool IsSymmetricSupported(string c, int d, int e, CipherMode m, PaddingMode n, string p)
        {
            int num = CryptoFacade.GetSymmetricId(c);
            bool result;
            if (num != -1)
            {
                result = (ManagedAes.w(c, m) || CryptoFacade.IsCngSymmetricSupported(c, e, m, p));
            }
            else
            {
                throw new SshException(c + " is not supported.");
            }
            return result;
        }

        /// <summary>
        /// aes-ccm and aes-ocb are never supported, even though they share id 0 with aes, and
        /// nothing is supported off Windows. aes-gcm needs a 12-byte length. Plain aes accepts ECB,
        /// CBC and (CipherMode)6, and CFB only with the FeedbackSize=8 option or when
        /// FeatureFlags.ahm is set.
        /// </summary>
        private static bool IsCngSymmetricSupported(string c, int d, CipherMode e, string m)
        {
            if (c.Equals("aes-ccm", StringComparison.OrdinalIgnoreCase) || c.Equals("aes-ocb", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            int num = CryptoFacade.GetSymmetricId(c);
            if (SessionBase.IsWindows())
            {
                if (num == 15 && d == 12)
                {
                    return true;
                }
                if (num == 0)
                {
                    if (e == CipherMode.ECB || e == CipherMode.CBC || e == (CipherMode)6)
                    {
                        return true;
                    }
                    if (e == CipherMode.CFB)
                    {
                        if (m.Contains("FeedbackSize=8"))
                        {
                            return true;
                        }
                        return FeatureFlags.ahm;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True whenever FIPS mode is off, regardless of platform mode.
        /// </summary>
        public static bool AllowsManagedOnly()
        {
            return !CryptoFacade.IsFipsMode();
        }

        /// <summary>
        /// False in FIPS mode and in mode 1.
        /// </summary>
        public static bool AllowsPlatformNonFips()
        {
            return !CryptoFacade.IsFipsMode() && !CryptoFacade.IsWindowsPlatform();
        }

        public static bool AllowsRsaNonFips()
        {
            return !CryptoFacade.IsFipsMode() && !CryptoFacade.IsWindowsPlatform();
        }

        public static bool AllowsDsaNonFips()
        {
            return !CryptoFacade.IsFipsMode();
        }

        public static bool AllowsEdDsaNonFips()
        {
            return !CryptoFacade.IsFipsMode();
        }

        public static bool AllowsSymmetricNonFips()
        {
            return !CryptoFacade.IsFipsMode() && !CryptoFacade.IsWindowsPlatform();
        }

        /// <summary>
        /// Read by ValidateSymmetric to admit DES.
        /// </summary>
        public static bool AllowsDesCipher()
        {
            return SessionBase.allowWeakAlgorithms;
        }

        /// <summary>
        /// Outside FIPS mode this is always true; inside it, it follows SessionBase.allow3Des.
        /// </summary>
        public static bool AllowsCfbFallback()
        {
            return !CryptoFacade.IsFipsMode() || SessionBase.allow3Des;
        }

        public static bool AllowsRngNonFips()
        {
            return !CryptoFacade.IsFipsMode();
        }

        /// <summary>
        /// StartUmac refuses to run when this is false.
        /// </summary>
        public static bool AllowsUmacNonFips()
        {
            return !CryptoFacade.IsFipsMode() && !CryptoFacade.IsWindowsPlatform();
        }

        /// <summary>
        /// Lowercases its input itself, so callers may pass any letter case. Most names accept both
        /// a dashed and an undashed spelling, and keccak, shake, md2, md4, md5sha1 and blake2b must
        /// be spelled exactly. Unknown names give -1.
        /// </summary>
        private static int GetHashId(string c)
        {
            string text = c.ToLower(CultureInfo.InvariantCulture);
            checked
            {
                int result;
                if (text.Equals("sha1") || text.Equals("sha-1"))
                {
                    result = 23;
                }
                else if (text.Equals("md5"))
                {
                    result = 24;
                }
                else if (text.Equals("sha256") || text.Equals("sha-256"))
                {
                    result = 25;
                }
                else if (text.Equals("sha224") || text.Equals("sha-224"))
                {
                    result = 26;
                }
                else if (text.Equals("sha512") || text.Equals("sha-512"))
                {
                    result = 27;
                }
                else if (text.Equals("sha512/224") || text.Equals("sha-512/224"))
                {
                    result = 28;
                }
                else if (text.Equals("sha512/256") || text.Equals("sha-512/256"))
                {
                    result = 29;
                }
                else if (text.Equals("sha384") || text.Equals("sha-384"))
                {
                    result = 30;
                }
                else if (text.Equals("sha3_224") || text.Equals("sha3-224"))
                {
                    result = 35;
                }
                else if (text.Equals("sha3_256") || text.Equals("sha3-256"))
                {
                    result = 36;
                }
                else if (text.Equals("sha3_384") || text.Equals("sha3-384"))
                {
                    result = 37;
                }
                else if (text.Equals("sha3_512") || text.Equals("sha3-512"))
                {
                    result = 38;
                }
                else if (text.Equals("keccak224"))
                {
                    result = 41;
                }
                else if (text.Equals("keccak256"))
                {
                    result = 42;
                }
                else if (text.Equals("keccak384"))
                {
                    result = 43;
                }
                else if (text.Equals("keccak512"))
                {
                    result = 44;
                }
                else if (text.Equals("shake128"))
                {
                    result = 39;
                }
                else if (text.Equals("shake256"))
                {
                    result = 40;
                }
                else if (text.Equals("md4"))
                {
                    result = 32;
                }
                else if (text.Equals("md2"))
                {
                    result = 33;
                }
                else if (text.Equals("md5sha1"))
                {
                    result = 34;
                }
                else if (text.Equals("blake2b"))
                {
                    result = 45;
                }
                else if (text.Equals("ripemd160") || text.Equals("ripemd-160") || text.Equals("md160"))
                {
                    result = 31;
                }
                else
                {
                    result = -1;
                }
                return result;
            }
        }

        /// <summary>
        /// Removes every dash after lowercasing, so "HMAC-SHA-256" and "hmacsha256" both give 48.
        /// Unknown names give -1.
        /// </summary>
        private static int GetMacId(string c)
        {
            checked
            {
                string input = c.ToLower(CultureInfo.InvariantCulture).Replace("-", "");
                int result;
                if (input.Equals("hmacsha1"))
                {
                    result = 46;
                }
                else if (input.Equals("hmacmd5"))
                {
                    result = 47;
                }
                else if (input.Equals("hmacsha256"))
                {
                    result = 48;
                }
                else if (input.Equals("hmacsha224"))
                {
                    result = 49;
                }
                else if (input.Equals("hmacsha384"))
                {
                    result = 51;
                }
                else if (input.Equals("hmacsha512"))
                {
                    result = 50;
                }
                else if (input.Equals("hmacripemd160"))
                {
                    result = 52;
                }
                else
                {
                    result = -1;
                }
                return result;
            }
        }

        /// <summary>
        /// aes-ccm and aes-ocb map to the same id 0 as aes, while aes-gcm has its own id 15. Names
        /// must match exactly, so "aes-256-cbc" gives -1.
        /// </summary>
        private static int GetSymmetricId(string c)
        {
            string text = c.ToLower(CultureInfo.InvariantCulture);
            checked
            {
                int result;
                if (text.Equals("aes") || text.Equals("aes-ccm") || text.Equals("aes-ocb"))
                {
                    result = 0;
                }
                else if (text.Equals("3des") || text.Equals("tripledes"))
                {
                    result = 2;
                }
                else if (text.Equals("des"))
                {
                    result = 1;
                }
                else if (text.Equals("rc2"))
                {
                    result = 8;
                }
                else if (text.Equals("cast5") || text.Equals("cast128"))
                {
                    result = 3;
                }
                else if (text.Equals("blowfish"))
                {
                    result = 4;
                }
                else if (text.Equals("twofish"))
                {
                    result = 5;
                }
                else if (text.Equals("idea"))
                {
                    result = 6;
                }
                else if (text.Equals("rc4") || text.Equals("arcfour"))
                {
                    result = 7;
                }
                else if (text.Equals("tea"))
                {
                    result = 9;
                }
                else if (text.Equals("xtea") || text.Equals("blocktea"))
                {
                    result = 10;
                }
                else if (text.Equals("xxtea") || text.Equals("correctedblocktea"))
                {
                    result = 11;
                }
                else if (text.Equals("rijndael"))
                {
                    result = 12;
                }
                else if (text.Equals("chacha20"))
                {
                    result = 13;
                }
                else if (text.Equals("salsa20"))
                {
                    result = 14;
                }
                else if (text.Equals("aes-gcm"))
                {
                    result = 15;
                }
                else if (text.Equals("chacha20-poly1305"))
                {
                    result = 16;
                }
                else
                {
                    result = -1;
                }
                return result;
            }
        }

        /// <summary>
        /// Inverse of GetSymmetricId, returning the first spelling for each id; an unknown id gives
        /// an empty name.
        /// </summary>
        private static string GetSymmetricName(int c)
        {
            string result;
            if (c == 0)
            {
                result = "aes";
            }
            else if (c == 2)
            {
                result = "3des";
            }
            else if (c == 1)
            {
                result = "des";
            }
            else if (c == 8)
            {
                result = "rc2";
            }
            else if (c == 3)
            {
                result = "cast5";
            }
            else if (c == 4)
            {
                result = "blowfish";
            }
            else if (c == 5)
            {
                result = "twofish";
            }
            else if (c == 6)
            {
                result = "idea";
            }
            else if (c == 7)
            {
                result = "rc4";
            }
            else if (c == 9)
            {
                result = "tea";
            }
            else if (c == 10)
            {
                result = "xtea";
            }
            else if (c == 11)
            {
                result = "xxtea";
            }
            else if (c == 12)
            {
                result = "rijndael";
            }
            else if (c == 13)
            {
                result = "chacha20";
            }
            else if (c == 14)
            {
                result = "salsa20";
            }
            else if (c == 15)
            {
                result = "aes-gcm";
            }
            else if (c == 16)
            {
                result = "chacha20-poly1305";
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Goes through the canonical name, so an unknown id ends as -1 from
        /// GetSymmetricKeySizeByName.
        /// </summary>
        public static int GetSymmetricKeySizeById(int c)
        {
            return CryptoFacade.GetSymmetricKeySizeByName(CryptoFacade.GetSymmetricName(c));
        }

        /// <summary>
        /// Accepts the same spellings as GetSymmetricId. For example, "aes-ccm" gives 128 and
        /// "chacha20" gives 512; an unknown name gives -1.
        /// </summary>
        public static int GetSymmetricKeySizeByName(string c)
        {
            string text = c.ToLower(CultureInfo.InvariantCulture);
            int result;
            if (text.Equals("aes") || text.Equals("aes-ccm") || text.Equals("aes-ocb"))
            {
                result = 128;
            }
            else if (text.Equals("3des") || text.Equals("tripledes"))
            {
                result = 64;
            }
            else if (text.Equals("des"))
            {
                result = 64;
            }
            else if (text.Equals("rc2"))
            {
                result = 64;
            }
            else if (text.Equals("cast5") || text.Equals("cast128"))
            {
                result = 64;
            }
            else if (text.Equals("blowfish"))
            {
                result = 64;
            }
            else if (text.Equals("twofish"))
            {
                result = 128;
            }
            else if (text.Equals("idea"))
            {
                result = 64;
            }
            else if (text.Equals("rc4") || text.Equals("arcfour"))
            {
                result = 64;
            }
            else if (text.Equals("tea"))
            {
                result = 64;
            }
            else if (text.Equals("xtea") || text.Equals("blocktea"))
            {
                result = 64;
            }
            else if (text.Equals("xxtea") || text.Equals("correctedblocktea"))
            {
                result = 64;
            }
            else if (text.Equals("rijndael"))
            {
                result = 128;
            }
            else if (text.Equals("chacha20"))
            {
                result = 512;
            }
            else if (text.Equals("salsa20"))
            {
                result = 512;
            }
            else if (text.Equals("aes-gcm"))
            {
                result = 128;
            }
            else if (text.Equals("chacha20-poly1305"))
            {
                result = 128;
            }
            else
            {
                result = -1;
            }
            return result;
        }
    }
    /// <summary>
    /// Keeps two pieces of state: the imported parameters, returned as they were given, and a
    /// DsaKeyGenerator that does the work.
    /// </summary>
    sealed class ManagedDsa : IDsaSigner
    {
        /// <summary>
        /// Replaces the generator with a fresh one loaded through Ow, so no state carries over from
        /// an earlier key; a is stored for ExportParameters.
        /// </summary>
        public void ImportParameters(DSAParameters a)
        {
            this.keyGenerator = new DsaKeyGenerator();
            this.keyGenerator.Ow(a);
            this.parameters = a;
        }

        /// <summary>
        /// Returns the stored copy from the last import, not values read back from the generator.
        /// </summary>
        public DSAParameters ExportParameters()
        {
            return this.parameters;
        }

        /// <summary>
        /// Uses whatever generator is current, which works on a fresh instance thanks to the field
        /// initializer; CryptoFacade.GenerateDsaParameters relies on this.
        /// </summary>
        public DSAParameters GenerateParameters(int a)
        {
            this.keyGenerator.KeySize = a;
            return this.keyGenerator.W(true, false);
        }

        public void Reset()
        {
            this.keyGenerator.g();
        }

        /// <summary>
        /// h(c) must run before A, which takes the data a and the name b.
        /// </summary>
        public byte[] SignData(byte[] a, string b, int c)
        {
            this.keyGenerator.h(c);
            return this.keyGenerator.A(a, b);
        }

        /// <summary>
        /// Reorders the arguments for w: b first, then the name c, then a.
        /// </summary>
        public bool VerifyData(byte[] a, byte[] b, string c)
        {
            return this.keyGenerator.w(b, c, a);
        }

        /// <summary>
        /// Initialized here so GenerateParameters and Reset have a generator even before any
        /// import.
        /// </summary>
        private DsaKeyGenerator keyGenerator = new DsaKeyGenerator();

        private DSAParameters parameters;
    }
}
