/*
 * Abstract base over NkV that adds a shallow MemberwiseClone copy for ICloneable, while Equals and
 * GetHashCode defer to the base class.
 */
namespace rxo180C {
    using System;
    internal abstract class CIH : NkV, ICloneable {
        public virtual object Clone() {
            object c = this.MemberwiseClone();
            return c;
        }
        public override bool Equals(object other) {
            bool d = base.Equals(other);
            return d;
        }
        public override int GetHashCode() {
            int c = base.GetHashCode();
            return c;
        }
        protected CIH(){}
    }
}
