/*
 * A plain bag of settings filled by CWO.K and handed to CbR.b to open the workbook; CWf also
 * passes its r field to CbR.j when deciding whether to close the workbook.
 */
namespace rxo180C
{
    using System.Globalization;

    class CWk
    {
        public bool w;
        public bool p;
        public bool y;
        public bool V;
        public int U;
        public string d;
        public string o;
        public string G;
        public string r;
        public CultureInfo C;
        public NCD<string, bool> m;
        public NCD<string, string> x;
        public object e;

        public bool b;
        public bool t;
        public bool J;
        public bool bvx;
        public bool bvy;
    }
}
