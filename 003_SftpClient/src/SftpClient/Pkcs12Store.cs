/*
 * Reads a PKCS#12 store from bytes and a password, putting X.509 certificates into the inherited
 * Entries and key bags into keyEntries. Load may decode the input first; ParsePfx then walks the
 * content list, sends encrypted parts through DecryptWithFallback, and hands each decrypted or
 * plain part to ParseSafeContents. Keys stay undecrypted until ExportPrivateKeyPem, GetPrivateKey
 * or GetKeyType asks for one, usually by localKeyId through FindKeyEntry. The password lives in
 * the inherited Source field, which every decryption reads, so Load must run before any key is
 * read.
 */
using System;
namespace SftpClient {
  class Pkcs12Store : CertificateStoreBase {
    /// <summary>
    /// Algorithm OID of the key decoded most recently. NormalizeDecodedKey, GetKeyType and
    /// GetPrivateKey overwrite it, and ExportPrivateKeyPem reads it right after NormalizeDecodedKey
    /// sets it, so that order must stay.
    /// </summary>
    private string keyAlgorithm = "";
    /// <summary>
    /// Entries follow the order of the bags in the file; the first one is both the lookup fallback
    /// and the only key GetKeyType inspects.
    /// </summary>
    private ItemList keyEntries = new ItemList();

    /// <summary>
    /// When true, a localKeyId that matches no entry still resolves to the first key bag, so
    /// HasPrivateKey is true for any id once a key exists.
    /// </summary>
    public bool UseFirstBagFallback = false;
    internal Pkcs12Store() : base(){}

    internal Pkcs12Store(bool Flag) : base(){
      UseFirstBagFallback = Flag;
    }

    /// <summary>
    /// With type 2 the body goes through StringUtil.pz and ChainVerifier.yl, and an empty result
    /// leaves the store empty without an error; with other types an empty body does the same.
    /// Source is set first because every decryption reads the password from it.
    /// </summary>
    override public void Load(int Type, byte[] Body, string Password) {
      Source = Password;
      // Data keeps the body as it was given, before any decoding; Sign later writes into it
      // according to LoadType.
      Data = StringUtil.D(Body);
      LoadType = Type;
      if (Type == 2) {
        byte[] decoded = ChainVerifier.yl(StringUtil.pz(Body)); //decode the input
        if (decoded == null || decoded.Length == 0) return;
        Body = decoded;
      }
      else if (Body.Length == 0) {
        return;
      }
      if (!StringUtil.pD(Body)) {
        Body = StringUtil.L(1, Body);
      }
      try {
        this.ParsePfx(Body);
      }
      catch (SshException e) {
        if (e.y() == 9999) throw e; //9999 always should be thrown up
        throw new SshException(e, "Cannot open certificate store: Invalid format or the specified password is not correct.");
      }
    }

    /// <summary>
    /// The outer ContentInfo must carry a ChunkedOctetString, or the list stays empty and Load ends
    /// with no certificates or keys and no error. Each listed item is parsed directly when plain,
    /// decrypted with the store password when encrypted, and skipped when it is neither.
    /// </summary>
    private void ParsePfx(byte[] data) {
      global::ContentInfo pfx = new global::ContentInfo();
      pfx.f(data);

      ContentInfoList contents = new ContentInfoList();
      if (pfx.p.j.G is ChunkedOctetString) {
        Asn1Reader reader = new Asn1Reader(((ChunkedOctetString)pfx.p.j.G).cle);
        contents.Decode(reader);
      }
      for (int i = 0; i < contents.Items.Count; i++) {
        ContentInfo info = (ContentInfo)contents.Items[i];
        if (info.RawContent != null) {
          //it is a plain ContentInfo
          this.ParseSafeContents(info.RawContent);
        }
        else if (info.EncryptedData != null) {
          EncryptedDataBody encrypted = info.EncryptedData;
          //it is an EncryptedContentInfo
          byte[] decrypted = DecryptWithFallback(encrypted.EncryptedContent.a.V(), encrypted.EncryptedContent.M); //decrypt
          this.ParseSafeContents(decrypted);
        }
      }
    }

