/*
 * Holds XML declaration defaults, version 1.0, utf-8 and standalone, with a shallow Clone.
 */
namespace rxo180C {
    internal class CIz : CIH {
        private string version = "1.0", encoding = "utf-8";
        private bool standalone = true;
        public CIz(){}
        public override object Clone() {
            object c = MemberwiseClone();
            return c;
        }
    }
}
