using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Jint;
using Jint.Native;

// ReSharper disable InconsistentNaming

namespace QuaneVan
{
    /// <summary>
    ///     Computes and builds the Venn Diagram with 2 or 3 circles from a set of summary input data.
    ///     It also marks the corresponding intersections with their record counts.
    /// </summary>
    /// <example>
    ///     Inputs for the primary diagonal are for instance:
    ///     new VennDiagramBuilder(diagram Title, source1 Title, source2 Title, source3 Title, Count1, .....Count123) or
    ///     new VennDiagramBuilder(diagram Title, source Title, source2 Title, Count1, ....Count2123)
    ///     Inputs for 4 or more datasources:
    ///     new VennDiagramBuilder(datatable with the required count data)
    ///     Expects the following inputs from a DataTable(Summarize Report) (2)
    ///     Data Source in followed order
    ///     |File 1   |File 2 |File 3 |File 1 vs File 2(Count of common records) |
    ///     |File 1 vs File 3 (Count of common records)|File 2 vs File 3 (Count of common records)|
    ///     |File 1 vs File 2 vs File 3 (Count of common records)|
    ///     Expects the following inputs from a DataTable(Summarize Report) (>2)
    ///     Data Source in followed order
    ///     |File X1 |File X2 |File X3 |...........|File Xn | File X1 vs File X2 (Count of common records)|
    ///     |File X1 vs File X3 (Count of common records)|...........|File X1 vs File Xn|(Count of common records) |
    ///     |File X1 vs File X2 vs File X3 (Count of common records)|...........
    ///     |File Xn-2 vs File Xn-1 vs File Xn (Count of common records)|
    /// </example>
    public class VennDiagramBuilder
    {
        private string _diagramTitle, //title of the diagram
            _titleA,
            _titleB,
            _titleC; //set of titles coming from three difference files we are taking in

        private int _countA,
            _countB,
            _countC; //count of the all records in the sets A, B and C respectively

        private int _countAB,
            _countAC,
            _countBC; //count of the records common to sets A and B, A and C and B and C respectively

        private int _countABC; // count of the redords common to all sets

        public string[] SourceNames;
        public int Count;

        private List<DataCircle> _circleData; // Data required to build the Venn Diagram i.e. 3 circles with one diagonal circle that is just set commonality of all three circles.

        private List<TextPoint> _markers;
        private DataTable _circleDataTable;

        #region Properties

        public List<DataCircle> CircleData
        {
            get { return _circleData; }
            set { _circleData = value; }
        }

        public List<TextPoint> Marks
        {
            get { return _markers; }
            set { _markers = value; }
        }

        #endregion

