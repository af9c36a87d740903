/*
 * Builds a two-row, two-column on-disk table, sets up one fuzzy, case-insensitive match criterion
 * on its first-name column, and runs a match manager over the table paired with itself. Settings
 * and licensing are loaded first. The table is then filled, and the match definitions and field
 * mappings are attached to the settings object before the manager is constructed. Result tables
 * are read back from the settings object after matching, and the source table is disposed at the
 * end.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.IO;
using DataMatching.Matching;
using gardelio.Matching;
using System.Windows.Forms;
using gardelio.Data;
using gardelio.Utility;

namespace MatchingTests
{
    [TestClass]
    public class TestMatching
    {
        [TestMethod]
        public void TestMatchManager()
        {
            gardelio.Matching.ApplicationSettings.Load();

            gardelio.Licensing.RegistrationWrapper r = new gardelio.Licensing.RegistrationWrapper();
            r.CustomPathForRegistrationFile = @"D:\API\Test\License";
            DateTime d = gardelio.Licensing.RegistrationWrapper.ExpirationDate;

            MatchSettings dpp = new MatchSettings();
            dpp.DataPath = @"D:\API\Test";
            dpp.TempPath = @"D:\API\Test\Temp";
            dpp.Name = "TestEngine";

            string sourcePath = Path.Combine( dpp.DataPath, dpp.Name );

            // The table is stored under the data path joined with the engine name, and the
            // "Source1" name given here is the one the criterion and field map entries below refer
            // to.
            OnDriveTable t = new OnDriveTable( sourcePath, "Source1", FileAccess.ReadWrite, FileShare.Read, false, true, OperationModes.OnDriveFullCaching, false, OnDriveTable.PrioritiesForMemory.Balanced, 0 );

            // Set before disposal so the backing files are removed when the table closes at the
            // end of the test.
            t.ToDeleteFilesAfterClosing = true;

            t.AddField( "FirstName", typeof( string ), true );
            t.AddField( "LastName", typeof( string ), true );

            // The column argument follows AddField order, matching FieldIndex 0 and 1 below; the
            // two rows hold near-identical names so the fuzzy comparison has a likely pair.
            t.SetData( "John", 0, 0 );
            t.SetData( "Smith", 0, 1 );

            t.SetData( "Joan", 1, 0 );
            t.SetData( "Smit", 1, 1 );

            MultipleMatchDefinitionsManager mmdm = new MultipleMatchDefinitionsManager();

            MatchCriteriaList mcl = new MatchCriteriaList( 0 );

            MatchCriteria mc = new MatchCriteria();
            mc.Fuzzy = true;
            mc.AddWeightToFirstLetter = false;
            mc.Exact = false;
            mc.Numeric = false;
            mc.UseMetaphone = false;
            mc.IgnoreCase = true;
            mc.Level = 0.7f;
            mc.GroupLevel = 0;
            mc.MinAllowedLevelInGroup = 0;
            mc.GroupId = -1;
            mc.CrossColumnGroupId = -1;
            mc.Weight = 100;
            mc.MatchingIndex = 0;
            mc.AbsoluteMatchingIndex = 0;

            // The criterion maps only FirstName; LastName appears only in the available-field
            // rows.
            mc.MapField( "Source1", "FirstName" );
            mcl.Add( mc );
            mcl.MarkTheFirstFieldInEveryGroup();
            mmdm.Add( mcl );

            AvailableFieldsFromOneTable afft = new AvailableFieldsFromOneTable();
            afft.Table = t;

            FieldMapInfo fmi = new FieldMapInfo( 0 );
            fmi.FieldName = "FirstName";
            fmi.TableName = "Source1";
            fmi.ColumnTransformation = null;
            fmi.FieldIndex = 0;

            afft.Add( fmi );

            FieldMapInfo fmi2 = new FieldMapInfo( 0 );
            fmi2.FieldName = "LastName";
            fmi2.TableName = "Source1";
            fmi2.ColumnTransformation = null;
            fmi2.FieldIndex = 1;

            afft.Add( fmi2 );


            mmdm.AvailableFields = new AvailableFields();
            mmdm.AvailableFields.TableList.Add( afft );

            MappedFieldsRow row1 = new MappedFieldsRow();
            row1["Source1"] = fmi;
            mmdm.AvailableFields.MappedFieldsRowList.Add( row1 );

            MappedFieldsRow row2 = new MappedFieldsRow();
            row2["Source1"] = fmi2;
            mmdm.AvailableFields.MappedFieldsRowList.Add( row2 );

            // Called after all criteria and mapped rows are added, since both are in place when
            // the indices are set.
            mmdm.SetAbsoluteIndices();

            dpp.MatchDefinitionManager = mmdm;

            dpp.Tables.Add( t );

            // Both indices point at the only table added to dpp.Tables, pairing it with itself.
            dpp.SourcePairs.Add( new gardelio.Matching.MatchEngine.DataSourceIndexPair( 0, 0 ) );

            MatchManager mm = new MatchManager( dpp );
            mm.FindMatches();

            // Read after FindMatches returns and before the source table is disposed.
            OnDriveTable groupsTable = dpp.FinalScoresGroupsTable;
            OnDriveTable scoresTable = dpp.PairsScoresTable;

            t.Dispose();
        }
    }
}
