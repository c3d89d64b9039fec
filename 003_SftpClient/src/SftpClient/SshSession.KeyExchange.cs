/*
 * Runs the Diffie-Hellman and ECDH part of SSH key exchange for a session and turns its result
 * into working ciphers, MACs and compression state. InitializeDhGroup picks the modulus, the
 * generator and the hash from GssKexAlgorithm and creates the local pair. ComputeExchangeHash or
 * ComputeSessionHash then hashes the exchange into KexCookie, and the first hash ever made is also
 * kept in ExchangeHash. DeriveKey expands both hashes into key material, and SetInboundKeys,
 * SetOutboundKeys and InitializeCipher install it; TransformData applies the installed cipher to
 * each packet. The order matters because hashing and derivation use the hash started on
 * RecvPacket, and both read the shared big-number fields.
 */
using System.Net.Security;
using System.Net.Sockets;

namespace SftpClient {
internal abstract partial class SshSession : ConnectionSettings
{
  /// <summary>
  /// Stores the value in SessionIdentifier, which both exchange-hash builders write as a block
  /// right after the two KEXINIT payloads.
  /// </summary>
  public void SetHostKey(byte[] value)
  {
    SessionIdentifier = value;
  }

  /// <summary>
  /// Returns PrivateExponentMpInt as it is; in the plain DH layout it is the first of the two
  /// exchange values hashed after SessionIdentifier.
  /// </summary>
  public BigNum FlushAsync()
  {
    return PrivateExponentMpInt;
  }

  /// <summary>
  /// Returns PublicExponentMpInt, which is hashed right after PrivateExponentMpInt.
  /// </summary>
  public BigNum GetRemotePublicValue()
  {
    return PublicExponentMpInt;
  }

  /// <summary>
  /// Parses a base-16 string and passes it to ComputeDhPublicValue, so it replaces GeneratorMpInt
  /// and recomputes the value handed to ApplyCredential.
  /// </summary>
  public void SetRemotePublicValueHex(string value)
  {
    ComputeDhPublicValue(new BigNum(value, 16));
  }

  /// <summary>
  /// Gives GeneratorMpInt through Q(16), the field that InitializeDhGroup and ComputeDhPublicValue
  /// set; it returns an empty string before either has run.
  /// </summary>
  public string GetPrivateExponentHex()
  {
    return (GeneratorMpInt != null) ? GeneratorMpInt.Q(16) : "";
  }

