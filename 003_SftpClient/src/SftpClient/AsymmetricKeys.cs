/*
 * Holds the key objects that turn raw key parts into usable public and private keys for RSA, DSA,
 * ECDSA and EdDSA, plus a store that reads and writes a PKCS#11 token description.
 * Pkcs11CertificateStore parses a library path and an ASN.1 record of fixed fields into a
 * Hashtable, then builds a KeyParameterStore from the embedded certificate or public key, and that
 * store takes the same Hashtable as its Attributes. The KeyObjectBase subclasses are filled field
 * by field and then validated by LoadKeyData or Initialize, which create the PublicKey and
 * PrivateKey wrappers. KeyParameterStore keeps platform RSA and DSA parameter structs and
 * CipherKey values for the elliptic types, selected by KeyType 1 to 4.
 */
namespace SftpClient {
    using System;
    using System.Collections;
    /// <summary>
    /// Text form of a PKCS#11 token key entry: a first line with the Cryptoki library path, then an
    /// armoured "SECURITY KEY" block holding one ASN.1 sequence of 14 or 15 children. LoadStore and
    /// ExportStore use the same PKCS11_ keys on Properties and the same child order.
    /// </summary>
    internal sealed class Pkcs11CertificateStore {
        /// <summary>
        /// Fills Properties, Certificate and KeyParameters from the text; password is not read. Any
        /// failure, including the EngineExceptions raised inside the try, reaches the caller as
        /// code 202.
        /// </summary>
        public void LoadStore(string text, string password) {
            try {
                // CRLF is replaced before lone CR, so "\r\n" becomes one "\n" rather than two, and
                // the single newline search below works for Windows, old Mac and Unix line
                // endings.
                text = text.Replace("\r\n", "\n").Replace("\r", "\n");
                int lineEnd = text.IndexOf("\n", StringComparison.Ordinal);
                // Without a newline there is no separate library-path line, so the text cannot be
                // split.
                if (lineEnd < 0) {
                    throw new EngineException(202, "Invalid PKCS#11 certificate store: PKCS#11 Cryptoki library missed.");
                }
                // Everything before the first newline is the library path and everything after it
                // is the armoured body, e.g. "lib.so\n-----BEGIN SECURITY KEY-----..." splits at
                // index 6.
                string dllPath = StringHelper.TZ(text, 0, lineEnd);
                string body = StringHelper.TZ(text, lineEnd + 1, text.Length);
                // The label must match the one ExportStore writes, or the armoured block is not
                // found.
                byte[] data = CertEncoder.LA(body, "SECURITY KEY");
                Asn1Codec reader = new Asn1Codec(data);
                reader.DecodeRecursive();
                int count = reader.GetChildCount();
                // Children 0 to 13 are required. A record with fewer children is rejected before
                // any property is set, so Properties is not left half filled by a short record.
                if (count < 14) {
                    throw new EngineException(202, "Invalid PKCS#11 certificate store");
                }
                // Child index and property key are paired in the same order ExportStore writes
                // them, so reordering any of these lines breaks round trips.
                ThreadHelper.e(Properties, "PKCS11_DLL_PATH", dllPath);
                ThreadHelper.e(Properties, "PKCS11_SLOT_ID", reader.GetChild(0).ReadInteger());
                ThreadHelper.e(Properties, "PKCS11_SLOT_DESC", reader.GetChild(1).ReadContent());
                ThreadHelper.e(Properties, "PKCS11_MANUFACTURER_ID", reader.GetChild(2).ReadContent());
                ThreadHelper.e(Properties, "PKCS11_HARDWARE_VERSION", reader.GetChild(3).ReadContent());
                ThreadHelper.e(Properties, "PKCS11_FIRMWARE_VERSION", reader.GetChild(4).ReadContent());
                ThreadHelper.e(Properties, "PKCS11_TOKEN_LABEL", reader.GetChild(5).ReadContent());
                ThreadHelper.e(Properties, "PKCS11_TOKEN_MANUFACTURER_ID", reader.GetChild(6).ReadContent());
                ThreadHelper.e(Properties, "PKCS11_TOKEN_MODEL", reader.GetChild(7).ReadContent());
                ThreadHelper.e(Properties, "PKCS11_SERIAL_NUMBER", reader.GetChild(8).ReadContent());
                // Child 9 carries the public key text; it is kept as a string both for Properties
                // and for the certificate test further down.
                string publicKeyPem = StringHelper.AI(reader.GetChild(9).ReadContent());
                ThreadHelper.e(Properties, "PKCS11_PUBLIC_KEY_PEM", publicKeyPem);
                ThreadHelper.e(Properties, "PKCS11_KEY_ID", reader.GetChild(10).ReadContent());
                ThreadHelper.e(Properties, "PKCS11_CERT_NAME", StringHelper.Af(reader.GetChild(11).ReadContent()));
                // Children 12 and 13 hold the object handles as text, which is converted to a
                // number and kept as ulong, the type ExportStore casts back to.
                ThreadHelper.e(Properties, "PKCS11_PRIVATE_KEY_HANDLE", (ulong)StringHelper.AR(StringHelper.AI(reader.GetChild(12).ReadContent())));
                ThreadHelper.e(Properties, "PKCS11_PUBLIC_KEY_HANDLE", (ulong)StringHelper.AR(StringHelper.AI(reader.GetChild(13).ReadContent())));
                // Child 14, the certificate subject, is optional, so records with exactly 14
                // children are still accepted.
                if (count > 14) {
                    ThreadHelper.e(Properties, "PKCS11_CERT_SUBJECT", reader.GetChild(14).ReadContent());
                }
                // A PEM certificate yields a CertificateHolder whose key parameters are reused.
                // Any other text is treated as a bare public key and loaded into a fresh
                // KeyParameterStore, and Certificate stays null in that case.
                if (publicKeyPem.StartsWith("-----BEGIN CERTIFICATE-----", StringComparison.Ordinal)) {
                    this.Certificate = new CertificateHolder(StringHelper.V(StringHelper.Ay(publicKeyPem), "CERTIFICATE"));
                    KeyParameters = this.Certificate.x;
                } else {
                    KeyParameters = new KeyParameterStore();
                    CertEncoder.LL(KeyParameters, publicKeyPem);
                }
                // The store shares this Hashtable object rather than a copy, so later changes
                // through either reference, including KeyParameterStore.Reset clearing it, affect
                // both.
                KeyParameters.Attributes = Properties;
            }
            catch (Exception ex) {
                // Wraps every failure, including the 202 errors thrown above, in one 202 error
                // that carries the inner message text.
                throw new EngineException(202, "Failed to parse PKCS11 certificate: " + EngineException.e(ex));
            }
        }

