/*
 * Adapts the generic range cursor to a workbook reader for sheets with vertical headers,
 * forwarding each position change, value read and value write to the wrapped CWu. Coordinates pass
 * through without transposing: se(int) goes to workbook.sn and sW(int) to workbook.sO, and Md, Mk,
 * MQ and Mt go to the workbook methods that CbY pairs the other way round.
 */
namespace rxo180C
{
    /// A range cursor over a worksheet whose headers are laid out vertically.
    internal class CWp : CWD
    {
        private CWu workbook;
        public CWp(CWu workbook, CWC options)
            : base()
        {
            this.workbook = workbook;
            // J has to be set before the two setters below, because they read the start values
            // from it. Calling the overriding setters also moves the workbook to the range's first
            // cell.
            this.J = options;

            se(this.J.H);
            sW(this.J.W);
        }

        public override bool se()
        {
            bool state = base.se();

            // After the base cursor steps, the workbook position is refreshed from the cursor's
            // new coordinates, so later reads land on the new cell.
            workbook.sn(sW());
            workbook.sO(sR());

            return state;
        }

        public override string sA(string name)
        {
            // Locate the named type for the
            // current point in the range.
            string type = workbook.sc(name);

            return type;
        }

        public override string ss()
        {
            string value = workbook.sM();

            return value;
        }

        public override string sx()
        {
            string value = workbook.sg();

            return value;
        }

        public override void se(int value)
        {
            base.se(value);
            workbook.sn(value);
        }

        public override void sW(int value)
        {
            base.sW(value);
            workbook.sO(value);
        }

        public override void sR(string value)
        {
            workbook.sf(value);
        }

        public override void ss(string value)
        {
            workbook.sM(value);
        }

        public override void sx(string value)
        {
            workbook.sg(value);
        }

        public override void Md(int row, int position)
        {
            workbook.MR(row, position);
        }

        public override void Mk(int column, int position)
        {
            workbook.Ms(column, position);
        }

        public override void MQ(int row, int position)
        {
            workbook.Mx(row, position);
        }

        public override void Mt(int column, int position)
        {
            workbook.Mp(column, position);
        }
    }
}
