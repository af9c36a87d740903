/*
 * Represents a point by two affine coordinates, plus a shared coordinate-less instance J that
 * other classes compare against in order to refuse it. Ordinary points compare by value, while J
 * equals only itself.
 */
using System;

namespace rfo170L
{
	internal sealed class JSS
	{
		private Jwt affineX = null;

		private Jwt affineY = null;

		private JSS()
		{
			this.affineX = (this.affineY = null);
		}

		public JSS(Jwt x, Jwt y)
		{
			if (x == null || y == null)
			{
				throw new NullReferenceException("Affine coordinate x or y is null");
			}
			this.affineX = x;
			this.affineY = y;
		}

		public Jwt t()
		{
			return this.affineX;
		}

		public Jwt d()
		{
			return this.affineY;
		}

		/// <summary>
		/// The reference check runs first, so J equals itself; any other comparison made on J
		/// returns false before its null coordinates are touched.
		/// </summary>
		public override bool Equals(object obj)
		{
			return !object.ReferenceEquals(null, obj) && (object.ReferenceEquals(this, obj) || (!object.ReferenceEquals(this, JSS.J) && (obj.GetType() == base.GetType() && (this.affineX.Equals(((JSS)obj).affineX) && this.affineY.Equals(((JSS)obj).affineY)))));
		}

		public override int GetHashCode()
		{
			// J reaches this branch through the reference check in Equals, so it hashes to 0.
			if (this.Equals(JSS.J))
			{
				return 0;
			}
			return this.affineX.GetHashCode() << 5 + this.affineY.GetHashCode();
		}

		public static readonly JSS J = new JSS();
	}
}
