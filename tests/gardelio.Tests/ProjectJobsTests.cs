using System.Collections.Generic;
using System.IO;
using gardelio.Data;
using gardelio.Matching;
using gardelio.Matching.Project;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace gardelio.Tests
{
	[TestClass]
	public class ProjectJobsTests
	{
		// Rows of the groups table as "group:source:row->matchedSource:matchedRow".
		private static List<string> groups(OnDriveTable table)
		{
			List<string> result = new List<string>();
			for (int row = 0; row < table.RecordCount; row++)
			{
				// Columns 1, 3 and 5 hold the group, source and row, and columns 6 and 7 the
				// matched source and row.
				result.Add(table.GetData(row, 1) + ":" + table.GetData(row, 3) + ":" + table.GetData(row, 5) + "->" + table.GetData(row, 6) + ":" + table.GetData(row, 7));
			}
			return result;
		}

		[TestMethod]
		public void LoadProject_ImportsEachSourceThroughItsNamedConnection()
		{
			using (Fixture fixture = new Fixture())
			{
				fixture.CreateTable("people", new[] { "Name", "City" }, new[] { "Anna", "Oslo" }, new[] { "Bert", "Rome" });
				string path = fixture.WriteProject("Load", fixture.SqliteSource("People", "people") +
					"<MatchDefinition><Criterion Exact=\"true\"><Map Table=\"People\" Field=\"City\" /></Criterion></MatchDefinition>");
				ProjectInfo project = new ProjectInfo();
				// Passing true imports the rows, unlike LoadInfoSimple.
				project.Load(path, true, false, null);

				Assert.AreEqual("Load", project.ProjectName);
				Assert.AreEqual(1, project.DataSourceCount);
				Assert.AreEqual("People", project[0].Name);
				Assert.AreEqual(2, project[0].InputTable.RecordCount);
				Assert.AreEqual("Rome", project[0].InputTable.GetData(1, "City"));
				// Imported rows are kept under data/<project>/<source>.odt.
				Assert.IsTrue(File.Exists(Path.Combine(fixture.Folder, "data", "Load", "People.odt")));
				Assert.IsNotNull(project.MatchEngine);
				Assert.AreEqual(2, project.MatchDefinitionBuilder.AvailableFields.MappedFieldsRowList.Count);
				project.Dispose();
			}
		}

		[TestMethod]
		public void MatchTwoSources_GroupsEachRecordWithItsCounterpart()
		{
			using (Fixture fixture = new Fixture())
			{
				fixture.CreateTable("a", new[] { "Name", "Zip" }, new[] { "Robert Miller", "10001" }, new[] { "Susan Lee", "20002" }, new[] { "Tom Fox", "30003" });
				fixture.CreateTable("b", new[] { "FullName", "Zip" }, new[] { "Susan Lea", "20002" }, new[] { "Tom Fox", "99999" }, new[] { "Robert Millar", "10001" });
				string path = fixture.WriteProject("Two", fixture.SqliteSource("A", "a") + fixture.SqliteSource("B", "b") +
					"<MatchDefinition>" +
					"<Criterion Fuzzy=\"true\" Level=\"0.8\" IgnoreCase=\"true\"><Map Table=\"A\" Field=\"Name\" /><Map Table=\"B\" Field=\"FullName\" /></Criterion>" +
					"<Criterion Exact=\"true\"><Map Table=\"A\" Field=\"Zip\" /><Map Table=\"B\" Field=\"Zip\" /></Criterion>" +
					"</MatchDefinition><Pair First=\"0\" Second=\"1\" />");
				ProjectInfo project = new ProjectInfo();
				project.Load(path, true, false, null);
				// Transformation runs before indexing, so the index sees the transformed values.
				project.RunTransformation(null);
				project.MatchEngine.DoIndex();
				project.MatchEngine.DoMatch(3, true, 0);
				project.MatchEngine.ProcessFinalResults(true);

				// Tom Fox differs by zip, so only two groups; each record points at its partner.
				CollectionAssert.AreEqual(new[] { "1:0:0->1:2", "1:1:2->0:0", "2:0:1->1:0", "2:1:0->0:1" }, groups(project.MatchEngine.FinalScoresGroupsTable));
				OnDriveTable result = project.MatchEngine.FinalScoresGroupsTable;
				// Row 1 is B's row 2. B's FullName is shown under A's column name because the
				// criterion maps the two together; column 2 holds the source name.
				Assert.AreEqual("Robert Millar", result.GetData(1, "Name"));
				Assert.AreEqual("B", result.GetData(1, 2));
				// One pairs-scores row for each of the two matched pairs.
				Assert.AreEqual(2, project.MatchEngine.PairsScoresTable.RecordCount);
				project.Dispose();
			}
		}

		[TestMethod]
		public void GroupDuplicatesWithinOneSource_HoldsTheFuzzyLevel()
		{
			using (Fixture fixture = new Fixture())
			{
				fixture.CreateTable("p", new[] { "First" }, new[] { "John" }, new[] { "Joan" }, new[] { "Johnny" }, new[] { "Mark" });
				// John/Joan score exactly 0.75, so the level is inclusive: they group at 0.75 but
				// not at 0.8.
				foreach (string level in new[] { "0.75", "0.8" })
				{
					// A distinct project name per level gives each run its own data folder.
					string path = fixture.WriteProject("Dup" + level.Replace(".", ""), fixture.SqliteSource("P", "p") +
						"<MatchDefinition><Criterion Fuzzy=\"true\" Level=\"" + level + "\"><Map Table=\"P\" Field=\"First\" /></Criterion></MatchDefinition>");
					ProjectInfo project = new ProjectInfo();
					project.Load(path, true, false, null);
					project.RunTransformation(null);
					project.MatchEngine.DoIndex();
					project.MatchEngine.DoMatch(1, true);
					project.MatchEngine.ProcessFinalResults(true);
					// John/Joan score 0.75, John/Johnny 0.67, Joan/Johnny 0.5.
					List<string> expected = level == "0.75" ? new List<string> { "1:0:0->0:1", "1:0:1->0:0" } : new List<string>();
					CollectionAssert.AreEqual(expected, groups(project.MatchEngine.FinalScoresGroupsTable), "level " + level);
					project.Dispose();
				}
			}
		}

		[TestMethod]
		public void EmptyField_MatchesNothing()
		{
			using (Fixture fixture = new Fixture())
			{
				fixture.CreateTable("p", new[] { "Name", "Phone" },
					new[] { "", "555" }, new[] { "", "555" }, new[] { "Ann", null }, new[] { "Ann", null }, new[] { "Ann", "777" }, new[] { "Ann", "777" });
				// Both criteria must pass, and rows 4 and 5 are the only ones with equal,
				// non-empty values in both.
				string path = fixture.WriteProject("Empty", fixture.SqliteSource("P", "p") +
					"<MatchDefinition><Criterion Fuzzy=\"true\" Level=\"0.9\"><Map Table=\"P\" Field=\"Name\" /></Criterion>" +
					"<Criterion Exact=\"true\"><Map Table=\"P\" Field=\"Phone\" /></Criterion></MatchDefinition>");
				ProjectInfo project = new ProjectInfo();
				project.Load(path, true, false, null);
				project.RunTransformation(null);
				project.MatchEngine.DoIndex();
				project.MatchEngine.DoMatch(1, true);
				project.MatchEngine.ProcessFinalResults(true);
				// Blank names (rows 0, 1) and missing phones (rows 2, 3) are never equal.
				CollectionAssert.AreEqual(new[] { "1:0:4->0:5", "1:0:5->0:4" }, groups(project.MatchEngine.FinalScoresGroupsTable));
				project.Dispose();
			}
		}
	}
}
