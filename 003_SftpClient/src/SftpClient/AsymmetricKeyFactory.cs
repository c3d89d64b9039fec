using System;

namespace SftpClient {
  /// <summary>Marker of the key specs an AsymmetricKeyFactory turns into key objects.</summary>
  internal interface IKeySpec {}

  /// <summary>
  /// Builds key objects from key specs for one algorithm (RSA or DSA). GeneratePrivate turns a
  /// public-key spec into the public key object (IValueWriterBase) and GeneratePublic a
  /// private-key spec into the private key object (IValueReaderBase); the key classes call them
  /// dl and dv.
  /// </summary>
  internal abstract class AsymmetricKeyFactory {
    private readonly string provider;

    protected AsymmetricKeyFactory(string provider) { this.provider = provider; }

    public string GetProvider() { return provider; }

    public abstract IValueWriterBase GeneratePrivate(IKeySpec spec);

    public abstract IValueReaderBase GeneratePublic(IKeySpec spec);

    public IValueWriterBase dl(IKeySpec spec) { return GeneratePrivate(spec); }

    public IValueReaderBase dv(IKeySpec spec) { return GeneratePublic(spec); }

    /// <summary>The factory for an algorithm from the default provider.</summary>
    public static AsymmetricKeyFactory e(string algorithm) { return h(algorithm, null); }

    /// <summary>The factory for an algorithm from a named provider; this build has one provider of its own.</summary>
    public static AsymmetricKeyFactory h(string algorithm, string provider) {
      switch ((algorithm ?? "").ToUpperInvariant()) {
        case "RSA": return new RsaKeyFactory(provider);
        case "DSA": return new DsaKeyFactory(provider);
      }
      throw new EngineException(280, "No key factory for algorithm " + algorithm + ".");
    }
  }

  /// <summary>DSA public key spec: y with the domain p, q, g.</summary>
  internal sealed class DsaPublicKeyParameters : IKeySpec {
    private readonly ValueItem value, prime, subprime, generator;
    public DsaPublicKeyParameters(ValueItem y, ValueItem p, ValueItem q, ValueItem g) { value = y; prime = p; subprime = q; generator = g; }
    public ValueItem y() { return value; }
    public ValueItem b() { return prime; }
    public ValueItem D() { return subprime; }
    public ValueItem k() { return generator; }
  }

  /// <summary>DSA private key spec: x with the domain p, q, g.</summary>
  internal sealed class DsaPrivateKeyParameters2 : IKeySpec {
    private readonly ValueItem value, prime, subprime, generator;
    public DsaPrivateKeyParameters2(ValueItem x, ValueItem p, ValueItem q, ValueItem g) { value = x; prime = p; subprime = q; generator = g; }
    public ValueItem e() { return value; }
    public ValueItem L() { return prime; }
    public ValueItem a() { return subprime; }
    public ValueItem h() { return generator; }
  }

  /// <summary>RSA public key spec.</summary>
  internal sealed class RsaPublicKeyParameters : IKeySpec {
    public readonly ValueItem Modulus, PublicExponent;
    public RsaPublicKeyParameters(ValueItem modulus, ValueItem publicExponent) { Modulus = modulus; PublicExponent = publicExponent; }
  }

  /// <summary>RSA private key spec with the CRT values.</summary>
  internal sealed class RsaPrivateCrtParameters : IKeySpec {
    public readonly ValueItem Modulus, PublicExponent, PrivateExponent, PrimeP, PrimeQ, ExponentP, ExponentQ, Coefficient;
    public RsaPrivateCrtParameters(ValueItem n, ValueItem e, ValueItem d, ValueItem p, ValueItem q, ValueItem dp, ValueItem dq, ValueItem qInv) {
      Modulus = n; PublicExponent = e; PrivateExponent = d; PrimeP = p; PrimeQ = q; ExponentP = dp; ExponentQ = dq; Coefficient = qInv;
    }
  }

  /// <summary>RSA private key spec of modulus and private exponent only.</summary>
  internal sealed class RsaPrivateKeyNoCrt : IKeySpec {
    public readonly ValueItem Modulus, PrivateExponent;
    public RsaPrivateKeyNoCrt(ValueItem n, ValueItem d) { Modulus = n; PrivateExponent = d; }
  }

  /// <summary>
  /// RSA key objects: the public key encodes as SubjectPublicKeyInfo, the private keys as
  /// PKCS #8 PrivateKeyInfo around an RSAPrivateKey (RFC 8017, A.1).
  /// </summary>
  internal sealed class RsaKeyFactory : AsymmetricKeyFactory {
    private const string RsaOid = "1.2.840.113549.1.1.1";

