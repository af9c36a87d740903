/*
 * Holds area bounds: V and B are the start and end columns, s and x the start and end rows, and
 * CIl sets -1 for an open end.
 */
namespace rxo180C {
    internal sealed class CIa {
        public readonly int V;

        public readonly int B;

        public readonly int s;
        public readonly int x;
        public CIa(int startColumn, int endColumn, int startRow, int endRow) {
            this.V = startColumn; 
            this.B = endColumn;
            this.s = startRow;
            this.x = endRow;
        }
    }
}