  /// <summary>
  /// A name that matches no branch leaves the previous SharedSecretMpInt and ExchangeMpInt in place
  /// and passes bitLen 0 to CreateBigNumberArray.
  /// </summary>
  public void InitializeDhGroup()
  {
    int bitLen = 0;
    try
    {
      BigNum[] keyPair;
      if (GssKexAlgorithm.Equals(SshAlgorithmLists.DhGroup1Sha1Name))
      {
        SharedSecretMpInt = new BigNum("FFFFFFFFFFFF4BAB83F0FC8DDF9A5A48CAAB833B0CF422575AD2A2EB1FCA9669D4EAEF69E96DEE977A7FFB85432984D49D6BDD8F2623CDD47E8D9BBCA173672406B4500386E321E15E03913533D762E5C60CDA75C1BFB3033916D4948EA9348E0794D4B4D0FDE87B3FC8E500C3BD09F4F5EF56A7FD2BCF38C3F53BD789669DE6", 16);
        ExchangeMpInt = new BigNum("2", 10);
        bitLen = 1024;
        // The hash started on RecvPacket is the one later used by HashBytes and read back by
        // GetHashAlgorithmName, so it must be chosen here before ComputeExchangeHash or DeriveKey
        // runs.
        RecvPacket.StartHash("SHA1");
      }
      else if (GssKexAlgorithm.Equals(SshAlgorithmLists.DhGroup14Sha1Name) || GssKexAlgorithm.Equals(SshAlgorithmLists.GssDhGroup14Sha1Name))
      {
        // Group 14 with SHA-1 and its GSS variant share this 2048-bit literal; the SHA-256 branch
        // below uses the same literal and differs only in the hash it starts.
        SharedSecretMpInt = new BigNum("FFFFFFFFFFFFFFFFC90FDAA22C0E5E9FDDEEABC0431C4189184C2F1F175F978B189D3D48A4457089BC8677565D2AD9E7A01398F91FCC368475BFE6768028D82B71DBAC867D09C8618850180E71FE32B81115135BADA6D80B013E8E55A956C33126CD7454A8DF900D6CA81A7A5A144E68383F393FCE3D2EC9D7F71290B55B212638B35B4F79169DB5559D7AEC012085CAFE6B7D4529B13DE1A79E65DD14A4BEDF969D0A24A0E6F46D96FFB46A48B25FFDE6C564CFF18E5AD2080D227FCCED891EBAA2C143AFBFCE8681D6A151FB746C817B5504A8E383878FDAD5F7BFB910C426F0F09BF951AFF6BC90069DA81962A73AEFB0DA6EADB90191ADA8302572CDC63E", 16);
        ExchangeMpInt = new BigNum("2", 10);
        bitLen = 2048;
        RecvPacket.StartHash("SHA1");
      }
      else if (GssKexAlgorithm.Equals(SshAlgorithmLists.DhGroup14Sha256Name) || GssKexAlgorithm.Equals(SshAlgorithmLists.GssDhGroup14Sha256Name))
      {
        SharedSecretMpInt = new BigNum("FFFFFFFFFFFFFFFFC90FDAA22C0E5E9FDDEEABC0431C4189184C2F1F175F978B189D3D48A4457089BC8677565D2AD9E7A01398F91FCC368475BFE6768028D82B71DBAC867D09C8618850180E71FE32B81115135BADA6D80B013E8E55A956C33126CD7454A8DF900D6CA81A7A5A144E68383F393FCE3D2EC9D7F71290B55B212638B35B4F79169DB5559D7AEC012085CAFE6B7D4529B13DE1A79E65DD14A4BEDF969D0A24A0E6F46D96FFB46A48B25FFDE6C564CFF18E5AD2080D227FCCED891EBAA2C143AFBFCE8681D6A151FB746C817B5504A8E383878FDAD5F7BFB910C426F0F09BF951AFF6BC90069DA81962A73AEFB0DA6EADB90191ADA8302572CDC63E", 16);
        ExchangeMpInt = new BigNum("2", 10);
        bitLen = 2048;
        RecvPacket.StartHash("SHA256");
      }
      else if (GssKexAlgorithm.Equals(SshAlgorithmLists.DhGroup16Sha512Name) || GssKexAlgorithm.Equals(SshAlgorithmLists.GssDhGroup16Sha512Name))
      {
        // Group 16 and its GSS variant use a 4096-bit modulus with SHA-512.
        SharedSecretMpInt = new BigNum("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD1290D6099F605B8E1AF91FCD3BC92B45723101901302D7CA74328DDB448D4BDF42A0D7A2C71F47C53EA4665695CDC95F27C566FC2CDA96B3EA3DE0EB3137B6C637E32F50F4293F65EE00851A79AF32DE2DDD22A7959A70D5D6853FF965C02230F90ACE916D703111D742884B86B879B4B13718BC7F1FBDB5711F25BAB7E2EC57A177BCD1D12AA76FB2962E37131FB678B4680CF892BA1116DD9BF641F7CE221C91893856A6510E4941537DD0CC57007CD874B6436BF1CB5494846074C66DFFA5698BF5263A86122B5238AD78711B176BE3F826FCD15E0EA18E3F2653D1055380684E98137FA5D312D4E40A0A50D61BC51D168D70D49B7417EDDE2DE9858B5BBD581C3AC0D9A30FD5844810B36649372D46838A0D659386AC98FD0C8BD01FAC6D166BED2982F0CC10A73AABD70CF54DBC034DA2FC19F19D51595F1DFB4E741B43701E8084647ECDE0D977D5A4036076795BFBD4E615F5B09BA36DE00FCA80198B3B7AC10407803BCCF83F41C15A19AD18E8661F34DC378E560BFD264FC683D47CBC3BDBDD798BC1D6FB486E8DDF77688FE076BB15776211DE91305833E5C9826A0B7F74588807EB05C7BDAADA69CB3A1A32E3D9806CCBEAC743171AA02362A47C0376E27F276E57E599D9AE77A0F51344699F30C4B16689CFF79DCAFBA23D8C64261CDA23389180DFE", 16);
        ExchangeMpInt = new BigNum("2", 10);
        bitLen = 4096;
        RecvPacket.StartHash("SHA512");
      }
      else if (GssKexAlgorithm.Equals(SshAlgorithmLists.DhGroup18Sha512Name))
      {
        // Group 18 has no GSS variant here; it pairs an 8192-bit modulus with SHA-512.
        SharedSecretMpInt = new BigNum("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF951915B3C94F5F936F8C504623B2A1FF8792D5E0DB4AFD3C6CEADC6231BE305FC63AFC9D1343FD8992DD4C4310965A29D3A6DBD7CFE1651BE15DCCCA4DFDEC25E76F6EB0699D84C8EFBB20A9866DAEFF32BC22016957666030B7A45CC67EB1C8071A634E68474566D219692A395DB8F17FC8E126DB84F3AE71B1AE1286C010578F43067203185C7AF2260256CCA525F96D346EDF514040718FD62DF44364477D26A57FF712AE80D0F18A1D938522090CDD39A82FAA1C363A3CBAC816B1047089628985C20BFE2408D83BA1B0635EF8A69A87525FCE5ACA63654642C300804A4B32F09404DEB7FB4A574C64C4D76DAF4F4688AE96B18256155EF40E7FE1B46FED6673C281E0EA6ADFEC85343A51476DDB67FBC709134316366878AAEE8479C00F6CCA1FE3FD5F55F14B8B1590F3E8128ECB94AAF15AA58E91A03CA8C85C0A39C34A837A6F69509C6BBC5E5F78EB8275B93D49127CA6F6E36F4F2E97D04DFC1528901B8BBE498FFF435520D4AFB6D6AFD6BB69615B48392F133AF807C68F5E8C96A0223981BDAA533D09289C98B6A1036EA2DA4E9CDC01B138BEE75B250BA05CDDE1BE99FC0F7CEB6B27C721DCE3BE32517AE2D2590364F91E71C256190B7F65A88B7166B1023D293DD5A63AD369B9B05BFA8A33F68E8E06693DEDC4E2D747DFA8B45ADC67F674212930401BC05B04603A85056A26E478BCDEA947124324D49EB3A09427C7641160F8BFC5092D9E955F7AA96396FE09DEAA8A1BE5EA63D00442283C92849EDB1493C619F02C6745F876072083ABE147A53DC42ACEB1FCA2C4A975EBFD7CF3594E2C94E3A34947076CED38AA68B186CB77A2792EED362F349950FA0AC582C9176DF6D146B85947A79005EF4EA040151A6BFAB6B08CA6B067EE5BFD5CCB3BB16A1F44E015F6DBA215FB0BB5FC7E71B32488DF03EA12EDDFD37FFF7E503163F25C447CD1939F567C21F7726192C309888760507BBEE8005E705404B9D0EA013C0E9FB1ED8DE838424393526B356839DDA35D3B6235D539AD33541DD6CF93FFCA2E87378D53BA0159F1911DF2E0D72B735B306D6A6412A355405761FE6310AEB1670224A6075AB6D69DECC8FC2244CE27D3A74AF4049C8F85092A7B3F82E8CA4320BD27D36256B955B61F4B3EF6422900A6F89CB1FE3BF8BC653FE9D4527FDB29CC6E75C31792C8C103E01056AEF92F022BEE6D43B2A3E469B3F01C9B434625A2CF93492C2595073515F98BC47D4C7A900C7140C67B8268A165FCDEFAC23763CB2858E70FF50FF70B2A93282896D68CAFA1A40F329DBE3FEBA70E5D5371ED457C3B792F52A331BE3494723733589B2F462C05CA8745731E11AF69E0D7EAEF1F643AE6E971B1ACA72F1F39A6", 16);
        ExchangeMpInt = new BigNum("2", 10);
        bitLen = 8192;
        RecvPacket.StartHash("SHA512");
      }
      else if (GssKexAlgorithm.Equals(SshAlgorithmLists.DhGroupExchangeSha1Name) || GssKexAlgorithm.Equals(SshAlgorithmLists.DhGroupExchangeSha256Name) || GssKexAlgorithm.Equals(SshAlgorithmLists.GssDhGexSha1Name))
      {

        // index becomes the first RsaKeySizes entry that is at least InitialWindowSize, so a
        // request that falls between two sizes takes the later one. DhPrimeHexValues is read with
        // the same index, so the two arrays must stay the same length and in the same order.
        int index = -1;
        for (int i = 0; i < SshAlgorithmLists.RsaKeySizes.Length; i++)
        {
          if (SshAlgorithmLists.RsaKeySizes[i] >= InitialWindowSize)
          {
            index = i;
            break;
          }
        }
        // If no entry is large enough, a request under 1024 falls back to entry 0 and any other
        // request to the last entry.
        if (index < 0)
        {
          if (InitialWindowSize < 1024) { index = 0; } else { index = SshAlgorithmLists.RsaKeySizes.Length - 1; }
        }
        // In FIPS mode the index steps back past entries above 4096, so a request that chose such
        // a size gets the nearest earlier entry at or below 4096.
        while (SessionBase.useFipsMode && SshAlgorithmLists.RsaKeySizes[index] > 4096) {
          index--;
        }
        SharedSecretMpInt = new BigNum(SshAlgorithmLists.DhPrimeHexValues[index], 16);
        ExchangeMpInt = new BigNum("2", 10);
        // Unlike the fixed groups, bitLen here comes from the chosen prime's r() and not from a
        // literal.
        bitLen = SharedSecretMpInt.r();

        // A CryptographicException from starting the hash is reported here as code 1034. The outer
        // handler catches only CryptographicException, so this SshException passes through it
        // unchanged.
        try
        {
          if (GssKexAlgorithm.Equals(SshAlgorithmLists.DhGroupExchangeSha256Name))
          {
            RecvPacket.StartHash("SHA256");
          }
          else
          {
            RecvPacket.StartHash("SHA1");
          }
        }
        catch (System.Security.Cryptography.CryptographicException e)
        {
          string msg = "Cannot set diffie-hellman group: " + SshException.P(e);
          throw new SshException(1034, msg);
        }
      }
      // The first of the two returned values goes into GeneratorMpInt, the field that
      // GetPrivateExponentHex exposes, and the second goes to ApplyCredential.
      keyPair = CryptoFacade.CreateBigNumberArray(ExchangeMpInt, SharedSecretMpInt, bitLen);
      GeneratorMpInt = keyPair[0];
      ApplyCredential(keyPair[1]);
    }
    catch (System.Security.Cryptography.CryptographicException e)
    {
      // Any CryptographicException from parsing or pair creation becomes SshException 1006.
      string msg = "Cannot generate X: " + SshException.P(e);
      throw new SshException(1006, msg);
    }
  }