        /// <summary>
        /// Rebuilds the text form that LoadStore parses: library path line, then the ASN.1 sequence
        /// armoured as SECURITY KEY. password is not read.
        /// </summary>
        public string ExportStore(string password) {
            string dllPath = (String)ThreadHelper.f(Properties, "PKCS11_DLL_PATH");
            Asn1Codec writer = new Asn1Codec();
            writer.BeginSequence();
            // Writes children 0 to 14 in exactly the index order LoadStore reads them. The casts
            // assume the value types in Properties match those written here (int slot id, byte
            // arrays, strings and ulong handles).
            writer.WriteIntValue((int)ThreadHelper.f(Properties, "PKCS11_SLOT_ID"));
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_SLOT_DESC"));
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_MANUFACTURER_ID"));
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_HARDWARE_VERSION"));
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_FIRMWARE_VERSION"));
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_TOKEN_LABEL"));
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_TOKEN_MANUFACTURER_ID"));
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_TOKEN_MODEL"));
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_SERIAL_NUMBER"));
            writer.WriteOctetString(StringHelper.At((string)ThreadHelper.f(Properties, "PKCS11_PUBLIC_KEY_PEM")));
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_KEY_ID"));
            writer.WriteOctetString(StringHelper.At((string)ThreadHelper.f(Properties, "PKCS11_CERT_NAME")));
            // Handles go back to decimal text before encoding, mirroring the text-to-number
            // conversion LoadStore applies to children 12 and 13.
            writer.WriteOctetString(StringHelper.At(((ulong)ThreadHelper.f(Properties, "PKCS11_PRIVATE_KEY_HANDLE")).ToString()));
            writer.WriteOctetString(StringHelper.At(((ulong)ThreadHelper.f(Properties, "PKCS11_PUBLIC_KEY_HANDLE")).ToString()));
            // The subject is written as a fifteenth child, so the output always has more than 14
            // children when LoadStore reads it back.
            writer.WriteOctetString((byte[])ThreadHelper.f(Properties, "PKCS11_CERT_SUBJECT"));
            writer.EndSequence();
            // A "\n" separates the path from the armour, matching the first-newline split in
            // LoadStore.
            return dllPath + "\n-----BEGIN SECURITY KEY-----\n" + StringHelper.f(writer.EncodeToBytes()) + "\n-----END SECURITY KEY-----";
        }
        /// <summary>
        /// Set by LoadStore only when child 9 holds a PEM certificate; otherwise it stays null.
        /// </summary>
        public CertificateHolder Certificate = null;
        /// <summary>
        /// Either the certificate's key parameters or a store built from the bare public key; null
        /// until LoadStore succeeds.
        /// </summary>
        public KeyParameterStore KeyParameters = null;
        public Hashtable Properties = new Hashtable();
        public Pkcs11CertificateStore() {
        }
    }

    /// <summary>
    /// Common holder for a validated key pair. Subclasses set KeyType in their constructor or
    /// initializer and fill PublicKey and PrivateKey when their key parts are loaded, and either
    /// may stay null when only one half was supplied.
    /// </summary>
    internal abstract class KeyObjectBase {
        public abstract int GetKeySize();
        public IValueReaderBase GetPrivateKey() {
            return (PrivateKey);
        }

        public IValueWriterBase GetPublicKey() {
            return (PublicKey);
        }

        public int GetKeyType() {
            return KeyType;
        }

        /// <summary>
        /// A non-empty provider name selects the two-argument factory lookup; null or "" falls back
        /// to the lookup by algorithm name alone.
        /// </summary>
        protected internal static AsymmetricKeyFactory CreateProvider(string algorithm, string provider) {
            if (provider != null && (provider).Length > 0) {
                return AsymmetricKeyFactory.h(algorithm, provider);
            }
            return AsymmetricKeyFactory.e(algorithm);
        }
        /// <summary>
        /// Null until the subclass loader builds a private key; stays null for public-only data.
        /// </summary>
        protected internal IValueReaderBase PrivateKey = null;
        protected internal IValueWriterBase PublicKey = null;
        /// <summary>
        /// 0 means unset; the subclasses use 1 for RSA, 2 for DSA, 3 for EC and 4 for EdDSA, the
        /// same numbering KeyParameterStore.KeyType uses.
        /// </summary>
        protected internal int KeyType = 0;
        protected KeyObjectBase() {
        }
    }

    /// <summary>
    /// RSA key parts, set directly by callers and then turned into factory key objects by
    /// LoadKeyData. KeyType is 1.
    /// </summary>
    internal sealed class RsaKeyObject : KeyObjectBase {
        public ValueItem Modulus = null;
        public ValueItem PublicExponent = null;
        public ValueItem PrivateExponent = null;
        public ValueItem Prime1 = null;
        public ValueItem Prime2 = null;
        public ValueItem Exponent1 = null;
        public ValueItem Exponent2 = null;
        public ValueItem Coefficient = null;
        public RsaKeyObject() {
            KeyType = 1;
        }

        /// <summary>
        /// Needs Modulus and at least one exponent. The public key is built when PublicExponent is
        /// present; the private key is built in CRT form when the public exponent and both primes
        /// are known, otherwise from modulus and private exponent alone.
        /// </summary>
        public void LoadKeyData(string provider) {
            if (this.Modulus == null) {
                string message = "RSA key data contained no modulus.";
                throw new EngineException((280), message);
            }
            // Modulus alone cannot form either key, so at least one exponent must be present.
            if (PublicExponent == null && PrivateExponent == null) {
                string message = "RSA key data contained no public or private values.";
                throw new EngineException((280), message);
            }
            try {
                AsymmetricKeyFactory factory = KeyObjectBase.CreateProvider("RSA", provider);
                if (PublicExponent != null) {
                    PublicKey = factory.dl(new RsaPublicKeyParameters(this.Modulus, PublicExponent));
                }
                if (PrivateExponent != null) {
                    // The CRT form also needs the public exponent and both primes. Missing
                    // Exponent1, Exponent2 and Coefficient are then derived from PrivateExponent
                    // and the primes and written back to the fields, so they stay set after the
                    // call.
                    if (PublicExponent != null && Prime1 != null && Prime2 != null) {
                        if (Exponent1 == null) {
                            Exponent1 = PrivateExponent.V(Prime1.D(ValueItem.iri));
                        }
                        if (Exponent2 == null) {
                            Exponent2 = PrivateExponent.V(Prime2.D(ValueItem.iri));
                        }
                        if (Coefficient == null) {
                            Coefficient = Prime2.N(Prime1);
                        }
                        this.PrivateKey = factory.dv(new RsaPrivateCrtParameters(this.Modulus, PublicExponent, PrivateExponent, Prime1, Prime2, Exponent1, Exponent2, Coefficient));
                    } else {
                        // Fallback when the primes or public exponent are absent: a private key
                        // from modulus and private exponent only.
                        this.PrivateKey = factory.dv(new RsaPrivateKeyNoCrt(this.Modulus, PrivateExponent));
                    }
                }
            } catch (Exception) {
                string message = "Could not validate RSA key data.";
                // Any factory or arithmetic failure is reported as this single 280 error; the
                // original exception is dropped.
                throw new EngineException((280), message);
            }
        }

