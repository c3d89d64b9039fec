/*
 * Maps nested DER (ASN.1) structures such as certificate, signer, policy, name and RSA, DSS and EC
 * key records onto objects, and provides a stream that decrypts block-cipher data as it is read.
 * Each Encode writes its children in field order into a fresh DerEncoder, wraps the bytes in the
 * structure's own tag (48 for a SEQUENCE) and passes the result to the caller's encoder. Each
 * DecodeBody reads children in order, passing along the index each child returns, and stops early
 * at the first child that reports it was not decoded. Optional members are found by peeking at the
 * next tag before decoding them. The stream reads source bytes into a large buffer and decrypts
 * only whole blocks, holding back the last block until the source ends so that it can go through
 * the final transform.
 */
using System;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Net.Mail;
using System.Net.Mime;
using System.Threading.Tasks;

using nsoftware.RaldaRix;

using SftpClient;


#pragma warning disable 1591

namespace SftpClient {
  /// <summary>
  /// Pairs a primitive version value with an arbitrary payload inside a SEQUENCE (tag 48); any
  /// element type is accepted after the version.
  /// </summary>
  internal class CertificateSequence : DerValue {
    internal VersionNumber Version = new VersionNumber();
    internal DerAny Payload = new DerAny();

    public CertificateSequence() : base() {
      this.Tag = 48;
    }

    /// <summary>
    /// Children are encoded into a separate encoder first because the wrapping length is known only
    /// after their bytes exist; the wrapped result is then appended to output.
    /// </summary>
    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      Version.Encode(encoder);
      Payload.Encode(encoder);
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    /// <summary>
    /// Returns the index just past what was consumed; if a child fails to decode, the method
    /// returns its index at once and skips Finish.
    /// </summary>
    protected internal override int DecodeBody(byte[] b, int i) {
      i = Version.Decode(b, i);
      if (!Version.Decoded)
        return i;
      i = Payload.Decode(b, i);
      if (!Payload.Decoded)
        return i;
      i = Finish(b, i);
      return i;
    }

  }

  internal sealed class VersionNumber : DerPrimitive {
    public VersionNumber() : base() {}

  }

  /// <summary>
  /// Holds an object identifier, an optional BOOLEAN (tag 1) qualifier and arbitrary details; the
  /// qualifier is written and read only when it is marked present.
  /// </summary>
  internal sealed class PolicyInfoSequence : DerValue {
    internal DerObjectId PolicyId = new DerObjectId();
    internal DerValue Qualifier = new DerValue();
    internal DerAny Details = new DerAny();
    /// <summary>
    /// Set after the first presence check, so later decodes of the same instance reuse that first
    /// result instead of peeking again.
    /// </summary>
    bool qualifierChecked = false;

    public PolicyInfoSequence() : base() {
      this.Tag = 48;
      // The qualifier carries tag 1, the DER BOOLEAN tag, which is also the tag DetectQualifier
      // looks for.
      this.Qualifier.SetTag(1);
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      this.PolicyId.Encode(encoder);
      /* if */if (Qualifier.IsPresent())
        this.Qualifier.Encode(encoder);
      this.Details.Encode(encoder);
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int i) {
      i = this.PolicyId.Decode(b, i);
      if (!this.PolicyId.Decoded)
        return i;
      /* if */if (!qualifierChecked) {
        /* if */if (!(i < b.Length))
          return i;
        this.DetectQualifier(b, i);
      }
      /* if */if (Qualifier.IsPresent())
        i = this.Qualifier.Decode(b, i);
      // The details are decoded whether or not a qualifier came first, so a missing qualifier does
      // not shift the field order.
      i = this.Details.Decode(b, i);
      if (!this.Details.Decoded)
        return i;
      i = Finish(b, i);
      return i;
    }

    /// <summary>
    /// Marks the qualifier present only when the next tag is exactly 1; any other tag leaves it
    /// absent and the bytes go to Details.
    /// </summary>
    private void DetectQualifier(byte[] b, int i) {
      if (this.PeekTag(b, i) == 1)
        this.Qualifier.SetPresent(true);
      else
        this.Qualifier.SetPresent(false);
      qualifierChecked = true;
    }

  }

  /// <summary>
  /// A SEQUENCE of policy entries; each element object comes from CreateItem.
  /// </summary>
  internal sealed class PolicyInfoList : DerList {
    public PolicyInfoList() : base() {
      ((DerValue)(this)).Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      for (int i = 0;i < Items.Count;i++) {
        // Encode accepts only PolicyInfoSequence items and throws code 222 on any other type,
        // before anything is written to output.
        if (!(Items[i] is PolicyInfoSequence))
          throw new SshException(222, "Type validation error in Extensions.");
        ((PolicyInfoSequence)Items[i]).Encode(encoder);
      }
      encoder.Wrap(((DerValue)this).Tag);
      output.Write(encoder.ToArray());
    }

    /// <summary>
    /// Returns a new, empty entry of the type this list holds.
    /// </summary>
    protected internal override DerValue CreateItem() {
      return new PolicyInfoSequence();
    }

  }

