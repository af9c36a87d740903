/*
 * Adapts the range cursor to a workbook reader for sheets with horizontal headers by transposing
 * between the cursor and the wrapped CWu. The constructor swaps the H/W and l/U bounds of the
 * options, and se(int) and sW(int) update sO and sn, the reverse of CWp. Md, Mk, MQ and Mt are
 * crossed in the same way, so the cursor walks the sheet in the other direction.
 */
namespace rxo180C
{
    /// A range cursor over a worksheet whose headers are laid out horizontally.
    internal class CbY : CWD
    {
        private CWu sheet;
        public CbY(CWu exterior, CWC properties)
            : base()
        {
            sheet = exterior;

            // Bounds are copied crosswise. For example, options with W 2 and H 0 start this cursor
            // with J.H 2 and J.W 0.
            J.H = properties.W;
            J.l = properties.U;
            J.W = properties.H;
            J.U = properties.l;

            se(J.H);
            sW(J.W);
        }

        public override bool se()
        {
            bool state = base.se();

            // After stepping, the sheet position is refreshed from the cursor's coordinates in
            // crossed order.
            sheet.sn(sR());
            sheet.sO(sW());

            bool result = state;
            return result;
        }

        public override string sA(string name)
        {
            // Locate the named type for the
            // current point in the range.
            string type = sheet.sc(name);

            string result = type;
            return result;
        }

        public override string ss()
        {
            string value = sheet.sM();

            string result = value;
            return result;
        }

        public override string sx()
        {
            string value = sheet.sg();

            string result = value;
            return result;
        }

        public override void se(int value)
        {
            base.se(value);

            sheet.sO(value);
        }

        public override void sW(int value)
        {
            base.sW(value);

            sheet.sn(value);
        }

        public override void sR(string value)
        {
            sheet.sf(value);
        }

        public override void ss(string value)
        {
            sheet.sM(value);
        }

        public override void sx(string value)
        {
            sheet.sg(value);
        }

        public override void Md(int row, int position)
        {
            sheet.Ms(row, position);
        }

        public override void Mk(int column, int position)
        {
            sheet.MR(column, position);
        }

        public override void MQ(int row, int position)
        {
            sheet.Mp(row, position);
        }

        public override void Mt(int column, int position)
        {
            sheet.Mx(column, position);
        }
    }
}