    public RsaKeyFactory(string provider) : base(provider) {}

    public override IValueWriterBase GeneratePrivate(IKeySpec spec) {
      RsaPublicKeyParameters p = spec as RsaPublicKeyParameters;
      if (p == null) throw new EngineException(280, "KeySpec must be an RSA public key spec.");
      return new PublicKey(p.Modulus, p.PublicExponent);
    }

    public override IValueReaderBase GeneratePublic(IKeySpec spec) {
      RsaPrivateCrtParameters crt = spec as RsaPrivateCrtParameters;
      if (crt != null) return new CrtPrivateKey(crt);
      RsaPrivateKeyNoCrt plain = spec as RsaPrivateKeyNoCrt;
      if (plain != null) return new PrivateKey(plain.Modulus, plain.PrivateExponent);
      throw new EngineException(280, "KeySpec must be an RSA private key spec.");
    }

    private static byte[] AlgorithmIdentifier() {
      Asn1Codec codec = new Asn1Codec();
      codec.WriteObjectId(RsaOid);
      codec.WriteNull();
      codec.SetSequenceTag();
      return codec.EncodeToBytes();
    }

    private static byte[] PrivateKeyInfo(ValueItem[] fields) {
      Asn1Codec key = new Asn1Codec();
      key.WriteIntValue(0);
      foreach (ValueItem v in fields) key.WriteTaggedBytes(v.ToByteArray(), 2);
      key.SetSequenceTag();
      Asn1Codec codec = new Asn1Codec();
      codec.WriteIntValue(0);
      codec.WriteRaw(AlgorithmIdentifier());
      codec.WriteTaggedBytes(key.EncodeToBytes(), 4);
      codec.SetSequenceTag();
      return codec.EncodeToBytes();
    }

    private sealed class PublicKey : IFieldSource {
      private readonly ValueItem modulus, exponent;
      public PublicKey(ValueItem modulus, ValueItem exponent) { this.modulus = modulus; this.exponent = exponent; }
      public ValueItem GetModulus() { return modulus; }
      public ValueItem GetPublicExponent() { return exponent; }
      public byte[] GetBytes() {
        Asn1Codec key = new Asn1Codec();
        key.WriteTaggedBytes(modulus.ToByteArray(), 2);
        key.WriteTaggedBytes(exponent.ToByteArray(), 2);
        key.SetSequenceTag();
        Asn1Codec codec = new Asn1Codec();
        codec.WriteRaw(AlgorithmIdentifier());
        codec.WriteBitString(key.EncodeToBytes(), 3);
        codec.SetSequenceTag();
        return codec.EncodeToBytes();
      }
      public override bool Equals(object obj) {
        IFieldSource other = obj as IFieldSource;
        return other != null && other.GetModulus().Equals(modulus) && other.GetPublicExponent().Equals(exponent);
      }
      public override int GetHashCode() { return modulus.GetHashCode(); }
    }

    private class PrivateKey : IKeyProvider2 {
      protected readonly ValueItem modulus, privateExponent;
      public PrivateKey(ValueItem modulus, ValueItem privateExponent) { this.modulus = modulus; this.privateExponent = privateExponent; }
      public ValueItem GetModulus() { return modulus; }
      public ValueItem GetPrivateExponent() { return privateExponent; }
      /// <summary>Without the CRT values the other RSAPrivateKey fields are written as 0.</summary>
      public virtual byte[] GetBytes() {
        ValueItem zero = new ValueItem(1, new byte[] { 0 });
        return PrivateKeyInfo(new[] { modulus, zero, privateExponent, zero, zero, zero, zero, zero });
      }
    }

    private sealed class CrtPrivateKey : PrivateKey, IValueTable {
      private readonly RsaPrivateCrtParameters spec;
      public CrtPrivateKey(RsaPrivateCrtParameters spec) : base(spec.Modulus, spec.PrivateExponent) { this.spec = spec; }
      public ValueItem GetPublicExponent() { return spec.PublicExponent; }
      public ValueItem GetPrimeP() { return spec.PrimeP; }
      public ValueItem GetPrimeQ() { return spec.PrimeQ; }
      public ValueItem GetExponentP() { return spec.ExponentP; }
      public ValueItem GetExponentQ() { return spec.ExponentQ; }
      public ValueItem GetCoefficient() { return spec.Coefficient; }
      public override byte[] GetBytes() {
        return PrivateKeyInfo(new[] { spec.Modulus, spec.PublicExponent, spec.PrivateExponent, spec.PrimeP, spec.PrimeQ, spec.ExponentP, spec.ExponentQ, spec.Coefficient });
      }
    }
  }
}