    /// <summary>
    /// Sorts each SafeBag by the type of its value: certificate bags go to Entries, encrypted and
    /// plain key bags go to keyEntries, and other bag types are ignored.
    /// </summary>
    private void ParseSafeContents(byte[] data) {
      SafeContents safeContents = new SafeContents();
      safeContents.f(data);

      for (int i = 0; i < safeContents.e(); i++) {
        SafeBag bag = (SafeBag)safeContents.k(i);
        if (bag.dwp.G is CertificateBag) {
          //is a certBag
          CertificateBag certBag = (CertificateBag)bag.dwp.G;
          // Only the PKCS#9 x509Certificate certType is read; other certificate types are skipped.
          if (certBag.a.a.Equals("1.2.840.113549.1.9.22.1")) {
            //is a certificate
            CertificateChoice3 certificate = new CertificateChoice3();
            certificate.f(((X509CertificateValue)certBag.dwx.G).cle); //parse as X509Certificate
            CertificateRecord record = new CertificateRecord();
            // Subject gets the bag's localKeyId and Strength its friendlyName; WriteCertificates
            // passes Subject to HasPrivateKey, and that links a certificate to its key.
            record.Subject = this.GetAttributeValue(bag.w.W, "1.2.840.113549.1.9.21");
            record.Strength = this.GetAttributeValue(bag.w.W, "1.2.840.113549.1.9.20");
            record.Certificate = certificate;
            Entries.Add(record);
          }
        }
        else if (bag.dwp.G is EncryptedPrivateKey) {
          //is a key bag
          KeyBagEntry encryptedEntry = new KeyBagEntry();
          // A bag without a localKeyId gets "", so only a lookup with "" or the first-bag fallback
          // finds it.
          encryptedEntry.LocalKeyId = this.GetAttributeValue(bag.w.W, "1.2.840.113549.1.9.21");
          encryptedEntry.FriendlyName = this.GetAttributeValue(bag.w.W, "1.2.840.113549.1.9.20");
          encryptedEntry.EncryptedKey = (EncryptedPrivateKey)bag.dwp.G;
          this.keyEntries.Add(encryptedEntry);
        }
        else if (bag.dwp.G is PrivateKeyInfo) {
          KeyBagEntry plainEntry = new KeyBagEntry();
          plainEntry.LocalKeyId = this.GetAttributeValue(bag.w.W, "1.2.840.113549.1.9.21");
          plainEntry.FriendlyName = this.GetAttributeValue(bag.w.W, "1.2.840.113549.1.9.20");
          plainEntry.PlainKey = (PrivateKeyInfo)bag.dwp.G;
          this.keyEntries.Add(plainEntry);
        }
      }
    }

    /// <summary>
    /// Returns the first value of the first attribute whose OID matches and whose value carries the
    /// expected tag; if the OID matches but the tag differs, the search goes on. Only localKeyId
    /// (OCTET STRING) and friendlyName (BMPString) can yield text, so any other OID, or no match,
    /// gives "".
    /// </summary>
    private string GetAttributeValue(ItemList attributes, string oid) {
      for (int i = 0; i < attributes.Count; i++) {
        BagAttribute attribute = ((BagAttribute)attributes[i]);
        if (attribute.G.a.Equals(oid)) {
          DerValue value = ((DerValue)attribute.w.k(0));
          byte[] bytes = value.cle;
          if (oid.Equals("1.2.840.113549.1.9.21") && value.W == 4) { // 4 = octetString
            return (StringUtil.b(bytes, 0, bytes.Length)).ToString() ?? "";
          }
          else if (oid.Equals("1.2.840.113549.1.9.20") && value.W == 30) { // 30 = bmpString
            string name = StringUtil.AI(bytes, "UTF-16BE");
            // The name is decoded as UTF-16BE and trailing NUL characters are removed one at a
            // time, so "key" followed by two NULs becomes "key".
            for (; name.Length > 0 && name[name.Length - 1] == 0; name = StringUtil.P(name, 0, name.Length - 1)) ;
            return name;
          }
        }
      }
      return "";
    }

