/*
 * Abstract cell range: it keeps a row and column cursor inside the bounds held in J and leaves
 * reading, writing, and row or column insertion and deletion to subclasses. Callers step with
 * se(), read the position with sR() and sW(), or jump with sW(int) and se(int). Wrappers such as
 * CWH mirror each move onto their inner range.
 */
namespace rxo180C
{
    abstract class CWD : CWl
    {
        public CWC J = new CWC();

        public abstract string sA(string p0);

        public abstract string ss();

        public abstract string sx();

        public abstract void sR(string p0);

        public abstract void ss(string p0);

        public abstract void sx(string p0);

        public abstract void Md(int p0, int p1);

        public abstract void Mk(int p0, int p1);

        public abstract void MQ(int p0, int p1);

        public abstract void Mt(int p0, int p1);

        private int currentRow = -1;

        private int currentColumn = -1;

        public virtual bool se()
        {
            // Both at -1 means no step yet, so the first call lands on J's top-left corner. With
            // rows 2..3 and columns 0..1, calls give (2,0), (2,1), (3,0), (3,1), then (4,0), and
            // J.V judges each position.
            if (currentRow == -1 && currentColumn == -1)
            {
                currentRow = J.W;
                currentColumn = J.H;
            }
            else if (currentColumn < J.l)
            {
                currentColumn++;
            }
            else
            {
                currentColumn = J.H;
                currentRow++;
            }
            bool inRange = J.V(currentRow, currentColumn);
            return inRange;
        }

        public virtual int sR()
        {
            int row = currentRow;
            return row;
        }

        public virtual int sW()
        {
            int column = currentColumn;
            return column;
        }

        public virtual void sW(int row)
        {
            currentRow = row;
        }

        public virtual void se(int column)
        {
            currentColumn = column;
        }
    }
}
