/*
 * Gives derived classes a shallow copy through MemberwiseClone, so reference fields are shared
 * between copy and original. Equals and GetHashCode pass straight to the base class.
 */
using System;

namespace App.DataProvider.EvdeFen
{
	abstract class CloneableBase : ObjectBase, System.ICloneable
	{
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected CloneableBase()
        {
        }
	}
}