    /// <summary>
    /// Each hit overwrites match, so the last record that passes either test wins. "*" matches
    /// every record and so picks the final one; otherwise both subjects go through ChainVerifier.pv
    /// and an ordinal substring test. Equal certificate bytes also select a record, but a later
    /// subject match replaces it.
    /// </summary>
    override public string GetPublicKeyPem(string subject, byte[] certificateBytes) {
      CertificateRecord match = null;
      for (int i = 0; i < Entries.Count; i++) {
        CertificateRecord record = (CertificateRecord)Entries[i];
        if (subject.Equals("*")) {
          match = record;
        }
        else if (ChainVerifier.pv(CertificateStoreBase.GetSubject(record.Certificate)).IndexOf(ChainVerifier.pv(subject), StringComparison.Ordinal) > -1) {
          match = record;
        }
        if (StringUtil.t(certificateBytes, GetCertificateBytes(record.Certificate))) {
          match = record;
        }
      }
      return CertificateStoreBase.GetPublicKeyData(match.Certificate);
    }

    /// <summary>
    /// With a real password, a failure propagates at once. With "" or "\0", the other of the two is
    /// tried when the first attempt threw, returned null, or gave bytes that fail OidReader.HU, and
    /// the retry is kept only if it passes. Example: "" throws, "\0" passes HU, so the "\0" result
    /// is returned.
    /// </summary>
    private byte[] DecryptWithFallback(byte[] data, AlgorithmIdentifier3 algorithm) {
      byte[] result = null;
      try {
        result = this.Decrypt(data, algorithm);
      }
      catch (Exception e) {
        if (!Source.Equals("") && !Source.Equals("\0")) throw e;
      }

      if ((Source.Equals("") || Source.Equals("\0")) && (result == null || !OidReader.HU(result))) {
        //try if "" (empty string) or "\0" (zero character) is a correct password instead
        string savedPassword = Source;
        try {
          // Decrypt reads the password only from Source, so the field itself must switch; finally
          // restores the caller's value for later decryptions.
          Source = Source.Equals("") ? "\0" : "";
          byte[] retry = this.Decrypt(data, algorithm);
          if (OidReader.HU(retry)) result = retry;
        }
        catch (Exception) {
        }
        finally
          { Source = savedPassword; }
      }
      return result;
    }

    /// <summary>
    /// PBES2 is handed to ChainVerifier.o with the salt, iteration count, PRF, cipher and IV taken
    /// from its parameters. Any other OID takes the PKCS#12 password-based path, where failures
    /// become code 271; code 9999 passes through unchanged, and Load rethrows it as it is.
    /// </summary>
    private byte[] Decrypt(byte[] data, AlgorithmIdentifier3 algorithm) {
      string oid = algorithm.Algorithm;
      if (oid.Equals(("1.2.840.113549.1.5.13"))) { //pkcs-5 PBES2
        Pbes2Parameters parameters = (Pbes2Parameters)algorithm.DecodedParameters;
        byte[] salt = parameters.KdfParameters.x;
        int iterations = parameters.KdfParameters.j; //iteration count
        string hash = parameters.KdfParameters.p.Algorithm;
        string cipher = parameters.EncryptionScheme.Algorithm;
        OidReader reader = new OidReader(parameters.EncryptionScheme.Parameters);
        byte[] iv = reader.I();

        // HMAC-SHA256 is the only PRF accepted; any other stops loading with code 271.
        if (hash.Equals("1.2.840.113549.2.9"))
          hash = "hmacsha256";
        else
          throw new SshException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + hash);

        // Only AES-256-CBC, AES-128-CBC and DES-EDE3-CBC are accepted, and each name is passed on
        // as shown.
        if (cipher.Equals("2.16.840.1.101.3.4.1.42"))
          cipher = "AES-256-CBC";
        else if (cipher.Equals("2.16.840.1.101.3.4.1.2"))
          cipher = "AES-128-CBC";
        else if (cipher.Equals("1.2.840.113549.3.7"))
          cipher = "DES-EDE3-CBC";
        else
          throw new SshException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + cipher);

