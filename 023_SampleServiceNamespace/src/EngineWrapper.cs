using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Text;
using gardelio.AddressVerification;
using gardelio.Data;
using gardelio.Matching;
using gardelio.Matching.Project;

namespace SampleServiceNamespace
{
	/// <summary>
	/// Wraps a DataMatch project for one SQL Server table. The table is source 0, search records
	/// are matched against it, and with useLog a change-log table filters out matches deleted or
	/// changed since loading. Working files go under the current directory.
	/// </summary>
	public class EngineWrapper : IDisposable
	{
		private static string importedDataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
		private static string tempDataPath = Path.Combine(Directory.GetCurrentDirectory(), "temp data");
		private static string resultsDataPath = Path.Combine(Directory.GetCurrentDirectory(), "results");
		private static string finalResultsFileName = Path.Combine(resultsDataPath, "final results.txt");
		private static string transformedDataSourceAFileName = Path.Combine(resultsDataPath, "transformed data source A.txt");

		public readonly string TableName;
		private string projectsPath;
		private string appDataPath;
		private string appTempDataPath;
		private string pKfield;
		/// <summary>
		/// Static, so each new instance overwrites the connection string used by all instances.
		/// </summary>
		public static string ConnectionString;
		private int dataSourceSearchIndex;
		private string dataSourceNameLog ;
		private string dataSourceNameSingleRow = "single row table";
		private OnDriveTable singleRowTable = null;
		private OnDriveTable importedLogTable = null;
		private DataSourceInfo dataSourceInfoSearchRecord;
		private DataSourceInfo dataSourceInfoLog;
		private ProjectInfo projectInfo;
		private MatchEngine matchEngine;
		private InMemoryTable resultsTable;
		private List<int> cachedDatasetIndexes = new List<int>();
		const int firstCol = 0;
		const string singleRowOriginal = "O";
		private bool searchInProgress = false;
		private DateTime loadTime = DateTime.MinValue;
		public string[] MatchingFieldNames;
		public string[] TableFieldNames;
		private bool[] tableFieldQuotes;
		private HashSet<string> quotesHashSet = new HashSet<string>();
		private bool useLog;
		private bool doTransformation;

		/// <summary>
		/// Reads webservice.ini. The connection string and the three paths are required and throw
		/// when missing; the primary-key name is required only with useLog. The project is loaded
		/// and matched once here, which takes time.
		/// </summary>
		public EngineWrapper(string tableName, bool useLog = false, bool doTransformation = false)
		{
			string uncompeletePath = Path.Combine(importedDataPath, "uncomplete");
			createDirectoryIfNotExist(uncompeletePath);
			createDirectoryIfNotExist(tempDataPath);
			createDirectoryIfNotExist(resultsDataPath);

			this.useLog = useLog;
			this.doTransformation = doTransformation;
			IniParser parser = new IniParser("webservice.ini");
			ConnectionString = parser.GetSetting("AppSettings", "connectionstring");
			if (String.IsNullOrEmpty(ConnectionString))
			{
				throw new Exception("connection string not defined");
			}
			
			projectsPath = parser.GetSetting("AppSettings", "projectsPath");
			if (String.IsNullOrEmpty(projectsPath))
			{
				throw new Exception("projects path not defined");
			}

			appDataPath = parser.GetSetting("AppSettings", "dataPath");
			if (String.IsNullOrEmpty(appDataPath))
			{
				throw new Exception("app data path not defined");
			}

			appTempDataPath = parser.GetSetting("AppSettings", "tempDataPath");
			if (String.IsNullOrEmpty(appTempDataPath))
			{
				throw new Exception("app temp data path  not defined");
			}

			// Looked up by table name under the PkFieldName section. It is concatenated into the
			// update, delete and log queries.
			pKfield = parser.GetSetting("PkFieldName", tableName);
			if (useLog)
			{  
				if (String.IsNullOrEmpty(pKfield))
				{
					throw new Exception("pKfield not defined");
				}
			}
			
			string registrationPath = parser.GetSetting("AppSettings", "pathForRegistrationFile");
			this.TableName = tableName;
			// The match definitions are mapped to these two source names, so they must stay in
			// step with the names used there.
			dataSourceNameSingleRow += tableName;
            dataSourceNameLog = tableName + "Log";
			
			gardelio.Licensing.RegistrationWrapper wrapper = new gardelio.Licensing.RegistrationWrapper();
			wrapper.CustomPathForRegistrationFile = registrationPath;
			DateTime expirationDateSoft = gardelio.Licensing.RegistrationWrapper.ExpirationDate;

			string error;
			loadData(out error);
		}