        private DataTable CircleDataTable
        {
            get { return _circleDataTable; }
            set
            {
                var isValid = ValidateColumns(value, Enum.GetNames(typeof(SummaryReportFields1)));
                if (!isValid)
                    throw new ArgumentException(
                        "Argument is not valid, Data table doesn't have necessary Capture_state fields.");
                _circleDataTable = value;
            }
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="diagramTitle">Title of the diagram</param>
        /// <param name="titleA">title of the first Venn Diagram circle i.e. dataset title coming from attribute IS_Datasource_Name of XML export</param>
        /// <param name="titleB">title of the 2nd Venn Diagram circle i.e. dataset title coming from attribute IS_Datasource_Name of XML export</param>
        /// <param name="titleC">title of the 3rd Venn Diagram circle i.e. dataset title coming from attribute IS_Datasource_Name of XML export</param>
        /// <param name="countA">count of records from XML export</param>
        /// <param name="countB">count of records from XML export</param>
        /// <param name="countC">count of records from XML export</param>
        /// <param name="countAB">count of the records common to both dataset A and B</param>
        /// <param name="countAC">count of the records common to both dataset A and C</param>
        /// <param name="countBC">count of the records common to both dataset B and C</param>
        /// <param name="countABC">count of the records common to all datasets</param>
        /// <param name="sourcesCount">Number of datasets</param>
        public VennDiagramBuilder(string diagramTitle, string titleA, string titleB, string titleC, int countA,
            int countB, int countC,
            int countAB, int countAC, int countBC, int countABC, int sourcesCount)
        {
            _diagramTitle = diagramTitle;
            _titleA = titleA;
            _titleB = titleB;
            _titleC = titleC;
            _countA = countA;
            _countB = countB;
            _countC = countC;
            _countAB = countAB;
            _countAC = countAC;
            _countBC = countBC;
            _countABC = countABC;
            // A zero third count is read as a two-source diagram, so a real third source with no
            // records is drawn as two circles.
            Count = countC == 0 ? 2 : 3;
            CircleData = new List<DataCircle>();
            Marks = new List<TextPoint>();
            SourceNames = Count == 2 ? new[] { _titleA, _titleB } : new[] { _titleA, _titleB, _titleC };
            // Runs the layout in the constructor, so CircleData and Marks are filled as soon as
            // this overload returns; the DataTable overload waits for Build.
            VennDiagramBuilder_Javascript(DataClass1_Javascript());
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="circleData">Datatable from the summary reports containing the necessary datasource names and record counts</param>
        public VennDiagramBuilder(DataTable circleData)
        {
            // One row per data source; Build and the script methods read rows 0 to Count-1 and
            // fixed columns 1, 3, 4 and 5 by position. Set first, as ValidateColumns reads it.
            Count = circleData.Rows.Count;
            CircleDataTable = circleData;
            CircleData = new List<DataCircle>();
            Marks = new List<TextPoint>();
            // Left empty here and filled from the DataSourceName column in Build, before any
            // script is generated.
            SourceNames = new string[Count];
        }

        /// <summary>
        ///     Constructs the javascript string from count values
        /// </summary>
        /// <returns></returns>
        private string DataClass1_Javascript()
        {
            // The generated text defines the variables problem and draw; the layout scripts
            // appended after it read problem, and draw is read back by name.
            StringBuilder sb = new StringBuilder("var problem = new venn.Problem();");
            //Adds circles with count values
            sb.AppendLine();
            // Names are escaped because they sit inside single-quoted JavaScript literals; the
            // counts are written unquoted as numbers.
            sb.AppendLine(string.Format("problem.addSet({0}, '{1}', {2});", 0, EscapeJavascript(SourceNames[0]), _countA));
            sb.AppendLine(string.Format("problem.addSet({0}, '{1}', {2});", 1, EscapeJavascript(SourceNames[1]), _countB));
            if (Count == 3)
                sb.AppendLine(string.Format("problem.addSet({0}, '{1}', {2});", 2, EscapeJavascript(SourceNames[2]), _countC));
            //Intersects(or Diagonals) among the samples/sets
            sb.AppendLine(string.Format("problem.addIntersection({{0:'{0}', 1:'{1}'}}, {2});",
                EscapeJavascript(SourceNames[0]), EscapeJavascript(SourceNames[1]), _countAB));
            if (Count == 3)
            {
                sb.AppendLine(string.Format("problem.addIntersection({{0:'{0}', 1:'{1}'}}, {2});",
                    EscapeJavascript(SourceNames[0]), EscapeJavascript(SourceNames[2]), _countAC));
                sb.AppendLine(string.Format("problem.addIntersection({{0:'{0}', 1:'{1}'}}, {2});",
                    EscapeJavascript(SourceNames[1]), EscapeJavascript(SourceNames[2]), _countBC));
                sb.AppendLine(string.Format("problem.addIntersection({{0:'{0}', 1:'{1}', 2:'{2}'}}, {3});",
                    EscapeJavascript(SourceNames[0]), EscapeJavascript(SourceNames[1]), EscapeJavascript(SourceNames[2]), _countABC));
            }
            sb.AppendLine("var draw = venn.overlap(problem);");
            return sb.ToString();
        }

        /// <summary>
        /// Same script as the count-based overload, but the set sizes come from column 1 of each
        /// row and the overlaps from columns 3 to 5 of rows 0 and 1.
        /// </summary>
        private string DataClass1_Javascript(DataTable circleDataTable)
        {
            var sb = new StringBuilder("var problem = new venn.Problem();");
            sb.AppendLine();
            // Adds one set per row, so a table with more than three rows adds more sets while only
            // the intersections of the first three are added.
            for (var i = 0; i < Count; i++)
            {
                sb.AppendLine(string.Format("problem.addSet({0}, '{1}', {2});", i, EscapeJavascript(SourceNames[i]),
                    circleDataTable.Rows[i][1]));
            }
            sb.AppendLine(string.Format("problem.addIntersection({{0:'{0}', 1:'{1}'}}, {2});",
                EscapeJavascript(SourceNames[0]), EscapeJavascript(SourceNames[1]), circleDataTable.Rows[0][3]));
            if (Count == 3)
            {
                sb.AppendLine(string.Format("problem.addIntersection({{0:'{0}', 1:'{1}'}}, {2});",
                    EscapeJavascript(SourceNames[0]), EscapeJavascript(SourceNames[2]),
                    circleDataTable.Rows[0][4]));
                sb.AppendLine(string.Format("problem.addIntersection({{0:'{0}', 1:'{1}'}}, {2});",
                    EscapeJavascript(SourceNames[1]), EscapeJavascript(SourceNames[2]),
                    circleDataTable.Rows[1][4]));
                sb.AppendLine(string.Format("problem.addIntersection({{0:'{0}', 1:'{1}', 2:'{2}'}}, {3});",
                    EscapeJavascript(SourceNames[0]), EscapeJavascript(SourceNames[1]), EscapeJavascript(SourceNames[2]),
                    circleDataTable.Rows[0][5]));
            }
            sb.AppendLine("var draw = venn.overlap(problem);");

            return sb.ToString();
        }

        /// <summary>
        ///     Function that draws the Javascript and sets the data required to build Venn Diagram, including, circles and
        ///     markers.
        /// </summary>
        /// <param name="javascript"></param>
        private void VennDiagramBuilder_Javascript(string javascript)
        {
            Engine jint = new Engine();

            var assembly = Assembly.GetExecutingAssembly();
            var stream1 = assembly.GetManifestResourceStream("QuaneVan.Venn_js");
            var stream2 = assembly.GetManifestResourceStream("QuaneVan.venn_js");
            var stream3 = assembly.GetManifestResourceStream("QuaneVan.venn_jq_js");
            string jsVenn, jsVenn2, jsVennJq;

            using (StreamReader reader2 = new StreamReader(stream1))
            {
                jsVenn = reader2.ReadToEnd() ?? string.Empty;
            }

            using (StreamReader reader = new StreamReader(stream2))
            {
                jsVenn2 = reader.ReadToEnd() ?? string.Empty;
            }

            using (StreamReader reader3 = new StreamReader(stream3))
            {
                jsVennJq = reader3.ReadToEnd() ?? string.Empty;
            }

            // The order matters: the supporting scripts come first, the problem definition next,
            // and the Venn_js resource last, so that it can use problem and define draw.
            StringBuilder combScript = new StringBuilder();
            combScript.AppendLine(jsVennJq);
            combScript.AppendLine(jsVenn2);
            combScript.AppendLine(javascript);
            combScript.AppendLine(jsVenn);
            //Combined all these in a single javascript to get output
            var Output = combScript.ToString();

            jint.Execute(Output);
            // The script must leave a global draw object with circles and markers maps; a missing
            // draw or key fails here with a cast or key exception.
            var result = (IDictionary<string, object>) jint.GetValue("draw").ToObject();

            var circle_Data = (IDictionary<string, object>) result["circles"];
            var marker_Data = (IDictionary<string, object>) result["markers"];

            // Circles are added in the map's enumeration order, which is assumed to match set
            // indices 0, 1, 2 when source names are assigned below.
            foreach (var item in circle_Data)
            {
                var temp = new DataCircle();
                var c = (IDictionary<string, object>) item.Value;
                temp.X = Convert.ToSingle(c["x"]);
                temp.Y = Convert.ToSingle(c["y"]);
                temp.R = Convert.ToSingle(c["r"]);
                CircleData.Add(temp);
            }

            foreach (var item in marker_Data)
            {
                var t = new TextPoint();
                var m = (IDictionary<string, object>) item.Value;
                t.X = Convert.ToSingle(m["x"]);
                t.Y = Convert.ToSingle(m["y"]);
                Marks.Add(t);
            }
            // Two sets are expected to give three markers (A, B, AB) and three sets seven; fewer
            // markers than that raise an index exception below.
            var markersCount = Marks.Count;

            Marks[0].Text = _countA.ToString();
            Marks[1].Text = _countB.ToString();
            // Marker order is assumed to be the single sets first, then AB, AC, BC and ABC.
            if (markersCount <= 3)
            {
                Marks[2].Text = _countAB.ToString();
            }
            else
            {
                Marks[2].Text = _countC.ToString();
                Marks[3].Text = _countAB.ToString();
                Marks[4].Text = _countAC.ToString();
                Marks[5].Text = _countBC.ToString();
                Marks[6].Text = _countABC.ToString();
            }

            for (int i = 0; i < CircleData.Count; i++)
            {
                CircleData[i].DataSourceName = SourceNames[i];
            }
            Console.WriteLine();
        }

        //COnstructs circle coordinates based on javascript
        private void VennDiagramBuilder_Javascript(DataTable circleData, string javascript)
        {
            Engine jint = new Engine();
            var assembly = Assembly.GetExecutingAssembly();
            var stream1 = assembly.GetManifestResourceStream("QuaneVan.Venn_js");
            var stream2 = assembly.GetManifestResourceStream("QuaneVan.venn_js");
            var stream3 = assembly.GetManifestResourceStream("QuaneVan.venn_jq_js");
            string jsVenn, jsVenn2, jsVennJq;

            using (StreamReader reader2 = new StreamReader(stream1))
            {
                jsVenn = reader2.ReadToEnd() ?? string.Empty;
            }

            using (StreamReader reader = new StreamReader(stream2))
            {
                jsVenn2 = reader.ReadToEnd() ?? string.Empty;
            }

            using (StreamReader reader3 = new StreamReader(stream3))
            {
                jsVennJq = reader3.ReadToEnd() ?? string.Empty;
            }

            var combScript = new StringBuilder();
            combScript.AppendLine(jsVennJq);
            combScript.AppendLine(jsVenn2);
            combScript.AppendLine(javascript);
            combScript.AppendLine(jsVenn);

            var Output = combScript.ToString();

            jint.Execute(Output);
            var m_dict = (IDictionary<string, object>) jint.GetValue("draw").ToObject();

            var circle_Data = (IDictionary<string, object>) m_dict["circles"];
            var marker_Data = (IDictionary<string, object>) m_dict["markers"];

            foreach (var item in circle_Data)
            {
                var temp = new DataCircle();
                var c = (IDictionary<string, object>) item.Value;
                temp.X = Convert.ToSingle(c["x"]);
                temp.Y = Convert.ToSingle(c["y"]);
                temp.R = Convert.ToSingle(c["r"]);
                CircleData.Add(temp);
            }

            foreach (var item in marker_Data)
            {
                var t = new TextPoint();
                var m = (IDictionary<string, object>) item.Value;
                t.X = Convert.ToSingle(m["x"]);
                t.Y = Convert.ToSingle(m["y"]);
                Marks.Add(t);
            }
            var markersCount = Marks.Count;
            var text = string.Empty;

            // Reads the diagonal cell: row i, column i+2, so row 0 uses column 2 and row 2 uses
            // column 4.
            for (int i = 0; i < Count; i++)
            {
                text = CircleDataTable.Rows[i][i + 2].ToString();
                Marks[i].Text = text;
            }

            if (markersCount <= 3)
            {
                Marks[2].Text = CircleDataTable.Rows[0][3].ToString();
            }
            else
            /*No method to devide the circle data point into set area (A - B - C, A - B, A - C, B - C, A - B - C),
            so we need to pass data as follows*/
            {
                Marks[3].Text = CircleDataTable.Rows[0][3].ToString();
                Marks[4].Text = CircleDataTable.Rows[0][4].ToString();
                Marks[5].Text = CircleDataTable.Rows[1][4].ToString();
                Marks[6].Text = CircleDataTable.Rows[0][5].ToString();
            }

            for (int i = 0; i < CircleData.Count; i++)
            {
                CircleData[i].DataSourceName = SourceNames[i];
            }
            Console.WriteLine();
        }

        /// <summary>
        /// Returns false as soon as any of the first Count+2 enum names is missing as a column;
        /// with Count 0 no check runs and it returns true.
        /// </summary>
        private bool ValidateColumns(DataTable value, IEnumerable<string> flds)
        {
            bool isValid = true;
            // With Count 3 only the first five names, DataSourceName to RecordsC, are required.
            flds = flds.Take(Count + 2);
            for (int i = 0; i < Count; i++)
            {
                foreach (var item in flds) //summaryReportFields
                {
                    if (value.Columns.Contains(item)) continue;
                    return false;
                }
            }
            return isValid;
        }

        /// <summary>
        ///     Executes the whole script.
        /// </summary>
        public void Build()
        {
            // Must run before the script is built, since the script and the circle labels both
            // read SourceNames.
            for (int i = 0; i < Count; i++)
            {
                this.SourceNames[i] =
                    this.CircleDataTable.Rows[i][SummaryReportFields1.DataSourceName.ToString()].ToString();
            }

            var javascriptstring = DataClass1_Javascript(CircleDataTable);
            VennDiagramBuilder_Javascript(CircleDataTable, javascriptstring);
        }

        /// <summary>
        ///     Escapes a value for use inside a single-quoted javascript string literal.
        /// </summary>
        private static string EscapeJavascript(string value)
        {
            // Backslashes are escaped first so the backslashes added for quotes and line breaks
            // are not doubled.
            if (value == null) return null;
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }
    }
}
