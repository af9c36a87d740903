/*
 * Cursor limited to a CIl area that hands all reading to an inner CIe built with the same batch
 * size. The inner settings skip the rows above the area's start row and, when an end row is set,
 * cap the row count at the area's height.
 */
namespace rxo180C {
    internal sealed class CIx : CIk {
        private readonly CIl range;

        private readonly CIe inner;

        public CIx(CIl location, CIf settings, CIC source) : base(location.E, settings, source) {
            range = location;
            CIf innerSettings = new CIf();
            innerSettings.t = settings.t;
            if (location.w.x != -1)
            {
                // Rows 3 to 7 give K = 5 here and h = 2 below.
                innerSettings.K = location.w.x - location.w.s + 1;
            }
            innerSettings.h = location.w.s - 1;
            inner = new CIe(location.E, innerSettings, source);
        }
        public override object[] sd() {
            object[] c = this.inner.sd();
            if (range.bwt) {
                return c;
            }	else {
                return c;
            }
        }
        public override void sk() {
            this.inner.sk();
            if (W.h > 0) {
                for (int c = W.h; c > 0 && sQ();){
                    --c;
                }
            }
        }
        public override bool sQ() {
            bool c = this.inner.sQ();
            return c;
        }
        public override void st() {
            this.inner.st();
        }

        public override void sk(object[] row) {}
    }
}