        /// <summary>
        /// Size comes from the modulus; 0 when no modulus has been set.
        /// </summary>
        public override int GetKeySize() {
            return (this.Modulus != null ? this.Modulus.L() : 0);
        }
    }

    /// <summary>
    /// DSA domain parameters and key values, turned into factory keys by LoadKeyData. KeyType is 2.
    /// </summary>
    internal sealed class DsaKeyObject : KeyObjectBase {
        public ValueItem PrivateValue = null;
        public ValueItem Prime = null;
        public ValueItem SubgroupOrder = null;
        public ValueItem Generator = null;
        public ValueItem PublicValue = null;
        public DsaKeyObject() {
            KeyType = 2;
        }

        public void LoadKeyData(string provider) {
            // All three domain values are needed for both the public and the private key.
            if (Prime == null || SubgroupOrder == null || Generator == null) {
                string message = "DSA key data is missing one or more parameters.";
                throw new EngineException((280), message);
            }
            if (PublicValue == null && PrivateValue == null) {
                string message = "DSA key data contained no public or private values.";
                throw new EngineException((280), message);
            }
            // With only the private value known, the public value is derived from Generator,
            // PrivateValue and Prime before the factory is called, so a private-only load ends
            // with both PublicKey and PrivateKey set. This derivation runs outside the try, so its
            // failures are not turned into the 280 error below.
            if (PublicValue == null) {
                PublicValue = Generator.o(PrivateValue, Prime);
            }
            try {
                AsymmetricKeyFactory factory = KeyObjectBase.CreateProvider("DSA", provider);
                if (PublicValue != null) {
                    PublicKey = factory.dl(new DsaPublicKeyParameters(PublicValue, Prime, SubgroupOrder, Generator));
                }
                if (PrivateValue != null) {
                    this.PrivateKey = factory.dv(new DsaPrivateKeyParameters2(PrivateValue, Prime, SubgroupOrder, Generator));
                }
            } catch (Exception) {
                // Factory failures are reported as one 280 error; the original exception is
                // dropped.
                string message = "Could not validate DSA key data.";
                throw new EngineException((280), message);
            }
        }

        /// <summary>
        /// Size follows the prime P; 0 when it is unset.
        /// </summary>
        public override int GetKeySize() {
            return (Prime != null ? Prime.L() : 0);
        }
    }

    /// <summary>
    /// Guards the EdDSA algorithm number: only 3, 4, 5 and 6 are accepted, and any other value
    /// throws at construction, so a held instance always carries one of them.
    /// </summary>
    internal sealed class EdCurveId {
        private int algorithm;
        public EdCurveId(int value) {
            if (!(value == 3 || value == 4 || value == 5 || value == 6)) {
                throw new EngineException(280, "Invalid EdDSA algorithm.");
            }
            algorithm = (value);
        }

        public int GetAlgorithm() {
            return (algorithm);
        }
    }

    /// <summary>
    /// EdDSA key built from raw public and private byte arrays. Unlike the other key objects,
    /// KeyType is set in Initialize rather than the constructor.
    /// </summary>
    internal sealed class EdDsaKeyObject : KeyObjectBase {
        public int Algorithm;
        public byte[] PublicKeyData;
        public byte[] PrivateKeyData;
        public string CurveName;
        /// <summary>
        /// Leaves KeyType at 0 and both keys null until fields are set and Initialize is called.
        /// </summary>
        public EdDsaKeyObject() {
        }

        /// <summary>
        /// Stores the inputs and validates them at once through Initialize, so a bad algorithm or
        /// empty data throws from the constructor.
        /// </summary>
        public EdDsaKeyObject(int algorithm, byte[] publicKeyData, byte[] privateKeyData, string curveName, string provider) {
            this.Algorithm = algorithm;
            PublicKeyData = publicKeyData;
            this.PrivateKeyData = privateKeyData;
            CurveName = curveName;
            Initialize(provider);
        }

        /// <summary>
        /// Prefers the public key's size; falls back to the private key and returns 0 when neither
        /// exists.
        /// </summary>
        public override int GetKeySize() {
            if (PublicKey != null) {
                return (((EdDsaPublicKey)(PublicKey)).GetKeySize());
            } else if (this.PrivateKey != null) {
                return (((EdDsaPrivateKey)(this.PrivateKey)).GetKeySize());
            }
            return (0);
        }

        /// <summary>
        /// Requires at least one of the two byte arrays. The private key is also given the public
        /// bytes, which may be null.
        /// </summary>
        public void Initialize(string provider) {
            if (this.PrivateKeyData == null && PublicKeyData == null) {
                throw new EngineException("EdDsa key data contained no public or private values.");
            }
            base.KeyType = 4;
            // Created before the try, so an invalid Algorithm surfaces as "Invalid EdDSA
            // algorithm." rather than the generic validation error.
            EdCurveId curveId = new EdCurveId(this.Algorithm);
            try {
                if (PublicKeyData != null) {
                    PublicKey = new EdDsaPublicKey(PublicKeyData, curveId);
                }
                if (this.PrivateKeyData != null) {
                    this.PrivateKey = new EdDsaPrivateKey(this.PrivateKeyData, (PublicKeyData), CurveName, curveId);
                }
            } catch (Exception) {
                throw new EngineException((280), "Could not validate EdDSA key data.");
            }
        }

        public static string GetOid(int algorithm) {
            switch (algorithm) {
            case 3:
                {
                    return ("1.3.101.112");
                }

            case 4:
                {
                    return ("1.3.101.113");
                }

            default:
                {
                    return ("");
                }
            }
        }
    }

