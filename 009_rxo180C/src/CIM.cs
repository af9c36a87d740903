/*
 * Row cursor that keeps every row it is given in memory, so once rows are held later passes reuse
 * the list instead of reading bwp again. sk(row) appends, sQ advances bwq within the limit W.K
 * counted after the W.h skipped rows, and sd returns the row at bwq.
 */
namespace rxo180C {
    internal sealed class CIM : CIk {
        public CIM(string name, CIf settings, CIC source) : base(name, settings, source){
            this.bwq = -1;
        }
        private readonly NCu<object[]> rows = new NCu<object[]>();

        public override void sk(object[] row) {
            this.rows.Add(row);
        }
        public override object[] sd() {
            object[] c = this.rows.Mp(bwq);
            return c;
        }
        /// <summary>
        /// With no rows held it starts bwp reading for sheet H and steps past W.h rows; otherwise
        /// it sets bwq to W.h - 1, e.g. h = 2 gives 1, so the next sQ yields row 2.
        /// </summary>
        public override void sk() {
            if (0 == this.rows.w()) {
                bwp.L(H, this);
                for (int c = W.h; c > 0 && sQ();){
                    --c;
                }
            }  else {
                bwq = W.h - 1;
            }
        }
        public override bool sQ() {
            bool c;
            if (W.K != -1 && bwq + 1 - W.h >= W.K){
                return false;
            }
            c = bwq + 1 < this.rows.w();
            if (!c) {
                Fill();
                c = bwq + 1 < this.rows.w();
            }
            if (c){
                ++bwq;
            }
            return c;
        }
        private void Fill() {
            // Calls bwp.L() until it returns false or has been called W.t times.
            for (int c = 0; bwp.L() && ++c < W.t;);
        }
        public override void st() {
            bwq = -1;
        }
        public void X() {
            this.rows.Clear();
        }
    }
}
