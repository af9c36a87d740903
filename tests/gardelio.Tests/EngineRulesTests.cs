using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using gardelio.Data;
using gardelio.Data.DataTransformation;
using gardelio.Matching;
using gardelio.Matching.Project;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace gardelio.Tests
{
	[TestClass]
	public class EngineRulesTests
	{
		/// <summary>
		/// Builds a table of text columns in the fixture's "tables" folder, writing rows[r][c] to
		/// row r, column c, so each row needs a value for every column. Writing to a row past the
		/// end extends the table, as OnDriveTable_KeepsRowsInItsFile shows.
		/// </summary>
		private static OnDriveTable table(Fixture fixture, string name, string[] columns, params string[][] rows)
		{
			OnDriveTable t = new OnDriveTable(Path.Combine(fixture.Folder, "tables"), name, FileAccess.ReadWrite, FileShare.Read, true, true,
				OperationModes.None, false, OnDriveTable.PrioritiesForMemory.None);
			foreach (string column in columns)
			{
				t.AddField(column, typeof(string), true);
			}
			for (int r = 0; r < rows.Length; r++)
			{
				for (int c = 0; c < columns.Length; c++)
				{
					t.SetData(rows[r][c], r, c);
				}
			}
			return t;
		}

		// A project read from a file with only its definitions, its sources added in code (as
		// the web service adds its search source).
		private static ProjectInfo project(Fixture fixture, string definitions, params OnDriveTable[] tables)
		{
			ProjectInfo project = new ProjectInfo();
			project.Load(fixture.WriteProject("Code", definitions), false, false);
			foreach (OnDriveTable t in tables)
			{
				project.Add(new DataSourceInfo(null, null) { InputTable = t });
			}
			// Runs after the sources are added so the mapping can see them;
			// SearchSource_ReindexedAfterItsRowChanges runs it again after adding a second source.
			project.MatchDefinitionBuilder.InitialMapping();
			return project;
		}

		/// <summary>
		/// Encodes each groups-table row as group * 100 + row (columns 1 and 5), so 102 means row 2
		/// in group 1. This only reads back correctly while row numbers stay below 100.
		/// </summary>
		private static int[] groupOfEachRow(MatchEngine engine, params int[][] pairs)
		{
			// Clearing first lets the same engine run again, as
			// Grouping_SimilarRecordsOnlyOrLinkedRecords does, without pairs left over from the
			// earlier run.
			engine.ClearPairToMatchList();
			engine.DoIndex();
			foreach (int[] pair in pairs)
			{
				engine.AddPairToMatchList(pair[0], pair[1]);
			}
			engine.DoMatch(2, true);
			engine.ProcessFinalResults(false);
			List<int> result = new List<int>();
			for (int row = 0; row < engine.FinalScoresGroupsTable.RecordCount; row++)
			{
				result.Add((int)engine.FinalScoresGroupsTable.GetData(row, 1) * 100 + (int)engine.FinalScoresGroupsTable.GetData(row, 5));
			}
			return result.ToArray();
		}

		[TestMethod]
		public void Compare_FollowsTheCriterionFlags()
		{
			MatchDefinitionSingle fuzzy = new MatchDefinitionSingle { Fuzzy = true };
			// JOHN and JOAN differ in one letter of four, which gives 0.75.
			Assert.AreEqual(0.75, MatchEngine.Compare(fuzzy, "JOHN", "JOAN"), 1e-9);
			// Two empty values score 0, not 1, so blanks never match one another.
			Assert.AreEqual(0, MatchEngine.Compare(fuzzy, "", ""));
			MatchDefinitionSingle firstLetter = new MatchDefinitionSingle { Fuzzy = true, AddWeightToFirstLetter = true };
			// The result here fits the mean of the letter score and a first-letter agreement of 1
			// or 0. For JOHN/JOAN that is (0.75 + 1) / 2 = 0.875, and for KATE/CATE it is (0.75 +
			// 0) / 2 = 0.375.
			Assert.AreEqual(0.875, MatchEngine.Compare(firstLetter, "JOHN", "JOAN"), 1e-9);
			Assert.AreEqual(0.375, MatchEngine.Compare(firstLetter, "KATE", "CATE"), 1e-9);
			MatchDefinitionSingle exact = new MatchDefinitionSingle { Exact = true };
			Assert.AreEqual(1, MatchEngine.Compare(exact, "AB", "AB"));
			// Exact comparison is case-sensitive.
			Assert.AreEqual(0, MatchEngine.Compare(exact, "AB", "Ab"));
			MatchDefinitionSingle numeric = new MatchDefinitionSingle { Numeric = true, Fuzzy = true };
			// 90 against 100 gives 0.9. Text that doesn't parse as a number scores 0.
			Assert.AreEqual(0.9, MatchEngine.Compare(numeric, "100", "90.0"), 1e-9);
			Assert.AreEqual(0, MatchEngine.Compare(numeric, "100", "n/a"));
			Assert.AreEqual(0, MatchEngine.Compare(new MatchDefinitionSingle { Numeric = true, Exact = true }, "100", "90"));
			// Numeric exact comparison compares values, so "100.0" equals "100".
			Assert.AreEqual(1, MatchEngine.Compare(new MatchDefinitionSingle { Numeric = true, Exact = true }, "100", "100.0"));
			// Smith and Smyth share a code, which is why UseMetaphone joins them in the next test.
			Assert.AreEqual("SM0", Utility.StringSimilarity.Metaphone("Smith"));
			Assert.AreEqual("SM0", Utility.StringSimilarity.Metaphone("Smyth"));
			Assert.AreEqual("FLP", Utility.StringSimilarity.Metaphone("Philip"));
			Assert.AreEqual("NT", Utility.StringSimilarity.Metaphone("Knight"));
		}

		[TestMethod]
		public void IgnoreCaseAndMetaphone_ApplyBeforeComparing()
		{
			using (Fixture fixture = new Fixture())
			{
				OnDriveTable t = table(fixture, "T", new[] { "Name" }, new[] { "Smith" }, new[] { "SMYTH" }, new[] { "smith" });
				ProjectInfo p = project(fixture, "<MatchDefinition><Criterion Exact=\"true\"><Map Table=\"T\" Field=\"Name\" /></Criterion></MatchDefinition>", t);
				// Smith, SMYTH and smith all differ case-sensitively, so an exact match finds no
				// groups. The pair { 0, 0 } compares source 0 with itself.
				CollectionAssert.AreEqual(new int[0], groupOfEachRow(p.CreateMatchEngine(), new[] { 0, 0 }));
				p[0].InputTable = t;
				p.MatchDefinitionBuilder.MultipleMatchDefinitionsManager[0][0].IgnoreCase = true;
				// With case ignored, Smith and smith (rows 0 and 2) form group 1.
				CollectionAssert.AreEqual(new[] { 100, 102 }, groupOfEachRow(p.CreateMatchEngine(), new[] { 0, 0 }));
				p.MatchDefinitionBuilder.MultipleMatchDefinitionsManager[0][0].UseMetaphone = true;
				CollectionAssert.AreEqual(new[] { 100, 101, 102 }, groupOfEachRow(p.CreateMatchEngine(), new[] { 0, 0 }));
				p.Dispose();
			}
		}

		[TestMethod]
		public void Grouping_SimilarRecordsOnlyOrLinkedRecords()
		{
			using (Fixture fixture = new Fixture())
			{
				// abcd~abce and abce~abfe score 0.75; abcd and abfe only 0.5.
				OnDriveTable t = table(fixture, "T", new[] { "Code" }, new[] { "abcd" }, new[] { "abce" }, new[] { "abfe" }, new[] { "zzzz" });
				// With the default engine, every member must reach 0.7 against every other member,
				// so abfe stays out because it scores only 0.5 against abcd.
				ProjectInfo p = project(fixture, "<MatchDefinition><Criterion Fuzzy=\"true\" Level=\"0.7\"><Map Table=\"T\" Field=\"Code\" /></Criterion></MatchDefinition>", t);
				MatchEngine engine = p.CreateMatchEngine();
				CollectionAssert.AreEqual(new[] { 100, 101 }, groupOfEachRow(engine, new[] { 0, 0 }));
				engine.AllRecordsInGoupMustBeSimilar = false;
				// Once records only need a link, abfe joins through abce. zzzz matches nothing
				// either way.
				CollectionAssert.AreEqual(new[] { 100, 101, 102 }, groupOfEachRow(engine, new[] { 0, 0 }));
				p.Dispose();
			}
		}

		[TestMethod]
		public void GroupAndCrossColumnCriteria_PassTogether()
		{
			using (Fixture fixture = new Fixture())
			{
				OnDriveTable t = table(fixture, "T", new[] { "First", "Last" },
					new[] { "John", "Smith" }, new[] { "Joan", "Smith" }, new[] { "Jean", "Smit" }, new[] { "Smith", "John" });
				string grouped = "<MatchDefinition>" +
					"<Criterion Fuzzy=\"true\" GroupId=\"1\" GroupLevel=\"0.8\" MinAllowedLevelInGroup=\"0.7\"><Map Table=\"T\" Field=\"First\" /></Criterion>" +
					"<Criterion Fuzzy=\"true\" GroupId=\"1\"><Map Table=\"T\" Field=\"Last\" /></Criterion></MatchDefinition>";
				ProjectInfo p = project(fixture, grouped, t);
				// John Smith/Joan Smith: mean (0.75 + 1) / 2 passes 0.8; Joan Smith/Jean Smit: (0.75 + 0.8) / 2
				// doesn't; John/Jean (0.5) is under the 0.7 each member needs.
				CollectionAssert.AreEqual(new[] { 100, 101 }, groupOfEachRow(p.CreateMatchEngine(), new[] { 0, 0 }));
				p.Dispose();

				// Rows 0 and 2 hold the same names in swapped columns and group. Row 1 shares only
				// Smith with them and stays out.
				string cross = "<MatchDefinition>" +
					"<Criterion Exact=\"true\" CrossColumnGroupId=\"1\"><Map Table=\"T\" Field=\"First\" /></Criterion>" +
					"<Criterion Exact=\"true\" CrossColumnGroupId=\"1\"><Map Table=\"T\" Field=\"Last\" /></Criterion></MatchDefinition>";
				t = table(fixture, "T", new[] { "First", "Last" }, new[] { "John", "Smith" }, new[] { "Joan", "Smith" }, new[] { "Smith", "John" });
				p = project(fixture, cross, t);
				CollectionAssert.AreEqual(new[] { 100, 102 }, groupOfEachRow(p.CreateMatchEngine(), new[] { 0, 0 }));
				p.Dispose();
			}
		}

		[TestMethod]
		public void SearchSource_ReindexedAfterItsRowChanges()
		{
			using (Fixture fixture = new Fixture())
			{
				OnDriveTable t = table(fixture, "Customers", new[] { "Id", "Name" }, new[] { "7", "Robert" }, new[] { "8", "Susan" });
				OnDriveTable search = table(fixture, "search", new[] { "Name" }, new[] { "Roberta" });
				ProjectInfo p = project(fixture, "<MatchDefinition><Criterion Fuzzy=\"true\" Level=\"0.8\"><Map Table=\"Customers\" Field=\"Name\" /></Criterion></MatchDefinition>", t);
				// The criterion compares the search source's Name with Customers.Name.
				p.MatchDefinitionBuilder.MultipleMatchDefinitionsManager[0][0].MapField("search", "Name");
				p.Add(new DataSourceInfo(null, null) { InputTable = search });
				p.MatchDefinitionBuilder.InitialMapping();
				MatchEngine engine = p.CreateMatchEngine();
				engine.AllRecordsInGoupMustBeSimilar = false;
				engine.ClearPairToMatchList();
				engine.DoIndex();
				// Pair (0, 1) compares Customers with the search source only.
				engine.AddPairToMatchList(0, 1);
				engine.SetCachedDataSources(new List<int> { 0 });
				engine.DoMatch(3, false);
				engine.ProcessFinalResults(false);
				Assert.AreEqual(2, engine.FinalScoresGroupsTable.RecordCount);
				Assert.AreEqual("7", engine.FinalScoresGroupsTable.GetData(0, "Id"));
				// Column 7 is the matched row: the single search row, 0.
				Assert.AreEqual(0, engine.FinalScoresGroupsTable.GetData(0, 7));

				search.MakeWritable();
				search.Clear(true);
				search.SetData("Susann", 0, "Name");
				// The search row now reads Susann, and only source 1 is reindexed before matching
				// again; the asserts below expect the match to move from Robert to Susan.
				engine.ReindexSingleDataSource(1);
				engine.DoMatch(1, false);
				engine.ProcessFinalResults(false);
				Assert.AreEqual("8", engine.FinalScoresGroupsTable.GetData(0, "Id"));
				// Row 1 is the search record, which has no Id column, and reads back as "" rather
				// than null.
				Assert.AreEqual("", engine.FinalScoresGroupsTable.GetData(1, "Id"));
				p.Dispose();
			}
		}

		[TestMethod]
		public void OnDriveTable_KeepsRowsInItsFile()
		{
			using (Fixture fixture = new Fixture())
			{
				string folder = Path.Combine(fixture.Folder, "tables");
				OnDriveTable t = new OnDriveTable(folder, "T", FileAccess.ReadWrite, FileShare.Read, false, true,
					OperationModes.OnDriveFullCaching, false, OnDriveTable.PrioritiesForMemory.Balanced, 0);
				t.AddField("Name", typeof(string), true);
				t.AddField("Count", typeof(int), false);
				// Writing row 2 extends the table to three rows. The unset int cell reads 0 and
				// the unset string cell reads null.
				t.SetData("x", 2, 0);
				Assert.AreEqual(3, t.RecordCount);
				Assert.AreEqual(0, t.GetData(2, 1));
				t.SetData(5, 0, "Count");
				// Rows must survive Dispose and reopening; files are removed only once
				// ToDeleteFilesAfterClosing is set below.
				t.Dispose();

				t = new OnDriveTable(folder, "T", FileAccess.ReadWrite, FileShare.Read, false, true,
					OperationModes.OnDriveFullCaching, false, OnDriveTable.PrioritiesForMemory.Balanced, 0);
				Assert.AreEqual(3, t.RecordCount);
				Assert.AreEqual(5, t.GetData(0, "Count"));
				Assert.AreEqual("x", t.GetData(2, 0));
				Assert.IsNull(t.GetData(1, 0));
				// After this call, writes throw InvalidOperationException. An unknown column name
				// throws ArgumentException.
				t.MakeReadOnlyShareable();
				Assert.ThrowsException<InvalidOperationException>(() => t.SetData("y", 0, 0));
				Assert.ThrowsException<ArgumentException>(() => t.GetData(0, "Missing"));
				t.ToDeleteFilesAfterClosing = true;
				t.Dispose();
				Assert.IsFalse(File.Exists(Path.Combine(folder, "T.odt")));
			}
		}

		[TestMethod]
		public void Transformation_DiagramAndValues()
		{
			using (Fixture fixture = new Fixture())
			{
				DataSourceInfo source = new DataSourceInfo(null, null) { InputTable = table(fixture, "T", new[] { "Name" }, new[] { " ann lee " }) };
				// Trim rewrites Name in place, while RemoveSpaces writes its result to a new Key
				// field.
				source.ColumnTransformationList.Add(new ColumnTransformation { InputField = "Name", Operation = TransformationType.Trim });
				source.ColumnTransformationList.Add(new ColumnTransformation { InputField = "Name", OutputField = "Key", Operation = TransformationType.RemoveSpaces });
				// With -1, the run leaves Name as read and the Key output unset.
				source.CreateDiagram(-1);
				source.RunTransformation();
				Assert.AreEqual(" ann lee ", source.TransformedValuesTable.GetData(0, "Name"));
				Assert.IsNull(source.DiagramGenerator.DiagramVariableTableHelper.FirstTransformationDiagram.Outputs["Key"]);

				source.CreateDiagram();
				source.RunTransformation();
				TransformationDiagram diagram = source.DiagramGenerator.DiagramVariableTableHelper.FirstTransformationDiagram;
				Assert.AreEqual("ann lee", source.TransformedValuesTable.GetData(0, "Name"));
				Assert.AreEqual("annlee", source.TransformedValuesTable.GetData(0, "Key"));
				Assert.IsTrue(diagram.Outputs["Key"].IsAfter(diagram.Inputs[0]));
				Assert.IsFalse(diagram.Inputs[0].IsAfter(diagram.Outputs["Key"]));

				// Processed: a second run without a new diagram keeps the table it made.
				VariableTable made = source.TransformedValuesTable;
				source.RunTransformation();
				Assert.AreSame(made, source.TransformedValuesTable);
				source.Dispose();
			}
		}

		[TestMethod]
		public void Errors_AreReported()
		{
			using (Fixture fixture = new Fixture())
			{
				fixture.CreateTable("p", new[] { "Name" }, new[] { "Ann" });
				// The loader reports an unknown connection class by name in an
				// InvalidDataException.
				string unknownClass = fixture.WriteProject("NoClass", "<DataSource Name=\"P\" DataSourceType=\"No.Such.Connection\" ConnectionString=\"x\" TableName=\"p\" />");
				InvalidDataException error = Assert.ThrowsException<InvalidDataException>(() => new ProjectInfo().Load(unknownClass, true, false, null));
				StringAssert.Contains(error.Message, "No.Such.Connection");

				string unknownTable = fixture.WriteProject("NoTable", fixture.SqliteSource("P", "missing"));
				Assert.ThrowsException<InvalidDataException>(() => new ProjectInfo().Load(unknownTable, true, false, null));

				// The attribute is misspelt: Load throws for it, while LoadInfoSimple returns
				// false.
				string badSetting = fixture.WriteProject("Bad", "<MatchDefinition><Criterion Fuzzzy=\"true\" /></MatchDefinition>");
				Assert.ThrowsException<InvalidDataException>(() => new ProjectInfo().Load(badSetting, false, false));
				Assert.IsFalse(new ProjectInfo().LoadInfoSimple(badSetting, false));

				ProjectInfo misspelt = new ProjectInfo();
				// A misspelt field name loads without error. It is only reported when indexing,
				// with the data source named.
				misspelt.Load(fixture.WriteProject("Misspelt", fixture.SqliteSource("P", "p") +
					"<MatchDefinition><Criterion Exact=\"true\"><Map Table=\"P\" Field=\"Nmae\" /></Criterion></MatchDefinition>"), true, false);
				error = Assert.ThrowsException<InvalidDataException>(() => misspelt.MatchEngine.DoIndex());
				StringAssert.Contains(error.Message, "unknown field Nmae in Criterion: data source P");
				misspelt.Dispose();

				ProjectInfo simple = new ProjectInfo();
				// LoadInfoSimple reads the sources without importing rows, so InputTable stays
				// null.
				Assert.IsTrue(simple.LoadInfoSimple(fixture.WriteProject("Simple", fixture.SqliteSource("P", "p")), false));
				Assert.AreEqual(1, simple.DataSourceCount);
				Assert.IsNull(simple[0].InputTable);

				ProjectInfo empty = new ProjectInfo();
				empty.Load(fixture.WriteProject("Empty", ""), false, false);
				// With no sources or criteria, matching throws instead of returning no groups.
				Assert.ThrowsException<InvalidOperationException>(() => empty.CreateMatchEngine().DoMatch(1, true));

				// The fixture folder holds no registration, so the expiration date stays at
				// DateTime.MinValue.
				new Licensing.RegistrationWrapper().CustomPathForRegistrationFile = fixture.Folder;
				Assert.AreEqual(DateTime.MinValue, Licensing.RegistrationWrapper.ExpirationDate);
			}
		}
	}
}