  /// <summary>
  /// Lets a caller supply GeneratorMpInt in place of a generated one. The value given to
  /// ApplyCredential is derived from ExchangeMpInt, the new GeneratorMpInt and SharedSecretMpInt,
  /// so InitializeDhGroup must have set those fields first.
  /// </summary>
  public void ComputeDhPublicValue(BigNum value)
  {
    GeneratorMpInt = value;
    ApplyCredential(ExchangeMpInt.s(GeneratorMpInt, SharedSecretMpInt));
  }

  /// <summary>
  /// Only stores the flag in IsAuthenticated; GetStrictKex reads it back.
  /// </summary>
  public void SetStrictKex(bool value)
  {
    IsAuthenticated = value;
  }

  public bool GetStrictKex()
  {
    return IsAuthenticated;
  }

  /// <summary>
  /// Only stores the count in rekeyByteLimit; GetReceivedBytes reads it back.
  /// </summary>
  public void SetReceivedBytes(long value)
  {
    rekeyByteLimit = value;
  }

  public long GetReceivedBytes()
  {
    return rekeyByteLimit;
  }

  /// <summary>
  /// The search for "SSH-" ignores case. Only a match after position 0 sends the text and the
  /// position to StringUtil.Au, so text that starts with the marker or lacks it comes back
  /// unchanged. For example, " x SSH-2.0" gives index 3.
  /// </summary>
  private string StripSshBanner(string text) {
    int index = text.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("SSH-", System.StringComparison.Ordinal);
    if (index > 0) return StringUtil.Au(text, index);
    return text;
  }

