namespace rxo180C
{
    /// <summary>
    /// Range view that skips the first row of the wrapped range (its header), and mirrors its
    /// cursor onto the inner range. A header-only range has no data rows, so an append goes right
    /// under the header.
    /// </summary>
    class CWQ : CWD
    {
        public CWQ(CWD range)
        {
            inner = range;
            J = inner.J.i();
            J.W++;
            // Starts at the first data row, so the first se() moves one column right of it rather
            // than starting over via the -1 check.
            se(J.H);
            sW(J.W);
        }

        public override bool se()
        {
            bool moved = base.se();
            inner.se(sW());
            inner.sW(sR());
            bool result = moved;
            return result;
        }

        public override void sW(int row)
        {
            base.sW(row);
            inner.sW(row);
        }

        public override void se(int column)
        {
            base.se(column);
            inner.se(column);
        }

        public override string sA(string dataType)
        {
            string value = inner.sA(dataType);
            return value;
        }

        public override string ss()
        {
            string value = inner.ss();
            return value;
        }

        public override string sx()
        {
            string value = inner.sx();
            return value;
        }

        public override void sR(string value)
        {
            inner.sR(value);
        }

        public override void ss(string value)
        {
            inner.ss(value);
        }

        public override void sx(string value)
        {
            inner.sx(value);
        }

        public override void Md(int start, int count)
        {
            inner.Md(start, count);
        }

        public override void Mk(int start, int count)
        {
            inner.Mk(start, count);
        }

        public override void MQ(int start, int count)
        {
            inner.MQ(start, count);
        }

        public override void Mt(int start, int count)
        {
            inner.Mt(start, count);
        }

        private CWD inner;
    }
}
