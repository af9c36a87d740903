/*
 * Builds CIY entries from a stream of XML element events: u is called when an element opens and X
 * when it closes with its text, and together they track which string, run and phonetic block the
 * reader is in. Each finished "si" entry is appended to items, which m reads back by position, and
 * run formatting and run text go into the entry's o table under keys suffixed with the run index.
 */
namespace rxo180C {
    internal sealed class CIJ {
        private Oep reader;
        /// <summary>
        /// 0 is text outside a run, 1 is inside an "rPh" block whose text is dropped, and 2 is
        /// inside an "r" run whose formatting is recorded.
        /// </summary>
        private int state = 0;

        private CIY current = null;
        /// <summary>
        /// Reset to -1 at each "si" so that the first "r", or a bare "t", becomes run 0.
        /// </summary>
        private int runIndex = 0;
        private NVt items = null;
        private int stringIndex = 0;
        public CIJ(Oep xmlReader) {
            this.items = new NVt();  
            this.reader = xmlReader;    
        }
        public CIY m(int index) {
            CIY v = (CIY) items.X(index);
            return v;
        }
        public void u(string name) {
            if ("si".Equals(name))
            {	
                current = new CIY(stringIndex);
                runIndex = -1;
                this.state = 0;
            }
            else if("rPh".Equals(name))
            {
                this.state = 1;
            }
            else if ("r".Equals(name))
            {	
                this.state = 2;	runIndex++;
            }
            else if ("t".Equals(name))
            {
                if (this.state == 0) {
                    runIndex++;
                }
            }
        
            if (this.state == 2) {
                // Valued properties are stored only when a val attribute exists, e.g. sz val=11 in
                // run 0 stores "sz_0" = "11".
                if ("rFont".Equals(name) || "charset".Equals(name) || "family".Equals(name) || "shadow".Equals(name) || "condense".Equals(name) || "extend".Equals(name) || "sz".Equals(name) || "vertAlign".Equals(name) || "scheme".Equals(name)) {
                    string val = GetAttribute("val");
                    if (val != null) {
                        NaD.m(current.o, name + "_" + runIndex, GetAttribute("val"));	
                    }
                }	else if ("b".Equals(name) || "i".Equals(name) || "strike".Equals(name) || "outline".Equals(name)) {
                    string val = GetAttribute("val");
                    NaD.m(current.o, name + "_" + runIndex, (val == null ? "true" : val));
                }	else if ("color".Equals(name)) {
                	string rgb = GetAttribute("rgb");
                    if (rgb != null) {
                        NaD.m(current.o, "color_rgb_" + runIndex, rgb);
                    }
                }	else if ("u".Equals(name)) {
                    string val = GetAttribute("val");
                    NaD.m(current.o, name + "_" + runIndex, (val == null ? "single" : val));
                } 

            }
        }
        public void X(string name, string text) {
            if ("si".Equals(name))
            {	
                // count holds the last run index, not the number of runs: runs with text A and B
                // give t_0=A, t_1=B, T=AB and count "1".
                NaD.m(current.o, "count", "" + runIndex);	
                items.Add(current);				                
                current = null;
                state = 0;
            }
            else if ("t".Equals(name))
            {
                // Text inside a phonetic block (state 1) is skipped, so T joins only run text and
                // plain text.
                if (state == 0 || state == 2) {
                    if (current.T == null) {	
                        current.T = WY.iH(text);
                    }	else {
                        current.T = current.T + (WY.iH(text));
                    }
                    NaD.m(current.o, "t_" + runIndex, WY.iH(text));
                }
            }
            else if ("r".Equals(name))
            {
                state = 0;
            }
            else if ("rPh".Equals(name))
            {
                state = 0;
            }
        }
        /// <summary>
        /// Scans every attribute of the reader's current element and returns the value of the last
        /// one whose name matches, or null if none does.
        /// </summary>
        private string GetAttribute(string attributeName) {
            int count = this.reader.i();
            string y = null;
            for (int i = 0; i < count; i++){
                if (attributeName.Equals(this.reader.E(i))){
                    y = this.reader.S(i);
                }
            }
            return y;
        }
    }
}
