/*
 * Rebuilds a chart part: cR and cs are fed the part's elements as each opens and closes, keep
 * selected pieces of its XML text, and u() later writes a new c:chartSpace document from those
 * pieces. A numeric state, moved forward by cR and back by cs, tracks the reader's level: chart,
 * plotArea, a ser, that series' tx, cat, val, xVal or yVal group, or a reference element under one
 * of them. A name that occurs at several depths is therefore kept only where it is wanted. Each
 * ser gets its own ChartSeries, which holds that series' pieces and its reference formulas as
 * SeriesFormula objects, passed through the CMV's X when read and its r when written. Chart-level
 * children keep their read order, while the plot area and each series come out in a fixed order of
 * their own, and u() is meant to run only after every element of the part has passed through both
 * handlers.
 */
using rxo180C;
using System;

namespace rxo180C
{
    /// <summary>
    /// All parse state lives in instance fields that nothing here ever resets, so one instance
    /// reads one chart part; a second part fed into the same instance would append to the lists the
    /// first part already filled.
    /// </summary>
    internal sealed class Cxz : Cxp
    {
        #region 通用
        /// <summary>
        /// Names of chart-level children in the order their closing tags reach cs, plus one
        /// "plotArea" entry at the point where the plot area closed. u() walks this list to fix the
        /// order of everything written inside &lt;c:chart&gt;.
        /// </summary>
        private OCM elementNames;
        /// <summary>
        /// Holds, at the same index as elementNames, the q() text taken when that element closed.
        /// The slot paired with "plotArea" holds null, because u() rebuilds the plot area from
        /// other fields and never reads that slot. Both lists must always grow together, or u()
        /// would pair a name with another element's text.
        /// </summary>
        private OCM elementXmls;
        /// <summary>
        /// One ChartSeries per closed ser, in read order. u() casts every entry back to
        /// ChartSeries, so nothing of another type may be added.
        /// </summary>
        private OCM seriesList;
        /// <summary>
        /// q() text of each valAx that closed at state 2, in read order. u() writes all of these
        /// before any catAx, dateAx or serAx, whatever order the axes were read in.
        /// </summary>
        private OCM valueAxes;
        /// <summary>
        /// Category axes, kept under the same state 2 rule; u() writes them after the value axes
        /// and before the date axes.
        /// </summary>
        private OCM categoryAxes;
        /// <summary>
        /// Date axes, kept under the same rule; u() writes them after the category axes.
        /// </summary>
        private OCM dateAxes;
        /// <summary>
        /// Series axes, kept under the same rule; u() writes them last among the axes, just before
        /// the data table.
        /// </summary>
        private OCM seriesAxes;
        /// <summary>
        /// Kept apart from the chart children because u() writes it after &lt;/c:chart&gt;. That is
        /// why cs keeps printSettings out of its first name test, although cR includes it in its
        /// own first test.
        /// </summary>
        private string printSettingsXml;
        /// <summary>
        /// Only the layout that closed directly in plotArea (state 2) is kept here; u() writes it
        /// first inside &lt;c:plotArea&gt;.
        /// </summary>
        private string layoutXml;
        /// <summary>
        /// The dTable that closed at state 2; u() writes it after every axis and before the plot
        /// area's spPr.
        /// </summary>
        private string dataTableXml;
        /// <summary>
        /// The spPr that closed at state 2, which holds the plot area's own shape properties; u()
        /// writes it last in &lt;c:plotArea&gt;. A series spPr goes to its ChartSeries instead.
        /// </summary>
        private string plotShapeXml;
        /// <summary>
        /// The whole q() text of the chart-type element (barChart, pieChart and the like),
        /// including the series XML inside it. u() keeps only the head up to the first
        /// "&lt;c:ser&gt;" and the tail after the last "&lt;/c:ser&gt;", and writes the rebuilt
        /// series between them.
        /// </summary>
        private string chartTypeXml;
        private string partName;
        private string partId;
        /// <summary>
        /// The q() text of lang, kept whatever state it closes in; u() puts it right after the
        /// root's opening tag and before &lt;c:chart&gt;.
        /// </summary>
        private string languageXml;

        /// <summary>
        /// Creates every list before any handler runs, because cs calls Add on them and u() loops
        /// over them without null checks. The resolver is stored so cR can hand it to each new
        /// ChartSeries.
        /// </summary>
        public Cxz(CMV nameResolver)
        {
            this.elementNames = new OCM();
            this.elementXmls = new OCM();
            this.seriesList = new OCM();
            this.valueAxes = new OCM();
            this.categoryAxes = new OCM();
            this.dateAxes = new OCM();
            this.seriesAxes = new OCM();
            this.nameResolver = nameResolver;
        }

        public void T(string value)
        {
            this.partName = value;
        }
        public string a()
        {
            string result = this.partName;
            return result;
        }
        public void X(string value)
        {
            this.partId = value;
        }
        public string w()
        {
            string result = this.partId;
            return result;
        }
        /// <summary>
        /// The one CMV shared with every ChartSeries. ChartSeries.a passes each read formula to its
        /// X, and ChartSeries.N later passes the stored result to its r, so the same instance has
        /// to serve both steps.
        /// </summary>
        private CMV nameResolver;

        #endregion

