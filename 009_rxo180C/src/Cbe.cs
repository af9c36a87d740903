namespace rxo180C
{
    ///
    /// The implementation of an Shared Strings XML Handler instance
    /// that handles the shared strings Sax events at the transport
    /// level ready to pass onto the Exchange receiver.
    ///
    internal sealed class Cbe : CbV
    {
        private CIJ strings;
        public Cbe(CbD tweetiefile, object signals)
            : base(tweetiefile, signals)
        {
            bwf.sU("xl/sharedStrings.xml");
            this.strings = new CIJ(n);
        }

        public string w(int position)
        {
            string str = this.strings.m(position).T;
            return str;
        }

        public override void MI(string eventname, bool follower)
        {
            // Every element start is passed on and collecting begins, so nested runs are gathered.
            strings.u(eventname);
            L = true;
        }

        public override void MB(string eventname, bool follower)
        {
            // The collected text goes with each end tag and the buffer is reset for the next
            // element.
            strings.X(eventname, bwg.ToString());
            L = false;
            bwg.E(0);
        }
    }
}