  /// <summary>
  /// For DH, if ClearBuffers throws, the shared secret is treated as unavailable. The hash input
  /// then carries only the secret's encoded length, and DhKeyAgreement.DeriveSharedSecretCore
  /// receives every DH value to finish the hash.
  /// </summary>
  protected internal void ComputeExchangeHash() {
    bool isEcdh = SshAlgorithmLists.IsEcdhCurve(GssKexAlgorithm);
    bool hasSecret = true;
    PacketBuffer buffer;
    // ECDH calls ClearBuffers without a guard, so any exception it throws leaves this method.
    if (isEcdh) this.ClearBuffers();
    else {
      try {
        this.ClearBuffers();
      } catch {
        hasSecret = false;
      }
      if (!hasSecret) {
        BigNum secret;
        // timerId is the length of D() of the computed value. On the GetCheckPeer side, a length
        // of 7 mod 8 ends the exchange with code 1200. The other side instead reruns
        // InitializeDhGroup, which replaces GeneratorMpInt, until the length changes. For example,
        // 63 bytes (63 % 8 = 7) retries and 64 bytes proceeds.
        if (GetCheckPeer()) {
          secret = PublicExponentMpInt.s(GeneratorMpInt, SharedSecretMpInt);
          timerId = secret.D().Length;
          if (timerId % 8 == 7) throw new SshException(1200, "key length mod 8 equals 7");
        } else {
          secret = PrivateExponentMpInt.s(GeneratorMpInt, SharedSecretMpInt);
          timerId = secret.D().Length;
          while (timerId % 8 == 7) {
            InitializeDhGroup();
            secret = PrivateExponentMpInt.s(GeneratorMpInt, SharedSecretMpInt);
            timerId = secret.D().Length;
          }
        }
      }
    }
    // Hash input order: the two names with any text before "SSH-" removed, the client and then the
    // server KEXINIT, SessionIdentifier, then the values for the algorithm. Any change of order
    // changes the hash.
    buffer = new PacketBuffer();
    buffer.WriteString(StripSshBanner(KeyExchangeName));
    buffer.WriteString(StripSshBanner(CipherName));
    buffer.WriteBlock(ClientKexInit);
    buffer.WriteBlock(ServerKexInit);
    buffer.WriteBlock(SessionIdentifier);
    // For group exchange, the two outer sizes are written only while IsDisposed is false and
    // InitialWindowSize is always written. The modulus, generator, both exchange values and the
    // secret follow.
    if (SshAlgorithmLists.IsGroupExchange(GssKexAlgorithm)) {
      if (!this.IsDisposed) buffer.WriteInt32(ChannelMaxPacket);
      buffer.WriteInt32(InitialWindowSize);
      if (!this.IsDisposed) buffer.WriteInt32(MaxRequestSize);
      buffer.WriteBlock(SharedSecretMpInt.D());
      buffer.WriteBlock(ExchangeMpInt.D());
      buffer.WriteBlock(PrivateExponentMpInt.D());
      buffer.WriteBlock(PublicExponentMpInt.D());
      if (hasSecret) buffer.WriteBlock(ModulusMpInt.D());
      else {
        buffer.WriteInt32(timerId);
        if (timerId % 8 == 1) buffer.WriteByte(0);
      }
    }
    else if (isEcdh) {
      // ECDH writes EmptyPayload and EmptyExtraData where DH writes its two exchange values.
      buffer.WriteBlock(EmptyPayload);
      buffer.WriteBlock(EmptyExtraData);
      buffer.WriteBlock(ModulusMpInt.D());
    }
    else {
      buffer.WriteBlock(PrivateExponentMpInt.D());
      buffer.WriteBlock(PublicExponentMpInt.D());
      if (hasSecret) buffer.WriteBlock(ModulusMpInt.D());
      else {
        buffer.WriteInt32(timerId);
        if (timerId % 8 == 1) buffer.WriteByte(0);
      }
    }
    try {
      // With the secret available, or for ECDH, the buffer goes through RecvPacket.HashBytes.
      // Otherwise DeriveSharedSecretCore gets the buffer, with PublicExponentMpInt and
      // PrivateExponentMpInt ordered by GetCheckPeer just as in the secret computation above.
      if (isEcdh | hasSecret) KexCookie = RecvPacket.HashBytes(buffer.ToArray());
      else {
        if (GetCheckPeer()) KexCookie = DhKeyAgreement.DeriveSharedSecretCore(PublicExponentMpInt, PrivateExponentMpInt, GeneratorMpInt, SharedSecretMpInt, ExchangeMpInt, BCryptDhNative.ago, GetHashAlgorithmName(RecvPacket), buffer.ToArray(), null);
        else KexCookie = DhKeyAgreement.DeriveSharedSecretCore(PrivateExponentMpInt, PublicExponentMpInt, GeneratorMpInt, SharedSecretMpInt, ExchangeMpInt, BCryptDhNative.ago, GetHashAlgorithmName(RecvPacket), buffer.ToArray(), null);
      }
    } catch (System.Security.Cryptography.CryptographicException e) {
      string msg = "Failed to generate exchange hash: " + SshException.P(e);
      throw new SshException(1011, msg);
    }
    // ExchangeHash is set only while it is null, so it keeps the first hash across later
    // exchanges, while KexCookie is replaced each time; DeriveKey uses both.
    if (ExchangeHash == null) ExchangeHash = KexCookie;
  }

  /// <summary>
  /// Maps the state code of RecvPacket's hash to the name given to DeriveSharedSecretCore; any
  /// unmatched code yields "UNKNOWN".
  /// </summary>
  private string GetHashAlgorithmName(CryptoFacade hash) {
    if (hash.GetState() == 23) return "SHA1";
    else if (hash.GetState() == 25) return "SHA256";
    else if (hash.GetState() == 30) return "SHA384";
    else if (hash.GetState() == 27) return "SHA512";
    else return "UNKNOWN";
  }

  /// <summary>
  /// In FIPS mode this delegates to ComputeExchangeHash. Otherwise it uses the same layout but
  /// always requires ModulusMpInt and calls ClearBuffers without a guard, and here GSS ECDH names
  /// also take the ECDH layout.
  /// </summary>
  protected internal void ComputeSessionHash() {
    if (SessionBase.useFipsMode) {
      ComputeExchangeHash();
    }
    else {
      this.ClearBuffers();

      PacketBuffer buffer = new PacketBuffer();
      buffer.WriteString(StripSshBanner(KeyExchangeName));
      buffer.WriteString(StripSshBanner(CipherName));
      buffer.WriteBlock(ClientKexInit);
      buffer.WriteBlock(ServerKexInit);

      // Under GSS key exchange a null SessionIdentifier is replaced by SessionBase.emptyBytes;
      // other algorithms write SessionIdentifier as it is.
      if (SshAlgorithmLists.IsGssKeyExchange(GssKexAlgorithm) && SessionIdentifier == null) {
        buffer.WriteBlock(SessionBase.emptyBytes);
      }
      else {
        buffer.WriteBlock(SessionIdentifier);
      }

      if (SshAlgorithmLists.IsGroupExchange(GssKexAlgorithm)) {
        if (!this.IsDisposed) buffer.WriteInt32(ChannelMaxPacket);
        buffer.WriteInt32(InitialWindowSize);
        if (!this.IsDisposed) buffer.WriteInt32(MaxRequestSize);
        buffer.WriteBlock(SharedSecretMpInt.D());
        buffer.WriteBlock(ExchangeMpInt.D());
        buffer.WriteBlock(PrivateExponentMpInt.D());
        buffer.WriteBlock(PublicExponentMpInt.D());
        buffer.WriteBlock(ModulusMpInt.D());
      }
      else if ((SshAlgorithmLists.IsEcdhCurve(GssKexAlgorithm)) || (SshAlgorithmLists.IsGssEcdhAlgorithm(GssKexAlgorithm))) {
        buffer.WriteBlock(EmptyPayload);
        buffer.WriteBlock(EmptyExtraData);
        buffer.WriteBlock(ModulusMpInt.D());
      }
      else {
        buffer.WriteBlock(PrivateExponentMpInt.D());
        buffer.WriteBlock(PublicExponentMpInt.D());
        buffer.WriteBlock(ModulusMpInt.D());
      }
      try {
        KexCookie = RecvPacket.HashBytes(buffer.ToArray());
      }
      catch (System.Security.Cryptography.CryptographicException e) {
        string msg = "Failed to generate exchange hash: " + SshException.P(e);
        throw new SshException(1011, msg);
      }
      if (ExchangeHash == null)
        ExchangeHash = KexCookie;
    }
  }