    /// <summary>
    /// Elliptic curve key given as a curve id, public point coordinates and an optional private
    /// scalar. LoadKeyData resolves the curve and builds EcPublicKey and EcPrivateKey2. KeyType is
    /// 3.
    /// </summary>
    internal sealed class EcKeyObject : KeyObjectBase {
        public ValueItem PublicX = null;
        public ValueItem PublicY = null;
        public ValueItem PrivateScalar = null;
        /// <summary>
        /// -1 marks "no curve set"; LoadKeyData rejects it and GetKeySize returns 0 for it.
        /// </summary>
        public int CurveId = -1;
        public EcKeyObject() {
            KeyType = 3;
        }

        /// <summary>
        /// Needs a curve id and either both public coordinates or the private scalar. The private
        /// key is built even when the point is absent and then holds null coordinates.
        /// </summary>
        public void LoadKeyData(string provider) {
            string curveName;
            EcDomainParameters domain;
            if (this.CurveId == -1) {
                string message = "EC key data contained no EC parameter.";
                throw new EngineException((280), message);
            }
            // A single coordinate without the other does not count as a public key, e.g. PublicX
            // set, PublicY null and no scalar is rejected.
            if ((this.PublicX == null || PublicY == null) && PrivateScalar == null) {
                string message = "EC key data contained no public or private values.";
                throw new EngineException((280), message);
            }
            try {
                // Curve name and domain parameters are both derived from CurveId; an unsupported
                // curve throws here and is reported as the generic 280 error below.
                curveName = CipherKey.dR(CurveId);
                domain = ToCurve(CurveId);
                // The public key is built only when both coordinates are present.
                if (this.PublicX != null && PublicY != null) {
                    PublicKey = new EcPublicKey(this.PublicX, PublicY, domain, curveName);
                }
                if (PrivateScalar != null) {
                    this.PrivateKey = new EcPrivateKey2(PrivateScalar, PublicX, PublicY, domain, curveName);
                }
            } catch (Exception) {
                string message = "Could not validate EC key data.";
                throw new EngineException((280), message);
            }
        }

        /// <summary>
        /// Delegates to CipherKey by curve id; 0 when no curve is set.
        /// </summary>
        public override int GetKeySize() {
            if (this.CurveId != -1) {
                return (CipherKey.dm(this.CurveId));
            }
            return (0);
        }

        /// <summary>
        /// Same as BuildCurveParameters but turns the CryptographicException for an unknown curve
        /// into a 280 EngineException carrying the same message.
        /// </summary>
        public static EcDomainParameters ToCurve(int curveId) {
            try {
                return (BuildCurveParameters(curveId));
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new EngineException((280), ex.Message);
            }
        }

        /// <summary>
        /// Looks up the stored curve constants by table index and builds the prime field, the curve
        /// coefficients, the generator point and the order from them. A lookup that yields null
        /// throws "Unsupported EC curve."
        /// </summary>
        public static EcDomainParameters BuildCurveParameters(int curveId) {
            int index = CipherKey.dn(curveId);
            EcCurveInfo info = EcCurveInfo.J(index);
            if (info == null) {
                throw new System.Security.Cryptography.CryptographicException("Error decoding key: Unsupported EC curve.");
            }
            EllipticCurve curve = new EllipticCurve(new PrimeField(new ValueItem(1, info.h)), new ValueItem(1, info.e), new ValueItem(1, info.x), null);
            return (new EcDomainParameters(curve, new AffinePoint(new ValueItem(1, info.T), new ValueItem(1, info.ivu)), new ValueItem(1, info.q), info.m));
        }

        public static int GetCurveIdByName(string name) {
            return (CipherKey.dl(name));
        }

        /// <summary>
        /// Ids 0, 1 and 2 map straight to nistp256, nistp384 and nistp521, -1 returns null, and any
        /// other id is resolved through CipherKey.
        /// </summary>
        public static string GetCurveName(int curveId) {
            if (curveId == -1) {
                return null;
            } else if (curveId == 0) {
                return "nistp256";
            } else if (curveId == 1) {
                return "nistp384";
            } else if (curveId == 2) {
                return "nistp521";
            }
            return (CipherKey.dG(curveId));
        }

        /// <summary>
        /// Reverse of BuildCurveParameters: converts each value of the domain back to bytes, wraps
        /// them with the seed in an EcCurveInfo, asks it for its table index and maps that index to
        /// a curve id. A null domain returns -1, the unset marker.
        /// </summary>
        public static int GetCurveIdOf(EcDomainParameters domain) {
            if (domain == null) {
                return (-1);
            } else {
                PrimeField field = (PrimeField)domain.GetCurve().GetField();
                // The cast assumes the domain was built over a PrimeField, as BuildCurveParameters
                // does; other field types throw InvalidCastException.
                EcCurveInfo info = new EcCurveInfo(ToBytesOrNull(field.GetPrime()), ToBytesOrNull(domain.GetCurve().GetCoefficientA()), ToBytesOrNull(domain.GetCurve().GetCoefficientB()), ToBytesOrNull(domain.GetGenerator().GetX()), ToBytesOrNull(domain.GetGenerator().GetY()), ToBytesOrNull(domain.GetOrder()), domain.GetCurve().GetSeed());
                int index = info.y();
                return (CipherKey.dY(index));
            }
        }

        /// <summary>
        /// Lets optional curve values pass through as null instead of failing on conversion.
        /// </summary>
        protected internal static byte[] ToBytesOrNull(ValueItem value) {
            if (value == null) {
                return null;
            }
            return (value.W());
        }
    }

    /// <summary>
    /// Public EC key held as an affine point with its domain and curve name; GetBytes produces the
    /// encoded public key structure.
    /// </summary>
    internal sealed class EcPublicKey : IBlockSetSource, IValueWriterBase, IBytesProvider, IBlockSource {
        private AffinePoint point;
        private EcDomainParameters domain;
        private string curveName;
        public EcPublicKey(ValueItem x, ValueItem y, EcDomainParameters domainParameters, string name) {
            this.point = new AffinePoint(x, y);
            this.domain = domainParameters;
            curveName = name;
        }

        public AffinePoint GetPublicPoint() {
            return (this.point);
        }

