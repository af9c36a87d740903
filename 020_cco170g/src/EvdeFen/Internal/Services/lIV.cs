using System;
using EvdeFen.Internal.System;

namespace EvdeFen.Internal.Services
{
    /// <summary>
    /// One run of an operation: its inputs (OW), the row being written (WZ) and the rows written (OI).
    /// </summary>
    internal class lIV
    {
        private lHs inputs = new lHs();
        private lHs row = new lHs();
        private llA<lHs> rows = new llA<lHs>();

        /// <summary>
        /// The inputs, also used as the HTTP settings of the run.
        /// </summary>
        public lHs OW()
        {
            // The live set, not a copy; changes made through it are seen by the run.
            return this.inputs;
        }

        public String OW(String name)
        {
            return this.inputs.OT(name);
        }

        /// <summary>
        /// A new, empty attribute set for this run.
        /// </summary>
        public lHs OP()
        {
            return new lHs();
        }

        /// <summary>
        /// Sets a column of the row being written.
        /// </summary>
        public void WZ(String name, String value)
        {
            this.row.Qd(name, value);
        }

        /// <summary>
        /// Ends the row being written and starts the next.
        /// </summary>
        public void OI()
        {
            // Stores the row even when no column was set. The new object keeps later WZ calls from
            // changing the stored row.
            this.rows.Add(this.row);
            this.row = new lHs();
        }

        /// <summary>
        /// The rows the operation wrote.
        /// </summary>
        public llA<lHs> Rows()
        {
            return this.rows;
        }
    }
}