  /// <summary>
  /// The first call builds the hash through ComputeSessionHash; later calls return the cached
  /// KexCookie until a new exchange hash replaces it.
  /// </summary>
  public byte[] GetExchangeHash()
  {
    if (KexCookie == null)
      ComputeSessionHash();

    return KexCookie;
  }
  /// <summary>
  /// Returns ExchangeHash and computes a session hash first if none exists; because ExchangeHash is
  /// set only once, this returns the first exchange's hash.
  /// </summary>
  public byte[] IsTls13Available()
  {
    if (ExchangeHash == null)
      ComputeSessionHash();

    return ExchangeHash;
  }

  /// <summary>
  /// Letters A, C and E are sized from HostKeyType, with KeyName for the MAC, and B, D and F from
  /// UserName, with Password2 for the MAC. For AEAD ciphers the MAC keys E and F are skipped, so
  /// WriteBuffer and PrivateKeyBytes keep their earlier values.
  /// </summary>
  protected internal void DeriveKeys()
  {
    ReadBuffer = this.DeriveKey('A', CipherSizes.GetBlockSize(HostKeyType));
    PendingData = this.DeriveKey('C', CipherSizes.GetKeySize(HostKeyType));
    if (!IsAeadCipher(HostKeyType)) WriteBuffer = this.DeriveKey('E', CipherSizes.GetMacSize(KeyName, isLegacyMode));
    this.SharedSecret = this.DeriveKey('B', CipherSizes.GetBlockSize(UserName));
    PassphraseBytes = this.DeriveKey('D', CipherSizes.GetKeySize(UserName));
    if (!IsAeadCipher(UserName)) PrivateKeyBytes = this.DeriveKey('F', CipherSizes.GetMacSize(Password2, isLegacyMode));
  }

  /// <summary>
  /// The FIPS path that works whether or not ModulusMpInt holds the secret; hasSecret decides
  /// between HashBytes and DeriveSharedSecretCore for every round.
  /// </summary>
  private byte[] DeriveKeyFips(char letter, int length)
  {
    bool hasSecret = (ModulusMpInt != null);
    byte[] secretBytes = null;
    PacketBuffer lengthBuffer = new PacketBuffer();

    try
    {
      byte[] result = new byte[length];
      byte[] exchangeHash = GetExchangeHash();

      PacketBuffer hashInput = new PacketBuffer();
      if (hasSecret)
      {
        secretBytes = ModulusMpInt.D();
        hashInput.WriteBlock(secretBytes);
      }
      else
      {
        // The length prefix is built the same way ComputeExchangeHash writes it, so both hashes
        // see the secret encoded identically.
        lengthBuffer.WriteInt32(timerId);
        if (timerId % 8 == 1) lengthBuffer.WriteByte(0);
      }
      // The first round hashes the secret block, the current KexCookie, the letter byte and then
      // ExchangeHash.
      hashInput.AppendBytes(exchangeHash);
      hashInput.WriteRawByte((byte)letter);
      hashInput.AppendBytes(ExchangeHash);

      byte[] hash = null;
      if (hasSecret)
      {
        hash = RecvPacket.HashBytes(hashInput.ToArray());
      }
      else
      {
        if (GetCheckPeer()) {
          hash = DhKeyAgreement.DeriveSharedSecretCore(PublicExponentMpInt, PrivateExponentMpInt, GeneratorMpInt, SharedSecretMpInt, ExchangeMpInt, BCryptDhNative.ago, GetHashAlgorithmName(RecvPacket), lengthBuffer.ToArray(), hashInput.ToArray());
        }
        else {
          hash = DhKeyAgreement.DeriveSharedSecretCore(PrivateExponentMpInt, PublicExponentMpInt, GeneratorMpInt, SharedSecretMpInt, ExchangeMpInt, BCryptDhNative.ago, GetHashAlgorithmName(RecvPacket), lengthBuffer.ToArray(), hashInput.ToArray());
        }
      }
      // len counts the bytes produced so far, capped at length for the first copy.
      int len = System.Math.Min(hash.Length, length);
      ClockSource.W(hash, 0, result, 0, len);

      while (len < result.Length)
      {
        // Later rounds hash the secret, the current exchange hash and all bytes produced so far,
        // without the letter or ExchangeHash.
        hashInput = new PacketBuffer();
        if (hasSecret) hashInput.WriteBlock(secretBytes);
        hashInput.AppendBytes(exchangeHash);

        hashInput.AppendRange(result, 0, len);
        if (hasSecret) {
          hash = RecvPacket.HashBytes(hashInput.ToArray());
        }
        else {
          if (GetCheckPeer()) {
            hash = DhKeyAgreement.DeriveSharedSecretCore(PublicExponentMpInt, PrivateExponentMpInt, GeneratorMpInt, SharedSecretMpInt, ExchangeMpInt, BCryptDhNative.ago, GetHashAlgorithmName(RecvPacket), lengthBuffer.ToArray(), hashInput.ToArray());
          }
          else {
            hash = DhKeyAgreement.DeriveSharedSecretCore(PrivateExponentMpInt, PublicExponentMpInt, GeneratorMpInt, SharedSecretMpInt, ExchangeMpInt, BCryptDhNative.ago, GetHashAlgorithmName(RecvPacket), lengthBuffer.ToArray(), hashInput.ToArray());
          }
        }

        ClockSource.W(hash, 0, result, len, System.Math.Min(length - len, hash.Length));
        // len grows by the full hash length even when fewer bytes were copied, so it can pass
        // length; that is what ends the loop.
        len += hash.Length;
      }

      return result;
    }
    catch (System.Security.Cryptography.CryptographicException e)
    {
      string msg = "Failed to calculate key '" + letter.ToString() + "': " + SshException.P(e);
      throw new SshException(1012, msg);
    }
  }