        #region 解析
        /// <summary>
        /// The values are: 0 outside chart, 1 in chart, 2 in plotArea (and in a chart-type element,
        /// which leaves state alone), 3 in a ser, 4 in its tx, 5 in tx's strRef, 6 in cat, and 7, 8
        /// and 9 in cat's multiLvlStrRef, numRef and strRef. Then 10 in val, 11 in xVal, 12, 13 and
        /// 14 in xVal's multiLvlStrRef, numRef and strRef, and 15 in yVal. val and yVal have no
        /// inner value, so their numRef leaves 10 or 15 in place.
        /// </summary>
        private int state = 0;//遇到chart标签时的状态值
        /// <summary>
        /// The series being filled: cR makes a new one on each ser open, and cs moves it into
        /// seriesList and sets it to null on ser close. The cR calls on it for tx, cat, val, xVal
        /// and yVal don't check state, so those names must reach cR only while a ser is open.
        /// </summary>
        private ChartSeries currentSeries;
        /// <summary>
        /// Runs as each element opens. It tests the name against groups in a fixed order and acts
        /// on the first match, so a name listed in two groups is handled by the earlier one; spPr
        /// is always taken by the plot-area group. Groups whose text cs keeps call E() and leave
        /// state alone, while structural names only move state; names in no group, f among them, do
        /// nothing here. For example, &lt;c:ser&gt;&lt;c:cat&gt;&lt;c:strRef&gt; inside a
        /// chart-type element moves state from 2 to 3, then 6, then 9.
        /// </summary>
        protected internal override void cR(string namespaceUri, string name, string qualifiedName, bool flag)
        {
            // Chart-level children plus printSettings. Every element whose q() text cs stores at
            // close goes through E() in cR, so a name newly stored in cs needs a matching E() call
            // here.
            bool skip = !name.Equals("title") && !name.Equals("autoTitleDeleted") && !name.Equals("pivotFmts") && !name.Equals("view3D")
                        && !name.Equals("floor") && !name.Equals("sideWall") && !name.Equals("backWall") && !name.Equals("legend") && !name.Equals("plotVisOnly") && !name.Equals("disBlanksAs") && !name.Equals("showDLblsOverMax")
                        && !name.Equals("printSettings");
            if (!skip)
            {
                this.E();
            }
            else
            {
                // Neither the chart element's own text nor the plot area's is kept; u() writes
                // both tags itself, so opening them only moves state.
                skip = !name.Equals("chart");
                if (!skip)
                {
                    this.state = 1;
                }
                else
                {
                    skip = !name.Equals("plotArea");
                    if (!skip)
                    {
                        // The plot area is rebuilt piece by piece, so it is not passed to E();
                        // state 2 lets cs tell plot-area parts from those nested deeper.
                        this.state = 2;
                    }
                    else
                    {
                        // Plot-area parts. spPr is listed here and again in the series group
                        // below, but this test comes first, so every spPr at any depth gets E()
                        // from this branch. cs then sorts them by state.
                        skip = !name.Equals("layout") && !name.Equals("valAx") && !name.Equals("catAx") && !name.Equals("dateAx") && !name.Equals("serAx") && !name.Equals("dTable") && !name.Equals("spPr");
                        if (!skip)
                        {
                            this.E();
                        }
                        else
                        {
                            // The sixteen chart-type names; cs repeats the same list when storing
                            // chartTypeXml, so both copies have to change together.
                            skip = !name.Equals("areaChart") && !name.Equals("area3DChart") && !name.Equals("lineChart") && !name.Equals("line3DChart") && !name.Equals("stockChart") && !name.Equals("radarChart") && !name.Equals("scatterChart") && !name.Equals("pieChart") && !name.Equals("pie3DChart") && !name.Equals("doughnutChart") && !name.Equals("barChart") && !name.Equals("bar3DChart") && !name.Equals("ofPieChart") && !name.Equals("surfaceChart") && !name.Equals("surface3DChart") && !name.Equals("bubbleChart");
                            if (!skip)
                            {
                                this.E();
                            }
                            else
                            {
                                skip = !name.Equals("ser");
                                if (!skip)
                                {
                                    this.state = 3;
                                    // The previous series was already moved into seriesList when
                                    // its ser closed, so replacing the reference loses nothing.
                                    // The new series shares this instance's nameResolver.
                                    this.currentSeries = new ChartSeries(nameResolver);
                                }
                                else
                                {
                                    // Children whose text becomes a field of the current series;
                                    // cs stores them only at state 3, directly under a ser.
                                    skip = !name.Equals("idx") && !name.Equals("order") && !name.Equals("spPr") && !name.Equals("marker") && !name.Equals("invertIfNegative")  && !name.Equals("pictureOptions")&&
                                        !name.Equals("explosion") && !name.Equals("dPt") && !name.Equals("dLbls")&& !name.Equals("trendline") && !name.Equals("errBars") && !name.Equals("smooth")
                                        && !name.Equals("shape") && !name.Equals("bubble") && !name.Equals("bubbleSize") && !name.Equals("bubble3D");
                                    if (!skip)
                                    {
                                        this.E();
                                    }
                                    else
                                    {
                                        skip = !name.Equals("tx");
                                        if (!skip)
                                        {
                                            // kc(true) makes km write the c:tx wrapper even when
                                            // nothing inside the tx is kept.
                                            this.state = 4;
                                            this.currentSeries.kc(true);
                                        }
                                        else
                                        {
                                            skip = !name.Equals("cat");
                                            if (!skip)
                                            {
                                                // States 7, 8 and 9 for cat's three reference kinds
                                                // branch off this state.
                                                this.state = 6;
                                                this.currentSeries.ke(true);
                                            }
                                            else
                                            {
                                                skip = !name.Equals("val");
                                                if (!skip)
                                                {
                                                    // No numRef sub-state follows val, so an f under
                                                    // val's numRef closes while state is still 10, and
                                                    // cs keys it valNumRef from that.
                                                    this.state = 10;
                                                    this.currentSeries.kl(true);
                                                }
                                                else
                                                {
                                                    skip = !name.Equals("xVal");
                                                    if (!skip)
                                                    {
                                                        // xVal gets sub-states 12, 13 and 14 for its
                                                        // multiLvlStrRef, numRef and strRef, mirroring cat's
                                                        // 7, 8 and 9.
                                                        this.state = 11;
                                                        this.currentSeries.kH(true);
                                                    }
                                                    else
                                                    {
                                                        skip = !name.Equals("yVal");
                                                        if (!skip)
                                                        {
                                                            // yVal is handled like val: its numRef keeps state
                                                            // 15, and cs maps an f closing at 15 to yValNumRef.
                                                            this.state = 15;
                                                            this.currentSeries.kg(true);
                                                        }
                                                        else
                                                        {
                                                            // numRef moves 6 to 8 under cat and 11 to 13 under
                                                            // xVal. In any other state, such as 10 under val or
                                                            // 15 under yVal, the state stays as it is.
                                                            skip = !name.Equals("numRef");
                                                            if (!skip)
                                                            {
                                                                skip = state != 6;
                                                                if (!skip)
                                                                {
                                                                    this.state = 8;
                                                                }
                                                                else
                                                                {
                                                                    skip = state != 11;
                                                                    if (!skip)
                                                                    {
                                                                        this.state = 13;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // strRef moves 6 to 9 under cat, 11 to 14 under xVal
                                                                // and 4 to 5 under tx. For example, <c:tx><c:strRef>
                                                                // gives 4 and then 5, so the f that follows closes
                                                                // at 5 and cs keys it txStrRef.
                                                                skip = !name.Equals("strRef");
                                                                if (!skip)
                                                                {
                                                                    skip = state != 6;
                                                                    if (!skip)
                                                                    {
                                                                        this.state = 9;
                                                                    }
                                                                    else
                                                                    {
                                                                        skip = state != 11;
                                                                        if (!skip)
                                                                        {
                                                                            this.state = 14;
                                                                        }
                                                                        else
                                                                        {
                                                                            skip = state != 4;
                                                                            if (!skip)
                                                                            {
                                                                                this.state = 5;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // multiLvlStrRef moves 6 to 7 under cat and 11 to 12
                                                                    // under xVal; in any other state it changes nothing.
                                                                    skip = !name.Equals("multiLvlStrRef");
                                                                    if (!skip)
                                                                    {
                                                                        skip = state != 6;
                                                                        if (!skip)
                                                                        {
                                                                            this.state = 7;
                                                                        }
                                                                        else
                                                                        {
                                                                            skip = state != 11;
                                                                            if (!skip)
                                                                            {
                                                                                this.state = 12;
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // E() is called at any state for these; cs decides
                                                                        // from the state whether a v, numLit or strLit is
                                                                        // kept, and into which field.
                                                                        skip = !name.Equals("v") && !name.Equals("numLit") && !name.Equals("strLit");
                                                                        if (!skip)
                                                                        {
                                                                            this.E();
                                                                        }
                                                                        else
                                                                        {
                                                                            // lang goes through E() so cs can keep its text,
                                                                            // which u() writes before <c:chart>.
                                                                            skip = !name.Equals("lang");
                                                                            if (!skip)
                                                                            {
                                                                                this.E();
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs as each element closes, using the same name groups as cR but gating most stores on
        /// state. Each structural close returns state to its parent's value, undoing what cR did on
        /// open: ser goes back to 2, tx, cat, val, xVal and yVal to 3, references to 4, 6 or 11,
        /// plotArea to 1 and chart to 0. Opens and closes therefore have to arrive properly nested.
        /// For example, in a ser, val opens at 10, an f closing at 10 is stored as valNumRef, the
        /// numRef close leaves 10, and the val close sets 3.
        /// </summary>
        protected internal override void cs(string namespaceUri, string name, string qualifiedName, bool flag)
        {
            // Chart-level children are stored at any state: the name and its q() text are appended
            // together, so they come out in close order. printSettings is left out here and
            // handled in the next branch.
            bool skip = !name.Equals("title") && !name.Equals("autoTitleDeleted") && !name.Equals("pivotFmts") && !name.Equals("view3D")
                       && !name.Equals("floor") && !name.Equals("sideWall") && !name.Equals("backWall") && !name.Equals("legend") && !name.Equals("plotVisOnly") && !name.Equals("disBlanksAs") && !name.Equals("showDLblsOverMax");
            if (!skip)
            {
                this.elementNames.Add(name);
                this.elementXmls.Add(this.q());
            }
            else
            {
                // Kept apart from elementNames so u() can write it after </c:chart> rather than
                // among the chart's children.
                skip = !name.Equals("printSettings");
                if (!skip)
                {
                    this.printSettingsXml = this.q();
                }
                else
                {
                    skip = !name.Equals("chart");
                    if (!skip)
                    {
                        // After chart closes, state 0 means none of the plot-area or series stores
                        // below match until another chart opens.
                        this.state = 0;
                    }
                    else
                    {
                        // Stores the name with null text so indexes stay aligned; the slot marks
                        // where u() writes the rebuilt plot area. Children close before their
                        // parent, so a title closed earlier lands before this entry and a legend
                        // closed later lands after it, keeping read order. State then returns to
                        // 1.
                        skip = !name.Equals("plotArea");
                        if (!skip)
                        {
                            this.elementNames.Add(name);
                            this.elementXmls.Add(null);
                            this.state = 1;
                        }
                        else
                        {
                            // Only a layout closing at state 2, inside plotArea and outside any
                            // ser, is kept. One closing at state 1, under a chart-level child, or
                            // at state 3 or above, inside a series, is dropped.
                            skip = !name.Equals("layout");
                            if (!skip)
                            {
                                skip = state != 2;
                                if (!skip)
                                {
                                    this.layoutXml = this.q();
                                }
                            }
                            else
                            {
                                // Axes are appended rather than overwritten, so a chart with two
                                // valAx elements keeps both, in read order. The catAx, dateAx and
                                // serAx branches below follow the same state 2 rule.
                                skip = !name.Equals("valAx");
                                if (!skip)
                                {
                                    skip = state != 2;
                                    if (!skip)
                                    {
                                        this.valueAxes.Add(this.q());
                                    }
                                }
                                else
                                {
                                    skip = !name.Equals("catAx");
                                    if (!skip)
                                    {
                                        skip = state != 2;
                                        if (!skip)
                                        {
                                            this.categoryAxes.Add(this.q());
                                        }
                                    }
                                    else
                                    {
                                        skip = !name.Equals("dateAx");
                                        if (!skip)
                                        {
                                            skip = state != 2;
                                            if (!skip)
                                            {
                                                this.dateAxes.Add(this.q());
                                            }
                                        }
                                        else
                                        {
                                            skip = !name.Equals("serAx");
                                            if (!skip)
                                            {
                                                skip = state != 2;
                                                if (!skip)
                                                {
                                                    this.seriesAxes.Add(this.q());
                                                }
                                            }
                                            else
                                            {
                                                // A dTable is taken only at state 2, and the
                                                // assignment replaces any earlier value.
                                                skip = !name.Equals("dTable");
                                                if (!skip)
                                                {
                                                    skip = state != 2;
                                                    if (!skip)
                                                    {
                                                        this.dataTableXml = this.q();
                                                    }
                                                }
                                                else
                                                {
                                                    // This branch takes spPr only at state 2. Any other
                                                    // spPr falls through to the series test further
                                                    // down, which keeps it only at state 3, so one
                                                    // closing at state 0 or 1, such as a chart-space
                                                    // spPr, is stored nowhere.
                                                    skip = !name.Equals("spPr") || state != 2;
                                                    if (!skip)
                                                    {
                                                        skip = state != 2;
                                                        if (!skip)
                                                        {
                                                            this.plotShapeXml = this.q();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The same sixteen names as in cR, checked at any
                                                        // state. The stored text still contains the series
                                                        // XML, which u() cuts out again. Each ser closes
                                                        // before its chart-type parent, so by now every
                                                        // series of this element is already in seriesList.
                                                        skip = !name.Equals("areaChart") && !name.Equals("area3DChart") && !name.Equals("lineChart") && !name.Equals("line3DChart") && !name.Equals("stockChart") && !name.Equals("radarChart") && !name.Equals("scatterChart") && !name.Equals("pieChart") && !name.Equals("pie3DChart") && !name.Equals("doughnutChart") && !name.Equals("barChart") && !name.Equals("bar3DChart") && !name.Equals("ofPieChart") && !name.Equals("surfaceChart") && !name.Equals("surface3DChart") && !name.Equals("bubbleChart");
                                                        if (!skip)
                                                        {
                                                            this.chartTypeXml = this.q();
                                                        }
                                                        else
                                                        {
                                                            // Chart-type elements never move state, so state 2
                                                            // is correct for the level a ser sits in. Clearing
                                                            // currentSeries ends the series: any later
                                                            // series-level call needs a new ser open first.
                                                            skip = !name.Equals("ser");
                                                            if (!skip)
                                                            {
                                                                this.seriesList.Add(this.currentSeries);
                                                                this.currentSeries = null;
                                                                this.state = 2;
                                                            }
                                                            else
                                                            {
                                                                // From here down to bubble3D, series children are
                                                                // stored only at state 3: directly in a ser, not
                                                                // under its tx, cat, val, xVal or yVal. Each setter
                                                                // overwrites its field, so a later element of the
                                                                // same name replaces an earlier one.
                                                                skip = !name.Equals("idx");
                                                                if (!skip)
                                                                {
                                                                    skip = state != 3;
                                                                    if (!skip)
                                                                    {
                                                                        this.currentSeries.j(this.q());
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    skip = !name.Equals("order");
                                                                    if (!skip)
                                                                    {
                                                                        skip = state != 3;
                                                                        if (!skip)
                                                                        {
                                                                            this.currentSeries.N(this.q());
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // This branch is reached only when state isn't 2,
                                                                        // since the plot-area branch took that case; here
                                                                        // spPr is kept as the series' shape properties at
                                                                        // state 3.
                                                                        skip = !name.Equals("spPr");
                                                                        if (!skip)
                                                                        {
                                                                            skip = state != 3;
                                                                            if (!skip)
                                                                            {
                                                                                this.currentSeries.q(this.q());
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            skip = !name.Equals("marker");
                                                                            if (!skip)
                                                                            {
                                                                                skip = state != 3;
                                                                                if (!skip)
                                                                                {
                                                                                    this.currentSeries.Y(this.q());
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                skip = !name.Equals("invertIfNegative");
                                                                                if (!skip)
                                                                                {
                                                                                    skip = state != 3;
                                                                                    if (!skip)
                                                                                    {
                                                                                        this.currentSeries.X(this.q());
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    skip = !name.Equals("pictureOptions");
                                                                                    if (!skip)
                                                                                    {
                                                                                        skip = state != 3;
                                                                                        if (!skip)
                                                                                        {
                                                                                            this.currentSeries.m(this.q());
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        skip = !name.Equals("explosion");
                                                                                        if (!skip)
                                                                                        {
                                                                                            skip = state != 3;
                                                                                            if (!skip)
                                                                                            {
                                                                                                this.currentSeries.D(this.q());
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            skip = !name.Equals("dPt");
                                                                                            if (!skip)
                                                                                            {
                                                                                                skip = state != 3;
                                                                                                if (!skip)
                                                                                                {
                                                                                                    this.currentSeries.i(this.q());
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                skip = !name.Equals("dLbls");
                                                                                                if (!skip)
                                                                                                {
                                                                                                    skip = state != 3;
                                                                                                    if (!skip)
                                                                                                    {
                                                                                                        this.currentSeries.V(this.q());
                                                                                                    }
                                                                                                }
                                                                                                else 
                                                                                                {
                                                                                                    skip = !name.Equals("trendline");
                                                                                                    if (!skip)
                                                                                                    {
                                                                                                        skip = state != 3;
                                                                                                        if (!skip)
                                                                                                        {
                                                                                                            this.currentSeries.kj(this.q());
                                                                                                        }
                                                                                                    }
                                                                                                    else 
                                                                                                    {
                                                                                                        skip = !name.Equals("errBars");
                                                                                                        if (!skip)
                                                                                                        {
                                                                                                            skip = state != 3;
                                                                                                            if (!skip)
                                                                                                            {
                                                                                                                this.currentSeries.kk(this.q());
                                                                                                            }
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            skip = !name.Equals("smooth");
                                                                                                            if (!skip)
                                                                                                            {
                                                                                                                skip = state != 3;
                                                                                                                if (!skip)
                                                                                                                {
                                                                                                                    this.currentSeries.kR(this.q());
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                skip = !name.Equals("shape");
                                                                                                                if (!skip)
                                                                                                                {
                                                                                                                    skip = state != 3;
                                                                                                                    if (!skip)
                                                                                                                    {
                                                                                                                        this.currentSeries.kO(this.q());
                                                                                                                    }
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    skip = !name.Equals("bubbleSize");
                                                                                                                    if (!skip)
                                                                                                                    {
                                                                                                                        skip = state != 3;
                                                                                                                        if (!skip)
                                                                                                                        {
                                                                                                                            this.currentSeries.kN(this.q());
                                                                                                                        }
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        skip = !name.Equals("bubble3D");
                                                                                                                        if (!skip)
                                                                                                                        {
                                                                                                                            skip = state != 3;
                                                                                                                            if (!skip)
                                                                                                                            {
                                                                                                                                this.currentSeries.kW(this.q());
                                                                                                                            }
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            // The group has closed, so state returns to 3
                                                                                                                            // whatever sub-state was in force, and series
                                                                                                                            // children that follow are stored again.
                                                                                                                            skip = !name.Equals("tx") && !name.Equals("cat") && !name.Equals("val") && !name.Equals("xVal") && !name.Equals("yVal");
                                                                                                                            if (!skip)
                                                                                                                            {
                                                                                                                                this.state = 3;
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                // numRef close undoes cR: 8 goes back to 6 and 13
                                                                                                                                // back to 11, while at 10 or 15 nothing changes,
                                                                                                                                // matching the open.
                                                                                                                                skip = !name.Equals("numRef");
                                                                                                                                if (!skip)
                                                                                                                                {
                                                                                                                                    skip = state != 8;
                                                                                                                                    if (!skip)
                                                                                                                                    {
                                                                                                                                        this.state = 6;
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        skip = state != 13;
                                                                                                                                        if (!skip)
                                                                                                                                        {
                                                                                                                                            this.state = 11;
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    // strRef close undoes cR: 9 goes to 6, 14 to 11, and
                                                                                                                                    // 5 back to 4 under tx.
                                                                                                                                    skip = !name.Equals("strRef");
                                                                                                                                    if (!skip)
                                                                                                                                    {
                                                                                                                                        skip = state != 9;
                                                                                                                                        if (!skip)
                                                                                                                                        {
                                                                                                                                            this.state = 6;
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            skip = state != 14;
                                                                                                                                            if (!skip)
                                                                                                                                            {
                                                                                                                                                this.state = 11;
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                skip = state != 5;
                                                                                                                                                if (!skip)
                                                                                                                                                {
                                                                                                                                                    this.state = 4;
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        // multiLvlStrRef close undoes cR: 7 goes to 6 and 12
                                                                                                                                        // to 11.
                                                                                                                                        skip = !name.Equals("multiLvlStrRef");
                                                                                                                                        if (!skip)
                                                                                                                                        {
                                                                                                                                            skip = state != 7;
                                                                                                                                            if (!skip)
                                                                                                                                            {
                                                                                                                                                this.state = 6;
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                skip = state != 12;
                                                                                                                                                if (!skip)
                                                                                                                                                {
                                                                                                                                                    this.state = 11;
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            // A v is kept only at state 4, directly under tx,
                                                                                                                                            // where it gives the series name as a literal. A v
                                                                                                                                            // inside tx's strRef closes at 5 and is not stored.
                                                                                                                                            skip = !name.Equals("v");
                                                                                                                                            if (!skip)
                                                                                                                                            {
                                                                                                                                                skip = state != 4;
                                                                                                                                                if (!skip)
                                                                                                                                                {
                                                                                                                                                    this.currentSeries.kq(this.q());
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                // The numLit is routed by state: 6 goes to cat (kU),
                                                                                                                                                // 10 to val (kp), 11 to xVal (kF) and 15 to yVal
                                                                                                                                                // (kX). In any other state it is dropped.
                                                                                                                                                skip = !name.Equals("numLit");
                                                                                                                                                if (!skip)
                                                                                                                                                {
                                                                                                                                                    skip = state != 6;
                                                                                                                                                    if (!skip)
                                                                                                                                                    {
                                                                                                                                                        this.currentSeries.kU(this.q());
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        skip = state != 10;
                                                                                                                                                        if (!skip)
                                                                                                                                                        {
                                                                                                                                                            this.currentSeries.kp(this.q());
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            skip = state != 11;
                                                                                                                                                            if (!skip)
                                                                                                                                                            {
                                                                                                                                                                this.currentSeries.kF(this.q());
                                                                                                                                                            }
                                                                                                                                                            else
                                                                                                                                                            {
                                                                                                                                                                skip = state != 15;
                                                                                                                                                                if (!skip)
                                                                                                                                                                {
                                                                                                                                                                    this.currentSeries.kX(this.q());
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                {
                                                                                                                                                    // The strLit is routed by state: 6 goes to cat (kY)
                                                                                                                                                    // and 11 to xVal (kf); val and yVal have no strLit
                                                                                                                                                    // store.
                                                                                                                                                    skip = !name.Equals("strLit");
                                                                                                                                                    if (!skip)
                                                                                                                                                    {
                                                                                                                                                        skip = state != 6;
                                                                                                                                                        if (!skip)
                                                                                                                                                        {
                                                                                                                                                            this.currentSeries.kY(this.q());
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            skip = state != 11;
                                                                                                                                                            if (!skip)
                                                                                                                                                            {
                                                                                                                                                                this.currentSeries.kf(this.q());
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        // The f text comes from C(), and cR never calls E()
                                                                                                                                                        // for f. The state picks the key and wrapper tag: 5
                                                                                                                                                        // gives txStrRef with c:strRef, 7 catMulRef with
                                                                                                                                                        // c:multiLvlStrRef, 8 catNumRef, 9 catStrRef, 10
                                                                                                                                                        // valNumRef, 12 xValMulRef, 13 xValNumRef, 14
                                                                                                                                                        // xValStrRef and 15 yValNumRef. An f closing at
                                                                                                                                                        // states 0 to 4, 6 or 11 is ignored. These nine keys
                                                                                                                                                        // are the ones ChartSeries.km asks for, so a key
                                                                                                                                                        // renamed on one side alone drops that formula from
                                                                                                                                                        // the output.
                                                                                                                                                        skip = !name.Equals("f");
                                                                                                                                                        if (!skip)
                                                                                                                                                        {
                                                                                                                                                            skip = state != 5;
                                                                                                                                                            if (!skip)
                                                                                                                                                            {
                                                                                                                                                                this.currentSeries.a("txStrRef", "c:strRef", this.C());
                                                                                                                                                            }
                                                                                                                                                            else
                                                                                                                                                            {
                                                                                                                                                                skip = state != 7;
                                                                                                                                                                if (!skip)
                                                                                                                                                                {
                                                                                                                                                                    this.currentSeries.a("catMulRef", "c:multiLvlStrRef", this.C());
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                {
                                                                                                                                                                    skip = state != 8;
                                                                                                                                                                    if (!skip)
                                                                                                                                                                    {
                                                                                                                                                                        this.currentSeries.a("catNumRef", "c:numRef", this.C());
                                                                                                                                                                    }
                                                                                                                                                                    else
                                                                                                                                                                    {
                                                                                                                                                                        skip = state != 9;
                                                                                                                                                                        if (!skip)
                                                                                                                                                                        {
                                                                                                                                                                            this.currentSeries.a("catStrRef", "c:strRef", this.C());
                                                                                                                                                                        }
                                                                                                                                                                        else
                                                                                                                                                                        {
                                                                                                                                                                            skip = state != 10;
                                                                                                                                                                            if (!skip)
                                                                                                                                                                            {
                                                                                                                                                                                this.currentSeries.a("valNumRef", "c:numRef", this.C());
                                                                                                                                                                            }
                                                                                                                                                                            else
                                                                                                                                                                            {
                                                                                                                                                                                skip = state != 12;
                                                                                                                                                                                if (!skip)
                                                                                                                                                                                {
                                                                                                                                                                                    this.currentSeries.a("xValMulRef", "c:multiLvlStrRef", this.C());
                                                                                                                                                                                }
                                                                                                                                                                                else
                                                                                                                                                                                {
                                                                                                                                                                                    skip = state != 13;
                                                                                                                                                                                    if (!skip)
                                                                                                                                                                                    {
                                                                                                                                                                                        this.currentSeries.a("xValNumRef", "c:numRef", this.C());
                                                                                                                                                                                    }
                                                                                                                                                                                    else
                                                                                                                                                                                    {
                                                                                                                                                                                        skip = state != 14;
                                                                                                                                                                                        if (!skip)
                                                                                                                                                                                        {
                                                                                                                                                                                            this.currentSeries.a("xValStrRef", "c:strRef", this.C());
                                                                                                                                                                                        }
                                                                                                                                                                                        else
                                                                                                                                                                                        {
                                                                                                                                                                                            skip = state != 15;
                                                                                                                                                                                            if (!skip)
                                                                                                                                                                                            {
                                                                                                                                                                                                this.currentSeries.a("yValNumRef", "c:numRef", this.C());
                                                                                                                                                                                            }
                                                                                                                                                                                        }
                                                                                                                                                                                    }
                                                                                                                                                                                }
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            // lang is kept at any state; it is the last name
                                                                                                                                                            // tested, so it is reached only after every other
                                                                                                                                                            // group missed.
                                                                                                                                                            skip = !name.Equals("lang");
                                                                                                                                                            if (!skip)
                                                                                                                                                            {
                                                                                                                                                                this.languageXml = this.q();
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Call this only after the whole part has passed through cR and cs. It writes the
        /// declaration and c:chartSpace root, then lang, then c:chart with its children in
        /// elementNames order, then printSettings. Elements cs did not capture, including
        /// chartSpace children other than lang, chart and printSettings, don't appear in the
        /// result.
        /// </summary>
        public string u() {
            OJa writer = new OJa();
            writer.kO("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            // The root declares only the a, c and r prefixes; the kept fragments are written
            // exactly as q() returned them.
            writer.kO("<c:chartSpace xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" " +
                "xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">");
            // The same test is applied to every optional string below: a piece goes to writer.kO
            // only when OIb.cE returns false for it.
            bool skip = OIb.cE(this.languageXml);
            if (!skip)
            {
                writer.kO(this.languageXml);
            }
            writer.kO("<c:chart>");
            // The index i walks both parallel lists at once, elementNames for the name and
            // elementXmls for the text.
            for (int i = 0; i < this.elementNames.h(); i++)
            {
                // The plotArea slot is rebuilt and every other slot is written from elementXmls.
                // If no plotArea close was recorded, none of the layout, chart type, series, axes,
                // dTable or spPr are written at all.
                skip = !this.elementNames.m(i).Equals("plotArea");//非plotArea
                if (!skip)
                {
                    // The plot area's order is fixed regardless of read order: layout, the chart
                    // type with its series, valAx, catAx, dateAx, serAx, dTable and spPr. A catAx
                    // read before its valAx is written after it.
                    writer.kO("<c:plotArea>");
                    skip = OIb.cE(layoutXml);
                    if (!skip)
                    {
                        writer.kO(layoutXml);
                    }
                    skip = OIb.cE(chartTypeXml);
                    if (!skip)
                    {
                        // The chart-type text is split around its series. For
                        // "<c:pieChart><c:ser>S</c:ser><c:firstSliceAng val=\"0\"/></c:pieChart>",
                        // IndexOf("<c:ser>") is 12, so the head passed to OIb.L spans 0 to 12,
                        // which is just "<c:pieChart>".
                        writer.kO(OIb.L(chartTypeXml, 0, chartTypeXml.IndexOf("<c:ser>")));//添加ser标签之前
                        // Every ChartSeries in seriesList is written between the head and the
                        // tail, each through its own km.
                        for (int j = 0; j < this.seriesList.h(); j++)//添加ser
                        {
                            ChartSeries ser = (ChartSeries)this.seriesList.m(j);
                            ser.km(writer);
                        }
                        // "</c:ser>".Length is 8, so the tail starts just past the last closing
                        // ser tag. In the pieChart example, LastIndexOf is 20, so the tail runs
                        // from 28 to the end: the firstSliceAng element and </c:pieChart>.
                        writer.kO(OIb.L(chartTypeXml, chartTypeXml.LastIndexOf("</c:ser>") + "</c:ser>".Length, chartTypeXml.Length));//添加ser之后
                    }
                    // Each axis kind is written in full, in read order, before the next kind
                    // starts.
                    skip = this.valueAxes.h() <= 0;
                    if (!skip)
                    {
                        for (int j = 0; j < this.valueAxes.h(); j++)//添加valAx
                        {
                            writer.kO((string)this.valueAxes.m(j));
                        }
                    }
                    skip = this.categoryAxes.h() <= 0;
                    if (!skip)
                    {
                        for (int j = 0; j < this.categoryAxes.h(); j++)//添加catAx
                        {
                            writer.kO((string)this.categoryAxes.m(j));
                        }
                    }
                    skip = this.dateAxes.h() <= 0;
                    if (!skip)
                    {
                        for (int j = 0; j < this.dateAxes.h(); j++)//添加dateAx
                        {
                            writer.kO((string)this.dateAxes.m(j));
                        }
                    }
                    skip = this.seriesAxes.h() <= 0;
                    if (!skip)
                    {
                        for (int j = 0; j < this.seriesAxes.h(); j++)//添加serAx
                        {
                            writer.kO((string)this.seriesAxes.m(j));
                        }
                    }
                    skip = OIb.cE(dataTableXml);
                    if (!skip)
                    {
                        writer.kO(dataTableXml);//添加dTable
                    }
                    skip = OIb.cE(plotShapeXml);
                    if (!skip)
                    {
                        writer.kO(plotShapeXml);//添加spPr
                    }
                    writer.kO("</c:plotArea>");
                }
                else
                {
                    // Chart-level children other than the plot area are written back as the text
                    // q() gave at their close, in close order.
                    writer.kO((string)this.elementXmls.m(i));
                }
            }
            writer.kO("</c:chart>");
            // printSettings comes after </c:chart> and before the root closes.
            skip = OIb.cE(printSettingsXml);
            if (!skip)
            {
                writer.kO(printSettingsXml);
            }
            writer.kO("</c:chartSpace>");
            // The document is taken from writer.V() after the closing root tag has been passed to
            // kO.
            string result = writer.V();
            return result;
        }
        #endregion

        #region 公用选型
        /// <summary>
        /// Collects one ser's pieces as cs stores them, and in km writes them in a fixed order that
        /// doesn't depend on read order. Plain pieces are kept as q() text in string fields, and
        /// reference formulas as SeriesFormula objects under fixed keys. Five flags make km write
        /// the tx, cat, val, xVal and yVal wrappers for each group that was opened.
        /// </summary>
        internal sealed class ChartSeries
        {
            /// <summary>
            /// <c:idx val="0"/> 系列索引
            /// </summary>
            private string indexXml;

            /// <summary>
            /// <c:order val="0"/> 系列次序
            /// </summary>
            private string orderXml;

            /// <summary>
            /// <c:spPr> <a:solidFill><a:schemeClr val="accent1"/></a:solidFill>
            ///   <a:ln> <a:noFill/> </a:ln>  <a:effectLst/>
            ///   </c:spPr>
            /// </summary>
            private string shapePropertiesXml;

            /// <summary>
            /// <c:marker><c:symbol val="none"/></c:marker>
            /// </summary>
            private string markerXml;

            /// <summary>
            /// <c:invertIfNegative val="0"/>
            /// </summary>
            private string invertIfNegativeXml;

            /// <summary>
            /// <c:pictureOptions><c:pictureFormat val="stretch"/></c:pictureOptions>
            /// </summary>
            private string pictureOptionsXml;

            /// <summary>
            /// <c:explosion val="25"/>
            /// </summary>
            private string explosionXml;

            /// <summary>
            /// <c:dPt><...></c:dPt> 各数据点格式
            /// </summary>
            private string dataPointXml;

            /// <summary>
            /// <c:dLbls><...></c:dLbls> 数据标签
            /// </summary>
            private string dataLabelsXml;

            /// <summary>
            /// <c:trendline>趋势线
            /// </summary>
            private string trendlineXml;

            /// <summary>
            /// <c:errBars>误差线
            /// </summary>
            private string errorBarsXml;

            /// <summary>
            /// <c:smooth val="0"/>数据点平滑
            /// </summary>
            private string smoothXml;

            /// <summary>
            /// <c:shape val="box"/>
            /// </summary>
            private string shapeXml;

            /// <summary>
            /// 气泡面积表述方式
            /// </summary>
            private string bubbleSizeXml;

            /// <summary>
            /// 气泡3D效果
            /// </summary>
            private string bubble3DXml;

            /// <summary>
            /// <c:tx>下的 <c:v></c:v> 系列名称
            /// </summary>
            private string txValueXml;

            /// <summary>
            /// <c:cat>下的 numLit
            /// </summary>
            private string catNumLitXml;

            /// <summary>
            /// <c:cat>下的 strLit
            /// </summary>
            private string catStrLitXml;
            /// <summary>
            /// <c:val>下的 numLit
            /// </summary>
            private string valNumLitXml;

            /// <summary>
            /// <c:xVal>下的 numLit
            /// </summary>
            private string xValNumLitXml;
            /// <summary>
            /// <c:xVal>下的 strLit
            /// </summary>
            private string xValStrLitXml;

            /// <summary>
            /// <c:yVal>下的 numLit
            /// </summary>
            private string yValNumLitXml;


            /// <summary>
            /// Set by kc when tx opens in cR. km writes &lt;c:tx&gt; and &lt;/c:tx&gt; whenever it
            /// is true, even with no formula or v inside.
            /// </summary>
            private bool hasTx;//强制性输出c:tx标识，默认为空
            private bool hasVal;//强制性输出c:val标识，默认为空
            /// <summary>
            /// Set by ke when cat opens. km then writes the cat wrapper and tries, in order, its
            /// multiLvlStrRef, numRef, numLit, strRef and strLit parts.
            /// </summary>
            private bool hasCat;//强制性输出c:cat标识，默认为空
            private bool hasXVal;//强制性输出c:xVal标识，默认为空
            private bool hasYVal;//强制性输出c:yVal标识，默认为空

            /// <summary>
            /// Keys are the nine place names cs passes to a: txStrRef, catMulRef, catNumRef,
            /// catStrRef, valNumRef, xValMulRef, xValNumRef, xValStrRef and yValNumRef. km reads
            /// each one by the same name through N.
            /// </summary>
            private CpC<string, SeriesFormula> formulas;
            /// <summary>
            /// The same CMV as the owning Cxz; a uses it when a formula is read and N when it is
            /// written.
            /// </summary>
            private CMV nameResolver;

            /// <summary>
            /// The flags start false, so a series whose ser had no tx, cat, val, xVal or yVal
            /// writes none of those wrappers; the string fields start null.
            /// </summary>
            public ChartSeries(CMV nameResolver)
            {
                this.nameResolver = nameResolver;
                this.formulas = new CpC<string, SeriesFormula>();
                hasTx = false;
                hasVal = false;
                hasCat = false;
                hasXVal = false;
                hasYVal = false;
            }

            /// <summary>
            /// <c:idx val="0"/> 系列索引
            /// </summary>
            public void j(string value)
            {
                this.indexXml = value;
            }
            /// <summary>
            /// <c:order val="0"/> 系列次序
            /// </summary>
            public void N(string value)
            {
                this.orderXml = value;
            }
            /// <summary>
            /// <c:spPr>
            /// </summary>
            public void q(string value)
            {
                // Called from cs only for an spPr at state 3; the plot area's own spPr goes to
                // Cxz.plotShapeXml instead.
                this.shapePropertiesXml = value;
            }

            /// <summary>
            /// <c:marker><c:symbol val="none"/></c:marker>
            /// </summary>
            public void Y(string value)
            {
                this.markerXml = value;
            }

            /// <summary>
            /// <c:invertIfNegative val="0"/>
            /// </summary>
            public void X(string value)
            {
                this.invertIfNegativeXml = value;
            }
            /// <summary>
            /// <c:pictureOptions>
            /// </summary>
            public void m(string value)
            {
                this.pictureOptionsXml = value;
            }

            /// <summary>
            /// <c:explosion val="25"/>
            /// </summary>
            public void D(string value)
            {
                this.explosionXml = value;
            }
            /// <summary>
            /// <c:dPt><...></c:dPt> 各数据点格式
            /// </summary>
            public void i(string value)
            {
                this.dataPointXml = value;
            }
            /// <summary>
            /// <c:dLbls><...></c:dLbls> 数据标签
            /// </summary>
            public void V(string value)
            {
                this.dataLabelsXml = value;
            }

            /// <summary>
            /// <c:trendline>
            /// </summary>
            public void kj(string value)
            {
                this.trendlineXml = value;
            }

            /// <summary>
            /// <c:errBars>误差线
            /// </summary>
            public void kk(string value)
            {
                this.errorBarsXml = value;
            }
            /// <summary>
            /// <c:smooth val="0"/>数据点平滑
            /// </summary>
            public void kR(string value)
            {
                this.smoothXml = value;
            }

            /// <summary>
            /// <c:shape val="box"/>
            /// </summary>
            public void kO(string value)
            {
                this.shapeXml = value;
            }
            /// <summary>
            /// <c:bubbleSize >气泡面积表述方式</c:bubbleSize>
            /// </summary>
            public void kN(string value)
            {
                this.bubbleSizeXml = value;
            }
            /// <summary>
            /// <c:bubble3D > 3D效果</c:bubble3D>
            /// </summary>
            public void kW(string value)
            {
                this.bubble3DXml = value;
            }

            /// <summary>
            /// 系列名称数据  <c:v></c:v>
            /// </summary>
            public void kq(string value)
            {
                // Called only for a v closing directly under tx (state 4); km writes it after any
                // txStrRef formula.
                this.txValueXml = value;
            }
            /// <summary>
            /// 分类类别数据 numLit
            /// </summary>
            public void kU(string value)
            {
                // Called for a numLit closing directly under cat (state 6), not one under a cat
                // reference.
                this.catNumLitXml = value;
            }
            /// <summary>
            /// 分类类别数据 strLit
            /// </summary>
            public void kY(string value)
            {
                // Called for a strLit closing directly under cat (state 6).
                this.catStrLitXml = value;
            }
            /// <summary>
            /// 数据值 numLit
            /// </summary>
            public void kp(string value)
            {
                // Called for a numLit closing under val (state 10).
                this.valNumLitXml = value;
            }
            /// <summary>
            /// xVal标签的 strLit
            /// </summary>
            public void kf(string value)
            {
                // Called for a strLit closing under xVal (state 11).
                this.xValStrLitXml = value;
            }
            /// <summary>
            /// xVal标签的 numLit
            /// </summary>
            public void kF(string value)
            {
                // Called for a numLit closing under xVal (state 11).
                this.xValNumLitXml = value;
            }
            /// <summary>
            /// yVal标签的 numLit
            /// </summary>
            public void kX(string value)
            {
                // Called for a numLit closing under yVal (state 15).
                this.yValNumLitXml = value;
            }
            /// <summary>
            /// 命中图表标签 tx
            /// </summary>
            public void kc(bool value)
            {
                // cR only ever passes true, so once a group opens its wrapper is written for the
                // rest of this series' life; the four setters below work the same way.
                this.hasTx = value;
            }
            /// <summary>
            /// 命中图表标签 val
            /// </summary>
            public void kl(bool value)
            {
                this.hasVal = value;
            }
            /// <summary>
            /// 命中图表标签 cat
            /// </summary>
            public void ke(bool value)
            {
                this.hasCat = value;
            }
            /// <summary>
            /// 命中图表标签 xVal
            /// </summary>
            public void kH(bool value)
            {
                this.hasXVal = value;
            }
            /// <summary>
            /// 命中图表标签 yVal
            /// </summary>
            public void kg(bool value)
            {
                this.hasYVal = value;
            }

            /// <summary>
            /// 记录引用公式，如 <c:val><c:numRef><c:f>Sheet1!$B$2:$B$5</c:f></c:numRef></c:val>
            /// </summary>
            public void a(string key, string elementName, string formula)
            {
                // The order of steps matters: N stores the formula first so that reference.o()
                // returns it to nameResolver.X rather than null, and X's result is kept through j
                // for N(key, writer) to hand to nameResolver.r at output. elementName becomes the
                // tag the formula is wrapped in again, for example "c:strRef" for key catStrRef.
                SeriesFormula reference = new SeriesFormula();
                reference.N(formula);
                reference.X(elementName);
                string globalName = this.nameResolver.X(reference.o());//通过公式，转换为全局名称
                reference.j(globalName);//全局名称
                // The entry is stored under the key chosen by state in cs; km later fetches it by
                // the same literal key.
                this.formulas.o(key, reference);
            }

            /// <summary>
            /// Writes one whole &lt;c:ser&gt; to the writer u() passes in, in this order: idx,
            /// order, tx, spPr, marker, invertIfNegative, pictureOptions, explosion, dPt, dLbls,
            /// trendline, errBars, then the cat, val, xVal and yVal groups, then smooth, shape,
            /// bubbleSize and bubble3D. A piece is written only when OIb.cE returns false for it,
            /// and a group only when its flag is set.
            /// </summary>
            public void km(OJa writer)
            {
                writer.kO("<c:ser>");
                bool skip = OIb.cE(indexXml);
                if (!skip)
                {
                    writer.kO(indexXml);
                }
                skip = OIb.cE(orderXml);
                if (!skip)
                {
                    writer.kO(orderXml);
                }
                // Inside tx, the formula stored under txStrRef comes first, then any literal v
                // text.
                skip = !hasTx;
                if (!skip)
                {
                    writer.kO("<c:tx>");
                    this.N("txStrRef", writer);
                    skip = OIb.cE(txValueXml);
                    if (!skip)
                    {
                        writer.kO(txValueXml);
                    }
                    writer.kO("</c:tx>");
                }
                // The formatting pieces sit between tx and the data groups, each written only if
                // one was stored.
                skip = OIb.cE(shapePropertiesXml);
                if (!skip)
                {
                    writer.kO(shapePropertiesXml);
                }
                skip = OIb.cE(markerXml);
                if (!skip)
                {
                    writer.kO(markerXml);
                }
                skip = OIb.cE(invertIfNegativeXml);
                if (!skip)
                {
                    writer.kO(invertIfNegativeXml);
                }
                skip = OIb.cE(pictureOptionsXml);
                if (!skip)
                {
                    writer.kO(pictureOptionsXml);
                }
                skip = OIb.cE(explosionXml);
                if (!skip)
                {
                    writer.kO(explosionXml);
                }
                skip = OIb.cE(dataPointXml);
                if (!skip)
                {
                    writer.kO(dataPointXml);
                }
                skip = OIb.cE(dataLabelsXml);
                if (!skip)
                {
                    writer.kO(dataLabelsXml);
                }
                skip = OIb.cE(trendlineXml);
                if (!skip)
                {
                    writer.kO(trendlineXml);
                }
                skip = OIb.cE(errorBarsXml);
                if (!skip)
                {
                    writer.kO(errorBarsXml);
                }
                // Each of the five cat parts is written only if it was stored, so normally just
                // one of them appears inside <c:cat>.
                skip = !hasCat;
                if (!skip)
                {
                    writer.kO("<c:cat>");
                    this.N("catMulRef", writer);
                    this.N("catNumRef", writer);
                    skip = OIb.cE(catNumLitXml);
                    if (!skip)
                    {
                        writer.kO(catNumLitXml);
                    }
                    this.N("catStrRef", writer);
                    skip = OIb.cE(catStrLitXml);
                    if (!skip)
                    {
                        writer.kO(catStrLitXml);
                    }
                    writer.kO("</c:cat>");
                }
                // The val group holds at most the numRef formula and the numLit text, in that
                // order.
                skip = !hasVal;
                if (!skip)
                {
                    writer.kO("<c:val>");
                    this.N("valNumRef", writer);
                    skip = OIb.cE(valNumLitXml);
                    if (!skip)
                    {
                        writer.kO(valNumLitXml);
                    }
                    writer.kO("</c:val>");
                }
                // The xVal group has the same five slots as cat, under its own xVal keys and
                // fields.
                skip = !hasXVal;
                if (!skip)
                {
                    writer.kO("<c:xVal>");
                    this.N("xValMulRef", writer);
                    this.N("xValNumRef", writer);
                    skip = OIb.cE(xValNumLitXml);
                    if (!skip)
                    {
                        writer.kO(xValNumLitXml);
                    }
                    this.N("xValStrRef", writer);
                    skip = OIb.cE(xValStrLitXml);
                    if (!skip)
                    {
                        writer.kO(xValStrLitXml);
                    }
                    writer.kO("</c:xVal>");
                }
                // The yVal group holds at most its numRef formula and numLit text, like val.
                skip = !hasYVal;
                if (!skip)
                {
                    writer.kO("<c:yVal>");
                    this.N("yValNumRef", writer);
                    skip = OIb.cE(yValNumLitXml);
                    if (!skip)
                    {
                        writer.kO(yValNumLitXml);
                    }
                    writer.kO("</c:yVal>");
                }
                // These four pieces are written after all data groups, just before </c:ser>.
                skip = OIb.cE(smoothXml);
                if (!skip)
                {
                    writer.kO(smoothXml);
                }
                skip = OIb.cE(shapeXml);
                if (!skip)
                {
                    writer.kO(shapeXml);
                }
                skip = OIb.cE(bubbleSizeXml);
                if (!skip)
                {
                    writer.kO(bubbleSizeXml);
                }
                skip = OIb.cE(bubble3DXml);
                if (!skip)
                {
                    writer.kO(bubble3DXml);
                }
                writer.kO("</c:ser>");
            }

            /// <summary>
            /// 按键输出引用公式
            /// </summary>
            public void N(string key, OJa writer)
            {
                // Writes nothing when the key was never stored (formulas.i is false) or its entry
                // is null. Otherwise it overwrites the entry's formula with what nameResolver.r
                // returns for the global name kept at read time, then lets the entry write itself.
                // The output therefore holds r's value, and the text read from the file is no
                // longer held after the first write.
                bool skip = !this.formulas.i(key);
                if (!skip)
                {
                    SeriesFormula reference = this.formulas.F(key);

                    skip = reference == null;
                    if (!skip)
                    {
                        string globalName = reference.j();
                        reference.N(this.nameResolver.r(globalName));
                        reference.w(writer);
                    }
                }
            }
        }

        /// <summary>
        /// <c:strRef> <c:f>Sheet1!$B$1</c:f> </c:strRef>
        /// </summary>
        internal sealed class SeriesFormula
        {
            /// <summary>
            /// Set twice for each entry: first to the f text in ChartSeries.a, then to
            /// nameResolver.r's result in ChartSeries.N just before it is written.
            /// </summary>
            private string formula;//公式

            /// <summary>
            /// Holds nameResolver.X's result for the read formula, set once in ChartSeries.a and
            /// read back in ChartSeries.N.
            /// </summary>
            private string globalName;//全局名称


            /// <summary>
            /// The prefixed tag, c:numRef, c:strRef or c:multiLvlStrRef, used by w for both the
            /// opening and closing tag.
            /// </summary>
            private string elementName;

            /// <summary>
            /// ChartSeries.a reads this right after calling N, to pass the freshly stored formula
            /// to nameResolver.X.
            /// </summary>
            public string o()
            {
                string result = this.formula;
                return result;
            }


            public string j()
            {
                string result = this.globalName;
                return result;
            }


            /// <summary>
            /// Called with the f text at read time and with the resolved value at write time; the
            /// second call replaces the first.
            /// </summary>
            public void N(string value)
            {
                this.formula = value;
            }


            public void j(string value)
            {
                this.globalName = value;
            }


            public void X(string value)
            {
                this.elementName = value;
            }


            /// <summary>
            /// The template has three slots: elementName fills both tag slots {0} and {2}, and the
            /// formula fills {1} inside c:f. Only the formula is written back, so nothing else read
            /// inside the reference element comes out again.
            /// </summary>
            public void w(OJa writer)
            {
                writer.kO(CMJ.V("<{0}> <c:f>{1}</c:f> </{2}>", this.elementName, this.formula, this.elementName));
            }
        }
        #endregion
    }
}
