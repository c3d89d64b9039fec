/*
 * Describes a curve by its field, two coefficients a and b, and an optional seed; PrimeField is a
 * field backed by a single prime for which prime.J() must be 1. The curve constructor rejects a
 * null field or coefficient, and only for a PrimeField passes each coefficient to
 * CheckCoefficient; other field types skip that check. The seed passes through StringHelper.o both
 * when stored and when returned, and equality covers field, a, b and the seed's contents.
 */
namespace SftpClient
{
	using System;
	using nsoftware.RaldaRix;
	internal sealed class EllipticCurve
	{
		private IIndexProvider field = null;
		private ValueItem a = null;
		private ValueItem b = null;
		private byte[] seed = null;
		public EllipticCurve(IIndexProvider field, ValueItem a, ValueItem b, byte[] seed)
		{
			if (field == null)
			{
				throw new NullReferenceException("field is null");
			}
			if (a == null)
			{
				throw new NullReferenceException("first coefficient is null");
			}
			if (b == null)
			{
				throw new NullReferenceException("second coefficient is null");
			}
			CheckCoefficient(field, a, "first coefficient");
			CheckCoefficient(field, b, "second coefficient");
			this.field = field;
			this.a = a;
			this.b = b;
			// A null seed stays null, and GetSeed then returns null.
			if (seed != null)
			{
				this.seed = StringHelper.o(seed);
			}
		}
		public IIndexProvider GetField()
		{
			return this.field;
		}
		public ValueItem GetCoefficientA()
		{
			return this.a;
		}
		public ValueItem GetCoefficientB()
		{
			return this.b;
		}
		public byte[] GetSeed()
		{
			if (seed != null)
			{
				return StringHelper.o(seed);
			}
			return null;
		}
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}
			if (!obj.GetType().Equals(base.GetType()))
			{
				return false;
			}
			EllipticCurve other = (EllipticCurve)obj;
			// Equal only with the same runtime type, equal field, a and b, and either both seeds
			// null or both present with the same bytes.
			return this.field.Equals(other.field) && this.a.Equals(other.a) && this.b.Equals(other.b) && (seed == null ? other.seed == null : other.seed != null && System.Linq.Enumerable.SequenceEqual(seed, other.seed));
		}
		public override int GetHashCode()
		{
			// The seed enters the hash only through its length, which agrees with Equals because
			// equal seeds have equal lengths.
			return (this.field.GetHashCode() << 6) + (this.a.GetHashCode() << 4) + (this.b.GetHashCode() << 2) + ((seed != null) ? seed.Length : 0);
		}
		/// <summary>
		/// Throws ArgumentException, naming the coefficient, when prime.KS(value) is not 1 or
		/// value.J() is below zero.
		/// </summary>
		private static void CheckCoefficient(IIndexProvider field, ValueItem value, string name)
		{
			if (field is PrimeField)
			{
				ValueItem prime = ((PrimeField)field).GetPrime();
				if (!(prime.KS(value) == 1))
				{
					throw new ArgumentException(name + " is too large");
				}
				if (value.J() < 0)
				{
					throw new ArgumentException(name + " is negative");
				}
			}
		}
	}
	internal sealed class PrimeField : IIndexProvider
	{
		private ValueItem prime = null;
		public PrimeField(ValueItem prime)
		{
			if (prime == null)
			{
				throw new NullReferenceException("P is null");
			}
			// Construction fails when prime is null or prime.J() is not 1.
			if (!prime.J().Equals(1))
			{
				throw new ArgumentException("P is not positive");
			}
			this.prime = prime;
		}
		public int GetIndex()
		{
			return this.prime.L();
		}
		public ValueItem GetPrime()
		{
			return this.prime;
		}
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}
			if (!obj.GetType().Equals(base.GetType()))
			{
				return false;
			}
			// Equality and the hash code rest on the prime alone.
			return this.prime.Equals(((PrimeField)obj).prime);
		}
		public override int GetHashCode()
		{
			return this.prime.GetHashCode();
		}
	}
}