  /// <summary>
  /// Works like the FIPS path but always hashes with RecvPacket. For example, with SHA-1 and length
  /// 32 the first hash fills 20 bytes; the second round hashes the secret, the exchange hash and
  /// those 20 bytes, copies min(12, 20) = 12 bytes, and len reaches 40, which stops the loop.
  /// </summary>
  public byte[] DeriveKey(char letter, int length)
  {
    // Only DH in FIPS mode takes DeriveKeyFips; ECDH in FIPS mode uses the code below.
    if (SessionBase.useFipsMode && !SshAlgorithmLists.IsEcdhCurve(GssKexAlgorithm)) {
      return DeriveKeyFips(letter, length);
    }
    else {
      try
      {
        byte[] result = new byte[length];
        byte[] exchangeHash = GetExchangeHash();

        // ModulusMpInt must be set here; a null value has no fallback on this path.
        byte[] secretBytes = ModulusMpInt.D();

        PacketBuffer hashInput = new PacketBuffer();
        hashInput.WriteBlock(secretBytes);
        hashInput.AppendBytes(exchangeHash);
        hashInput.WriteRawByte((byte)letter);
        hashInput.AppendBytes(ExchangeHash);

        byte[] hash = RecvPacket.HashBytes(hashInput.ToArray());
        int len = System.Math.Min(hash.Length, length);
        System.Array.Copy(hash, 0, result, 0, len);

        while (len < result.Length)
        {
          hashInput = new PacketBuffer();
          hashInput.WriteBlock(secretBytes);
          hashInput.AppendBytes(exchangeHash);
          hashInput.AppendRange(result, 0, len);
          hash = RecvPacket.HashBytes(hashInput.ToArray());
          System.Array.Copy(hash, 0, result, len, System.Math.Min(length - len, hash.Length));
          len += hash.Length;
        }
        return result;
      }
      catch (System.Security.Cryptography.CryptographicException e)
      {
        string msg = "Failed to calculate key '" + letter.ToString() + "': " + SshException.P(e);
        throw new SshException(1012, msg);
      }
    }
  }

  /// <summary>
  /// Calls InitializeCipher with inbound false, so it replaces OutboundCipher and ExchangeHash2 and
  /// fills sendSequence, pendingSendPacket or pendingRecvPacket, channelCount, isFlushing and the
  /// compression fields.
  /// </summary>
  protected internal void SetInboundKeys(string cipher, byte[] iv, byte[] key, string mac, byte[] macKey, string compression)
  {
    try
    {
      // maxMessages is reset before InitializeCipher because the chacha20 branch reads it to seed
      // ExchangeHash2.
      if (this.TunnelEnabled) maxMessages = 0;
      // ExchangeHash2 is cleared first; CBC and stream ciphers leave it null, while GCM, chacha20
      // and CTR set it.
      ExchangeHash2 = null;

      InitializeCipher(cipher, false, key, iv);

      // The size from GetSymmetricKeySizeById is divided by 8, so 128 gives 16.
      sendSequence = CryptoFacade.GetSymmetricKeySizeById(OutboundCipher.GetState()) / 8;

      // arcfour128 and arcfour256 push 1536 zero bytes through the cipher to discard the start of
      // the keystream. Any exception here is swallowed and the cipher is kept as it is.
      if (cipher.Equals("arcfour128") || cipher.Equals("arcfour256"))
      {
        try
        {
          OutboundCipher.EncryptSymmetric(new byte[1536], 0, 1536, false);
        }
        catch (System.Exception) { }
      }

      // "none" leaves no MAC object and a MAC length of 0.
      if (mac.Equals("none"))
      {
        pendingSendPacket = null;
        channelCount = 0;
      }
      else
      {
        string[] segs = StringUtil.N(mac, "-");
        string algo = StringUtil.a("", segs, 0, 2);

        // When algo is hmacsha2, no third segment or "256" gives hmacsha256, and a third segment
        // of 512 gives hmacsha512.
        if (algo.Equals("hmacsha2"))
        {
          if (segs.Length < 3 || segs[2].Equals("256"))
            algo = "hmacsha256";
          else
            algo = "hmacsha" + segs[2];
        }

        isFlushing = segs[segs.Length-1].Equals("etm@openssh.com");

        pendingSendPacket = null;
        pendingRecvPacket = null;
        // UMAC fills pendingRecvPacket with 64 or 128 tag bits, and other names build an HMAC in
        // pendingSendPacket sized 8 × GetMacSize. The FIPS rejection of UMAC becomes code 1006 in
        // the handler below.
        if (algo.StartsWith("umac", System.StringComparison.Ordinal)) {
          if (SessionBase.useFipsMode) {
            throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
          }
          channelCount = (algo.StartsWith("umac64", System.StringComparison.Ordinal))? 64 : 128;
          pendingRecvPacket = new CryptoFacade();
          pendingRecvPacket.StartUmac(macKey, channelCount);
        }
        else {
          pendingSendPacket = new CryptoFacade();
          pendingSendPacket.StartHmac(algo, macKey);
          channelCount = 8 * pendingSendPacket.GetMacSize();
        }

        // "-96" anywhere in the name overrides the size to 96 bits, and the division turns bits
        // into bytes. For example, hmac-sha1-96 gives 12 and umac-64 gives 8.
        int idx = mac.IndexOf("-96", System.StringComparison.Ordinal);
        if (idx > -1) {
          channelCount = 96;
        }

        channelCount /= 8;
      }

      if (compression.Equals("zlib"))
      {
        cipherState = new CipherState();
        ivBytes = new byte[65536];
      }
      else
      {
        cipherState = null;
        ivBytes = null;
      }
      isCompressed = false;
    }
    catch (System.Security.Cryptography.CryptographicException e)
    {
      string msg = "Error calculating encryption keyset: " + SshException.P(e);
      throw new SshException(1006, msg);
    }
  }

