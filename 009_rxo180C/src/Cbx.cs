using System;

namespace rxo180C
{
    ///
    /// The implementation of Relationship XML Handler instance
    /// that handles the workbook Sax events at the transport
    /// level ready to pass onto the Exchange receiver.
    ///
    internal sealed class Cbx : CbV
    {
        private NkO relationships;
        public Cbx(CbD tweetiefile, object signals)
            : base(tweetiefile, signals)
        {
            bwf.sU("xl/_rels/workbook.xml.rels");
            relationships = new NkO();
        }

        public override void MI(string eventname, bool follower)
        {
            if (eventname.Equals("Relationship"))
            {
                // Ids are stored upper-cased so lookups ignore case.
                NaD.m(relationships, n.Id("Id").ToUpper(), n.Id("Target"));
            }
        }

        public string o(string rid)
        {
            if (relationships.ContainsKey(rid.ToUpper()))
            {
                string cacheLocation = (string)NaD.q(relationships, rid.ToUpper());

                // A leading slash means a package-root path; other targets are relative to xl/.
                if (cacheLocation.StartsWith("/"))
                {
                    return Nkk.m(cacheLocation, 1);
                }

                // A target of worksheets/sheet1.xml resolves to xl/worksheets/sheet1.xml.
                return "xl/" + cacheLocation;
            }

            return null;
        }
    }
}