		public bool SearchInProgress { get { return searchInProgress; } set { searchInProgress = value; } }

		/// <summary>
		/// Builds a parameterized insert over every TableFieldNames entry except the last. values
		/// is read by the same index, so it needs at least TableFieldNames.Length - 1 entries in
		/// that order. Failures come back in error instead of being thrown.
		/// </summary>
		public bool InsertRecord(string tableName, string[] values, out string error)
		{
			bool result = false;
			error = "";

			try
			{
				StringBuilder strb = new StringBuilder();
				strb.Append("insert into ");
				strb.AppendLine(tableName);
				strb.AppendLine("(");
				for (int i = 0; i < TableFieldNames.Length - 1; i++)
				{
					strb.Append(TableFieldNames[i]);
					// A comma follows every included field except the final one, so with 4 table
					// fields the list is f0, f1, f2.
					if (i < TableFieldNames.Length - 2)
					{
						strb.AppendLine(",");
					}
					else
					{
						strb.AppendLine("");
					}
				}
				strb.AppendLine(")");
				strb.AppendLine("values");
				strb.AppendLine("(");
				
				List<SqlParameter> parameters = new List<SqlParameter>();
				for (int i = 0; i < TableFieldNames.Length - 1; i++)
				{
					string parameterName = "@p" + i;
					strb.Append(parameterName);
					parameters.Add(createParameter(parameterName, values[i], tableFieldQuotes[i]));
					if (i < TableFieldNames.Length - 2)
					{
						strb.AppendLine(",");
					}
					else
					{
						strb.AppendLine("");
					}
				}
				strb.AppendLine(")");
				result = executeCmd(tableName, strb.ToString(), parameters) > 0;
			}
			catch (Exception exc)
			{
				error = exc.Message;
			}
			
			return result;
		}

		/// <summary>
		/// Sets every field but the last from values by index and selects the row by pKfield.
		/// Failures come back in error.
		/// </summary>
		public bool UpdateRecord(string tableName, string[] values, string id, out string error)
		{
			bool result = false;
			error = "";

			try
			{
				StringBuilder strb = new StringBuilder();
				strb.Append("update ");
				strb.AppendLine(tableName);
				strb.Append(" set ");
				List<SqlParameter> parameters = new List<SqlParameter>();
				for (int i = 0; i < TableFieldNames.Length - 1; i++)
				{
					strb.Append(TableFieldNames[i]);
					strb.Append(" = ");
					string parameterName = "@p" + i;
					strb.Append(parameterName);
					parameters.Add(createParameter(parameterName, values[i], tableFieldQuotes[i]));
					if (i < TableFieldNames.Length - 2)
					{
						strb.AppendLine(",");
					}
					else
					{
						strb.AppendLine("");
					}
				}
				strb.Append("where " + pKfield + " = @id");
				// The id follows the same null rule as the column values, based on the key
				// column's SQL type.
				bool quoteId = quotesHashSet.Contains(pKfield.ToLower());
				parameters.Add(createParameter("@id", id, quoteId));

				result = executeCmd(tableName, strb.ToString(), parameters) > 0;
			}
			catch (Exception exc)
			{
				error = exc.Message;
			}
			
			return result;
		}

		public bool DeleteRecord(string tableName, string id, out string error)
		{
			bool result = false;
			error = "";

			try
			{
				StringBuilder strb = new StringBuilder();
				strb.Append("delete from ");
				strb.AppendLine(tableName);
				strb.AppendLine("where " + pKfield + " = ");
				strb.Append("@id");
				bool quoteId = quotesHashSet.Contains(pKfield.ToLower());
				List<SqlParameter> parameters = new List<SqlParameter>();
				parameters.Add(createParameter("@id", id, quoteId));

				result = executeCmd(tableName, strb.ToString(), parameters) > 0;
			}
			catch (Exception exc)
			{
				error = exc.Message;
			}
			
			return result;
		}

		/// <summary>
		/// Doubles single quotes for text placed inside a quoted literal, so O'Brien becomes
		/// O''Brien.
		/// </summary>
		private static string escapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		private void executeCmd(string cmd)
		{
			SqlDbHelper source = new SqlDbHelper(ConnectionString);
			string error;
			source.Connect(out error);
			source.ExecuteCmd(cmd);
			source.Disconnect();
		}

