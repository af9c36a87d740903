// Tests of 002's GeneratePattern screen: it opens, builds a pattern from sample values with the
// patterns stored through its storage, applies it to the rows and extracts the constant part.
// They need an X display (xvfb-run -a) and start the SQL Server stand-in in-process on loopback.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PatternBuilder.BusinessLayer.Entities;
using PatternBuilder.BusinessLayer.RegularExpression;
using PatternBuilder.BusinessLayer.Services;
using PatternBuilder.Dictionaries;
using PatternBuilder.Dictionaries.Entity;
using PatternBuilder.RegularExpressions;
using PatternBuilder.Storage.MsSqlStorage;
using SqlServerStandIn;

namespace PatternBuilder.Tests
{
    /// <summary>
    /// Every test shares one database file for the class run; EmptyTables clears the pattern tables
    /// before each one, so no test sees another's rows.
    /// </summary>
    [TestClass]
    public class GeneratePatternTests
    {
        private static string databaseFile;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            // A fresh file name per run keeps separate runs from sharing one database.
            databaseFile = Path.Combine(Path.GetTempPath(), "patternbuilder-" + Guid.NewGuid().ToString("N") + ".db");
            TdsServer server = new TdsServer(0, databaseFile);
            server.Start();
            // The connection string is static and is set once here, before any DataContext or
            // service is made; the port comes from the started server, not from the constructor
            // argument.
            DataContext.ConnectionString = "Data Source=127.0.0.1," + server.Port + ";User ID=sa;Password=standin;Connect Timeout=10";
            // The schema script is read from the test output folder and must run before any test
            // touches the tables.
            new DataContext().Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "src/Storage/MsSqlStorage/PatternBuilder.sql")));
        }

        [ClassCleanup]
        public static void RemoveDatabase()
        {
            // Pooled connections stay open after they are disposed; clearing the pools first
            // closes them before the database file is removed.
            SqlConnection.ClearAllPools();
            File.Delete(databaseFile);
        }

        [TestInitialize]
        public void EmptyTables()
        {
            // Relations go first, because their ParentId and ChildId point at Regexp rows.
            new DataContext().Execute("DELETE FROM RegexpItemRelations; DELETE FROM Regexp");
        }

        /// <summary>
        /// The screen needs a shown form and one pass of the message loop before its toolbar and
        /// grid can be searched and clicked. The caller disposes the returned form.
        /// </summary>
        private static Form Open(GeneratePattern screen)
        {
            Form form = new Form { Width = 760, Height = 340 };
            screen.Dock = DockStyle.Fill;
            form.Controls.Add(screen);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Walks the whole control tree depth first, each parent before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// Throws unless the screen holds exactly one ToolStrip with exactly one item of this
        /// caption.
        /// </summary>
        private static ToolStripItem Button(GeneratePattern screen, string caption)
        {
            return All(screen).OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(i => i.Text == caption);
        }

        private static void Click(GeneratePattern screen, string caption)
        {
            Button(screen, caption).PerformClick();
            // Lets the UI process what the click queued before the test asserts.
            Application.DoEvents();
        }

        [TestMethod]
        public void ScreenOpensWithItsToolbarAndGrid()
        {
            using (GeneratePattern screen = new GeneratePattern())
            using (Form form = Open(screen))
            {
                ToolStrip toolbar = All(screen).OfType<ToolStrip>().Single();
                // Available leaves hidden items out; the expected order is the toolbar's item
                // order.
                CollectionAssert.AreEqual(new[] { "Сформировать выражение", "Выполнить", "Конфигурация генерации", "Выделить константы", "Загрузить данные для теста" },
                    toolbar.Items.Cast<ToolStripItem>().Where(i => i.Available).Select(i => i.Text).ToArray());
                // Only Execute (and, in Generate mode, the edit button) starts enabled; the others unlock one after another.
                CollectionAssert.AreEqual(new[] { "Сформировать выражение", "Выполнить" },
                    toolbar.Items.Cast<ToolStripItem>().Where(i => i.Available && i.Enabled).Select(i => i.Text).ToArray());

                DataGridView grid = All(screen).OfType<DataGridView>().Single();
                // Columns are compared in the order the grid shows them, which is DisplayIndex,
                // not the column collection order.
                CollectionAssert.AreEqual(new[] { "№", "Выражение", "Найденное выражение", "Заголовок", "Тип источника", "Remove Row Src", "Usually should be Source", "Not Handled" },
                    grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).Select(c => c.HeaderText).ToArray());
                Assert.IsTrue(grid.Visible);
            }
        }

        [TestMethod]
        public void StoredPatternsBuildThePatternThatIsAppliedToTheRowsAndTheirData()
        {
            using (RegexpService service = ServiceFactory.CreateRegexpService(true))
            {
                service.Add(new Regexp { Name = "size", Expression = @"M\d+" });
                // One expression with no project, and one tied to a project and marked for
                // matching.
                service.Add(new Regexp { Name = "number", Expression = @"\d+", ProjectId = Guid.NewGuid(), UseForMatch = true });
            }

            using (GeneratePattern screen = new GeneratePattern())
            using (Form form = Open(screen))
            {
                screen.ValuesExpression.Add(new ValueExpression { ExpressionString = "m8 40", Data = "Болт M8 40" });
                screen.ValuesExpression.Add(new ValueExpression { ExpressionString = "M10-25", Data = "Винт M10-25 DIN" });
                screen.RefreshDatasource();

                // The last row holds a digit, so the pattern is built from the stored expressions.
                Click(screen, "Выполнить");
                Assert.AreEqual(@"()*\s(M\d+)[\s\-/]+(\d+)", All(screen).OfType<MemoEdit>().Single().Text);
                Assert.AreEqual(@"(M\d+)[\s\-/]+(\d+)", screen.ValuesExpression[0].Pattern);
                Assert.AreEqual(2, screen.ValuesExpression[0].BestExpressionTokens.Count);
                // Extracting constants stays locked until the generation configuration step has
                // run.
                Assert.IsFalse(Button(screen, "Выделить константы").Enabled);

                Click(screen, "Конфигурация генерации");
                // Applying the pattern leaves each result equal to its typed value.
                CollectionAssert.AreEqual(new[] { "m8 40", "M10-25" }, screen.ValuesExpression.Select(v => v.ResultString).ToArray());
                Assert.AreEqual("M10-25", All(screen).OfType<DataGridView>().Single().Rows[1].Cells[1].FormattedValue);

                Click(screen, "Выделить константы");
                // After extraction "m8 40" comes back as " M8 40", with a leading space and an
                // upper-case M.
                CollectionAssert.AreEqual(new[] { " M8 40", " M10-25" }, screen.ValuesExpression.Select(v => v.ResultString).ToArray());
                Assert.IsTrue(Button(screen, "Загрузить данные для теста").Enabled);
            }
        }

        [TestMethod]
        public void WithoutADigitInTheLastRowEachWordBecomesAnyText()
        {
            using (GeneratePattern screen = new GeneratePattern())
            using (Form form = Open(screen))
            {
                screen.ValuesExpression.Add(new ValueExpression { ExpressionString = "M8 40 zinc", Data = "x" });
                screen.ValuesExpression.Add(new ValueExpression { ExpressionString = "bolt/nut", Data = "y" });
                screen.RefreshDatasource();

                Click(screen, "Выполнить");
                // Each word or slash-separated part becomes (.*), followed by one trailing dot:
                // "M8 40 zinc" gives three groups and "bolt/nut" gives two.
                Assert.AreEqual(@"()*\s(.*)(.*)(.*).", All(screen).OfType<MemoEdit>().Single().Text);
                CollectionAssert.AreEqual(new[] { "(.*)(.*)(.*).", "(.*)(.*)." }, screen.ValuesExpression.Select(v => v.Pattern).ToArray());

                Click(screen, "Конфигурация генерации");
                CollectionAssert.AreEqual(new[] { "M8 40 zinc", "bolt/nut" }, screen.ValuesExpression.Select(v => v.ResultString).ToArray());
            }
        }

        [TestMethod]
        public void TestModeAppliesTheResultExpressionOnlyWhenOneIsSet()
        {
            // In Test mode SetMode leaves the apply button disabled and hides Execute, which alone
            // enables it, so the handler is called directly.
            MethodInfo apply = typeof(GeneratePattern).GetMethod("barButtonItemGenerateExpr_ItemClick", BindingFlags.Instance | BindingFlags.NonPublic);
            using (GeneratePattern screen = new GeneratePattern { Mode = ModePatternControlType.Test })
            using (Form form = Open(screen))
            {
                screen.ValuesExpression.Add(new ValueExpression { ExpressionString = "Code 1234-99", Pattern = "old", ResultString = "kept" });
                screen.RefreshDatasource();
                Assert.IsFalse(Button(screen, "Выполнить").Available);

                // With no result expression set, the rows keep their pattern and result.
                apply.Invoke(screen, new object[] { null, null });
                Assert.AreEqual("old", screen.ValuesExpression[0].Pattern);
                Assert.AreEqual("kept", screen.ValuesExpression[0].ResultString);

                screen.ResultRegularExpression = @"\d+";
                apply.Invoke(screen, new object[] { null, null });
                Assert.AreEqual(@"\d+", screen.ValuesExpression[0].Pattern);
                // "Code 1234-99" matched by \d+ gives 1234 and 99, joined into 123499.
                Assert.AreEqual("123499", screen.ValuesExpression[0].ResultString);
            }
        }

        [TestMethod]
        public void TestDataDialogTakesTheTypedLinesOnlyWhenEditableAndConfirmed()
        {
            // The same edit runs against an editable dialog and a read-only one.
            foreach (bool readOnly in new[] { false, true })
            {
                List<RawData> items = new List<RawData> { new RawData { Data = "old" } };
                using (PatternDesinger dialog = new PatternDesinger(readOnly) { MatchDatasExample = items })
                {
                    dialog.Show();
                    Application.DoEvents();
                    TextBox box = All(dialog).OfType<TextBox>().Single();
                    CollectionAssert.AreEqual(new[] { "old" }, box.Lines);
                    // The blank middle line is dropped, so an editable dialog returns only the two
                    // non-blank lines.
                    box.Lines = new[] { "Болт M8 40", " ", "Винт M10" };
                    dialog.DialogResult = DialogResult.OK;
                    dialog.Close();
                }

                // A read-only dialog leaves the list as it was, even when it closes with OK.
                CollectionAssert.AreEqual(readOnly ? new[] { "old" } : new[] { "Болт M8 40", "Винт M10" }, items.Select(i => i.Data).ToArray());
            }
        }

        [TestMethod]
        public void PatternsAreSavedAndLoadedThroughTheStorage()
        {
            Guid project = Guid.NewGuid();
            Guid date, day, month;
            using (RegexpService service = ServiceFactory.CreateRegexpService(true))
            {
                date = service.Add(new Regexp { Name = "date", Expression = @"\d\d\.\d\d" });
                day = service.Add(new Regexp { Name = "day", Expression = @"\d\d", ProjectId = project, UseForMatch = true });
                month = service.Add(new Regexp { Name = "month", Expression = @"[01]\d", ProjectId = Guid.NewGuid() });
            }
            // Position 2 is inserted before position 1, so the order checked below comes from
            // Position and not from insert order.
            new DataContext().Execute("INSERT INTO RegexpItemRelations (Id, ParentId, ChildId, Position) VALUES (@id, @parent, @child, @position)",
                new SqlParameter("@id", Guid.NewGuid()), new SqlParameter("@parent", date), new SqlParameter("@child", month), new SqlParameter("@position", 2));
            new DataContext().Execute("INSERT INTO RegexpItemRelations (Id, ParentId, ChildId, Position) VALUES (@id, @parent, @child, @position)",
                new SqlParameter("@id", Guid.NewGuid()), new SqlParameter("@parent", date), new SqlParameter("@child", day), new SqlParameter("@position", 1));

            using (RegexpService service = ServiceFactory.CreateRegexpService(true))
            {
                List<Regexp> all = service.GetAllRegexpes();
                CollectionAssert.AreEqual(new[] { "date", "day", "month" }, all.Select(r => r.Name).ToArray());
                Regexp stored = all[1];
                Assert.AreEqual(day, stored.Id);
                Assert.AreEqual(@"\d\d", stored.Expression);
                Assert.AreEqual(project, stored.ProjectId);
                Assert.IsTrue(stored.UseForMatch);
                Assert.IsNull(all[0].ProjectId);

                // A project sees patterns with no project and its own patterns; month belongs to
                // another project and is left out.
                CollectionAssert.AreEqual(new[] { "date", "day" }, service.GetVisibleRegexpList(project).Select(r => r.Name).ToArray());

                var tree = service.GetRegexpTrees()[date];
                Assert.AreEqual(@"\d\d\.\d\d", tree.Root.Name);
                CollectionAssert.AreEqual(new[] { @"\d\d", @"[01]\d" }, tree.Root.ChildNodes.Values.Select(n => n.Name).ToArray());

                // The using block disposes the service again afterwards, so a second Dispose must
                // not throw.
                service.Dispose();
                Assert.ThrowsException<ObjectDisposedException>(() => service.GetAllRegexpes());
            }

            // Built from the Id alone, the pattern reads its relations back from storage in
            // Position order: day, then month.
            RegexpPattern pattern = new RegexpPattern(new Regexp { Id = date });
            CollectionAssert.AreEqual(new[] { "day", "month" }, pattern.Relations.Select(r => r.RegularExpression.Name).ToArray());
            Assert.AreEqual(project, pattern.Relations[0].ProjectId);
        }
    }
}
