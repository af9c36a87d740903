using System.IO;
using DataMatching.Matching;
using gardelio.Data;
using gardelio.Data.DataTransformation;
using gardelio.Matching;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace gardelio.Tests
{
	[TestClass]
	public class MatchManagerTests
	{
		/// <summary>
		/// 012's set-up without a project; the field's own transformation applies before comparing.
		/// </summary>
		[TestMethod]
		public void FindMatches_GroupsDuplicatesOfOneTable()
		{
			using (Fixture fixture = new Fixture())
			{
				MatchSettings settings = new MatchSettings { DataPath = fixture.Folder, TempPath = Path.Combine(fixture.Folder, "temp"), Name = "Engine" };
				OnDriveTable t = new OnDriveTable(Path.Combine(fixture.Folder, "Engine"), "Source1", FileAccess.ReadWrite, FileShare.Read, false, true,
					OperationModes.OnDriveFullCaching, false, OnDriveTable.PrioritiesForMemory.Balanced, 0);
				t.ToDeleteFilesAfterClosing = true;
				t.AddField("Phone", typeof(string), true);
				t.SetData("555-1234", 0, 0);
				t.SetData("555 1234", 1, 0);
				t.SetData("555-9999", 2, 0);

				// The criterion is exact, yet "555-1234" and "555 1234" match: the field's
				// DigitsOnly transformation gives both the same digits before comparing.
				// "555-9999" stays out.
				MatchCriteria criterion = new MatchCriteria { Exact = true };
				criterion.MapField("Source1", "Phone");
				MatchCriteriaList list = new MatchCriteriaList(0);
				list.Add(criterion);
				MultipleMatchDefinitionsManager manager = new MultipleMatchDefinitionsManager();
				manager.Add(list);
				AvailableFieldsFromOneTable fields = new AvailableFieldsFromOneTable { Table = t };
				fields.Add(new FieldMapInfo(0) { FieldName = "Phone", TableName = "Source1", ColumnTransformation = new ColumnTransformation { Operation = TransformationType.DigitsOnly } });
				manager.AvailableFields.TableList.Add(fields);
				// Called once the field list is filled, before the manager is handed to the
				// settings.
				manager.SetAbsoluteIndices();
				settings.MatchDefinitionManager = manager;
				settings.Tables.Add(t);
				// Source 0 paired with itself looks for duplicates within one table.
				settings.SourcePairs.Add(new MatchEngine.DataSourceIndexPair(0, 0));

				new MatchManager(settings).FindMatches();
				Assert.AreEqual(2, settings.FinalScoresGroupsTable.RecordCount);
				// The groups table shows the values as read, not as transformed.
				Assert.AreEqual("555-1234", settings.FinalScoresGroupsTable.GetData(0, "Phone"));
				Assert.AreEqual("555 1234", settings.FinalScoresGroupsTable.GetData(1, "Phone"));
				Assert.AreEqual(1.0, settings.PairsScoresTable.GetData(0, "Score"));
				// MatchManager leaves its result tables to the caller to dispose.
				settings.FinalScoresGroupsTable.Dispose();
				settings.PairsScoresTable.Dispose();
				t.Dispose();
			}
		}
	}
}