		/// <summary>
		/// Null becomes an empty string for char and date columns and DBNull for every other type.
		/// </summary>
		private static SqlParameter createParameter(string name, string value, bool quoted)
		{
			object parameterValue = value != null ? (object)value : (quoted ? (object)"" : DBNull.Value);
			return new SqlParameter(name, parameterValue);
		}

		/// <summary>
		/// The table name is part of the command text, so it is first resolved with object_id on
		/// the same connection. An unknown name throws ArgumentException before the command runs.
		/// </summary>
		private int executeCmd(string tableName, string cmd, List<SqlParameter> parameters)
		{
			using (SqlConnection connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				using (SqlCommand check = new SqlCommand("select object_id(@tableName)", connection))
				{
					check.Parameters.AddWithValue("@tableName", tableName ?? "");
					object objectId = check.ExecuteScalar();
					if (objectId == null || objectId == DBNull.Value)
					{
						throw new ArgumentException("table not found: " + tableName);
					}
				}
				using (SqlCommand command = new SqlCommand(cmd, connection))
				{
					command.Parameters.AddRange(parameters.ToArray());
					return command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Runs the select and copies its rows into an on-drive table, stored under the data folder
		/// with the given name.
		/// </summary>
		public static OnDriveTable GetImportedTableFromSQL(string connectionString, string cmd, string dataSourceName)
		{
			string error;
			SqlDbHelper source = new SqlDbHelper(connectionString);
			ReaderConfiguration readerConfiguration = source.GetConfiguration();
			readerConfiguration.SelectCmd = cmd;
			source.SetConfiguration(readerConfiguration);
			source.ReadTable(readerConfiguration, true, out error);
			OnDriveTable sourceTable = ReaderToVariableTableConvertor.Copy(source, importedDataPath, dataSourceName, ref error);
			return sourceTable;
		}

		/// <summary>
		/// The folders are static, so this clears files for every instance.
		/// </summary>
		public static void RemoveRemainedFiles()
		{
			gardelio.IO.IOHelper.RemoveAllFiles(importedDataPath);
			gardelio.IO.IOHelper.RemoveAllFiles(tempDataPath);
			gardelio.IO.IOHelper.RemoveAllFiles(resultsDataPath);
		}

		/// <summary>
		/// values holds the records back to back, with MatchingFieldNames.Length entries each; with
		/// 3 matching fields, values[4] is field 1 of record 1. All records are matched together
		/// first. A group holding more than one search record is left out, and each search record
		/// involved is matched again on its own. The returned table is disposed by the next call.
		/// </summary>
		public InMemoryTable FindMatches(string tableName, string[] values, int records)
		{
			RowsComparator comparator = null;
			lock (this)
			{
				while (searchInProgress)
				{
					Thread.Sleep(10);
				}
				// finally clears the flag, so a failed search does not leave later calls waiting.
				searchInProgress = true;
				try
				{
					ITable2CoordsMapper tmpGroupsTable = findMatchesTemp(values, records);
					HashSet<int> mixedInputRecords;
					HashSet<int> groupsWithMixedInputRecords = determineGroupsWithMixedInputRecords(values, records, tmpGroupsTable, out mixedInputRecords);
					string[] columnNames = tmpGroupsTable.GetColumnNames();
					InMemoryTable combinedGroupsResultTable = new InMemoryTable("AllGroupsResult", false, false);
					combinedGroupsResultTable.AddFields(columnNames);
					int inputRecordIndex = -1;
					copyTmpToUnifiedResults(tmpGroupsTable, groupsWithMixedInputRecords, combinedGroupsResultTable, inputRecordIndex);
					// A run with a single search record cannot give mixed groups, so the reruns
					// skip nothing.
					groupsWithMixedInputRecords.Clear();
					foreach (int row in mixedInputRecords)
					{
						string[] value = new string[MatchingFieldNames.Length];
						// Start of that record's fields; row 2 with 3 fields starts at 6.
						int firstColumnInRow = row * MatchingFieldNames.Length;
						for (int column = 0; column < MatchingFieldNames.Length; column++)
						{
							value[column] = values[firstColumnInRow++];
						}
						tmpGroupsTable = findMatchesTemp(value, records);
						copyTmpToUnifiedResults(tmpGroupsTable, groupsWithMixedInputRecords, combinedGroupsResultTable, row);
					}
					unifyResults(combinedGroupsResultTable);
				}
				finally
				{
					searchInProgress = false;
				}
				comparator = new FinalResultRowsComparator(resultsTable);
				resultsTable.Sort(comparator);
				return resultsTable;
			}
		}

		/// <summary>
		/// Appends tmpResults rows, skipping the listed groups. Group numbers in column 1 continue
		/// after the last one already in allGroupsResultTable. When inputRecordIndex is not -1 it
		/// replaces the search record id in column 7, so rows from a one-record run point back to
		/// that record's position in the caller's values.
		/// </summary>
		private static void copyTmpToUnifiedResults(ITable2CoordsMapper tmpResults, HashSet<int> groupsWithMixedInputRecords, InMemoryTable allGroupsResultTable, int inputRecordIndex = -1)
		{
			const int groupNumberIndex = 1;
			const int searchRecordIdIndex = 7;
			int destRow = allGroupsResultTable.RecordCount;
			int lastAllGroupsGroupNumber;
			if (allGroupsResultTable.RecordCount > 0)
				lastAllGroupsGroupNumber = (int)allGroupsResultTable.GetData(allGroupsResultTable.RecordCount - 1, 1);
			else
				lastAllGroupsGroupNumber = 0;
			int newGroupNumber = -1;
			int lastTmpGroupNumber = -1;
			for (int row = 0; row < tmpResults.RecordCount; row++)
			{
				int tmpGroupNumber = (int)tmpResults.GetData(row, 1);
				if (row == 0)
				{
					newGroupNumber = lastAllGroupsGroupNumber + 1;
				}
				if (groupsWithMixedInputRecords.Contains(tmpGroupNumber))
					continue;
				if (tmpGroupNumber != lastTmpGroupNumber)
				{
					newGroupNumber = ++lastAllGroupsGroupNumber;
					lastTmpGroupNumber = tmpGroupNumber;
				}
				for (int column = 0; column < tmpResults.ColumnCount; column++)
				{
					object originalValue;
					if (column == searchRecordIdIndex && inputRecordIndex != -1)
						originalValue = inputRecordIndex;
					else if (column == groupNumberIndex)
						originalValue = newGroupNumber;
					else
						originalValue = tmpResults.GetData(row, column);
					allGroupsResultTable.SetData(originalValue, destRow, column);
				}
				destRow++;
			}
		}

		/// <summary>
		/// Collects the distinct search records each group (column 1) involves. Rows from the
		/// search source give their id in column 5, and other rows give it in column 7. A group
		/// with two or more ids is returned, and its ids go into mixedInputRecords. For example,
		/// group 4 with search records 0 and 2 adds 4 to the result and 0 and 2 to the set.
		/// </summary>
		HashSet<int> determineGroupsWithMixedInputRecords(string[] values, int records, ITable2CoordsMapper tmpResults, out HashSet<int> mixedInputRecords)
		{
			const int groupNumberIndex = 1;
			const int datasetIndex = 3;
			const int datasetFieldValueIndex = 5;
			const int searchRecordIdIndex = 7;
			HashSet<int> result = new HashSet<int>();
			mixedInputRecords = new HashSet<int>();
			Dictionary<int, List<int>> groupInputRecords = new Dictionary<int, List<int>>();
			int numberOfRecords = tmpResults.RecordCount;
			for (int row = 0; row < numberOfRecords; row++)
			{
				int currSourceIndex = (int)tmpResults.GetData(row, datasetIndex); 
				int currGroupIndex = (int)tmpResults.GetData(row, groupNumberIndex);
				int currSearchRecordId;
				if (currSourceIndex == dataSourceSearchIndex)
					currSearchRecordId = (int)tmpResults.GetData(row, datasetFieldValueIndex);
				else
					currSearchRecordId = (int)tmpResults.GetData(row, searchRecordIdIndex);
				List<int> searchRecordsInGroups;
				if (groupInputRecords.TryGetValue(currGroupIndex, out searchRecordsInGroups) == false)
				{
					searchRecordsInGroups = new List<int>();
					groupInputRecords.Add(currGroupIndex, searchRecordsInGroups);
				}
				if (searchRecordsInGroups.Contains(currSearchRecordId) == false)
					searchRecordsInGroups.Add(currSearchRecordId);
			}
			foreach (KeyValuePair<int, List<int>> group in groupInputRecords)
			{
				List<int> groupInputRecord = group.Value;
				if (groupInputRecord.Count > 1)
				{
					int groupId = group.Key;
					result.Add(groupId);
					for (int i = 0; i < groupInputRecord.Count; i++)
					{
						int inputRecord = groupInputRecord[i];
						mixedInputRecords.Add(inputRecord);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Replaces the search source's rows with values and matches them. The returned table
		/// belongs to the engine and is rebuilt by the next run, so callers copy what they need
		/// first.
		/// </summary>
		private ITable2CoordsMapper findMatchesTemp(string[] values, int records)
		{
			dataSourceInfoSearchRecord.InputTable.MakeWritable();
			dataSourceInfoSearchRecord.InputTable.Clear(true);
			for (int col = 0; col < values.Length; col++)
			{
				int row = col / MatchingFieldNames.Length;
				dataSourceInfoSearchRecord.InputTable.SetData(values[col], row, MatchingFieldNames[col % MatchingFieldNames.Length]);
			}
			if (doTransformation)
			{
				dataSourceInfoSearchRecord.DiagramGenerator.DiagramVariableTableHelper.Processed = false;
				dataSourceInfoSearchRecord.RunTransformation();
			}
			if (useLog)
			{
				// The log is read again and reindexed on every search, so changes made after the
				// previous search are seen.
				importedLogTable = importLogTable();
				dataSourceInfoLog.InputTable.ReplaceWith(importedLogTable, FileAccess.ReadWrite, FileShare.Read, false);
				dataSourceInfoLog.InputTable.MakeReadOnlyShareable();
				matchEngine.ReindexSingleDataSource(2);
			}

			// The search source changed, so it is reindexed.
			matchEngine.ReindexSingleDataSource(dataSourceSearchIndex);
			matchEngine.LoadAllInMemory = true;
			matchEngine.DoMatch(records, noContinuousMatching: false, eventIndex: 0);
			matchEngine.ProcessFinalResults(relatedFilesInExpiredFolderDeleted: false);
			return matchEngine.FinalScoresGroupsTable;
		}

		/// <summary>
		/// Loads &lt;TableName&gt;.dmeproj from projectsPath, which must hold exactly one data
		/// source. It then adds the search source and, with useLog, the log source after it; the
		/// order of these adds fixes their indexes as 1 and 2.
		/// </summary>
		private MatchEngine initializeMatchingEngine()
		{
			ApplicationSettings.DataPath = appDataPath + "\\";
			ApplicationSettings.TempDataPath = appTempDataPath + "\\";
			string strCommonDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DataMatch Enterprise") + "\\";
			gardelio.App.Paths.SetCommonDataPath(strCommonDataPath);

			//create a working copy of the first data source for projectInfo 
			projectInfo = new ProjectInfo();

			string strErrOut = "";
			projectInfo.Load(projectsPath + "\\" + TableName + ".dmeproj", false, false);
			if (projectInfo.DataSourceCount > 1)
			{
				throw new Exception("this example supports only one data source in the project.");
			}
			DataSourceInfo dataSourceInfoA = projectInfo[0];
			dataSourceInfoA.Refresh(projectInfo.DataPath, Path.Combine(projectInfo.DataPath, "uncomplete"), out strErrOut);

			dataSourceInfoA.CreateDiagram(-1);
			dataSourceInfoA.RunTransformation();

			if (doTransformation)
			{
				dataSourceInfoA.CreateDiagram();
				dataSourceInfoA.RunTransformation();
			}

            dataSourceInfoSearchRecord = new DataSourceInfo(null, new AddressVerificationSettings());
            dataSourceInfoLog = new DataSourceInfo(null, new AddressVerificationSettings());

			if (singleRowTable != null)
			{
				singleRowTable.Dispose();
			}
			// Also sets MatchingFieldNames, which the next loop reads.
			singleRowTable = createSingleRowTableAndDetermineFieldNames(projectInfo);

			for (int col = 0; col < MatchingFieldNames.Length; col++)
			{
				string fieldName = MatchingFieldNames[col];
				// Gives the search source one row for the first index and match; findMatchesTemp
				// clears it before each search.
				singleRowTable.SetData("zzzzzzzzz", 0, fieldName);
			}

			if (useLog)
			{
				singleRowTable.SetData(singleRowOriginal, 0, "ACTION");
			}

			//searchRecord as data source
			dataSourceInfoSearchRecord.InputTable = singleRowTable;
			projectInfo.Add(dataSourceInfoSearchRecord);

			if (useLog)
			{
				dataSourceInfoLog.InputTable = importedLogTable;
				projectInfo.Add(dataSourceInfoLog);
			}

			//use the same diagram as the first data source
			if (doTransformation)
			{
				dataSourceInfoSearchRecord.ColumnTransformationList.Copy(dataSourceInfoA.ColumnTransformationList);
				dataSourceInfoSearchRecord.CreateDiagram();
				dataSourceInfoSearchRecord.RunTransformation();

				if (useLog)
				{
					dataSourceInfoLog.ColumnTransformationList.Copy(dataSourceInfoA.ColumnTransformationList);
				}
			}

			MatchDefinitionBuilder matchDefinitionBuilder = projectInfo.MatchDefinitionBuilder;
			MultipleMatchDefinitionsManager definitionManger = matchDefinitionBuilder.MultipleMatchDefinitionsManager;
			string tableName = projectInfo[0].InputTable.Name;
			bool hasMapped = false;
			for (int definitionIndex = 0; definitionIndex < definitionManger.Count; definitionIndex++)
			{
				MatchDefinitionsList definitionList = definitionManger[definitionIndex];
				for (int i = 0; i < definitionList.Count; i++)
				{
					MatchDefinitionSingle matchDefinitionSingle = definitionList[i];
					// hasMapped tells whether the definition is mapped for the project table. Only
					// then is the same field mapped for the added sources.
					string mappedFieldName = matchDefinitionSingle.GetMappedFieldName(tableName, ref hasMapped);

					if (hasMapped)
					{
						matchDefinitionSingle.MapField(dataSourceNameSingleRow, mappedFieldName);
						if (useLog)
						{
							matchDefinitionSingle.MapField(dataSourceNameLog, mappedFieldName);
						}
					}
				}
			}

			matchDefinitionBuilder.InitialMapping();

			MatchEngine localMatchEngine = projectInfo.CreateMatchEngine();
			//To match things even if they don't have the same blocking values
			localMatchEngine.AllRecordsInGoupMustBeSimilar = false;

			localMatchEngine.ClearPairToMatchList();
			localMatchEngine.DoIndex();

			// The search source, added right after the table (and before the log source). Every
			// earlier source is paired with it.
			dataSourceSearchIndex = 1;
			for (int i = 0; i < dataSourceSearchIndex; i++)
			{
				localMatchEngine.AddPairToMatchList(i, dataSourceSearchIndex);
			}
			if (useLog)
			{
				// With useLog, sources 1 and 2 are the search source and the log source, in the
				// order they were added.
				localMatchEngine.AddPairToMatchList(1, 2);
			}

			cachedDatasetIndexes.Clear();
			cachedDatasetIndexes.Add(0);
			localMatchEngine.SetCachedDataSources(cachedDatasetIndexes);

			localMatchEngine.LoadAllInMemory = true;
			localMatchEngine.DoMatch(3, false);
			localMatchEngine.ProcessFinalResults(false);

			List<string> lf = new List<string>();
			// Replaced below by the non-blank mapped field names of TableName, in mapping order.
			TableFieldNames = new string[matchDefinitionBuilder.AvailableFields.MappedFieldsRowList.Count];
			for (int k = 0; k < matchDefinitionBuilder.AvailableFields.MappedFieldsRowList.Count; k++)
			{
				MappedFieldsRow row = matchDefinitionBuilder.AvailableFields.MappedFieldsRowList[k];
				var fm = row[TableName];
				if (fm != null)
				{
					string tfname = fm.FieldName.Trim();
					if (!String.IsNullOrEmpty(tfname))
						lf.Add(tfname);
				}
			}
			TableFieldNames = lf.ToArray();
			// Must follow TableFieldNames, because the quote flags are indexed like it.
			getSqlFieldTypes();

			return localMatchEngine;
		}

		/// <summary>
		/// Flags columns whose SQL type name contains "char" or "date", such as varchar, nvarchar
		/// or datetime. Names are compared lowercased, and fields not found stay false.
		/// </summary>
		private void getSqlFieldTypes()
		{
			tableFieldQuotes = new bool[TableFieldNames.Length];
			quotesHashSet = new HashSet<string>();
			string cmd = @"select t.name as typename, c.name as columnname from syscolumns c
left join sysobjects o on (c.id = o.id) left join systypes t on (c.xtype = t.xtype)
where t.status = 0 and o.name = '" + escapeSqlLiteral(TableName) + "'";
			OnDriveTable sourceTable = GetImportedTableFromSQL(ConnectionString, cmd, "types");
			for (int j = 0; j < sourceTable.RecordCount; j++)
			{
				var tname = sourceTable.GetData(j, 0).ToString().ToLower(); //text, nvarchar, varchar, datatime etc
				if (tname.Contains("char") || tname.Contains("date"))
				{
					var fieldName = sourceTable.GetData(j, 1).ToString().ToLower(); //column name
					quotesHashSet.Add(fieldName);
				}
			}
			int i = 0;
			for (; i < TableFieldNames.Length; i++)
			{
				string fieldName = TableFieldNames[i].ToLower();
				//for char or date - add quote
				tableFieldQuotes[i] = quotesHashSet.Contains(fieldName);
			}
		}

		private OnDriveTable createSingleRowTableAndDetermineFieldNames(ProjectInfo projectInfo)
		{
			OnDriveTable singleRowTable = new OnDriveTable(importedDataPath, dataSourceNameSingleRow, FileAccess.ReadWrite,
				FileShare.Read, true, true, OperationModes.None, false, OnDriveTable.PrioritiesForMemory.None);

			List<string> fieldNames = determineFieldNames(projectInfo);
			int fieldCount = fieldNames.Count;
			MatchingFieldNames = new string[fieldCount];
			for (int fieldIndex = 0; fieldIndex < fieldNames.Count; fieldIndex++)
			{
				string fieldName = fieldNames[fieldIndex];
				MatchingFieldNames[fieldIndex] = fieldName;
				singleRowTable.AddField(fieldName, typeof(string), true);
			}
			if (useLog)
			{
				singleRowTable.AddField("ACTION", typeof(string), true);
			}
			return singleRowTable;
		}
		
		/// <summary>
		/// Lists the raw input fields needed for matching, in match-definition order and without
		/// duplicates. With doTransformation a search record is transformed like the table, so
		/// every diagram input feeding a matched output is needed; otherwise the output name itself
		/// is used. Outputs missing from the diagram are skipped.
		/// </summary>
		private List<string> determineFieldNames(ProjectInfo projectInfo)
		{
			DataSourceInfo dataSourceInfoA = projectInfo[0];
			string tableName = dataSourceInfoA.Name;
			gardelio.Data.DataTransformation.TransformationDiagram transformationDiagram = dataSourceInfoA.DiagramGenerator.DiagramVariableTableHelper.FirstTransformationDiagram;
			List<string> fieldNames = new List<string>();
			MultipleMatchDefinitionsManager multipleMatchDefinitionsManager = projectInfo.MatchDefinitionBuilder.MultipleMatchDefinitionsManager;
			for (int matchDefinitionIndex = 0; matchDefinitionIndex < multipleMatchDefinitionsManager.Count; matchDefinitionIndex++)
			{
				MatchDefinitionsList matchDefinitionsList = multipleMatchDefinitionsManager[matchDefinitionIndex];
				List<MatchDefinitionMappedToField> fieldsToIndex = matchDefinitionsList.DetermineFieldsToIndex(dataSourceInfoA.Name, dataSourceInfoA.TransformedValuesTable);

				//process each field in field list
				for (int j = 0; j < fieldsToIndex.Count; j++)
				{
					MatchDefinitionMappedToField matchDefinitionMapped = fieldsToIndex[j];
					string matchingFieldName = matchDefinitionMapped.FieldName;

					gardelio.Data.DataTransformation.DataFlow sinkFlow = transformationDiagram.Outputs[matchingFieldName];
					if (sinkFlow != null)
					{
						if (doTransformation)
						{
							for (int index = 0; index < transformationDiagram.Inputs.Count; index++)
							{
								gardelio.Data.DataTransformation.DataFlow inputFlow = transformationDiagram.Inputs[index];
								if (sinkFlow.IsAfter(inputFlow) || inputFlow == sinkFlow)
								{
									if (!fieldNames.Contains(inputFlow.Name))
									{
										fieldNames.Add(inputFlow.Name);
									}
								}
							}
						}
						else
						{
							if (!fieldNames.Contains(sinkFlow.Name))
							{
								fieldNames.Add(sinkFlow.Name);
							}
						}
					}
				}
			}
			return fieldNames;
		}

		/// <summary>
		/// Builds resultsTable from the combined groups and drops the search source's own rows.
		/// With useLog the last two columns are dropped and the log decides which matches stay.
		/// Rows carrying an ACTION are kept unless it is D. Table rows are dropped when the log
		/// holds their key.
		/// </summary>
		private void unifyResults(InMemoryTable combinedResults)
		{
			if (resultsTable != null)
			{
				resultsTable.Dispose();
			}

			resultsTable = new InMemoryTable("Results Table", false, false);
			
			//results table only with transformed single record table fields and score group number
			int columnCount = (useLog ? combinedResults.ColumnCount - 2 : combinedResults.ColumnCount);
			for (int column = 0; column < columnCount; column++)
			{
				string fieldName = combinedResults.GetColumnName(column);
				resultsTable.AddField(fieldName, OnDriveTable.StorageDataType.String);
			}

			Dictionary<string, string> logTableDictionary = null;
			if (useLog)
			{
				logTableDictionary = new Dictionary<string, string>();
				for (int row = 0; row < dataSourceInfoLog.InputTable.RecordCount; row++)
				{
					string id = dataSourceInfoLog.InputTable.GetData(row, this.pKfield).ToString();
					string action = (string)dataSourceInfoLog.InputTable.GetData(row, "ACTION");
					// Add throws when a key appears twice; importLogTable keeps only the row with
					// the latest lastupdate per key.
					logTableDictionary.Add(id, action);
				}
			}

            int dataSourceIndex = -1;

			for (int resultRow = 0; resultRow < combinedResults.RecordCount; resultRow++)
			{
				dataSourceIndex = (int)combinedResults.GetData(resultRow, 3);

				//search records themselves are not part of the results
				if (dataSourceIndex == dataSourceSearchIndex)
				{
					continue;
				} 
				else if(useLog) //matches
				{
					string id = combinedResults.GetData(resultRow, this.pKfield).ToString().Trim();
					string action = combinedResults.GetData(resultRow, "ACTION").ToString();
					if (!string.IsNullOrEmpty(action))
					{
						if (action == "D")
							continue;
						copyResultRecord(combinedResults, resultRow);
					}
					else
					{
						id = combinedResults.GetData(resultRow, this.pKfield).ToString();
						if (logTableDictionary.TryGetValue(id, out action) == true)
						{
							continue;
						}
						copyResultRecord(combinedResults, resultRow);
					}
					
				}
				else
				{
					copyResultRecord(combinedResults, resultRow);
				}
			}
		}

		/// <summary>
		/// Appends one row at the end of resultsTable, copying the same leading columns
		/// unifyResults created.
		/// </summary>
		private void copyResultRecord(InMemoryTable combinedResults, int rowIndex)
		{
			int destRow = resultsTable.RecordCount;
			int columnCount = (useLog ? combinedResults.ColumnCount - 2 : combinedResults.ColumnCount);
			for (int column = 0; column < columnCount; column++)
			{
				object originalValue = combinedResults.GetData(rowIndex, column);
				resultsTable.SetData(originalValue, destRow, column);
			}
		}

		/// <summary>
		/// Disposes any previous engine and reloads. loadTime is set before the log import, so the
		/// log only covers changes made after this load.
		/// </summary>
		private void loadData(out string error)
		{
			error = "";
			Stopwatch m_Stopwatch = new Stopwatch();
			m_Stopwatch.Start();
			projectInfo = new ProjectInfo();
			if (matchEngine != null)
			{
				matchEngine.Dispose();
				matchEngine = null;
			}
			loadTime = DateTime.Now;
			if (useLog)
			{
				importedLogTable = importLogTable();
			}
			matchEngine = initializeMatchingEngine(); //takes time

			m_Stopwatch.Stop();
		}

		/// <summary>
		/// Reads the table named TableName + "log". It keeps, for each key, only the row with the
		/// latest lastupdate, and only when that is later than loadTime.
		/// </summary>
		private OnDriveTable importLogTable()
		{
			string cmd = "select l.* from " + TableName +
				"log l right join (select " + pKfield +
				", max(lastupdate) as lastupdate from " + TableName +
				"log group by " + pKfield +
				") l2 on l." + pKfield + " = l2." + pKfield +
				" and l.lastupdate = l2.lastupdate where l.lastupdate > '" + SqlDbHelper.DateTimeToString(loadTime) + "'";

			OnDriveTable sourceTable = GetImportedTableFromSQL(ConnectionString, cmd, dataSourceNameLog);
			return sourceTable;
		}

		/// <summary>
		/// Returns false instead of throwing when the folder cannot be created.
		/// </summary>
		private static bool createDirectoryIfNotExist(string dir)
		{
			bool result = Directory.Exists(dir);
			if (!result)
			{
				try
				{
					Directory.CreateDirectory(dir);
					result = true;
				}
				catch
				{
					result = false;
				}
			}
			return result;
		}

		public void Dispose()
		{
			if (singleRowTable != null)
			{
				singleRowTable.Dispose();
				singleRowTable = null;
			}
			if (importedLogTable != null)
			{
				importedLogTable.Dispose();
				importedLogTable = null;
			}
			projectInfo.Dispose();
		}
	}	
}
