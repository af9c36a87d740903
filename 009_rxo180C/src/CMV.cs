/*
 * Keeps a workbook's formula cells, grouped by sheet, and recalculates them, using shared queues
 * to track which cells still need work. Text entered into a cell is held until m() or a read of
 * the cell parses it into a CaG formula. h() then attaches that formula to the cell, queues the
 * cell as dirty and, for CaI formulas whose G() is true, as volatile. L() evaluates the queued
 * cells through iu.o(), whose SetValue queues every cell in the changed cell's cip list, so a
 * change spreads to the cells that use it, and calls back into cib with each new result. Row and
 * column insertion or deletion parses everything first, collects the affected cells, rebuilds
 * their formulas and all names, and only then renumbers the sheet's cell keys. Named ranges and
 * chart formulas are kept in their own tables, and parse and calculation errors are either thrown
 * or collected in m_errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace rxo180C
{
    /// <summary>
    /// Holds one iO per sheet in m_sheets, and each iO holds its iu cells. The queues and flags
    /// below are shared with iu, which reads and writes them directly through its m_owner
    /// reference.
    /// </summary>
    internal sealed class CMV                           // Formula engine of a workbook
    {
        // =========================================================================
        // Private Fields for this Code File
        private CzC m_parser;
        /// <summary>
        /// Set only by E(CeH). L() consults it each time a cell evaluates to Cet.u, and nothing
        /// here clears it.
        /// </summary>
        private CeH m_pendingError;
        /// <summary>
        /// Recorded by the four row and column methods before their rebuild step, and returned by
        /// q().
        /// </summary>
        private CzR m_lastChange;
        /// <summary>
        /// Parse and name errors are logged here through T().gO(code, message). Y() does not
        /// replace it, so logged errors survive a reset.
        /// </summary>
        private CpN m_errors;
        public CzO A;
        public CxV cib;                                 // Owning workbook

        /// <summary>
        /// Cells whose c has been set to 1 and that wait for L(). RebuildFormulas also drains it
        /// into m_rebuildCells.
        /// </summary>
        private OCM m_dirtyCells;
        /// <summary>
        /// Cells whose formula is a CaI with G() true. Every non-full L() run queues them again,
        /// whether or not their inputs changed.
        /// </summary>
        private OCM m_volatileCells;
        /// <summary>
        /// Scratch queue used only during a row or column change: the Collect methods fill it,
        /// RebuildFormulas empties it.
        /// </summary>
        private OCM m_rebuildCells;
        private OCM m_sheets;
        /// <summary>
        /// Keys are upper-cased, either the bare name or sheet text + "!" + name as built in
        /// F(string,...). Lookups therefore ignore case.
        /// </summary>
        private CpC<string, CaG> m_names;
        /// <summary>
        /// Keys are "chartkey" plus a number, as built by X(string), and are looked up exactly as
        /// given.
        /// </summary>
        private CpC<string, CaG> m_chartFormulas;

        // =========================================================================
        // Public Fields
        public bool cid = false;
        public bool cie = false;                        // Formulas are written as display strings
        public bool cif = false;                        // Errors are logged instead of thrown
        /// <summary>
        /// Cleared by iu.S(string) and iu.F(string) whenever new text arrives. Set again only by
        /// m() when it finishes without a cancel.
        /// </summary>
        public bool O = false;                          // All formulas have been parsed
        public bool W = false;                          // All values are up to date
        /// <summary>
        /// Passed to m() by L(). When it is false and W is true, m() skips parsing entirely.
        /// </summary>
        public bool cig = false;
        public bool I = false;                          // Recalculate after each change
        public bool cih = false;                        // The running calculation was cancelled
        /// <summary>
        /// Passed to CaS.K for every name whose parsed reference is a CaS.
        /// </summary>
        public bool cii = false;
        public int cij = 0;                             // 3 while a calculation runs
        public string cik = ",";

        // =========================================================================
        #region Constructors, etc....

        public CMV(CxV inParent)
        {
            // Kept so cells can call back into the workbook with results (cW, ce) and so names can
            // be qualified by sheet text (xv).
            cib = inParent;

            // Creates the same set of collections that Y() recreates, apart from m_errors.
            m_errors = new CpN();
            A = new CzO();
            m_parser = new CzC(this);
            m_dirtyCells = new OCM();
            m_volatileCells = new OCM();
            m_rebuildCells = new OCM();
            m_sheets = new OCM();
            m_names = new CpC<string, CaG>();
            m_chartFormulas = new CpC<string, CaG>();
        }

        #endregion

        /* L(bool)
         * Calculates all dirty cells.  If inAll is true, every cell holding a formula
         * is calculated, otherwise only the dirty and volatile cells.
         */
        public void L(bool inAll)
        {
            // r() sets the cancel flag only while cij is 3. The finally block resets both flags,
            // so a cancel request never carries over into the next run.
            this.cij = 3;
            try
            {
                int i;
                if (inAll)
                {
                    // Clearing W forces m() below to parse rather than take its shortcut, because
                    // that shortcut needs W to be true.
                    this.W = false;
                }
                // Pending input text must become a CaG before evaluation, since iu.o() does
                // nothing for cells whose v is null.
                if (!this.O)
                {
                    this.m(this.cig);
                }

                if (inAll)
                {
                    // Full run: every cell that has a formula (T() true) and is not yet queued
                    // gets c = 1 and is queued. A cancel only leaves the inner loop, but the check
                    // repeats at the start of each later sheet.
                    for (i = 0; i < this.m_sheets.h(); i++)
                    {
                        CMV.iO j = (CMV.iO)this.m_sheets.m(i);
                        if (j != null)
                        {
                            foreach (CMV.iu k in j.cim.D())
                            {
                                if (this.cih)
                                {
                                    break;
                                }
                                if (k.T())
                                {
                                    if (!this.m_dirtyCells.Contains(k))
                                    {
                                        k.c = 1;
                                        this.m_dirtyCells.Add(k);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Partial run: only the volatile cells are added to whatever is already
                    // queued, for example by SetValue or h().
                    for (i = 0; i < this.m_volatileCells.h(); i++)
                    {
                        if (this.cih)
                        {
                            break;
                        }
                        CMV.iu j = (CMV.iu)this.m_volatileCells.m(i);
                        if (!this.m_dirtyCells.Contains(j))
                        {
                            j.c = 1;
                            this.m_dirtyCells.L(j);
                        }
                    }
                }
                // o() evaluates each queued cell whose c is still set. Cells already evaluated as
                // a side effect of an earlier cell's evaluation have c back at 0 and are skipped.
                for (i = 0; i < this.m_dirtyCells.h(); i++)
                {
                    if (this.cih)
                    {
                        break;
                    }
                    CMV.iu j = (CMV.iu)this.m_dirtyCells.m(i);
                    if (j.c != 0)
                    {
                        object obj2 = j.o();
                        // A Cet.u result together with a pending error stops the run with OIu code
                        // 0x1fc unless cif is set. With cif set, the pending error is logged and
                        // the loop goes on.
                        if ((obj2 == Cet.u) && ((this.m_pendingError != null) && !this.cif))
                        {
                            throw new OIu(0x1fc, this.m_pendingError.T());
                        }
                        if ((obj2 == Cet.u) && ((this.m_pendingError != null) && this.cif))
                        {
                            this.m_errors.T().gO(this.m_pendingError.w(), this.m_pendingError.T());
                        }
                    }
                }
                // After a cancel the queue is kept and W stays false, so the next L() still sees
                // the cells that were not reached.
                if (!this.cih)
                {
                    this.m_dirtyCells.Clear();
                    this.W = true;
                }
            }
            finally
            {
                this.cih = false;
                this.cij = 0;
            }
        }

        public void E(CeH inE)
        {
            // Stored for L(), which raises or logs it for each later Cet.u result until this is
            // called again.
            this.m_pendingError = inE;
        }

        // ======================================================================

        public void Y()
        {
            // Discards all cells, sheets, names and chart formulas and gets a fresh parser. The
            // flags and m_errors keep their current values.
            this.A = new CzO();
            this.m_parser = new CzC(this);
            m_dirtyCells = new OCM();
            m_volatileCells = new OCM();
            m_rebuildCells = new OCM();
            m_sheets = new OCM();
            m_names = new CpC<string, CaG>();
            m_chartFormulas = new CpC<string, CaG>();
        }
        // =======================================================================

        /* r()
         * Cancels the running calculation.
         */
        public void r()
        {
            // Outside a calculation a cancel request is ignored, so it cannot affect a run that
            // starts later.
            if (this.cij == 3)
            {
                this.cih = true;
            }
        }

        /* V(CxR)
         * Called to indicate that a new name has been created.
         */
        public void V(CxR c)
        {
            // The new name is handed to the parser only. The names table is filled separately
            // through F(string,...).
            this.m_parser.i(c);
        }

        public CpN D()
        {
            // Returns the live collection, so callers see errors added later.
            CpN t = this.m_errors;
            return t;
        }

        public CzR q()
        {
            CzR s = this.m_lastChange;
            return s;
        }

        /* E(string, int)
         * 
         * Given a name and a sheetID, this returns the named range, first looked up
         * globally and then as a name of that sheet.
         */
        public CaG E(string inName, int inSheetID)
        {
            CaG result;
            // A null or empty name gives null without touching the table.
            if ( (inName==null) || (inName.Equals("")) )
                result = null;
            else
            {
                // Global names are tried first. Example: "Total" is looked up as "TOTAL".
                string upper_string = inName.ToUpper();
                if (this.m_names.i(upper_string))
                    result = this.m_names.F(upper_string);
                else
                {
                    // The fallback key uses the text cib.xv gives for the sheet id. With "Sheet1"
                    // the lookup becomes "SHEET1!TOTAL". If that text is empty, no sheet-level
                    // lookup happens.
                    string name = this.cib.xv(inSheetID);
                    if (!OIb.cE(name))
                    {	// If the name isn't empty...
                        upper_string = (name + "!" + inName).ToUpper();
                        if (this.m_names.i(upper_string))
                            result = this.m_names.F(upper_string);
                        else
                            result = null;
                    }
                    else	// otherwise, we couldn't find the name
                        result = null;
                }
            }
            return result;
        }

        // ======================================================================
        // Handling for individual Cells
        // ======================================================================

        /* q(int,int,int,bool)
         * This method returns a Cell, or if inB is true goes on to create the Cell anyway.
         */
        public CMV.iu q(int inSheetID, int inColumn, int inRow, bool inB)
        {
            // With inB false, a missing sheet or cell gives null. With inB true, both are created,
            // so the result is never null.
            CMV.iu t;
            int i = 0;
            // Iterate through all sheets.
            while (i < m_sheets.h())
            {
                CMV.iO k = (CMV.iO)m_sheets.m(i);
                // The sheet container does the cell lookup or creation, keyed by column and row.
                if (k.I == inSheetID)
                {
                    t = k.i(inColumn, inRow, inB);
                    return t;
                }
                i++;
            }
            // The first cell created for an unknown sheet id also creates that sheet's container.
            bool flag = inB;
            if (flag)
            {
                CMV.iO k = new CMV.iO(inSheetID, this);
                m_sheets.Add(k);
                t = k.i(inColumn, inRow, inB);
            }
            else
                t = null;
            return t;
        
        }

        public string q(int inSheetID, int inColumn, int inRow)
        {
            // Text comes from iu.V(), which parses pending input first and then chooses the stored
            // or display form according to cie.
            CMV.iu k = q(inSheetID, inColumn, inRow, false);
            string result;
            if (k != null)
                result = k.V();
            else
                result = null;
            return result;
        }

        public string L(int inSheetID, int inColumn, int inRow)
        {
            CMV.iu k = q(inSheetID, inColumn, inRow, false);
            string result;
            // Only cells holding a formula give text. Empty cells and constant cells give null.
            if ( (k!=null) && (k.T()) )
                result = k.P();
            else
                result = null;
            return result;
        }

        public CaG o(int inSheetID, int inColumn, int inRow)
        {
            // iu.b() parses pending input first, so a freshly entered formula is returned parsed.
            CMV.iu k = q(inSheetID, inColumn, inRow, false);
            CaG result;
            if (k != null)
                result = k.b();
            else
                result = null;
            return result;
        }

        /* Y(OCM,OCM,OCM,bool,bool)
         * Lists the names with their references and sheets.
         */
        public void Y(OCM inResult1, OCM inResult2, OCM inResult3,
            bool inDoesSomething1, bool inDoesSomething2)
        {
            // With cie off, every OR call below renders the stored form rather than the display
            // form. The old setting is restored once all names are listed.
            bool flag = this.cie;
            this.cie = false;
            foreach (string s in this.m_names.m())
            {
                CaG g = this.m_names.F(s);
                if (g is CaR)
                {
                    CaR r = (CaR)g;
                    // Only names with a usable parsed reference that is not a CaW take this
                    // branch. With inDoesSomething2 set, only references that are CaS are listed.
                    if ( (r != CaG.u) && (r.w() != CaG.u) && !(r.w() is CaW))
                    {
                        if ((inDoesSomething2) && !(r.w() is CaS))
                        {
                            continue;
                        }
                        string text1 = r.OR(0, 0, 0);
                        string text2 = r.w().OR(0, 0, 0);
                        // A name is skipped when either text is empty or the reference text
                        // contains the text of Cet.l. The three result lists stay aligned, one
                        // entry per listed name.
                        if ((!OIb.cE(text1)) && (!OIb.cE(text2)) && !text2.Contains(Cet.l.w()))
                        {
                            inResult1.L(text1);
                            inResult2.L(text2);
                            inResult3.L(r.S());
                        }
                    }
                    else if (inDoesSomething1)
                    {
                        // The else belongs to the inner test, so names with a CaG.u reference or a
                        // CaW reference come here. They are listed with V() and m() of the CaR,
                        // but only when inDoesSomething1 is set.
                        inResult1.Add(r.V());
                        inResult2.Add(r.m());
                        inResult3.L(r.S());
                    }
                }
            }
            this.cie = flag;
        }
        
        public int u()
        {
            // Reports m_names.b() directly.
            int result = this.m_names.b();
            return result;
        }

        public string C(string inS)
        {
            string result;
            // Null or empty input gives an empty string, not null.
            if ( (inS == null) || (inS.Equals("")) )
                result = "";
            else
            {
                // Names are looked up upper-cased, matching how F(string,...) stores them. A
                // missing or unparsed name gives "".
                inS = inS.ToUpper();
                bool flag = this.cie;
                this.cie = false;
                string text = "";
                if (this.m_names.i(inS))
                {
                    CaG c = this.m_names.F(inS);
                    if (c is CaR)
                    {
                        CaR r = (CaR)c;
                        if ((r != CaG.u) && (r.w() != CaG.u))
                        {
                            text = r.w().OR(0, 0, 0);
                        }
                    }
                }
                this.cie = flag;
                result = text;
            }
            return result;
        }

        public string r(string inS)
        {
            string result;
            if ( (inS == null) || (inS.Equals("")) )
                result = "";
            else
            {
                bool flag = this.cie;
                this.cie = false;
                string text = "";
                if (this.m_chartFormulas.i(inS))
                {
                    CaG c = this.m_chartFormulas.F(inS);
                    if (c is CaR)
                    {
                        CaR p = (CaR)c;
                        if ((p != CaG.u) && (p.w() != CaG.u))
                        {
                            text = p.w().OR(0, 0, 0);
                        }
                    }
                }
                this.cie = flag;
                result = text;
            }
            return result;
        }

        // ======================================================================

        /* P()
         * Sets the input text of a cell.
         */
        public void P(int inSheetID, int inColumn, int inRow, string inStr)
        {
            // The cell and its sheet container are created if missing. Only the text is stored
            // here; parsing waits for m() or a read of the cell.
            CMV.iu k = q(inSheetID, inColumn, inRow, true);
            k.S(inStr);
            // With automatic recalculation on, L(false) runs next, and it parses first because
            // iu.S cleared O.
            if (this.I)
            {
                this.L(false);
            }
        }

        /* b(int,int,int,string)
         * This method sets a cell's formula directly as a string
         */
        public void b(int inSheetID, int inColumn, int inRow, string inStr)
        {
            // The text becomes both the stored formula and the pending input, so P() returns it
            // unchanged until it is parsed. No recalculation follows.
            CMV.iu k = q(inSheetID, inColumn, inRow, true);
            k.F(inStr);
        }

	    public void o(int inSheetID, int inColumn, int inRow, CaG inV)
        {
            // Skips parsing: h() attaches the given formula and queues the cell unless the formula
            // is null or CaG.u.
            CMV.iu k = q(inSheetID, inColumn, inRow, true);
            k.h(inV);
        }

        /* F(string,string,bool,string)
         * 
         * inName       -- The name of the new name.
         * inReference  -- The reference/formula for the new name.
         * inbool5      -- Whether an existing name of the same name may be replaced.
         * insheet      -- The name of the sheet that this name is active on.
         * 
         * This method adds a new name.
         */
        public void F(string inName, string inReference, bool inbool5, string insheet)
        {
            bool flag = this.cie;
            this.cie = false;
            // Sheet-level names are keyed as sheet text + "!" + name. If insheet is empty, or its
            // sheet has no text, the name is global.
            string text1 = inName.ToUpper();
            if (!OIb.cE(insheet))
            {
                string text2 = this.cib.xv(CMJ.S(insheet, 0));
                if (!OIb.cE(text2))
                    text1 = (text2 + "!" + inName).ToUpper();
            }
            CaG c;
            try
            {
                // The reference is parsed against the sheet id derived from insheet. Both paths
                // after parsing restore cie.
                c = this.ParseFormula(inReference, CMJ.S(insheet, 0));
                this.cie = flag;
                if (c != CaG.u)
                {
                    // A CaG.u result throws a CeH, which the catch below handles in the same way
                    // as a parser error.
                    c.pk();
                    if (c is CaS)
                    {
                        ((CaS)c).K(this.cii);
                    }
                    // An existing name is only replaced when inbool5 is true; otherwise the error
                    // is logged and the existing name is kept.
                    if (this.m_names.i(text1))
                    {
                        if (!inbool5)
                        {
                            this.m_errors.T().gO(CeQ.Y, "A named range with this name already exists.");
                            return;
                        }
                        this.m_names.o(text1);
                    }
                    // The CaR keeps the original casing of the name and the raw reference text
                    // alongside the parsed formula.
                    this.m_names.o(text1, new CaR(inName, c, this, inReference, insheet));
                }
                else
                    throw new CeH(0x1fc, "Unable to parse the reference or formula defined by {" + inName + "}.");
            }
            catch (CeH q)
            {
                this.cie = flag;
                this.m_errors.T().gO(q.w(), q.T());
                // On failure the name is still stored, with a CaG.u reference, so later lookups
                // find it and Y(OCM,...) can list it with inDoesSomething1 set.
                this.m_names.o(text1, new CaR(inName, CaG.u, this, inReference, insheet));
            }
        }

        /* X(string)
         * 
         * Parses a chart formula and stores it under a generated key, which is returned.
         */
        public string X(string inStr)
        {
            // The key is "chartkey" followed by the number m_chartFormulas.b() returns at this
            // moment. A value of 2 gives "chartkey2".
            int num = this.m_chartFormulas.b();
            string text1 = "chartkey" + num;
            bool flag = this.cie;
            this.cie = false;
            try
            {
                CaG c = this.ParseFormula(inStr, 0);
                this.cie = flag;
                if (c != CaG.u)
                {
                    c.pk();
                    this.m_chartFormulas.o(text1, new CaR(text1, c, this));
                }
                else
                    throw new CeH(0x1fc, "Unable to parse the reference or formula defined in chart {" + inStr + "}.");
            }
            catch (CeH q)
            {
                this.cie = flag;
                this.m_errors.T().gO(q.w(), q.T());
            }
            // The key is returned even when parsing failed and nothing was stored, in which case
            // r(string) gives "" for it.
            return text1;
        }

        /* G(string)
         * Used to delete a name.
         */
        public void G(string inName)
        {
            // Deletion uses the same upper-cased key as F(string,...). An unknown name is ignored.
            string text1 = inName.ToUpper();
            if (this.m_names.i(text1))
            {
                this.m_names.o(text1);
            }
        }

        /* b(Cxe)
         * 
         * Adds an error to this spreadsheet's error collection.
         */
        public void b(Cxe c)
        {
            this.m_errors.S(c);
        }

        /* X(int,int,int,object)
         * 
         * Clears a cell and marks the cells depending on it as dirty.
         */
        public void X(int sheetID, int inC, int inR, object c)
        {
            // First, set this cell to nothing.
            CMV.iO k = this.FindSheet(sheetID);
            // If the sheet has no container, the clearing steps are skipped, but the cells
            // returned by A.V are still queued below.
            if (k != null)
            {
                CMV.iu k2 = k.i(inC, inR, false);
                if (k2 != null && k2.cip != null)
                {
                    // Every cell that uses the cleared cell is marked dirty and queued once.
                    for (int i = 0; i < k2.cip.Count; i++)
                    {
                        CMV.iu k3 = (CMV.iu)k2.cip[i];
                        k3.c = 1;
                        if (!this.m_dirtyCells.Contains(k3))
                        {
                            this.m_dirtyCells.L(k3);
                        }
                    }
                }
                // The formula is released through K(), the cell is taken out of its sheet and out
                // of both queues, and A.T is called with it. After this the cell object is no
                // longer reachable through the engine.
                if (k2 != null)
                {
                    k2.K();
                    k.i(inC, inR);
                    m_dirtyCells.N(k2);
                    m_volatileCells.Remove(k2);
                    this.A.T(k2);
                }
            }
            // Next, if any array cells might have just been erased, "recalculate" them.
            List<CMV.iu> k4 = this.A.V(sheetID, inC, inR);
            if (k4 != null)
            {
                for (int i = 0; i < k4.Count; i++)
                {
                    CMV.iu k5 = k4[i];
                    k5.c = 1;
                    if (!this.m_dirtyCells.Contains(k5))
                    {
                        this.m_dirtyCells.L(k5);
                    }
                }
            }
            // Finally, if autocalc, do that.
            if (this.I)
            {
                this.L(false);
            }
        }

        /* Y(int,int,int)
         * 
         * Deletes rows.
         */
        public void Y(int sheetID, int inIndex, int inAmt)
        {
            // A count of zero or less leaves everything untouched.
            if (inAmt <= 0)
            {
            }
            else
            {
                // Every cell must have a parsed formula before formulas can be rebuilt, so pending
                // text is parsed first.
                if (!this.O)
                {
                    this.m(true);
                }
                // Collects the dependents of every cell in the deleted rows and below. With
                // inIndex 3 and inAmt 2, cells from row 3 downwards contribute their cip cells.
                this.CollectDependents(sheetID, -1, inIndex);
                // Formula cells are collected only from the first row after the deleted block,
                // which is row 5 in that example. Cells in rows 3 and 4 are dropped by w().
                this.CollectFormulaCells(sheetID, -1, inIndex + inAmt);
                // Kind 1 is passed here; row insertion passes 2, column insertion 3 and column
                // deletion 4. The record is in place before the rebuild runs.
                this.m_lastChange = new CzR(sheetID, 1, inIndex, inAmt);
                // Formulas are released and rebuilt while the cells still hold their old
                // coordinates. The sheet renumbers them only afterwards, in w().
                this.DetachFormulas(sheetID, -1, inIndex);

                this.RebuildFormulas();
                CMV.iO k = FindSheet(sheetID);
                if (k != null)
                    k.w(inIndex, inAmt);
                if (this.I)
                    this.L(false);
            }
        }

        /* E(int,int,int)
         * Inserts rows.
         */
        public void E(int sheetID, int inIndex, int inAmt)
        {
            if (inAmt <= 0)
            {
            }
            else
            {
                if (!this.O)
                {
                    this.m(true);
                }
                // For insertion both collections start at inIndex, because no cell is removed and
                // every cell at or after it moves.
                this.CollectDependents(sheetID, -1, inIndex);
                this.CollectFormulaCells(sheetID, -1, inIndex);
                this.m_lastChange = new CzR(sheetID, 2, inIndex, inAmt);
                this.DetachFormulas(sheetID, -1, inIndex);

                this.RebuildFormulas();
                CMV.iO k = FindSheet(sheetID);
                if (k != null)
                    k.T(inIndex, inAmt);
                if (this.I)
                    this.L(false);
            }
        }

        /* j(int,int,int)
         * Deletes columns.
         */
        public void j(int sheetID, int inC, int inAmt)
        {
            if (inAmt <= 0)
            {
            }
            else
            {
                if (!this.O)
                {
                    this.m(true);
                }
                this.CollectDependents(sheetID, inC, -1);
                // Formula cells are collected from the first column after the deleted block, so
                // the cells in the deleted columns are left for G() to drop.
                this.CollectFormulaCells(sheetID, inC + inAmt, -1);
                this.m_lastChange = new CzR(sheetID, 4, inC, inAmt);
                this.DetachFormulas(sheetID, inC, -1);

                this.RebuildFormulas();
                CMV.iO k = FindSheet(sheetID);
                if (k != null)
                    k.G(inC, inAmt);
                if (this.I)
                    this.L(false);
            }
        }

        /* h(int,int,int)
         * Inserts columns.
         */
        public void h(int sheetID, int inC, int inAmt)
        {
            if (inAmt <= 0)
            {
            }
            else
            {
                if (!this.O)
                {
                    this.m(true);
                }
                this.CollectDependents(sheetID, inC, -1);
                // As with row insertion, both collections start at the first shifted column.
                this.CollectFormulaCells(sheetID, inC, -1);
                this.m_lastChange = new CzR(sheetID, 3, inC, inAmt);
                this.DetachFormulas(sheetID, inC, -1);

                this.RebuildFormulas();
                CMV.iO k = FindSheet(sheetID);
                if (k != null)
                    k.N(inC, inAmt);
                if (this.I)
                    this.L(false);
            }
        }

        public void F(int sheetID)
        {
            CMV.iO k = this.FindSheet(sheetID);
            if (k != null)
            {
                // Removes the whole container with its cells. The cells are not taken out of the
                // dirty or volatile queues here.
                m_sheets.N(k);
            }
        }

        /* m(bool)
         * 
         * Parses the pending formula text of every cell, unless inBool is false and the
         * values are up to date.  Sets O once all cells were parsed.
         */
        public void m(bool inBool)
        {
            // When values are current and a parse is not forced, the queue is simply emptied and
            // nothing is parsed.
            if (!inBool && this.W)
            {
                this.m_dirtyCells.Clear();
            }
            else
            {
                for (int i = 0; i < this.m_sheets.h(); i++)
                {
                    CMV.iO k = (CMV.iO)this.m_sheets.m(i);
                    if (k != null)
                    {
                        // The cells are copied into a separate list before any u() call runs on
                        // them.
                        OCM g = new OCM();
                        foreach (CMV.iu cell in k.cim.D())
                        {
                            g.Add(cell);
                        }
                        for (int j = 0; j < g.h(); j++)
                        {
                            CMV.iu m = (CMV.iu)g.m(j);
                            // A cancel stops this sheet's loop, and each later sheet then stops at
                            // its first cell. O stays false in that case.
                            if (this.cih)
                            {
                                break;
                            }
                            m.u();
                        }
                    }
                }
                // Parsing queues every parsed cell as dirty through h(). If values were already
                // current, that queue is dropped again.
                if (this.W)
                {
                    m_dirtyCells.Clear();
                }
                if (!this.cih)
                {
                    this.O = true;
                }
            }
        }

        // 
        // Rebuilds the formulas of the collected cells, names and chart formulas.
        // 
        private void RebuildFormulas()
        {
            // Queued dirty cells join the collected cells without duplicates, so a cell is rebuilt
            // only once.
            for (int i = 0; i < this.m_dirtyCells.h(); i++)
            {
                CMV.iu j = (CMV.iu)this.m_dirtyCells.m(i);
                if (!this.m_rebuildCells.Contains(j))
                {
                    this.m_rebuildCells.L(j);
                }
            }
            this.m_dirtyCells.Clear();
            // iu.r() clones each cell's formula, passes the clone through Os with the cell's own
            // position and attaches the result through h(), which queues the cell again.
            for (int i = 0; i < this.m_rebuildCells.h(); i++)
            {
                ((CMV.iu)this.m_rebuildCells.m(i)).r();
            }
            this.m_rebuildCells.Clear();
            // Names and chart formulas are rebuilt with position 0,0,0. A failure on one entry,
            // such as a CaG.u reference, is ignored so the others are still rebuilt.
            foreach (CaG g in this.m_names.D())
            {
                try
                {
                    CaG w = ((CaR)g).w();
                    w = (CaG)w.Clone();
                    w = w.Os(0, 0, 0);
                    ((CaR)g).a(w);
                }
                catch (Exception)
                {
                }
            }
            foreach (CaG g in this.m_chartFormulas.D())
            {
                try
                {
                    CaG w = ((CaR)g).w();
                    w = (CaG)w.Clone();
                    w = w.Os(0, 0, 0);
                    ((CaR)g).a(w);
                }
                catch (Exception)
                {
                }
            }
        }

        /* DetachFormulas(int,int,int)
         * 
         * Detaches the formulas of all cells at or after the given position.
         */
        private void DetachFormulas(int num, int startC, int startR)
        {
            // A negative start means any column or any row. Row changes pass -1 for the column, so
            // only the row limit applies.
            startC = startC < 0 ? 0 : startC;
            startR = startR < 0 ? 0 : startR;
            CMV.iO i2 = this.FindSheet(num);
            if (i2 != null)
            {
                foreach (CMV.iu i5 in i2.cim.D())
                {
                    // A cell qualifies only when both its column and its row are at or past the
                    // start.
                    if ((i5.cin >= startC) && (i5.J >= startR))
                    {
                        this.A.T(i5);
                        i5.K();
                    }
                }
            }
        }

        /* CollectDependents(int,int,int)
         * Collects the cells that depend on any cell at or after the given position.
         */
        private void CollectDependents(int inSheetID, int inColumn, int inRow)
        {
            // Negative positions are clamped to 0. For example, (-1, 7) selects every cell in row
            // 7 or below, in any column.
            inColumn = inColumn < 0 ? 0 : inColumn;
            inRow = inRow < 0 ? 0 : inRow;
            CMV.iO curSheet = this.FindSheet(inSheetID);
            if (curSheet != null)
            {
                foreach (CMV.iu curCell in curSheet.cim.D())
                {
                    if ((curCell.cin >= inColumn) && (curCell.J >= inRow))
                    {
                        // Cells that no other cell uses have no cip list and contribute nothing.
                        if (curCell.cip == null)
                        {
                            continue;
                        }
                        for (int i = 0; i < curCell.cip.h(); i++)
                        {
                            if (!this.m_rebuildCells.Contains(curCell.cip.m(i)))
                            {
                                this.m_rebuildCells.L(curCell.cip.m(i));
                            }
                        }
                    }
                }
            }
            // Every cell yielded from A.G() through OIR.o is also collected, whatever its sheet or
            // position.
            IEnumerator cellEnum = OIR.o(this.A.G());
            while (cellEnum.MoveNext())
            {
                CMV.iu curCell = ((CMV.iu)cellEnum.Current);

                if (!this.m_rebuildCells.Contains(curCell))
                {
                    this.m_rebuildCells.Add(curCell);
                }
            }
        }

        /* CollectFormulaCells(int,int,int)
         * Collects the formula cells at or after the given position.
         */
        private void CollectFormulaCells(int inSheetID, int inColumn, int inRow)
        {
            inColumn = inColumn < 0 ? 0 : inColumn;
            inRow = inRow < 0 ? 0 : inRow;
            CMV.iO curSheet = this.FindSheet(inSheetID);
            if (curSheet != null)
            {
                foreach (CMV.iu curCell in curSheet.cim.D())
                {
                    if ((curCell.cin >= inColumn) && (curCell.J >= inRow))
                    {
                        // A.T is called for every cell in range, but only cells holding a formula
                        // are queued for rebuilding.
                        this.A.T(curCell);
                        if (curCell.T())
                        {
                            if (!this.m_rebuildCells.Contains(curCell))
                                this.m_rebuildCells.L(curCell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by sheet id. Returns null when the id is unknown and never creates a
        /// container.
        /// </summary>
        private CMV.iO FindSheet(int num) 
        {
            for (int i = 0; i < m_sheets.h(); i++)
            {
                CMV.iO k = (CMV.iO)m_sheets.m(i);
                if (k.I == num)
                {
                    CMV.iO result = k;
                    return result;
                }
            }
            CMV.iO result1 = null;
            return result1;
        }

        /* ParseFormula(string,int)
         * Parses a formula in the context of the given sheet.
         */
        private CaG ParseFormula(string inFormula, int inSheetID)
        {
            // Parses at column 0 and row 0 of the given sheet, as names and chart formulas have no
            // cell of their own.
            CaG result = this.m_parser.a(inSheetID, 0, 0, inFormula);
            return result;
        }

        // ======================================================================
        // The Sheet Container Class

        public sealed class iO
        {
            /// <summary>
            /// Cells keyed by the packed column and row from q(int,int). The keys must be rebuilt
            /// whenever a cell's position changes.
            /// </summary>
            public CpC<long, CMV.iu> cim;
            public CMV A;
            /// <summary>
            /// Sheet id, compared with the ids passed to CMV's lookups.
            /// </summary>
            public int I = -1;

            #region Constructor
            public iO(int inInt, CMV inObj)
            {
                this.I = inInt;
                this.cim = new CpC<long, CMV.iu>();
                this.A = inObj;
            }
            #endregion
            
            // 
            // q(int,int)
            // This method creates a cell ID.
            public long q(int c, int d)
            {
                // The column goes into the high 32 bits and the row into the low 32 bits. Column
                // 2, row 5 gives 2·2^32 + 5 = 8589934597.
                long num = ((long)c << 32) | ((long)d);
                return num;
            }

            // 
            // i(int,int)
            // Removes a cell.
            public bool i(int c, int d)
            {
                // Only removes the entry. The cell's formula and queue memberships are left as
                // they are.
                long key = this.q(c, d);
                bool flag;
                if (this.cim.i(key))
                {
                    this.cim.o(key);
                    flag = true;
                }
                else
                    flag = false;
                return flag;
            }

            // 
            // i(int,int,bool)
            // Returns a cell, creating it if inBool is true.
            public CMV.iu i(int c, int d, bool inBool)
            {
                // A lookup without inBool never creates anything and gives null for a missing
                // cell.
                CMV.iu result2 = null;
                long key = this.q(c, d);

                CMV.iu result;
                if (this.cim.i(key))
                    result = this.cim.F(key);
                else
                {
                    if (inBool)
                    {
                        // A new cell takes this sheet's id and owner, and it starts with no
                        // formula, no value and c at 0.
                        result2 = new CMV.iu(this.I, c, d, this.A);
                        this.cim.o(key, result2);
                    }
                    result = result2;
                }
                return result;
            }

            // 
            // w(int,int)
            // Removes the cells of the deleted rows and moves the rows below up.
            public void w(int inIndex, int inAmt)
            {
                // Builds a new table because every shifted cell needs a new key.
                CpC<long, CMV.iu> d = new CpC<long, CMV.iu>();
                foreach (CMV.iu k in this.cim.D())
                {
                    // Cells in the deleted rows leave the table and both queues, and A.T is called
                    // with each of them.
                    if ( (k.J >= inIndex) && (k.J < inIndex + inAmt) )
                    {
                        A.m_dirtyCells.N(k);
                        A.m_volatileCells.N(k);
                        A.A.T(k);
                    }
                    else
                    {
                        // Cells above inIndex keep their row. With inIndex 3 and inAmt 2, row 7
                        // becomes row 5.
                        k.T(inIndex, -inAmt);
                        long key = this.q(k.cin, k.J);
                        d.o(key, k);
                    }
                }
                cim = d;
            }

            // 
            // T(int,int)
            // Moves the rows on/after inIndex down to make room for inserted rows.
            public void T(int inIndex, int inAmt)
            {
                CpC<long, CMV.iu> d = new CpC<long, CMV.iu>();
                foreach (CMV.iu k in this.cim.D())
                {
                    // Each cell at or after inIndex moves down by inAmt. With inIndex 3 and inAmt
                    // 2, row 3 becomes row 5 and row 2 stays.
                    k.T(inIndex, inAmt);
                    long key = this.q(k.cin, k.J);
                    d.o(key, k);
                }
                cim = d;
            }

            // 
            // G(int,int)
            // Removes the cells of the deleted columns and moves the columns after them left.
            public void G(int inC, int inAmt)
            {
                CpC<long, CMV.iu> d = new CpC<long, CMV.iu>();
                foreach (CMV.iu k in this.cim.D())
                {
                    // Cells in the deleted columns leave the table and both queues. Cells after
                    // the block move left by inAmt, and cells before it keep their column.
                    if ( (k.cin >= inC) && (k.cin < inC + inAmt) )
                    {
                        A.m_dirtyCells.N(k);
                        A.m_volatileCells.N(k);
                        A.A.T(k);
                    }
                    else
                    {
                        k.a(inC, -inAmt);
                        long key = this.q(k.cin, k.J);
                        d.o(key, k);
                    }
                }
                cim = d;
            }

            // 
            // N(int,int)
            // Moves the columns on/after inC right to make room for inserted columns.
            public void N(int inC, int inAmt)
            {
                CpC<long, CMV.iu> d = new CpC<long, CMV.iu>();
                foreach (CMV.iu k in this.cim.D())
                {
                    // Each cell at or after inC moves right by inAmt, and the table is rebuilt
                    // with the new keys.
                    k.a(inC, inAmt);
                    long key = this.q(k.cin, k.J);
                    d.o(key, k);
                }
                cim = d;
            }
        }

        // ======================================================================
        // The Cell Container Class

        public sealed class iu
        {
            /// <summary>
            /// Parsed formula. It is null for constant or empty cells, and CaG.u marks text that
            /// could not be parsed.
            /// </summary>
            public CaG v;

            /// <summary>
            /// Cached output of P(), built with cie off. It is cleared by h() and when parsing
            /// succeeds.
            /// </summary>
            private string m_formula;
            /// <summary>
            /// Cached output of L(), built with cie on.
            /// </summary>
            private string m_displayFormula;
            /// <summary>
            /// Text that has not been parsed yet. u() turns it into v.
            /// </summary>
            private string m_input;
            private object m_value;
            private CMV m_owner;
            /// <summary>
            /// Evaluation state: 0 for a current value, 1 for dirty, and 2 while o() is evaluating
            /// this cell's formula.
            /// </summary>
            public byte c;
            /// <summary>
            /// Cells that use this cell. SetValue and CMV.X mark each of them dirty.
            /// </summary>
            public OCM cip;
            public int x = -1;
            public int J = -1;
            public int cin = -1;

            public iu(int inSheet, int inCol, int inRow, CMV inObj)
            {
                this.x = inSheet;
                this.cin = inCol;
                this.J = inRow;
                this.m_owner = inObj;
            }

            // ------------------------------------------------------------------------------
            
            // T(int,int)
            // Moves the cell's row.
            public void T(int c, int inAmt)
            {
                // Only cells at or past the changed row move. A negative inAmt moves them up for
                // deletions.
                if (this.J >= c)
                {
                    this.J = this.J + inAmt;
                }
            }

            // a(int,int)
            // Moves the cell's column.
            public void a(int inColumn, int inAmt)
            {
                if (this.cin >= inColumn)
                {
                    this.cin = this.cin + inAmt;
                }
            }

            // T(object)
            public void T(object inobj)
            {
                // Turns the cell into a constant: the formula and its cached texts are dropped,
                // although the formula is not passed to pp as h() does.
                this.v = null;
                this.m_formula = null;
                this.m_displayFormula = null;
                this.SetValue(inobj);
            }

            // SetValue(object)
            // Stores a new value and marks the dependent cells as dirty.
            private void SetValue(object inobj)
            {
                // The value is stored only when it changed. Two nulls, or a value that Equals the
                // old one, leave everything as it is and queue nothing.
                if ((inobj != null || inobj != this.m_value) && (inobj == null || !inobj.Equals(this.m_value)))
                {
                    this.m_value = inobj;
                    if (this.cip != null)
                    {
                        for (int i = 0; i < this.cip.Count; i++)
                        {
                            CMV.iu curCell = (CMV.iu)this.cip[i];
                            curCell.c = 1;
                            if (!this.m_owner.m_dirtyCells.Contains(curCell))
                            {
                                this.m_owner.m_dirtyCells.L(curCell);
                            }
                        }
                    }
                    // Besides the cip dependents, the cells A.V returns for this position are
                    // queued too.
                    List<CMV.iu> potentialExpandingCells = m_owner.A.V(this.x, cin, J);
                    if (potentialExpandingCells != null)
                    {
                        for (int i = 0; i < potentialExpandingCells.Count; i++)
                        {
                            CMV.iu curCell = potentialExpandingCells[i];
                            curCell.c = 1;
                            if (!this.m_owner.m_dirtyCells.Contains(curCell))
                            {
                                this.m_owner.m_dirtyCells.L(curCell);
                            }
                        }
                    }
                }
            }

            // S()
            // Returns the value as text.
            public string S()
            {
                string result;
                // Cet.u and Cet.p show as empty text. Any other Cet shows its w() text.
                if (this.m_value is Cet)
                    result = (this.m_value == Cet.u || this.m_value == Cet.p) ? "" : ((Cet)this.m_value).w();
                else if (this.m_value is CeD)
                {
                    CeD qM = (CeD)this.m_value;
                    // A CeD shows Cet.cfg's text when a() exceeds 1. Otherwise it shows its first
                    // element, or empty text when there is none or that element is null.
                    if (qM.a() > 1)
                        result = Cet.cfg.w();
                    else
                    {
                        object[] array = qM.N(false);
                        if (array.Length <= 0)
                            result = "";
                        else
                            result = (array[0] == null) ? "" : array[0].ToString();
                    }
                }
                else
                {
                    result = Cep.Y(this.m_value);
                }
                return result;
            }

            // o()
            // Calculates the cell if it is dirty and returns its value.
            public object o()
            {
                // Constant cells, clean cells and CaG.u formulas simply return the stored value.
                if (this.v != null && this.c != 0 && this.v != CaG.u)
                {
                    switch (c)
                    {
                        // Reaching a cell again while its own formula is still being evaluated
                        // stores Cet.p instead of evaluating it a second time.
                        case 2:
                            SetValue(Cet.p);
                            break;
                        case 1:
                            // The state is set to 2 before evaluating so that such a re-entry is
                            // detected.
                            this.c = 2;
                            object kkM = this.v.o(this.cin, this.J, this.x);
                            // A CaG.N result is not stored. The cell stays dirty at c = 1 and
                            // CaG.N is returned to the caller.
                            if (kkM != CaG.N)
                            {
                                SetValue(kkM);
                                if (kkM is Cet)
                                {
                                    // cib.cW gets 3 for a Cet result, 2 for a bool, 4 for a string
                                    // and 1 for anything else. cib.ce then gets the text from S().
                                    this.m_owner.cib.cW(this.x, this.cin, this.J, 3);
                                }
                                else if (kkM is bool)
                                {
                                    this.m_owner.cib.cW(this.x, this.cin, this.J, 2);
                                }
                                else if (kkM is string)
                                {
                                    this.m_owner.cib.cW(this.x, this.cin, this.J, 4);
                                }
                                else
                                {
                                    this.m_owner.cib.cW(this.x, this.cin, this.J, 1);
                                }
                                this.m_owner.cib.ce(this.x, this.cin, this.J, this.S());
                                this.c = 0;
                            }
                            else
                            {
                                this.c = 1;
                                return kkM;
                            }
                            break;
                    }
                }
                return m_value;
            }

            // T()
            // Whether the cell holds a formula.
            public bool T()
            {
                // Cells holding CaG.u also count as having a formula.
                bool result = this.v != null;
                return result;
            }

            // P()
            public string P()
            {
                string result;
                // Built with cie off and cached. It stays null for CaG.u and for cells without a
                // formula, unless F(string) stored text.
                if (this.m_formula == null && this.v != null && this.v != CaG.u)
                {
                    bool xqa = this.m_owner.cie;
                    this.m_owner.cie = false;
                    this.m_formula = this.v.OR(this.cin, this.J, this.x);
                    this.m_owner.cie = xqa;
                }
                result = this.m_formula;
                return result;
            }

            // L()
            public string L()
            {
                string result;
                // Unlike P(), this also renders CaG.u formulas.
                if (this.m_displayFormula == null && this.v != null)
                {
                    bool xqa = this.m_owner.cie;
                    this.m_owner.cie = true;
                    this.m_displayFormula = this.v.OR(this.cin, this.J, this.x);
                    this.m_owner.cie = xqa;
                }
                result = this.m_displayFormula;
                return result;
            }

            // V()
            public string V()
            {
                // Pending input is parsed first, which clears the caches, so the returned text
                // comes from the parsed formula.
                this.u();
                string result;
                if (!this.m_owner.cie)
                    result = this.P();
                else
                    result = this.L();
                return result;
            }

            // S(string)
            // 
            public void S(string inStr)
            {
                // Any current value is cleared first, which queues the dependent cells.
                if (this.m_value != null)
                {
                    this.SetValue(null);
                }
                // Nothing is stored when both the text and v are null, or when the text equals the
                // stored formula, display formula or pending input. Re-entering the shown formula
                // therefore only clears the value.
                if ((inStr != null || this.v != null) && (inStr == null || (!inStr.Equals(this.m_formula) 
                    && !inStr.Equals(this.m_displayFormula) && !inStr.Equals(this.m_input))))
                {
                    // New text clears O and W, so the next L() parses again.
                    this.m_input = inStr;
                    this.m_owner.O = false;
                    this.m_owner.W = false;
                }
            }

            // F(string)
            // 
            public void F(string inStr)
            {
                // Unlike S(string), the value is kept and no comparison is made.
                this.m_formula = this.m_input = inStr;
                this.m_owner.O = false;
                this.m_owner.W = false;
            }

            // r()
            // 
            public void r()
            {
                // A cell without a formula is left alone. If the clone or Os throws
                // NotSupportedException, the cell keeps its current formula.
                if (this.v != null)
                {
                    try
                    {
                        CaG g = (CaG)this.v.Clone();
                        // The clone is passed through Os with this cell's own column, row and
                        // sheet, then attached through h(), which queues the cell again.
                        g = g.Os(this.cin, this.J, this.x);
                        this.h(g);
                    }
                    catch (System.NotSupportedException)
                    {
                    }
                }
            }

            // u()
            // Parses the pending input text.
            internal void u()
            {
                // Null or empty input leaves the current formula in place.
                if (!(this.m_input == null || this.m_input.Length == 0))
                {
                    /* The following block of code makes it so that even if
                     * we are displaying the displaystring now, we still
                     * want the evals not to use the displaystring.
                     */
                    bool previouslyEvaluatedDisplayStrings = this.m_owner.cie;
                    // cie is set to match whichever cached text the input may repeat, the stored
                    // form first, and restored once parsing is done.
                    if (!(this.m_formula == null || this.m_formula.Length == 0))
                        this.m_owner.cie = false;
                    else if (!(this.m_displayFormula == null || this.m_displayFormula.Length == 0))
                        this.m_owner.cie = true;

                    CaG v = null;
                    try
                    {
                        // The parser gets the cell's sheet, column and row, so text is parsed
                        // relative to this cell.
                        v = this.m_owner.m_parser.a(this.x, this.cin, this.J, this.m_input);
                        // CaG.u is logged under code 0x1fc but is still attached below, so the
                        // cell holds an unparsable formula.
                        if (v == CaG.u)
                        {
                            this.m_owner.m_errors.T().gO(0x1fc, "Invalid formula: " + this.m_input);
                        }
                    }
                    catch (CeH q)
                    {
                        // Without cif, the parser's CeH is rethrown as OIu with code 0x1fc. With
                        // cif, it is logged and v stays null.
                        if (!this.m_owner.cif)
                        {
                            throw new OIu(0x1fc, q.T());
                        }
                        this.m_owner.m_errors.T().gO(q.w(), q.T());
                    }
                    this.m_owner.cie = previouslyEvaluatedDisplayStrings;
                    // The result is attached even when it is null or CaG.u, and h() drops the
                    // pending input in every case.
                    this.h(v);
                    if (v != CaG.u)
                    {
                        this.m_input = null;
                        this.m_formula = null;
                        this.m_displayFormula = null;
                    }
                }
            }

            // b()
            //
            public CaG b()
            {
                this.u();
                CaG result = this.v;
                return result;
            }

            // h(CaG)
            // Sets the parsed formula.
            public void h(CaG inV)
            {
                // The cell leaves the volatile queue before anything else, and is put back only if
                // the new formula still qualifies.
                this.m_owner.m_volatileCells.N(this);
                this.m_owner.A.T(this);
                // The old formula gets pp with this cell before the field is replaced, and the new
                // one gets px after.
                if (this.v != null)
                {
                    this.v.pp(this);
                }
                this.v = inV;
                if (this.v != null)
                {
                    this.v.px(this);
                }
                this.m_formula = null;
                this.m_displayFormula = null;
                this.m_input = null;
                // Null and CaG.u leave the cell out of both queues. Any other formula sets c to 1
                // and is queued once.
                if (this.v != null && this.v != CaG.u)
                {
                    this.c = 1;
                    if (!this.m_owner.m_dirtyCells.Contains(this))
                    {
                        this.m_owner.m_dirtyCells.L(this);
                    }
                    if (this.v is CaI && ((CaI)this.v).G())
                    {
                        this.m_owner.m_volatileCells.Add(this);
                    }
                }
            }

            // K()
            // 
            public void K()
            {
                // Unlike h(), v stays set, so T() still reports a formula afterwards.
                if (this.v != null)
                {
                    this.v.pp(this);
                }
            }
        }
    }
}
