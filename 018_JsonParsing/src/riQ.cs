using System.Collections.Generic;

namespace JsonParsing {    /// <summary>
    /// Row output of JsonXmlWriter: dt is the row being written, dG ends it and keeps it in Rows,
    /// ds makes a free-standing row.
    /// </summary>
    internal sealed class riQ {
        public List<rWj> Rows = new List<rWj>();
        private rWj current;

        public rWj ds() {
            return new rWj();
        }

        /// <summary>
        /// Creates the current row on first use, so repeated calls before dG all return the same
        /// row.
        /// </summary>
        public rWj dt() {
            if (current == null)
                current = new rWj();
            return current;
        }

        public void dG() {
            // If nothing was written since the last dG, dt makes a fresh row here, so an empty row
            // is still added.
            Rows.Add(dt());
            current = null;
        }
    }}
