/*
 * Base for the row cursors: holds settings W, source bwp and sheet name H, and keeps bwq as the
 * index of the current row, while subclasses decide how rows are added, read and advanced.
 */
namespace rxo180C {
    internal abstract class CIk : CIS {
        protected readonly CIf W;

        protected readonly CIC bwp;
        protected readonly string H;
        protected CIG bwr;
        protected CIV[] bws;
        protected int bwq = -1;

        protected CIk(string name, CIf settings, CIC source){
            this.H = name; this.W = settings; this.bwp = source;
        }
        /// <summary>
        /// Makes d + 1 column descriptors so that index 0 is the RowId column and 1 to d match
        /// column numbers.
        /// </summary>
        public void cn(int c, int d, int e, int f) {
            this.bwr = new CIG(c,d,e,f);
            bws = new CIV[d + 1];
            for (int k = 0; k <= d; k++){
                bws[k] = new CIV(k);
            }
        }
        /// <summary>
        /// Needs cn first, since bws is made there; columns past those ignore the call, and formats
        /// other than "date" and "n" set type 16.
        /// </summary>
        public void Mz(int column, object format) {
            if (column >= bws.Length) {
                return;
            }

            if ("date".Equals(format))
            {
                bws[column].b(6);	
            }
            else if ("n".Equals(format))
            {
                bws[column].b(8);
            }	
            else {
                bws[column].b(16);
            }
        }

        public CIV[] m() {
            CIV[] c = bws;
            return c;
        }
        public abstract void sk(object[] b);
        public abstract object[] sd();
        public abstract void sk();
        public abstract bool sQ();
        public abstract void st();
    }
}
