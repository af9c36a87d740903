using System;

namespace rxo180C
{
    ///
    /// The implementation of a Styles XML Handler instance
    /// that handles the number formats and cell styles Sax events at the transport
    /// level ready to pass onto the Exchange receiver.
    ///
    internal sealed class CbM : CbV
    {
        private NkO numberFormats;
        private NVt cellFormats;
        private int section;
        public CbM(CbD tweetiefile, object signals)
            : base(tweetiefile, signals)
        {
            bwf.sU("xl/styles.xml");
            numberFormats = new NkO();
            cellFormats = new NVt();
            section = 0;
        }

        public override void MI(string eventname, bool follower)
        {
            // section tracks the enclosing block: 1 in numFmts, 2 in cellXfs, 0 elsewhere.
            if (eventname.Equals("cellXfs"))
            { // Start Cell Styles
                section = 2;
            }
            else if (eventname.Equals("numFmts"))
            { // Start Number format definitions
                section = 1;
            }
            else if ((section == 1) && (eventname.Equals("numFmt")))
            { // A Number Format (inside of numFmts)
                NaD.m(numberFormats, n.Id("numFmtId"), n.Id("formatCode"));
            }
            else if ((section == 2) && (eventname.Equals("xf")))
            { // Inside Cell Styles collect the xf's and let them map to the number formats
                // xf entries are added in order, so a cell's style index is its list position.
                cellFormats.G(n.Id("numFmtId"));
            }
        }

        public override void MB(string eventname, bool follower)
        {
            if (eventname.Equals("cellXfs"))
            {
                section = 0;
            }
            else if (eventname.Equals("numFmts"))
            {
                section = 0;
            }
        }

        public string C(int number)
        {
            string formatId = (string)cellFormats.X(number);

            // A style with no numFmtId gives null.
            if (Naf.q(formatId))
            {
                return null;
            }

            // Custom formats in numFmts override the built-in table for the same id.
            if (numberFormats.ContainsKey(formatId))
            { // This is a user specifed format
                return (string)NaD.q(numberFormats, formatId);
            }
            else
            {
                return Cbl.E(formatId);
            }
        }
    }
}