        return ChainVerifier.o(data, Source, cipher, salt, false, hash, iterations, iv);
      }
      else {
        // Because this check comes before key derivation, FIPS mode rejects every non-PBES2 item
        // with 9999.
        if (SessionBase.useFipsMode) { throw new SshException(9999, "PBES1 algorithm " + oid + " is not supported in FIPS mode."); }
        //its some sort of PB encryption

        int keyBits = 0;
        // An OID not in this table leaves keyBits at 0, and the cipher-name check below then
        // returns SessionBase.emptyBytes.
        if (oid.Equals("1.2.840.113549.1.12.1.1"))
          keyBits = 128; // "pkcs-12PBE-RC4-128";
        else if (oid.Equals("1.2.840.113549.1.12.1.2"))
          keyBits = 40; // "pkcs-12PBE-RC4-40";
        else if (oid.Equals("1.2.840.113549.1.12.1.3"))
          keyBits = 192; // "pkcs-12PBE-3DES-192";
        else if (oid.Equals("1.2.840.113549.1.12.1.4"))
          keyBits = 128; // "pkcs-12PBE-3DES-128";
        else if (oid.Equals("1.2.840.113549.1.12.1.5"))
          keyBits = 128; // "pkcs-12PBE-RC2-128";
        else if (oid.Equals("1.2.840.113549.1.12.1.6"))
          keyBits = 40; // "pkcs-12PBE-RC2-40";

        SaltAndIterations saltParameters = (SaltAndIterations)algorithm.DecodedParameters;
        PbeKeyGenerator generator = new PbeKeyGenerator();
        generator.N(saltParameters.Salt);
        generator.h("SHA1");
        generator.U(Source);
        try {
          // The salt, "SHA1" and Source were passed to the generator above, and both calls here
          // use the same iteration count. The key is keyBits / 8 bytes long, so 3DES-192 gives 24
          // and RC4-40 gives 5; iv is 8 bytes.
          byte[] key = generator.R(saltParameters.IterationCount, keyBits / 8);
          byte[] iv = generator.h(saltParameters.IterationCount, 8);
          CryptoFacade crypto = new CryptoFacade();
          String cipherName = "";
          if (oid.Equals("1.2.840.113549.1.12.1.1") || oid.Equals("1.2.840.113549.1.12.1.2"))
            cipherName = "rc4";
          else if (oid.Equals("1.2.840.113549.1.12.1.3") || oid.Equals("1.2.840.113549.1.12.1.4"))
            cipherName = "tripledes";
          else if (oid.Equals("1.2.840.113549.1.12.1.5") || oid.Equals("1.2.840.113549.1.12.1.6"))
            cipherName = "rc2";
          else
            return SessionBase.emptyBytes;

          crypto.InitSymmetric(cipherName, key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
          return crypto.DecryptSymmetric(data, 0, data.Length, true);
        }
        catch (Exception e) {
          if (e is SshException && ((SshException)e).y() == 9999) throw (SshException)e;
          throw new SshException(e, 271, "Cannot open certificate store: The specified password is not correct.");
        }
      }
    }

    override public void Remove(string name) {
      throw new SshException(702, "Not implemented.");
    }

    /// <summary>
    /// Looks for an exact string match on LocalKeyId. With no match it returns the first bag when
    /// UseFirstBagFallback is set and a bag exists, and null otherwise.
    /// </summary>
    private KeyBagEntry FindKeyEntry(string localKeyId) {
      for (int i = 0; i < keyEntries.Count; i++) {
        KeyBagEntry entry = (KeyBagEntry)keyEntries[i];
        if (entry.LocalKeyId.Equals(localKeyId)) {
          return entry;
        }
      }
      if (UseFirstBagFallback && keyEntries.Count > 0) return (KeyBagEntry)keyEntries[0];
      return null;
    }