        /// <summary>
        /// Sets up a CipherKey for the curve name, stores both coordinates sized by it, encodes the
        /// point and wraps it with the curve name in EcPublicKeyInfo2. The curve name, not the
        /// domain, decides the encoding.
        /// </summary>
        public byte[] GetBytes() {
            CipherKey key = new CipherKey();
            key.dH(curveName);
            key.iux = CipherKey.S(this.point.GetX().W(), key.z());
            key.iuy = CipherKey.S(this.point.GetY().W(), key.z());
            byte[] encodedPoint = key.dB(false);
            EcPublicKeyInfo2 info = new EcPublicKeyInfo2();
            info.CurveOid = curveName;
            info.PublicPoint = encodedPoint;
            byte[] result = info.GetEncoded();
            return (result);
        }

        public EcDomainParameters GetCurve() {
            return (this.domain);
        }

        /// <summary>
        /// Equal when both coordinates and the curve name match; the domain parameters are not
        /// compared.
        /// </summary>
        public override bool Equals(object other) {
            if (!(other is EcPublicKey)) {
                return false;
            }
            EcPublicKey key = (EcPublicKey)other;
            return this.point.GetX().Equals(key.point.GetX()) && this.point.GetY().Equals(key.point.GetY()) && curveName.Equals(key.curveName);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Private EC key holding the scalar, the public coordinates and the curve; GetBytes writes all
    /// three into one encoded structure.
    /// </summary>
    internal sealed class EcPrivateKey2 : IStorageReader, IValueReaderBase, IBytesProvider, IBlockSource {
        private EcDomainParameters domain;
        private string curveName;
        protected internal ValueItem PrivateScalar = null;
        protected internal ValueItem PublicX = null;
        protected internal ValueItem PublicY = null;
        public EcPrivateKey2(ValueItem privateScalar, ValueItem publicX, ValueItem publicY, EcDomainParameters domainParameters, string name) {
            this.PrivateScalar = privateScalar;
            PublicX = publicX;
            this.PublicY = publicY;
            domain = domainParameters;
            curveName = name;
        }

        public ValueItem GetPrivateScalar() {
            return (this.PrivateScalar);
        }

        /// <summary>
        /// Mirrors EcPublicKey.GetBytes, with the private scalar added to the CipherKey before
        /// encoding. PublicX and PublicY are converted too, so they must be set for this to
        /// complete.
        /// </summary>
        public byte[] GetBytes() {
            EcSubjectKey subjectKey = new EcSubjectKey();
            subjectKey.Parameters = new CipherKey();
            subjectKey.Parameters.dH(curveName);
            subjectKey.Parameters.x = CipherKey.S(this.PrivateScalar.W(), subjectKey.Parameters.z());
            subjectKey.Parameters.iux = CipherKey.S(PublicX.W(), subjectKey.Parameters.z());
            subjectKey.Parameters.iuy = CipherKey.S(this.PublicY.W(), subjectKey.Parameters.z());
            byte[] result = subjectKey.GetEncoded();
            return (result);
        }

        public EcDomainParameters GetCurve() {
            return (domain);
        }
    }

    /// <summary>
    /// Raw EdDSA public key bytes tagged with their EdCurveId; GetBytes wraps them with the
    /// algorithm OID.
    /// </summary>
    internal sealed class EdDsaPublicKey : IValueWriterBase, IBytesProvider {
        private byte[] keyData;
        private EdCurveId algorithm;
        public EdDsaPublicKey(byte[] data, EdCurveId curveId) {
            this.algorithm = curveId;
            keyData = data;
        }

        /// <summary>
        /// Bits are the byte count times 8, e.g. 32 bytes give 256; null data gives 0.
        /// </summary>
        public int GetKeySize() {
            return (keyData == null ? 0 : keyData.Length * 8);
        }

        /// <summary>
        /// For algorithms 5 and 6 GetOid returns an empty string, which is written as the OID here.
        /// </summary>
        public byte[] GetBytes() {
            AlgorithmOidAndBits info = new AlgorithmOidAndBits();
            info.AlgorithmOid = EdDsaKeyObject.GetOid(this.algorithm.GetAlgorithm());
            info.KeyBits = keyData;
            return (info.GetEncoded());
        }

        public EdCurveId GetAlgorithm() {
            return (this.algorithm);
        }

        public byte[] GetKeyData() {
            return (keyData);
        }

        /// <summary>
        /// Compares only the key bytes; the algorithm is not part of equality.
        /// </summary>
        public override bool Equals(object other) {
            if (!(other is EdDsaPublicKey)) {
                return false;
            }
            EdDsaPublicKey key = (EdDsaPublicKey)other;
            return BufferUtil.N(GetKeyData(), key.GetKeyData());
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Raw EdDSA private key bytes plus the optional public bytes and curve name; GetBytes encodes
    /// the private bytes with the OID and passes the public bytes as Parameters.
    /// </summary>
    internal sealed class EdDsaPrivateKey : IValueReaderBase, IBytesProvider {
        private byte[] keyData;
        private byte[] publicKeyData;
        private string curveName;
        private EdCurveId algorithm;
        public EdDsaPrivateKey(byte[] data, byte[] publicData, string name, EdCurveId curveId) {
            algorithm = curveId;
            this.keyData = data;
            publicKeyData = publicData;
            curveName = name;
        }

        public int GetKeySize() {
            return (this.keyData == null ? 0 : this.keyData.Length * 8);
        }

        /// <summary>
        /// publicKeyData may be null when the key object was created from private bytes only.
        /// </summary>
        public byte[] GetBytes() {
            EcKeyDetails details = new EcKeyDetails();
            details.Oid = EdDsaKeyObject.GetOid(algorithm.GetAlgorithm());
            details.KeyBytes = this.keyData;
            details.Parameters = publicKeyData;
            return (details.GetEncoded());
        }

        public byte[] GetKeyData() {
            return (this.keyData);
        }

        public EdCurveId GetAlgorithm() {
            return (algorithm);
        }
    }

    /// <summary>
    /// Parameter bag for one key of the type in KeyType (1 RSA, 2 DSA, 3 ECDSA, 4 EdDSA, 0 none).
    /// Only the member matching KeyType is read by the export, size and comparison methods; the
    /// others are left as fresh empty values by Reset.
    /// </summary>
    internal sealed class KeyParameterStore {
        public int KeyType;
        public System.Security.Cryptography.RSAParameters RsaParameters = new System.Security.Cryptography.RSAParameters();
        public System.Security.Cryptography.DSAParameters DsaParameters = new System.Security.Cryptography.DSAParameters();
        public CipherKey EcParameters = new CipherKey();
        public CipherKey EdParameters = new CipherKey();
        /// <summary>
        /// May be replaced by a shared Hashtable, as Pkcs11CertificateStore.LoadStore does, so
        /// Reset and the name setters then change that shared table.
        /// </summary>
        public Hashtable Attributes = new Hashtable();
        /// <summary>
        /// Reset leaves KeyType 0, so a new store reports no type and no private parts until a
        /// caller sets it.
        /// </summary>
        public KeyParameterStore() {
            this.Reset();
        }

        /// <summary>
        /// True only when the fields a private key needs are present and non-empty for the current
        /// KeyType; type 0 or an unknown type gives false.
        /// </summary>
        public bool HasPrivateComponents() {
            switch (this.KeyType) {
            case 1:
                {
                    // RSA counts as private with Modulus plus either D, or P, Q, DP and DQ
                    // together. InverseQ is not required here because the export fills it in when
                    // D is present.
                    return ((RsaParameters.Modulus != null) && (RsaParameters.Modulus.Length != 0) && ((RsaParameters.D != null && RsaParameters.D.Length != 0) || ((RsaParameters.P != null) && (RsaParameters.P.Length != 0) && (RsaParameters.Q != null) && (RsaParameters.Q.Length != 0) && (RsaParameters.DP != null) && (RsaParameters.DP.Length != 0) && (RsaParameters.DQ != null) && (RsaParameters.DQ.Length != 0))));
                }

            case 2:
                {
                    // DSA needs every domain value and the private value X; Y may be absent
                    // because the exports derive it.
                    return ((DsaParameters.P != null) && (DsaParameters.P.Length != 0) && (DsaParameters.Q != null) && (DsaParameters.Q.Length != 0) && (DsaParameters.G != null) && (DsaParameters.G.Length != 0) && (DsaParameters.X != null) && (DsaParameters.X.Length != 0));
                }

            case 3:
                {
                    return ((EcParameters.x != null) && (EcParameters.x.Length != 0));
                }

            case 4:
                {
                    return ((EdParameters.P != null) && (EdParameters.P.Length != 0));
                }

            default:
                {
                    return (false);
                }
            }
        }

        public bool IsRsa() {
            return (this.KeyType == 1);
        }

        public bool IsDsa() {
            return (this.KeyType == 2);
        }

        public bool IsEcdsa() {
            return (this.KeyType == 3);
        }

        public bool IsEdDsa() {
            return (this.KeyType == 4);
        }

        /// <summary>
        /// Public export copies only Exponent and Modulus. RSAParameters is a struct, so the result
        /// is a new struct, but its arrays are the same objects as in this store.
        /// </summary>
        public System.Security.Cryptography.RSAParameters ExportRsaPublicParameters() {
            if (this.KeyType == 1) {
                return new System.Security.Cryptography.RSAParameters() {
                        Exponent = this.RsaParameters.Exponent,
                            Modulus = this.RsaParameters.Modulus
                    };
            }
            throw new EngineException(288, "Cannot export RSA parameters from a non-RSA key store.");
        }

        /// <summary>
        /// Requires RSA and private components, copies every field, then lets CompleteRsaParameters
        /// fill DP, DQ and InverseQ when they are missing and D, Exponent, P and Q are all present.
        /// </summary>
        public System.Security.Cryptography.RSAParameters ExportRsaPrivateParameters() {
            if (this.KeyType == 1) {
                if (this.HasPrivateComponents()) {
                    System.Security.Cryptography.RSAParameters result;
                    result = new System.Security.Cryptography.RSAParameters();
                    result.Exponent = this.RsaParameters.Exponent;
                    result.Modulus = this.RsaParameters.Modulus;
                    result.P = this.RsaParameters.P;
                    result.Q = this.RsaParameters.Q;
                    result.DP = this.RsaParameters.DP;
                    result.DQ = this.RsaParameters.DQ;
                    result.InverseQ = this.RsaParameters.InverseQ;
                    result.D = this.RsaParameters.D;
                    // Only the returned copy is completed; RsaParameters itself keeps its missing
                    // fields.
                    result = this.CompleteRsaParameters(result);
                    return (result);
                } else {
                    throw new EngineException(288, "Cannot export RSA private parameters.");
                }
            }
            throw new EngineException(288, "Cannot export RSA parameters from a non-RSA key store.");
        }

        /// <summary>
        /// Copies P, Q and G, and derives Y from X when Y is missing. Unlike the RSA path, the
        /// derived Y is written back into DsaParameters, so this export changes the store.
        /// </summary>
        public System.Security.Cryptography.DSAParameters ExportDsaPublicParameters() {
            if (this.KeyType == 2) {
                System.Security.Cryptography.DSAParameters result;
                result = new System.Security.Cryptography.DSAParameters();
                result.P = this.DsaParameters.P;
                result.Q = this.DsaParameters.Q;
                result.G = this.DsaParameters.G;
                // With neither Y nor X there is nothing to export, and a 280 error is raised
                // rather than the 288 type errors.
                if (this.DsaParameters.Y == null) {
                    if (this.DsaParameters.X != null) {
                        this.DsaParameters = this.CompleteDsaParameters(this.DsaParameters);
                    } else {
                        throw new EngineException(280, "DSA key data contained no public or private values.");
                    }
                }
                result.Y = this.DsaParameters.Y;
                return (result);
            }
            throw new EngineException(288, "Cannot export DSA parameters from a non-DSA key store.");
        }

        /// <summary>
        /// Requires DSA and private components; completes the stored parameters first so Y is
        /// present, then copies P, Q, G, Y and X.
        /// </summary>
        public System.Security.Cryptography.DSAParameters ExportDsaPrivateParameters() {
            if (this.KeyType == 2) {
                if (this.HasPrivateComponents()) {
                    System.Security.Cryptography.DSAParameters result;
                    result = new System.Security.Cryptography.DSAParameters();
                    // Runs even when Y is already set; CompleteDsaParameters then returns the
                    // struct unchanged apart from its checks.
                    this.DsaParameters = this.CompleteDsaParameters(this.DsaParameters);
                    result.P = this.DsaParameters.P;
                    result.Q = this.DsaParameters.Q;
                    result.G = this.DsaParameters.G;
                    result.Y = this.DsaParameters.Y;
                    result.X = this.DsaParameters.X;
                    return (result);
                }
                throw new EngineException(288, "Cannot export DSA private parameters.");
            }
            throw new EngineException(288, "Cannot export DSA parameters from a non-DSA key store.");
        }

        /// <summary>
        /// Copies iva, iuz, iux and iuy into a new CipherKey; the private value x is left out.
        /// </summary>
        public CipherKey ExportEcdsaPublicParameters() {
            if (this.KeyType == 3) {
                CipherKey result = new CipherKey();
                result.iva = this.EcParameters.iva;
                result.iuz = this.EcParameters.iuz;
                result.iux = this.EcParameters.iux;
                result.iuy = this.EcParameters.iuy;
                return (result);
            }
            throw new EngineException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
        }

        /// <summary>
        /// Same fields as the public export plus x, and only when HasPrivateComponents finds x
        /// non-empty.
        /// </summary>
        public CipherKey ExportEcdsaPrivateParameters() {
            if (this.KeyType == 3) {
                if (this.HasPrivateComponents()) {
                    CipherKey result = new CipherKey();
                    result.iva = this.EcParameters.iva;
                    result.iuz = this.EcParameters.iuz;
                    result.iux = this.EcParameters.iux;
                    result.iuy = this.EcParameters.iuy;
                    result.x = this.EcParameters.x;
                    return (result);
                }
                throw new EngineException(288, "Cannot export ECDSA private parameters.");
            }
            throw new EngineException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
        }

        /// <summary>
        /// Export depends on the check EdParameters makes, not on HasPrivateComponents; it copies
        /// iva, iuz and G.
        /// </summary>
        public CipherKey ExportEdDsaPublicParameters() {
            if (this.KeyType == 4) {
                if (this.EdParameters.e()) {
                    CipherKey result = new CipherKey();
                    result.iva = this.EdParameters.iva;
                    result.iuz = this.EdParameters.iuz;
                    result.G = this.EdParameters.G;
                    return (result);
                }
                throw new EngineException(288, "Cannot export EdDSA public parameters.");
            }
            throw new EngineException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
        }

        /// <summary>
        /// Adds P to the public fields, guarded by a different check on EdParameters than the
        /// public export.
        /// </summary>
        public CipherKey ExportEdDsaPrivateParameters() {
            if (this.KeyType == 4) {
                if (this.EdParameters.k()) {
                    CipherKey result = new CipherKey();
                    result.iva = this.EdParameters.iva;
                    result.iuz = this.EdParameters.iuz;
                    result.G = this.EdParameters.G;
                    result.P = this.EdParameters.P;
                    return (result);
                }
                throw new EngineException(288, "Cannot export EdDSA private parameters.");
            }
            throw new EngineException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
        }

        /// <summary>
        /// RSA and DSA sizes round the byte length to the nearest multiple of 8 bytes before
        /// converting to bits: 256 bytes give (260/8)*64 = 2048, a 257-byte modulus with a leading
        /// zero also gives 2048, and 251 bytes give 31*64 = 1984. The elliptic types ask their
        /// CipherKey.
        /// </summary>
        public int GetKeySize() {
            if (this.IsRsa()) {
                return (((this.RsaParameters.Modulus.Length + 4) / 8) * 8 * 8);
            } else if (this.IsDsa()) {
                return (((this.DsaParameters.P.Length + 4) / 8) * 8 * 8);
            } else if (this.IsEcdsa()) {
                return (this.EcParameters.dj());
            } else if (this.IsEdDsa()) {
                return (this.EdParameters.dj());
            } else {
                return (0);
            }
        }

        /// <summary>
        /// Makes a public-only copy of the same type through the public exports. Attributes are not
        /// copied, and for DSA the export may fill Y into this store, or throw when neither Y nor X
        /// is present.
        /// </summary>
        public KeyParameterStore Duplicate() {
            KeyParameterStore copy = new KeyParameterStore();
            copy.KeyType = this.KeyType;
            if (this.IsRsa()) {
                copy.RsaParameters = this.ExportRsaPublicParameters();
            } else if (this.IsDsa()) {
                copy.DsaParameters = this.ExportDsaPublicParameters();
            } else if (this.IsEcdsa()) {
                copy.EcParameters = this.ExportEcdsaPublicParameters();
            } else if (this.IsEdDsa()) {
                copy.EdParameters = this.ExportEdDsaPublicParameters();
            }
            return (copy);
        }

        /// <summary>
        /// Keys of different types, or with type 0, are never the same. Within a type every listed
        /// field must match, with two nulls counting as equal, so a public-only key never equals
        /// its private counterpart.
        /// </summary>
        public bool SameKeyAs(KeyParameterStore other) {
            if (this.IsRsa() && other.IsRsa()) {
                return (this.BytesEqual(this.RsaParameters.Exponent, other.RsaParameters.Exponent) && this.BytesEqual(this.RsaParameters.Modulus, other.RsaParameters.Modulus) && this.BytesEqual(this.RsaParameters.P, other.RsaParameters.P) && this.BytesEqual(this.RsaParameters.Q, other.RsaParameters.Q) && this.BytesEqual(this.RsaParameters.DP, other.RsaParameters.DP) && this.BytesEqual(this.RsaParameters.DQ, other.RsaParameters.DQ) && this.BytesEqual(this.RsaParameters.InverseQ, other.RsaParameters.InverseQ) && this.BytesEqual(this.RsaParameters.D, other.RsaParameters.D));
            } else if (this.IsDsa() && other.IsDsa()) {
                return (this.BytesEqual(this.DsaParameters.P, other.DsaParameters.P) && this.BytesEqual(this.DsaParameters.Q, other.DsaParameters.Q) && this.BytesEqual(this.DsaParameters.G, other.DsaParameters.G) && this.BytesEqual(this.DsaParameters.Y, other.DsaParameters.Y) && this.BytesEqual(this.DsaParameters.J, other.DsaParameters.J) && this.BytesEqual(this.DsaParameters.X, other.DsaParameters.X) && this.BytesEqual(this.DsaParameters.Seed, other.DsaParameters.Seed) && this.DsaParameters.Counter == other.DsaParameters.Counter);
            } else if (this.IsEcdsa() && other.IsEcdsa()) {
                // The EC comparison checks iva and the three value arrays but not iuz.
                return (this.EcParameters.iva == other.EcParameters.iva && this.BytesEqual(this.EcParameters.iux, other.EcParameters.iux) && this.BytesEqual(this.EcParameters.iuy, other.EcParameters.iuy) && this.BytesEqual(this.EcParameters.x, other.EcParameters.x));
            } else if (this.IsEdDsa() && other.IsEdDsa()) {
                return (this.EdParameters.iva == other.EdParameters.iva && this.BytesEqual(this.EdParameters.G, other.EdParameters.G) && this.BytesEqual(this.EdParameters.P, other.EdParameters.P));
            } else {
                return (false);
            }
        }

        /// <summary>
        /// Returns the store to type 0 with fresh parameter values, and clears the Attributes table
        /// in place, which also empties any table shared with another object.
        /// </summary>
        public void Reset() {
            this.KeyType = 0;
            this.RsaParameters = new System.Security.Cryptography.RSAParameters();
            this.DsaParameters = new System.Security.Cryptography.DSAParameters();
            this.EcParameters = new CipherKey();
            this.EdParameters = new CipherKey();
            this.Attributes.Clear();
        }

        /// <summary>
        /// Completes a copy of RSA parameters. Needs Modulus and either Exponent or D; with D,
        /// Exponent, P and Q present it derives whichever of DP, DQ and InverseQ are null.
        /// Arithmetic failures become a 280 error.
        /// </summary>
        private System.Security.Cryptography.RSAParameters CompleteRsaParameters(System.Security.Cryptography.RSAParameters parameters) {
            if (parameters.Modulus == null) {
                string message = "RSA key data contained no modulus.";
                throw new EngineException((280), message);
            }
            if (parameters.Exponent == null && parameters.D == null) {
                string message = "RSA key data contained no public or private values.";
                throw new EngineException((280), message);
            }
            try {
                if (parameters.D != null) {
                    // Without both primes and the public exponent the CRT values cannot be
                    // derived, and the parameters are returned as given.
                    if (parameters.Exponent != null && parameters.P != null && parameters.Q != null) {
                        ValueItem privateExponent = new ValueItem(1, parameters.D);
                        ValueItem prime1 = new ValueItem(1, parameters.P);
                        ValueItem prime2 = new ValueItem(1, parameters.Q);
                        if (parameters.DP == null) {
                            parameters.DP = privateExponent.V(prime1.D(ValueItem.iri)).W();
                        }
                        if (parameters.DQ == null) {
                            parameters.DQ = privateExponent.V(prime2.D(ValueItem.iri)).W();
                        }
                        if (parameters.InverseQ == null) {
                            parameters.InverseQ = prime2.N(prime1).W();
                        }
                    }
                }
            } catch (Exception) {
                string message = "Could not validate RSA key data.";
                throw new EngineException((280), message);
            }
            return (parameters);
        }

        /// <summary>
        /// Needs P, Q and G and at least one of Y and X. P and Q are checked on the stored
        /// DsaParameters, while G, X and Y are checked on the argument; both callers pass the
        /// stored struct, so the two agree there.
        /// </summary>
        private System.Security.Cryptography.DSAParameters CompleteDsaParameters(System.Security.Cryptography.DSAParameters parameters) {
            if (this.DsaParameters.P == null || this.DsaParameters.Q == null || parameters.G == null) {
                string message = "DSA key data is missing one or more parameters.";
                throw new EngineException((280), message);
            }
            if (parameters.Y == null && parameters.X == null) {
                string message = "DSA key data contained no public or private values.";
                throw new EngineException((280), message);
            }
            // Y is derived from G, X and P only when absent; an existing Y is kept unchanged.
            if (parameters.Y == null) {
                ValueItem generator = new ValueItem(1, parameters.G);
                ValueItem prime = new ValueItem(1, parameters.P);
                ValueItem privateValue = new ValueItem(1, parameters.X);
                parameters.Y = generator.o(privateValue, prime).W();
            }
            return (parameters);
        }

        /// <summary>
        /// A store with no name recorded returns an empty string instead of null.
        /// </summary>
        public string GetKeyName() {
            if (!this.Attributes.ContainsKey("__KEY_NAME__")) {
                return ("");
            }
            return ((String)ThreadHelper.f(this.Attributes, "__KEY_NAME__"));
        }

        public void SetKeyName(string name) {
            ThreadHelper.e(this.Attributes, "__KEY_NAME__", name);
        }

        public void SetPublicKeyPemBody(byte[] body) {
            ThreadHelper.e(this.Attributes, "__PUBLIC_KEY_PEM_BODY__", body);
        }

        /// <summary>
        /// Falls back to ICharsetProvider.izg when no body has been recorded.
        /// </summary>
        public byte[] GetPublicKeyPemBody() {
            if (!ThreadHelper.U((IDictionary)this.Attributes, "__PUBLIC_KEY_PEM_BODY__")) {
                return (ICharsetProvider.izg);
            }
            return ((byte[])ThreadHelper.f(this.Attributes, "__PUBLIC_KEY_PEM_BODY__"));
        }

        /// <summary>
        /// Two nulls are equal, a null against an array is unequal, and two arrays are compared by
        /// BufferUtil.N.
        /// </summary>
        private bool BytesEqual(byte[] first, byte[] second) {
            if (first == null && second == null) {
                return (true);
            } else if (first != null && second != null && BufferUtil.N(first, second)) {
                return (true);
            }
            return (false);
        }
    }

    /// <summary>
    /// Descriptive record for one key entry: name, format, hidden and read-only flags, length and
    /// description, readable through the getters.
    /// </summary>
    internal sealed class KeyEntryInfo : CloneableBase {
        protected internal string Name;
        protected internal string Format;
        protected internal bool IsHidden;
        protected internal bool IsReadOnly;
        protected internal long Length;
        protected internal string Description;
        private int reservedNumber = 0;
        private string reservedText1 = "";
        private string reservedText2 = "";
        private string reservedText3 = "";
        public KeyEntryInfo(string name, string format, bool isHidden, bool isReadOnly, long length, string description) {
            Name = name;
            Format = format;
            IsHidden = isHidden;
            IsReadOnly = isReadOnly;
            Length = length;
            Description = description;
        }

        public KeyEntryInfo() {
            Name = "";
            Format = "";
            IsHidden = false;
            IsReadOnly = false;
            Length = 0;
            Description = "";
        }

        public string GetName() {
            return (Name);
        }

        public string GetFormat() {
            return (Format);
        }

        public bool GetIsHidden() {
            return (IsHidden);
        }

        public bool GetIsReadOnly() {
            return (IsReadOnly);
        }

        public long GetLength() {
            return (Length);
        }

        public string GetDescription() {
            return (Description);
        }

        /// <summary>
        /// MemberwiseClone gives a shallow copy; every field is a string or a value type, and
        /// strings cannot change, so the clone does not share mutable state with the original.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
}
