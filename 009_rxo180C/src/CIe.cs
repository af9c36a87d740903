/*
 * Row cursor that holds one batch of rows at a time: when position passes the batch, Refill clears
 * it and reads from bwp until W.t rows arrive or the source ends. position indexes the batch,
 * while bwq counts rows across all batches and is what the W.K limit is measured against.
 */
namespace rxo180C {
    internal sealed class CIe : CIk {
        private readonly NCu<object[]> rows = new NCu<object[]>();

        public CIe(string name, CIf settings, CIC source) : base(name, settings, source) {
        }
        private int position = -1;

        public override object[] sd() {
            object[] c = rows.Mp(position);
            return c;
        }
        private void Refill() {
            position = -1;
            rows.Clear();
            while (rows.w() < W.t && bwp.L());
        }
        private void Skip(int count) {
            while (count > 0 && sQ()){
				--count;
			}
        }
        /// <summary>
        /// Starts bwp reading for sheet H, then discards the first W.h rows.
        /// </summary>
        public override void sk() {
            bwp.L(H, this);
            this.Skip(W.h);
        }
        public override bool sQ() {
            bool c;
            if (W.K != -1 && bwq + 1 - W.h >= W.K){
                return false;
            }
            c = position + 1 < rows.w();
            if (!c) {
                Refill();
                c = (position + 1 < rows.w());
            }
            if (c){
                ++position;++bwq;
            }
            return c;
        }
        public override void st() {
            rows.Clear();
            bwp.q();
        }

        public override void sk(object[] row) {
            rows.Add(row);
        }
    }
}
