/*
 * Elliptic-curve domain data: AffinePoint is an x and y pair with a shared Infinity instance whose
 * coordinates are null. EcDomainParameters bundles a curve, a generator point, an order and a
 * cofactor, and its constructor rejects any null argument, an order for which order.J() is not 1,
 * and a cofactor of zero or less.
 */
namespace SftpClient
{
	using System;
	using nsoftware.RaldaRix;
	internal sealed class AffinePoint
	{
		private ValueItem x = null;
		private ValueItem y = null;
		/// <summary>
		/// Used only for Infinity, whose x and y stay null.
		/// </summary>
		private AffinePoint()
		{
			x = y = null;
		}
		public AffinePoint(ValueItem affineX, ValueItem affineY)
		{
			// Public construction always needs both coordinates, so only Infinity has nulls.
			if (affineX == null || affineY == null)
			{
				throw new NullReferenceException("Affine coordinate x or y is null");
			}
			this.x = affineX;
			this.y = affineY;
		}
		public ValueItem GetX()
		{
			return this.x;
		}
		public ValueItem GetY()
		{
			return this.y;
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
			// Infinity equals only itself, which the reference check above already covered;
			// stopping here avoids reading its null coordinates.
			if (this == Infinity)
			{
				return false;
			}
			if (!obj.GetType().Equals(base.GetType()))
			{
				return false;
			}
			return this.x.Equals(((AffinePoint)obj).x) && this.y.Equals(((AffinePoint)obj).y);
		}
		public override int GetHashCode()
		{
			// Infinity hashes to 0 so its null coordinates are never touched.
			if (this.Equals(Infinity))
			{
				return 0;
			}
			return this.x.GetHashCode() << 5 + this.y.GetHashCode();
		}
		public static readonly AffinePoint Infinity = new AffinePoint();
	}
	internal sealed class EcDomainParameters
	{
		private EllipticCurve curve = null;
		private AffinePoint generator = null;
		private ValueItem order = null;
		private int cofactor = 0;
		public EcDomainParameters(EllipticCurve curve, AffinePoint generator, ValueItem order, int cofactor)
		{
			if (curve == null)
			{
				throw new NullReferenceException("Curve is null");
			}
			if (generator == null)
			{
				throw new NullReferenceException("G is null");
			}
			if (order == null)
			{
				throw new NullReferenceException("N is null");
			}
			// The message treats order.J() not being 1 as a non-positive order.
			if (!order.J().Equals(1))
			{
				throw new ArgumentException("N is not positive");
			}
			if (!(cofactor > 0))
			{
				throw new ArgumentException("H is not positive");
			}
			this.curve = curve;
			this.generator = generator;
			this.order = order;
			this.cofactor = cofactor;
		}
		public EllipticCurve GetCurve()
		{
			return this.curve;
		}
		public AffinePoint GetGenerator()
		{
			return this.generator;
		}
		public ValueItem GetOrder()
		{
			return this.order;
		}
	}
}