  /// <summary>
  /// A SEQUENCE of GeneralName entries; like the other lists, it rejects items of other types with
  /// code 222 when encoding.
  /// </summary>
  internal sealed class GeneralNameList : DerList {
    public GeneralNameList() : base() {
      ((DerValue)(this)).Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      for (int i = 0;i < Items.Count;i++) {
        if (!(Items[i] is GeneralName))
          throw new SshException(222, "Type validation error in Extensions.");
        ((GeneralName)Items[i]).Encode(encoder);
      }
      encoder.Wrap(((DerValue)this).Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override DerValue CreateItem() {
      return new GeneralName();
    }

  }

  /// <summary>
  /// Represents one alternative-name entry as text; the low four bits of Tag select the kind, and
  /// the kind decides how Text maps to bytes.
  /// </summary>
  internal sealed class GeneralName : DerValue {
    internal String Text = "";
    internal int TagType = 0;

    public GeneralName() : base() {
      // The default tag is 160 (context-specific, constructed, kind 0).
      this.Tag = (128 + 32);
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      // TagType is set from the low nibble of Tag. Only kinds 1, 2, 6 and 7 can be encoded; every
      // other kind throws.
      switch(TagType = (Tag & 0x0F)) {
      case 1:
      case 2:
      case 6:
        encoder.Append(StringUtil.ToBytes(this.Text));
        break;
      case 7:
        String[] parts = StringUtil.Split(this.Text, ".");
        if (!(parts.Length == 4))
          throw new SshException(this.Text + " not supported");
        byte[] address = new byte[4];
        address[0] = (byte)(int.Parse(parts[0]) & 0xff);
        address[1] = (byte)(int.Parse(parts[1]) & 0xff);
        address[2] = (byte)(int.Parse(parts[2]) & 0xff);
        address[3] = (byte)(int.Parse(parts[3]) & 0xff);
        encoder.Append(address);
        break;
      default:
        throw new SshException("SubjectAltName:" + Tag.ToString() + " not supported.");
      }
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    /// <summary>
    /// Overrides Decode as a whole rather than DecodeBody, because the element type depends on the
    /// tag found at i.
    /// </summary>
    public override int Decode(byte[] b, int i) {
      /* if */if (!(i < b.Length))
        return i;
      int j = i;
      DerValue value = null;
      // Kinds 0, 1, 2, 6 and 7 create a typed value. Any other kind is read as raw bytes.
      int kind = PeekTag(b, i) & 0x0F;
      switch(TagType = kind) {
      case 0:
        value = new AttributeValue();
        break;
      case 1:
        value = new DerText();
        break;
      case 2:
        value = new DerText();
        break;
      case 6:
        value = new DerText();
        break;
      case 7:
        value = new DerAny();
        break;
      default:
        value = new DerAny();
        break;
      }
      // Tag is rebuilt as kind with only bit 128 set. A read tag of 0xA0 (kind 0) is therefore
      // stored as 0x80, so the constructed bit is dropped.
      Tag = kind | 128;
      // The child takes the exact tag found in the input, so it accepts whatever tag byte is
      // present.
      value.SetTag(PeekTag(b, i));
      i = value.Decode(b, i);
      // If the child fails, j (the start) is returned, so nothing counts as consumed.
      if (!value.Decoded)
        return j;
      /* if */if (kind == 0 && ((AttributeValue)value).ObjectId.Value.Equals("1.3.6.1.4.1.311.20.2.3")) {
        byte[] data = ((AttributeValue)value).Content.Inner.Data;
        int end;
        // The text stops at the first zero byte: data { 'a', 'b', 0, 'c' } yields "ab".
        for(end = 0;end < data.Length && data[end] != 0;end++)        ;
        this.Text = StringUtil.GetString(data, 0, end);
      }
      else /* if */if (kind == 7) {
        // A kind-7 entry must be exactly four bytes; each byte is masked and joined with dots.
        if (!(value.Data.Length == 4))
          throw new SshException(446, "Error decoding.");
        this.Text = (value.Data[0] & 0xff) + "." + 
                 (value.Data[1] & 0xff) + "." + 
                 (value.Data[2] & 0xff) + "." + 
                 (value.Data[3] & 0xff);
      }
      else
        this.Text = StringUtil.FromBytes(value.Data);
      // Raw and Length are copied from the child, so this object reports the child's encoding as
      // its own.
      this.Raw = value.Raw;
      Length = value.Length;
      i = Finish(b, i);
      return i;
    }

  }

  /// <summary>
  /// An object identifier followed by an explicitly tagged [0] value whose inner type is chosen
  /// from that identifier.
  /// </summary>
  internal sealed class AttributeValue : DerValue {
    internal DerObjectId ObjectId = new DerObjectId();
    internal ExplicitTagged Content = new ExplicitTagged(128 + 32);

    public AttributeValue() : base() {
      this.Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      this.ObjectId.Encode(encoder);
      this.Content.Encode(encoder);
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int i) {
      i = this.ObjectId.Decode(b, i);
      if (!this.ObjectId.Decoded)
        return i;
      SshException error = null;
      /* if */if (this.ObjectId.Value.Equals("1.3.6.1.4.1.311.20.2.3")) {
        // For the first recognised identifier, the inner value is read as UTF-8 text; GeneralName
        // later reads it back through Content.Inner.Data.
        i = this.Content.DecodeWith(b, i, new DerUtf8Text());
        if (!this.Content.Decoded)
          return i;
      }
      else /* if */if (this.ObjectId.Value.Equals("1.3.6.1.4.1.311.25.1")) {
        i = this.Content.DecodeWith(b, i, new DerAny());
        if (!this.Content.Decoded)
          return i;
      }
      else
        error = new SshException(224, "Unrecognized Content-Type object identifier " + this.ObjectId.Value);
      // For an unrecognised identifier, the content is not decoded and the method goes straight to
      // Finish.
      i = Finish(b, i);
      return i;
    }

  }

  /// <summary>
  /// A SEQUENCE of object identifiers; encoding throws code 222 if any item is not a DerObjectId.
  /// </summary>
  internal sealed class KeyPurposeList : DerList {
    public KeyPurposeList() : base() {
      ((DerValue)(this)).Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      for (int i = 0;i < Items.Count;i++) {
        if (!(Items[i] is DerObjectId))
          throw new SshException(222, "Type validation error in ExtKeyUsage.");
        ((DerObjectId)Items[i]).Encode(encoder);
      }
      encoder.Wrap(((DerValue)this).Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override DerValue CreateItem() {
      return new DerObjectId();
    }

  }

  /// <summary>
  /// Wraps one signer record inside an OCTET STRING tag (4); it only decodes.
  /// </summary>
  internal sealed class SignedDataContainer : DerValue {
    internal SignerInfoBody SignerInfo = new SignerInfoBody();
    byte[] rawBody = null;

    public SignedDataContainer() : base() {
      this.Tag = 4;
    }

    protected internal override int DecodeBody(byte[] b, int i) {
      i = SignerInfo.Decode(b, i);
      i = Finish(b, i);
      // After decoding, the signer record's encoded bytes are taken from the input array b and
      // kept in rawBody.
      this.rawBody = this.SignerInfo.GetEncoded(b);
      return i;
    }

  }

  /// <summary>
  /// Decodes a signer record: five fields in fixed order, then several optional parts, each found
  /// by peeking at its tag.
  /// </summary>
  internal sealed class SignerInfoBody : DerValue {
    internal DerInteger Algorithm = new DerInteger();
    internal DerObjectId ContentType = new DerObjectId();
    internal AlgorithmIdentifier2 DigestAlgorithm = new AlgorithmIdentifier2();
    internal DerBigInteger Digest = new DerBigInteger();
    internal DerOctetString Signature = new DerOctetString();
    internal bool Flag = false;
    internal IssuerSerial Issuer;
    internal DerBigInteger Serial;
    internal ExplicitTagZero Attributes;
    internal ExplicitTagOne UnsignedAttributes;

    public SignerInfoBody() : base() {
      this.Tag = 48;
    }

    /// <summary>
    /// No Decoded checks are made here; each child's returned index is simply passed to the next
    /// child.
    /// </summary>
    protected internal override int DecodeBody(byte[] b, int i) {
      i = Algorithm.Decode(b, i);
      i = ContentType.Decode(b, i);
      i = DigestAlgorithm.Decode(b, i);
      i = Digest.Decode(b, i);
      i = this.Signature.Decode(b, i);
      /* if */if (this.HasMore(b, i) && this.PeekTag(b, i) == (32 + 16)) {
        this.Issuer = new IssuerSerial();
        i = this.Issuer.Decode(b, i);
      }
      /* if */if (this.HasMore(b, i) && this.PeekTag(b, i) == 1) {
        // A BOOLEAN is read by skipping two bytes (tag and a one-byte length) and testing the
        // value byte: 01 01 FF gives true, and any value other than 0xFF gives false.
        i += 2;
        this.Flag = (b[i] == 0xff);
        i++;
      }
      /* if */if (this.HasMore(b, i) && this.PeekTag(b, i) == 2) {
        this.Serial = new DerBigInteger();
        i = this.Serial.Decode(b, i);
      }
      /* if */if (this.HasMore(b, i) && this.PeekTag(b, i) == (128 + 32)) {
        // The [0] constructed part (tag 160) is kept as an opaque value; its contents are not
        // parsed.
        this.Attributes = new ExplicitTagZero();
        i = this.Attributes.Decode(b, i);
      }
      /* if */if (this.HasMore(b, i) && this.PeekTag(b, i) == (128 + 32 + 1)) {
        // Tag 161 marks the optional [1] constructed part that follows.
        this.UnsignedAttributes = new ExplicitTagOne();
        i = this.UnsignedAttributes.Decode(b, i);
      }
      i = Finish(b, i);
      return i;
    }

  }

  /// <summary>
  /// An identifier followed by arbitrary parameters; decoding does not check whether either child
  /// succeeded.
  /// </summary>
  internal sealed class AlgorithmIdentifier2 : DerValue {
    internal DerPrimitive Identifier = new DerPrimitive();
    internal DerAny Parameters = new DerAny();

    public AlgorithmIdentifier2() : base() {
      this.Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      this.Identifier.Encode(encoder);
      this.Parameters.Encode(encoder);
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int i) {
      i = Identifier.Decode(b, i);
      i = Parameters.Decode(b, i);
      i = Finish(b, i);
      return i;
    }

  }

  /// <summary>
  /// An integer plus optional integers carried under implicit context tags 128 ([0]) and 129 ([1]).
  /// </summary>
  internal sealed class IssuerSerial : DerValue {
    internal DerInteger Name = new DerInteger();
    internal DerInteger TagZeroValue;
    internal DerInteger TagOneValue;

    public IssuerSerial() : base() {
      this.Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      this.Name.Encode(encoder);
      /* if */if (this.TagZeroValue != null) {
        // The tag is set again just before writing, so a value built in code is still written with
        // its context tag rather than the INTEGER tag.
        this.TagZeroValue.SetTag(128 + 0);
        this.TagZeroValue.Encode(encoder);
      }
      /* if */if (this.TagOneValue != null) {
        this.TagOneValue.SetTag(128 + 1);
        this.TagOneValue.Encode(encoder);
      }
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    /// <summary>
    /// Every field is optional here. Name is read only when the next tag is INTEGER (2), and each
    /// context-tagged value is created only when its tag is seen.
    /// </summary>
    protected internal override int DecodeBody(byte[] b, int i) {
      /* if */if (this.HasMore(b, i) && this.PeekTag(b, i) == 2)
        i = this.Name.Decode(b, i);
      /* if */if (this.HasMore(b, i) && this.PeekTag(b, i) == (128 + 0)) {
        this.TagZeroValue = new DerInteger();
        this.TagZeroValue.SetTag(128 + 0);
        i = this.TagZeroValue.Decode(b, i);
      }
      /* if */if (this.HasMore(b, i) && this.PeekTag(b, i) == (128 + 1)) {
        this.TagOneValue = new DerInteger();
        this.TagOneValue.SetTag(128 + 1);
        i = this.TagOneValue.Decode(b, i);
      }
      i = Finish(b, i);
      return i;
    }

  }

  /// <summary>
  /// A context-specific constructed [0] wrapper (tag 160) whose contents are not parsed.
  /// </summary>
  internal sealed class ExplicitTagZero : DerValue {
    public ExplicitTagZero() : base() {
      this.Tag = (128 + 32);
    }
  }

  /// <summary>
  /// The same as ExplicitTagZero, but for [1] (tag 161).
  /// </summary>
  internal sealed class ExplicitTagOne : DerValue {
    public ExplicitTagOne() : base() {
      this.Tag = (128 + 32 + 1);
    }
  }

  /// <summary>
  /// Three leading fields, then an optional [0] bit string, then any remaining bytes of the body
  /// kept raw in RawKey.
  /// </summary>
  internal class CertificateKeyInfo : DerValue {
    internal DerSmallInteger Algorithm = new DerSmallInteger();
    internal KeyVersionField KeyVersion = new KeyVersionField();
    internal ParametersField KeyParameters = new ParametersField();
    internal DerTaggedBitString PublicKeyBits = new DerTaggedBitString();
    internal byte[] RawKey = null;
    private bool parsed = false;

    public CertificateKeyInfo() : base() {
      this.Tag = 48;
      // The bit string starts absent and is marked present only when decoding finds tag 160 at its
      // position.
      this.PublicKeyBits.SetPresent(false);
      ((DerValue)(this.PublicKeyBits)).Tag = 128 + 32;
    }

    /// <summary>
    /// RawKey is appended unchanged after the optional bit string, so bytes that were not parsed
    /// are written back in the same place.
    /// </summary>
    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      this.Algorithm.Encode(encoder);
      this.KeyVersion.Encode(encoder);
      this.KeyParameters.Encode(encoder);
      /* if */if (this.PublicKeyBits.IsPresent()) {
        this.PublicKeyBits.SetTag(128 + 32);
        this.PublicKeyBits.Encode(encoder);
      }
      /* if */if (this.RawKey != null)
        encoder.Append(this.RawKey);
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int i) {
      // j is the end of this structure's body, found by adding Length to the start index.
      int j = i + Length;
      i = this.Algorithm.Decode(b, i);
      if (!this.Algorithm.Decoded)
        return i;
      i = this.KeyVersion.Decode(b, i);
      if (!this.KeyVersion.Decoded)
        return i;
      i = this.KeyParameters.Decode(b, i);
      if (!this.KeyParameters.Decoded)
        return i;
      else /* if */if (i == j) {
        // If the body ends right after the parameters, there is nothing optional left to read.
        i = Finish(b, i);
        return i;
      }
      /* if */if (!this.parsed) {
        /* if */if (!(i < b.Length))
          return i;
        this.DetectPublicKeyBits(b, i);
      }
      /* if */if (this.PublicKeyBits.IsPresent())
        i = this.PublicKeyBits.Decode(b, i);
      /* if */if (i < j && !(j > b.Length)) {
        // Leftover bytes up to the body end are copied only when that end lies inside the array;
        // otherwise RawKey stays null.
        this.RawKey = StringUtil.CopyOf(b, i, j - i);
        i = j;
      }
      i = Finish(b, i);
      return i;
    }

    /// <summary>
    /// Runs once per instance. If the tag does not match, the flag stays false and the remaining
    /// bytes are kept as RawKey instead.
    /// </summary>
    private void DetectPublicKeyBits(byte[] b, int i) {
      if (this.PeekTag(b, i) == (128 + 32))
        this.PublicKeyBits.SetPresent(true);
      this.parsed = true;
    }

  }

  internal sealed class ParametersField : DerAny {
    public ParametersField() : base() {}
  }

  internal sealed class KeyVersionField : DerPrimitive {
    public KeyVersionField() : base() {}

  }

  /// <summary>
  /// An RSA private key record: version, modulus, two exponents, two primes, two prime exponents, a
  /// coefficient and an optional list of extra primes.
  /// </summary>
  internal sealed class RsaPrivateKey : DerValue {
    internal DerSmallInteger Version = new DerSmallInteger();
    internal DerBigInteger Modulus = new DerBigInteger();
    internal DerBigInteger PublicExponent = new DerBigInteger();
    internal DerBigInteger PrivateExponent = new DerBigInteger();
    internal DerBigInteger Prime1 = new DerBigInteger();
    internal DerBigInteger Prime2 = new DerBigInteger();
    internal DerBigInteger Exponent1 = new DerBigInteger();
    internal DerBigInteger Exponent2 = new DerBigInteger();
    internal DerBigInteger Coefficient = new DerBigInteger();
    internal OtherPrimeInfoList OtherPrimes = new OtherPrimeInfoList();
    bool otherPrimesChecked = false;

    public RsaPrivateKey() : base() {
      this.Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      this.Version.Encode(encoder);
      this.Modulus.Encode(encoder);
      this.PublicExponent.Encode(encoder);
      this.PrivateExponent.Encode(encoder);
      this.Prime1.Encode(encoder);
      this.Prime2.Encode(encoder);
      this.Exponent1.Encode(encoder);
      this.Exponent2.Encode(encoder);
      this.Coefficient.Encode(encoder);
      /* if */if (this.OtherPrimes.IsPresent()) {
        // The tag is set to 48 just before writing, the same tag the list is decoded with.
        this.OtherPrimes.SetTag(32 + 16);
        this.OtherPrimes.Encode(encoder);
      }
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    /// <summary>
    /// The nine fixed fields are read in order, and the method returns at the first one that fails
    /// to decode.
    /// </summary>
    protected internal override int DecodeBody(byte[] b, int i) {
      i = this.Version.Decode(b, i);
      if (!this.Version.Decoded)
        return i;
      i = this.Modulus.Decode(b, i);
      if (!this.Modulus.Decoded)
        return i;
      i = this.PublicExponent.Decode(b, i);
      if (!this.PublicExponent.Decoded)
        return i;
      i = this.PrivateExponent.Decode(b, i);
      if (!this.PrivateExponent.Decoded)
        return i;
      i = this.Prime1.Decode(b, i);
      if (!this.Prime1.Decoded)
        return i;
      i = this.Prime2.Decode(b, i);
      if (!this.Prime2.Decoded)
        return i;
      i = this.Exponent1.Decode(b, i);
      if (!this.Exponent1.Decoded)
        return i;
      i = this.Exponent2.Decode(b, i);
      if (!this.Exponent2.Decoded)
        return i;
      i = this.Coefficient.Decode(b, i);
      if (!this.Coefficient.Decoded)
        return i;
      /* if */if (!this.otherPrimesChecked) {
        /* if */if (!(i < b.Length))
          return Finish(b, i);
        // The extra-prime list is looked for only when bytes remain; at the end of the array the
        // method finishes right away.
        this.DetectOtherPrimes(b, i);
      }
      /* if */if (this.OtherPrimes.IsPresent())
        i = this.OtherPrimes.Decode(b, i);
      i = Finish(b, i);
      return i;
    }

    /// <summary>
    /// The list counts as present only when the next tag is 48 (SEQUENCE); presence is decided once
    /// per instance.
    /// </summary>
    private void DetectOtherPrimes(byte[] b, int i) {
      if (this.PeekTag(b, i) == (32 + 16))
        this.OtherPrimes.SetPresent(true);
      otherPrimesChecked = true;
    }

  }

  /// <summary>
  /// A SEQUENCE of extra-prime entries; encoding throws code 222 if any item has another type.
  /// </summary>
  internal sealed class OtherPrimeInfoList : DerList {
    public OtherPrimeInfoList() : base() {
      ((DerValue)(this)).Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      for (int i = 0;i < Items.Count;i++) {
        if (!(Items[i] is OtherPrimeInfo))
          throw new SshException(222, "Type validation error in OtherPrimeInfos.");
        ((OtherPrimeInfo)Items[i]).Encode(encoder);
      }
      encoder.Wrap(((DerValue)this).Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override DerValue CreateItem() {
      return new OtherPrimeInfo();
    }

  }

  /// <summary>
  /// One extra prime with its exponent and coefficient, read in that fixed order.
  /// </summary>
  internal sealed class OtherPrimeInfo : DerValue {
    internal DerInteger Prime = new DerInteger();
    internal DerInteger Exponent = new DerInteger();
    internal DerInteger CrtCoefficient = new DerInteger();

    public OtherPrimeInfo() : base() {
      this.Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      this.Prime.Encode(encoder);
      this.Exponent.Encode(encoder);
      this.CrtCoefficient.Encode(encoder);
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int i) {
      i = Prime.Decode(b, i);
      if (!this.Prime.Decoded)
        return i;
      i = Exponent.Decode(b, i);
      if (!this.Exponent.Decoded)
        return i;
      i = CrtCoefficient.Decode(b, i);
      if (!this.CrtCoefficient.Decoded)
        return i;
      i = Finish(b, i);
      return i;
    }

  }

  /// <summary>
  /// Adds nothing to DerBigInteger; only the type name differs.
  /// </summary>
  internal sealed class IntegerField : DerBigInteger {
    public IntegerField() : base() {}
  }

  /// <summary>
  /// Three big integers read and written in fixed order: prime, subprime and generator.
  /// </summary>
  internal sealed class DssParameters : DerValue {
    internal DerBigInteger Prime = new DerBigInteger();
    internal DerBigInteger Subprime = new DerBigInteger();
    internal DerBigInteger Generator = new DerBigInteger();

    public DssParameters() : base() {
      this.Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      Prime.Encode(encoder);
      this.Subprime.Encode(encoder);
      this.Generator.Encode(encoder);
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int i) {
      i = Prime.Decode(b, i);
      if (!this.Prime.Decoded)
        return i;
      i = this.Subprime.Decode(b, i);
      if (!this.Subprime.Decoded)
        return i;
      i = this.Generator.Decode(b, i);
      if (!this.Generator.Decoded)
        return i;
      i = Finish(b, i);
      return i;
    }

  }

  /// <summary>
  /// Only encodes. It writes an outer SEQUENCE holding integer 0, an algorithm part (a fixed OID
  /// followed by the key's curve OID) and the key record as bytes written with tag 4.
  /// </summary>
  internal sealed class EcPublicKeyInfo : DerValue {
    internal CertificateKey PublicKeyData;

    public EcPublicKeyInfo() : base() {
      this.Tag = 48;
    }

    /// <summary>
    /// The key record inside holds integer 1, the private key bytes written with tag 4, and an
    /// optional [1] constructed part (tag 161) containing the point.
    /// </summary>
    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      encoder.BeginSequence();
      encoder.WriteOid("1.2.840.10045.2.1");
      encoder.WriteOid(this.PublicKeyData.GetCurveOid());
      DerEncoder type = new DerEncoder();
      type.BeginSequence();
      type.WriteInteger(1);
      type.WriteBytes(this.PublicKeyData.PrivateKey, 4);
      /* if */if (this.PublicKeyData.PublicX != null && this.PublicKeyData.PublicY != null && this.PublicKeyData.PublicX.Length != 0 && this.PublicKeyData.PublicY.Length != 0) {
        // The point is added only when both coordinate arrays are non-null and non-empty;
        // otherwise the [1] part is left out.
        byte[] point = this.PublicKeyData.EncodePoint(false);
        DerEncoder type1 = new DerEncoder();
        type1.BeginTag(128 + 32 + 1);
        type1.Wrap(point, 3);
        type1.EndTag();
        type.WriteEncoder(type1);
      }
      // The outer sequence is built last because it needs the finished algorithm part and key
      // record as bytes.
      DerEncoder wo1 = new DerEncoder();
      wo1.BeginSequence();
      wo1.WriteInteger(0);
      wo1.Write(encoder.ToArray());
      wo1.WriteBytes(type.EndSequence(), 4);
      output.Write(wo1.ToArray());
    }

  }

  /// <summary>
  /// Only encodes. It writes a version, an OID named by Name, the salt and an optional trailing
  /// field.
  /// </summary>
  internal sealed class EncryptedPayloadHeader : DerValue {
    internal String Name;
    internal byte[] Salt;
    internal byte[] Extra;

    public EncryptedPayloadHeader() : base() {
      this.Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      // The version depends on Extra: null or empty gives 0 and leaves out the last field; any
      // non-empty Extra gives 1 and is written with tag 129.
      bool flag = this.Extra != null && this.Extra.Length != (0 + 0x0);
      int integer = flag ? 1 : 0;
      DerEncoder wo = new DerEncoder();
      wo.OpenSequence();
      wo.WriteInteger(integer);
      wo.OpenSequence();
      wo.WriteOid(this.Name);
      wo.CloseSequence();
      wo.BeginTag(0 + 0x004);
      // The salt is written with tag 4 inside a region opened with tag 4.
      wo.WriteBytes(this.Salt, 4);
      wo.EndTag();
      /* if */if (flag)
        wo.WriteBytes(this.Extra, 128 + 0x001);
      wo.CloseSequence();
      output.Write(wo.ToArray());
    }

  }

  /// <summary>
  /// A header record, a primitive value and an encoder-backed value read in that order; reading
  /// stops at the first part that fails.
  /// </summary>
  internal sealed class PrivateKeyInfo : DerValue {
    internal EcPrivateKey Header = new EcPrivateKey();
    internal DerPrimitive Version = new DerPrimitive();
    internal AsnEncoder Attributes = new AsnEncoder();

    public PrivateKeyInfo() : base() {
      this.Tag = 48;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      this.Header.Encode(encoder);
      this.Version.Encode(encoder);
      this.Attributes.Encode(encoder);
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int i) {
      i = this.Header.Decode(b, i);
      if (!this.Header.Decoded)
        return i;
      i = Version.Decode(b, i);
      if (!this.Version.Decoded)
        return i;
      i = Attributes.Decode(b, i);
      if (!this.Attributes.Decoded)
        return i;
      i = Finish(b, i);
      return i;
    }

  }

  /// <summary>
  /// Reads an integer, a curve name, a key structure and a bit string in fixed order, stopping at
  /// the first part that fails.
  /// </summary>
  internal sealed class EcPrivateKey : DerValue {
    internal DerSmallInteger Algorithm = new DerSmallInteger();
    internal DerCurveName Curve = new DerCurveName();
    internal SubjectPublicKeyInfo2 PublicKey = new SubjectPublicKeyInfo2();
    internal DerTaggedBitString PrivateBits = new DerTaggedBitString();

    /// <summary>
    /// The bit string's tag is set to 160 here, so it is both written and expected as a [0]
    /// constructed element.
    /// </summary>
    public EcPrivateKey() : base() {
      this.Tag = 48;
      ((DerValue)(this.PrivateBits)).Tag = 128 + 32;
    }

    public override void Encode(DerEncoder output) {
      DerEncoder encoder = new DerEncoder();
      this.Algorithm.Encode(encoder);
      this.Curve.Encode(encoder);
      this.PublicKey.Encode(encoder);
      this.PrivateBits.Encode(encoder);
      encoder.Wrap(this.Tag);
      output.Write(encoder.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int i) {
      i = this.Algorithm.Decode(b, i);
      if (!this.Algorithm.Decoded)
        return i;
      i = Curve.Decode(b, i);
      if (!this.Curve.Decoded)
        return i;
      i = PublicKey.Decode(b, i);
      if (!this.PublicKey.Decoded)
        return i;
      i = PrivateBits.Decode(b, i);
      if (!this.PrivateBits.Decoded)
        return i;
      i = Finish(b, i);
      return i;
    }

  }

  /// <summary>
  /// Decrypts a source stream as it is read, keeping one partly filled or whole block back for the
  /// final transform.
  /// </summary>
  internal sealed class CryptoReadStream : ByteStream {
    private ByteStream inner = null;
    private ICryptoTransform transform = null;
    private byte[] buffer = null;
    private int position = 0;
    private int length = 0;
    /// <summary>
    /// The number of bytes at the end of the buffer that are held back from TransformBlock; this is
    /// never zero after a read, because a zero remainder is replaced by a full block.
    /// </summary>
    private int remainder = 0;
    /// <summary>
    /// The offset where the held-back bytes begin; -1 until the first read from the source.
    /// </summary>
    private int blockEnd = -1;
    private int blockSize = 0;
    /// <summary>
    /// Set once the final block has gone through the transform; after that, every refill reports
    /// length -1.
    /// </summary>
    private bool finished = false;

    public CryptoReadStream(ByteStream source,ICryptoTransform cryptoTransform) : base() {
      this.inner = source;
      this.transform = cryptoTransform;
      this.blockSize = CryptoHelpers.GetBlockSize(cryptoTransform);
      // The buffer holds 10000 blocks; with a 16-byte block that is 160000 bytes.
      this.buffer = new byte[CryptoHelpers.GetBlockSize(cryptoTransform) * 10000];
    }

    /// <summary>
    /// Runs the final transform on the held-back bytes, replacing the buffer with the result; any
    /// failure is rethrown as code 2803.
    /// </summary>
    public void FinishTransform() {
      try {
        this.buffer = transform.TransformFinalBlock(this.buffer, this.blockEnd, remainder);
        this.length = this.buffer.Length;
        finished = true;
      }
      catch(Exception) {
        throw new SshException(2803, "Could not decode message.");
      }
    }

    /// <summary>
    /// Refills the buffer: moves the held-back bytes to the front, reads more from the source,
    /// decrypts everything before the last (partial or full) block, and finalizes when the source
    /// is empty.
    /// </summary>
    private void FillBuffer() {
      this.length = (position = 0);
      if (finished)
        this.length = -1;
      else {
        /* if */if (this.blockEnd > -1) {
          // The held-back tail is moved to the front, and the new read is placed after it so the
          // cipher blocks stay contiguous.
          Array.Copy(this.buffer, this.blockEnd, this.buffer, 0, this.remainder);
          this.length = this.inner.Read(this.buffer, this.remainder, this.buffer.Length - this.remainder);
          if (this.length < 0)
            this.length = 0;
          this.length += this.remainder;
          // For 100 bytes with 16-byte blocks, the remainder is 4 and blockEnd is 96. For exactly
          // 96 bytes, the remainder becomes 16 and blockEnd 80, so a whole block is still held
          // back.
          this.remainder = this.length % this.blockSize;
          if (this.remainder == 0)
            this.remainder = this.blockSize;
          // When the source returns nothing, no held-back bytes exist and blockEnd is 0, which
          // leads to FinishTransform.
          this.blockEnd = this.length == 0 ? 0 : this.length - this.remainder;
        }
        else {
          this.length = this.inner.Read(this.buffer, 0, this.buffer.Length);
          this.remainder = this.length % this.blockSize;
          if (this.remainder == 0)
            this.remainder = this.blockSize;
          this.blockEnd = this.length - this.remainder;
        }
        /* if */if (this.length > 0 && this.blockEnd > 0) {
          byte[] decrypted = new byte[this.blockEnd];
          try {
            // TransformBlock may return fewer bytes than it was given, so length becomes the count
            // of decrypted bytes that can be read.
            this.length = transform.TransformBlock(buffer, 0, this.blockEnd, decrypted, 0);
          }
          catch(Exception ex) {
            throw new SshException(2801, "Unknown crypto error: " + SshException.Describe(ex));
          }
          // The decrypted bytes overwrite the front of the buffer; the held-back bytes from
          // blockEnd onward stay in place for the next refill.
          Array.Copy(decrypted, 0, buffer, 0, decrypted.Length);
          /* if */if (this.length == 0)
            FillBuffer();
        }
        else
          /* if */if (this.length == 0 || this.blockEnd <= 0)
            FinishTransform();
      }
    }

    /// <summary>
    /// Returns the next plain byte as 0 to 255, refilling first when the buffer is used up; returns
    /// -1 once no bytes remain.
    /// </summary>
    public override int ReadByte() {
      /* if */if (!(this.position < this.length)) {
        FillBuffer();
        /* if */if (!(this.length > 0))
          return -1;
      }
      return this.buffer[position++] & 255;
    }

    /// <summary>
    /// Copies from the buffer and refills as needed until j bytes are copied or the data ends. It
    /// returns the count copied, or -1 if none were.
    /// </summary>
    public override int Read(byte[] b, int i, int j) {
      int k;
      for(k = 0;k < j;) {
        /* if */if (!(this.position < this.length))
          FillBuffer();
        /* if */if (!(this.length > 0))
          break;
        int l = Math.Min(j - k, this.length - this.position);
        Array.Copy(this.buffer, position, b, i + k, l);
        k += l;
        position += l;
      }
      return k == 0 ? -1 : k;
    }

    /// <summary>
    /// Does the same work as FillBuffer, but awaits the source read and any recursive refill.
    /// </summary>
    private async Task FillBufferAsync() {
      this.length = (position = 0);
      /* if */if (finished)
        this.length = -1;
      else {
        /* if */if (this.blockEnd > -1) {
          Array.Copy(this.buffer, this.blockEnd, this.buffer, 0, this.remainder);
          this.length = await this.inner.ReadAsync(this.buffer, this.remainder, this.buffer.Length - this.remainder);
          if (this.length < 0)
            this.length = 0;
          this.length += this.remainder;
          this.remainder = this.length % this.blockSize;
          if (this.remainder == 0)
            this.remainder = this.blockSize;
          this.blockEnd = this.length == 0 ? 0 : this.length - this.remainder;
        }
        else {
          this.length = await this.inner.ReadAsync(this.buffer, 0, this.buffer.Length);
          this.remainder = this.length % this.blockSize;
          if (this.remainder == 0)
            this.remainder = this.blockSize;
          this.blockEnd = this.length - this.remainder;
        }
        /* if */if (this.length > 0 && this.blockEnd > 0) {
          byte[] decrypted = new byte[this.blockEnd];
          try {
            this.length = transform.TransformBlock(buffer, 0, this.blockEnd, decrypted, 0);
          }
          catch(Exception ex) {
            throw new SshException(2801, "Unknown crypto error: " + SshException.Describe(ex));
          }
          Array.Copy(decrypted, 0, buffer, 0, decrypted.Length);
          /* if */if (this.length == 0)
            await this.FillBufferAsync();
        }
        else
          /* if */if (this.length == 0 || this.blockEnd <= 0)
            FinishTransform();
      }
    }

    /// <summary>
    /// Works like Read, but refills through FillBufferAsync.
    /// </summary>
    public override async Task<int> ReadAsync(byte[] b,int i,int j,System.Threading.CancellationToken token) {
      int k;
      for(k = 0;k < j;) {
        /* if */if (!(this.position < this.length))
          await this.FillBufferAsync();
        /* if */if (!(this.length > 0))
          break;
        int l = Math.Min(j - k, this.length - this.position);
        Array.Copy(this.buffer, position, b, i + k, l);
        k += l;
        position += l;
      }
      return k == 0 ? -1 : k;
    }

    /// <summary>
    /// An estimate rounded up to whole blocks, with one extra block added when the total is already
    /// a multiple: with a block of 16, 20 bytes gives 32 and 32 gives 48.
    /// </summary>
    public override int Available() {
      int i = (this.length - this.position) + this.inner.Available();
      int j = i % CryptoHelpers.GetBlockSize(this.transform);
      if (j > 0)
        i = i - j + CryptoHelpers.GetBlockSize(this.transform);
      else
        i += CryptoHelpers.GetBlockSize(this.transform);
      return i > 0 ? i : 0;
    }

    /// <summary>
    /// Skips raw bytes in the source directly; the buffer and the transform are not involved.
    /// </summary>
    public override long Skip(long l) {
      return inner.Skip(l);
    }

    /// <summary>
    /// Only the source stream is closed; the transform is not released here.
    /// </summary>
    public override void Close() {
      inner.Close();
    }

  }

}
/* namespace */

#pragma warning restore 1591
