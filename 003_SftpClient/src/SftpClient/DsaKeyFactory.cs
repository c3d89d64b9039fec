/*
 * Builds DSA key objects from key specs: GeneratePrivate accepts only a DsaPublicKeyParameters and
 * returns a DsaPrivateKey, and GeneratePublic accepts only a DsaPrivateKeyParameters2 and returns
 * a DsaPublicKey; any other spec throws. Both key classes hold one value plus a DsaParameters
 * triple of prime, subprime and generator, and serialize them with Asn1Codec under the DSA OID
 * 1.2.840.10040.4.1. DsaPrivateKey.GetBytes produces the SubjectPublicKeyInfo layout (algorithm,
 * then BIT STRING), and DsaPublicKey.GetBytes produces the PrivateKeyInfo layout (version 0,
 * algorithm, OCTET STRING). Equality compares the four values, not object identity.
 */
namespace SftpClient
{
	using System;
	using nsoftware.RaldaRix;
	internal sealed class DsaKeyFactory : AsymmetricKeyFactory
	{
		internal DsaKeyFactory() : base(null)
		{
		}
		internal DsaKeyFactory(string name) : base(name)
		{
		}
		/// <summary>
		/// The spec type is checked first, so the cast below cannot fail.
		/// </summary>
		public override IValueWriterBase GeneratePrivate(IKeySpec spec)
		{
			if (!(spec is DsaPublicKeyParameters))
			{
				throw new Exception("KeySpec must be a DSA public key spec.");
			}
			return new DsaKeyFactory.DsaPrivateKey((DsaPublicKeyParameters)spec);
		}
		public override IValueReaderBase GeneratePublic(IKeySpec spec)
		{
			if (!(spec is DsaPrivateKeyParameters2))
			{
				throw new Exception("KeySpec must be a DSA public key spec.");
			}
			return new DsaKeyFactory.DsaPublicKey((DsaPrivateKeyParameters2)spec);
		}
		/// <summary>
		/// Holder for the three DSA group values, set only in the constructor and shared by both
		/// key classes through IGroupAccessor.
		/// </summary>
		private sealed class DsaParameters : IGroupAccessor
		{
			private ValueItem prime = null;
			private ValueItem subprime = null;
			private ValueItem generator = null;
			internal DsaParameters(ValueItem prime, ValueItem subprime, ValueItem generator)
			{
				this.prime = prime;
				this.subprime = subprime;
				this.generator = generator;
			}
			public ValueItem GetPrime()
			{
				return this.prime;
			}
			public ValueItem GetSubprime()
			{
				return this.subprime;
			}
			public ValueItem GetGenerator()
			{
				return this.generator;
			}
		}
		private sealed class DsaPrivateKey : IGroupReader, IGroupSource, IValueWriterBase, IBytesProvider
		{
			private ValueItem value = null;
			private IGroupAccessor parameters = null;
			internal DsaPrivateKey(DsaPublicKeyParameters spec)
			{
				// spec.y() becomes the stored value, and spec.b(), spec.D() and spec.k() fill the
				// prime, subprime and generator slots in that order.
				this.value = spec.y();
				this.parameters = new DsaKeyFactory.DsaParameters(spec.b(), spec.D(), spec.k());
			}
			public ValueItem GetPublicValue()
			{
				return this.value;
			}
			public IGroupAccessor GetParameters()
			{
				return this.parameters;
			}
			/// <summary>
			/// Built in stages: the three parameters as INTEGERs (tag 2), then the OID with those
			/// parameters wrapped as a SEQUENCE (48), then the value as an INTEGER. A new Asn1Codec
			/// is used for each stage, so each EncodeToBytes returns only that stage.
			/// </summary>
			public byte[] GetBytes()
			{
				Asn1Codec codec = new Asn1Codec();
				codec.WriteTaggedBytes(this.parameters.GetPrime().W(), 2);
				codec.WriteTaggedBytes(this.parameters.GetSubprime().W(), 2);
				codec.WriteTaggedBytes(this.parameters.GetGenerator().W(), 2);
				byte[] parameterBytes = codec.EncodeToBytes();
				codec = new Asn1Codec();
				codec.WriteObjectId("1.2.840.10040.4.1");
				codec.WriteTaggedBytes(parameterBytes, 48);
				byte[] algorithmBytes = codec.EncodeToBytes();
				codec = new Asn1Codec();
				codec.WriteTaggedBytes(this.value.W(), 2);
				byte[] valueBytes = codec.EncodeToBytes();
				// The extra first byte is left at zero and serves as the BIT STRING unused-bits
				// count; the encoded INTEGER follows it.
				byte[] bitString = new byte[valueBytes.Length + 1];
				Array.Copy(valueBytes, 0, bitString, 1, valueBytes.Length);
				codec = new Asn1Codec();
				codec.WriteTaggedBytes(algorithmBytes, 48);
				codec.WriteTaggedBytes(bitString, 3);
				// The sequence tag is set before the last EncodeToBytes, so the algorithm and the
				// BIT STRING come out under one outer SEQUENCE.
				codec.SetSequenceTag();
				return codec.EncodeToBytes();
			}
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			/// <summary>
			/// Accepts any IGroupReader, not only this class, and compares prime, subprime,
			/// generator and value with their own Equals.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (!(obj is IGroupReader))
				{
					return false;
				}
				IGroupReader other = (IGroupReader)obj;
				IGroupAccessor otherParameters = other.GetParameters();
				return otherParameters.GetPrime().Equals(this.parameters.GetPrime()) && otherParameters.GetSubprime().Equals(this.parameters.GetSubprime()) && otherParameters.GetGenerator().Equals(this.parameters.GetGenerator()) && other.GetPublicValue().Equals(this.value);
			}
		}
		private sealed class DsaPublicKey : IValueSource, IGroupSource, IValueReaderBase, IBytesProvider
		{
			private ValueItem value = null;
			private IGroupAccessor parameters = null;
			internal DsaPublicKey(DsaPrivateKeyParameters2 spec)
			{
				// spec.e() becomes the stored value, and spec.L(), spec.a() and spec.h() fill
				// prime, subprime and generator.
				this.value = spec.e();
				this.parameters = new DsaKeyFactory.DsaParameters(spec.L(), spec.a(), spec.h());
			}
			public ValueItem GetPublicValue()
			{
				return this.value;
			}
			public IGroupAccessor GetParameters()
			{
				return this.parameters;
			}
			/// <summary>
			/// The parameter and algorithm stages match DsaPrivateKey.GetBytes, but the result is
			/// version INTEGER 0, the algorithm SEQUENCE, and the value's INTEGER encoding inside
			/// an OCTET STRING (tag 4).
			/// </summary>
			public byte[] GetBytes()
			{
				Asn1Codec codec = new Asn1Codec();
				codec.WriteTaggedBytes(this.parameters.GetPrime().W(), 2);
				codec.WriteTaggedBytes(this.parameters.GetSubprime().W(), 2);
				codec.WriteTaggedBytes(this.parameters.GetGenerator().W(), 2);
				byte[] parameterBytes = codec.EncodeToBytes();
				codec = new Asn1Codec();
				codec.WriteObjectId("1.2.840.10040.4.1");
				codec.WriteTaggedBytes(parameterBytes, 48);
				byte[] algorithmBytes = codec.EncodeToBytes();
				codec = new Asn1Codec();
				codec.WriteTaggedBytes(this.value.W(), 2);
				byte[] valueBytes = codec.EncodeToBytes();
				codec = new Asn1Codec();
				codec.WriteIntValue(0);
				codec.WriteTaggedBytes(algorithmBytes, 48);
				codec.WriteTaggedBytes(valueBytes, 4);
				codec.SetSequenceTag();
				return codec.EncodeToBytes();
			}
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			/// <summary>
			/// Accepts any IValueSource and compares the same four values as DsaPrivateKey.Equals.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (!(obj is IValueSource))
				{
					return false;
				}
				IValueSource other = (IValueSource)obj;
				IGroupAccessor otherParameters = other.GetParameters();
				return otherParameters.GetPrime().Equals(this.parameters.GetPrime()) && otherParameters.GetSubprime().Equals(this.parameters.GetSubprime()) && otherParameters.GetGenerator().Equals(this.parameters.GetGenerator()) && other.GetPublicValue().Equals(this.value);
			}
		}
	}
}
