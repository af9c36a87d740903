/*
 * Describes one column: column 0 is the row-id column named "RowId" with type code 11, and any
 * other number is named by its letter form with type 16 until b changes it.
 */
namespace rxo180C {
    internal sealed class CIV {
        public readonly string r;

        public readonly int G;

        private int dataType;

        public CIV(int column) {
            if (column == 0) {
                r = "RowId";
                this.dataType = 11;
            }	else {
                r = CIQ.D(column);
                this.dataType = 16;
            }
            this.G = column;
        }
        public void b(int type) {
            this.dataType = type;
        }
        public int w() {
            int f = this.dataType;
            return f;
        }
    }
}