    /// <summary>
    /// Decrypts or re-encodes the key through the normalize methods, which set keyAlgorithm, then
    /// wraps the bytes under the "PRIVATE KEY" label. Only RSA, DSA, EC, Ed25519 and Ed448 are
    /// exported; other algorithms give "". A missing entry or any failure becomes code 289.
    /// </summary>
    override public string ExportPrivateKeyPem(string localKeyId) {
      KeyBagEntry entry = FindKeyEntry(localKeyId);
      if (entry == null) {
        throw new SshException(289, "Unable to parse private key");
      }
      try {
        byte[] keyData = entry.EncryptedKey != null ? NormalizePrivateKey(entry.EncryptedKey.D()) : NormalizeDecodedKey(entry.PlainKey.D());
        if ((keyAlgorithm.Equals("1.2.840.113549.1.1.1") || keyAlgorithm.Equals("1.2.840.10040.4.1") || keyAlgorithm.Equals("1.2.840.10045.2.1") || keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))) {
          return StringUtil.pN(StringUtil.f(keyData, "PRIVATE KEY"));
        }
        else {
          return "";
        }
      }
      catch (Exception) {
        throw new SshException(289, "Unable to parse private key");
      }
    }

    private byte[] NormalizePrivateKey(byte[] encryptedKey) {
      byte[] decrypted = null;
      if (encryptedKey != null) decrypted = DecryptPrivateKey(encryptedKey);
      return NormalizeDecodedKey(decrypted);
    }

    /// <summary>
    /// Decodes a PrivateKeyInfo, records its algorithm in keyAlgorithm and copies the algorithm and
    /// key bytes into a new CertificateKeyInfo. An algorithm outside these branches gives null.
    /// </summary>
    private byte[] NormalizeDecodedKey(byte[] decrypted) {
      CertificateKeyInfo keyInfo = new CertificateKeyInfo();
      keyInfo.f(decrypted);

      keyAlgorithm = keyInfo.KeyVersion.W.a;
      if (keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
        byte[] parameters = StringUtil.D(keyInfo.KeyParameters.cle);
        //create normal type privatekey (not Params version)
        keyInfo = new CertificateKeyInfo();
        // RSA sets only the algorithm OID on the new KeyVersion, while DSA and EC copy the whole
        // KeyVersion. Algorithm.w is 0 here and 1 for Ed keys.
        keyInfo.Algorithm.w = 0;
        keyInfo.KeyVersion.W.a = keyAlgorithm;
        keyInfo.KeyParameters.cle = parameters;
        return StringUtil.D(keyInfo.D());
      }
      else if (keyAlgorithm.Equals("1.2.840.10040.4.1")) {
        byte[] parameters = StringUtil.D(keyInfo.KeyParameters.cle);
        CertificateKeyInfo result = new CertificateKeyInfo();
        result.Algorithm.w = 0;
        result.KeyVersion = keyInfo.KeyVersion;
        result.KeyParameters.cle = parameters;
        return StringUtil.D(result.D());
      }
      else if (keyAlgorithm.Equals("1.2.840.10045.2.1")) {
        byte[] parameters = StringUtil.D(keyInfo.KeyParameters.cle);
        CertificateKeyInfo result = new CertificateKeyInfo();
        result.Algorithm.w = 0;
        result.KeyVersion = keyInfo.KeyVersion;
        result.KeyParameters.cle = parameters;
        return StringUtil.D(result.D());
      }
      else if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113")) {
        byte[] parameters = StringUtil.D(keyInfo.KeyParameters.cle);
        CertificateKeyInfo result = new CertificateKeyInfo();
        result.Algorithm.w = 1;
        result.KeyVersion = keyInfo.KeyVersion;
        result.KeyParameters.cle = parameters;
        // When RawKey is empty, one is built: an EdDsaKey gets the curve OID and the value read
        // from parameters, edKey.a() runs, and edKey.axu is written with 129 through a new
        // OidReader. The result is then copied onto result.
        if (keyInfo.RawKey == null || keyInfo.RawKey.Length == 0) {
          EdDsaKey edKey = new EdDsaKey();
          edKey.D(keyInfo.KeyVersion.W.a);
          OidReader reader = new OidReader(parameters);
          edKey.q = reader.I();
          edKey.a();
          OidReader writer = new OidReader();
          writer.P(edKey.axu, 129);
          keyInfo.RawKey = writer.cy();
        }
        result.RawKey = keyInfo.RawKey;

        return StringUtil.D(result.D());
      }
      return null;
    }

    /// <summary>
    /// Signature holds the ciphertext and DigestAlgorithm the encryption algorithm identifier; both
    /// go through the same password fallback as encrypted contents.
    /// </summary>
    private byte[] DecryptPrivateKey(byte[] encryptedKey) {
      SignatureValue info = new SignatureValue();
      info.Decode(new Asn1Reader(encryptedKey));
      return DecryptWithFallback(info.Signature, info.DigestAlgorithm);
    }

    override public bool HasPrivateKey(string localKeyId) {
      return FindKeyEntry(localKeyId) != null;
    }

    override public string GetKeyPassword(string localKeyId) {
      KeyBagEntry entry = FindKeyEntry(localKeyId);
      return entry == null ? "" : entry.FriendlyName;
    }

    /// <summary>
    /// Reads only the first key bag, whatever its localKeyId, and returns 1 for RSA, 2 for DSA, 3
    /// for EC and 4 for Ed25519 or Ed448. It returns -1 when there are no bags or for any other
    /// algorithm. Decryption errors are not caught, and keyAlgorithm is overwritten.
    /// </summary>
    public override int GetKeyType() {
      if (keyEntries.Count > 0) {
        EncryptedPrivateKey encryptedKey = ((KeyBagEntry)keyEntries[0]).EncryptedKey;
        byte[] decrypted = encryptedKey != null ? DecryptPrivateKey(encryptedKey.D()) : ((KeyBagEntry)keyEntries[0]).PlainKey.D();
        CertificateKeyInfo keyInfo = new CertificateKeyInfo();
        keyInfo.f(decrypted);

        keyAlgorithm = keyInfo.KeyVersion.W.a;
        if (keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
          return 1;
        }
        if (keyAlgorithm.Equals("1.2.840.10040.4.1")) {
          return 2;
        }
        if (keyAlgorithm.Equals("1.2.840.10045.2.1")) {
          return 3;
        }
        if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113")) {
          return 4;
        }
      }
      return -1;
    }
    /// <summary>
    /// Builds RSA keys from the CRT fields of the inner RSAPrivateKey and DSA keys from p, q and g
    /// in KeyVersion.w plus the private value x. EC keys, and Ed25519/Ed448 and X25519/X448 keys,
    /// are loaded into a KeyStore as type 3 or type 4 and read back with the Password property.
    /// Unknown algorithms return null, and every exception becomes code 289.
    /// </summary>
    override public IStreamHolder GetPrivateKey(string localKeyId) {
      KeyBagEntry entry = FindKeyEntry(localKeyId);
      if (entry == null) {
        throw new SshException(289, "Unable to parse private key");
      }
      try {
        byte[] keyData = null;
        CertificateKeyInfo keyInfo = null;
        if (entry.EncryptedKey != null) {
          keyData = DecryptPrivateKey(entry.EncryptedKey.D());
        }
        else if (entry.PlainKey != null) {
          keyInfo = entry.PlainKey;
          keyData = keyInfo.D();
        }
        if (keyInfo == null) {
          keyInfo = new CertificateKeyInfo();
          keyInfo.f(keyData);
        }

        keyAlgorithm = keyInfo.KeyVersion.W.a;
        if (keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
          RsaPrivateKey rsaKey = new RsaPrivateKey();
          rsaKey.f(keyInfo.KeyParameters.cle);
          BigNum modulus = new BigNum(1, rsaKey.Modulus.cle), publicExponent = new BigNum(1, rsaKey.PublicExponent.cle),
            privateExponent = new BigNum(1, rsaKey.PrivateExponent.cle), prime1 = new BigNum(1, rsaKey.Prime1.cle),
            prime2 = new BigNum(1, rsaKey.Prime2.cle), exponent1 = new BigNum(1, rsaKey.Exponent1.cle), exponent2 = new BigNum(1, rsaKey.Exponent2.cle),
            coefficient = new BigNum(1, rsaKey.Coefficient.cle);
          IKeyParameters parameters = new RsaPrivateCrtKeyParameters(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
          IKeyFactory factory = ChainVerifier.yi("RSA");
          return factory.Tq(parameters);
        }
        if (keyAlgorithm.Equals("1.2.840.10040.4.1")) {
          DssParameters dss = new DssParameters();
          dss.f(keyInfo.KeyVersion.w.D());
          IntegerField privateValue = new IntegerField();
          privateValue.f(keyInfo.KeyParameters.cle);
          BigNum x = new BigNum(1, privateValue.cle), p = new BigNum(1, dss.Prime.cle), q = new BigNum(1, dss.Subprime.cle), g = new BigNum(1, dss.Generator.cle);
          IKeyParameters parameters = new DsaPrivateKeyParameters(x, p, q, g);

          IKeyFactory factory = ChainVerifier.yi("DSA");
          return factory.Tq(parameters);
        }
        if (keyAlgorithm.Equals("1.2.840.10045.2.1")) {
          KeyStore store = new KeyStore();
          // The EC and Ed paths use keyData directly. For a plain key bag keyData holds its encoding.
          ChainVerifier.RS(store, 3, keyData);
          IStreamHolder password = Password;
          return ChainVerifier.mP(store, password).pA();
        }
        if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113")) {
          KeyStore store = new KeyStore();
          ChainVerifier.RS(store, 4, keyData);
          IStreamHolder password = Password;
          return ChainVerifier.mP(store, password).pA();
        }
        if (keyAlgorithm.Equals("1.3.101.110") || keyAlgorithm.Equals("1.3.101.111")) {
          KeyStore store = new KeyStore();
          ChainVerifier.RS(store, 4, keyData);
          IStreamHolder password = Password;
          return ChainVerifier.mP(store, password).pA();
        }
        return null;
      }
      catch (Exception) {
        throw new SshException(289, "Unable to parse private key");
      }
    }

    /// <summary>
    /// Reports each certificate's bytes under the "CERTIFICATE" label, along with subject, issuer
    /// and serial, and whether a key bag matches the localKeyId stored in Subject.
    /// </summary>
    override public void WriteCertificates(CertificateSession session) {
      for (int i = 0; i < Entries.Count; i++) {
        CertificateChoice3 certificate = ((CertificateRecord)Entries[i]).Certificate;
        session.LogCertList(StringUtil.f(GetCertificateBytes(certificate), "CERTIFICATE"), CertificateStoreBase.GetSubject(certificate), GetIssuer(certificate), GetSerialNumber(certificate), HasPrivateKey(((CertificateRecord)Entries[i]).Subject));
      }
    }

    /// <summary>
    /// Uses the same last-match selection as GetPublicKeyPem, after ChainVerifier.uh runs on
    /// Entries, and returns null when no record matches.
    /// </summary>
    override public IPropertyHolder GetPublicKey(string subject, byte[] certificateBytes) {
      CertificateRecord match = null;
      ChainVerifier.uh(Entries);
      for (int i = 0; i < Entries.Count; i++) {
        CertificateRecord record = (CertificateRecord)Entries[i];
        if (subject.Equals("*")) {
          match = record;
        }
        else if (ChainVerifier.pv(CertificateStoreBase.GetSubject(record.Certificate)).IndexOf(ChainVerifier.pv(subject), StringComparison.Ordinal) > -1) {
          match = record;
        }
        if (StringUtil.t(certificateBytes, GetCertificateBytes(record.Certificate))) {
          match = record;
        }
      }
      if (match == null) {
        return null;
      }
      return GetPublicKeyFor(match.Certificate);
    }

    /// <summary>
    /// Builds output with ChainVerifier.R and the password in Source. For type 2 stores the output
    /// goes through an EncryptingStream2 built on StringUtil.pz(Data); otherwise Data is replaced.
    /// Every exception, 9999 included, is rethrown as code 291.
    /// </summary>
    override public void Sign(string target, int mode, int size, int flags, CertificateContext context, FileHandleInfo handle, ItemList items, string label, int count, string value1, string value2, string value3, string value4) {
      try {
        byte[] output = ChainVerifier.R(target, mode, Source, size, flags, context, handle, items, count, value1, value2, value3, value4);
        if (LoadType == 2) {
          EncryptingStream2 stream = new EncryptingStream2(StringUtil.pz(Data));
          stream.pl(output);
          stream.pv();
        }
        else {
          Data = StringUtil.D(output);
        }
      }
      catch (Exception e) {
        throw new SshException(291, SshException.P(e));
      }
    }
  }
}
