/*
 * Gives subclasses a shallow copy through MemberwiseClone. Equality and hashing stay
 * reference-based. GetLabel returns null and Assign does nothing unless a subclass overrides them.
 */
using System;

namespace App.DataProvider.EvdeFen
{
	internal abstract class CloneableRecord : RuntimeEnvironment, ICloneable
	{
		public virtual object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}

		public override bool Equals(object other)
		{
			bool result = base.Equals(other);
			return result;
		}

		public override int GetHashCode()
		{
			int result = base.GetHashCode();
			return result;
		}

		public virtual string GetLabel()
		{
			string result = null;
			return result;
		}

		public virtual void Assign(CloneableRecord other)
		{
		}
	}
}