  /// <summary>
  /// Replaces the CryptoFacade for one direction: inbound uses foo and InitialVector, outbound uses
  /// OutboundCipher and ExchangeHash2. That IV field holds the GCM IV copy, the chacha20 sequence
  /// value or the CTR counter, and it is null for CBC and stream ciphers.
  /// </summary>
  protected internal void InitializeCipher(string cipher, bool inbound, byte[] key, byte[] iv)
  {
    if (inbound)
      foo = new CryptoFacade();
    else
      OutboundCipher = new CryptoFacade();

    if ((cipher.EndsWith("-gcm@openssh.com", System.StringComparison.Ordinal) && cipher.StartsWith("aes", System.StringComparison.Ordinal))
      || (cipher.EndsWith("_GCM", System.StringComparison.Ordinal) && cipher.StartsWith("AEAD_AES_", System.StringComparison.Ordinal))) {
      if (inbound) {
        // Stores a clone, so later changes to the field do not touch the caller's iv array.
        InitialVector = (byte[])iv.Clone();
        foo.InitSymmetric("aes-gcm", key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
      } else {
        ExchangeHash2 = (byte[])iv.Clone();
        OutboundCipher.InitSymmetric("aes-gcm", key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
      }
    }
    else if (cipher.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("chacha20-poly1305@openssh.com")) {
      // This throws SshException and not CryptographicException, so it passes through the
      // SetInboundKeys and SetOutboundKeys handlers unchanged, with code 702.
      if (SessionBase.useFipsMode) throw new SshException(702, "Could not create symmetric algorithm: " + cipher + ". Not supported in FIPS mode.");

      // The first 32 bytes of key go to the cipher, and a shorter key makes Array.Copy throw. The
      // bytes from offset 32 go through StringUtil.S into InboundIv or OutboundIv.
      byte[] temp = new byte[32];
      System.Array.Copy(key, 0, temp, 0, 32);

      if (inbound) {
        // Only the low 32 bits of nextChannelId are used.
        InitialVector = StringUtil.yj(nextChannelId & 0xFFFFFFFFL);
        foo.InitSymmetric("chacha20-poly1305", temp, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
        InboundIv = StringUtil.S(key, 32, 32);
      } else {
        ExchangeHash2 = StringUtil.yj(maxMessages & 0xFFFFFFFFL);
        OutboundCipher.InitSymmetric("chacha20-poly1305", temp, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
        OutboundIv = StringUtil.S(key, 32, 32);
      }
    }
    else if (cipher.EndsWith("-ctr", System.StringComparison.Ordinal))
    {
      // Strips the four-character "-ctr" suffix; every aes name becomes "aes", and other families
      // keep the rest, so "3des-ctr" becomes "3des".
      cipher = StringUtil.P(cipher, 0, cipher.Length - 4);
      if (cipher.StartsWith("aes", System.StringComparison.Ordinal)) cipher = "aes";

      if (inbound) {
        InitialVector = (byte[])iv.Clone();
        // The cipher runs in ECB with SessionBase.emptyBytes as its IV, and the counter is kept in
        // the field, because TransformData builds counter mode by encrypting counter blocks.
        foo.InitSymmetric(cipher, key, SessionBase.emptyBytes, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);
      } else {
        ExchangeHash2 = (byte[])iv.Clone();
        OutboundCipher.InitSymmetric(cipher, key, SessionBase.emptyBytes, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);
      }
    }
    else {
      // "aes256-cbc" becomes "aes" and "arcfour256" becomes "arcfour"; any other name passes
      // through after the "-cbc" strip.
      if (cipher.EndsWith("-cbc", System.StringComparison.Ordinal)) {
        cipher = StringUtil.P(cipher, 0, cipher.Length - 4); 
      }
      if (cipher.StartsWith("aes", System.StringComparison.Ordinal)) cipher = "aes";
      if (cipher.StartsWith("arcfour", System.StringComparison.Ordinal)) cipher = "arcfour";
      
      if (inbound) {
        // A null counter sends TransformData down its direct path.
        InitialVector = null;
        foo.InitSymmetric(cipher, key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
      } else {
        ExchangeHash2 = null;
        OutboundCipher.InitSymmetric(cipher, key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
      }
    }
  }

  /// <summary>
  /// Mirrors SetInboundKeys with inbound true: it replaces foo and InitialVector and fills
  /// InboundBlockSize, rekeyPacket or keyExchangePacket, channelIndex, isWriting and the
  /// compression fields.
  /// </summary>
  protected internal void SetOutboundKeys(string cipher, byte[] iv, byte[] key, string mac, byte[] macKey, string compression)
  {
    try
    {
      // nextChannelId is reset before InitializeCipher reads it for chacha20.
      if (this.TunnelEnabled) nextChannelId = 0;
      InitialVector = null;

      InitializeCipher(cipher, true, key, iv);

      InboundBlockSize = CryptoFacade.GetSymmetricKeySizeById(foo.GetState()) / 8;

      if (cipher.Equals("arcfour128") || cipher.Equals("arcfour256"))
      {
        try
        {
          foo.DecryptSymmetric(new byte[1536], 0, 1536, false);
        }
        catch (System.Exception) { }
      }

      if (mac.Equals("none"))
      {
        rekeyPacket = null;
        channelIndex = 0;
      }
      else
      {
        string[] segs = StringUtil.N(mac, "-");
        string algo = StringUtil.a("", segs, 0, 2);

        if (algo.Equals("hmacsha2"))
        {
          if (segs.Length < 3 || segs[2].Equals("256"))
            algo = "hmacsha256";
          else
            algo = "hmacsha" + segs[2];
        }

        isWriting = segs[segs.Length-1].Equals("etm@openssh.com");

        rekeyPacket = null;
        keyExchangePacket = null;
        if (algo.StartsWith("umac", System.StringComparison.Ordinal)) {
          if (SessionBase.useFipsMode) {
            throw new System.Security.Cryptography.CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
          }
          channelIndex = (algo.StartsWith("umac64", System.StringComparison.Ordinal))? 64 : 128;
          keyExchangePacket = new CryptoFacade();
          keyExchangePacket.StartUmac(macKey, channelIndex);
        }
        else {
          rekeyPacket = new CryptoFacade();
          rekeyPacket.StartHmac(algo, macKey);
          channelIndex = 8 * rekeyPacket.GetMacSize();
        }

        int idx = mac.IndexOf("-96", System.StringComparison.Ordinal);
        if (idx > -1) {
          channelIndex = 96;
        }

        channelIndex /= 8;
      }

      // sessionKeyBytes is reallocated to the MAC length in bytes on every call, so it has zero
      // length when the MAC is "none".
      sessionKeyBytes = new byte[channelIndex];

      if (compression.Equals("zlib"))
      {
        keyExchangeState = new KeyExchangeState();
        macKeyBytes = new byte[65536];
      }
      else
      {
        keyExchangeState = null;
        macKeyBytes = null;
      }
      isHostKeyTrusted = false;
    }
    catch (System.Security.Cryptography.CryptographicException e)
    {
      string msg = "Error calculating decryption keyset: " + SshException.P(e);
      throw new SshException(1006, msg);
    }
  }

  /// <summary>
  /// A non-null counter selects counter mode, and blocks rounds up. For example, count 40 with a
  /// 16-byte counter gives 3 blocks and a 48-byte keystream. The counter is advanced in place, so a
  /// partial last block still uses up a counter value.
  /// </summary>
  protected internal int TransformData(byte[] counter, byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool inbound)
  {
    if (counter != null)
    {
      int blocks = ( count + counter.Length - 1 ) / counter.Length ;
      byte[] keyStream = new byte[blocks * counter.Length];
      for (int i=0; i<blocks; i++) { 
        System.Array.Copy(counter, 0, keyStream, counter.Length * i, counter.Length);
        IncrementCounter(counter);
      }

      if (inbound)
        keyStream = foo.DecryptSymmetric(keyStream, 0, keyStream.Length, false);
      else
        keyStream = OutboundCipher.EncryptSymmetric(keyStream, 0, keyStream.Length, false);

      // Only the first count keystream bytes are XORed in; the remainder is discarded.
      for (int i=0; i<count; i++) {
        output[outputOffset + i] = (byte)(keyStream[i] ^ input[inputOffset+i]);
      }

      return count;
    }
    else
    {
      // Without a counter the cipher transforms the input directly. output must hold
      // transformed.Length bytes, and that length, which can differ from count, is returned.
      byte[] transformed;
      if (inbound)
        transformed = foo.DecryptSymmetric(input, inputOffset, count, false);
      else
        transformed = OutboundCipher.EncryptSymmetric(input, inputOffset, count, false);
      System.Array.Copy(transformed, 0, output, outputOffset, transformed.Length);
      return transformed.Length;
    }
  }

  /// <summary>
  /// The carry runs from the last byte towards the first: [0x00, 0xFF] becomes [0x01, 0x00], and
  /// all 0xFF bytes wrap to all zeros.
  /// </summary>
  public static void IncrementCounter(byte[] counter)
  {
    // Increment the counter value (big endian)
    for (int i=counter.Length-1; i>=0; i--)
    {
      if ((counter[i] & 0xff) == 0xff)
      {
        counter[i] = 0;
      }
      else
      {
        counter[i] = (byte)(counter[i] + 1);
        break;
      }
    }
  }

  /// <summary>
  /// Returns 0 when there is no CurrentHostKey or its RP() is false; otherwise it returns SG().
  /// </summary>
  protected internal int GetHostKeySignatureSize()
  {
    if (CurrentHostKey == null || !CurrentHostKey.RP()) {
      return 0;
    }
    else
    {
      return CurrentHostKey.SG();
    }
  }

  /// <summary>
  /// Writes the key type name as a string, then that type's fields as blocks, using the parameters
  /// from ExportKeyParameters(certificate, true).
  /// </summary>
  protected internal byte[] GetPublicKeyBlob(CertificateContext certificate)
  {
    PacketBuffer blob = new PacketBuffer();
    object parameters = ExportKeyParameters(certificate, true);
    // RSA writes the exponent before the modulus, each wrapped as new BigNum(1, ...) and written
    // from D().
    if (parameters is System.Security.Cryptography.RSAParameters) {
      System.Security.Cryptography.RSAParameters rsa = (System.Security.Cryptography.RSAParameters)parameters;
      blob.WriteString("ssh-rsa");
      blob.WriteBlock(new BigNum(1, rsa.Exponent).D());
      blob.WriteBlock(new BigNum(1, rsa.Modulus).D());
    } else if (parameters is EdDsaKey) {
      // EdDsaKey covers both branches: RR() true writes ssh-ed25519 when F is 3 and ssh-ed448
      // otherwise. Otherwise the curve name from EcCurveNames.V is written twice, first with the
      // ecdsa-sha2- prefix and then on its own.
      if (((EdDsaKey)parameters).RR()) {
        EdDsaKey key = (EdDsaKey)parameters;
        blob.WriteString(key.F == 3 ? "ssh-ed25519" : "ssh-ed448");
        blob.WriteBlock(key.axu);
      } else {
        EdDsaKey key = (EdDsaKey)parameters;
        string curveName = EcCurveNames.V(key.F);
        blob.WriteString("ecdsa-sha2-" + curveName);
        blob.WriteString(curveName);
        blob.WriteBlock(key.y(false));
      }
    } else {
      // Every other result is unboxed as DSAParameters, so an object of another type throws
      // InvalidCastException; the fields are written in the order p, q, g, y.
      System.Security.Cryptography.DSAParameters dsa = (System.Security.Cryptography.DSAParameters)parameters;
      blob.WriteString("ssh-dss");
      blob.WriteBlock(new BigNum(1, dsa.P).D());
      blob.WriteBlock(new BigNum(1, dsa.Q).D());
      blob.WriteBlock(new BigNum(1, dsa.G).D());
      blob.WriteBlock(new BigNum(1, dsa.Y).D());
    }
    return blob.ToArray();
  }

}
}
