/*
 * Holds a curve definition made of a field, two coefficients and an optional seed. The constructor
 * checks for nulls, then range-checks both coefficients against the field, and only then stores
 * anything; equality compares all four parts, the seeds by content.
 */
using System;
using System.Linq;

namespace rfo170L
{
	internal sealed class JSi
	{
		private JSY curveField = null;

		private Jwt firstCoefficient = null;

		private Jwt secondCoefficient = null;

		private byte[] seed = null;

		public JSi(JSY field, Jwt first, Jwt second, byte[] seed)
		{
			if (field == null)
			{
				throw new NullReferenceException("field is null");
			}
			if (first == null)
			{
				throw new NullReferenceException("first coefficient is null");
			}
			if (second == null)
			{
				throw new NullReferenceException("second coefficient is null");
			}
			// The null checks run first, so CheckCoefficient never sees a null; the first
			// coefficient is checked before the second, so its error is the one reported when both
			// are bad.
			JSi.CheckCoefficient(field, first, "first coefficient");
			JSi.CheckCoefficient(field, second, "second coefficient");
			this.curveField = field;
			this.firstCoefficient = first;
			this.secondCoefficient = second;
			// A null seed stays null, and J() then returns null rather than an array.
			if (seed != null)
			{
				this.seed = JYo.A(seed);
			}
		}

		public JSY h()
		{
			return this.curveField;
		}

		public Jwt r()
		{
			return this.firstCoefficient;
		}

		public Jwt x()
		{
			return this.secondCoefficient;
		}

		public byte[] J()
		{
			return (this.seed != null) ? JYo.A(this.seed) : null;
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(null, obj))
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != base.GetType())
			{
				return false;
			}
			JSi other = (JSi)obj;
			// Two null seeds count as equal; a null seed and a non-null one never do.
			return this.curveField.Equals(other.curveField) && this.firstCoefficient.Equals(other.firstCoefficient) && this.secondCoefficient.Equals(other.secondCoefficient) && (this.seed == null ? other.seed == null : other.seed != null && this.seed.SequenceEqual(other.seed));
		}

		public override int GetHashCode()
		{
			// Only the seed's length enters the hash, so seeds of equal length with different
			// bytes collide, which still gives equal objects equal hashes.
			return (this.curveField.GetHashCode() << 6) + (this.firstCoefficient.GetHashCode() << 4) + (this.secondCoefficient.GetHashCode() << 2) + ((this.seed == null) ? 0 : this.seed.Length);
		}

		private static void CheckCoefficient(JSY field, Jwt coefficient, string label)
		{
			// Only JSb fields are checked; with any other JSY a coefficient passes untested. For a
			// JSb, Uo against the prime must return 1 and the coefficient's r() must not be
			// negative.
			if (field is JSb)
			{
				Jwt prime = ((JSb)field).w();
				if (prime.Uo(coefficient) != 1)
				{
					throw new ArgumentException(label + " is too large");
				}
				if (coefficient.r() < 0)
				{
					throw new ArgumentException(label + " is negative");
				}
			}
		}
	}
}
